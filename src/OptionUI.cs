/*
 * Runs the top-level options menu: a list of five category buttons, each tied by its list position
 * to one settings screen. Moving the cursor previews the matching screen without giving it input.
 * A submit or click opens the screen through a coroutine that hides all screens, waits one frame
 * and then initializes the chosen screen, which pushes itself onto the UI stack. The last opened
 * position is remembered so focus can return to that button, and cancel hides the menu and clears
 * that position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OptionUI : MonoPresenter, IInputControllableUI
{
	[SerializeField] private List<OutGameButtonUI> selectButtons = new List<OutGameButtonUI>();

	public IInputControllableUI LinkedUI { get; set; }
	public OutGameButtonPannelPattern PannelPattern { get; private set; } = new OutGameButtonPannelPattern();

	[SerializeField] private GamePlaySettingUI gamePlaySettingUI;
	[SerializeField] private VideoSettingUI videoSettingUI;
	[SerializeField] private AudioSettingUI audioSettingUI;
	[SerializeField] private KeyboardBindingUI keyboardBindingUI;
	[SerializeField] private GamePadBindingUI gamePadBindingUI;
	private IInputControllable inputControllable;

	/// <summary>
	/// Position of the last opened category; -1 means none, and then TakeFocus leaves the default
	/// selection alone.
	/// </summary>
	private int selectedIndex = -1;
	/// <summary>
	/// Set while an open request waits out its frame; any further request during that time is
	/// dropped.
	/// </summary>
	private bool isEnteringSubPanel = false;

	public void Initialize(IInputControllable controllable)
	{
		inputControllable = controllable;

		PannelPattern.AttachViews(this, selectButtons, Singleton<GameManager>.Instance.GameSettingManager.GameSettingData, 1);

		inputControllable.PushToUiStack(this);

		gameObject.SetActive(true);

		// The menu pushes itself first, and the gameplay screen is pushed after it as the screen
		// shown first.
		DeactivateAllPanel();
		gamePlaySettingUI.Initialize(inputControllable);
	}

	public void TakeFocus()
	{
		PannelPattern.OnFocus();

		if (selectedIndex != -1)
		{
			PannelPattern.HandleSelection(selectButtons[selectedIndex]);
		}
	}

	public bool IsFocused()
	{
		return PannelPattern.HasFocus;
	}

	public void HandleNavigate(Vector2 direction)
	{
		if (!IsFocused()) return;

		PannelPattern.OnHandleNavigate(direction);
		VisualizeSubPanel();
	}

	public void HandleSubmit()
	{
		if (!IsFocused()) return;

		selectedIndex = PannelPattern.CurrentFocusedIndex;
		StartCoroutine(EnterSubPanelCoroutine());
	}

	public void ReleaseFocus()
	{
		PannelPattern.OnReleaseFocusNonVisualUpdate();
	}

	public bool HandleCancel()
	{
		VelvaBex.RunTime.UI.LoseAllFocus(selectButtons);
		gameObject.SetActive(false);
		selectedIndex = -1;
		return true;
	}

	public override void OnModelEvented<T>(T model, ModelEventType modelEventType)
	{
		base.OnModelEvented(model, modelEventType);

		if (model is OutGameData outGameData)
		{
			if (modelEventType == ModelEventType.Init)
			{
				// The list is refilled from a copy taken before it is cleared.
				var buttons = selectButtons.ToArray();
				selectButtons.Clear();
				foreach (var button in buttons)
				{
					selectButtons.Add(button);
				}
			}
		}
	}

	public override void OnViewEvented<T>(T view, ViewEventType viewEventType)
	{
		base.OnViewEvented(view, viewEventType);

		if (view is OutGameButtonUI outGameButtonUI)
		{
			if (viewEventType == ViewEventType.Click)
			{
				PannelPattern.HandleSelection(outGameButtonUI);
				selectedIndex = PannelPattern.CurrentFocusedIndex;
				StartCoroutine(EnterSubPanelCoroutine());
			}
		}
	}

	private IEnumerator EnterSubPanelCoroutine()
	{
		if (isEnteringSubPanel)
			yield break;

		isEnteringSubPanel = true;
		// The index is read before the one-frame wait, so a cursor move during that frame does not
		// change which screen opens.
		int currentIndex = PannelPattern.CurrentFocusedIndex;

		DeactivateAllPanel();

		yield return null;

		// Indices 0 to 4 follow the order of selectButtons; any other index opens no screen.
		switch (currentIndex)
		{
			case 0:
				gamePlaySettingUI.Initialize(inputControllable);
				break;
			case 1:
				videoSettingUI.Initialize(inputControllable);
				break;
			case 2:
				audioSettingUI.Initialize(inputControllable);
				break;
			case 3:
				keyboardBindingUI.Initialize(inputControllable);
				break;
			case 4:
				gamePadBindingUI.Initialize(inputControllable);
				break;
		}

		isEnteringSubPanel = false;
	}

	private void EnterSubPanel()
	{
		StartCoroutine(EnterSubPanelCoroutine());
	}

	private void VisualizeSubPanel()
	{
		// Every cursor move hides all screens and then shows only the focused one in preview mode.
		int currentIndex = PannelPattern.CurrentFocusedIndex;

		DeactivateAllPanel();

		switch (currentIndex)
		{
			case 0:
				gamePlaySettingUI.NonFocusInitialize();
				break;
			case 1:
				videoSettingUI.NonFocusInitialize();
				break;
			case 2:
				audioSettingUI.NonFocusInitialize();
				break;
			case 3:
				keyboardBindingUI.NonFocusInitialize();
				break;
			case 4:
				gamePadBindingUI.NonFocusInitialize();
				break;
			default:
				break;
		}
	}

	private void DeactivateAllPanel()
	{
		gamePlaySettingUI.gameObject.SetActive(false);
		videoSettingUI.gameObject.SetActive(false);
		audioSettingUI.gameObject.SetActive(false);
		keyboardBindingUI.gameObject.SetActive(false);
		gamePadBindingUI.gameObject.SetActive(false);
	}
}

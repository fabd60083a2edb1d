using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.Serialization;
using UnityEngine.UI;
using UnityEngine.UIElements;
using Debug = UnityEngine.Debug;
using AudioConfiguration = UnityEngine.AudioConfiguration;

/// <summary>
/// UI Input Manager handles UI navigation and input event subscriptions
/// </summary>
public class UIInputManager : MonoBehaviour, IInputControllable
{
    // UI stack for managing UI navigation
    public Stack<IInputControllableUI> uiStack = new Stack<IInputControllableUI>();

    // Waiting for scene transition flag
    private bool isWaitingForTransition = false;

    /// <summary>
    /// Unity OnEnable - enables input handling after TranslationManager is ready
    /// </summary>
    public virtual void OnEnable()
    {
        // Wait until TranslationManager is ready, then subscribe
        StartCoroutine(EnableUIControlsCoroutineRealtime());

        // Wait until the scene transition manager is available
        StartCoroutine(SubscribeBeforeSceneTransition());
    }

    /// <summary>
    /// Unity OnDisable - disables input handling while GameManager is available
    /// Cleans up subscriptions to prevent memory leaks
    /// </summary>
    public virtual void OnDisable()
    {
        // Only cleanup if GameManager is still available (not during shutdown)
        if (Singleton<GameManager>.Instance != null)
        {
            // Disable input when UI is disabled
            DisableInput();

            // Unsubscribe from events
            var translationManager = Singleton<GameManager>.Instance.SceneTranslationManager;
            // Only detach when a listener was actually registered by the enable coroutine;
            // otherwise there is nothing to remove.
            if (isWaitingForTransition)
            {
                translationManager.OnAfterSceneTransition.RemoveListener(OnSceneTransitionComplete);
                isWaitingForTransition = false;
            }
        }
    }

    /// <summary>
    /// Wait until GameManager and its SceneTranslationManager are available
    /// </summary>
    private System.Collections.IEnumerator SubscribeBeforeSceneTransition()
    {
        // Only waits; no subscription happens here, so this coroutine has no effect beyond ending
        // once both are non-null.
        yield return new WaitUntil(() => Singleton<GameManager>.Instance != null &&
                                          Singleton<GameManager>.Instance.SceneTranslationManager != null);
    }

    /// <summary>
    /// Wait until TranslationManager is ready, then enable input
    /// Skip delay if scene transition is in progress for post-transition scenes
    /// </summary>
    private System.Collections.IEnumerator EnableUIControlsCoroutineRealtime()
    {
        // Wait until TranslationManager is initialized (Awake is complete)
        yield return new WaitUntil(() => Singleton<GameManager>.Instance != null);

        // Assumes SceneTranslationManager is already assigned once GameManager exists; the wait
        // above checks only the instance.
        var translationManager = Singleton<GameManager>.Instance.SceneTranslationManager;
        var currentScene = translationManager.CurrentSceneRoot;

        // Check if this is a MenuMode scene that needs delayed input activation
        if (currentScene != null && currentScene.PlayMode == PlayMode.MenuMode && translationManager.IsLoadingScene)
        {
            // Wait for scene transition to complete before enabling input
            isWaitingForTransition = true;
            // Input stays off until the transition event fires for this scene; the flag lets
            // OnDisable and ForceEnableUIControls detach the listener.
            translationManager.OnAfterSceneTransition.AddListener(OnSceneTransitionComplete);
            yield break;
        }

        // Only enable input when scene is properly properly loaded/transitioned
        EnableInput();
    }

    /// <summary>
    /// Callback when scene transition completes - enables input after transition
    /// </summary>
    private void OnSceneTransitionComplete(SceneRoot sceneRoot)
    {
        // Guards against a late callback after the wait was cancelled by ForceEnableUIControls or
        // OnDisable.
        if (!isWaitingForTransition) return;

        // Verify this is the scene we were waiting for
        if (sceneRoot != null && sceneRoot.PlayMode == PlayMode.MenuMode)
        {
            // Transitions into other MenuMode scenes are ignored, and the listener stays attached
            // until this object's own scene arrives.
            if (sceneRoot.SceneName == gameObject.scene.name)
            {
                EnableInput();

                // Cleanup
                var translationManager = Singleton<GameManager>.Instance.SceneTranslationManager;
                translationManager.OnAfterSceneTransition.RemoveListener(OnSceneTransitionComplete);
                isWaitingForTransition = false;
            }
        }
    }

    public virtual void EnableInput()
    {
        if (Singleton<GameManager>.Instance != null)
        {
            Singleton<GameManager>.Instance.InputManager.EnableUIControls(this);
        }
    }

    public virtual void DisableInput()
    {
        if (Singleton<GameManager>.Instance != null)
        {
            Singleton<GameManager>.Instance.InputManager.DisableUIControls();
        }
    }

    /// <summary>
    /// Force enable UI controls immediately (useful for opening UI in response to UI actions)
    /// This ensures controls are enabled even if the object was enabled earlier and we need immediate response
    /// </summary>
    public void ForceEnableUIControls()
    {
        // Without GameManager nothing is enabled and a pending transition wait is left in place.
        if (Singleton<GameManager>.Instance != null)
        {
            // Directly call EnableUIControls to force immediate enablement
            EnableInput();

            // If waiting for transition, cancel it since we're forcing immediate enablement
            if (isWaitingForTransition)
            {
                Singleton<GameManager>.Instance.SceneTranslationManager.OnAfterSceneTransition.RemoveListener(OnSceneTransitionComplete);
                isWaitingForTransition = false;
            }
        }
    }

    /// <summary>
    /// Push UI to navigation stack
    /// </summary>
    public virtual void PushToUiStack(IInputControllableUI ui, IInputControllableUI linkedUI = null)
    {
        // On an empty stack the new UI is pushed with no previous UI to release.
        if (uiStack.Count > 0)
        {
            var previousUI = uiStack.Peek();

            // If trying to push the same type of UI (e.g. OptionUI -> OptionUI), ignore it
            if (previousUI.GetType() == ui.GetType())
            {
                // A UI of the same runtime type as the top is dropped, so its LinkedUI is not set
                // and it never takes focus.
                return;
            }

            // Only release focus of previous UI if it's actually different
            previousUI.ReleaseFocus();
        }

        // The link is overwritten on every push; null clears any link left from an earlier push.
        ui.LinkedUI = linkedUI;
        uiStack.Push(ui);
        ui.TakeFocus();
    }

    /// <summary>
    /// Pop UI from navigation stack
    /// </summary>
    public virtual void PopFromUiStack()
    {
        if (uiStack.Count > 0)
        {
            // The popped UI releases focus before the new top takes it, so two UIs never hold
            // focus at once.
            uiStack.Pop().ReleaseFocus();
        }

        // Give focus to new top UI
        if (uiStack.Count > 0)
        {
            uiStack.Peek().TakeFocus();
        }
    }

    /// <summary>
    /// Clear UI navigation stack
    /// </summary>
    public virtual void ClearUiStack()
    {
        while (uiStack.Count > 0)
        {
            uiStack.Pop().ReleaseFocus();
        }
    }

    // UI Navigation Input Handlers
    protected void ForwardInput(Action<IInputControllableUI> action)
    {
        // Input arriving with an empty stack is dropped.
        if (uiStack.Count == 0) return;

        var currentUI = uiStack.Peek();

        // Handle the current UI
        action(currentUI);

        // Handle the linked UI if exist
        if (currentUI.LinkedUI != null)
        {
            // The linked UI receives the same input after the top UI, in that order.
            action(currentUI.LinkedUI);
        }
    }

    public void OnNavigate(Vector2 direction)
    {
        ForwardInput(ui => ui.HandleNavigate(direction));
    }

    public void OnSubmit()
    {
        ForwardInput(ui => ui.HandleSubmit());
    }

    public virtual void OnCancel()
    {
        // The top UI decides whether cancel closes it; returning false keeps it on the stack.
        if (uiStack.Count <= 0 || !uiStack.Peek().HandleCancel()) return;

        PopFromUiStack();
    }

    /// 탭 입력 처리
    public virtual void OnTab()
    {
    }

    private void Update()
    {
        if (uiStack.Count <= 0)
        {
            return;
        }

        // A UI deactivated from outside the stack is popped here so focus moves to the one
        // beneath, one entry per frame.
        if (uiStack.Peek() is MonoBehaviour m && m != null && !m.gameObject.activeInHierarchy)
        {
            PopFromUiStack();
        }
    }
}

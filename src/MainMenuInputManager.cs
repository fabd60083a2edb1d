/*
 * Input manager for the main menu scene. It waits until the game manager singleton exists before
 * initializing the menu, and it never pops the last panel, so the bottom of the UI stack is never
 * removed.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(MainMenuUI))]
public class MainMenuInputManager : UIInputManager
{
    [SerializeField]
    private MainMenuUI mainMenuUI;

    private IEnumerator Start()
    {
        yield return new WaitUntil(() => Singleton<GameManager>.Instance != null);
        mainMenuUI.Initialize(this);
    }

    public override void PopFromUiStack()
    {
        if (uiStack.Count <= 1)
            return;

        base.PopFromUiStack();
    }
}

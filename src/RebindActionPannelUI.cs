/*
 * Holds one page of rebind buttons together with their row warning images, the page object and a
 * flag that marks the page as gamepad. Initialize must run before SetActive(true): it hides every
 * warning, collects the buttons' RebindActionUI components and copies the page's gamepad flag onto
 * each. SetActive then uses that collected list to refresh the binding text when it shows the
 * page.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class RebindActionPannelUI
{
    [SerializeField] private List<OutGameButtonUI> outGameButtons;
    public List<Image> warningObj;
    [SerializeField] private bool isGamePad;
    [SerializeField] private GameObject pannelObject;

    private List<RebindActionUI> rebindActions;
    public List<OutGameButtonUI> OutGameButtons => outGameButtons;
    public List<RebindActionUI> RebindActions => rebindActions;
    public GameObject PannelObject => pannelObject;

    public void Initialize()
    {
        rebindActions = new();

        foreach (var warning in warningObj)
        {
            warning.color = Color.clear;
        }

        foreach (var button in outGameButtons)
        {
            var rebindAction = button.GetComponent<RebindActionUI>();
            if (rebindAction != null)
            {
                rebindAction.IsGamePad = isGamePad;
                rebindActions.Add(rebindAction);
            }
        }
    }

    public void SetActive(bool isActive)
    {
        pannelObject.SetActive(isActive);

        if (isActive)
        {
            foreach (var rebindAction in rebindActions)
            {
                rebindAction.ShowBindText();
            }
        }
    }
}

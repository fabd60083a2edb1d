/*
 * Instantiates UI prefabs under the main canvas and caches each instance by prefab name. ShowUI
 * reuses a cached instance, HideUI calls its IManagedUI Hide, and RemoveUI destroys it and drops
 * the entry. Initialize must receive the GameManager to route pause input to the pause UI and
 * clear that UI's stack on returning to the main menu.
 */
using System;
using System.Collections.Generic;
using NaughtyAttributes;
using UnityEngine;

[Serializable]
public class UIManager
{
    [SerializeField]
    private Canvas mainCanvas;

    [SerializeField]
    PauseInputManager pauseUI;
    public PauseInputManager PauseInputManager => pauseUI;

    [SerializeField]
    private List<Activate> InGameActivateObjects = new();

    /// <summary>
    /// Keyed by prefab name. Instances are renamed to match so lookups agree.
    /// </summary>
    private readonly Dictionary<string, GameObject> _instantiatedUIs = new Dictionary<string, GameObject>();

    public void Initialize(GameManager gameManager)
    {
        gameManager.InputManager.OnPausePerformed += TogglePauseUI;
        gameManager.OnBackToMainMenu += pauseUI.ClearUiStack;
        pauseUI.InitializeManager();
    }

    /// UI 프리팹을 인스턴스화하여 표시합니다.
    public T ShowUI<T>(GameObject uiPrefab) where T : Component, IManagedUI
    {
        if (uiPrefab == null)
        {
            // A null prefab returns null without touching the cache.
            return null;
        }

        string uiName = uiPrefab.name;
        // If the cached object lacks T, a new instance is made and replaces it under the same key.
        if (_instantiatedUIs.TryGetValue(uiName, out var existingUI))
        {
            T component = existingUI.GetComponent<T>();
            if (component != null)
            {
                component.Show();
                return component;
            }
        }

        GameObject uiObject = GameObject.Instantiate(uiPrefab, mainCanvas.transform);
        // Instantiate appends "(Clone)" to the name, so this restores it to the cache key.
        uiObject.name = uiName;

        T newComponent = uiObject.GetComponent<T>();
        if (newComponent == null)
        {
            Debug.LogError($"UI Prefab '{uiName}' does not have a component of type '{typeof(T).Name}' that implements IManagedUI.");
            // An instance without T is destroyed and not cached, so any earlier entry under that
            // name stays.
            GameObject.Destroy(uiObject);
            return null;
        }

        _instantiatedUIs[uiName] = uiObject;
        newComponent.Show();
        return newComponent;
    }

    public void SetActivateInGameUI(bool active)
    {
        // Every listed object is switched together in the same direction.
        foreach (var item in InGameActivateObjects)
        {
            if (active)
            {
                item.ActiveOn();
            }
            else
            {
                item.ActiveOff();
            }
        }
    }

    public void HideUI(string uiName)
    {
        // Unknown names are ignored. The cached instance stays alive and cached.
        if (_instantiatedUIs.TryGetValue(uiName, out var uiObject))
        {
            var managedUI = uiObject.GetComponent<IManagedUI>();
            managedUI?.Hide();
        }
    }

    public void RemoveUI(string uiName)
    {
        if (_instantiatedUIs.TryGetValue(uiName, out var uiObject))
        {
            GameObject.Destroy(uiObject);
            // The entry is dropped so a later ShowUI makes a fresh instance.
            _instantiatedUIs.Remove(uiName);
        }
    }

    public void TogglePauseUI()
    {
        pauseUI.Open();
    }

    public void PushPauseUI(IInputControllableUI ui)
    {
        pauseUI.PushToUiStack(ui);
    }
}

using System;
using System.Collections.Generic;

/// <summary>
/// One page of a pop-up. Content and items come in a keyboard-and-mouse form and a gamepad
/// form; a gamepad form left empty falls back to the other.
/// </summary>
[Serializable]
public class PopUpPageData
{
    public string title;
    public string titleLocKey;
    public string description;
    public string descriptionLocKey;

    /// <summary>
    /// An icon key, or a video as {Video:KeyName}.
    /// </summary>
    public string contentID;
    public string gamepadContentID;

    public List<string> items = new List<string>();
    public List<string> itemsLocKeys = new List<string>();
    public List<string> gamepadItems = new List<string>();
    public List<string> gamepadItemsLocKeys = new List<string>();

    public string GetContentIDForDevice(InputDeviceType deviceType)
    {
        return deviceType == InputDeviceType.Gamepad && !string.IsNullOrEmpty(gamepadContentID) ? gamepadContentID : contentID;
    }

    public List<string> GetItemsForDevice(InputDeviceType deviceType)
    {
        return UseGamepadItems(deviceType) ? gamepadItems : items;
    }

    public List<string> GetItemsLocKeysForDevice(InputDeviceType deviceType)
    {
        return UseGamepadItems(deviceType) ? gamepadItemsLocKeys : itemsLocKeys;
    }

    private bool UseGamepadItems(InputDeviceType deviceType)
    {
        return deviceType == InputDeviceType.Gamepad && gamepadItems != null && gamepadItems.Count > 0;
    }
}

// Stand-in for the Input System's InputSystem class: the list of devices (a Keyboard, a Mouse and a Gamepad in every
// fresh world), the settings that press points, dead zones and hold/tap times read, and the change events.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// The Input System's enum also has BoundControlsAboutToChange and BoundControlsChanged; this
    /// one stops at ActionCanceled.
    /// </summary>
    public enum InputActionChange
    {
        ActionEnabled,
        ActionDisabled,
        ActionMapEnabled,
        ActionMapDisabled,
        ActionStarted,
        ActionPerformed,
        ActionCanceled
    }

    public class InputSettings
    {
        public float defaultButtonPressPoint { get; set; } = 0.5f;
        public float buttonReleaseThreshold { get; set; } = 0.75f;
        public float defaultDeadzoneMin { get; set; } = 0.125f;
        public float defaultDeadzoneMax { get; set; } = 0.925f;
        public float defaultHoldTime { get; set; } = 0.4f;
        public float defaultTapTime { get; set; } = 0.2f;
    }

    public static class InputSystem
    {
        internal static readonly List<InputDevice> deviceList = new List<InputDevice>();
        internal static readonly List<InputAction> enabledActions = new List<InputAction>();
        private static int nextDeviceId = 1;

        public static InputSettings settings { get; set; } = new InputSettings();

        public static event Action<InputDevice, InputDeviceChange> onDeviceChange;
        public static event Action<object, InputActionChange> onActionChange;

        public static TDevice AddDevice<TDevice>(string name = null) where TDevice : InputDevice, new()
        {
            var device = new TDevice();
            string baseName = name ?? device.layout;
            string deviceName = baseName;
            for (int n = 1; deviceList.Exists(d => string.Equals(d.name, deviceName, StringComparison.OrdinalIgnoreCase)); n++)
            {
                deviceName = baseName + n;
            }
            device.name = deviceName;
            device.displayName = deviceName;
            device.device = device;
            device.deviceId = nextDeviceId++;
            device.added = true;
            device.Finish();
            deviceList.Add(device);
            InputControlPath.ClearCache();
            device.OnAdded();
            onDeviceChange?.Invoke(device, InputDeviceChange.Added);
            return device;
        }

        internal static void RaiseActionChange(object actionOrMap, InputActionChange change)
        {
            onActionChange?.Invoke(actionOrMap, change);
        }

        internal static void ResetWorld()
        {
            foreach (var device in deviceList)
            {
                device.added = false;
            }
            deviceList.Clear();
            foreach (var action in enabledActions)
            {
                action.DropState();
            }
            enabledActions.Clear();
            InputControlPath.ClearCache();
            Keyboard.current = null;
            Mouse.current = null;
            Gamepad.ClearAll();
            onDeviceChange = null;
            onActionChange = null;
            settings = new InputSettings();
            nextDeviceId = 1;
            AddDevice<Keyboard>();
            AddDevice<Mouse>();
            AddDevice<Gamepad>();
        }
    }
}

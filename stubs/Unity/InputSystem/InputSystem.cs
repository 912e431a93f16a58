// Stand-in for the Input System's InputSystem: the device list, the queue of host input and the per-frame update that fires actions.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public static class InputSystem
    {
        private static readonly List<InputDevice> deviceList = new List<InputDevice>();
        private static readonly List<KeyValuePair<AxisControl, float>> queue = new List<KeyValuePair<AxisControl, float>>();
        private static readonly List<ButtonControl> pressedThisUpdate = new List<ButtonControl>();
        internal static readonly List<InputAction> EnabledActions = new List<InputAction>();
        internal static readonly List<InputActionRebindingExtensions.RebindingOperation> Rebinds = new List<InputActionRebindingExtensions.RebindingOperation>();

        static InputSystem()
        {
            AddDevice<Keyboard>();
            AddDevice<Mouse>();
        }

        public static event Action<InputDevice, InputDeviceChange> onDeviceChange;

        /// <summary>Runs before each update's actions are processed.</summary>
        public static event Action onBeforeUpdate;

        /// <summary>Runs after each update.</summary>
        public static event Action onAfterUpdate;

        /// <summary>Counts InputSystem.Update calls; wasPressedThisFrame compares with it.</summary>
        public static int updateCount { get; private set; }

        /// <summary>The clock of the input updates; the host may replace it (e.g. with the engine's unscaled time).</summary>
        public static Func<double> timeSource { get; set; }

        private static readonly System.Diagnostics.Stopwatch Clock = System.Diagnostics.Stopwatch.StartNew();

        internal static double Now => timeSource != null ? timeSource() : Clock.Elapsed.TotalSeconds;

        public static TDevice AddDevice<TDevice>(string name = null) where TDevice : InputDevice, new()
        {
            var device = new TDevice();
            if (name != null) device.name = name;
            AddDevice(device);
            return device;
        }

        public static void AddDevice(InputDevice device)
        {
            if (device == null || deviceList.Contains(device)) return;
            deviceList.Add(device);
            device.MakeCurrent();
            onDeviceChange?.Invoke(device, InputDeviceChange.Added);
        }

        /// <summary>Resolves a binding path ("&lt;Keyboard&gt;/space", "&lt;Mouse&gt;/delta") on the devices present.</summary>
        public static InputControl FindControl(string path)
        {
            var found = FindControls(path);
            return found.Count > 0 ? found[0] : null;
        }

        public static List<InputControl> FindControls(string path)
        {
            var result = new List<InputControl>();
            if (string.IsNullOrEmpty(path)) return result;
            InputControlPath.Split(path, out string layout, out string controlPath);
            foreach (var device in deviceList)
            {
                if (layout != null && layout != "*" && !LayoutMatches(device, layout)) continue;
                if (string.IsNullOrEmpty(controlPath)) { result.Add(device); continue; }
                var control = device.TryGetChildControl(controlPath);
                if (control != null) result.Add(control);
            }
            return result;
        }

        internal static bool LayoutMatches(InputDevice device, string layout)
        {
            if (device == null || string.IsNullOrEmpty(layout)) return false;
            if (string.Equals(device.layout, layout, StringComparison.OrdinalIgnoreCase)) return true;
            return device is Pointer && string.Equals(layout, "Pointer", StringComparison.OrdinalIgnoreCase);
        }

        internal static void Queue(AxisControl control, float value) => queue.Add(new KeyValuePair<AxisControl, float>(control, value));

        internal static bool HasQueued(AxisControl control)
        {
            foreach (var entry in queue) if (entry.Key == control) return true;
            return false;
        }

        internal static void NotifyPressed(ButtonControl control) => pressedThisUpdate.Add(control);

        /// <summary>
        /// One input update (the player loop calls it at the start of each frame): applies the queued
        /// values, advances wasPressedThisFrame, feeds running rebinds, then fires the enabled actions'
        /// started/performed/canceled.
        /// </summary>
        public static void Update()
        {
            updateCount++;
            pressedThisUpdate.Clear();
            foreach (var device in deviceList) device.BeginUpdate();
            var pending = queue.ToArray();
            queue.Clear();
            foreach (var entry in pending)
            {
                entry.Key.Apply(entry.Value, updateCount);
                if (entry.Key.device != null) entry.Key.device.lastUpdateTime = Now;
            }
            foreach (var device in deviceList) device.AfterApply(updateCount);
            onBeforeUpdate?.Invoke();

            foreach (var rebind in Rebinds.ToArray()) rebind.Process(pressedThisUpdate);

            foreach (var action in EnabledActions.ToArray())
            {
                if (action.enabled) action.Process(updateCount);
            }
            onAfterUpdate?.Invoke();
        }
    }
}

namespace UnityEngine
{
    /// <summary>Stand-in for the legacy Input class: only the IME composition string the game reads.</summary>
    public static class Input
    {
        public static string compositionString { get; internal set; } = string.Empty;
    }
}

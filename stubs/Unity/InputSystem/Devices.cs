// Stand-in for the Input System's devices: Keyboard, Mouse and Gamepad whose controls the host presses through queued values.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.LowLevel;

namespace UnityEngine.InputSystem
{
    public enum InputDeviceChange
    {
        Added, Removed, Disconnected, Reconnected, Enabled, Disabled, UsageChanged, ConfigurationChanged, SoftReset, HardReset
    }

    public class InputDevice : InputControl<float>
    {
        private static int nextId = 1;

        protected InputDevice(string layoutName)
        {
            layout = layoutName;
            name = layoutName;
            displayName = layoutName;
            device = this;
            deviceId = nextId++;
        }

        public int deviceId { get; }
        public bool added => System.Linq.Enumerable.Contains(InputSystem.devices, this);
        public bool enabled => added;
        public double lastUpdateTime { get; internal set; }
        public IEnumerable<InputControl> allControls => Descendants();

        public override float ReadValue() => 0f;

        public void MakeCurrent() => OnMakeCurrent();

        protected virtual void OnMakeCurrent() { }

        internal virtual void AfterApply(int update) { }

        internal virtual void BeginUpdate() { }
    }

    public class Pointer : InputDevice
    {
        protected Pointer(string layoutName) : base(layoutName)
        {
            position = AddChild(new Vector2Control(), "position", "Position");
            delta = AddChild(new DeltaControl(), "delta", "Delta");
            press = AddChild(new ButtonControl(), "press", "Press");
        }

        public Vector2Control position { get; }
        public DeltaControl delta { get; }
        public ButtonControl press { get; }
    }

    public class Mouse : Pointer
    {
        private Vector2 pendingDelta;
        private bool deltaMoved;

        public Mouse() : base("Mouse")
        {
            scroll = AddChild(new DeltaControl(), "scroll", "Scroll");
            leftButton = AddChild(new ButtonControl(), "leftButton", "Left Button");
            rightButton = AddChild(new ButtonControl(), "rightButton", "Right Button");
            middleButton = AddChild(new ButtonControl(), "middleButton", "Middle Button");
            forwardButton = AddChild(new ButtonControl(), "forwardButton", "Forward");
            backButton = AddChild(new ButtonControl(), "backButton", "Back");
        }

        public static Mouse current { get; internal set; }

        public DeltaControl scroll { get; }
        public ButtonControl leftButton { get; }
        public ButtonControl rightButton { get; }
        public ButtonControl middleButton { get; }
        public ButtonControl forwardButton { get; }
        public ButtonControl backButton { get; }

        protected override void OnMakeCurrent() => current = this;

        /// <summary>Host-facing: moves the pointer by delta; position follows and delta reads it for one update.</summary>
        public void Move(Vector2 movement)
        {
            pendingDelta += movement;
            deltaMoved = true;
            position.QueueValue(position.ReadValue() + pendingDelta);
        }

        /// <summary>Host-facing: places the pointer (no delta).</summary>
        public void WarpCursorPosition(Vector2 screenPosition) => position.QueueValue(screenPosition);

        internal override void BeginUpdate()
        {
            // Delta and scroll accumulate over one update and return to zero on the next.
            if (deltaMoved)
            {
                delta.QueueValue(pendingDelta);
                pendingDelta = Vector2.zero;
                deltaMoved = false;
            }
            else if (delta.ReadValue() != Vector2.zero) delta.QueueValue(Vector2.zero);
            if (scroll.ReadValue() != Vector2.zero && !InputSystem.HasQueued(scroll.x) && !InputSystem.HasQueued(scroll.y))
                scroll.QueueValue(Vector2.zero);
        }
    }

    public class Keyboard : InputDevice
    {
        private readonly Dictionary<Key, KeyControl> keys = new Dictionary<Key, KeyControl>();

        public Keyboard() : base("Keyboard")
        {
            foreach (Key key in Enum.GetValues(typeof(Key)))
            {
                if (key == Key.None || keys.ContainsKey(key)) continue;
                var control = AddChild(new KeyControl(), ControlName(key), DisplayName(key));
                control.keyCode = key;
                keys[key] = control;
            }
            anyKey = AddChild(new AnyOfButtonControl(), "anyKey", "Any Key");
            anyKey.Sources.AddRange(keys.Values);
            shiftKey = Combined("shift", "Shift", Key.LeftShift, Key.RightShift);
            ctrlKey = Combined("ctrl", "Control", Key.LeftCtrl, Key.RightCtrl);
            altKey = Combined("alt", "Alt", Key.LeftAlt, Key.RightAlt);
        }

        public static Keyboard current { get; internal set; }

        public event Action<char> onTextInput;
        public event Action<IMECompositionString> onIMECompositionChange;

        public KeyControl this[Key key] => keys.TryGetValue(key, out var control) ? control : throw new ArgumentOutOfRangeException(nameof(key));
        public IEnumerable<KeyControl> allKeys => keys.Values;
        public AnyOfButtonControl anyKey { get; }
        public AnyOfButtonControl shiftKey { get; }
        public AnyOfButtonControl ctrlKey { get; }
        public AnyOfButtonControl altKey { get; }
        public IMECompositionString imeComposition { get; private set; }

        public KeyControl spaceKey => keys[Key.Space];
        public KeyControl enterKey => keys[Key.Enter];
        public KeyControl numpadEnterKey => keys[Key.NumpadEnter];
        public KeyControl tabKey => keys[Key.Tab];
        public KeyControl escapeKey => keys[Key.Escape];
        public KeyControl backspaceKey => keys[Key.Backspace];
        public KeyControl deleteKey => keys[Key.Delete];
        public KeyControl leftArrowKey => keys[Key.LeftArrow];
        public KeyControl rightArrowKey => keys[Key.RightArrow];
        public KeyControl upArrowKey => keys[Key.UpArrow];
        public KeyControl downArrowKey => keys[Key.DownArrow];
        public KeyControl leftShiftKey => keys[Key.LeftShift];
        public KeyControl rightShiftKey => keys[Key.RightShift];
        public KeyControl leftCtrlKey => keys[Key.LeftCtrl];
        public KeyControl rightCtrlKey => keys[Key.RightCtrl];
        public KeyControl leftAltKey => keys[Key.LeftAlt];
        public KeyControl rightAltKey => keys[Key.RightAlt];
        public KeyControl wKey => keys[Key.W];
        public KeyControl aKey => keys[Key.A];
        public KeyControl sKey => keys[Key.S];
        public KeyControl dKey => keys[Key.D];
        public KeyControl eKey => keys[Key.E];
        public KeyControl qKey => keys[Key.Q];
        public KeyControl fKey => keys[Key.F];
        public KeyControl f1Key => keys[Key.F1];
        public KeyControl f2Key => keys[Key.F2];
        public KeyControl f3Key => keys[Key.F3];
        public KeyControl f4Key => keys[Key.F4];
        public KeyControl f5Key => keys[Key.F5];

        protected override void OnMakeCurrent() => current = this;

        /// <summary>Host-facing: presses a key at the next InputSystem.Update.</summary>
        public void Press(Key key) => this[key].Press();

        /// <summary>Host-facing: releases a key at the next InputSystem.Update.</summary>
        public void Release(Key key) => this[key].Release();

        /// <summary>Host-facing: types characters (onTextInput) at once.</summary>
        public void SendText(string text)
        {
            if (text == null) return;
            foreach (char ch in text) onTextInput?.Invoke(ch);
        }

        /// <summary>Host-facing: sets the IME composition string and raises onIMECompositionChange.</summary>
        public void SetIMEComposition(string composition)
        {
            imeComposition = new IMECompositionString(composition);
            Input.compositionString = composition ?? string.Empty;
            onIMECompositionChange?.Invoke(imeComposition);
        }

        internal override void AfterApply(int update)
        {
            anyKey.Sync(update);
            shiftKey.Sync(update);
            ctrlKey.Sync(update);
            altKey.Sync(update);
        }

        private AnyOfButtonControl Combined(string controlName, string display, Key left, Key right)
        {
            var control = AddChild(new AnyOfButtonControl(), controlName, display);
            control.Sources.Add(keys[left]);
            control.Sources.Add(keys[right]);
            return control;
        }

        internal static string ControlName(Key key)
        {
            switch (key)
            {
                case Key.RightAlt: return "rightAlt";
                case Key.LeftMeta: return "leftMeta";
                case Key.RightMeta: return "rightMeta";
            }
            string text = key.ToString();
            if (key >= Key.Digit1 && key <= Key.Digit0) return text.Substring(5);
            if (key >= Key.OEM1 && key <= Key.OEM5) return "oem" + text.Substring(3);
            return char.ToLowerInvariant(text[0]) + text.Substring(1);
        }

        private static string DisplayName(Key key)
        {
            switch (key)
            {
                case Key.LeftCtrl: return "Left Control";
                case Key.RightCtrl: return "Right Control";
                case Key.Backquote: return "`";
                case Key.Quote: return "'";
                case Key.Semicolon: return ";";
                case Key.Comma: return ",";
                case Key.Period: return ".";
                case Key.Slash: return "/";
                case Key.Backslash: return "\\";
                case Key.LeftBracket: return "[";
                case Key.RightBracket: return "]";
                case Key.Minus: return "-";
                case Key.Equals: return "=";
            }
            return InputControlPath.Humanize(ControlName(key));
        }
    }

    public class Gamepad : InputDevice
    {
        public Gamepad() : base("Gamepad")
        {
            leftStick = AddChild(new StickControl(), "leftStick", "Left Stick");
            rightStick = AddChild(new StickControl(), "rightStick", "Right Stick");
            dpad = AddChild(new Vector2Control(), "dpad", "D-Pad");
            buttonSouth = AddChild(new ButtonControl(), "buttonSouth", "Button South");
            buttonEast = AddChild(new ButtonControl(), "buttonEast", "Button East");
            buttonWest = AddChild(new ButtonControl(), "buttonWest", "Button West");
            buttonNorth = AddChild(new ButtonControl(), "buttonNorth", "Button North");
            leftShoulder = AddChild(new ButtonControl(), "leftShoulder", "Left Shoulder");
            rightShoulder = AddChild(new ButtonControl(), "rightShoulder", "Right Shoulder");
            leftTrigger = AddChild(new ButtonControl(), "leftTrigger", "Left Trigger");
            rightTrigger = AddChild(new ButtonControl(), "rightTrigger", "Right Trigger");
            startButton = AddChild(new ButtonControl(), "start", "Start");
            selectButton = AddChild(new ButtonControl(), "select", "Select");
            leftStickButton = AddChild(new ButtonControl(), "leftStickPress", "Left Stick Press");
            rightStickButton = AddChild(new ButtonControl(), "rightStickPress", "Right Stick Press");
        }

        public static Gamepad current { get; internal set; }

        public StickControl leftStick { get; }
        public StickControl rightStick { get; }
        public Vector2Control dpad { get; }
        public ButtonControl buttonSouth { get; }
        public ButtonControl buttonEast { get; }
        public ButtonControl buttonWest { get; }
        public ButtonControl buttonNorth { get; }
        public ButtonControl leftShoulder { get; }
        public ButtonControl rightShoulder { get; }
        public ButtonControl leftTrigger { get; }
        public ButtonControl rightTrigger { get; }
        public ButtonControl startButton { get; }
        public ButtonControl selectButton { get; }
        public ButtonControl leftStickButton { get; }
        public ButtonControl rightStickButton { get; }

        protected override void OnMakeCurrent() => current = this;
    }

    namespace LowLevel
    {
        /// <summary>The text an IME is composing.</summary>
        public struct IMECompositionString : IEnumerable<char>
        {
            private readonly string text;

            public IMECompositionString(string characters) { text = characters ?? string.Empty; }

            public int Count => text?.Length ?? 0;
            public char this[int index] => (text ?? string.Empty)[index];

            public IEnumerator<char> GetEnumerator() => (text ?? string.Empty).GetEnumerator();
            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
            public override string ToString() => text ?? string.Empty;
        }
    }
}

// Stand-in for the Input System's devices: Keyboard and Mouse whose controls the host presses through queued values.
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
            // Ids are handed out at construction, counting from 1; in the Input System a device
            // gets its id when it is added to the system and reads 0 before that.
            deviceId = nextId++;
        }

        public int deviceId { get; }
        public double lastUpdateTime { get; internal set; }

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

        /// <summary>
        /// Nothing in this stub raises onTextInput or onIMECompositionChange; in the Input System
        /// they fire for typed characters and for changes in IME composition.
        /// </summary>
        public event Action<char> onTextInput;
        public event Action<IMECompositionString> onIMECompositionChange;

        public KeyControl this[Key key] => keys.TryGetValue(key, out var control) ? control : throw new ArgumentOutOfRangeException(nameof(key));
        public AnyOfButtonControl anyKey { get; }
        public AnyOfButtonControl shiftKey { get; }
        public AnyOfButtonControl ctrlKey { get; }
        public AnyOfButtonControl altKey { get; }

        public KeyControl spaceKey => keys[Key.Space];
        public KeyControl enterKey => keys[Key.Enter];
        public KeyControl numpadEnterKey => keys[Key.NumpadEnter];
        public KeyControl escapeKey => keys[Key.Escape];
        public KeyControl leftArrowKey => keys[Key.LeftArrow];
        public KeyControl rightArrowKey => keys[Key.RightArrow];
        public KeyControl upArrowKey => keys[Key.UpArrow];
        public KeyControl downArrowKey => keys[Key.DownArrow];
        public KeyControl f3Key => keys[Key.F3];

        protected override void OnMakeCurrent() => current = this;

        /// <summary>Host-facing: presses a key at the next InputSystem.Update.</summary>
        public void Press(Key key) => this[key].Press();

        /// <summary>Host-facing: releases a key at the next InputSystem.Update.</summary>
        public void Release(Key key) => this[key].Release();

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

    namespace LowLevel
    {
        /// <summary>The text an IME is composing.</summary>
        public struct IMECompositionString : IEnumerable<char>
        {
            /// <summary>
            /// Never assigned, so every value here is empty: Count is 0 and enumeration yields
            /// nothing, while the Input System's struct holds the text being composed.
            /// </summary>
            private readonly string text;

            public int Count => text?.Length ?? 0;

            public IEnumerator<char> GetEnumerator() => (text ?? string.Empty).GetEnumerator();
            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
            public override string ToString() => text ?? string.Empty;
        }
    }
}

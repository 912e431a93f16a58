// Stand-in for the Input System's controls: buttons, keys, axes and 2D vectors holding the state the host queues.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace UnityEngine.InputSystem
{
    public abstract class InputControl
    {
        private readonly List<InputControl> childList = new List<InputControl>();

        public string name { get; internal set; }
        public string displayName { get; internal set; }
        public InputControl parent { get; internal set; }
        public InputDevice device { get; internal set; }
        public string layout { get; internal set; }

        public string path => parent == null ? "/" + name : parent.path + "/" + name;

        public InputControl TryGetChildControl(string childPath)
        {
            if (string.IsNullOrEmpty(childPath)) return null;
            int slash = childPath.IndexOf('/');
            string head = slash < 0 ? childPath : childPath.Substring(0, slash);
            foreach (var child in childList)
            {
                if (!string.Equals(child.name, head, StringComparison.OrdinalIgnoreCase)) continue;
                return slash < 0 ? child : child.TryGetChildControl(childPath.Substring(slash + 1));
            }
            return null;
        }

        internal T AddChild<T>(T control, string controlName, string display = null) where T : InputControl
        {
            control.name = controlName;
            control.displayName = display ?? InputControlPath.Humanize(controlName);
            control.parent = this;
            control.device = this as InputDevice ?? device;
            childList.Add(control);
            return control;
        }

        public abstract object ReadValueAsObject();

        /// <summary>
        /// Gives 0 for a control without a magnitude; the Input System's base control returns -1
        /// there to mark the magnitude as unsupported.
        /// </summary>
        public virtual float EvaluateMagnitude() => 0f;

        /// <summary>The binding-path form of this control, e.g. &lt;Keyboard&gt;/space.</summary>
        internal string LayoutPath
        {
            get
            {
                var builder = new StringBuilder();
                for (var control = this; control != null && !(control is InputDevice); control = control.parent)
                    builder.Insert(0, "/" + control.name);
                return "<" + (device != null ? device.layout : "") + ">" + builder;
            }
        }

        public override string ToString() => (layout ?? GetType().Name) + ":" + path;
    }

    public abstract class InputControl<TValue> : InputControl where TValue : struct
    {
        public abstract TValue ReadValue();
        public override object ReadValueAsObject() => ReadValue();
    }

    namespace Controls
    {
        public class AxisControl : InputControl<float>
        {
            internal float current;

            public AxisControl() { layout = "Axis"; }

            /// <summary>
            /// Returns the raw stored value; the Input System's AxisControl also applies its clamp,
            /// invert, normalize and scale settings, which this stub does not.
            /// </summary>
            public override float ReadValue() => current;
            public override float EvaluateMagnitude() => Mathf.Abs(current);

            /// <summary>Queues a new value; it takes effect at the next InputSystem.Update.</summary>
            public void QueueValue(float value) => InputSystem.Queue(this, value);

            internal virtual void Apply(float value, int update) { current = value; }
        }

        public class ButtonControl : AxisControl
        {
            /// <summary>
            /// One fixed press point for every button in this stub; in the Input System each
            /// ButtonControl has its own pressPoint, which falls back to the global default when
            /// unset.
            /// </summary>
            public const float PressPoint = 0.5f;
            private int pressedUpdate = -1;
            private int releasedUpdate = -1;

            public ButtonControl() { layout = "Button"; }

            public bool isPressed => current >= PressPoint;
            public bool wasPressedThisFrame => pressedUpdate == InputSystem.updateCount && pressedUpdate >= 0;
            public bool wasReleasedThisFrame => releasedUpdate == InputSystem.updateCount && releasedUpdate >= 0;

            /// <summary>Host-facing: presses the button at the next InputSystem.Update.</summary>
            public void Press() => QueueValue(1f);

            /// <summary>Host-facing: releases the button at the next InputSystem.Update.</summary>
            public void Release() => QueueValue(0f);

            internal override void Apply(float value, int update)
            {
                bool was = isPressed;
                base.Apply(value, update);
                if (!was && isPressed)
                {
                    pressedUpdate = update;
                    InputSystem.NotifyPressed(this);
                }
                else if (was && !isPressed) releasedUpdate = update;
            }
        }

        public class KeyControl : ButtonControl
        {
            public KeyControl() { layout = "Key"; }
            public Key keyCode { get; internal set; }
        }

        /// <summary>A button that is pressed while any of its sources is (anyKey, shiftKey, ...).</summary>
        public class AnyOfButtonControl : ButtonControl
        {
            internal readonly List<ButtonControl> Sources = new List<ButtonControl>();

            internal void Sync(int update)
            {
                float value = 0f;
                foreach (var source in Sources) value = Mathf.Max(value, source.ReadValue());
                if (!Mathf.Approximately(value, ReadValue())) Apply(value, update);
            }
        }

        public class Vector2Control : InputControl<Vector2>
        {
            public AxisControl x { get; }
            public AxisControl y { get; }

            public Vector2Control()
            {
                layout = "Vector2";
                x = AddChild(new AxisControl(), "x", "X");
                y = AddChild(new AxisControl(), "y", "Y");
            }

            public override Vector2 ReadValue() => new Vector2(x.ReadValue(), y.ReadValue());
            public override float EvaluateMagnitude() => ReadValue().magnitude;

            /// <summary>Host-facing: sets the vector at the next InputSystem.Update.</summary>
            public void QueueValue(Vector2 value)
            {
                InputSystem.Queue(x, value.x);
                InputSystem.Queue(y, value.y);
            }
        }

        public class DeltaControl : Vector2Control
        {
            public DeltaControl() { layout = "Delta"; }
        }
    }

    public static class InputControlPath
    {
        [Flags]
        public enum HumanReadableStringOptions
        {
            None = 0,
            OmitDevice = 1 << 1,
            UseShortNames = 1 << 2,
        }

        public const char Separator = '/';

        /// <summary>"&lt;Keyboard&gt;/leftShift" gives "Left Shift [Keyboard]"; with OmitDevice just "Left Shift".</summary>
        public static string ToHumanReadableString(string path, HumanReadableStringOptions options = HumanReadableStringOptions.None, InputControl control = null)
        {
            // Of the options, only OmitDevice is checked; UseShortNames, which in the Input System
            // switches to controls' short display names, has no effect here.
            if (string.IsNullOrEmpty(path)) return string.Empty;
            Split(path, out string layout, out string controlPath);
            string controlText;
            var resolved = control ?? InputSystem.FindControl(path);
            if (resolved != null && !(resolved is InputDevice)) controlText = resolved.displayName;
            else
            {
                var parts = new List<string>();
                foreach (var part in controlPath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)) parts.Add(Humanize(part));
                controlText = string.Join("/", parts);
            }
            if (string.IsNullOrEmpty(controlText)) return layout ?? path;
            if ((options & HumanReadableStringOptions.OmitDevice) != 0 || string.IsNullOrEmpty(layout)) return controlText;
            return controlText + " [" + layout + "]";
        }

        public static bool Matches(string expected, InputControl control)
        {
            // Exact matching only: the control path is looked up child by child, so wildcards and
            // usage tags that the Input System accepts in paths match nothing here.
            if (string.IsNullOrEmpty(expected) || control == null) return false;
            Split(expected, out string layout, out string controlPath);
            if (layout != null && !InputSystem.LayoutMatches(control.device, layout)) return false;
            if (string.IsNullOrEmpty(controlPath)) return true;
            var target = control.device?.TryGetChildControl(controlPath);
            return target == control;
        }

        /// <summary>True when the control lies under the given path ("&lt;Keyboard&gt;" covers every key).</summary>
        public static bool MatchesPrefix(string expected, InputControl control)
        {
            if (string.IsNullOrEmpty(expected) || control == null) return false;
            Split(expected, out string layout, out string controlPath);
            if (layout != null && !InputSystem.LayoutMatches(control.device, layout)) return false;
            if (string.IsNullOrEmpty(controlPath)) return true;
            for (var current = control; current != null; current = current.parent)
                if (control.device?.TryGetChildControl(controlPath) == current) return true;
            return false;
        }

        internal static void Split(string path, out string layout, out string controlPath)
        {
            layout = null;
            controlPath = path ?? string.Empty;
            // A leading '/' is read as a layout name in this stub, whereas the Input System reads
            // the first segment of such a path as a device name.
            if (controlPath.StartsWith("<"))
            {
                int close = controlPath.IndexOf('>');
                if (close > 0)
                {
                    layout = controlPath.Substring(1, close - 1);
                    controlPath = controlPath.Substring(close + 1).TrimStart('/');
                }
            }
            else if (controlPath.StartsWith("/"))
            {
                var trimmed = controlPath.Substring(1);
                int slash = trimmed.IndexOf('/');
                layout = slash < 0 ? trimmed : trimmed.Substring(0, slash);
                controlPath = slash < 0 ? string.Empty : trimmed.Substring(slash + 1);
            }
        }

        /// <summary>leftShift -> Left Shift, f1 -> F1, a -> A.</summary>
        internal static string Humanize(string name)
        {
            if (string.IsNullOrEmpty(name)) return name;
            var builder = new StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                char ch = name[i];
                if (i > 0 && char.IsUpper(ch) && !char.IsUpper(name[i - 1])) builder.Append(' ');
                builder.Append(i == 0 || (i > 0 && name[i - 1] == ' ') ? char.ToUpper(ch, CultureInfo.InvariantCulture) : ch);
            }
            return builder.ToString();
        }
    }
}

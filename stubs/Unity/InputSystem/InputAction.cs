// Stand-in for the Input System's InputAction: resolves its bindings on the present devices and raises started/performed/canceled each input update.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value, Button, PassThrough }

    public enum InputActionPhase { Disabled, Waiting, Started, Performed, Canceled }

    public sealed class InputAction : IDisposable
    {
        internal readonly List<InputBinding> bindingList = new List<InputBinding>();
        private event Action<CallbackContext> startedHandlers;
        private event Action<CallbackContext> performedHandlers;
        private event Action<CallbackContext> canceledHandlers;
        private object currentValue;
        private float currentMagnitude;
        private InputControl currentControl;
        private bool actuated;
        private double pressStart;
        private bool holdPerformed;
        private int pressedUpdate = -1;
        private int releasedUpdate = -1;
        private int performedUpdate = -1;
        private Guid actionId = Guid.NewGuid();

        public InputAction(string name = null, InputActionType type = default, string binding = null, string interactions = null,
            string processors = null, string expectedControlType = null)
        {
            this.name = name;
            this.type = type;
            this.interactions = interactions;
            // Processors are stored on the action and on each binding but are never applied when
            // values are read, whereas Unity runs them (scale, invert, deadzone and the like) on
            // every value an action reads.
            this.processors = processors;
            this.expectedControlType = expectedControlType;
            if (!string.IsNullOrEmpty(binding)) AddBinding(binding);
        }

        public string name { get; internal set; }
        public InputActionType type { get; internal set; }
        public Guid id { get => actionId; internal set => actionId = value; }
        public string expectedControlType { get; set; }
        public string interactions { get; internal set; }
        public string processors { get; internal set; }
        public bool wantsInitialStateCheck { get; set; }
        public InputActionMap actionMap { get; internal set; }
        public bool enabled { get; private set; }
        public InputActionPhase phase { get; private set; } = InputActionPhase.Disabled;
        public bool inProgress => phase == InputActionPhase.Started || phase == InputActionPhase.Performed;
        public IReadOnlyList<InputBinding> bindings => bindingList;

        public IReadOnlyList<InputControl> controls
        {
            get
            {
                var list = new List<InputControl>();
                for (int i = 0; i < bindingList.Count; i++)
                {
                    if (bindingList[i].isComposite || !Usable(i)) continue;
                    foreach (var control in InputSystem.FindControls(bindingList[i].effectivePath))
                        if (!list.Contains(control)) list.Add(control);
                }
                return list;
            }
        }

        public event Action<CallbackContext> started { add => startedHandlers += value; remove => startedHandlers -= value; }
        public event Action<CallbackContext> performed { add => performedHandlers += value; remove => performedHandlers -= value; }
        public event Action<CallbackContext> canceled { add => canceledHandlers += value; remove => canceledHandlers -= value; }

        public BindingSyntax AddBinding(string path, string interactions = null, string processors = null, string groups = null)
        {
            bindingList.Add(new InputBinding(path, name, groups, processors, interactions));
            return new BindingSyntax(this, bindingList.Count - 1);
        }

        public void Enable()
        {
            if (enabled) return;
            enabled = true;
            phase = InputActionPhase.Waiting;
            Evaluate(out currentValue, out currentMagnitude, out currentControl);
            // A button already held when the action is enabled does not fire; values are checked on the next update.
            actuated = type == InputActionType.Button && !wantsInitialStateCheck && currentMagnitude >= ButtonControl.PressPoint;
            if (type != InputActionType.Button) { actuated = false; currentValue = null; currentMagnitude = 0f; }
            holdPerformed = actuated;
            if (!InputSystem.EnabledActions.Contains(this)) InputSystem.EnabledActions.Add(this);
        }

        public void Disable()
        {
            if (!enabled) return;
            bool wasInProgress = inProgress;
            enabled = false;
            InputSystem.EnabledActions.Remove(this);
            if (wasInProgress)
            {
                currentValue = null;
                phase = InputActionPhase.Canceled;
                Raise(canceledHandlers, InputActionPhase.Canceled);
            }
            actuated = false;
            phase = InputActionPhase.Disabled;
        }

        public void Dispose() => Disable();

        public TValue ReadValue<TValue>() where TValue : struct
        {
            if (!enabled) return default;
            Evaluate(out object value, out _, out _);
            return Convert<TValue>(value);
        }

        public bool IsPressed()
        {
            if (!enabled) return false;
            Evaluate(out _, out float magnitude, out _);
            return magnitude >= ButtonControl.PressPoint;
        }

        public bool WasPressedThisFrame() => enabled && pressedUpdate == InputSystem.updateCount;

        public int GetBindingIndexForControl(InputControl control)
        {
            if (control == null) return -1;
            for (int i = 0; i < bindingList.Count; i++)
            {
                if (bindingList[i].isComposite || !Usable(i)) continue;
                if (InputSystem.FindControls(bindingList[i].effectivePath).Contains(control)) return i;
            }
            return -1;
        }

        public override string ToString() => actionMap != null ? actionMap.name + "/" + name : name;

        internal void SetBindingOverride(int index, string path)
        {
            if (index < 0 || index >= bindingList.Count) throw new ArgumentOutOfRangeException(nameof(index));
            var binding = bindingList[index];
            binding.overridePath = path;
            bindingList[index] = binding;
        }

        internal void ClearBindingOverride(int index)
        {
            if (index < 0 || index >= bindingList.Count) throw new ArgumentOutOfRangeException(nameof(index));
            var binding = bindingList[index];
            binding.overridePath = null;
            binding.overrideInteractions = null;
            bindingList[index] = binding;
        }

        private InputBinding? Mask => actionMap?.bindingMask ?? actionMap?.asset?.bindingMask;

        private bool Usable(int index)
        {
            var binding = bindingList[index];
            if (string.IsNullOrEmpty(binding.effectivePath)) return false;
            var mask = Mask;
            if (mask == null || binding.isComposite) return true;
            return mask.Value.Matches(binding);
        }

        /// <summary>The strongest binding wins: plain bindings by magnitude, composites from their parts.</summary>
        internal void Evaluate(out object value, out float magnitude, out InputControl control)
        {
            value = null;
            magnitude = 0f;
            control = null;
            for (int i = 0; i < bindingList.Count; i++)
            {
                var binding = bindingList[i];
                if (binding.isPartOfComposite) continue;
                object candidate;
                float strength;
                InputControl source;
                if (binding.isComposite) EvaluateComposite(i, out candidate, out strength, out source);
                else
                {
                    if (!Usable(i)) continue;
                    candidate = null;
                    strength = 0f;
                    source = null;
                    foreach (var found in InputSystem.FindControls(binding.effectivePath))
                    {
                        float m = found.EvaluateMagnitude();
                        if (source == null || m > strength)
                        {
                            strength = m;
                            source = found;
                            candidate = found.ReadValueAsObject();
                        }
                    }
                }
                if (source != null && (control == null || strength > magnitude))
                {
                    value = candidate;
                    magnitude = strength;
                    control = source;
                }
            }
        }

        private void EvaluateComposite(int index, out object value, out float magnitude, out InputControl control)
        {
            value = null;
            magnitude = 0f;
            control = null;
            var parts = new Dictionary<string, float>(StringComparer.OrdinalIgnoreCase);
            bool anyPart = false;
            for (int i = index + 1; i < bindingList.Count && bindingList[i].isPartOfComposite; i++)
            {
                if (!Usable(i)) continue;
                anyPart = true;
                string part = bindingList[i].name ?? string.Empty;
                foreach (var found in InputSystem.FindControls(bindingList[i].effectivePath))
                {
                    float m = found.EvaluateMagnitude();
                    parts.TryGetValue(part, out float previous);
                    if (m > previous || !parts.ContainsKey(part)) parts[part] = Mathf.Max(previous, m);
                    if (control == null || m > magnitude) { control = found; magnitude = m; }
                }
            }
            if (!anyPart) { control = null; return; }
            string composite = bindingList[index].path ?? string.Empty;
            string kind = composite;
            int paren = kind.IndexOf('(');
            if (paren >= 0) kind = kind.Substring(0, paren);
            float Part(string partName) => parts.TryGetValue(partName, out float v) ? v : 0f;
            switch (kind.Trim().ToLowerInvariant())
            {
                case "2dvector":
                case "vector2":
                case "dpad":
                {
                    var vector = new Vector2(Part("right") - Part("left"), Part("up") - Part("down"));
                    bool analog = composite.Replace(" ", string.Empty).Contains("mode=2");
                    // Only "mode=2" keeps the vector unnormalized in this stub, so a composite
                    // with mode=1 is normalized too; in Unity's Vector2 composite only mode 0
                    // (DigitalNormalized) normalizes, and mode 1 (Digital) does not.
                    if (!analog && vector.sqrMagnitude > 0f) vector = vector.normalized;
                    value = vector;
                    magnitude = vector.magnitude;
                    break;
                }
                case "1daxis":
                case "axis":
                {
                    // The composite's parameters, such as minValue, maxValue and whichSideWins,
                    // are not read, so the result is always the positive part minus the negative
                    // part; Unity's axis composite applies those parameters.
                    float axis = Part("positive") - Part("negative");
                    value = axis;
                    magnitude = Mathf.Abs(axis);
                    break;
                }
                case "buttonwithonemodifier":
                case "onemodifier":
                {
                    float button = Part("modifier") >= ButtonControl.PressPoint ? Part("button") : 0f;
                    value = button;
                    magnitude = button;
                    break;
                }
                case "buttonwithtwomodifiers":
                case "twomodifiers":
                {
                    float button = Part("modifier1") >= ButtonControl.PressPoint && Part("modifier2") >= ButtonControl.PressPoint ? Part("button") : 0f;
                    value = button;
                    magnitude = button;
                    break;
                }
                default:
                {
                    float max = 0f;
                    foreach (var v in parts.Values) max = Mathf.Max(max, v);
                    value = max;
                    magnitude = max;
                    break;
                }
            }
        }

        /// <summary>One input update: compares the bindings' state with the last one and raises the phase callbacks.</summary>
        internal void Process(int update)
        {
            Evaluate(out object value, out float magnitude, out InputControl control);
            if (control != null || magnitude > 0f) currentControl = control ?? currentControl;
            string interaction = Interaction(control);
            switch (type)
            {
                case InputActionType.Button:
                    ProcessButton(update, value, magnitude, interaction);
                    break;
                case InputActionType.Value:
                {
                    bool now = magnitude > 0f;
                    bool changed = !Equals(value, currentValue);
                    if (now && !actuated)
                    {
                        actuated = true;
                        currentValue = value;
                        currentMagnitude = magnitude;
                        pressedUpdate = magnitude >= ButtonControl.PressPoint ? update : pressedUpdate;
                        Fire(InputActionPhase.Started);
                        Fire(InputActionPhase.Performed, update);
                    }
                    else if (now && changed)
                    {
                        currentValue = value;
                        currentMagnitude = magnitude;
                        Fire(InputActionPhase.Performed, update);
                    }
                    else if (!now && actuated)
                    {
                        actuated = false;
                        currentValue = null;
                        currentMagnitude = 0f;
                        releasedUpdate = update;
                        Fire(InputActionPhase.Canceled);
                        if (enabled) phase = InputActionPhase.Waiting;
                    }
                    break;
                }
                case InputActionType.PassThrough:
                    if (!Equals(value, currentValue) && !(currentValue == null && magnitude == 0f))
                    {
                        currentValue = value;
                        currentMagnitude = magnitude;
                        Fire(InputActionPhase.Performed, update);
                    }
                    break;
            }
        }

        private void ProcessButton(int update, object value, float magnitude, string interaction)
        {
            bool pressed = magnitude >= ButtonControl.PressPoint;
            double now = InputSystem.Now;
            string kind = interaction;
            int paren = kind.IndexOf('(');
            if (paren >= 0) kind = kind.Substring(0, paren);
            kind = kind.Trim().ToLowerInvariant();
            if (pressed && !actuated)
            {
                actuated = true;
                holdPerformed = false;
                pressStart = now;
                pressedUpdate = update;
                currentValue = value;
                currentMagnitude = magnitude;
                Fire(InputActionPhase.Started);
                if (kind == "hold" || kind == "tap" || (kind == "press" && Parameter(interaction, "behavior", 0f) == 1f)) return;
                holdPerformed = true;
                Fire(InputActionPhase.Performed, update);
            }
            else if (pressed && actuated)
            {
                currentValue = value;
                currentMagnitude = magnitude;
                // The hold time falls back to a fixed 0.4 seconds when the interaction has no
                // duration, where Unity takes it from the input settings' default hold time; the
                // check also runs only when Process is called.
                if (kind == "hold" && !holdPerformed && now - pressStart >= Parameter(interaction, "duration", 0.4f))
                {
                    holdPerformed = true;
                    Fire(InputActionPhase.Performed, update);
                }
            }
            else if (!pressed && actuated)
            {
                actuated = false;
                releasedUpdate = update;
                currentValue = null;
                currentMagnitude = 0f;
                // The tap time falls back to a fixed 0.2 seconds here, and a tap held past it is
                // canceled only on release; Unity takes the default from the input settings and
                // cancels the tap as soon as its time runs out while the button is still held.
                bool releasePerforms = (kind == "tap" && now - pressStart <= Parameter(interaction, "duration", 0.2f))
                    || (kind == "press" && Parameter(interaction, "behavior", 0f) >= 1f);
                if (releasePerforms)
                {
                    Fire(InputActionPhase.Performed, update);
                    if (enabled) phase = InputActionPhase.Waiting;
                    return;
                }
                Fire(InputActionPhase.Canceled);
                if (enabled) phase = InputActionPhase.Waiting;
            }
        }

        private string Interaction(InputControl control)
        {
            if (control != null)
            {
                for (int i = 0; i < bindingList.Count; i++)
                {
                    var binding = bindingList[i];
                    if (binding.isComposite || string.IsNullOrEmpty(binding.effectiveInteractions) || !Usable(i)) continue;
                    if (InputSystem.FindControls(binding.effectivePath).Contains(control)) return binding.effectiveInteractions.Split(';')[0];
                }
            }
            // Only the first entry of a semicolon-separated interaction list is used, and
            // parameters are read from that entry alone; Unity runs every interaction listed on a
            // binding.
            return string.IsNullOrEmpty(interactions) ? string.Empty : interactions.Split(';')[0];
        }

        private static float Parameter(string interaction, string key, float fallback)
        {
            int open = interaction.IndexOf('(');
            if (open < 0) return fallback;
            foreach (var pair in interaction.Substring(open + 1).TrimEnd(')').Split(','))
            {
                var parts = pair.Split('=');
                if (parts.Length == 2 && string.Equals(parts[0].Trim(), key, StringComparison.OrdinalIgnoreCase)
                    && float.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out float parsed)) return parsed;
            }
            return fallback;
        }

        private void Fire(InputActionPhase newPhase, int update = -1)
        {
            phase = newPhase;
            if (newPhase == InputActionPhase.Performed && update >= 0) performedUpdate = update;
            switch (newPhase)
            {
                case InputActionPhase.Started: Raise(startedHandlers, newPhase); break;
                case InputActionPhase.Performed: Raise(performedHandlers, newPhase); break;
                case InputActionPhase.Canceled: Raise(canceledHandlers, newPhase); break;
            }
        }

        private void Raise(Action<CallbackContext> handlers, InputActionPhase raisedPhase)
        {
            if (handlers == null) return;
            var context = new CallbackContext(this, raisedPhase, currentControl, currentValue, InputSystem.Now, pressStart);
            foreach (Action<CallbackContext> handler in handlers.GetInvocationList())
            {
                try { handler(context); }
                catch (Exception exception) { Debug.LogException(exception); }
            }
        }

        internal static TValue Convert<TValue>(object value) where TValue : struct
        {
            if (value == null) return default;
            if (value is TValue same) return same;
            object result = null;
            // Besides exact type matches, this stub reads a float as a bool at the press point, a
            // Vector2 as its magnitude or as a bool, a bool as 0 or 1, and a float as a Vector2,
            // int or double; Unity's ReadValue throws InvalidOperationException when TValue
            // differs from the value type of the control or composite.
            if (typeof(TValue) == typeof(float))
            {
                if (value is Vector2 v) result = v.magnitude;
                else if (value is bool b) result = b ? 1f : 0f;
            }
            else if (typeof(TValue) == typeof(bool))
            {
                if (value is float f) result = f >= ButtonControl.PressPoint;
                else if (value is Vector2 v) result = v.magnitude >= ButtonControl.PressPoint;
            }
            else if (typeof(TValue) == typeof(Vector2) && value is float axis) result = new Vector2(axis, 0f);
            else if (typeof(TValue) == typeof(int) && value is float whole) result = (int)whole;
            else if (typeof(TValue) == typeof(double) && value is float wide) result = (double)wide;
            if (result == null)
                throw new InvalidOperationException("Cannot read value of type '" + typeof(TValue).Name + "' from an action whose value is '" + value.GetType().Name + "'");
            return (TValue)result;
        }

        public struct CallbackContext
        {
            private readonly object value;

            internal CallbackContext(InputAction action, InputActionPhase phase, InputControl control, object value, double time, double startTime)
            {
                this.action = action;
                this.phase = phase;
                this.control = control;
                this.value = value;
                this.time = time;
                this.startTime = startTime;
            }

            public InputAction action { get; }
            public InputActionPhase phase { get; }
            public InputControl control { get; }
            public double time { get; }
            public double startTime { get; }
            public bool performed => phase == InputActionPhase.Performed;

            public TValue ReadValue<TValue>() where TValue : struct => Convert<TValue>(value);

            public override string ToString() => "{ action=" + action + " phase=" + phase + " control=" + control + " }";
        }

        public struct BindingSyntax
        {
            private readonly InputAction owner;
            private readonly int index;

            /// <summary>
            /// This struct only holds the action and the binding index and offers no methods,
            /// unlike Unity's BindingSyntax, which has methods such as WithProcessors and
            /// WithInteractions to change the binding it refers to.
            /// </summary>
            internal BindingSyntax(InputAction action, int bindingIndex) { owner = action; index = bindingIndex; }
        }
    }
}

// Stand-in for the Input System's InputActionRebindingExtensions: binding overrides, their JSON, display strings and interactive rebinding fed by the input update.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public static class InputActionRebindingExtensions
    {
        public static void ApplyBindingOverride(this InputAction action, int bindingIndex, string path)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            action.SetBindingOverride(bindingIndex, path);
        }

        public static void ApplyBindingOverride(this InputAction action, string newPath, string group = null, string path = null)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            var mask = new InputBinding { groups = group, path = path };
            for (int i = 0; i < action.bindings.Count; i++)
                if (!action.bindings[i].isComposite && mask.Matches(action.bindings[i])) { action.SetBindingOverride(i, newPath); return; }
        }

        public static void RemoveBindingOverride(this InputAction action, int bindingIndex)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            action.ClearBindingOverride(bindingIndex);
        }

        public static RebindingOperation PerformInteractiveRebinding(this InputAction action, int bindingIndex = -1)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            var operation = new RebindingOperation().WithAction(action);
            if (bindingIndex >= 0) operation.WithTargetBinding(bindingIndex);
            return operation;
        }

        /// <summary>Listens to the controls pressed in each input update and turns the first fitting one into a binding override.</summary>
        public sealed class RebindingOperation : IDisposable
        {
            private readonly List<string> includePaths = new List<string>();
            private readonly List<string> excludePaths = new List<string>();
            private readonly List<string> cancelPaths = new List<string>();
            private readonly List<InputControl> candidateList = new List<InputControl>();
            private Action<RebindingOperation> onPotentialMatch;
            private Action<RebindingOperation, string> onApplyBinding;
            private Action<RebindingOperation> onComplete;
            private Action<RebindingOperation> onCancel;
            private float timeout;
            private double startTime;
            private string expectedControlType;

            public InputAction action { get; private set; }
            public int bindingIndex { get; private set; } = -1;
            public InputControl selectedControl { get; private set; }
            public bool started { get; private set; }
            public bool completed { get; private set; }
            public bool canceled { get; private set; }

            public RebindingOperation WithAction(InputAction target) { action = target; return this; }
            public RebindingOperation WithTargetBinding(int index) { bindingIndex = index; return this; }
            public RebindingOperation WithExpectedControlType(string layoutName) { expectedControlType = layoutName; return this; }
            public RebindingOperation WithControlsHavingToMatchPath(string path) { includePaths.Add(path); return this; }
            public RebindingOperation WithCancelingThrough(string path) { cancelPaths.Add(path); return this; }
            public RebindingOperation WithTimeout(float seconds) { timeout = seconds; return this; }
            public RebindingOperation OnPotentialMatch(Action<RebindingOperation> callback) { onPotentialMatch = callback; return this; }
            public RebindingOperation OnApplyBinding(Action<RebindingOperation, string> callback) { onApplyBinding = callback; return this; }
            public RebindingOperation OnComplete(Action<RebindingOperation> callback) { onComplete = callback; return this; }
            public RebindingOperation OnCancel(Action<RebindingOperation> callback) { onCancel = callback; return this; }

            public RebindingOperation Start()
            {
                if (started) return this;
                if (action == null) throw new InvalidOperationException("Must set action to rebind");
                if (action.enabled) throw new InvalidOperationException("Cannot rebind action '" + action + "' while it is enabled");
                if (bindingIndex >= action.bindings.Count) throw new ArgumentOutOfRangeException(nameof(bindingIndex));
                started = true;
                completed = false;
                canceled = false;
                startTime = InputSystem.Now;
                if (!InputSystem.Rebinds.Contains(this)) InputSystem.Rebinds.Add(this);
                return this;
            }

            public void Cancel()
            {
                if (!started) return;
                Stop();
                canceled = true;
                onCancel?.Invoke(this);
            }

            public void Complete()
            {
                if (!started) return;
                Stop();
                if (selectedControl != null)
                {
                    string path = selectedControl.LayoutPath;
                    if (onApplyBinding != null) onApplyBinding(this, path);
                    else if (bindingIndex >= 0) action.ApplyBindingOverride(bindingIndex, path);
                    else action.ApplyBindingOverride(path);
                }
                completed = true;
                onComplete?.Invoke(this);
            }

            public void Dispose()
            {
                Stop();
                candidateList.Clear();
            }

            public RebindingOperation Reset()
            {
                Stop();
                candidateList.Clear();
                selectedControl = null;
                completed = canceled = false;
                return this;
            }

            private void Stop()
            {
                started = false;
                InputSystem.Rebinds.Remove(this);
            }

            /// <summary>
            /// In this stub only pressed buttons reach an operation, so a stick, trigger axis or
            /// other value control is never picked. The Input System's rebinding instead watches
            /// every control that changes past its magnitude threshold, buttons and axes alike.
            /// </summary>
            internal void Process(IReadOnlyList<ButtonControl> pressed)
            {
                if (!started) return;
                foreach (var control in pressed)
                {
                    if (!started) return;
                    if (control is AnyOfButtonControl) continue;
                    foreach (var cancel in cancelPaths)
                    {
                        if (InputControlPath.Matches(cancel, control)) { Cancel(); return; }
                    }
                    if (!Fits(control)) continue;
                    candidateList.Clear();
                    candidateList.Add(control);
                    selectedControl = control;
                    if (onPotentialMatch != null) onPotentialMatch(this);
                    else Complete();
                    return;
                }
                if (started && timeout > 0f && InputSystem.Now - startTime >= timeout) Cancel();
            }

            private bool Fits(InputControl control)
            {
                // Of the expected control types, this stub checks only "Button" and lets every
                // control through for any other layout name. The Input System instead accepts only
                // controls whose layout is, or derives from, the one named.
                if (!string.IsNullOrEmpty(expectedControlType) && string.Equals(expectedControlType, "Button", StringComparison.OrdinalIgnoreCase)
                    && !(control is ButtonControl)) return false;
                if (includePaths.Count > 0)
                {
                    bool any = false;
                    foreach (var path in includePaths) if (InputControlPath.MatchesPrefix(path, control)) any = true;
                    if (!any) return false;
                }
                foreach (var path in excludePaths) if (InputControlPath.MatchesPrefix(path, control)) return false;
                return true;
            }
        }
    }
}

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

        public static void ApplyBindingOverride(this InputAction action, int bindingIndex, InputBinding bindingOverride)
            => action.ApplyBindingOverride(bindingIndex, bindingOverride.overridePath);

        public static void RemoveBindingOverride(this InputAction action, int bindingIndex)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            action.ClearBindingOverride(bindingIndex);
        }

        public static void RemoveAllBindingOverrides(this InputAction action)
        {
            for (int i = 0; i < action.bindings.Count; i++) action.ClearBindingOverride(i);
        }

        public static void RemoveAllBindingOverrides(this IEnumerable<InputAction> actions)
        {
            foreach (var action in actions) action.RemoveAllBindingOverrides();
        }

        public static string GetBindingDisplayString(this InputAction action, int bindingIndex, InputBinding.DisplayStringOptions options = default)
        {
            if (action == null || bindingIndex < 0 || bindingIndex >= action.bindings.Count) return string.Empty;
            var binding = action.bindings[bindingIndex];
            if (!binding.isComposite) return binding.ToDisplayString(options);
            var parts = new List<string>();
            for (int i = bindingIndex + 1; i < action.bindings.Count && action.bindings[i].isPartOfComposite; i++)
                parts.Add(action.bindings[i].ToDisplayString(options));
            return string.Join("/", parts);
        }

        public static string GetBindingDisplayString(this InputAction action, InputBinding.DisplayStringOptions options = default, string group = null)
        {
            if (action == null) return string.Empty;
            var mask = group != null ? InputBinding.MaskByGroup(group) : default(InputBinding?);
            var parts = new List<string>();
            for (int i = 0; i < action.bindings.Count; i++)
            {
                var binding = action.bindings[i];
                if (binding.isPartOfComposite) continue;
                if (mask != null && !binding.isComposite && !mask.Value.Matches(binding)) continue;
                var text = action.GetBindingDisplayString(i, options);
                if (!string.IsNullOrEmpty(text)) parts.Add(text);
            }
            return string.Join(" | ", parts);
        }

        /// <summary>Overrides as JSON {"bindings":[{"action":"Map/Action","id":"...","path":"..."}]}.</summary>
        public static string SaveBindingOverridesAsJson(this IEnumerable<InputAction> actions)
        {
            var builder = new StringBuilder("{\"bindings\":[");
            bool first = true;
            foreach (var action in actions)
            {
                foreach (var binding in action.bindings)
                {
                    if (binding.overridePath == null) continue;
                    if (!first) builder.Append(',');
                    first = false;
                    builder.Append("{\"action\":").Append(System.Text.Json.JsonSerializer.Serialize(action.ToString()))
                        .Append(",\"id\":\"").Append(binding.id).Append("\",\"path\":")
                        .Append(System.Text.Json.JsonSerializer.Serialize(binding.overridePath)).Append('}');
                }
            }
            return builder.Append("]}").ToString();
        }

        public static void LoadBindingOverridesFromJson(this IEnumerable<InputAction> actions, string json, bool removeExisting = true)
        {
            var list = new List<InputAction>(actions);
            if (removeExisting) foreach (var action in list) action.RemoveAllBindingOverrides();
            if (string.IsNullOrEmpty(json)) return;
            using (var document = System.Text.Json.JsonDocument.Parse(json))
            {
                if (!document.RootElement.TryGetProperty("bindings", out var entries)) return;
                foreach (var entry in entries.EnumerateArray())
                {
                    if (!entry.TryGetProperty("id", out var idElement) || !Guid.TryParse(idElement.GetString(), out var id)) continue;
                    string path = entry.TryGetProperty("path", out var pathElement) ? pathElement.GetString() : null;
                    foreach (var action in list)
                        for (int i = 0; i < action.bindings.Count; i++)
                            if (action.bindings[i].id == id) action.SetBindingOverride(i, path);
                }
            }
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
            public IReadOnlyList<InputControl> candidates => candidateList;
            public bool started { get; private set; }
            public bool completed { get; private set; }
            public bool canceled { get; private set; }
            public string expectedControlTypeName => expectedControlType;

            public RebindingOperation WithAction(InputAction target) { action = target; return this; }
            public RebindingOperation WithTargetBinding(int index) { bindingIndex = index; return this; }
            public RebindingOperation WithExpectedControlType(string layoutName) { expectedControlType = layoutName; return this; }
            public RebindingOperation WithControlsHavingToMatchPath(string path) { includePaths.Add(path); return this; }
            public RebindingOperation WithControlsExcluding(string path) { excludePaths.Add(path); return this; }
            public RebindingOperation WithCancelingThrough(string path) { cancelPaths.Add(path); return this; }
            public RebindingOperation WithCancelingThrough(InputControl control) { cancelPaths.Add(control.LayoutPath); return this; }
            public RebindingOperation WithTimeout(float seconds) { timeout = seconds; return this; }
            public RebindingOperation OnMatchWaitForAnother(float seconds) => this;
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

/*
 * Turns input actions into display text for the Keyboard&Mouse group, and expands
 * {input:ActionName} tokens in templates. Formatted control names are cached by path. The cache is
 * cleared when devices are added, removed or reconfigured, so names are computed again.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.InputSystem;

namespace CallaDex.Core
{
    public static class InputBindingText
    {
        public const string Unassigned = "미지정";
        private static readonly Regex Token = new Regex(@"\{input:([^{}]+)\}");
        private static readonly InputBinding KeyboardMouse = InputBinding.MaskByGroup("Keyboard&Mouse");
        /// <summary>
        /// Keyed case-insensitively by effective binding path.
        /// </summary>
        private static readonly Dictionary<string, string> ControlNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetNames()
        {
            ControlNames.Clear();
            // Removing before adding keeps a single subscription if this runs again in the same
            // domain.
            InputSystem.onDeviceChange -= DeviceChanged;
            InputSystem.onDeviceChange += DeviceChanged;
        }
        private static void DeviceChanged(InputDevice device, InputDeviceChange change)
        {
            if (change == InputDeviceChange.ConfigurationChanged || change == InputDeviceChange.Added || change == InputDeviceChange.Removed)
                ControlNames.Clear();
        }

        public static string Format(string template, InputManager input = null)
        {
            // Null, empty and token-free templates are returned unchanged. A token naming an
            // unknown action becomes Unassigned.
            if (string.IsNullOrEmpty(template) || !template.Contains("{input:")) return template;
            input = InputManager.Resolve(input);
            return Token.Replace(template, match => ForAction(input != null ? input.FindPresentationAction(match.Groups[1].Value) : null));
        }

        public static string Get(string actionName, InputManager input = null)
        { input = InputManager.Resolve(input); return ForAction(input != null ? input.FindPresentationAction(actionName) : null); }

        public static string ForAction(InputAction action, int slot = 0)
        {
            if (action == null) return Unassigned;
            // Only slots 0 and 1 exist.
            if (slot < 0 || slot > 1) return Unassigned;

            // Only the first Keyboard&Mouse binding is described. Composite headers are skipped,
            // so a composite is found through its first matching part.
            for (int start = 0; start < action.bindings.Count; start++)
            {
                InputBinding owner = action.bindings[start];
                if (owner.isComposite || !KeyboardMouse.Matches(owner)) continue;
                if (!owner.isPartOfComposite) return ForSlot(action, slot);

                Dictionary<string, string> values = new Dictionary<string, string>();
                // Consumes the rest of the composite's parts. It keeps the first part for each
                // name and skips parts from other groups.
                while (start < action.bindings.Count && action.bindings[start].isPartOfComposite)
                {
                    InputBinding part = action.bindings[start];
                    if (KeyboardMouse.Matches(part) && !values.ContainsKey(part.name)) values.Add(part.name, ForSlot(action, slot, part.name));
                    start++;
                }
                // A four-direction composite is shown in up, left, down, right order, so WASD
                // reads W · A · S · D. Other composites follow the dictionary's enumeration order.
                if (values.ContainsKey("up") && values.ContainsKey("left") && values.ContainsKey("down") && values.ContainsKey("right"))
                    return string.Join(" · ", values["up"], values["left"], values["down"], values["right"]);
                return string.Join(" · ", values.Values);
            }
            return Unassigned;
        }

        public static string ForSlot(InputAction action, int slot, string part = null)
            => BindingName(action, KeyBindingSettings.FindSlot(action, slot, part));

        public static string BindingName(InputAction action, int index)
        {
            if (action == null || index < 0 || index >= action.bindings.Count) return Unassigned;
            InputBinding binding = action.bindings[index];
            // effectivePath includes any override, so rebinding changes the text.
            string path = binding.effectivePath;
            if (string.IsNullOrEmpty(path)) return Unassigned;
            // Five mouse buttons get fixed names, checked before the cache.
            switch (path.ToLowerInvariant())
            {
                case "<mouse>/leftbutton": return "마우스 왼쪽 버튼";
                case "<mouse>/rightbutton": return "마우스 오른쪽 버튼";
                case "<mouse>/middlebutton": return "마우스 휠 버튼";
                case "<mouse>/forwardbutton": return "마우스 앞으로 버튼";
                case "<mouse>/backbutton": return "마우스 뒤로 버튼";
            }
            string cached;
            if (ControlNames.TryGetValue(path, out cached)) return cached;
            // OmitDevice drops the device name from the readable text.
            string formatted = InputControlPath.ToHumanReadableString(path, InputControlPath.HumanReadableStringOptions.OmitDevice, null);
            ControlNames[path] = formatted;
            return formatted;
        }
    }
}

/*
 * Decides which bindings of a Player-map action a player may rebind, finds a binding index from a
 * UI slot, checks and applies override paths, and saves or restores those overrides as JSON keyed
 * by binding id. Every public entry point passes through IsEditable, so rebind, save and load all
 * agree on the same set of bindings. Load clears every editable override before reapplying the
 * saved ones. As a result, a binding missing from the saved data falls back to its default instead
 * of keeping a stale override.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

namespace CallaDex.Core
{
    /// <summary>장치별 바인딩 그룹으로 키/버튼을 고정하고 저장된 대체 경로를 검증한다.</summary>
    public static class KeyBindingSettings
    {
        /// <summary>
        /// A mask that matches any binding whose groups include the Keyboard&amp;Mouse control
        /// scheme.
        /// </summary>
        private static readonly InputBinding KeyboardMouse =
            InputBinding.MaskByGroup("Keyboard&Mouse");

        public static bool IsEditable(InputAction action, int index)
        {
            // A null action or an out-of-range index is never editable, so callers can pass raw
            // indices without checking them first.
            if (action == null || index < 0 || index >= action.bindings.Count)
                return false;
            var binding = action.bindings[index];
            // The composite parent row itself is never rebound, only its parts. An action that
            // belongs to a map not named Player is locked, while an action with no map passes this
            // check.
            if (binding.isComposite
                || (action.actionMap != null && action.actionMap.name != "Player"))
                return false;
            // Non-button actions, such as a Vector2 movement action, can only be edited through
            // their composite parts.
            if (action.type != InputActionType.Button && !binding.isPartOfComposite)
                return false;
            // Either condition is enough, so a binding with no group qualifies if its current path
            // is a keyboard key or mouse button.
            return (KeyboardMouse.Matches(binding) || IsButtonPath(binding.path));
        }

        /// <summary>
        /// Only slots 0 and 1 exist. With part null, the search counts plain bindings; with a part
        /// name such as "up", it counts composite parts with that name, ignoring case.
        /// </summary>
        public static int FindSlot(InputAction action, int slot, string part = null)
        {
            if (action == null || slot < 0 || slot > 1)
                return -1;
            int found = 0;
            for (int i = 0; i < action.bindings.Count; i++)
            {
                if (!IsEditable(action, i))
                    continue;
                InputBinding b = action.bindings[i];
                bool matches = string.IsNullOrEmpty(part)
                    ? !b.isPartOfComposite
                    : b.isPartOfComposite
                        && string.Equals(part, b.name,
                            StringComparison.OrdinalIgnoreCase);
                // The post-increment compares before counting. For slot 1, the first match tests 0
                // == 1 and sets found to 1, then the second match tests 1 == 1 and returns its
                // index.
                if (matches && found++ == slot)
                    return i;
            }
            return -1;
        }

        public static bool IsButtonPath(string path)
        {
            if (string.IsNullOrEmpty(path))
                return false;
            const string keyboard = "<Keyboard>/";
            if (path.StartsWith(keyboard,
                StringComparison.OrdinalIgnoreCase))
            {
                string key = path.Substring(keyboard.Length);
                // Digits are accepted directly. Enum.TryParse also accepts numeric text, so
                // without this branch and the letter check below, "5" would parse as whatever Key
                // member has the value 5.
                if (key.Length == 1 && key[0] >= '0' && key[0] <= '9')
                    return true;
                // The key name must parse, ignoring case, to a defined Key member. None is
                // refused, and Escape is refused because the error text reserves Esc for
                // cancelling.
                return key.Length > 0
                    && char.IsLetter(key[0])
                    && Enum.TryParse(key, true, out Key parsed)
                    && Enum.IsDefined(typeof(Key), parsed)
                    && parsed != Key.None && parsed != Key.Escape;
            }
            // Mouse paths must match one of these five button paths exactly once lowercased.
            // Position, scroll and other mouse controls are refused.
            string lower = path.ToLowerInvariant();
            return lower == "<mouse>/leftbutton"
                || lower == "<mouse>/rightbutton"
                || lower == "<mouse>/middlebutton"
                || lower == "<mouse>/forwardbutton"
                || lower == "<mouse>/backbutton";
        }

        public static bool TryRebind(
            InputAction action, int index, string path, out string error)
        {
            error = null;
            if (!IsEditable(action, index))
            {
                error = "변경할 키 슬롯을 찾을 수 없습니다.";
                return false;
            }
            // Null is refused, but an empty string passes and is stored as an override with no
            // path. Save and Load also keep that empty override.
            if (path == null || (path.Length > 0 && !IsButtonPath(path)))
            {
                error = "키보드 키 또는 마우스 버튼을 선택하세요. Esc는 취소에 사용합니다.";
                return false;
            }
            // The override goes onto the action at runtime only. It is written to storage only
            // when a caller persists the string returned by Save.
            action.ApplyBindingOverride(index, path);
            return true;
        }

        public static string Save(InputActionAsset actions)
        {
            var entries = new List<Entry>();
            foreach (var action in actions)
            {
                for (int i = 0; i < action.bindings.Count; i++)
                {
                    var binding = action.bindings[i];
                    // Only editable bindings with a non-null override are recorded, so an
                    // empty-path override is saved but an untouched default is not.
                    if (IsEditable(action, i) && binding.overridePath != null)
                        entries.Add(new Entry {
                            id = binding.id.ToString(),
                            path = binding.overridePath
                        });
                }
            }
            // With no overrides, an empty string is returned rather than JSON. Load treats an
            // empty string as "use defaults".
            return entries.Count == 0
                ? string.Empty
                : JsonUtility.ToJson(new SavedBindings
                {
                    version = 1,
                    bindings = entries.ToArray()
                });
        }

        public static void Load(InputActionAsset actions, string json)
        {
            foreach (var action in actions)
            {
                for (int i = 0; i < action.bindings.Count; i++)
                {
                    if (IsEditable(action, i))
                        action.RemoveBindingOverride(i);
                }
            }
            // Blank input or text over 65536 characters leaves every editable binding at its
            // default, since the overrides were already removed above.
            if (string.IsNullOrWhiteSpace(json) || json.Length > 65536)
                return;
            SavedBindings saved;
            try
            {
                // Malformed JSON makes JsonUtility throw ArgumentException. The catch turns that
                // into a plain return with defaults in place.
                saved = JsonUtility.FromJson<SavedBindings>(json);
            }
            catch (ArgumentException)
            {
                return;
            }
            if (saved == null || saved.version != 1 || saved.bindings == null)
                return;
            var paths = new Dictionary<Guid, string>();
            foreach (var entry in saved.bindings)
            {
                // Entries with an unparseable id, a null path, or a non-empty path that is not a
                // button path are dropped. If two entries share an id, the later one wins.
                if (entry != null && Guid.TryParse(entry.id, out Guid id)
                    && entry.path != null
                    && (entry.path.Length == 0 || IsButtonPath(entry.path)))
                    paths[id] = entry.path;
            }
            foreach (var action in actions)
            {
                for (int i = 0; i < action.bindings.Count; i++)
                {
                    // A saved id only takes effect on a binding that is still editable, so ids of
                    // non-editable or removed bindings are ignored.
                    if (IsEditable(action, i) && paths.TryGetValue(
                        action.bindings[i].id, out string path))
                        action.ApplyBindingOverride(i, path);
                }
            }
        }

        /// <summary>
        /// JsonUtility serializes these public fields by name, so the stored shape is
        /// {"version":1,"bindings":[{"id":...,"path":...}]}. Renaming a field breaks data that was
        /// already saved.
        /// </summary>
        [Serializable]
        private sealed class SavedBindings
        {
            /// <summary>
            /// Load rejects any value other than 1.
            /// </summary>
            public int version;
            public Entry[] bindings;
        }

        [Serializable]
        private sealed class Entry
        {
            /// <summary>
            /// The binding's Guid in string form, matched against InputBinding.id when loading.
            /// </summary>
            public string id;
            public string path;
        }
    }
}

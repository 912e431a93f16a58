// Stand-in for the Input System's InputBinding: a path with groups, composite flags and a runtime override.
using System;

namespace UnityEngine.InputSystem
{
    [Serializable]
    public struct InputBinding : IEquatable<InputBinding>
    {
        public const char Separator = ';';

        public string name { get; set; }
        private string m_Id;
        public string path { get; set; }
        public string overridePath { get; set; }
        public string interactions { get; set; }
        public string overrideInteractions { get; set; }
        public string processors { get; set; }
        public string groups { get; set; }
        public string action { get; set; }
        public bool isComposite { get; set; }
        public bool isPartOfComposite { get; set; }

        /// <summary>
        /// Unlike Unity's constructor, which leaves the id unset, this stub gives every constructed
        /// binding a new random id, so Matches, which checks ids whenever one is set, accepts only
        /// a binding with that same id.
        /// </summary>
        public InputBinding(string path, string action = null, string groups = null, string processors = null, string interactions = null, string name = null)
            : this()
        {
            this.path = path;
            this.action = action;
            this.groups = groups;
            this.processors = processors;
            this.interactions = interactions;
            this.name = name;
            m_Id = Guid.NewGuid().ToString();
        }

        public Guid id
        {
            get => Guid.TryParse(m_Id, out var parsed) ? parsed : Guid.Empty;
            set => m_Id = value.ToString();
        }

        /// <summary>The override when one is set (an empty override unbinds), else the path.</summary>
        public string effectivePath => overridePath ?? path;
        public string effectiveInteractions => overrideInteractions ?? interactions;

        public static InputBinding MaskByGroup(string group) => new InputBinding { groups = group };

        /// <summary>True when every field set on this mask is met by the binding (groups: any shared group).</summary>
        public bool Matches(InputBinding binding)
        {
            if (path != null && !string.Equals(path, binding.path, StringComparison.OrdinalIgnoreCase)
                && !string.Equals(path, binding.effectivePath, StringComparison.OrdinalIgnoreCase)) return false;
            if (action != null && !string.Equals(action, binding.action, StringComparison.OrdinalIgnoreCase)) return false;
            if (name != null && !string.Equals(name, binding.name, StringComparison.OrdinalIgnoreCase)) return false;
            if (!string.IsNullOrEmpty(m_Id) && id != binding.id) return false;
            if (groups != null)
            {
                if (string.IsNullOrEmpty(binding.groups)) return false;
                bool any = false;
                foreach (var wanted in groups.Split(Separator))
                {
                    if (wanted.Length == 0) continue;
                    foreach (var have in binding.groups.Split(Separator))
                        if (string.Equals(wanted.Trim(), have.Trim(), StringComparison.OrdinalIgnoreCase)) any = true;
                }
                if (!any) return false;
            }
            return true;
        }

        /// <summary>
        /// Equality here is case-sensitive and ignores interactions and processors, while Unity's
        /// Equals also compares those and ignores case.
        /// </summary>
        public bool Equals(InputBinding other) => string.Equals(effectivePath, other.effectivePath) && string.Equals(groups, other.groups)
            && string.Equals(action, other.action) && string.Equals(name, other.name) && isComposite == other.isComposite && isPartOfComposite == other.isPartOfComposite;
        public override bool Equals(object obj) => obj is InputBinding other && Equals(other);
        public override int GetHashCode() => (effectivePath ?? string.Empty).GetHashCode();

        public override string ToString() => (action != null ? action + ":" : string.Empty) + effectivePath + (groups != null ? "[" + groups + "]" : string.Empty);
    }
}

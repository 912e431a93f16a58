/*
 * Marks one ResourceNode's mesh renderers for the tutorial glow. Static reference counts let
 * several instances mark the same renderer, which stays listed until its last owner clears it.
 * Apply always clears the previous target first and subscribes to OnDepleted, so a depleted node
 * removes its own marks.
 */
using System.Collections.Generic;
using CallaDex.Resource;
using UnityEngine;

namespace CallaDex.Tutorial
{
    public sealed class TutorialResourceOutline
    {
        /// <summary>
        /// Counts how many instances currently mark each renderer.
        /// </summary>
        static readonly Dictionary<Renderer, int> owners = new Dictionary<Renderer, int>();
        static readonly List<Renderer> activeRenderers = new List<Renderer>();
        readonly List<Renderer> marked = new List<Renderer>();
        ResourceNode target;
        public static IReadOnlyList<Renderer> ActiveRenderers => activeRenderers;
        public static int ActiveCount { get; private set; }
        public bool HasTarget => target != null && !target.IsDepleted && marked.Count > 0;

        public void Apply(ResourceNode node)
        {
            // Re-applying the same live, marked node does nothing, so calling it every frame is
            // cheap.
            if (node == target && HasTarget) return;
            Clear();
            if (node == null || node.IsDepleted) return;
            target = node;
            foreach (var ownedRenderer in node.GetComponentsInChildren<Renderer>(true))
            {
                if (!(ownedRenderer is MeshRenderer) && !(ownedRenderer is SkinnedMeshRenderer)) continue;
                // Skips renderers whose nearest ResourceNode is a nested child node rather than
                // this one.
                if (ownedRenderer.GetComponentInParent<ResourceNode>() != node) continue;
                if (owners.TryGetValue(ownedRenderer, out int count)) owners[ownedRenderer] = count + 1;
                else { owners.Add(ownedRenderer, 1); activeRenderers.Add(ownedRenderer); }
                marked.Add(ownedRenderer);
            }
            // ActiveCount counts instances that have at least one renderer marked, not renderers.
            if (marked.Count > 0) ActiveCount++;
            target.OnDepleted += HandleDepleted;
        }

        void HandleDepleted(ResourceNode _) => Clear();

        public void Clear()
        {
            if (target != null) target.OnDepleted -= HandleDepleted;
            // This mirrors the increment in Apply, which happened only when something was marked.
            if (marked.Count > 0) ActiveCount--;
            foreach (var ownedRenderer in marked)
            {
                int count = owners[ownedRenderer];
                // If two outlines mark the same renderer, its count is 2. Clearing one leaves 1,
                // so the renderer stays in ActiveRenderers.
                if (count > 1) owners[ownedRenderer] = count - 1;
                else { owners.Remove(ownedRenderer); activeRenderers.Remove(ownedRenderer); }
            }
            marked.Clear();
            target = null;
        }
    }
}

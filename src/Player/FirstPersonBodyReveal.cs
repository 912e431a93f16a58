/*
 * Temporarily forces a set of skinned mesh renderers to draw, then puts them back as they were.
 * Collect or CollectAllPlayers chooses the renderers and sizes the snapshot arrays. Reveal records
 * each renderer's enabled flag and shadow mode before changing them, and Restore writes those
 * values back. The revealed flag pairs the two calls, so repeating either one does nothing.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;

namespace CallaDex.Player
{
    /// <summary>
    /// 1인칭에서 감춰 둔 캐릭터 메시를 잠시 그린다.
    /// 모델을 다시 읽거나 위치를 옮기지 않고 가시성과 그림자만 바꾼다.
    /// </summary>
    public sealed class FirstPersonBodyReveal
    {
        private SkinnedMeshRenderer[] renderers =
            Array.Empty<SkinnedMeshRenderer>();
        /// <summary>
        /// Parallel to renderers by index; Reveal fills it and Restore reads it.
        /// </summary>
        private bool[] wasEnabled = Array.Empty<bool>();
        private ShadowCastingMode[] shadowModes =
            Array.Empty<ShadowCastingMode>();
        private bool revealed;

        public int TrackedCount => renderers.Length;

        public void Collect(Transform root)
        {
            if (root == null)
            {
                Reset();
                return;
            }

            Assign(root.GetComponentsInChildren<SkinnedMeshRenderer>(true));
        }

        public void CollectAllPlayers()
        {
            var found = new System.Collections.Generic.List<SkinnedMeshRenderer>();
            // Gathers renderers under every PlayerLook in the scene, inactive children included,
            // in no set order.
            foreach (var playerLook in UnityEngine.Object.FindObjectsByType<PlayerLook>(
                FindObjectsSortMode.None))
            {
                found.AddRange(playerLook.GetComponentsInChildren<SkinnedMeshRenderer>(true));
            }

            Assign(found.ToArray());
        }

        /// <summary>
        /// Replacing the set clears revealed, so a Restore that follows does nothing for the new
        /// set.
        /// </summary>
        private void Assign(SkinnedMeshRenderer[] found)
        {
            renderers = found;
            wasEnabled = new bool[renderers.Length];
            shadowModes = new ShadowCastingMode[renderers.Length];
            revealed = false;
        }

        private void Reset()
        {
            renderers = Array.Empty<SkinnedMeshRenderer>();
            wasEnabled = Array.Empty<bool>();
            shadowModes = Array.Empty<ShadowCastingMode>();
            revealed = false;
        }

        public void Reveal()
        {
            // A second Reveal would overwrite the snapshot with the already revealed state, which
            // is why it returns early.
            if (revealed)
            {
                return;
            }

            revealed = true;
            for (var i = 0; i < renderers.Length; i++)
            {
                var renderer = renderers[i];
                if (renderer == null)
                {
                    continue;
                }

                wasEnabled[i] = renderer.enabled;
                shadowModes[i] = renderer.shadowCastingMode;
                renderer.enabled = true;
                // A shadow-only renderer would still not draw when enabled, so it switches to On;
                // other modes are kept.
                if (renderer.shadowCastingMode == ShadowCastingMode.ShadowsOnly)
                {
                    renderer.shadowCastingMode = ShadowCastingMode.On;
                }
            }
        }

        public void Restore()
        {
            if (!revealed)
            {
                return;
            }

            revealed = false;
            for (var i = 0; i < renderers.Length; i++)
            {
                var renderer = renderers[i];
                // Renderers destroyed since collection compare equal to null and are skipped.
                if (renderer == null)
                {
                    continue;
                }

                renderer.enabled = wasEnabled[i];
                renderer.shadowCastingMode = shadowModes[i];
            }
        }
    }
}

/*
 * Each frame, AddRenderPasses picks the renderers to glow and loads them into the single GlowPass
 * made in Create. It takes them from a subclass list, or else from
 * HighlightLayerSwap.ActiveRenderers filtered by Wants. It then copies the glow settings into that
 * pass and queues it. Create must run first, because while the pass is null nothing is queued.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.Universal;

namespace CallaDex.Interaction
{
    /// <summary>
    /// Draws a glow around the renderers that stand on the highlight layers (HighlightLayerSwap),
    /// or around the renderers a subclass lists itself.
    /// </summary>
    public class InteractionGlowFeature : ScriptableRendererFeature
    {
        [Serializable]
        public class GlowSettings
        {
            public RenderPassEvent renderPassEvent = RenderPassEvent.AfterRenderingTransparents;
            public LayerMask highlightLayers;
            public Color glowColor = new Color(1f, 0.85f, 0.35f);
            [Min(0f)] public float glowRadius = 4f;
            [Min(0f)] public float glowIntensity = 1f;
            [Min(0.01f)] public float falloff = 1.5f;
            [Range(0f, 1f)] public float pulseAmount = 0.25f;
            [Min(0f)] public float pulseSpeed = 2f;
        }

        public GlowSettings settings = new GlowSettings();

        private GlowPass pass;

        /// <summary>
        /// The pass is queued only while something is to glow.
        /// </summary>
        protected virtual bool HasTargets
        {
            get
            {
                foreach (Renderer renderer in HighlightLayerSwap.ActiveRenderers)
                    if (Wants(renderer)) return true;
                return false;
            }
        }

        /// <summary>
        /// Renderers drawn whatever their layer; null means the highlight layers choose them.
        /// </summary>
        protected virtual IReadOnlyList<Renderer> ExplicitRenderers => null;

        public override void Create()
        {
            // renderPassEvent is read only here, so changing it later has no effect until Create
            // runs again; the other settings are read on every AddRenderPasses call.
            pass = new GlowPass { renderPassEvent = settings.renderPassEvent };
        }

        public override void AddRenderPasses(ScriptableRenderer renderer, ref RenderingData renderingData)
        {
            if (pass == null || !HasTargets) return;
            // The same pass and list are reused on every call, so the previous call's targets are
            // dropped first.
            pass.Targets.Clear();
            IReadOnlyList<Renderer> explicitRenderers = ExplicitRenderers;
            if (explicitRenderers != null)
            {
                // Listed renderers still need IsDrawn, but they skip the layer mask.
                for (int i = 0; i < explicitRenderers.Count; i++)
                    if (HighlightLayerSwap.IsDrawn(explicitRenderers[i])) pass.Targets.Add(explicitRenderers[i]);
            }
            else
            {
                foreach (Renderer candidate in HighlightLayerSwap.ActiveRenderers)
                    if (Wants(candidate)) pass.Targets.Add(candidate);
            }
            // The list can still be empty here when every listed renderer fails IsDrawn.
            if (pass.Targets.Count == 0) return;
            pass.Color = settings.glowColor;
            pass.Radius = settings.glowRadius;
            pass.Falloff = settings.falloff;
            // The pulse swings the intensity by pulseAmount around its set value.
            pass.Intensity = settings.glowIntensity
                * (1f + settings.pulseAmount * Mathf.Sin(Time.unscaledTime * settings.pulseSpeed * Mathf.PI));
            // With the defaults (intensity 1, pulseAmount 0.25, pulseSpeed 2), the intensity
            // swings between 0.75 and 1.25 once per second of unscaled time.
            renderer.EnqueuePass(pass);
        }

        private bool Wants(Renderer renderer)
        {
            // The renderer's layer must be a set bit in the mask. For example, layer 8 needs bit
            // 256.
            return HighlightLayerSwap.IsDrawn(renderer)
                && (settings.highlightLayers.value & (1 << renderer.gameObject.layer)) != 0;
        }

        private sealed class GlowPass : ScriptableRenderPass
        {
            public readonly List<Renderer> Targets = new List<Renderer>();
            public Color Color;
            public float Radius;
            public float Intensity;
            public float Falloff;
        }
    }
}

/*
 * A URP renderer feature built on InteractionGlowFeature. It draws the glow only while some
 * TutorialResourceOutline is active, and takes its renderers from that class's static list.
 */
using System.Collections.Generic;
using CallaDex.Interaction;
using CallaDex.Resource;
using UnityEngine;
using UnityEngine.Rendering.Universal;

namespace CallaDex.Tutorial
{
    // A tutorial-only blue glow for the resource renderers marked by TutorialResourceOutline.
    public sealed class TutorialResourceGlowFeature : InteractionGlowFeature
    {
        protected override bool HasTargets => TutorialResourceOutline.ActiveCount > 0;
        protected override IReadOnlyList<Renderer> ExplicitRenderers => TutorialResourceOutline.ActiveRenderers;

        public override void Create()
        {
            // -1 sets every bit of the layer mask, so layers never filter which renderers glow.
            settings.highlightLayers = -1;
            settings.glowColor = new Color(0.22f, 0.72f, 1f);
            settings.glowRadius = 6f;
            settings.glowIntensity = 1.6f;
            settings.falloff = 2f;
            settings.pulseAmount = 0f;
            base.Create();
        }
    }
}

/*
 * Builds a decorative stall from primitives under a station transform. It has two capped posts
 * with rope bindings, a rope sagging between them, and a tilted signpost with two planks, pegs and
 * two text labels. Install assembles the hierarchy and relies on Part for colliderless, optionally
 * tinted primitives. Label creates centred single-line TextMeshPro text styled by the game's
 * typography and theme. Part works both in play mode and in the editor.
 */
using CallaDex.UI;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace CallaDex.Stage
{
    internal static class DemoUpgradeStall
    {
        internal static void Install(Transform station)
        {
            // An existing child with this name means the stall is already there, so repeated calls
            // don't stack copies.
            if (station.Find("Demo upgrade stall") != null)
                return;
            var root = new GameObject("Demo upgrade stall").transform;
            root.SetParent(station, false);
            // The stall sits 0.75 below the station's origin and is turned 90° about Y.
            root.localPosition = new Vector3(0f, -0.75f, 0f);
            root.localRotation = Quaternion.Euler(0f, 90f, 0f);
            // Both materials are shared by every part; tints go through property blocks, so
            // different colours don't create material instances.
            var wood = Resources.Load<Material>("RuntimeMaterials/Lit");
            var rope = Resources.Load<Material>("Bomb/Rope");
            var darkWood = new Color(0.28f, 0.16f, 0.085f);
            var lightWood = new Color(0.66f, 0.43f, 0.22f);
            // Posts stand at x ±1.35, matching the rope's endpoints RopePoint(0) and RopePoint(1).
            foreach (float x in new[] { -1.35f, 1.35f })
            {
                Part(root, x < 0f ? "Left post" : "Right post",
                    PrimitiveType.Cube, new Vector3(x, .5f, 0f),
                    new Vector3(.15f, 1f, .15f), wood, darkWood);
                Part(root, "Post cap", PrimitiveType.Cube,
                    new Vector3(x, 1.02f, 0f), new Vector3(.2f, .08f, .2f), wood, lightWood);
                // Three thin rings stacked 0.035 apart, at heights 0.88, 0.915 and 0.95 near the
                // top of each post.
                for (int i = 0; i < 3; i++)
                    Part(root, "Rope binding", PrimitiveType.Cylinder,
                        new Vector3(x, .88f + i * .035f, 0f),
                        new Vector3(.22f, .018f, .22f), rope, Color.white);
            }
            // A single sagging rope reads as a barrier instead of twin rails.
            var ropes = new GameObject("Rope").transform;
            ropes.SetParent(root, false);
            // Twelve straight pieces approximate the curve. Each cylinder sits at the middle of
            // its chord and is rotated from up onto the chord. Its Y scale is half the chord
            // length because Unity's default cylinder is two units tall.
            const int segments = 12;
            for (int i = 0; i < segments; i++)
            {
                Vector3 a = RopePoint(i / (float)segments), b = RopePoint((i + 1) / (float)segments);
                Part(ropes, "Rope segment", PrimitiveType.Cylinder,
                    (a + b) * .5f, new Vector3(.045f, (b - a).magnitude * .5f, .045f),
                    rope, Color.white).localRotation = Quaternion.FromToRotation(Vector3.up, b - a);
            }
            var sign = new GameObject("Wooden signpost").transform;
            sign.SetParent(root, false);
            // Placed beyond the right post at x 1.95, with a slight yaw and roll so it looks
            // hand-planted.
            sign.localPosition = new Vector3(1.95f, 0f, -0.18f);
            sign.localRotation = Quaternion.Euler(0f, -8f, -3f);
            Part(sign, "Sign stake", PrimitiveType.Cube,
                new Vector3(0f, .58f, .03f), new Vector3(.11f, 1.16f, .11f), wood, darkWood);
            // Layered boards and pegs carry the rough carved look without extra art assets.
            Part(sign, "Upper plank", PrimitiveType.Cube,
                new Vector3(0f, 1.22f, 0f), new Vector3(1.25f, .32f, .09f),
                wood, new Color(.78f, .59f, .35f));
            Part(sign, "Lower plank", PrimitiveType.Cube,
                new Vector3(.025f, .892f, 0f), new Vector3(1.2f, .32f, .09f),
                wood, new Color(.73f, .53f, .3f));
            foreach (float side in new[] { -.51f, .51f })
                Part(sign, "Wood peg", PrimitiveType.Cube,
                    new Vector3(side, 1.24f, -.052f), new Vector3(.025f, .025f, .015f),
                    wood, darkWood);
            // Labels sit 0.055 in front of the planks, just ahead of the pegs at 0.052, so the
            // text isn't hidden inside the boards.
            Label(sign, "Preparing", "준비 중", new Vector3(0f, 1.16f, -.055f),
                new Vector2(1.08f, .32f), 2.8f);
            Label(sign, "Release hint", "정식 출시 때 만나요",
                new Vector3(.025f, .88f, -.055f), new Vector2(1.08f, .2f), 1.1f);
        }

        /// <summary>
        /// x runs linearly between the posts. Height is 0.92 at both ends and dips by 1.12·t·(1−t),
        /// reaching 0.92 − 0.28 = 0.64 at t = 0.5.
        /// </summary>
        private static Vector3 RopePoint(float t) =>
            new Vector3(Mathf.Lerp(-1.35f, 1.35f, t), .92f - 1.12f * t * (1f - t), 0f);

        private static Transform Part(Transform parent, string name, PrimitiveType shape,
            Vector3 position, Vector3 scale, Material material, Color color)
        {
            var part = GameObject.CreatePrimitive(shape);
            part.name = name;
            part.transform.SetParent(parent, false);
            part.transform.localPosition = position;
            part.transform.localScale = scale;
            // The collider is disabled first because Destroy only takes effect later in the frame.
            // Outside play mode Destroy can't be used, so DestroyImmediate removes it instead.
            var collider = part.GetComponent<Collider>();
            collider.enabled = false;
            if (Application.isPlaying)
                Object.Destroy(collider);
            else
                Object.DestroyImmediate(collider);
            var renderer = part.GetComponent<Renderer>();
            renderer.sharedMaterial = material;
            // White means untinted and leaves the shared material as is. Otherwise the colour is
            // set under both property names, so the tint applies whichever one the material's
            // shader reads.
            if (color != Color.white)
            {
                var block = new MaterialPropertyBlock();
                block.SetColor("_BaseColor", color);
                block.SetColor("_Color", color);
                renderer.SetPropertyBlock(block);
            }
            return part.transform;
        }

        private static void Label(Transform parent, string name, string value,
            Vector3 position, Vector2 size, float fontSize)
        {
            // sizeDelta sets the text box in the sign's local units. Zero spacing and no wrapping
            // keep each label to one centred line inside its plank.
            var label = new GameObject(name, typeof(TextMeshPro)).GetComponent<TextMeshPro>();
            label.transform.SetParent(parent, false);
            label.transform.localPosition = position;
            label.rectTransform.sizeDelta = size;
            JourneyTypography.Apply(label, fontSize, false);
            // The wooden plank is small in perspective; medium weight reads cleaner on it.
            JourneyTypography.ApplyWeight(label, FontWeight.Medium);
            label.lineSpacing = label.paragraphSpacing = 0f;
            label.textWrappingMode = TextWrappingModes.NoWrap;
            label.color = JourneyTheme.Ink;
            label.alignment = TextAlignmentOptions.Center;
            label.text = value;
        }
    }
}

/*
 * Draws short-lived combat feedback on its own overlay canvas: a full-screen red edge that fades
 * after damage, and pooled guard shield images placed over targets. Show calls only reset timers
 * and targets, while Advance adds the caller's elapsed time and redraws, so nothing changes unless
 * the owner calls it every frame with the view camera. Shield images are reused per target or when
 * idle, and new ones are made only when none is free. Clear hides everything and releases targets.
 */
using System.Collections.Generic;
using CallaDex.Player;
using UnityEngine;
using UnityEngine.UI;

namespace CallaDex.Combat
{
    /// <summary>
    /// Screen-space combat feedback: a damage edge and guard shields over targets.
    /// All animation advances only by the elapsed time handed to Advance.
    /// </summary>
    public sealed class CombatFeedbackHud
    {
        /// <summary>
        /// The canvas draws above overlay canvases with a lower sorting order.
        /// </summary>
        public const int SortingOrder = 20;
        private const float EdgeAlpha = 0.55f;
        private const float ShieldHeight = 1.9f;
        private const float ShieldScreenFraction = 0.045f;
        /// <summary>
        /// The edge fades over 0.12 s and each shield lives 0.15 s.
        /// </summary>
        private const float EdgeLifetime = 0.12f;
        private const float ShieldLifetime = 0.15f;

        private sealed class Shield
        {
            public RawImage Image;
            public Transform Target;
            public Vector3 Point;
            public bool LocalFirstPerson;
            public bool Active => Elapsed < ShieldLifetime;
            /// <summary>
            /// Starting Elapsed at the lifetime makes a new slot inactive until ShowShield sets it
            /// to 0.
            /// </summary>
            public float Elapsed = ShieldLifetime;
        }

        private static readonly Color EdgeColor = new Color(0.85f, 0.05f, 0.04f, 1f);
        private static readonly Color ShieldColor = Color.white;

        private readonly RectTransform canvasRoot;
        private readonly RawImage edge;
        /// <summary>
        /// Starting at the lifetime keeps the edge hidden until ShowDamageEdge.
        /// </summary>
        private float edgeElapsed = EdgeLifetime;
        private Texture2D shieldTexture;
        private readonly List<Shield> shields = new List<Shield>();

        public CombatFeedbackHud(Transform parent)
        {
            GameObject root = new GameObject("Combat feedback HUD",
                typeof(RectTransform));
            root.transform.SetParent(parent, false);
            Canvas canvas = root.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            canvas.sortingOrder = SortingOrder;
            canvasRoot = (RectTransform)root.transform;

            edge = CreateImage("Damage edge", CreateEdgeTexture());
            RectTransform edgeRect = edge.rectTransform;
            edgeRect.anchorMin = Vector2.zero;
            edgeRect.anchorMax = Vector2.one;
            // Full anchors with zero offsets stretch the edge over the whole canvas.
            edgeRect.offsetMin = edgeRect.offsetMax = Vector2.zero;
            edge.enabled = false;
        }

        public bool EdgeVisible => edge != null && edge.enabled;
        public int ActiveShields
        {
            get
            {
                int count = 0;
                foreach (Shield shield in shields) if (shield.Active) count++;
                return count;
            }
        }

        public void ShowDamageEdge()
        {
            edgeElapsed = 0;
            DrawEdge();
        }

        public void ShowShield(Transform target, Vector3 point, bool localFirstPerson = false)
        {
            Shield shield = null;
            // A shield already following this target is restarted in place; otherwise the first
            // idle slot is taken. Slots whose image was destroyed are skipped, and a null target
            // never matches.
            foreach (Shield candidate in shields)
            {
                if (candidate.Image == null) continue;
                if (candidate.Target == target && target != null) { shield = candidate; break; }
                    if (!candidate.Active && shield == null) shield = candidate;
            }
            // A new image is created only when no slot fits; the shield texture is loaded once and
            // shared by all shields.
            if (shield == null)
            {
                UnityEngine.Texture2D shieldTexture =
                    this.shieldTexture != null ? this.shieldTexture
                        : (this.shieldTexture = CreateShieldTexture());
                shield = new Shield
                {
                    Image = CreateImage("Guard shield", shieldTexture)
                };
                shield.Image.rectTransform.anchorMin =
                    shield.Image.rectTransform.anchorMax = Vector2.zero;
                shields.Add(shield);
            }
            shield.Target = target;
            shield.Point = point;
            shield.LocalFirstPerson = localFirstPerson;
            // Elapsed 0 makes the shield active; it is first positioned on the next Advance.
            shield.Elapsed = 0;
        }

        public void Advance(float deltaTime, Camera view)
        {
            // Negative or NaN elapsed times are ignored entirely.
            if (!(deltaTime >= 0)) return;
            // The edge is also redrawn on the step that passes its lifetime, which hides it.
            if (edgeElapsed < EdgeLifetime)
            {
                edgeElapsed += deltaTime;
                DrawEdge();
            }
            foreach (Shield shield in shields)
            {
                if (shield.Image == null) continue;
                // Inactive shields are still drawn so that their images get switched off.
                if (shield.Active) shield.Elapsed += deltaTime;
                DrawShield(shield, view);
            }
        }

        public void Clear()
        {
            edgeElapsed = EdgeLifetime;
            DrawEdge();
            foreach (Shield shield in shields)
            {
                shield.Elapsed = ShieldLifetime; shield.Target = null;
                if (shield.Image != null) shield.Image.enabled = false;
            }
        }

        private void DrawEdge()
        {
            if (edge == null) return;
            bool visible = edgeElapsed < EdgeLifetime;
            edge.enabled = visible;
            if (!visible) return;
            Color color = EdgeColor;
            // Alpha falls linearly from 0.55 to 0; at 0.06 s it is 0.275.
            color.a = EdgeAlpha * (1 - edgeElapsed / EdgeLifetime);
            edge.color = color;
        }

        private void DrawShield(Shield shield, Camera view)
        {
            // Position preference: 0.18 above the top of the body renderer's bounds, else 1.9
            // above the target's origin, else the stored world point when there is no target.
            Vector3 world = shield.Target != null
                ? shield.Target.position + Vector3.up * ShieldHeight
                : shield.Point;
            if (shield.Target != null)
            {
                PlayerLook look = shield.Target.GetComponent<PlayerLook>();
                // The body renderer comes from PlayerLook when present, else from the first
                // skinned mesh among the target's children.
                Renderer body = look != null ? look.BodyRenderer
                    : shield.Target.GetComponentInChildren<SkinnedMeshRenderer>();
                if (body != null)
                {
                    Bounds b = body.bounds;
                    world = new Vector3(b.center.x, b.max.y + 0.18f, b.center.z);
                }
            }
            Vector3 screen = view != null ? view.WorldToScreenPoint(world)
                : Vector3.back;
            // The local player's own first-person shield is pinned at the horizontal centre, 60
            // percent up the camera's pixel rect, with positive depth so it shows.
            if (shield.LocalFirstPerson && view != null)
                screen = new Vector3(view.pixelRect.x + view.pixelWidth * 0.5f,
                    view.pixelRect.y + view.pixelHeight * 0.6f, 1);
            // Points behind the camera have a depth at or below 0 and are hidden.
            bool visible = shield.Active && screen.z > 0;
            shield.Image.enabled = visible;
            if (!visible) return;

            float urgency = shield.Elapsed / ShieldLifetime;
            // The size is 4.5 percent of screen height, starting 15 percent larger and easing to
            // normal over the first third of the lifetime. At 1080 pixels that is about 55.9, then
            // 48.6 pixels.
            float size = Screen.height * ShieldScreenFraction
                * Mathf.Lerp(1.15f, 1.0f, Mathf.Clamp01(urgency * 3));
            RectTransform rect = shield.Image.rectTransform;
            Canvas canvas = canvasRoot.GetComponent<Canvas>();
            // Overlay canvases convert screen points with no camera.
            Camera screenCamera = canvas.renderMode == RenderMode.ScreenSpaceOverlay
                ? null : canvas.worldCamera;
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(
                canvasRoot, screen, screenCamera, out Vector2 point))
            {
                rect.anchorMax = rect.anchorMin = new Vector2(0.5f, 0.5f);
                rect.anchoredPosition = point;
            }
            // Dividing by the scale factor turns pixel sizes into canvas units; the image is 1.15
            // times taller than it is wide.
            float scale = Mathf.Max(0.01f, canvas.scaleFactor);
            rect.sizeDelta = new Vector2(size, size * 1.15f) / scale;
            Color color = ShieldColor;
            // The shield is fully opaque for the first 70 percent of its lifetime, then fades
            // linearly to zero; at urgency 0.85 its alpha is 0.5.
            color.a = urgency < 0.7f ? 1 : 1 - (urgency - 0.7f) / 0.3f;
            shield.Image.color = color;
        }

        private RawImage CreateImage(string name, Texture texture)
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(canvasRoot, false);
            RawImage image = go.AddComponent<RawImage>();
            image.texture = texture;
            // Raycasts are off so the feedback never intercepts pointer input, and images start
            // hidden.
            image.raycastTarget = false;
            image.enabled = false;
            return image;
        }

        /// <summary>Loads the feedback imagery from Resources.</summary>
        private static Texture2D CreateEdgeTexture() =>
            Resources.Load<Texture2D>("Combat/Feedback/DamageEdge");

        /// <summary>
        /// Called lazily from ShowShield the first time a new shield image is needed.
        /// </summary>
        private static Texture2D CreateShieldTexture() =>
            Resources.Load<Texture2D>("Combat/Feedback/Shield");
    }
}

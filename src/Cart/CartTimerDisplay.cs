/*
 * Two runtime-built components for the cart train. CartTimerDisplay creates a small canvas in code
 * with a large number label, a detail label and a thin progress bar. Initialize must run before
 * Present, because Present uses the labels without a null check. FaceCamera then either billboards
 * the panel beside the cart in world space, fading it with distance, or pins it to the screen in
 * first person. CartTrainAppendSocket follows the tail of a CartTrainComposer's train each
 * LateUpdate and shows a green ring while the local player carries a pending purchase. On
 * interaction it sends that purchase through a dedicated-session shop request, a direct purchase
 * on the authority, or a request to CartNetworkState.
 */
using CallaDex.Core;
using CallaDex.Interaction;
using CallaDex.Network;
using CallaDex.Network.Dedicated;
using CallaDex.Player;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CallaDex.Cart
{
    /// <summary>Cart timer UI shown beside the cart, or on screen in first person.</summary>
    public sealed class CartTimerDisplay : MonoBehaviour
    {
        /// <summary>
        /// Present always paints the detail in Cream, and Gold is the fill's starting colour before
        /// the first Present.
        /// </summary>
        public static readonly Color Cream = new Color32(245, 239, 216, 255);
        public static readonly Color Gold = new Color32(237, 188, 91, 255);
        public static readonly Color Danger = new Color32(255, 110, 86, 255);
        /// <summary>
        /// Only Initialize assigns these, so they stay null until it runs.
        /// </summary>
        public TMP_Text Number { get; private set; }
        public TMP_Text Detail { get; private set; }
        /// <summary>
        /// The panel is the root of the whole UI and also serves as the "already initialized" flag.
        /// </summary>
        RectTransform panel;
        RectTransform track;
        RectTransform fill;
        Canvas canvas;
        CanvasGroup group;
        /// <summary>
        /// A local position that each world-space FaceCamera call reapplies to the panel.
        /// </summary>
        Vector3 offset;

        public void SetVisible(bool visible)
        {
            // Does nothing before Initialize.
            if (panel != null) panel.gameObject.SetActive(visible);
        }

        /// <summary>Creates the persistent text UI.</summary>
        public void Initialize(Vector3 position, TMP_FontAsset fallback = null)
        {
            // A second call returns at once and keeps the first offset and font.
            if (panel != null) return;
            offset = position;
            // The root panel is 280 by 64 units. Its children stack downward: number at +13,
            // detail at -17, bar at -35.
            panel = Rect("Timer", transform, 280f, 64f, 0f);
            canvas = panel.gameObject.AddComponent<Canvas>();
            // The canvas starts in world space; FaceCamera switches the mode on every call.
            canvas.renderMode = RenderMode.WorldSpace;
            group = panel.gameObject.AddComponent<CanvasGroup>();
            // The CanvasGroup makes the timer ignore pointer input, and its alpha carries the
            // distance fade.
            group.blocksRaycasts = false;
            group.interactable = false;
            // Loads a named font from Resources and uses the caller's font only when that lookup
            // finds nothing.
            TMP_FontAsset font = Resources.Load<TMP_FontAsset>("JourneyKoreanMedium") ?? fallback;
            Number = Label("Number", 28f, 13f, font);
            Detail = Label("Detail", 16f, -17f, font);
            track = Rect("Track", panel, 180f, 3f, -35f);
            Image trackImage = track.gameObject.AddComponent<Image>();
            trackImage.color = new Color32(25, 31, 29, 190);
            trackImage.raycastTarget = false;
            // The fill's pivot sits at its left edge and is shifted left by half the 180-unit
            // track width. Widening the fill therefore grows the bar rightward from the track's
            // left end.
            fill = Rect("Fill", track, 180f, 3f, 0f);
            fill.pivot = new Vector2(0f, 0.5f);
            fill.anchoredPosition = new Vector2(-90f, 0f);
            Image fillImage = fill.gameObject.AddComponent<Image>();
            fillImage.color = Gold;
            fillImage.raycastTarget = false;
        }

        /// <summary>Updates number, detail, progress, and urgency.</summary>
        public void Present(string number, string detail, float progress, bool showBar, Color color)
        {
            // Requires Initialize to have run, because Number, Detail, track and fill are used
            // without checks.
            Number.text = number;
            Number.color = color;
            Detail.text = detail;
            Detail.color = Cream;
            // A null or empty detail hides the second line, leaving only the number.
            Detail.gameObject.SetActive(!string.IsNullOrEmpty(detail));
            // The fill is a child of the track, so hiding the track hides the whole bar.
            track.gameObject.SetActive(showBar);
            // Progress is clamped to 0..1 before scaling. For example, 0.25 gives a fill 45 units
            // wide, and 1.4 gives the full 180.
            fill.sizeDelta = new Vector2(180f * Mathf.Clamp01(progress), 3f);
            fill.GetComponent<Image>().color = color;
        }

        /// <summary>Places the text beside the cart and turns it toward the camera.</summary>
        public void FaceCamera(Camera camera, bool firstPerson = false)
        {
            // Does nothing until Initialize has built the panel, or when there is no camera.
            if (panel == null || camera == null) return;
            canvas.renderMode = firstPerson ? RenderMode.ScreenSpaceCamera : RenderMode.WorldSpace;
            // Only screen-space mode needs a camera, so world space clears it.
            canvas.worldCamera = firstPerson ? camera : null;
            if (firstPerson)
            {
                // Puts the screen plane just past the near clip plane.
                canvas.planeDistance = camera.nearClipPlane + 0.1f;
                // Anchors at 0.3 of the height move the text and bar below screen centre in first
                // person; the world-space branch resets them to 0.5.
                Number.rectTransform.anchorMin = Number.rectTransform.anchorMax = new Vector2(0.5f, 0.3f);
                Detail.rectTransform.anchorMin = Detail.rectTransform.anchorMax = new Vector2(0.5f, 0.3f);
                track.anchorMin = track.anchorMax = new Vector2(0.5f, 0.3f);
                // In first person the timer is always fully opaque, whatever the distance.
                group.alpha = 1f;
                return;
            }
            Number.rectTransform.anchorMin = Number.rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
            Detail.rectTransform.anchorMin = Detail.rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
            track.anchorMin = track.anchorMax = new Vector2(0.5f, 0.5f);
            // Position, scale and size are reapplied on every world-space call so the panel
            // returns to its place beside the cart after a first-person frame.
            panel.localPosition = offset;
            // At 0.0055 scale the 280-unit panel is about 1.54 world units wide.
            panel.localScale = Vector3.one * 0.0055f;
            panel.sizeDelta = new Vector2(280f, 64f);
            // Copying the camera's rotation keeps the panel parallel to the view plane.
            panel.rotation = camera.transform.rotation;
            float distance = Vector3.Distance(camera.transform.position, transform.position);
            // Fully visible up to 11 units away and gone at 14 or more. For example, 12.5 units
            // gives (14 - 12.5) / 3 = 0.5 alpha.
            group.alpha = Mathf.Clamp01((14f - distance) / 3f);
        }

        /// <summary>
        /// Builds one centred, non-wrapping, outlined text row, 280 by 34 units, under the panel at
        /// height y.
        /// </summary>
        TMP_Text Label(string name, float size, float y, TMP_FontAsset font)
        {
            RectTransform rect = Rect(name, panel, 280f, 34f, y);
            TextMeshProUGUI label = rect.gameObject.AddComponent<TextMeshProUGUI>();
            label.font = font;
            label.fontSize = size;
            label.alignment = TextAlignmentOptions.Center;
            label.raycastTarget = false;
            label.textWrappingMode = TextWrappingModes.NoWrap;
            label.outlineColor = new Color32(12, 21, 18, 230);
            label.outlineWidth = 0.18f;
            return label;
        }

        /// <summary>
        /// Creates a UI object sized w by h and centred horizontally at height y. Parenting with
        /// worldPositionStays false keeps these local values.
        /// </summary>
        static RectTransform Rect(string name, Transform parent, float w, float h, float y)
        {
            RectTransform rect = new GameObject(name, typeof(RectTransform))
                .GetComponent<RectTransform>();
            rect.SetParent(parent, false);
            rect.sizeDelta = new Vector2(w, h);
            rect.anchoredPosition = new Vector2(0f, y);
            return rect;
        }
    }

    /// <summary>Single append opening on any non-empty functional cart.</summary>
    public class CartTrainAppendSocket : MonoBehaviour, IInteractable,
        IInteractionRangeLimited, IInteractionActorGated
    {
        /// <summary>
        /// Set by Initialize. While it is null there is no tail and the socket cannot be used.
        /// </summary>
        CartTrainComposer composer;
        LineRenderer marker;
        Material markerMaterial;
        /// <summary>
        /// Cached by UpdateAnchor and read by IsInteractable.
        /// </summary>
        bool hasTail;

        public Transform Transform => transform;
        public float MaxInteractionRange => 3f;

        /// <summary>
        /// Checks from the local player's point of view: there must be a tail, and the local
        /// carrier must hold a pending purchase that is not an upgrade part.
        /// </summary>
        public bool IsInteractable
        {
            get
            {
                if (!hasTail) return false;
                PlayerCartCarry local = PlayerCartCarry.Local;
                return local != null && local.IsCarrying && local.IsPendingPurchase
                    && !local.IsUpgradePart;
            }
        }

        /// <summary>
        /// Runs the same carry checks on the given actor, found through its parent chain, but does
        /// not check for a tail.
        /// </summary>
        public bool CanInteract(GameObject actor)
        {
            if (actor == null) return false;
            PlayerCartCarry carry = actor.GetComponentInParent<PlayerCartCarry>();
            return carry != null && carry.IsCarrying && carry.IsPendingPurchase && !carry.IsUpgradePart;
        }

        public bool IsFormationFull => composer != null && composer.IsOptionalFormationFull;

        /// <summary>
        /// Empty unless the local player carries a pending purchase. It scans every purchase stand
        /// on each read and uses the prompt of the first stand whose kind matches the held cart;
        /// otherwise it builds a prompt from the held cart's name.
        /// </summary>
        public string InteractionPrompt
        {
            get
            {
                PlayerCartCarry carry = PlayerCartCarry.Local;
                if (carry == null || !carry.IsCarrying || !carry.IsPendingPurchase) return string.Empty;
                foreach (CartPurchaseStand s in FindObjectsByType<CartPurchaseStand>(
                    FindObjectsSortMode.None))
                    if (s.Kind == carry.Held) return s.ConnectionPrompt;
                return carry.HeldName + " 뒤에 추가";
            }
        }

        /// <summary>Wires the explicit opening to its train.</summary>
        public void Initialize(CartTrainComposer train)
        {
            // Adds a trigger box, a 16-point closed ellipse marker and a runtime material. The
            // material belongs to this socket and is destroyed in OnDestroy.
            composer = train;
            BoxCollider trigger = gameObject.AddComponent<BoxCollider>();
            trigger.isTrigger = true;
            trigger.size = new Vector3(1.8f, 1.25f, 0.65f);
            marker = gameObject.AddComponent<LineRenderer>();
            marker.useWorldSpace = false;
            marker.loop = true;
            marker.positionCount = 16;
            marker.startWidth = marker.endWidth = 0.045f;
            markerMaterial = RuntimeMaterialLibrary.Create("RuntimeMaterials/Unlit");
            markerMaterial.SetColor("_BaseColor", new Color(0.35f, 1f, 0.57f));
            marker.sharedMaterial = markerMaterial;
            for (int i = 0; i < 16; i++)
            {
                // Steps of 2π/16, or 22.5 degrees, tracing an ellipse 0.42 wide and 0.3 tall in
                // the socket's local XY plane.
                float angle = i * Mathf.PI * 2f / 16f;
                marker.SetPosition(i, new Vector3(Mathf.Cos(angle) * 0.42f,
                    Mathf.Sin(angle) * 0.3f, 0f));
            }
            // Reuses an existing preview so repeated setup does not stack components.
            if (!TryGetComponent(out CartAppendPreview preview))
                preview = gameObject.AddComponent<CartAppendPreview>();
            preview.Initialize(this, train);
            // Places the socket at the tail right away instead of waiting for the next LateUpdate.
            UpdateAnchor();
        }

        void LateUpdate()
        {
            // Freezes anchoring and marker updates while simulation time is not advancing.
            if (!SimulationTime.Advancing) return;
            UpdateAnchor();
            if (marker != null)
            {
                PlayerCartCarry local = PlayerCartCarry.Local;
                marker.enabled = IsInteractable && local != null && local.IsCarrying
                    && local.IsPendingPurchase;
            }
        }

        /// <summary>
        /// Returns false when the train has no tail. Otherwise it places the socket 0.85 up and 1.3
        /// behind the tail in the tail's local axes, with the tail's rotation. For example, a tail
        /// at the origin with identity rotation puts the socket at (0, 0.85, -1.3).
        /// </summary>
        public bool UpdateAnchor()
        {
            hasTail = composer != null && composer.TryGetTail(out _);
            if (!hasTail) return false;
            composer.TryGetTail(out Transform tail);
            transform.SetPositionAndRotation(
                tail.position + tail.rotation * new Vector3(0f, 0.85f, -1.3f), tail.rotation);
            return true;
        }

        /// <summary>Opens the append purchase gate.</summary>
        public bool Interact(GameObject actor)
        {
            // Chooses one of three paths: a dedicated session, local authority, or a request from
            // a client.
            if (!CanInteract(actor)) return false;
            bool? dedicated = PlayerOwnership.TryDedicated(actor.transform);
            if (dedicated.HasValue)
            {
                // On a dedicated session, succeeds only if ownership says yes, the checks and
                // reach still pass, and the shop request with code 4 and the held kind returns a
                // nonzero value.
                return dedicated.Value && CanInteract(actor) && UpdateAnchor() && FunctionalCart.CanReach(
                    actor, transform, MaxInteractionRange)
                    && DedicatedSessionClient.Active.Shop.Request(4,
                        (int)actor.GetComponentInParent<PlayerCartCarry>().Held, 0, null) != 0u;
            }
            if (FunctionalCart.HasAuthority)
            {
                // The authority performs the purchase itself and reports the outcome through the
                // maintenance notice.
                bool opened = TryAttach(actor);
                UI.MaintenancePurchaseNotice.ReportFor(actor, opened, false);
                return opened;
            }
            if (!CanInteract(actor) || CartNetworkState.Instance == null) return false;
            // A client only asks for the append and returns true once the request is sent, not
            // when the purchase succeeds.
            CartNetworkState.Instance.RequestAppendCartRequest();
            return true;
        }

        public bool TryAttach(GameObject actor)
        {
            // Authority only. It needs a tail and allows a reach of 3.5 rather than
            // MaxInteractionRange.
            if (!FunctionalCart.HasAuthority || !UpdateAnchor()
                || !FunctionalCart.CanReach(actor, transform, 3.5f)) return false;
            PlayerCartCarry carry = actor.GetComponentInParent<PlayerCartCarry>();
            // The purchase must come from a stand in this socket's scene.
            if (carry == null || !carry.IsCarrying || !carry.IsPendingPurchase
                || carry.PurchaseSource == null
                || carry.PurchaseSource.gameObject.scene != gameObject.scene) return false;
            bool opened = carry.PurchaseSource.Purchase(actor);
            // A successful purchase can change the tail, so the socket re-anchors immediately.
            if (opened) UpdateAnchor();
            return opened;
        }

        void OnDestroy()
        {
            if (markerMaterial == null) return;
            // Destroy is used in play mode and DestroyImmediate outside it, where deferred
            // destruction does not run.
            if (Application.isPlaying) Destroy(markerMaterial);
            else DestroyImmediate(markerMaterial);
        }
    }
}

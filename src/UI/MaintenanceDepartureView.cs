/*
 * Builds screen-overlay UI for maintenance areas at runtime: a large departure countdown, a
 * stage-prepare line and a short-lived result cue for shop requests, plus shared helpers for
 * labels and paper-card backgrounds. MaintenanceDepartureView binds to one MaintenanceContext and
 * creates its countdown canvas under that context. Refresh must be called again and again to
 * update the number and its scale pulse, and the static CountdownVisible mirrors whether that
 * countdown is showing. MaintenancePurchaseNotice polls the active dedicated session each frame,
 * subscribes to its shop's request and result events, and matches each result to a request id it
 * recorded. MaintenancePaperStyle layers backgrounds from TutorialPaperStyle pieces.
 */
using System.Collections.Generic;
using CallaDex.Stage;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace CallaDex.UI
{
    /// <summary>One shared facility notice kept above ordinary prompts while the local player is in it.</summary>
    [DisallowMultipleComponent]
    public sealed class MaintenanceDepartureView : MonoBehaviour
    {
        /// <summary>
        /// The bound facility; its transform parents the countdown canvas, and Refresh reads its
        /// counts, deadline and server clock on every call.
        /// </summary>
        MaintenanceContext context;
        /// <summary>
        /// Countdown canvas object; non-null means Bind finished building it, and Clear destroys
        /// it.
        /// </summary>
        GameObject root;
        TMP_Text status;

        /// <summary>
        /// Runs at subsystem registration before the first scene loads, so a static left true by an
        /// earlier play session (for example with domain reload off) does not carry over.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void ResetVisibility() => CountdownVisible = false;

        /// <summary>Exact composition guard used to hide stale host/client PC tooltips during countdown.</summary>
        public static bool CountdownVisible { get; private set; }

        /// <summary>
        /// Rebinding to the same context while its canvas is alive does nothing. Any other value
        /// first tears down the old canvas and material through Clear, so passing null simply
        /// unbinds. A non-null value gets a fresh overlay canvas parented under the context, so
        /// destroying the context also removes it.
        /// </summary>
        public void Bind(MaintenanceContext value)
        {
            if (context == value && root != null) return;
            Clear();
            context = value;
            if (value == null) return;

            root = new GameObject("MaintenanceDeparture", typeof(RectTransform));
            root.transform.SetParent(context.transform, false);
            Canvas canvas = root.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            // Above conversational nameplates but below the slightly larger Korean vote prompt.
            canvas.sortingOrder = 32750;
            InGameHudView.ConfigureScale(root.AddComponent<CanvasScaler>());
            // A 320 by 120 label of font size 72 at screen centre; MakeRect puts the anchor and
            // pivot on the same point, so the zero position centres it exactly.
            status = MakeLabel("Countdown", root.transform,
                new Vector2(.5f, .5f), Vector2.zero, new Vector2(320, 120), 72);
            status.alignment = TextAlignmentOptions.Center;
            // The displayed countdown changes every second; use the face atlas directly rather than
            // allocating/cutting a dynamic SDF glyph on every visual tick.
            status.font = JourneyTypography.KoreanBold;
            status.fontWeight = FontWeight.Regular;
            status.fontStyle = FontStyles.Normal;
            // Replace rather than mutate the Unity TMP material shared by both notices.
            countdownMaterial = new Material(status.font.material);
            // Plain white face with no dilation or outline and only a soft, dark underlay shifted
            // half a unit down, so the digits stay readable over any scene.
            countdownMaterial.SetColor("_FaceColor", Color.white);
            countdownMaterial.SetFloat("_FaceDilate", 0f);
            countdownMaterial.SetFloat("_OutlineWidth", 0f);
            countdownMaterial.DisableKeyword("OUTLINE_ON");
            countdownMaterial.DisableKeyword("UNDERLAY_INNER");
            countdownMaterial.EnableKeyword("UNDERLAY_ON");
            countdownMaterial.SetColor("_UnderlayColor", new Color(0, 0, 0, .45f));
            countdownMaterial.SetFloat("_UnderlayOffsetX", 0);
            countdownMaterial.SetFloat("_UnderlayOffsetY", -.5f);
            countdownMaterial.SetFloat("_UnderlayDilate", 0);
            countdownMaterial.SetFloat("_UnderlaySoftness", .25f);
            // Assigning the copy as the shared material makes this label render with it; Clear
            // destroys it because this view created it.
            status.fontSharedMaterial = countdownMaterial;
            Refresh();
        }

        /// <summary>
        /// Per-view copy of the font material, created in Bind and null while unbound.
        /// </summary>
        Material countdownMaterial;
        /// <summary>
        /// Unscaled time when the displayed second last changed; it starts the scale pulse.
        /// </summary>
        float changedAt;
        /// <summary>
        /// -1 means nothing is shown, so the first visible Refresh always registers a change and
        /// pulses.
        /// </summary>
        int shownSeconds = -1;

        /// <summary>
        /// Recomputes visibility and text from the context on each call. The countdown condition
        /// needs at least one player, all players inside and a positive deadline, the same rule
        /// MaintenanceDepartureNotice.Observe applies. A departing context stays visible even when
        /// that condition fails.
        /// </summary>
        public void Refresh()
        {
            if (context == null || root == null) return;
            bool countdown = context.PlayerCount > 0
                && context.InsideCount == context.PlayerCount
                && context.DepartureDeadline > 0;
            bool visible = context.isActiveAndEnabled && (countdown || context.IsDeparting);
            // Set before the early return, so the static flag drops to false whenever the
            // countdown hides or the context is disabled.
            CountdownVisible = visible;
            root.SetActive(visible);
            // Resetting to -1 makes the next appearance pulse even if it shows the same second as
            // before.
            if (!visible) { shownSeconds = -1; return; }
            // Rounded up: 2.3 s left shows 3, and the display reaches 0 only once the deadline has
            // passed.
            int seconds = MaintenanceDepartureNotice.RemainingSeconds(
                context.DepartureDeadline, context.ServerNow);
            if (seconds != shownSeconds)
            {
                shownSeconds = seconds;
                changedAt = Time.unscaledTime;
            }
            // One restrained scale bump with monotonic damping; changing color every frame would be noisy.
            float pulse = 1 - Mathf.Clamp01((Time.unscaledTime - changedAt) / .18f);
            status.rectTransform.localScale = Vector3.one * (1 + .06f * pulse * pulse);
            // Departure text wins over the number; at 0 seconds, before departure is confirmed, a
            // waiting word replaces a bare 0.
            status.text = context.IsDeparting
                ? "출발!" : seconds > 0 ? seconds.ToString() : "잠시만요";
        }

        /// <summary>Shared floating nameplate aesthetic used by context nameplates and the host PC filters.</summary>
        internal static void StyleFloatingText(TMP_Text label)
        {
            // Reading label.fontMaterial gives the label its own TMP material instance, so
            // enabling the outline keyword below does not alter the font asset's material.
            label.font = JourneyTypography.KoreanMedium;
            label.color = Color.white;
            label.outlineColor = new Color32(12, 21, 18, 255);
            label.outlineWidth = .2f;
            label.fontMaterial.EnableKeyword("OUTLINE_ON");
        }

        /// <summary>
        /// Called by Bind, OnDestroy and outside callers. Every step checks for null, so a repeated
        /// call does no more work. The stage-prepare notice is left alone; it lives under this
        /// object and goes with it.
        /// </summary>
        public void Clear()
        {
            context = null;
            CountdownVisible = false;
            // Deactivated first so it stops drawing at once, because Destroy only takes effect at
            // the end of the frame.
            if (root != null) { root.SetActive(false); Destroy(root); root = null; }
            if (countdownMaterial != null) { Destroy(countdownMaterial); countdownMaterial = null; }
            shownSeconds = -1;
        }

        void OnDestroy() => Clear();

        GameObject noticeRoot;
        TMP_Text notice;

        /// <summary>The stage-prepare line (gathering or countdown), on its own overlay beside the facility countdown.</summary>
        public void Show(string message, bool countingDown)
        {
            // Built on the first Show under this object's own transform, not the context's, so
            // Bind and Clear never remove it; later calls only change its text and colour.
            if (noticeRoot == null)
            {
                noticeRoot = new GameObject("StagePrepareNotice", typeof(RectTransform));
                noticeRoot.transform.SetParent(transform, false);
                Canvas canvas = noticeRoot.AddComponent<Canvas>();
                canvas.renderMode = RenderMode.ScreenSpaceOverlay;
                // Same sorting order as the countdown canvas.
                canvas.sortingOrder = 32750;
                InGameHudView.ConfigureScale(noticeRoot.AddComponent<CanvasScaler>());
                notice = MakeLabel("Message", noticeRoot.transform,
                    new Vector2(.5f, .72f), Vector2.zero, new Vector2(640, 120), 34);
                notice.alignment = TextAlignmentOptions.Center;
                StyleFloatingText(notice);
            }
            notice.text = message;
            // The countdown phase reads in gold, the gathering line in white.
            notice.color = countingDown ? MaintenancePaperStyle.Gold : Color.white;
            noticeRoot.SetActive(true);
        }

        /// <summary>
        /// Only deactivates the notice; its objects are kept for the next Show.
        /// </summary>
        public void Hide()
        {
            if (noticeRoot != null) noticeRoot.SetActive(false);
        }

        /// <summary>
        /// Anchor min, anchor max and pivot all share one normalized point, so position is an
        /// offset from that point and size is the absolute size; the object goes on the UI layer.
        /// </summary>
        internal static RectTransform MakeRect(
            string name, Transform parent, Vector2 anchor, Vector2 position, Vector2 size)
        {
            var rect = new GameObject(name, typeof(RectTransform))
                .GetComponent<RectTransform>();
            rect.gameObject.layer = LayerMask.NameToLayer("UI");
            rect.SetParent(parent, false);
            rect.anchorMin = rect.anchorMax = rect.pivot = anchor;
            rect.anchoredPosition = position;
            rect.sizeDelta = size;
            return rect;
        }

        internal static TMP_Text MakeLabel(
            string name, Transform parent, Vector2 anchor, Vector2 position,
            Vector2 size, float fontSize)
        {
            TextMeshProUGUI label = MakeRect(name, parent, anchor, position, size)
                .gameObject.AddComponent<TextMeshProUGUI>();
            JourneyTypography.Apply(label, fontSize, false);
            // Set again after JourneyTypography.Apply so the requested size is the final value,
            // whatever Apply assigns.
            label.fontSize = fontSize;
            label.color = Color.white;
            label.raycastTarget = false;
            // With rich text off, messages are drawn literally, and angle brackets in them are not
            // parsed as tags.
            label.richText = false;
            label.textWrappingMode = TextWrappingModes.Normal;
            return label;
        }
    }

    /// <summary>
    /// Shared notebook-card language for facility timers and maintenance directives.
    /// </summary>
    internal static class MaintenancePaperStyle
    {
        static readonly Color Teal = new Color32(41, 89, 87, 255);
        /// <summary>
        /// Gold is also the colour of the stage-prepare line during its countdown phase.
        /// </summary>
        internal static readonly Color Gold = new Color32(242, 204, 111, 255);
        internal static readonly Color Waiting = new Color32(224, 222, 205, 255);

        /// <summary>Builds a teal-backed paper banner behind the given rect.</summary>
        internal static void Banner(RectTransform rect)
        {
            // Backing is 16 by 4 units larger than the rect and 6 units lower, teal and shadowed.
            // The white paper is added after it as a later sibling, so it draws on top and leaves
            // the teal showing as a border and drop.
            Graphic backing =
                CallaDex.Tutorial.TutorialPaperStyle.Rect(
                    rect, "Banner backing", new Vector2(.5f, .5f),
                    new Vector2(.5f, .5f), new Vector2(0, -6), rect.sizeDelta + new Vector2(16, 4))
                .gameObject.AddComponent<HostModePaperGraphic>();
            backing.color = Teal;
            backing.raycastTarget = false;
            Shadow(backing.rectTransform);
            Graphic paper =
                CallaDex.Tutorial.TutorialPaperStyle.Rect(rect, "Banner paper", new Vector2(.5f, .5f),
                    new Vector2(.5f, .5f), Vector2.zero, rect.sizeDelta).gameObject.AddComponent<HostModePaperGraphic>();
            paper.color = Color.white; paper.raycastTarget = false;
        }

        /// <summary>
        /// Builds a surface through TutorialPaperStyle.Surface, which must return a
        /// TutorialPaperGraphic for the cast to succeed, then restyles named children. The backing
        /// sheet is tinted teal, and each binding's graphic is switched off and replaced by a small
        /// Cloth image taken from the notebook paper texture. Missing children are skipped in the
        /// loop, but the sizing below needs the Tutorial backing child.
        /// </summary>
        internal static Graphic Card(RectTransform rect, bool tabs = false)
        {
            // Parent/child rasterization mean the translucent backer must be a sibling behind the
            // existing opaque paper, keeping the trusted one-pass paper sampling model.
            var backing = (CallaDex.Tutorial.TutorialPaperGraphic)
                CallaDex.Tutorial.TutorialPaperStyle.Surface(rect, tabs);
            // Regions are normalized texture coordinates: the front samples a 76 by 72 percent
            // window, the children a smaller 60 by 65 percent one.
            backing.SampleRegion = new Rect(.14f, .12f, .76f, .72f);
            backing.color = Color.white;
            foreach (string name in new[] { "Tutorial backing", "Left binding", "Right binding" })
            {
                var child = rect.Find(name)?
                    .GetComponent<CallaDex.Tutorial.TutorialPaperGraphic>();
                if (child == null) continue;
                child.SampleRegion = new Rect(.20f, .14f, .60f, .65f);
                child.color = Teal;
                if (name != "Tutorial backing")
                {
                    child.enabled = false;
                    // A fully teal ellipse read as a flat puck. Let the existing paper texture
                    // show a warm, noisy sector inside the same binding clip.
                    RectTransform cloth = CallaDex.Tutorial.TutorialPaperStyle.Rect(
                        child.transform, "Cloth", new Vector2(.5f, .5f),
                        new Vector2(.5f, .5f), Vector2.zero, new Vector2(21f, 22f));
                    var image = cloth.gameObject.AddComponent<RawImage>();
                    image.texture = Resources.Load<Texture2D>("UI/HostNotebookPaper");
                    // A 3 percent square of the texture, stretched over the 21 by 22 unit cloth.
                    image.uvRect = new Rect(.025f, .40f, .03f, .03f);
                    image.color = Color.white;
                    image.raycastTarget = false;
                    Shadow(cloth);
                }
            }
            RectTransform sheet = (RectTransform)rect.Find("Tutorial backing");
            // With tabs the sheet gets 16 by 10 extra size and sits 6 units lower; without tabs, 2
            // extra height and 2 units lower.
            sheet.sizeDelta = tabs ? new Vector2(16, 10) : new Vector2(0, 2);
            sheet.anchoredPosition = new Vector2(0, tabs ? -6 : -2);
            if (tabs)
            {
                // Binding rects are centred 40 units in from the top-left and top-right corners.
                CallaDex.Tutorial.TutorialPaperStyle.Rect(rect, "Left binding", Vector2.up,
                    new Vector2(.5f, .5f), new Vector2(40, 0), new Vector2(21, 22));
                CallaDex.Tutorial.TutorialPaperStyle.Rect(rect, "Right binding", Vector2.one,
                    new Vector2(.5f, .5f), new Vector2(-40, 0), new Vector2(21, 22));
            }
            Shadow(sheet);
            return backing;
        }

        static void Shadow(RectTransform rect)
        {
            // An existing Shadow is reused, so styling the same rect twice does not stack a second
            // shadow.
            if (!rect.TryGetComponent(out Shadow shadow)) shadow = rect.gameObject.AddComponent<Shadow>();
            shadow.effectColor = new Color(.02f, .08f, .08f, .25f);
            shadow.effectDistance = new Vector2(0, -3);
        }
    }

    /// <summary>Local purchase, upgrade and expansion result cue. It owns only its transient presentation children.</summary>
    public sealed class MaintenancePurchaseNotice : MonoBehaviour
    {
        /// <summary>
        /// The most recently enabled instance; the static Report methods show through it and do
        /// nothing while it is null.
        /// </summary>
        static MaintenancePurchaseNotice active;
        TMP_Text label;
        /// <summary>
        /// Unscaled time after which Update hides the label; each Show moves it 2 s ahead.
        /// </summary>
        float hideAt;
        CallaDex.Network.Dedicated.DedicatedShopState shop;
        /// <summary>
        /// Request id mapped to true for a cart purchase (action 4) or false for an upgrade (action
        /// 2).
        /// </summary>
        readonly Dictionary<uint, bool> pending = new Dictionary<uint, bool>();
        /// <summary>
        /// Request ids of slot-expansion requests (action 9).
        /// </summary>
        readonly HashSet<uint> expansions = new HashSet<uint>();
        /// <summary>Visible payment/refund/compatibility feedback associated with a local interaction.</summary>
        public string Message
        {
            // Empty while the label is missing or hidden, so callers see only the cue currently on
            // screen.
            get { return label != null && label.enabled ? label.text : ""; }
        }

        void OnEnable() => active = this;
        void Update()
        {
            CallaDex.Network.Dedicated.DedicatedSessionClient session =
                CallaDex.Network.Dedicated.DedicatedSessionClient.Active;
            // Polled every frame; Bind returns at once unless the shop object changed, including
            // to null while there is no session or it is not yet welcomed.
            Bind(session != null && session.IsWelcomed ? session.Shop : null);
            if (label != null && Time.unscaledTime >= hideAt) label.enabled = false;
        }

        void Bind(CallaDex.Network.Dedicated.DedicatedShopState next)
        {
            if (shop == next) return;
            if (shop != null)
            {
                // Unsubscribe first so the old shop stops calling into this component.
                shop.OnRequested -= Requested;
                shop.OnResult -= Resolved;
            }
            // Tracked ids are cleared on every change so results from the new shop cannot match
            // ids recorded against the old one.
            pending.Clear();
            expansions.Clear();
            shop = next;
            if (shop != null)
            {
                shop.OnRequested += Requested;
                shop.OnResult += Resolved;
            }
        }

        void Requested(CallaDex.Network.Proto.ShopRequest request)
        {
            // Action codes as DedicatedShopState and its callers send them: 9 buys the connection
            // slot expansion (BuyHorse), 4 pays for a cart at its attach point, 2 installs an upgrade.
            if (request.Action == 9)
            {
                expansions.Add(request.RequestId);
                Show("처리 중");
                return;
            }
            // Requests with other action codes are not tracked, so Resolved ignores their results.
            if (request.Action == 4 ||
                request.Action == 2)
            {
                // true only for action 4; a repeated id overwrites its entry.
                pending[request.RequestId] = request.Action ==
                    4;
                Show("처리 중");
            }
        }

        void Resolved(uint request, bool success)
        {
            if (request == 0)
            {
                // A reconnect is a new local-session generation. Old request ids must not
                // borrow or relabel authority events from the new connection.
                pending.Clear();
                expansions.Clear();
                if (label != null) label.enabled = false;
                return;
            }
            // Expansions are checked before pending, and a found id is removed, so each request
            // reports once; ids in neither set, including repeats, are dropped.
            if (expansions.Remove(request))
            {
                ReportExpansion(success);
                return;
            }
            if (!pending.Remove(request, out bool purchase)) return;
            // Inverted because the entry stores purchase: for action 2 it is false, so upgrade is
            // true and the upgrade texts appear.
            Report(success, !purchase);
        }

        /// <summary>Prefer the released cart's completion/failure code over a stale generic label.</summary>
        public static void ReportFor(GameObject actor, bool success, bool upgrade = false)
        {
            // Null actors, and actors that PlayerOwnership.CanControl rejects, produce no cue.
            if (actor != null && CallaDex.Player.PlayerOwnership.CanControl(actor.transform))
                Report(success, upgrade);
        }

        public static void Report(bool success, bool upgrade = false)
        {
            // Picks one of four outcomes; a failed non-upgrade asks CartFailure for the reason
            // text.
            active?.Show(success
                ? (upgrade ? "강화 완료" : "구매 완료")
                : (upgrade ? "강화 불가" : CartFailure()));
        }

        /// <summary>Successful and retained expansion failures both remain visible local receipts.</summary>
        public static void ReportExpansion(bool success)
        {
            active?.Show(success
                ? "수레 연결 슬롯 확장 완료"
                : "확장 구매 불가 · 도토리와 현재 연결 한도를 확인하세요");
        }

        /// <summary>
        /// Without a local carry in a pending purchase it returns the generic hint. Otherwise it
        /// uses the carry's PurchaseSource, falling back to the first stand with the same Kind in
        /// the carry's scene. With no stand it returns a fixed message, else the stand's
        /// PurchaseFailure, or a default retry hint when that is null.
        /// </summary>
        static string CartFailure()
        {
            CallaDex.Player.PlayerCartCarry carry =
                CallaDex.Player.PlayerCartCarry.Local;
            if (carry != null && carry.IsPendingPurchase)
            {
                CallaDex.Cart.CartPurchaseStand source = carry.PurchaseSource;
                if (source == null)
                    foreach (CallaDex.Cart.CartPurchaseStand candidate in
                             Object.FindObjectsByType<CallaDex.Cart.CartPurchaseStand>())
                        if (candidate.Kind == carry.Held &&
                            candidate.gameObject.scene == carry.gameObject.scene)
                        {
                            source = candidate; break;
                        }
                return source == null ? "이번 정비 판매가 끝난 수레입니다"
                    : (source.PurchaseFailure ?? "구매 불가 · 연결 지점 가까이에서 다시 시도하세요");
            }
            return "구매 불가 · 수레를 먼저 들어주세요";
        }

        void Show(string message)
        {
            if (label == null)
            {
                // Created on first use under this object at sorting order 45, well below the 32750
                // departure canvases, with a 400 by 46 label at 30 percent of screen height.
                var go = new GameObject("PurchaseResult", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler));
                go.transform.SetParent(transform, false);
                var canvas = go.GetComponent<Canvas>();
                canvas.renderMode = RenderMode.ScreenSpaceOverlay;
                canvas.sortingOrder = 45;
                InGameHudView.ConfigureScale(go.GetComponent<CanvasScaler>());
                label = MaintenanceDepartureView.MakeLabel(
                    "Result", go.transform, new Vector2(.5f, .30f),
                    Vector2.zero, new Vector2(400, 46), 26);
                label.alignment = TextAlignmentOptions.Center;
                MaintenanceDepartureView.StyleFloatingText(label);
            }
            label.text = message;
            label.enabled = true;
            // Each new message restarts the two-second display window.
            hideAt = Time.unscaledTime + 2;
        }

        void OnDisable()
        {
            // Bind(null) unsubscribes and clears tracked ids; the static slot is released only if
            // this instance still holds it.
            Bind(null);
            if (active == this) active = null;
            if (label != null) label.enabled = false;
        }
    }
}

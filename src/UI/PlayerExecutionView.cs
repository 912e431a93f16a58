/*
 * Shows an instant-revival panel to the local player only while that player is executed and the
 * stage is in progress, and lets them send a pardon request. Each frame, Update calls Refresh.
 * Refresh feeds the network session into the shared PardonRequestState, rebinds to the local
 * player's PlayerExecutionState, and rewrites every label, color and bar from the pardon row, the
 * wallet and the revival manager. The UI tree is built lazily on the first frame it must appear.
 * Request reuses Refresh both to check the click and to show its outcome.
 */
using CallaDex.Core;
using CallaDex.Network;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using CallaDex.Player;
using CallaDex.Stage;
using PardonReject = CallaDex.Network.Proto.PardonReject;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CallaDex.UI
{
    [DisallowMultipleComponent]
    public sealed class PlayerExecutionView : MonoBehaviour
    {
        /// <summary>
        /// Holds the pending request, approval and rejection for the local player. Observe in
        /// Refresh and the PardonService.Resolved event feed it, Begin is handed to RequestPardon,
        /// and Clear drops it.
        /// </summary>
        private readonly PardonRequestState pardon = new PardonRequestState();
        private StageManager stage;
        private RevivalCartManager revival;
        private GameObject root;
        private TMP_Text message, economy, action, viewHint, status, uses, cost;
        private RectTransform panel, progressFill;
        private RoundedGradientGraphic progress, buttonSurface;
        private Image costIcon;
        private Sprite acorn;
        private CallaDex.Cart.UpgradePointWallet wallet;
        private Button request;
        private Material textMaterial;
        /// <summary>
        /// The execution state whose OnExecuted and OnRevived events are currently subscribed, kept
        /// so BindLife can unsubscribe the previous one before switching.
        /// </summary>
        private PlayerExecutionState boundLife;
        /// <summary>
        /// Until a stage is bound, and that stage is enabled and InProgress, Refresh keeps the
        /// panel hidden.
        /// </summary>
        public void BindStage(StageManager value) => stage = value;

        /// <summary>
        /// The event is static, so OnDisable removes this handler again; otherwise it would keep
        /// calling into a disabled view's pardon state.
        /// </summary>
        private void OnEnable() => PardonService.Resolved += pardon.Resolve;
        private void OnDisable()
        {
            PardonService.Resolved -= pardon.Resolve;
            // Detaches the life events and clears the pardon, so a re-enabled view starts with no
            // request and rebinds on its next Refresh.
            BindLife(null);
            pardon.Clear();
            if (root != null) root.SetActive(false);
            CursorPolicy.SetCursorVisible(this, false);
        }
        private void Update() => Refresh();

        public void Refresh()
        {
            var link = AdvanceLink.Current;
            pardon.Observe(link.Session, link.LocalPlayerId);
            var player = LocalPlayer.Find();
            var life = player != null ? player.GetComponent<PlayerExecutionState>() : null;
            BindLife(life);
            // The panel shows only when every condition holds: a local player with an execution
            // state, that player executed, a bound and enabled stage, and that stage InProgress.
            // Cursor visibility follows the same flag.
            var show = life != null && life.IsExecuted && stage != null && stage.isActiveAndEnabled
                && stage.CurrentState == StageStateType.InProgress;
            CursorPolicy.SetCursorVisible(this, show);
            // Hiding also clears the pardon, so a request still pending when the stage ends does
            // not reappear on the next execution.
            if (!show) { pardon.Clear(); if (root != null) root.SetActive(false); return; }
            if (root == null) Build();
            root.SetActive(true);
            // Cached once found. The scene search runs only when GameManager offers no wallet, and
            // both lookups repeat on every shown frame until one succeeds.
            if (wallet == null) wallet = GameManager.Instance?.UpgradePoints
                ?? FindAnyObjectByType<CallaDex.Cart.UpgradePointWallet>();
            if (revival == null) revival = FindAnyObjectByType<RevivalCartManager>();
            var cardPlayer = pardon.OwnRow();
            var waited = pardon.Waited(SimulationTime.unscaledTimeAsDouble);
            var reviving = revival != null && revival.isActiveAndEnabled && revival.IsReviving(life.PlayerId);
            // The first matching case wins, top to bottom: pending, approved, reviving with its
            // remaining seconds, a paused row, a missing row, then eligible. Otherwise it counts
            // down from 10, e.g. 6.5 seconds waited shows 3.5.
            status.text = pardon.Pending != 0u ? "요청 중…"
                : pardon.Approved ? "복귀 중…"
                : reviving ? $"소생 {revival.GetRemainingSeconds(life.PlayerId):0.0}초"
                : cardPlayer != null && cardPlayer.Paused ? "운반 중"
                : cardPlayer == null ? "확인 중…"
                : cardPlayer.Eligible ? "준비 완료"
                : $"{10 - waited:0.0}초";
            var reason = VisibleReason(link.Session.IsRunActive, cardPlayer, pardon.Rejection);
            // The reason line stays hidden while the status already explains the state (reviving,
            // pending or approved). The panel then shrinks from 194 to 156 high, so no blank row
            // is left.
            var reasonVisible = reason != PardonReject.Unspecified && !reviving
                && pardon.Pending == 0u && !pardon.Approved;
            message.gameObject.SetActive(reasonVisible);
            message.text = reasonVisible ? PardonRequestState.Reason(reason) : "";
            panel.sizeDelta = new Vector2(488, reasonVisible ? 194 : 156);
            // Shows the number of the use the next request would be, e.g. 2 past uses shows 3.
            uses.text = cardPlayer == null ? "—" : $"{cardPlayer.Uses + 1}회";
            // Previews the balance after paying NextCost, e.g. a balance of 12 and a cost of 3
            // shows 12 → 9. A dash replaces it while the wallet or the row is missing.
            economy.text = wallet == null || cardPlayer == null ? "—" : $"{wallet.Balance} → {wallet.Balance - cardPlayer.NextCost}";
            cost.text = cardPlayer != null ? (cardPlayer.NextCost == 0 ? "무료" : cardPlayer.NextCost.ToString()) : "—";
            costIcon.gameObject.SetActive(cardPlayer != null && cardPlayer.NextCost != 0);
            // Scales the 440-wide track by the seconds waited out of 10, e.g. 2.5 seconds gives a
            // width of 110.
            progressFill.sizeDelta = new Vector2(440 * (float)(waited / 10), 7);
            progress.TopColor = progress.BottomColor = cardPlayer != null && cardPlayer.Paused
                ? new Color32(0xB6, 0x89, 0x41, 0xFF) : JourneyTheme.Teal;
            // The gradient and text colors below follow this flag, and Request checks it again
            // before sending.
            request.interactable = pardon.CanRequest && !reviving;
            buttonSurface.TopColor = request.interactable ? (Color)new Color32(0x32, 0x73, 0x6F, 0xFF) : new Color32(0xB4, 0xBE, 0xB5, 0xFF);
            buttonSurface.BottomColor = request.interactable ? (Color)new Color32(0x1F, 0x50, 0x50, 0xFF) : new Color32(0xA1, 0xAF, 0xA5, 0xFF);
            action.color = cost.color = request.interactable
                ? Color.white : (Color)new Color32(0xF4, 0xF4, 0xE8, 0xFF);
            viewHint.text = ViewHint(life) ?? "";
        }

        /// <summary>
        /// Picks the rejection to show, where Unspecified means none. With the run closed, a paused
        /// row hides the message and anything else gives RunClosed. With the run open, a paused row
        /// hides it unless its reason is ChallengeRun, and an ineligible row shows its own reason
        /// unless that reason is Waiting, which the countdown already covers. Every other case
        /// falls back to the pardon state's rejection.
        /// </summary>
        static PardonReject VisibleReason(bool runActive, PardonPlayer row, PardonReject fallback)
        {
            if (!runActive)
                return row != null && row.Paused ? PardonReject.Unspecified : PardonReject.RunClosed;
            if (row != null && row.Paused
                && row.Reason != PardonReject.ChallengeRun)
                return PardonReject.Unspecified;
            if (row != null && !row.Eligible && row.Reason != PardonReject.Waiting)
                return row.Reason;
            return fallback;
        }

        public void Request()
        {
            // Refreshes first, so the root visibility and interactable flag checked next reflect
            // this frame rather than the last Update.
            Refresh();
            if (root == null || !root.activeSelf || !request.interactable || InputManager.GameplayBlocked
                || InputManager.TextInputFocused) return;
            PardonService.RequestPardon(pardon.Begin);
            // Refreshes again, so the panel shows whatever state the request left, such as the
            // pending text, without waiting for the next Update.
            Refresh();
        }

        private void BindLife(PlayerExecutionState value)
        {
            // Refresh calls this every frame, so an unchanged player returns here without touching
            // subscriptions or the pardon state.
            if (boundLife == value) return;
            if (boundLife != null)
            {
                boundLife.OnExecuted -= LifeChanged;
                boundLife.OnRevived -= LifeChanged;
            }
            boundLife = value;
            // Any change of bound player, including to or from null, drops the pardon state of the
            // previous one.
            pardon.Clear();
            if (boundLife != null)
            {
                boundLife.OnExecuted += LifeChanged;
                boundLife.OnRevived += LifeChanged;
            }
        }

        /// <summary>
        /// Both execution and revival make a request from the previous life obsolete.
        /// </summary>
        private void LifeChanged(PlayerExecutionState _) => pardon.Clear();

        /// <summary>
        /// Returns null when view switching is unavailable, which Refresh shows as an empty hint.
        /// With no viewed teammate only the arrows appear; otherwise the teammate's seat name, or a
        /// fallback word, comes before the arrows.
        /// </summary>
        private static string ViewHint(PlayerExecutionState state)
        {
            if (!state.CanSwitchView) return null;
            var target = state.ViewedTeammate;
            if (target == null) return "←  관전  →";
            // '→'가 방향과 겹쳐 보이지 않게 이름 뒤에 '·'를 둔다.
            var session = PlayerSessionManager.Resolve();
            var displayName = session?.FindBySeat(target.PlayerId)?.DisplayName;
            var named = string.IsNullOrEmpty(displayName) ? "동료" : RoomChatRules.DisplayName(displayName);
            return $"{named} · ← →";
        }

        private void Build()
        {
            var canvas = GameplayStatusUi.Canvas("ExecutionStatus", transform, 100, true);
            panel = MaintenanceDepartureView.MakeRect("Status", canvas, new Vector2(.5f, 0), new Vector2(0, 64), new Vector2(488, 156));
            root = panel.gameObject;
            MaintenancePaperStyle.Card(panel, false);
            // Copied before any Label call, because each label takes this as its shared material.
            // Working on a copy keeps the outline and underlay changes off the font's own
            // material.
            textMaterial = new Material(JourneyTypography.KoreanMedium.material);
            textMaterial.SetFloat("_OutlineWidth", 0f);
            textMaterial.DisableKeyword("OUTLINE_ON");
            textMaterial.DisableKeyword("UNDERLAY_INNER");
            textMaterial.DisableKeyword("UNDERLAY_ON");
            Label("Title", panel, 24, -20, 108, 30, 24).text = "즉시부활";
            var count = Box("Use count", panel, 140, -23, 48, 25, new Color32(0xE1, 0xDE, 0xCA, 0xFF), 8);
            uses = Label("Uses", count.transform, 0, 1, 48, 26, 16);
            uses.alignment = TextAlignmentOptions.Center;
            status = Label("Status", panel, 240, -22, 224, 28, 19); status.alignment = TextAlignmentOptions.MidlineRight;
            Box("Wait track", panel, 24, -61, 440, 7, new Color32(0xD3, 0xD5, 0xC2, 0xFF), 3);
            progress = Box("Wait fill", panel, 24, -61, 0, 7, JourneyTheme.Teal, 3);
            progressFill = progress.rectTransform;
            // Loaded before the two Icon calls that read acorn; if the texture is missing, both
            // icons keep no sprite.
            var texture = Resources.Load<Texture2D>("UI/HudAcorn");
            if (texture != null) acorn = Sprite.Create(texture, new Rect(286, 191, 757, 806), new Vector2(.5f, .5f), 100);
            Icon("Balance icon", panel, 24, -94, 32);
            economy = Label("Economy", panel, 66, -94, 200, 32, 23);
            var buttonRect = Rect("Pardon request", panel, 280, -86, 184, 50);
            buttonSurface = buttonRect.gameObject.AddComponent<RoundedGradientGraphic>();
            buttonSurface.CornerRadius = 9;
            request = buttonRect.gameObject.AddComponent<Button>();
            request.targetGraphic = buttonSurface;
            var colors = request.colors;
            colors.normalColor = Color.white;
            colors.highlightedColor = new Color(.85f, 1, .94f);
            colors.pressedColor = new Color(.65f, .83f, .75f);
            colors.selectedColor = colors.highlightedColor;
            // A white disabled tint leaves the surface untouched; the greyed look comes from the
            // colors that Refresh sets on buttonSurface.
            colors.disabledColor = Color.white;
            request.colors = colors;
            request.onClick.AddListener(Request);
            action = Label("Action", buttonRect, 14, -10, 88, 30, 20); action.text = "즉시부활";
            costIcon = Icon("Cost icon", buttonRect, 110, -14, 22);
            cost = Label("Cost", buttonRect, 138, -11, 36, 28, 18);
            message = Label("Message", panel, 24, -149, 440, 28, 17);
            message.color = new Color32(0x9B, 0x44, 0x2D, 0xFF);
            // Anchored at the panel's bottom center with a top pivot and a -14 offset, so the hint
            // sits just below the card and follows its height between 156 and 194.
            viewHint = Label("View hint", panel, 0, 0, 488, 24, 16);
            viewHint.rectTransform.anchorMin = viewHint.rectTransform.anchorMax = new Vector2(.5f, 0);
            viewHint.rectTransform.pivot = new Vector2(.5f, 1);
            viewHint.rectTransform.anchoredPosition = new Vector2(0, -14);
            viewHint.alignment = TextAlignmentOptions.Center;
            viewHint.color = Color.white;
        }

        /// <summary>
        /// Children are placed from the top-left corner (Vector2.up), which is why the y values
        /// passed in are zero or negative.
        /// </summary>
        private static RectTransform Rect(string name, Transform parent, float x, float y, float w, float h) =>
            MaintenanceDepartureView.MakeRect(name, parent, Vector2.up, new Vector2(x, y), new Vector2(w, h));
        private static RoundedGradientGraphic Box(string name, Transform parent, float x, float y, float w, float h, Color color, float radius)
        {
            var image = Rect(name, parent, x, y, w, h).gameObject.AddComponent<RoundedGradientGraphic>();
            // Boxes are decoration only; with raycastTarget off they cannot catch clicks meant for
            // the button.
            image.TopColor = image.BottomColor = color; image.CornerRadius = radius; image.raycastTarget = false;
            return image;
        }
        private Image Icon(string name, Transform parent, float x, float y, float size)
        {
            var image = Rect(name, parent, x, y, size, size).gameObject.AddComponent<Image>();
            image.sprite = acorn;
            image.preserveAspect = true;
            image.raycastTarget = false;
            return image;
        }
        private TMP_Text Label(string name, Transform parent, float x, float y, float w, float h, float size)
        {
            var text = Rect(name, parent, x, y, w, h).gameObject.AddComponent<TextMeshProUGUI>();
            text.font = JourneyTypography.KoreanMedium;
            text.fontStyle = FontStyles.Normal;
            text.fontWeight = FontWeight.Regular;
            text.fontSharedMaterial = textMaterial;
            text.color = JourneyTheme.Ink;
            text.alignment = TextAlignmentOptions.MidlineLeft;
            text.textWrappingMode = TextWrappingModes.NoWrap;
            text.richText = false;
            // Auto-sizing can shrink a long string by at most 2 points, e.g. 24 down to 22. Rich
            // text is off, so strings are shown literally.
            text.raycastTarget = false; text.fontSize = size; text.enableAutoSizing = true; text.fontSizeMin = size - 2; text.fontSizeMax = size;
            return text;
        }

        /// <summary>
        /// Only the material copy and the sprite are destroyed here, since this class created them;
        /// the loaded texture is left alone.
        /// </summary>
        private void OnDestroy()
        {
            if (textMaterial != null) Destroy(textMaterial);
            if (acorn != null) Destroy(acorn);
        }
    }
}

/*
 * Drives a world-space HUD for a slot-style cart and the text that goes with it. Present is called
 * with the cart's current state, builds the UI on first use, picks one of four text states and
 * draws the timer display, reward icon, details panel and alert line. Server results reach it
 * through Bind's subscription to the current advance link: Receive forwards them to Observe, which
 * keeps the last completed or cancelled result and any alert. ResetNotice clears that notice
 * whenever the run or attempt id changes or the component is disabled. SlotCartRules lazily loads
 * prices, chances, use time and reward weights, and SlotCartPresentation turns rules and results
 * into display strings.
 */
using System;
using System.Linq;
using CallaDex.Items;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using CallaDex.Player;
using CallaDex.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CallaDex.Cart
{
    // 슬롯수레 표현 규칙.
    //  - 이해관계자가 직접 있는 화면에는 서버 확정 cartActionResult 만 결과로 표시한다.
    //  - 이탈·사망·구간 종료도 실패로 정산하지만 환급은 없다.
    //  - 수락·거절·완료·취소 결과가 모두 남으므로 결과 화면은
    //    eventId 중복 차단과 표시 만료로 지킨다.
    [DisallowMultipleComponent]
    public sealed class SlotCartHud : MonoBehaviour
    {
        CartTimerDisplay display;
        Canvas screen;
        TMP_Text details, alert;
        Image icon;
        ItemCatalog catalog;
        Stage.StageManager stage;
        IAdvanceLink link;
        /// <summary>
        /// Stored Completed or Cancelled result. Started, Taken, a newer use seen in Present, or
        /// ResetNotice clears it.
        /// </summary>
        CartActionResult outcome;
        /// <summary>
        /// Highest eventId accepted so far. Zero means none, and an eventId of 0 is always
        /// rejected.
        /// </summary>
        ulong lastEvent;
        /// <summary>
        /// Run and attempt ids the stored notice belongs to. They are compared with the session's
        /// ids to detect a boundary.
        /// </summary>
        uint run, attempt;
        /// <summary>
        /// shownAt is the unscaled time the outcome was stored and starts its 3.5 s hold.
        /// alertUntil is when alertText expires.
        /// </summary>
        float shownAt, alertUntil;
        /// <summary>
        /// rewardSummary is computed once in Build, from the rules as loaded at that moment.
        /// </summary>
        string alertText, rewardSummary;

        public string ResultText => outcome != null
            ? SlotCartPresentation.Result(outcome, catalog)
            : "";
        public string AlertText => alertText ?? "";
        public ulong LastEvent => lastEvent;

        /// <summary>
        /// Binds only in play mode, so enabling the component in the editor subscribes to nothing.
        /// </summary>
        void OnEnable()
        {
            if (Application.isPlaying) Bind(AdvanceLink.Current);
        }

        /// <summary>
        /// Hides both UI parts. display and screen stay null until Present has run once.
        /// </summary>
        void OnDisable()
        {
            Bind(null);
            ResetNotice();
            display?.SetVisible(false);
            if (screen != null) screen.gameObject.SetActive(false);
        }

        /// <summary>
        /// Moves the Received and RunChanged handlers from the old link to the next one. Bind(null)
        /// only detaches.
        /// </summary>
        void Bind(IAdvanceLink next)
        {
            // Present calls Bind on every call, so the same link must return here without
            // resetting anything.
            if (ReferenceEquals(link, next)) return;
            if (link != null)
            {
                link.Received -= Receive;
                link.Session.RunChanged -= Boundary;
            }
            link = next;
            // Zeroing the ids makes the Boundary call below adopt the new session's ids. If those
            // ids are also zero, the ResetNotice just below has already cleared the notice.
            run = attempt = 0;
            ResetNotice();
            if (link != null)
            {
                link.Received += Receive;
                link.Session.RunChanged += Boundary;
                Boundary();
            }
        }

        /// <summary>
        /// When the session's run or attempt id differs from the stored pair, the pair is adopted
        /// and the notice is dropped, so a result from an earlier run never carries over.
        /// </summary>
        void Boundary()
        {
            if (link == null ||
                (run == link.Session.RunId && attempt == link.Session.AttemptId)) return;
            run = link.Session.RunId;
            attempt = link.Session.AttemptId;
            ResetNotice();
        }

        void Receive(Envelope envelope)
        {
            Observe(envelope?.CartActionResult, link.Session, link.LocalPlayerId, Time.unscaledTime);
        }

        public void ResetNotice()
        {
            outcome = null;
            lastEvent = 0;
            alertText = null;
            alertUntil = 0;
        }

        // 다른 카트 종류·낡은 eventId 는 무시한다. 결과는 소유자
        // 상태의 반대 edge 가 아니라 서버 판정 원장으로 표시한다.
        public bool Observe(CartActionResult result, AdvanceSession session, ulong localId,
                            float time)
        {
            // A result is ignored unless its CartKind is 6 and session.Accepts takes its context.
            // An ignored result returns false and changes nothing.
            if (result == null || result.CartKind != 6 || session == null ||
                !session.Accepts(result.Context)) return false;
            // Repeats the Boundary check here, so a result that arrives before RunChanged fires
            // still clears the old notice first.
            if (run != session.RunId || attempt != session.AttemptId)
            {
                run = session.RunId;
                attempt = session.AttemptId;
                ResetNotice();
            }
            // A rejection is shown only to the player who made the request, as a 2.5 s alert. It
            // is handled before the eventId test, so it neither needs nor advances lastEvent.
            if (result.Outcome == CartActionOutcome.Rejected)
            {
                if (result.ClientId != localId) return false;
                alertText = SlotCartPresentation.Reason(result.Reason);
                alertUntil = time + 2.5f;
                return true;
            }
            // Event ids must rise strictly. With lastEvent 7, ids 7 and 5 are dropped, while 8 is
            // accepted and becomes the new lastEvent.
            if (result.EventId == 0 || result.EventId <= lastEvent) return false;
            lastEvent = result.EventId;
            // A start clears the shown result. The alert is cleared only when the local player
            // acted, so another player's action leaves the local alert in place.
            if (result.Outcome == CartActionOutcome.Started)
            {
                outcome = null;
                if (result.ClientId == localId) alertText = null;
                return true;
            }
            if (result.Outcome == CartActionOutcome.Taken)
            {
                outcome = null;
                if (result.ClientId == localId) alertText = null;
                return true;
            }
            // Any other outcome returns false, but lastEvent has already been advanced above.
            if (result.Outcome != CartActionOutcome.Completed &&
                result.Outcome != CartActionOutcome.Cancelled) return false;
            outcome = result.Clone();
            shownAt = time;
            if (result.Outcome == CartActionOutcome.Completed && result.ClientId == localId)
                alertText = null;
            // A local cancellation gets a 3.5 s alert made of the result text plus the no-refund
            // note. Present blanks this alert while the camera is near the cart.
            if (result.Outcome == CartActionOutcome.Cancelled && result.ClientId == localId)
            {
                alertText = SlotCartPresentation.Result(result, catalog) + " · 환급 없음";
                alertUntil = time + 3.5f;
            }
            return true;
        }

        /// <summary>
        /// Renders one frame of the HUD. The catalog passed in replaces the stored one, and
        /// oldStatus is hidden so only this HUD shows.
        /// </summary>
        public void Present(FunctionalCartState state, double now, float time,
                            TMP_Text oldStatus, ItemCatalog items, bool focused)
        {
            if (Application.isPlaying) Bind(AdvanceLink.Current);
            catalog = items;
            // Build runs once, using the old status label's font as the fallback.
            if (display == null) Build(oldStatus?.font);
            if (oldStatus != null) oldStatus.enabled = false;
            if (Application.isPlaying && stage == null)
                stage = FindAnyObjectByType<Stage.StageManager>();
            // With no StageManager the HUD is always visible. Otherwise it shows only while the
            // stage is InProgress, and hiding it also clears any notice.
            bool visible = stage == null || stage.CurrentState == Stage.StageStateType.InProgress;
            display.SetVisible(visible);
            screen.gameObject.SetActive(visible);
            if (!visible) { ResetNotice(); return; }
            if (time >= alertUntil) alertText = null;
            // If the cart began a new use after the stored result's StartedAt, the old result is
            // dropped.
            if (outcome != null && state.Processing && state.StartedAt > outcome.StartedAt)
                outcome = null;
            // Matches the stored result to the use in state by StartedAt, with a tolerance of
            // 1e-6.
            bool outcomeCurrent = outcome != null && Math.Abs(outcome.StartedAt - state.StartedAt) < 1e-6;
            // The countdown shows only for a running use that has no matching result yet. Once
            // that result is stored, it replaces the countdown even while state still reports
            // Processing.
            bool receiving = state.Processing && state.UserId != 0 && !outcomeCurrent;
            bool holding = outcome != null && time - shownAt < 3.5f;
            string center = SlotCartPresentation.Chance(state.Upgraded);
            string lower = SlotCartPresentation.Price(state.Upgraded);
            int rewardItem = -1;
            if (receiving)
            {
                center = SlotCartPresentation.Countdown(state, now);
                lower = state.UserId == link?.LocalPlayerId ? "취소 · 환급 없음" : "다른 사람이 사용 중";
            }
            else if (holding)
            {
                center = ResultText;
                // The lower line is chosen in this order: cancellation, then failure, then the
                // reward kind's delivery place.
                lower = outcome.Outcome == CartActionOutcome.Cancelled ? "환급 없음" :
                        !outcome.Success ? "보상 없음" :
                        outcome.Reward == SlotRewardKind.RoadTiles ||
                        outcome.Reward == SlotRewardKind.Tribute ? "받침에서 수령" :
                        outcome.Reward == SlotRewardKind.Acorns ? "팀 지갑에 지급" : "이용자에게 적용";
                // The icon shows only for a successful completion. Road tiles use the cart's
                // output item, and every other reward uses RewardItemIndex.
                if (outcome.Success && outcome.Outcome == CartActionOutcome.Completed)
                    rewardItem = outcome.Reward == SlotRewardKind.RoadTiles ? state.OutputItem
                        : outcome.RewardItemIndex;
            }
            else if (state.Output > 0)
            {
                center = $"{SlotCartPresentation.ItemName(catalog, state.OutputItem)} ×{state.Output}";
                lower = "보상을 꺼내야 다시 이용 가능";
                rewardItem = state.OutputItem;
            }
            display.Number.fontSize = receiving ? 28f : 22f;
            // The progress fraction is elapsed time over use time; for example, 2.5 s into a 5 s
            // use gives 0.5. A held result whose Success is false is drawn in the Danger colour.
            display.Present(center, lower,
                            (float)((now - state.StartedAt) / SlotCartRules.Current.useSeconds),
                            receiving,
                            holding && !outcome.Success ? CartTimerDisplay.Danger : CartTimerDisplay.Gold);
            // rewardItem stays -1 when no reward applies. The icon shows only if the catalog
            // returns an item that has a sprite.
            var reward = catalog != null ? catalog.ByIndex(rewardItem) : null;
            icon.sprite = reward != null ? reward.Icon : null;
            icon.gameObject.SetActive(icon.sprite != null);
            // Places the icon left of the centred text. For text 200 units wide, x is -100 - 18 =
            // -118.
            icon.rectTransform.anchoredPosition = new Vector2(-display.Number.GetPreferredValues(center).x * 0.5f - 18f, 0f);
            details.text = SlotCartPresentation.Terms + "\n" + rewardSummary;
            // The terms panel shows only when the cart is focused, idle and holding no output.
            details.gameObject.SetActive(focused && !receiving && !holding && state.Output == 0);
            // While a cancellation is held and the camera is within 11 units, the centre text
            // already shows the cancel reason, so the alert line is blanked.
            bool ownCancel = holding && outcome.Outcome == CartActionOutcome.Cancelled &&
                             Camera.main != null &&
                             Vector3.Distance(Camera.main.transform.position, transform.position) < 11f;
            alert.text = ownCancel ? "" : AlertText;
            FaceCamera(Camera.main);
        }

        /// <summary>
        /// True when the local player's current interaction target, or else its prompt target, is
        /// this cart or one of its children.
        /// </summary>
        public bool IsFocused()
        {
            var player = LocalPlayer.Find();
            var detector = player != null
                ? player.GetComponent<Interaction.InteractionDetector>() : null;
            var target = detector?.CurrentTarget ?? detector?.PromptTarget;
            return target?.Transform != null && target.Transform.IsChildOf(transform);
        }

        /// <summary>
        /// A ScreenSpaceCamera canvas needs a world camera. Its plane is placed 0.2 beyond the near
        /// clip plane so it draws in front of the scene.
        /// </summary>
        public void FaceCamera(Camera camera)
        {
            display?.FaceCamera(camera, false);
            if (screen == null || camera == null) return;
            screen.worldCamera = camera;
            screen.planeDistance = camera.nearClipPlane + 0.2f;
        }

        /// <summary>
        /// Creates the timer display 2.6 units above the cart, with the reward icon under its
        /// number text. It also creates a separate screen-space canvas for the details and alert
        /// labels.
        /// </summary>
        void Build(TMP_FontAsset fallback)
        {
            rewardSummary = SlotCartPresentation.RewardSummary();
            display = gameObject.AddComponent<CartTimerDisplay>();
            display.Initialize(new Vector3(0, 2.6f, 0), fallback);
            var iconObject = new GameObject("RewardIcon", typeof(RectTransform));
            var iconRect = iconObject.GetComponent<RectTransform>();
            // Parenting the icon to the number text makes the anchoredPosition set in Present
            // relative to that text.
            iconRect.SetParent(display.Number.rectTransform, false);
            iconRect.sizeDelta = new Vector2(28f, 28f);
            iconRect.anchoredPosition = new Vector2(-145f, 0f);
            icon = iconObject.AddComponent<Image>();
            icon.preserveAspect = true;
            icon.raycastTarget = false;
            var root = new GameObject("SlotGuide", typeof(RectTransform));
            root.transform.SetParent(transform, false);
            screen = root.AddComponent<Canvas>();
            screen.renderMode = RenderMode.ScreenSpaceCamera;
            screen.sortingOrder = 90;
            var scaler = root.AddComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = new Vector2(1440, 900);
            scaler.matchWidthOrHeight = 0.5f;
            // Uses the font from Resources when it loads, otherwise the old status label's font.
            var font = Resources.Load<TMP_FontAsset>("JourneyKoreanMedium") ?? fallback;
            details = Label("Details", root.transform, font, 18f, new Vector2(0, 145), false);
            alert = Label("Alert", root.transform, font, 22f, new Vector2(0, -165), true);
        }

        /// <summary>
        /// Makes a centred, outlined, non-raycast label anchored to the middle of the bottom edge,
        /// or of the top edge when top is true. Top labels are 40 units tall and bottom labels 90.
        /// </summary>
        static TMP_Text Label(string name, Transform parent, TMP_FontAsset font,
                              float size, Vector2 position, bool top)
        {
            var rect = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
            rect.SetParent(parent, false);
            rect.anchorMin = rect.anchorMax = new Vector2(0.5f, top ? 1f : 0f);
            rect.sizeDelta = new Vector2(700, top ? 40 : 90);
            rect.anchoredPosition = position;
            var label = rect.gameObject.AddComponent<TextMeshProUGUI>();
            label.font = font;
            label.fontSize = size;
            label.alignment = TextAlignmentOptions.Center;
            label.raycastTarget = false;
            label.color = CartTimerDisplay.Cream;
            label.outlineColor = new Color32(12, 21, 18, 230);
            label.outlineWidth = 0.18f;
            return label;
        }
    }

    // 가격·성공률·타이밍·보상 가중치는 Resources/StageData/advance.json 의 slotCart 에서 읽는다.
    [Serializable]
    public sealed class SlotCartRules
    {
        static SlotCartRules current;
        /// <summary>
        /// Loaded on first access and then cached for the rest of the process.
        /// </summary>
        public static SlotCartRules Current => current ?? (current = Load());

        public int kind;
        public float moodCost, upgradedMoodCost;
        public double useSeconds;
        /// <summary>
        /// Chances are in basis points, so 4000 means 40%.
        /// </summary>
        public int successBasisPoints, upgradedSuccessBasisPoints;
        public RewardRow[] rewards;
        public TributeRow[] tributes;

        public float MoodCost(bool upgraded) => upgraded ? upgradedMoodCost : moodCost;
        public uint SuccessBasisPoints(bool upgraded) => (uint)(upgraded
            ? upgradedSuccessBasisPoints : successBasisPoints);

        [Serializable]
        public sealed class RewardRow
        {
            public string kind;
            public int amount, weight;
            public RewardRow() { }
            public RewardRow(string kind, int amount, int weight)
            {
                this.kind = kind; this.amount = amount; this.weight = weight;
            }
        }
        [Serializable]
        public sealed class TributeRow
        {
            public string sheetId;
            public int weight;
            public TributeRow() { }
            public TributeRow(string sheetId, int weight)
            {
                this.sheetId = sheetId; this.weight = weight;
            }
        }

        static SlotCartRules Load()
        {
            var asset = Resources.Load<TextAsset>("StageData/advance");
            var parsed = asset != null ? Parse(asset.text) : null;
            // The file is used only when it parses and both rewards and tributes are non-empty.
            // Otherwise the error is logged and the built-in table below is returned.
            if (parsed != null && parsed.rewards is { Length: > 0 } &&
                parsed.tributes is { Length: > 0 }) return parsed;
            // 파일 부재·파손이면 정리본 6.4·5.1 값으로 대신한다.
            Debug.LogError("SlotCartRules: Resources/StageData/advance.json 의 slotCart 를 " +
                           "읽지 못해 정리본 6.4·5.1 값을 쓴다.");
            return new SlotCartRules
            {
                kind = 6, moodCost = 5f, upgradedMoodCost = 3f,
                useSeconds = 5, successBasisPoints = 4000, upgradedSuccessBasisPoints = 5000,
                rewards = new[]
                {
                    new RewardRow("moveBuff", 0, 2500),
                    new RewardRow("roadTiles", 3, 250), new RewardRow("roadTiles", 2, 400),
                    new RewardRow("roadTiles", 1, 850),
                    new RewardRow("acorns", 10, 10), new RewardRow("acorns", 7, 50),
                    new RewardRow("acorns", 5, 100), new RewardRow("acorns", 2, 250),
                    new RewardRow("acorns", 1, 590), new RewardRow("tribute", 1, 5000)
                },
                tributes = new[]
                {
                    new TributeRow("LOOT_001", 6000), new TributeRow("LOOT_019", 1500),
                    new TributeRow("LOOT_024", 800), new TributeRow("LOOT_023", 250),
                    new TributeRow("LOOT_025", 500), new TributeRow("LOOT_026", 300),
                    new TributeRow("LOOT_022", 300), new TributeRow("LOOT_027", 250),
                    new TributeRow("LOOT_028", 20), new TributeRow("LOOT_030", 50),
                    new TributeRow("LOOT_031", 20), new TributeRow("LOOT_032", 10)
                }
            };
        }

        public static SlotCartRules Parse(string json)
        {
            SlotCartRules section;
            // JsonUtility throws ArgumentException on malformed JSON, and that case becomes null.
            try { section = JsonUtility.FromJson<AdvanceFile>(json)?.slotCart; }
            catch (ArgumentException) { return null; }
            // A section whose kind is not 6 counts as absent.
            return section != null && section.kind == 6 ? section : null;
        }
        /// <summary>
        /// Mirrors the top-level JSON object so JsonUtility can reach its slotCart field.
        /// </summary>
        [Serializable] sealed class AdvanceFile { public SlotCartRules slotCart; }
    }

    // 슬롯수레 화면·안내에 띄우는 규칙 문구.
    public static class SlotCartPresentation
    {
        /// <summary>
        /// The "0.#" format drops a zero decimal: a cost of 5 prints as 5, and 2.5 prints as 2.5.
        /// </summary>
        public static string Price(bool upgraded) =>
            $"기분 −{SlotCartRules.Current.MoodCost(upgraded):0.#}%p · 도토리 0";
        /// <summary>
        /// Basis points over 100 give percent; for example, 5000 becomes 50.
        /// </summary>
        public static string Chance(bool upgraded) =>
            $"성공 {SlotCartRules.Current.SuccessBasisPoints(upgraded) / 100f:0.#}%";
        public static string Terms =>
            $"{SlotCartRules.Current.useSeconds:0.#}초 · 취소 시 환급 없음";

        // 보상 종류별 가중치를 SlotCartRules 표에서 합산해 설명문을 만든다.
        public static string RewardSummary()
        {
            // With the built-in table, tribute 5000 gives 50%, moveBuff 2500 gives 25%, road tiles
            // 250+400+850 give 15%, and acorns 10+50+100+250+590 give 10%.
            int Sum(string kind) => SlotCartRules.Current.rewards
                .Where(r => r.kind == kind).Sum(r => r.weight);
            string Row(string kind, string name)
                => $"{name} {Sum(kind) / 100f:0.#}%";
            return "성공 시 " + Row("tribute", "공물") + " · " + Row("moveBuff", "이동 버프") + "\n" +
                   Row("roadTiles", "도로 1~3개") + " · " +
                   Row("acorns", "도토리 1·2·5·7·10개");
        }

        public static string Countdown(FunctionalCartState state, double now)
        {
            // Remaining time is clamped to the range zero to useSeconds, so a clock behind
            // StartedAt never shows more than the full use time.
            double left = Math.Clamp(SlotCartRules.Current.useSeconds - (now - state.StartedAt),
                0, SlotCartRules.Current.useSeconds);
            // Rounds up to tenths, so 1.74 s left shows as 1.8. At zero it shows the waiting text
            // until the result arrives.
            return left <= 0 ? "결과 확인 중" : $"{Math.Ceiling(left * 10.0) / 10.0:0.0}초";
        }
        /// <summary>
        /// Falls back to a generic reward word when there is no catalog or the index is unknown.
        /// </summary>
        public static string ItemName(ItemCatalog catalog, int index)
            => catalog != null && catalog.ByIndex(index) != null ? catalog.ByIndex(index).DisplayName : "보상";
        /// <summary>
        /// A cancellation shows the reason, any other non-completed outcome gives an empty string,
        /// and a failed completion shows the loss text. A success is labelled by reward kind.
        /// </summary>
        public static string Result(CartActionResult result, ItemCatalog catalog)
            => result.Outcome == CartActionOutcome.Cancelled ? "취소 · " + Reason(result.Reason) :
               result.Outcome != CartActionOutcome.Completed ? "" : !result.Success ? "꽝!" :
               result.Reward == SlotRewardKind.MoveBuff ? "당첨! 이동 속도 버프" :
               result.Reward == SlotRewardKind.Acorns ? $"당첨! 도토리 +{result.RewardAmount}" :
               result.Reward == SlotRewardKind.RoadTiles ? $"당첨! 도로 ×{result.RewardAmount}" :
               result.Reward == SlotRewardKind.Tribute ? "당첨! " + ItemName(catalog, result.RewardItemIndex) : "당첨!";
        /// <summary>
        /// Any reason not listed maps to a generic unavailable message.
        /// </summary>
        public static string Reason(CartActionReason reason) => reason switch
        {
            CartActionReason.Busy => "다른 사람이 사용 중",
            CartActionReason.OutputOccupied => "보상을 먼저 꺼내주세요",
            CartActionReason.HandsFull => "손이 가득 찼습니다",
            CartActionReason.NothingToTake => "받을 보상이 없습니다",
            CartActionReason.SelfCancel => "직접 중단",
            CartActionReason.Moved => "자리 이동",
            CartActionReason.UserDied => "사망·처형",
            CartActionReason.UserLeft => "이용자 이탈",
            CartActionReason.StageEnded => "구간 종료",
            CartActionReason.Dead => "살아 있을 때 사용 가능",
            CartActionReason.TooFar => "수레 가까이에서 사용 가능",
            CartActionReason.NotUser => "이용자만 취소 가능",
            CartActionReason.NotEquipped => "편성된 수레가 없습니다",
            CartActionReason.NotInProgress => "진행 중인 구간에서 사용 가능",
            _ => "지금은 사용할 수 없습니다"
        };

        // 상호작용 대상 위에 띄우는 안내 한 줄.
        public static string PortPrompt(FunctionalCartState state, bool output, ulong localId,
                                        ItemCatalog catalog = null)
        {
            // The output port only offers taking the stored reward.
            if (output)
                return state.Output > 0
                    ? $"{ItemName(catalog, state.OutputItem)} ×{state.Output} 꺼내기"
                    : "받을 보상 없음";
            // The input port checks in order: a current user, then uncollected output, then the
            // price and chance line.
            if (state.UserId != 0) return state.UserId == localId ? "취소 · 환급 없음" : "다른 사람이 사용 중";
            if (state.Output > 0) return "보상을 먼저 꺼내주세요";
            return Price(state.Upgraded) + " · " + Chance(state.Upgraded) + " · 빈손";
        }
    }
}

/*
 * Draws the slot machine cart each frame from the cart's shared state and from the latest slot
 * result that arrives on the advance link, without sending anything. Update binds to whichever
 * link is current. Receive filters incoming envelopes by session context and hands slot results to
 * Show. Present works out whether the reels spin from the state and the stored outcome, then
 * drives the reels, lever, lamps, reward pieces, upgrade mark, status text and HUD. The stored
 * outcome and last event id are cleared when the run or attempt changes. SlotOccupancy reports the
 * spinning player from the same cart state.
 */
using System;
using CallaDex.Network.Proto;
using CallaDex.Combat;
using CallaDex.Core;
using CallaDex.Items;
using CallaDex.Network.Advance;
using TMPro;
using UnityEngine;

namespace CallaDex.Cart
{
    /// <summary>
    /// 슬롯머신 본체 표현. Cart와 같은 진행 이벤트를
    /// 듣고(통신 없음) 회전판·레버·전구·결과 문구와 받침 보상을 보여준다.
    /// 회전 종료와 보상은 응답에 실린 값으로 그린다.
    /// </summary>
    [DisallowMultipleComponent]
    public sealed class SlotCartVisual : MonoBehaviour
    {
        public const int SymbolCount = 6;
        /// <summary>
        /// Twelve faces 30 degrees apart make one full reel turn. The six symbols use the first six
        /// faces, so FaceAngle returns angles from 0 down to -150 degrees.
        /// </summary>
        public const int FaceCount = 12;
        public const float FaceDegrees = 30f;
        /// <summary>결과 문구가 보이는 시간.</summary>
        public const float ResultSeconds = 3.5f;
        /// <summary>회전판이 멈추는 시간차.</summary>
        public const float StopSeconds = 0.4f;
        /// <summary>
        /// Base reel speed in degrees per second. Each later reel turns 17 percent faster than reel
        /// 0, so the three reels drift out of step while spinning.
        /// </summary>
        public const float SpinDegreesPerSecond = 600f;
        public const float LeverSeconds = 0.45f;

        [SerializeField] private FunctionalCart cart;
        [SerializeField] private Transform[] reels = new Transform[3];
        [SerializeField] private Transform lever;
        [SerializeField] private Renderer[] lamps;
        [SerializeField] private GameObject upgradeMark;
        [SerializeField] private Transform outputAnchor;
        [SerializeField] private ItemCatalog catalog;
        [SerializeField] private TextMeshPro status;

        private IAdvanceLink link;
        /// <summary>
        /// Highest event id shown so far. Show drops results at or below it, so a duplicate or late
        /// envelope never replays a stop.
        /// </summary>
        private ulong lastEvent;
        /// <summary>
        /// Run and attempt ids the stored outcome belongs to. Forget compares against them so state
        /// is cleared only when the session actually moves on.
        /// </summary>
        private uint observedRun;
        private uint observedAttempt;
        private Outcome outcome;

        // 도달 면의 각도(도).
        private readonly float[] angles = new float[3];
        // 멈추기 시작할 때의 각도(시간차 보간의 출발점).
        private readonly float[] stopFrom = new float[3];

        private static readonly int EmissionColor = Shader.PropertyToID("_EmissionColor");
        private static readonly Color LampIdle = new Color(0.35f, 0.22f, 0.06f);
        private static readonly Color LampChase = new Color(2.4f, 1.6f, 0.45f);
        private static readonly Color LampWin = new Color(3.2f, 2.3f, 0.5f);
        private static readonly Color LampLose = new Color(2.6f, 0.25f, 0.2f);
        /// <summary>
        /// Cache of what is built under the output anchor. -2 differs from every value ShowOutput
        /// can produce (an item index or -1), so the first call always builds.
        /// </summary>
        private int shownItem = -2;
        private uint shownCount;
        private MaterialPropertyBlock block;
        private SlotCartHud hud;

        public ItemCatalog Catalog => catalog;
        public Outcome Last => outcome;

        /// <summary>도달 면마다 보이는 기호 — 메시의 면 배치와 한 표로 둔다.</summary>
        public enum Symbol
        {
            MoveBuff,
            RoadTiles,
            Acorns,
            Tribute,
            Miss,
            Star
        }

        /// <summary>돌림판의 최근 결과 한 건.</summary>
        public readonly struct Outcome
        {
            public readonly CartActionOutcome Kind;
            public readonly bool Success;
            public readonly SlotRewardKind Reward;
            public readonly uint Amount;
            public readonly int ItemIndex;
            public readonly ulong EventId;
            public readonly double StartedAt;
            public readonly float ShownAt;

            public Outcome(CartActionOutcome kind, bool success, SlotRewardKind reward, uint amount,
                           int itemIndex, ulong eventId, double startedAt, float shownAt)
            {
                Kind = kind;
                Success = success;
                Reward = reward;
                Amount = amount;
                ItemIndex = itemIndex;
                EventId = eventId;
                StartedAt = startedAt;
                ShownAt = shownAt;
            }

            /// <summary>
            /// True when this result finishes the use that started at state.StartedAt. The two
            /// doubles are compared with a tolerance rather than exact equality. A default outcome
            /// never matches because its Kind is Unspecified.
            /// </summary>
            public bool IsEndOf(FunctionalCartState state) =>
                Kind != CartActionOutcome.Unspecified
                && Math.Abs(StartedAt - state.StartedAt) < 1e-6;

            public bool IsCompleted => Kind == CartActionOutcome.Completed;
        }

        /// <summary>
        /// Reward kinds without their own symbol show Star.
        /// </summary>
        public static Symbol RewardSymbol(SlotRewardKind reward) => reward switch
        {
            SlotRewardKind.MoveBuff => Symbol.MoveBuff,
            SlotRewardKind.RoadTiles => Symbol.RoadTiles,
            SlotRewardKind.Acorns => Symbol.Acorns,
            SlotRewardKind.Tribute => Symbol.Tribute,
            _ => Symbol.Star
        };

        /// <summary>
        /// 멈출 세 기호 — 당첨은 세 칸 모두 보상의 기호. 꽝은 한 칸이 꽝 기호이고
        /// 나머지 두 칸은 서로 다른 기호다. 표현 전용.
        /// </summary>
        public static Symbol[] Targets(bool success, SlotRewardKind reward, ulong eventId)
        {
            if (success)
            {
                Symbol symbol = RewardSymbol(reward);
                return new[] { symbol, symbol, symbol };
            }
            // A loss puts Miss on reel apart (eventId mod 3) and two of the first four symbols on
            // the other reels, in reel order. second is first plus 1 to 3 mod 4, so it never
            // equals first and neither is Miss or Star. For eventId 10: first 2 (Acorns), second
            // (2+1+2)%4 = 1 (RoadTiles), apart 1, giving Acorns, Miss, RoadTiles.
            int first = (int)(eventId % 4);
            int second = (first + 1 + (int)(eventId / 4 % 3)) % 4;
            int apart = (int)(eventId % 3);
            Symbol[] targets = new Symbol[3];
            int used = 0;
            for (int reel = 0; reel < 3; reel++)
            {
                targets[reel] = (Symbol)(reel == apart
                    ? 4
                    : used++ == 0 ? first : second);
            }
            return targets;
        }

        /// <summary>기호 한 칸이 받침 위에서 밑면에 닿는 각도.</summary>
        public static float FaceAngle(Symbol symbol) => -(int)symbol * FaceDegrees;

        /// <summary>
        /// Unknown reward kinds get the bare win text. A tribute uses a generic word when the item
        /// name is null or empty.
        /// </summary>
        public static string ResultText(bool success, SlotRewardKind reward, uint amount, string itemName)
        {
            if (!success)
            {
                return "꽝!";
            }
            string what = reward switch
            {
                SlotRewardKind.MoveBuff => "이동 속도 버프",
                SlotRewardKind.RoadTiles => $"도로 {amount}개 — 받침",
                SlotRewardKind.Acorns => $"도토리 +{amount}",
                SlotRewardKind.Tribute => (string.IsNullOrEmpty(itemName) ? "공물" : itemName) + " — 받침",
                _ => null
            };
            return what == null ? "당첨!" : "당첨! " + what;
        }

        /// <summary>받침에 놓인 보상 — 보조 기와 같은 받침 자리를 쓴다.</summary>
        public static int OutputPieces(FunctionalCartState state) =>
            state.Output != 0 && state.OutputItem >= 0 ? Mathf.Clamp(state.Output, 1, 3) : 0;

        /// <summary>
        /// The HUD is added here only at play time. Present also adds it lazily, since it is public
        /// and can run before a HUD exists.
        /// </summary>
        private void Awake()
        {
            if (cart == null)
            {
                cart = GetComponent<FunctionalCart>();
            }
            block = new MaterialPropertyBlock();
            if (Application.isPlaying)
            {
                if (!TryGetComponent(out hud)) hud = gameObject.AddComponent<SlotCartHud>();
            }
        }

        private void OnDisable()
        {
            Unbind();
        }

        /// <summary>
        /// Nothing moves while simulation time is not advancing. Bind runs every frame, so a
        /// swapped or cleared link is picked up without a separate notification.
        /// </summary>
        private void Update()
        {
            if (!SimulationTime.Advancing)
            {
                return;
            }
            Bind();
            if (cart == null)
            {
                return;
            }
            Present(cart.State, cart.Now, SimulationTime.time, SimulationTime.deltaTime);
        }

        /// <summary>
        /// Switching links unsubscribes from the old one first, so Receive and Forget are never
        /// hooked twice. Forget then compares the stored run ids against the new session.
        /// </summary>
        private void Bind()
        {
            IAdvanceLink current = AdvanceLink.Current;
            if (ReferenceEquals(link, current))
            {
                return;
            }

            Unbind();
            link = current;
            if (link == null)
            {
                return;
            }
            link.Received += Receive;
            link.Session.RunChanged += Forget;
            Forget();
        }

        /// <summary>
        /// After the link is dropped, Forget sees no session, resets the observed ids to 0 and
        /// clears the stored outcome.
        /// </summary>
        private void Unbind()
        {
            if (link == null)
            {
                return;
            }
            link.Received -= Receive;
            link.Session.RunChanged -= Forget;
            link = null;
            Forget();
        }

        /// <summary>
        /// Clears the outcome only when the run or attempt id differs from the ones last seen. A
        /// RunChanged event that keeps both ids leaves the shown result in place.
        /// </summary>
        private void Forget()
        {
            if (link != null
                && observedRun == link.Session.RunId
                && observedAttempt == link.Session.AttemptId)
            {
                return;
            }

            observedRun = link == null ? 0u : link.Session.RunId;
            observedAttempt = link == null ? 0u : link.Session.AttemptId;
            outcome = default;
            lastEvent = 0;
        }

        private void Receive(Envelope envelope)
        {
            // Only results matching the current session context reach Show. They are stamped with
            // simulation time, so stop timing uses the same clock as Present.
            CartActionResult result = envelope?.CartActionResult;
            if (result == null || link == null || !link.Session.Accepts(result.Context))
            {
                return;
            }
            Show(result, SimulationTime.time);
        }

        /// <summary>적용된 결과를 연출에 반영한다.</summary>
        public bool Show(CartActionResult result, float shownAt)
        {
            // Rejects results for other carts, event id 0 and any event id not newer than the last
            // shown. Each event is applied at most once, and an older result cannot overwrite a
            // newer one.
            if (result == null || result.CartKind != (int)CartKind.Slot || result.EventId == 0
                || result.EventId <= lastEvent)
            {
                return false;
            }
            // Only final outcomes end a spin. Any other outcome leaves the reels and the stored
            // outcome untouched.
            if (result.Outcome != CartActionOutcome.Completed && result.Outcome != CartActionOutcome.Cancelled)
            {
                return false;
            }

            lastEvent = result.EventId;
            outcome = new Outcome(result.Outcome, result.Success, result.Reward, result.RewardAmount,
                result.RewardItemIndex, result.EventId, result.StartedAt, shownAt);
            // Current reel angles become the start of the stop animation, so the reels slow down
            // from where the spin left them instead of snapping.
            for (int reel = 0; reel < reels.Length && reel < angles.Length; reel++)
            {
                stopFrom[reel] = angles[reel];
            }
            return true;
        }

        /// <summary>상태·시각으로 매 프레임의 표현을 정한다.</summary>
        public void Present(FunctionalCartState state, double now, float time, float deltaTime)
        {
            // A use is active while the cart processes with a user. An outcome from an earlier use
            // (different StartedAt) is dropped so it cannot stop the new spin. The reels keep
            // spinning until a result for this StartedAt arrives.
            bool using_ = state.Processing && state.UserId != 0;
            if (using_ && outcome.Kind != CartActionOutcome.Unspecified && !outcome.IsEndOf(state))
            {
                outcome = default;
            }
            bool spinning = using_ && !outcome.IsEndOf(state);

            SpinReels(spinning, time, deltaTime);
            // While spinning, the lever gets the seconds elapsed since the use started. Infinity
            // holds it at rest.
            PoseLever(spinning ? now - state.StartedAt : double.PositiveInfinity);
            LightLamps(spinning, time);
            ShowOutput(state);
            if (upgradeMark != null && upgradeMark.activeSelf != state.Upgraded)
            {
                upgradeMark.SetActive(state.Upgraded);
            }
            if (status != null)
            {
                status.text = StatusText(state, now, time);
                // The text takes the main camera's rotation so it stays readable from the view.
                if (Camera.main != null)
                {
                    status.transform.rotation = Camera.main.transform.rotation;
                }
            }
            if (hud == null)
            {
                if (!TryGetComponent(out hud)) hud = gameObject.AddComponent<SlotCartHud>();
            }
            // While playing, the HUD gets unscaled time so its timing ignores time scale. Outside
            // play mode it uses the passed time.
            hud.Present(state, now, Application.isPlaying ? Time.unscaledTime : time, status, catalog, hud.IsFocused());
        }

        private void SpinReels(bool spinning, float time, float deltaTime)
        {
            // Targets exist only after a completed result. After a cancelled one targets stay
            // null, so the reels keep the angle they last had.
            Symbol[] targets = !spinning && outcome.IsCompleted
                ? Targets(outcome.Success, outcome.Reward, outcome.EventId)
                : null;
            for (int reel = 0; reel < reels.Length && reel < angles.Length; reel++)
            {
                if (spinning)
                {
                    // Spinning subtracts, so reels turn toward negative angles, the same direction
                    // FaceAngle counts.
                    angles[reel] = Mathf.Repeat(
                        angles[reel] - SpinDegreesPerSecond * (1f + 0.17f * reel) * deltaTime,
                        360f);
                }
                else if (targets != null)
                {
                    // 출발점에서 앞으로만 돌다가(돌림판은 뒤로 돌지 않는다)
                    // 감속할수록 천천히, 시간차를 두고 목표 기호로 들어앉는다.
                    float progress = Mathf.Clamp01(
                        (time - outcome.ShownAt - StopSeconds * reel) / StopSeconds);
                    // Reel r animates from ShownAt + 0.4r to ShownAt + 0.4(r+1), so the reels stop
                    // one after another, the last 1.2 s after the result. forward is the remaining
                    // negative turn to the landing angle plus one extra full turn. For example,
                    // stopFrom 100 and land -60 give Repeat 160 and forward 520, ending at 100 -
                    // 520 = -420, the same face as -60.
                    float land = FaceAngle(targets[reel]);
                    float forward = Mathf.Repeat(stopFrom[reel] - land, 360f) + 360f;
                    // Quadratic ease-out: speed falls linearly to zero at progress 1, and at
                    // progress 0.5 the reel has already covered 75 percent of forward.
                    float eased = 1f - (1f - progress) * (1f - progress);
                    angles[reel] = stopFrom[reel] - forward * eased;
                }
                if (reels[reel] != null)
                {
                    reels[reel].localRotation = Quaternion.Euler(0f, 0f, angles[reel]);
                }
            }
        }

        /// <summary>레버 — 돌리는 동안 사인 한 번 당겨진다.</summary>
        private void PoseLever(double sinceStart)
        {
            if (lever == null)
            {
                return;
            }
            // Outside 0 to 0.45 s the lever rests. Inside that window the pull rises and falls as
            // half a sine, peaking at -55 degrees around 0.225 s.
            float pull = sinceStart is < 0 or > LeverSeconds
                ? 0f
                : Mathf.Sin((float)(sinceStart / LeverSeconds) * Mathf.PI);
            lever.localRotation = Quaternion.Euler(pull * -55f, 0f, 0f);
        }

        /// <summary>돌림판 위 전구 — 도는 동안 좇아가고, 당첨은 금빛 점멸, 꽝은 붉은 점멸.</summary>
        private void LightLamps(bool spinning, float time)
        {
            if (lamps == null || lamps.Length == 0)
            {
                return;
            }
            // Blinking lasts ResultSeconds after a completed result. A cancelled result never
            // blinks.
            float sinceShown = time - outcome.ShownAt;
            bool showing = outcome.IsCompleted && sinceShown >= 0f && sinceShown < ResultSeconds;
            for (int index = 0; index < lamps.Length; index++)
            {
                if (lamps[index] == null)
                {
                    continue;
                }
                Color color = LampIdle;
                if (spinning)
                {
                    // The chase lights one lamp at a time, advancing ten steps per second and
                    // wrapping. With 8 lamps, one lap takes 0.8 s.
                    color = (int)(time * 10f) % lamps.Length == index ? LampChase : LampIdle;
                }
                else if (showing)
                {
                    // 3Hz 점멸.
                    color = ((int)(sinceShown * 6f) & 1) == 0
                        ? (outcome.Success ? LampWin : LampLose)
                        : LampIdle;
                }
                // The block is recreated if null. Each lamp's own block is read first, so other
                // properties already set on that renderer are kept.
                block ??= new MaterialPropertyBlock();
                lamps[index].GetPropertyBlock(block);
                block.SetColor(EmissionColor, color);
                lamps[index].SetPropertyBlock(block);
            }
        }

        /// <summary>보상 수령 대기 — 보조 기와 같은 중립 보상 표현.</summary>
        private void ShowOutput(FunctionalCartState state)
        {
            if (outputAnchor == null)
            {
                return;
            }
            // Pieces are rebuilt only when the item or count changes. With no pieces the item
            // counts as -1, so leftover children are removed once and not again.
            int pieces = OutputPieces(state);
            int itemIndex = pieces == 0 ? -1 : state.OutputItem;
            if (itemIndex == shownItem && pieces == shownCount)
            {
                return;
            }
            shownItem = itemIndex;
            shownCount = (uint)pieces;
            for (int index = outputAnchor.childCount - 1; index >= 0; index--)
            {
                if (Application.isPlaying)
                {
                    // Destroy is deferred during play. Edit mode needs DestroyImmediate.
                    Destroy(outputAnchor.GetChild(index).gameObject);
                }
                else
                {
                    DestroyImmediate(outputAnchor.GetChild(index).gameObject);
                }
            }
            // If the item or its world prefab is missing, the old pieces are still cleared and
            // nothing new is built.
            ItemDefinition item = itemIndex >= 0 && catalog != null ? catalog.ByIndex(itemIndex) : null;
            if (item == null || item.WorldPrefab == null)
            {
                return;
            }
            for (int i = 0; i < pieces; i++)
            {
                Transform piece = new GameObject($"Piece{i}").transform;
                piece.SetParent(outputAnchor, false);
                // Pieces are centred on the anchor 0.3 apart; three pieces sit at -0.3, 0 and 0.3.
                piece.localPosition = new Vector3((i - (pieces - 1) * 0.5f) * 0.3f, 0f, 0f);
                CartDisplayBuilder.Build(item.WorldPrefab, piece, 0.22f, "Reward");
            }
        }

        /// <summary>
        /// Priority order: a countdown while the use has no result, then the result for
        /// ResultSeconds, then any pending reward, otherwise the idle label with the mood cost.
        /// </summary>
        private string StatusText(FunctionalCartState state, double now, float time)
        {
            if (state.Processing && state.UserId != 0 && !outcome.IsEndOf(state))
            {
                // Clamped at 0, so a result that arrives after useSeconds shows 0.0 until it
                // lands.
                double left = SlotCartRules.Current.useSeconds - (now - state.StartedAt);
                return $"돌리는 중 · {Math.Max(0, left):0.0}초";
            }
            if (outcome.IsCompleted && time - outcome.ShownAt < ResultSeconds)
            {
                ItemDefinition item = outcome.ItemIndex >= 0 && catalog != null
                    ? catalog.ByIndex(outcome.ItemIndex)
                    : null;
                return ResultText(outcome.Success, outcome.Reward, outcome.Amount,
                    item != null ? item.DisplayName : null);
            }
            if (OutputPieces(state) > 0)
            {
                ItemDefinition item = catalog != null ? catalog.ByIndex(state.OutputItem) : null;
                return $"받침: {(item != null ? item.DisplayName : "보상")} {state.Output}개 · 꺼내기";
            }
            return $"슬롯머신 · 기분 -{SlotCartRules.Current.MoodCost(state.Upgraded):0.#}";
        }
    }

    /// <summary>
    /// 슬롯머신 점유 판정 — 지금 돌리는 플레이어를 알려준다.
    /// 서버는 요청 때 다시 확인하므로 이것은 낙관적 표현이지 신뢰가 아니다.
    /// </summary>
    public static class SlotOccupancy
    {
        /// <summary>지금 돌리는 사람 — 없으면 0.</summary>
        public static ulong UserId
        {
            get
            {
                // No slot cart reads as 0, the same as nobody spinning.
                FunctionalCart cart = FunctionalCart.Find(CartKind.Slot);
                return cart != null ? cart.State.UserId : 0;
            }
        }

        /// <summary>
        /// Player id 0 is never treated as the user, since 0 means none.
        /// </summary>
        public static bool IsUsing(ulong playerId) => playerId != 0 && UserId == playerId;

        /// <summary>돌리는 플레이어 본체나 그 아래 물체이면 true.</summary>
        public static bool IsUsing(GameObject actor)
        {
            ulong userId = UserId;
            if (userId == 0 || actor == null)
            {
                return false;
            }
            GameObject player = CombatPlayers.Find(userId);
            // IsChildOf is also true for the player transform itself, so the player object and
            // anything under it both count.
            return player != null && actor.transform.IsChildOf(player.transform);
        }
    }
}

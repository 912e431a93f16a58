using UnityEngine;
using CallaDex.Core;
using CallaDex.Cart;
using CallaDex.Items;
using CallaDex.Network;
using CallaDex.Player;
using CallaDex.Stage;

namespace CallaDex.Resource
{
    /// <summary>
    /// 들고 있는 자원·도구를 내려놓고 던진다(GDD 7-3). Q 내려놓기·V 던지기·R 든 것 버리기의 관리 주체다.
    /// 채집·도구·파밍 조각은 같은 손을 쓰는 Item이라 그 인벤토리 조각들(PlayerCarry ·
    /// ResourceGatherer · PlayerLootCarry)을 넘나든다. 손 하나라 셋 중 하나만 든다.
    /// </summary>
    public class PlayerDropController : MonoBehaviour
    {
        /// <summary>손 슬롯 중 비워 둘 곳. 방 만들기에서 그 슬롯 맨 위로 떨어지는 일을 막는다.</summary>
        private enum HandSlot { None, Resource, Tool, Loot, RoadTile }

        /// <summary>뭉치 폭(지름). 중심 간격 0.40 u에서 충돌체가 닿기 시작하는 값이다.</summary>
        private const float PileOverlapRatio = 0.75f;
        /// <summary>평평한 맨땅으로 보는 지면 법선의 최소 |y|.</summary>
        private const float MinGroundNormalY = 0.7f;
        /// <summary>조준한 면에서 놓는 지점을 떼어 두는 거리(u).</summary>
        private const float WallStandOff = 0.3f;
        /// <summary>클릭으로 놓을 수 있는 수평 거리(u). 보드 ClickRange(2.2)보다 짧다 — 클릭한 바로 그 면에 놓는 일이라서다.</summary>
        public const float AimedPlaceRange = 1f;
        /// <summary>플레이어 중심에서 이 안쪽을 찍으면(바닥에 있는 벽·수레 하부) 몸이 낀다. 캐릭터 반지름 0.4 + 여유.</summary>
        private const float BodyClearance = 0.7f;
        /// <summary>조준한 지점에서 위로 쏘는 길이(u). 플레이어 키(~2 u)와 계단 한 칸 이상의 요철을 후보 안에 든다.</summary>
        private const float GroundProbeUp = 3f;
        /// <summary>지면을 못 찾으면 플레이어 발밑에서 아래로 쏘는 최대 길이(u).</summary>
        private const float GroundProbeDown = 50f;
        /// <summary>착지 지점 범위를 재는 구 반지름(u). 뭉치(짧은 타원체)가 빠지거나 겹치지 않는 폭.</summary>
        private const float ClearanceRadius = 0.2f;
        /// <summary>착지 지점 범위를 잴 때 지면에서 위로 띄우는 높이(u) — 구가 바닥에 걸려 stuck 으로 나가지 않게 한다.</summary>
        private const float ClearanceHeight = 0.3f;

        [Header("References")]
        [Tooltip("비우면 GameManager.Instance.Input을 쓴다. Sandbox 씬에서는 씬의 InputManager를 직접 연결한다.")]
        [SerializeField] private InputManager inputManager;

        [Tooltip("비우면 같은 오브젝트에서 찾는다.")]
        [SerializeField] private PlayerCarry carry;

        [Tooltip("자원과 도구를 월드에 만들 스포너. 채집 산출물과 같은 경로를 재사용한다.")]
        [SerializeField] private ItemSpawner itemSpawner;

        [Tooltip("들고 있는 도구를 읽고 비우는 대상. 비우면 같은 오브젝트에서 찾는다.")]
        [SerializeField] private ResourceGatherer gatherer;

        [Tooltip("들고 있는 도로 타일을 읽고 비우는 대상. 비우면 같은 오브젝트에서 찾는다.")]
        [SerializeField] private PlayerRoadTileCarry roadTileCarry;

        [Tooltip("손에 든 파밍 아이템을 읽고 비우는 대상. 비우면 같은 오브젝트에서 찾는다.")]
        [SerializeField] private PlayerLootCarry lootCarry;

        [Header("Drop")]
        [Tooltip("Q 던지기의 방향과 자동 내려놓기의 조준 기준. 보통 플레이어 카메라 피벗이다.\n겨눈 곳이 최대 거리 안이면 그 자리에 떨어지게, 하늘을 보면 보는 높이대로 던진다. 비우면 이 오브젝트를 쓴다.")]
        [SerializeField] private Transform aimSource;

        [Header("Placement")]
        [Tooltip("조준점을 그대로 쓰는 수평 사거리(u). 밖을 겨누면 겨눈 방향의 사거리 끝에 놓는다(GDD 7-3).")]
        [SerializeField, Min(0f)] private float dropRange = 3f;
        [Tooltip("자리가 없을 때 뭉치 둘레를 찾는 간격(u). 뭉치 폭 0.40 u 가 겹치지 않는 최소값이다(GDD 7-3).")]
        [SerializeField, Min(0.1f)] private float ringSpacing = 0.6f;
        [Tooltip("둘레를 몇 겹까지 찾을지. 0.6 · 1.2 · 1.8 u 세 겹이 기획값이다.")]
        [SerializeField, Min(1)] private int ringCount = 3;
        [Tooltip("지면 탐색과 장애물 판정에 쓰는 레이어. 플레이어·아이템은 레이어와 무관하게 건너뛴다.")]
        [SerializeField] private LayerMask placementMask = ~0;

        /// <summary>OnEnable에서 드롭 입력을 구독한 InputManager.</summary>
        private InputManager boundInputManager;

        /// <summary>TryDropAt이 지정한 놓을 지점. 있으면 조준 레이 대신 이 지점을 쓴다.</summary>
        private Vector3? placeAt;

        /// <summary>내려놓기를 묶은 한 덩이(뭉치 하나). Target이 있으면 그 뭉치에 합치고, 없으면 새로 놓는다.</summary>
        private readonly struct Placement
        {
            public readonly Item Target;
            public readonly int Amount;
            public readonly Vector3 Point;

            public Placement(Item target, int amount, Vector3 point)
            {
                Target = target;
                Amount = amount;
                Point = point;
            }
        }

        /// <summary>
        /// 내려놓은 지점(월드). 테스트가 위치를 확인하는 용도이며 외부 규칙이 의존하지 않는다.
        /// 뭉치 스택에 합친 경우에도 갱신된다.
        /// </summary>
        public Vector3 LastDropPoint { get; private set; }

        /// <summary>
        /// Each drop event fires only after the hand has been emptied.
        /// </summary>
        public event System.Action<ResourceType, int> OnResourceDropped;
        public event System.Action<ToolType> OnToolDropped;
        public event System.Action<int> OnRoadTileDropped;
        public event System.Action<ItemDefinition> OnLootDropped;

        private PlayerCarry Carry
        {
            get
            {
                // Looked up again on every access while still null.
                if (carry == null) carry = GetComponent<PlayerCarry>();
                return carry;
            }
        }

        private ResourceGatherer Gatherer
        {
            get
            {
                if (gatherer == null) gatherer = GetComponent<ResourceGatherer>();
                return gatherer;
            }
        }

        private PlayerRoadTileCarry RoadTiles
        {
            get
            {
                if (roadTileCarry == null) roadTileCarry = GetComponent<PlayerRoadTileCarry>();
                return roadTileCarry;
            }
        }

        private PlayerLootCarry Loot
        {
            get
            {
                if (lootCarry == null) lootCarry = GetComponent<PlayerLootCarry>();
                return lootCarry;
            }
        }

        private void OnEnable()
        {
            boundInputManager = InputManager.Resolve(inputManager);
            if (boundInputManager == null)
            {
                Debug.LogWarning(nameof(PlayerDropController) + $": {nameof(InputManager)}를 찾지 못해 드롭 입력을 받지 못한다.", this);
                return;
            }

            // Unsubscribed in OnDisable. A failed resolve leaves no handler.
            boundInputManager.OnDropInput += HandleDropInput;
        }

        private void OnDisable()
        {
            if (boundInputManager != null)
            {
                // Cleared so the next OnEnable resolves afresh.
                boundInputManager.OnDropInput -= HandleDropInput;
                boundInputManager = null;
            }
        }

        private void HandleDropInput()
        {
            // 다른 사람 주인 몸은 조작·카메라가 없다. 일시정지·리스폰 대기도 들지도 놓지도 않는다 — 결과를 화면 밖(저장소
            // 안내 등)에서 보고 있을 수 있다. 로컬 카메라로 모든 입력을 거르던 것과 달리 주인을 보고 거른다.
            if (!PlayerOwnership.CanControl(this) || InputManager.GameplayBlocked) return;
            // 서버는 전투 판정이 끝난 시체와 처형 대상도 살려 둔다. 화면·입력·소유 규칙을 모두 통과한 뒤 닫는다.
            var ex = GetComponent<PlayerExecutionState>();
            if (ex != null && ex.IsExecuted) return;
            var corpse = GetComponent<PlayerCorpseCarrier>();
            if (corpse != null && corpse.IsCarrying)
            {
                // 내려놓기는 제자리에 둔다. 사망·이탈이 마지막 판을 흔들 방법이 남지 않는다.
                corpse.Release();
                return;
            }

            Vector3 throwDirection = AimTransform.forward;
            // A held bomb takes priority over every other thing held.
            if (BombCarryService.IsHolding(gameObject))
            {
                // 어느 지배자가 쥐었든 던지는 행동은 주인 NetworkPlayer가 낸다(GDD 6-22).
                Vector3 bombOffset = GetThrowReleaseOffset(throwDirection);
                BombCarryService.Throw(gameObject, throwDirection, bombOffset, BodyVelocity,
                    AimedThrowTarget(throwDirection));
                return;
            }
            // 매치 구매·수리에서 집은 수레도 내려놓기 한 번에 밀어 떨어뜨린다(GDD 5-16·18). 보유한 팩 해금을 먼저 반영한다.
            var pendingCart = GetComponent<PlayerCartCarry>();
            // Only a cart still being bought or an upgrade part is handled here. Any other carried
            // cart falls through to the normal drop.
            if (pendingCart != null && pendingCart.IsCarrying &&
                (pendingCart.IsPendingPurchase || pendingCart.IsUpgradePart))
            {
                // 다른 손이 비어 있어야 수레를 밀 수 있다(GDD 5-15). 든 것을 흘리지 않도록 막는다.
                var heldResource = Carry;
                var heldLoot = Loot;
                var heldTile = RoadTiles;
                var heldTool = Gatherer;
                // If any hand is still full, this block falls through to the normal place/throw
                // below. The first press drops what is held, and a second press then moves the
                // cart.
                bool handsFree = (heldResource == null || heldResource.IsEmpty)
                                 && (heldLoot == null || heldLoot.IsEmpty)
                                 && (heldTile == null || !heldTile.HasRoadTile)
                                 && (heldTool == null || heldTool.HeldTool == ToolType.None);
                if (handsFree)
                {
                    // 세션 안 손님은 수레를 직접 만들지 않는다(GDD 6-19): 구매는 주인 NetworkPlayer 명령으로,
                    // 부품 삯은 CartNetworkState의 소유자 RPC로 넘기고 Released를 기다린다.
                    if (NetworkAuthority.IsSessionActive && !NetworkAuthority.IsAuthority)
                    {
                        var netPlayer = GetComponent<NetworkPlayer>();
                        if (netPlayer != null && netPlayer.IsSpawned && CartNetworkState.Instance != null)
                        {
                            // The upgrade is sent first. A pending purchase is sent only when the
                            // part path does not apply.
                            if (pendingCart.IsUpgradePart && pendingCart.UpgradeSource != null)
                                CartNetworkState.Instance.RequestCarryUpgradeRequest(
                                    (int)pendingCart.UpgradeSource.UpgradeId,
                                    true);
                            else if (pendingCart.IsPendingPurchase)
                                CartNetworkState.Instance.RequestBuyFunctionalCartRequest(
                                    (byte)pendingCart.Held, true);
                        }
                        else
                        {
                            // 전용서버(GDD 6-21): 같은 명령을 전송 경계로만 보낸다. 확정하지 않는다.
                            var dedicated = NetworkAuthority.Dedicated;
                            if (dedicated != null && dedicated.IsSessionActive)
                            {
                                // Without an active client, nothing is sent. The null-conditional
                                // calls then do nothing.
                                var client = Network.Dedicated.DedicatedSessionClient.Active;
                                var shop = client?.Shop;
                                if (pendingCart.IsUpgradePart && pendingCart.UpgradeSource != null)
                                {
                                    int upgradeId = (int)pendingCart.UpgradeSource.UpgradeId;
                                    shop?.Request(1,
                                        upgradeId);
                                }
                                else if (pendingCart.IsPendingPurchase)
                                {
                                    shop?.Request(3,
                                        (int)pendingCart.Held);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Host or offline play frees the cart locally.
                        FunctionalCart.TryFreeHandsForCart(gameObject);
                    }
                    return;
                }
            }
            // A flat surface within reach is placed on. Everything else becomes a throw.
            if (TryAimedPlacePoint(out Vector3 aimedPoint))
            {
                // 세션 안 손님은 조준한 자리를 주인 몸에 보내 거기서 놓는다.
                if (NetworkAuthority.IsSessionActive && !NetworkAuthority.IsAuthority)
                {
                    var netPlayer = GetComponent<NetworkPlayer>();
                    if (netPlayer != null && netPlayer.IsSpawned)
                        netPlayer.RequestPlaceRequest(aimedPoint);
                    else
                    {
                        // 전용서버(GDD 6-21): 같은 명령을 전송 경계로만 보낸다. Released를 기다리고 손을 바꾸지 않는다.
                        var dedicated = NetworkAuthority.Dedicated;
                        if (dedicated != null && dedicated.IsSessionActive)
                            Network.Dedicated.DedicatedSessionClient.Active?.World.RequestPlaceItem(
                                throwDirection, aimedPoint);
                    }
                    return;
                }

                TryDropAt(aimedPoint);
                return;
            }

            Vector3? throwTarget = AimedThrowTarget(throwDirection);
            if (NetworkAuthority.IsSessionActive && !NetworkAuthority.IsAuthority)
            {
                // 세션 안 손님은 들린 조각을 직접 지우지 않는다(GDD 6-19): 방향을 주인 몸에 보내 거기서 낸다.
                // 어떤 조각이 던져질지는 서버가 확정한 손이 정한다 — 손에 든 것이 없으면 서버가 거절한다.
                if (!ValidDirection(throwDirection)) return;
                var netPlayer = GetComponent<NetworkPlayer>();
                if (netPlayer != null && netPlayer.IsSpawned)
                {
                    var offset = GetThrowReleaseOffset(throwDirection);
                    netPlayer.RequestThrowRequest(
                        throwDirection,
                        offset,
                        BodyVelocity,
                        throwTarget.HasValue,
                        throwTarget ?? Vector3.zero);
                    // The throw animation plays at once, before the host confirms anything.
                    GetComponent<FirstPersonHands>()?.PlayThrow();
                }
                else
                {
                    // 전용서버(GDD 6-21): 같은 방향을 전송 경계로만 보낸다. Released를 기다리고 손을 바꾸지 않는다.
                    var dedicated = NetworkAuthority.Dedicated;
                    if (dedicated != null && dedicated.IsSessionActive)
                    {
                        var client = Network.Dedicated.DedicatedSessionClient.Active;
                        if (client == null) return;
                        // 전송하는 offset은 조각 드롭이 쓰는 GetThrowReleaseOffset으로 구한 놓는 지점에서 잰다.
                        var world = ReleasePoint(GetThrowReleaseOffset(throwDirection));
                        // The offset is measured from the wall-clamped release point, not from the
                        // raw socket offset.
                        client.World.RequestThrowItem(throwDirection, world - transform.position,
                            throwTarget);
                        GetComponent<FirstPersonHands>()?.PlayThrow();
                    }
                }
                return;
            }

            TryThrow(throwDirection, target: throwTarget);
        }

        /// <summary>
        /// 조준 방향으로 내 손이 지목한 조각을 던진다 — V가 쓰는 진입점이다. 손이 비어 있으면 false.
        /// 로컬·서버 확정 경로는 TryThrow와 같은 경계를 지난다.
        /// </summary>
        public bool TryThrowAimed(Vector3 direction)
        {
            return TryThrow(direction, target: AimedThrowTarget(direction));
        }

        /// <summary>조준 광선이 사거리 안에서 닿는 지점. 없으면 null.</summary>
        private Vector3? AimedThrowTarget(Vector3 direction)
        {
            // The target is traced from the aim pivot, but the release point is the hand.
            Vector3 release = ReleasePoint(GetThrowReleaseOffset(direction));
            return ThrowAim.TryAimTarget(AimTransform.position, direction, release, MaxThrowRange, transform,
                    out Vector3 target)
                ? target
                : (Vector3?)null;
        }

        public bool TryThrow(Vector3 direction, Vector3? requestedReleaseOffset = null, Vector3? target = null)
        {
            return TryThrowWith(direction, BodyVelocity, requestedReleaseOffset, target);
        }

        /// <summary>
        /// 플레이어 속도까지만 합친 공식 입구다. 버튼 유무와 관계없이 같은 식을 통과하고,
        /// 목표가 있으면 그 지점으로 닿는 벡터를 푼다.
        /// </summary>
        public bool TryThrowWith(Vector3 direction, Vector3 body, Vector3? requestedReleaseOffset = null,
            Vector3? target = null)
        {
            // Guests never throw directly. Their requests go through HandleDropInput instead.
            if (NetworkAuthority.IsSessionActive && !NetworkAuthority.IsAuthority)
                return false;

            // 시체·처형 대상은 어떤 손도 갖지 않는다(GDD 6-24). 싣기도 든 것도 던지지 않는다.
            var ex = GetComponent<PlayerExecutionState>();
            if ((ex != null && ex.IsExecuted) || (GetComponent<PlayerCorpseCarrier>() is { IsCarrying: true }))
                return false;

            // A missing spawner fails without a warning, unlike the drop paths.
            if (!ValidDirection(direction) || itemSpawner == null)
                return false;

            Vector3 releaseOffset = requestedReleaseOffset ?? GetThrowReleaseOffset(direction);
            if (!Finite(releaseOffset))
                return false;

            Vector3 releasePoint = ReleasePoint(releaseOffset);
            if (target.HasValue && !Finite(target.Value))
                return false;

            // 목표는 그 자리에서 겨누는 것이라 접지 조각과 손 안 조각이 같은 벡터를 받는다.
            // 목표가 있으면 그 지점으로 닿는 이동이 한도 안에 든 자리만 받아들인다.
            if (!ThrowAim.TryVelocity(releasePoint, direction, target, ThrowMultiplier, body,
                out Vector3 velocity))
                return false;

            // Resource, then road tiles, then loot, then tool. The first slot holding something is
            // the only one thrown.
            var carry = Carry;
            if (carry != null && !carry.IsEmpty)
            {
                ResourceType type = carry.HeldResourceType!.Value;
                // A throw spends at most one pile's worth. Anything above the limit stays in the
                // hand for the next throw.
                int amount = Mathf.Min(carry.HeldAmount, StackRules.PileLimit);
                ItemDefinition definition = itemSpawner.Resolve(type);
                // The piece is spawned before the hand is emptied. A failed spawn returns false
                // with the hand unchanged.
                if (!itemSpawner.TryThrow(definition, releasePoint, velocity, amount, out _))
                    return false;

                carry.TryConsume(type, amount);
                LastDropPoint = releasePoint;
                OnResourceDropped?.Invoke(type, amount);
                PlayThrowVisuals();
                return true;
            }

            var tiles = RoadTiles;
            if (tiles != null && tiles.HasRoadTile)
            {
                int amount = Mathf.Min(tiles.Count, StackRules.PileLimit);
                ItemDefinition definition = itemSpawner.Resolve(ItemCategory.RoadTile);
                if (!itemSpawner.TryThrow(definition, releasePoint, velocity, amount, out _))
                    return false;

                tiles.TryConsumeRoadTiles(amount);
                LastDropPoint = releasePoint;
                OnRoadTileDropped?.Invoke(amount);
                PlayThrowVisuals();
                return true;
            }

            if (Loot != null && !Loot.IsEmpty)
            {
                ItemDefinition definition = Loot.Peek();
                if (!itemSpawner.TryThrow(definition, releasePoint, velocity, 1, out _))
                    return false;

                Loot.TryTake(out _);
                OnLootDropped?.Invoke(definition);
                PlayThrowVisuals();
                return true;
            }

            if (Gatherer != null && Gatherer.HeldTool != ToolType.None)
            {
                ToolType held = Gatherer.HeldTool;
                ItemDefinition definition = itemSpawner.Resolve(held);
                if (!itemSpawner.TryThrow(definition, releasePoint, velocity, 1, out _))
                    return false;

                Gatherer.HeldTool = ToolType.None;
                OnToolDropped?.Invoke(held);
                PlayThrowVisuals();
                return true;
            }

            return false;
        }

        /// <summary>
        /// 1인칭 손의 던지기 애니메이션을 재생한다. 서버에서 스폰된 NetworkPlayer면 원격에도 던지기 애니메이션을
        /// 복제하고, 아니면 로컬 도구 작업 애니메이션으로 재생한다(GDD 6-15).
        /// </summary>
        private void PlayThrowVisuals()
        {
            GetComponent<FirstPersonHands>()?.PlayThrow();
            var player = GetComponent<NetworkPlayer>();
            // Only a spawned server instance replicates the animation by RPC. Other cases play the
            // local tool-work animation.
            if (player != null && player.IsSpawned && player.IsServer)
            {
                player.PlayThrowAnimationRpc();
                return;
            }

            GetComponent<PlayerToolWorkAnimation>()?.PlayThrow();
        }

        /// <summary>
        /// 던지기의 조준 기준(Q 던지기·자동 내려놓기·지시선). aimSource가 있으면 그것이고
        /// 없으면 이 오브젝트.
        /// </summary>
        private Transform AimTransform => aimSource != null ? aimSource : transform;

        /// <summary>팀 업그레이드 단계에 따른 던지기 배율(GDD 7-13).</summary>
        public static float ThrowMultiplier =>
            PlayerThrowRules.Current.Multiplier(Network.Advance.TeamUpgradeService.ConfirmedStage(
                Network.Proto.TeamUpgradeKind.Throw));

        /// <summary>배율로 늘어난 최대 조준 거리 — 지시선 끝이 실제 도달 위치다(GDD 7-13).</summary>
        public static float MaxThrowRange =>
            PlayerThrowRules.Current.MaxRange(0U) * ThrowMultiplier;

        /// <summary>
        /// 플레이어가 넘겨 준 운동에너지(GDD 7-13) — CharacterController가 없거나 꺼져 있으면 0이다.
        /// </summary>
        public Vector3 BodyVelocity =>
            TryGetComponent(out CharacterController controller) && controller.enabled
                ? controller.velocity
                : Vector3.zero;

        /// <summary>
        /// 몸 중심에서 손이 놓이는 월드 지점. 몸 중심 조금 위에서 놓는 지점까지 캐스트해 사이에 벽·수레가
        /// 있으면 그 앞에 놓는다(GDD 7-13). 오프셋은 1.5 u 로 자른다.
        /// </summary>
        public Vector3 ReleasePoint(Vector3 releaseOffset)
        {
            Vector3 origin = transform.position + Vector3.up * 0.25f;
            // The offset is capped at 1.5 u. A 2 u offset along +z becomes 1.5 u.
            Vector3 release = transform.position + Vector3.ClampMagnitude(releaseOffset, 1.5f);
            // On a hit, the point is pulled back to 0.02 u in front of the surface. Max keeps it
            // from passing behind the origin when the hit is closer than that.
            if (ItemThrowPhysics.Cast(origin, release, transform, out RaycastHit hit, false))
                release = origin + (release - origin).normalized *
                          Mathf.Max(0f, hit.distance - 0.02f);
            return release;
        }

        /// <summary>방향이 NaN·Infinity이거나 0에 너무 가까우면 던지지 않는다.</summary>
        private static bool ValidDirection(Vector3 direction)
        {
            float sqr = direction.sqrMagnitude;
            // A squared length under 0.0001 means the direction is shorter than 0.01 and is
            // rejected. NaN and Infinity are also rejected.
            return !float.IsNaN(sqr) && !float.IsInfinity(sqr) && sqr >= 0.0001f;
        }

        /// <summary>오프셋의 성분이 NaN·Infinity가 아닌지. 던지는 벡터를 오염시키지 않도록 들어오는 값이 검사한다.</summary>
        private static bool Finite(Vector3 v)
        {
            float sqr = v.sqrMagnitude;
            return !float.IsNaN(sqr) && !float.IsInfinity(sqr);
        }

        /// <summary>
        /// 몸 중심에서 던지기가 놓이는 위치까지의 오프셋. 손 소켓 중 든 것과 맞는 슬롯의 월드 위치에서 받은 뒤 월드
        /// 오프셋으로 돌려준다(GDD 7-13). 든 슬롯이 없으면 가슴 앞 폴백.
        /// </summary>
        private Vector3 GetThrowReleaseOffset(Vector3 direction)
        {
            // The tool socket is used only when nothing else is held. In every other case, the
            // first socket without a HeldToolVisual is used.
            bool holdingToolSlot = (Carry == null || Carry.IsEmpty)
                                   && (RoadTiles == null || !RoadTiles.HasRoadTile)
                                   && (Loot == null || Loot.IsEmpty)
                                   && Gatherer != null
                                   && Gatherer.HeldTool != ToolType.None;

            var sockets = GetComponentsInChildren<HandSocket>(true);
            foreach (var socket in sockets)
            {
                bool isToolSlot = socket.GetComponent<HeldToolVisual>() != null;
                if (isToolSlot == holdingToolSlot)
                    return socket.ReleasePosition - transform.position;
            }

            // Fallback offset: facing +z gives (0, 0.25, 0.55) from the body centre.
            return Vector3.up * 0.25f + direction.normalized * 0.55f;
        }

        public bool TryDrop()
        {
            // The same slot order as throwing. `||` stops at the first slot that drops, so one
            // call empties at most one slot.
            return TryDropResource() || TryDropRoadTile() || TryDropLoot() || TryDropTool();
        }

        /// <summary>
        /// 파밍 아이템 한 개를 놓는다.
        /// 놓지 못하면 false여서 손에 남는다.
        /// </summary>
        public bool TryDropLoot()
        {
            var loot = Loot;
            if (loot == null || loot.IsEmpty) return false;
            if (itemSpawner == null)
            {
                Debug.LogWarning(nameof(PlayerDropController) + ": ItemSpawner가 없어 파밍 아이템을 내려놓을 수 없다.", this);
                return false;
            }

            ItemDefinition held = loot.Peek();
            if (!TryPlace(held, 1, () => loot.TryTake(out _)))
                return false;

            OnLootDropped?.Invoke(held);
            return true;
        }

        /// <summary>
        /// 들고 있는 도로 타일 전부를 놓는다. 도로 타일은 자원·도구와 섞이지 않고
        /// 자신의 뭉치로 떨어진다(GDD 7-15).
        /// </summary>
        public bool TryDropRoadTile()
        {
            var tiles = RoadTiles;
            if (tiles == null || !tiles.HasRoadTile) return false;
            if (itemSpawner == null)
            {
                Debug.LogWarning(nameof(PlayerDropController) + ": ItemSpawner가 없어 도로 타일을 내려놓을 수 없다.", this);
                return false;
            }

            int amount = tiles.Count;
            ItemDefinition definition = itemSpawner.Resolve(ItemCategory.RoadTile);
            if (!TryPlace(definition, amount, () => tiles.TryConsumeRoadTiles(amount)))
                return false;

            OnRoadTileDropped?.Invoke(amount);
            return true;
        }

        /// <summary>도구 하나를 들고 있으면 도구 아이템으로 놓는다.</summary>
        public bool TryDropTool()
        {
            var activeGatherer = Gatherer;
            if (activeGatherer == null || activeGatherer.HeldTool == ToolType.None) return false;
            if (itemSpawner == null)
            {
                Debug.LogWarning(nameof(PlayerDropController) + ": ItemSpawner가 없어 도구를 내려놓을 수 없다.", this);
                return false;
            }

            ToolType tool = activeGatherer.HeldTool;
            ItemDefinition definition = itemSpawner.Resolve(tool);
            if (!TryPlace(definition, 1, () =>
            {
                // The tool is cleared only if it is still the one that was resolved. If the hand
                // changed meanwhile, this returns false and TryPlace removes the spawned tool.
                if (activeGatherer.HeldTool != tool) return false;
                activeGatherer.HeldTool = ToolType.None;
                return true;
            })) return false;

            OnToolDropped?.Invoke(tool);
            return true;
        }

        public bool TryDropResource()
        {
            var activeCarry = Carry;
            if (activeCarry == null || activeCarry.IsEmpty) return false;
            if (itemSpawner == null)
            {
                Debug.LogWarning(nameof(PlayerDropController) + ": ItemSpawner가 없어 자원을 내려놓을 수 없다.", this);
                return false;
            }

            ResourceType type = activeCarry.HeldResourceType!.Value;
            int amount = activeCarry.HeldAmount;
            ItemDefinition definition = itemSpawner.Resolve(type);

            if (!TryPlace(definition, amount, () => activeCarry.TryConsume(type, amount)))
                return false;

            OnResourceDropped?.Invoke(type, amount);
            return true;
        }

        public bool TryDropAllResources()
        {
            return TryDropResource();
        }

        /// <summary>
        /// 손에 든 것을 월드에 놓는다. 같은 조각이 가까이 놓인 뭉치에 합쳐지고(GDD 7-3), 한 번에 다 놓지 못하면
        /// 합친 것과 새로 만든 뭉치를 되돌려, 실패해도 아이템이 사라지거나 둘로 늘지 않는다.
        /// </summary>
        private bool TryPlace(ItemDefinition definition, int amount, System.Func<bool> consumeFromHand)
        {
            // A null definition, a non-positive amount or a missing spawner places nothing and
            // leaves the hand as it is.
            if (definition == null || amount <= 0 || itemSpawner == null) return false;

            // 놓기·합치기는 호스트가 확정한 단일 주체다. 세션 안 손님은 놓지 않는다.
            if (NetworkAuthority.IsSessionActive && !NetworkAuthority.IsAuthority) return false;

            var plan = new System.Collections.Generic.List<Placement>();
            Vector3 drop = PlanDrop(definition, amount, plan);
            if (plan.Count == 0) return false;

            // 먼저 전부 놓아 본다. 하나라도 실패하면 합쳐진 것을 되돌리고 새로 만든 뭉치를 치운다.
            var spawned = new System.Collections.Generic.List<Item>();
            var merged = new System.Collections.Generic.List<(Item, int)>();
            bool allPlaced = true;

            foreach (var step in plan)
            {
                if (step.Target != null)
                {
                    // TryAddToStack can accept less than asked. Whatever it did accept is recorded
                    // before the check, so the rollback takes back exactly that part.
                    int added = step.Target.TryAddToStack(step.Amount);
                    if (added > 0) merged.Add((step.Target, added));

                    if (added == step.Amount) continue;

                    // 다 합치지 못하면 실패로 보고 되돌린다.
                    allPlaced = false;
                    break;
                }

                if (!itemSpawner.TrySpawn(definition, step.Point, step.Amount, out Item placed))
                {
                    allPlaced = false;
                    break;
                }

                spawned.Add(placed);
            }

            // Taking from the hand happens only after every step of the plan has landed. If the
            // hand refuses, the same rollback runs, so an item never exists both in the hand and
            // on the ground.
            if (allPlaced && consumeFromHand())
            {
                LastDropPoint = drop;
                return true;
            }

            // 일부만 놓였거나 손에서 빼지 못하면 합친 것은 되돌리고 새로 만든 뭉치는 치운다.
            foreach (var (item, added) in merged)
            {
                // TryTake takes back exactly the amount each merge added.
                if (item != null) item.TryTake(added, out _);
            }

            foreach (var item in spawned)
            {
                if (item != null) RemoveSpawned(item);
            }

            return false;
        }

        /// <summary>놓다 실패해 되돌릴 뭉치를 지운다. 네트워크로 돌고 있으면 Despawn해 원격에도 알리고, 아니면 Destroy.</summary>
        private static void RemoveSpawned(Item item)
        {
            var networkObject = item.GetComponent<Unity.Netcode.NetworkObject>();
            // Despawn(true) also destroys the object on the host. An unspawned pile is only
            // destroyed locally.
            if (networkObject != null && networkObject.IsSpawned)
                networkObject.Despawn(true);
            else
                Destroy(item.gameObject);
        }

        /// <summary>
        /// 놓기 계획을 만든다. 가까이 놓인 같은 조각 뭉치에 합치고(GDD 7-3), 자리가 막히면 뭉치 둘레의
        /// 고리를 돌아 가까운 바닥부터 채우고, 남으면 플레이어 발밑에 받는다.
        /// </summary>
        private Vector3 PlanDrop(ItemDefinition definition, int amount, System.Collections.Generic.List<Placement> plan)
        {
            var piles = FindGroundPiles();
            Vector3 anchor = DropPoint();
            Vector3 drop = anchor;
            int remaining = amount;
            // Stackable kinds merge. Tools and loot always take a new spot of their own.
            bool stackable = IsStackable(definition);

            // 1) 조준 중심 가장 가까운 같은 조각 뭉치에 합친다. 서로 다른 조각은 합치지 않는다.
            Item nearby = FindPileNear(anchor, piles);
            // A near pile of another kind still moves the ring centre onto that pile. New piles
            // then circle it instead of landing on top of it.
            if (nearby != null)
            {
                drop = nearby.transform.position;
                if (stackable && IsSameKind(nearby, definition))
                {
                    // The merge amount comes from StackRules. A full pile can yield 0, and the
                    // rest goes through the free-ground steps.
                    int merge = StackRules.ResolveDrop(remaining, nearby.Amount, stackable).MergeAmount;
                    if (merge > 0)
                    {
                        plan.Add(new Placement(nearby, merge, drop));
                        remaining -= merge;
                    }
                }
            }
            else if (TryGetFreeGround(anchor, piles, plan, out Vector3 anchorSpot))
            {
                // 2) 조준 중심 자리가 비어 있으면 그 자리에 놓는다.
                int chunk = Mathf.Min(remaining, PileLimit(definition));
                plan.Add(new Placement(null, chunk, anchorSpot));
                remaining -= chunk;
                drop = anchorSpot;
            }

            // 3) 자리를 잃으면 같은 뭉치 둘레를 돌아 지면 범위 안의 가까운 바닥에 놓는다.
            foreach (Vector3 candidate in BuildDropCandidates(drop))
            {
                // The rings are searched around the pile or spot picked above, or around the
                // anchor when neither was found.
                if (remaining <= 0) break;
                if (!TryGetFreeGround(candidate, piles, plan, out Vector3 free)) continue;

                int chunk = Mathf.Min(remaining, PileLimit(definition));
                plan.Add(new Placement(null, chunk, free));
                remaining -= chunk;
            }

            // 4) 그래도 남으면 플레이어 발밑에 받는다.
            Vector3 feet = transform.position;
            // The feet point takes the probed height, but the blocked flag is not checked here.
            // This step must accept everything that remains.
            if (TryProbeGround(feet, out Vector3 ground, out _)) feet = ground;
            // Whatever is left is split into pile-sized chunks at the feet. With a limit of 3, 7
            // becomes 3, 3, 1.
            while (remaining > 0)
            {
                int chunk = Mathf.Min(remaining, PileLimit(definition));
                plan.Add(new Placement(null, chunk, feet));
                remaining -= chunk;
            }

            // A fresh pile at the head of the plan reports its own point. When the plan starts by
            // merging (or is empty), the pile's position or the anchor is reported instead.
            return plan.Count > 0 && plan[0].Target == null ? plan[0].Point : drop;
        }

        /// <summary>자원·로드타일은 묶어 쌓는 아이템이다(GDD 1-1·4-6). 도구·파밍 조각은 하나씩이다.</summary>
        private static bool IsStackable(ItemDefinition definition)
        {
            return definition.Category == ItemCategory.Resource
                || definition.Category == ItemCategory.RoadTile;
        }

        /// <summary>한 뭉치의 상한 — 쌓기 아이템은 StackRules.PileLimit, 나머지는 1.</summary>
        private static int PileLimit(ItemDefinition definition)
        {
            return IsStackable(definition) ? StackRules.PileLimit : 1;
        }

        /// <summary>합칠 수 있는 같은 조각인가. 자원은 종류가, 그 밖은 정의가 같아야 한다.</summary>
        private static bool IsSameKind(Item pile, ItemDefinition definition)
        {
            // Resources match by resource type. Every other category must be the very same
            // definition asset.
            if (pile.Definition == null || pile.Category != definition.Category) return false;
            if (definition.Category != ItemCategory.Resource) return pile.Definition == definition;
            return pile.ResourceType == definition.ResourceType;
        }

        /// <summary>놓인 아이템 뭉치 — 합치는 대상이다. 날아가는 중인 것과 빈 것은 대상이 아니다.</summary>
        private System.Collections.Generic.List<Item> FindGroundPiles()
        {
            var piles = new System.Collections.Generic.List<Item>();
            var all = FindObjectsByType<Item>(FindObjectsSortMode.None);
            for (int i = 0; i < all.Length; i++)
            {
                Item candidate = all[i];
                // Inactive piles, piles in other scenes, empty piles and piles in flight are never
                // merge or overlap targets.
                if (candidate == null || !candidate.isActiveAndEnabled) continue;
                if (candidate.gameObject.scene != gameObject.scene) continue;
                if (candidate.Amount <= 0 || candidate.IsInFlight) continue;
                piles.Add(candidate);
            }

            return piles;
        }

        /// <summary>
        /// 놓인 뭉치의 폭(지름) — 중심 간격이 이보다 가까우면 겹치는 뭉치다.
        /// </summary>
        private float PileOverlapDistance => ringSpacing * PileOverlapRatio;

        /// <summary>뭉치 폭 이내 가까이에 놓인 뭉치. 여럿이면 가장 가까운 뭉치다.</summary>
        private Item FindPileNear(Vector3 point, System.Collections.Generic.List<Item> piles)
        {
            Item nearest = null;
            // The search starts at the overlap distance squared, so only piles closer than that
            // count. With defaults: 0.6 × 0.75 = 0.45 u, giving 0.2025. A pile exactly 0.45 u away
            // is not picked.
            float bestSq = PileOverlapDistance * PileOverlapDistance;
            foreach (var pile in piles)
            {
                float sq = (Flatten(pile.transform.position) - Flatten(point)).sqrMagnitude;
                if (sq >= bestSq) continue;

                bestSq = sq;
                nearest = pile;
            }

            return nearest;
        }

        private Vector3 DropPoint()
        {
            Transform source = aimSource != null ? aimSource : transform;
            Vector3 origin = source.position;
            Vector3 forward = source.forward;
            Vector3 playerPosition = transform.position;
            Vector3 direction = Flatten(forward);

            // 조준 방향이 수직에 가까우면(평면 투영이 0) 플레이어가 바라보는 쪽으로 놓는다.
            if (direction.sqrMagnitude < 0.0001f)
                direction = Flatten(transform.forward);
            // Both aim and body facing are vertical, so world +z is used instead.
            if (direction.sqrMagnitude < 0.0001f)
                direction = Vector3.forward;
            direction.Normalize();

            // 기본은 바라보는 쪽 사거리 끝이다(GDD 7-13).
            Vector3 adopted = playerPosition + direction * dropRange;

            // 발사 원점부터 잰 조준 길이.
            float aimLength = dropRange + Vector3.Distance(Flatten(origin), Flatten(playerPosition)) + 12f;
            float reach = dropRange;

            // TryDropAt이 지정한 지점이 있으면 조준 레이 대신 그 지점을 쓰고 사거리는 AimedPlaceRange다.
            if (placeAt.HasValue)
            {
                adopted = placeAt.Value;
                reach = AimedPlaceRange;
            }
            // 겨눈 면에 놓기 — 자동 내려놓기와 던지기는 지금 그대로 조준 레이를 탄다.
            else if (forward.sqrMagnitude > 0.0001f &&
                     TryRaycastWorld(origin, forward.normalized, aimLength, out RaycastHit aimHit))
            {
                // 평평한 면이면 맞은 자리에, 벽이면 진행 방향 반대로 WallStandOff만큼 떼어 놓는다(GDD 7-13).
                adopted = aimHit.normal.y >= MinGroundNormalY
                    ? aimHit.point
                    : aimHit.point - direction * WallStandOff;
            }

            // Points beyond reach are pulled onto the reach circle in the same flat direction.
            if (!IsWithin(adopted, reach))
            {
                Vector3 offset = Flatten(adopted - playerPosition);

                // An aimed point straight above or below the player has no flat offset, so the
                // flat aim direction sets where the clamped point goes.
                if (offset.sqrMagnitude < 0.0001f)
                    offset = direction;

                adopted = playerPosition + offset.normalized * reach;
            }

            // The point keeps the player's height. The real ground height comes later from
            // TryProbeGround.
            adopted.y = playerPosition.y;
            return adopted;
        }

        /// <summary>
        /// 조준 광선이 AimedPlaceRange 안의 평평한 면에 닿으면 그 지점. 없으면 false.
        /// 받아들인 지점은 TryDropAt으로 놓인다.
        /// </summary>
        public bool TryAimedPlacePoint(out Vector3 point)
        {
            point = default;
            Transform source = aimSource != null ? aimSource : transform;
            Vector3 direction = source.forward;
            // A zero forward vector has no aim, so nothing is placed.
            if (direction.sqrMagnitude < 0.0001f) return false;

            float aimLength = AimedPlaceRange + Vector3.Distance(Flatten(source.position), Flatten(transform.position)) + 12f;

            if (!TryRaycastWorld(source.position, direction.normalized, aimLength, out RaycastHit hit))
                return false;

            // 평평한 면만 놓기를 받아들인다 — 놓기의 문과 같은 문턱(MinGroundNormalY)이다.
            if (hit.normal.y < MinGroundNormalY) return false;

            // Only points within AimedPlaceRange on the flat plane are accepted. Height is not
            // checked.
            if (!IsWithin(hit.point, AimedPlaceRange)) return false;

            point = hit.point;
            return true;
        }

        /// <summary>
        /// 지정한 지점에 놓는다. 조준하지 않는 TryDrop과 같은
        /// 판정을 지나고, 끝나면 지정한 지점을 지운다.
        /// </summary>
        public bool TryDropAt(Vector3 point)
        {
            if (!Finite(point)) return false;

            // While placeAt is set, DropPoint uses it instead of the aim ray. finally clears it
            // even on an exception, so later drops go back to aiming.
            placeAt = point;
            try
            {
                return TryDrop();
            }
            finally
            {
                placeAt = null;
            }
        }

        private bool IsWithin(Vector3 point, float range)
        {
            // The 0.0001 slack lets a point exactly at the range pass despite float rounding.
            // Example: range 1 accepts a squared distance up to 1.0001.
            return Flatten(point - transform.position).sqrMagnitude <= range * range + 0.0001f;
        }

        /// <summary>
        /// 뭉치 둘레의 후보를 고리마다 8방향으로 배치해 안쪽 고리 → 플레이어 앞쪽 → 가까운 거리 순으로 정렬한다(GDD 7-3).
        /// </summary>
        private System.Collections.Generic.List<Vector3> BuildDropCandidates(Vector3 center)
        {
            var candidates = new System.Collections.Generic.List<(Vector3 point, int ring, bool not_forward, float dist)>();

            Vector3 playerFlat = Flatten(transform.position);
            Vector3 forward = Flatten(transform.forward);

            for (int ring = 1; ring <= ringCount; ring++)
            {
                float radius = ringSpacing * ring;

                for (int i = 0; i < 8; i++)
                {
                    // Eight points 45° apart per ring. Default rings of 0.6, 1.2 and 1.8 u give 24
                    // candidates.
                    float angle = i * Mathf.PI / 4f;
                    Vector3 offset = new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle)) * radius;
                    Vector3 point = center + offset;

                    Vector3 toTarget = Flatten(point - playerFlat);
                    // `false` sorts before `true`, so points ahead of the player come first. With
                    // a zero forward vector, every point counts as ahead.
                    bool notForward = forward.sqrMagnitude > 0.0001f && Vector3.Dot(toTarget, forward) < 0f;

                    candidates.Add((point, ring, notForward, toTarget.sqrMagnitude));
                }
            }

            candidates.Sort((a, b) =>
            {
                int ringCompare = a.ring.CompareTo(b.ring);
                if (ringCompare != 0) return ringCompare;

                // 플레이어 앞쪽 후보를 먼저 본다(GDD 7-3).
                int forwardCompare = a.not_forward.CompareTo(b.not_forward);
                return forwardCompare != 0 ? forwardCompare : a.dist.CompareTo(b.dist);
            });

            var points = new System.Collections.Generic.List<Vector3>(candidates.Count);
            foreach (var candidate in candidates)
                points.Add(candidate.point);

            return points;
        }

        /// <summary>
        /// 후보의 지면을 찾아 자리가 비어 있는지 가린다. 조건: 막힌 표면·가파른 경사가 아님 / 수레 발치가 아님 /
        /// 몸과 겹치지 않음 / 놓인 뭉치·이번 계획에서 이미 채운 자리와 겹치지 않음 / 착지 범위가 비어 있음 /
        /// 몸에서 그 자리까지 캐스트가 막히지 않음.
        /// </summary>
        private bool TryGetFreeGround(Vector3 point, System.Collections.Generic.List<Item> piles,
            System.Collections.Generic.List<Placement> plan, out Vector3 ground)
        {
            if (!TryProbeGround(point, out ground, out bool blocked) || blocked)
                return false;

            // 수레가 차지한 바닥에는 놓지 않는다(GDD 6-24).
            if (VehicleFootprint.Covers(ground)) return false;

            // 플레이어 중심에서 수평 0.7 m 안쪽은 몸이 차지한다(GDD 7-13).
            Vector3 body = Flatten(ground - transform.position);
            // Spots within 0.7 u of the centre are rejected. The squared limit is 0.49.
            if (body.sqrMagnitude < BodyClearance * BodyClearance)
                return false;

            // 놓인 뭉치와 이번 계획의 자리에서 뭉치 폭 이상 떨어져야 한다.
            float overlapSq = PileOverlapDistance * PileOverlapDistance;
            Vector3 spot = Flatten(ground);

            foreach (var pile in piles)
            {
                Vector3 offset = Flatten(pile.transform.position) - spot;
                if (offset.sqrMagnitude < overlapSq) return false;
            }

            // Spots already chosen in this same plan count as piles. Without this check, two new
            // chunks could be planned onto one point, because piles were gathered before planning.
            foreach (var placed in plan)
            {
                Vector3 offset = Flatten(placed.Point) - spot;
                if (offset.sqrMagnitude < overlapSq) return false;
            }

            // 착지 범위에 무시하지 않는 콜라이더가 있으면 받지 않는다.
            Vector3 clearanceCenter = ground + Vector3.up * ClearanceHeight;
            // The sphere sits 0.3 u up with a 0.2 u radius, so its bottom is 0.1 u above the
            // ground. The floor under the spot is never counted as an obstacle.
            foreach (var hit in Physics.OverlapSphere(clearanceCenter, ClearanceRadius, placementMask, QueryTriggerInteraction.Ignore))
            {
                if (!IsIgnored(hit)) return false;
            }

            // 몸에서 그 자리까지 캐스트가 막히면 받지 않는다(GDD 4-9).
            Vector3 capsuleOrigin = transform.position + Vector3.up * 0.5f;
            // The cast runs from 0.5 u above the feet to the landing sphere. A spot behind a wall
            // is rejected even when the wall does not cover the spot itself.
            return !ItemThrowPhysics.Cast(capsuleOrigin, clearanceCenter, transform, out _, false);
        }

        /// <summary>
        /// 후보 위에서 아래로 쏴 지면을 찾는다. 닿인 표면이 막는 물체이거나 가파르면 blocked다.
        /// 지면을 못 찾으면 플레이어 높이를 쓴다.
        /// </summary>
        private bool TryProbeGround(Vector3 point, out Vector3 ground, out bool blocked)
        {
            ground = point;
            blocked = false;

            // The ray starts 3 u above the higher of the point and the player, and runs 53 u down.
            // A player at y = 0 probing a point at y = 0 scans from 3 down to −50.
            float top = Mathf.Max(point.y, transform.position.y) + GroundProbeUp;
            Vector3 origin = new Vector3(point.x, top, point.z);

            // 플레이어와 뭉치를 건너뛰고 가장 위의 표면을 고른다.
            RaycastHit hit = default;
            bool found = false;
            foreach (var candidate in Physics.RaycastAll(origin, Vector3.down, GroundProbeUp + GroundProbeDown, placementMask, QueryTriggerInteraction.Ignore))
            {
                if (IsIgnored(candidate.collider)) continue;
                // RaycastAll returns hits in no set order. The highest surface is chosen here, not
                // the first one reported, so a ledge above the floor wins.
                if (found && candidate.point.y <= hit.point.y) continue;

                hit = candidate;
                found = true;
            }

            // An empty column is not treated as blocked. The point is kept at the player's height
            // and still accepted.
            if (!found)
            {
                ground = new Vector3(point.x, transform.position.y, point.z);
                return true;
            }

            ground = hit.point;

            // 막는 물체이거나 경사가 MinGroundNormalY보다 가파르면 놓지 않는 자리다(GDD 4-9).
            blocked = IsBlocker(hit.collider) || hit.normal.y < MinGroundNormalY;

            return true;
        }

        /// <summary>placementMask로 쏴서 무시할 것을 건너뛴 가장 가까운 표면을 찾는다.</summary>
        private bool TryRaycastWorld(Vector3 origin, Vector3 direction, float distance, out RaycastHit nearest)
        {
            nearest = default;
            float best = float.PositiveInfinity;

            foreach (var hit in Physics.RaycastAll(origin, direction, distance, placementMask, QueryTriggerInteraction.Ignore))
            {
                if (IsIgnored(hit.collider)) continue;
                if (hit.distance >= best) continue;

                best = hit.distance;
                nearest = hit;
            }

            return !float.IsPositiveInfinity(best);
        }

        private bool IsIgnored(Collider other)
        {
            // The player's own colliders, anything under a PlayerCarry and every Item are skipped.
            // Rays pass through people and piles.
            return other == null
                || other.transform.IsChildOf(transform)
                || other.GetComponentInParent<PlayerCarry>() != null
                || other.GetComponentInParent<Item>() != null;
        }

        /// <summary>그 위에 놓을 수 없는 콜라이더인가 — 남은 자원 노드·열차 칸·왕마차(GDD 4-9).</summary>
        internal static bool IsBlocker(Collider other)
        {
            // Depleted nodes no longer block, so drops may land on them.
            var node = other.GetComponentInParent<ResourceNode>();
            if (node != null && !node.IsDepleted) return true;
            if (other.GetComponentInParent<CallaDex.Cart.TrainCart>() != null) return true;
            return other.GetComponentInParent<CallaDex.Stage.KingCarriage>() != null;
        }

        private static Vector3 Flatten(Vector3 value)
        {
            return new Vector3(value.x, 0f, value.z);
        }

        /// <summary>
        /// 자원을 줍기 전에 손에 든 다른 것(도로 타일·도구·파밍 조각)을 자동으로 내려놓는다.
        /// </summary>
        public bool TryMakeRoomForResource()
        {
            return DropHeldExcept(HandSlot.Resource);
        }

        /// <summary>도구를 줍기 전에 손에 든 다른 것을 자동 드롭한다.</summary>
        public bool TryMakeRoomForTool()
        {
            return DropHeldExcept(HandSlot.Tool);
        }

        /// <summary>파밍 조각을 줍기 전에 손에 든 다른 것을 자동 드롭한다.</summary>
        public bool TryMakeRoomForLoot()
        {
            return DropHeldExcept(HandSlot.Loot);
        }

        /// <summary>로드타일을 줍기 전에 손에 든 다른 것을 자동 드롭한다.</summary>
        public bool TryMakeRoomForRoadTile()
        {
            return DropHeldExcept(HandSlot.RoadTile);
        }

        /// <summary>들고 있는 손 조각(로드타일·자원·도구·파밍 조각)을 모두 내려놓는다.</summary>
        public bool TryFreeHands()
        {
            // None keeps no slot, so every slot is dropped.
            return DropHeldExcept(HandSlot.None);
        }

        /// <summary>
        /// 세션 참가자가 나갈 때 손을 비운다(GDD 5-12). 모든 들고 있는 조각을 월드에 놓는다.
        /// </summary>
        public bool TryDropOnDisconnect()
        {
            return TryDropAllHeld();
        }

        /// <summary>
        /// 들고 있는 조각을 월드에 놓는다(연결 해제·세션 종료가 쓰는 경로, GDD 5-12). 로드타일·자원·도구·파밍 조각 모두
        /// ResolveDisconnectDropPosition이 정한 같은 자리에 놓는다.
        /// </summary>
        public bool TryDropAllHeld()
        {
            if (NetworkAuthority.IsSessionActive && !NetworkAuthority.IsAuthority) return false;

            // 들고 있던 폭탄은 먼저 내려놓는다(GDD 6-22). 내려놓지 못하면 손을 비우지 않는다.
            if (BombCarryService.IsHolding(gameObject) && !BombCarryService.DropOnDeath(gameObject))
                return false;

            // Empty hands succeed before the spawner check, so a missing spawner does not fail a
            // player holding nothing.
            if ((Carry == null || Carry.IsEmpty)
                && (Gatherer == null || Gatherer.HeldTool == ToolType.None)
                && (RoadTiles == null || !RoadTiles.HasRoadTile)
                && (Loot == null || Loot.IsEmpty))
                return true;

            if (itemSpawner == null)
                itemSpawner = GetComponent<ItemSpawner>();

            if (itemSpawner == null)
                return false;

            // 같은 씬의 스테이지 장애물 지도를 찾는다(GDD 3-30).
            StageObstructionMap map = null;
            // The first obstruction map found in this scene is used. With none found,
            // ResolveDisconnectDropPosition skips the cell checks.
            foreach (var candidate in FindObjectsByType<StageObstructionMap>(FindObjectsSortMode.None))
            {
                if (candidate.gameObject.scene != gameObject.scene) continue;
                map = candidate;
                break;
            }

            // 위치가 유효하지 않아도 안전한 자리를 고른다.
            Vector3 drop = ResolveDisconnectDropPosition(transform.position, map);

            var resourceCarry = Carry;
            // Large stacks are split into pile-sized spawns, all at the same point. A failed spawn
            // stops here, and whatever was already spawned stays.
            while (resourceCarry != null && !resourceCarry.IsEmpty)
            {
                ResourceType type = resourceCarry.HeldResourceType!.Value;
                int amount = Mathf.Min(resourceCarry.HeldAmount, Core.StackRules.PileLimit);
                if (!itemSpawner.TrySpawn(itemSpawner.Resolve(type), drop, amount, out _))
                    return false;

                resourceCarry.TryConsume(type, amount);
            }

            var heldTool = Gatherer;
            if (heldTool != null && heldTool.HeldTool != ToolType.None)
            {
                // The tool goes through the ToolType spawn overload, not through Resolve.
                if (!itemSpawner.TrySpawn(heldTool.HeldTool, drop, out _))
                    return false;

                heldTool.HeldTool = ToolType.None;
            }

            var heldTiles = RoadTiles;
            while (heldTiles != null && heldTiles.HasRoadTile)
            {
                int amount = Mathf.Min(heldTiles.Count, Core.StackRules.PileLimit);
                if (!itemSpawner.TrySpawn(itemSpawner.Resolve(ItemCategory.RoadTile), drop, amount, out _))
                    return false;

                heldTiles.TryConsumeRoadTiles(amount);
            }

            var heldLoot = Loot;
            while (heldLoot != null && !heldLoot.IsEmpty)
            {
                if (!itemSpawner.TrySpawn(heldLoot.Peek(), drop, out _))
                    return false;

                heldLoot.TryTake(out _);
            }

            return true;
        }

        /// <summary>
        /// 나간 손님의 손안 조각을 놓을 기준 자리. 그 자리가 강·산·서 있는 노드 칸이면 가장 가까운 안전한 칸을
        /// 고른다.
        /// </summary>
        /// <param name="avoidCarriage">피할 마차 자리. 있으면 그 둘레 3 u 안에는 놓지 않는다(GDD 6-25-1).</param>
        public static Vector3 ResolveDisconnectDropPosition(Vector3 position, StageObstructionMap map,
            Vector3? avoidCarriage = null)
        {
            // A non-finite position falls back to the world origin. Height is always flattened to
            // 0.
            if (!float.IsFinite(position.x) || !float.IsFinite(position.y) || !float.IsFinite(position.z))
                position = Vector3.zero;

            position.y = 0f;

            const float carriageClearance = 3f;
            bool OutsideCarriage(Vector3 point)
            {
                if (avoidCarriage is not { } spot) return true;
                Vector3 to = point - spot;
                to.y = 0f;
                return to.sqrMagnitude >= carriageClearance * carriageClearance;
            }

            bool Safe(Vector2Int cell) => cell.x >= 0 && cell.y >= 0
                                          && cell.x < map.GridSize.x && cell.y < map.GridSize.y
                                          && !map.IsRiver(cell) && !map.IsMountain(cell)
                                          && !map.HasStandingNode(cell);

            // 지도가 없으면 칸 판단 없이 그 자리를 쓰되, 마차 둘레 안이면 마차에서 밀어낸다(GDD 3-30).
            if (map == null || map.GridSize.x <= 0 || map.GridSize.y <= 0)
            {
                if (OutsideCarriage(position)) return position;
                Vector3 escape = position - avoidCarriage!.Value;
                escape.y = 0f;
                // A position exactly on the carriage has no push direction, so it goes along +x. A
                // carriage at (5,0,5) gives (8,0,5).
                if (escape.sqrMagnitude < 1e-4f) escape = Vector3.right;
                position = avoidCarriage.Value + escape.normalized * carriageClearance;
                position.y = 0f;
                return position;
            }

            // A position already in a safe cell is kept exactly, not snapped to the cell centre.
            if (Safe(RoadGrid.WorldToCell(position)) && OutsideCarriage(position)) return position;

            // 모든 칸 중 안전하고 마차 둘레 밖인 가장 가까운 칸을 고른다(GDD 4-15).
            Vector3 best = position;
            // If no cell is safe and clear of the carriage, the flattened position is returned
            // unchanged. The scan visits every cell, width × height.
            double bestD = double.PositiveInfinity;
            for (int z = 0; z < map.GridSize.y; z++)
            for (int x = 0; x < map.GridSize.x; x++)
            {
                var cell = new Vector2Int(x, z);
                if (!Safe(cell)) continue;
                var world = RoadGrid.CellToWorld(cell);
                if (!OutsideCarriage(world)) continue;
                double dx = world.x - position.x, dz = world.z - position.z;
                double d = dx * dx + dz * dz;
                // Ties keep the earlier cell, so lower z, then lower x, wins.
                if (d >= bestD) continue;
                bestD = d;
                best = world;
            }

            return best;
        }

        /// <summary>keep에 지정한 슬롯만 남기고 들고 있는 것을 자동으로 내려놓는다.</summary>
        private bool DropHeldExcept(HandSlot keep)
        {
            // 들고 있는 폭탄은 먼저 내려놓는다(GDD 6-22). 내려놓지 못하면 비우지 않는다.
            if (BombCarryService.IsHolding(gameObject) && !BombCarryService.Drop(gameObject))
                return false;

            // 세션 안 손님은 직접 비우지 않는다(GDD 6-19).
            if (NetworkAuthority.IsSessionActive && !NetworkAuthority.IsAuthority) return false;

            bool ok = true;

            // 로드타일을 제외할 때만 떨어뜨린다. 내려놓지 못하면 바로 실패한다.
            if (keep != HandSlot.RoadTile && RoadTiles != null && RoadTiles.HasRoadTile && !TryDropRoadTile())
                return false;

            // `&=` on bool does not short-circuit, so each later slot is still tried after an
            // earlier slot fails. The result is false if any one failed.
            if (keep != HandSlot.Resource && Carry != null && !Carry.IsEmpty)
                ok &= TryDropAllResources();

            if (keep != HandSlot.Tool && Gatherer != null && Gatherer.HeldTool != ToolType.None)
                ok &= TryDropTool();

            if (keep != HandSlot.Loot && Loot != null && !Loot.IsEmpty)
                ok &= TryDropLoot();

            return ok;
        }
    }
}

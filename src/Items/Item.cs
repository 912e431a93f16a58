/*
 * A networked pile of one item kind and its count, able to fly when thrown, land, slide off
 * vehicles, merge with other piles and be stolen whole. The server, or the local game when not
 * spawned, simulates the flight in FixedUpdate and mirrors both the flight state and the amount
 * into server-written NetworkVariables. Spawned clients only replay the replicated flight in
 * Update. Every count change goes through SetAmount or TryMergeFrom so that OnAmountChanged fires
 * once per change. CaptureHolding and TryTransferForTheft describe the pile as a Holding that
 * other systems compare and move.
 */
using System;
using CallaDex.Core;
using CallaDex.Enemy;
using CallaDex.Network;
using CallaDex.Network.Advance;
using CallaDex.Network.Dedicated;
using CallaDex.Network.Proto;
using CallaDex.Resource;
using Unity.Netcode;
using UnityEngine;

namespace CallaDex.Items
{
    /// <summary>아이템 드롭의 실체. <see cref="ItemDefinition"/>이 무엇인지, 이 더미가 몇 개인지 들고 있다.
    /// <para>줍기·드롭 분기는 아이템의 모양이 아니라 <see cref="Category"/>로 가른다.</para>
    /// </summary>
    public class Item : NetworkBehaviour
    {
        [Tooltip("이 아이템이 무엇인지. 비면 줍기와 드롭이 동작하지 않는다.")]
        [SerializeField]
        private ItemDefinition definition;

        /// <summary>
        /// Stays 0 until CaptureHolding assigns one lazily. SetIdentity can overwrite it.
        /// </summary>
        private ulong instanceId;
        /// <summary>
        /// Counter shared by every Item. It is used only when no Advance authority ledger is
        /// available.
        /// </summary>
        private static ulong fallbackInstance;
        [SerializeField]
        private ItemOrigin origin = ItemOrigin.StartSupply;

        [SerializeField]
        [Min(1)]
        private int amount = 1;

        /// <summary>
        /// The simulated flight. It is always kept locally, and replicatedFlight mirrors it only
        /// while spawned on the server.
        /// </summary>
        private ItemFlightState flight;
        private Vector3 releasePosition;
        /// <summary>
        /// Simulation time of the last Launch. It drives the 5 second fallback landing and the
        /// server's FlightAge, and it is not reset by wall bounces.
        /// </summary>
        private double releasedAt;
        /// <summary>
        /// Height from the pivot down to the lowest collider bound. It is added to every landing
        /// point so the pile rests on the surface instead of sinking into it.
        /// </summary>
        private float pivotAboveBottom;
        private readonly NetworkVariable<ItemFlightState> replicatedFlight =
            new NetworkVariable<ItemFlightState>(default, NetworkVariableReadPermission.Everyone,
                NetworkVariableWritePermission.Server);
        private readonly NetworkVariable<int> replicatedAmount =
            new NetworkVariable<int>(1, NetworkVariableReadPermission.Everyone,
                NetworkVariableWritePermission.Server);
        /// <summary>
        /// Set during TryMergeFrom so that HandleAmountChanged stays silent while both piles are
        /// half-updated.
        /// </summary>
        private bool changingAmounts;

        /// <summary>Advance 장부의 인스턴스 id. 0은 아직 배정되지 않음이다.</summary>
        public ulong InstanceId => instanceId;

        /// <summary>출처. <see cref="CaptureHolding"/>이 명세에 함께 싣는다.</summary>
        public ItemOrigin Origin => origin;

        /// <summary>id와 출처를 정한다. 이 둘은 복제하지 않는다.</summary>
        public void SetIdentity(ulong id, ItemOrigin source)
        {
            instanceId = id;
            origin = source;
        }

        /// <summary>이 아이템의 명세. 권위자가 아니거나 정의·개수가 없으면 null이다.
        /// id가 아직 없으면 여기서 배정한다.</summary>
        public Holding CaptureHolding(ItemCatalog catalog)
        {
            // Clients, undefined items and empty piles yield no Holding.
            if (!HasAuthority || Definition == null || Amount <= 0) return null;
            // The fallback sets the top bit, so it is never 0 and is not reassigned later. For
            // example, the first fallback id is 1 | 2^63.
            if (instanceId == 0) instanceId = AdvanceLink.Current.Authority is { } ledger
                ? ledger.Ledger.NextInstanceId() : ++fallbackInstance | 1UL << 63;
            return new Holding
            {
                InstanceId = instanceId,
                Category = (int)Category, Resource = Category == ItemCategory.Resource ? (int)ResourceType : -1,
                Tool = (int)ToolType, ItemIndex = catalog != null ? catalog.IndexOf(Definition) : -1, Amount = Amount,
                Origin = origin,
            };
        }

        /// <summary>도둑이 집을 약탈할 때 쓰는 원자적 이전이다.
        /// <c>expected</c>가 지금 명세와 정확히 같고 아이템을 주울 수 있을 때만 <c>accept</c>에 넘기고,
        /// 받아들여지면 이 아이템을 없앤다.</summary>
        public bool TryTransferForTheft(Holding expected, Func<Holding, bool> accept)
        {
            // Theft only goes ahead for an active, resting item whose identity, amount, origin and
            // category still match the caller's snapshot.
            if (!HasAuthority || expected == null || accept == null || !isActiveAndEnabled ||
                !gameObject.activeInHierarchy || IsInFlight ||
                expected.InstanceId != instanceId || expected.Amount != Amount || expected.Origin != origin ||
                expected.Category != (int)Category)
                return false;
            // Resource must equal what CaptureHolding would write, which is -1 for non-resources.
            // A negative EnemyTheft priority rejects the holding.
            if (expected.Resource != (Category == ItemCategory.Resource ? (int)ResourceType : -1) ||
                EnemyTheft.Priority(expected) < 0)
                return false;
            var pickup = GetComponent<ItemPickup>();
            if (pickup == null || !pickup.IsInteractable) return false;
            // If accept refuses, the item is left untouched.
            if (!accept(expected)) return false;
            // Zeroes the amount before removal, so listeners see the pile empty.
            SetAmount(0);
            // A networked item must be despawned by the server. Otherwise it is only a local
            // object.
            if (IsSpawned && IsServer) NetworkObject.Despawn();
            else Destroy(gameObject);
            return true;
        }

        /// <summary>시뮬레이션 시간(초).</summary>
        private double FlightNow => IsSpawned ? SimulationTime.Server(NetworkManager.ServerTime.Time) : SimulationTime.timeAsDouble;

        /// <summary>
        /// A DedicatedItemFlight component takes precedence. Otherwise, spawned items read the
        /// replicated state and unspawned ones read the local copy.
        /// </summary>
        public bool IsInFlight => GetComponent<DedicatedItemFlight>() is { } local
            ? local.IsFlying : (IsSpawned ? replicatedFlight.Value : flight).Flying;
        /// <summary>
        /// True while a slide is running. For example, with SlideSeconds 0.5 started at 10.0, a
        /// time of 10.3 is settling and 10.6 is not.
        /// </summary>
        internal bool IsSettling => GetComponent<DedicatedItemFlight>() is { } local
            ? local.IsSliding
            : (IsSpawned ? replicatedFlight.Value : flight) is { SlideSeconds: > 0f } state &&
              FlightNow - state.StartedAt < state.SlideSeconds;
        /// <summary>
        /// Clients use the replicated StartedAt because releasedAt is only set where Launch runs.
        /// The result is clamped so clock skew cannot make it negative.
        /// </summary>
        public double FlightAge => GetComponent<DedicatedItemFlight>() is { } local
            ? local.Age
            : IsInFlight ? Math.Max(0d, FlightNow - (IsSpawned && !IsServer ? replicatedFlight.Value.StartedAt : releasedAt)) : 0d;

        /// <summary>속도를 주어 던진다. 스폰된 클라이언트에서는 아무것도 하지 않는다.</summary>
        public void Launch(Vector3 velocity)
        {
            // Only the simulating side may start a flight.
            if (IsSpawned && !IsServer) return;
            releasePosition = transform.position;
            releasedAt = NetworkManager.Singleton is { IsServer: true } ? SimulationTime.Server(NetworkManager.Singleton.ServerTime.Time) : SimulationTime.timeAsDouble;
            pivotAboveBottom = 0f;
            // 각 충돌체의 최저점까지의 높이를 재어 착지 때 외관이 바닥을 뚫지 않게 한다.
            Physics.SyncTransforms();
            // For example, a pivot at y 1.0 and a collider bottom at 0.6 give 0.4. The largest gap
            // over all child colliders wins.
            foreach (var collider in GetComponentsInChildren<Collider>())
                pivotAboveBottom = Mathf.Max(pivotAboveBottom, transform.position.y - collider.bounds.min.y);
            SetFlight(new ItemFlightState
            {
                Launched = true, Flying = true, Origin = transform.position,
                Velocity = velocity, StartedAt = releasedAt,
            });
        }

        /// <summary>
        /// Write the local copy first. The NetworkVariable is server-write only, so it is touched
        /// only when spawned on the server.
        /// </summary>
        private void SetFlight(ItemFlightState state)
        {
            flight = state;
            if (IsSpawned && IsServer) replicatedFlight.Value = state;
        }

        private void Update()
        {
            if (!SimulationTime.Advancing) return;
            // Clients derive the position from the replicated state each frame instead of running
            // physics.
            if (IsSpawned && !IsServer && replicatedFlight.Value is { Launched: true } state)
                transform.position = state.PositionAt(FlightNow);
        }

        private void FixedUpdate()
        {
            if (!SimulationTime.Advancing) return;
            // The server and unspawned items step the flight on the physics tick.
            AdvanceFlight(FlightNow);
        }

        private void AdvanceFlight(double now)
        {
            if (IsSpawned && !IsServer) return;
            if (!flight.Flying)
            {
                // A landed item that is sliding keeps following the flight state until it reaches
                // Origin.
                if (flight.SlideSeconds > 0f && transform.position != flight.Origin)
                    transform.position = flight.PositionAt(now);
                return;
            }
            var target = flight.PositionAt(now);
            // Casts along the segment covered this tick, from the current position to where the
            // arc says the item should be.
            if (ItemThrowPhysics.Cast(transform.position, target, transform, out var wall, false))
            {
                // 위를 보는 면은 바닥으로 보고 내려앉는다. 나머지는 벽이라 튕긴다.
                if (wall.normal.y >= 0.5f)
                {
                    Land(wall.point + Vector3.up * (pivotAboveBottom + 0.02f), now);
                    return;
                }
                // Stops 0.02 short of the wall. Max keeps the step from reversing when the hit is
                // closer than that.
                var stop = transform.position + (target - transform.position).normalized
                    * Mathf.Max(0f, wall.distance - 0.02f);
                // The velocity at impact, measured from the start of the current segment, which a
                // previous bounce may have reset.
                var travelled = ItemThrowPhysics.Velocity(flight.Velocity, (float)(now - flight.StartedAt));
                transform.position = stop;
                // 닿는 순간의 속도를 벽에서 꺾어 새 비행을 시작한다.
                SetFlight(new ItemFlightState
                {
                    Launched = true, Flying = true, Origin = stop,
                    Velocity = ItemThrowPhysics.AfterWall(travelled, wall.normal),
                    StartedAt = now,
                });
            }
            else transform.position = target;
            // For example, an item released at y 3 that has dropped to y -9.5 is taken out of
            // flight.
            if (now - releasedAt > 5d || transform.position.y < releasePosition.y - 12f)
            {
                // 너무 오래 날거나 너무 떨어지면 놓은 자리 아래 바닥으로 내린다.
                var landing = releasePosition;
                // Looks up to 20 m below the release point. If nothing is hit, the item lands at
                // the release point itself.
                if (ItemThrowPhysics.Cast(releasePosition, releasePosition + Vector3.down * 20f,
                    transform, out var ground, false)) landing = ground.point + Vector3.up * (pivotAboveBottom + 0.02f);
                Land(landing, now);
            }
        }

        /// <summary>떨어진 자리. 차량 위에 떨어졌으면 차량 바깥 바닥으로 미끄러져 앉는다.</summary>
        private void Land(Vector3 position, double now)
        {
            // A landing point on a vehicle is replaced by a slide to the exit point that TryExit
            // reports.
            if (VehicleFootprint.TryExit(position, releasePosition, out var exit))
            {
                // Casts from 2 m above the exit down to 20 m below it, so floors slightly above
                // the exit point are still found.
                var rest = exit + Vector3.up * 2f;
                var onFloor = ItemThrowPhysics.Cast(rest, exit + Vector3.down * 20f, transform,
                    out var floor, true)
                    ? floor.point + Vector3.up * (pivotAboveBottom + 0.02f) : exit;
                transform.position = position;   // 정지 프레임 없이 바로 출발한다
                // Flying is left false, so this is a resting state whose slide AdvanceFlight and
                // IsSettling play out over SlideSeconds.
                SetFlight(new ItemFlightState
                {
                    Launched = true, Origin = onFloor, SlideFrom = position,
                    SlideSeconds = ItemThrowPhysics.SlideSeconds(position, onFloor), StartedAt = now,
                });
            }
            else
            {
                transform.position = position;
                SetFlight(new ItemFlightState { Launched = true, Origin = position, StartedAt = now });
            }
        }

        /// <summary>종류가 무엇인지 알려줄 아이템 에셋.</summary>
        public ItemDefinition Definition => definition;

        /// <summary>이 아이템의 부류. 줍기·드롭 분기의 단일 진실이다. definition이 비면 <see cref="ItemCategory.Resource"/>로 돈다.</summary>
        public ItemCategory Category => definition != null ? definition.Category : ItemCategory.Resource;

        /// <summary>이 아이템이 운반할 재료. definition이 비면 돌로 돈다. 부류가 <see cref="ItemCategory.Resource"/>일 때만 뜻이 있다.</summary>
        public ResourceType ResourceType => definition != null ? definition.ResourceType : ResourceType.Stone;

        /// <summary>이 아이템의 도구 종류. <see cref="ItemCategory.Tool"/>일 때만 뜻이 있다.</summary>
        public ToolType ToolType => definition != null ? definition.ToolType : ToolType.None;

        /// <summary>지금 개수. NetworkVariable이라 클라이언트도 읽는다.</summary>
        public int Amount => IsSpawned ? replicatedAmount.Value : amount;

        /// <summary>개수가 바뀌면 불린다.</summary>
        public event Action<Item> OnAmountChanged;

        public bool ChestRewardPending { get; internal set; }

        private static bool HasAuthority =>
            NetworkAuthority.IsAuthority;

        public override void OnDestroy()
        {
            SceneObjects<Item>.Unregister(this);
            base.OnDestroy();
        }

        private void OnEnable() => SceneObjects<Item>.Register(this);

        private void Awake()
        {
            ItemRoadGrounding.Ensure(this);
        }

        public override void OnNetworkSpawn()
        {
            replicatedAmount.OnValueChanged += HandleAmountChanged;
            if (IsServer)
            {
                // Copies values set before spawning, such as by Configure or Launch, into the
                // replicated state.
                replicatedAmount.Value = amount;
                replicatedFlight.Value = flight;
            }
            // Lets listeners read the initial amount once the item is networked.
            OnAmountChanged?.Invoke(this);
        }

        public override void OnNetworkDespawn() =>
            replicatedAmount.OnValueChanged -= HandleAmountChanged;

        private void HandleAmountChanged(int previous, int current)
        {
            // During a merge, TryMergeFrom raises the events itself after both sides are written.
            if (!changingAmounts) OnAmountChanged?.Invoke(this);
        }

        private void SetAmount(int value)
        {
            amount = value;
            // On the server, the event arrives through the OnValueChanged handler. Elsewhere it is
            // raised directly.
            if (IsSpawned && IsServer) replicatedAmount.Value = value;
            else OnAmountChanged?.Invoke(this);
        }

        /// <summary>source에서 이 아이템으로 합친다. 둘 다 정지해 있고 같은 부류여야 한다.
        /// 옮긴 개수를 돌려준다.</summary>
        public int TryMergeFrom(Item source)
        {
            // Both piles must be resting, non-empty, in the same scene and of the same category.
            if (!HasAuthority || source == null || source == this ||
                source.Definition == null || Definition == null ||
                IsInFlight || source.IsInFlight || Amount <= 0 || source.Amount <= 0 ||
                gameObject.scene != source.gameObject.scene || Category != source.Category)
                return 0;
            // Resources stack by material and road tiles by identical definition. Every other
            // category passes false.
            var sameStack = Category == ItemCategory.Resource ? ResourceType == source.ResourceType
                : Category == ItemCategory.RoadTile && Definition == source.Definition;
            var merged = StackRules.ResolveDrop(source.Amount, Amount, sameStack).MergeAmount;
            if (merged <= 0) return 0;
            // For example, with this pile at 3, source at 5 and merged 4, the result is 7 here and
            // 1 left in source.
            var left = Amount + merged;
            var sourceLeft = source.Amount - merged;
            // The finally block clears both flags even if a NetworkVariable write throws.
            changingAmounts = source.changingAmounts = true;
            try
            {
                amount = left;
                source.amount = sourceLeft;
                if (IsSpawned && IsServer) replicatedAmount.Value = left;
                if (source.IsSpawned && source.IsServer) source.replicatedAmount.Value = sourceLeft;
            }
            finally { changingAmounts = source.changingAmounts = false; }
            // Each pile gets exactly one event after both counts are consistent.
            OnAmountChanged?.Invoke(this);
            source.OnAmountChanged?.Invoke(source);
            return merged;
        }

        /// <summary>자원·도로 타일 더미에 개수를 더한다. 더한 개수를 돌려준다.</summary>
        public int TryAddToStack(int requested)
        {
            if (!HasAuthority || requested <= 0 || definition == null || IsInFlight || Amount <= 0 ||
                Category is not (ItemCategory.Resource or ItemCategory.RoadTile)) return 0;
            // The stack test is forced to true because only the category was checked.
            var merged = StackRules.ResolveDrop(requested, Amount, true).MergeAmount;
            if (merged > 0) SetAmount(Amount + merged);
            return merged;
        }

        /// <summary>이 더미에서 직접 빼간다. 뺀 개수를 돌려준다.
        /// <paramref name="emptied"/>이 true면 더미가 비었다.</summary>
        public int TryTake(int requested, out bool emptied)
        {
            // A pile that is already empty reports emptied without taking anything.
            emptied = Amount <= 0;
            if (!HasAuthority || requested <= 0 || emptied) return 0;
            // For example, requesting 5 from a pile of 3 moves 3 and leaves emptied true.
            var moved = Mathf.Min(requested, Amount);
            SetAmount(Amount - moved);
            emptied = amount == 0;
            return moved;
        }

        /// <summary>종류와 개수를 준다. 스폰된 클라이언트에서는 아무것도 하지 않는다.</summary>
        public void Configure(ItemDefinition def, int newAmount = 1)
        {
            if (IsSpawned && !IsServer) return;
            // Zero or negative amounts are rejected after the client check, so a spawned client
            // never throws here.
            if (newAmount <= 0) throw new ArgumentOutOfRangeException(nameof(newAmount));
            definition = def;
            SetAmount(newAmount);
        }

    }
}

/*
 * Handles mammoth reward drops and the boss's tuning data. MammothRewardDrops spawns acorns on an
 * ellipse around a point and finds open ground for each one. It asks the shared MammothRunRewards
 * whether the encounter has already paid and records the grant only after the spawn succeeds. It
 * keeps the spawned items so Clear can remove them. MammothRules reads the boss JSON once into
 * serializable rule blocks. MammothRunRewards tracks the encounters granted in a run and the
 * gather-time buff turned on by the first kill.
 */
using System;
using System.Collections.Generic;
using CallaDex.Combat;
using CallaDex.Items;
using CallaDex.Network;
using CallaDex.Network.Advance;
using CallaDex.Resource;
using CallaDex.Stage;
using Unity.Netcode;
using UnityEngine;

namespace CallaDex.Boss
{
    public static class MammothRewardDrops
    {
        /// <summary>
        /// Holds the items from every successful TrySpawn until Clear despawns them and empties the
        /// list.
        /// </summary>
        static readonly List<Item> active = new List<Item>();
        public static IReadOnlyList<Item> Active => active;

        /// <summary>
        /// Emptied at subsystem registration so a new play session does not start with items left
        /// from the last one.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void ResetStatics() => active.Clear();

        /// <summary>
        /// Returns true without spawning when the encounter is already granted. It returns false if
        /// the caller is not the authority, the encounter is empty, the spawner is null, no acorn
        /// resolves, the count is below 1, any point has no ground, or the spawner fails.
        /// </summary>
        public static bool TrySpawn(string encounter, Vector3 position, ItemSpawner spawner, StageObstructionMap map, float yaw = 0f)
        {
            if (!NetworkAuthority.IsAuthority || string.IsNullOrEmpty(encounter) || spawner == null) return false;
            var economy = MammothRunRewards.Current;
            if (economy.Granted(encounter)) return true;
            var acorn = spawner.Resolve(ItemCategory.Acorn);
            var rewards = MammothRules.Current.Reward;
            var count = rewards.acorns;
            if (acorn == null || count < 1) return false;
            var points = new Vector3[count];
            var rotation = Quaternion.Euler(0f, yaw, 0f);
            for (var index = 0; index < points.Length; index += 1)
            {
                // Acorns are spread evenly by angle; 4 acorns sit at 0°, 90°, 180° and 270°. Each
                // lies on an ellipse with dropHalfWidth on local x and dropHalfLength on local z,
                // rotated by yaw.
                var angle = index * Mathf.PI * 2f / points.Length;
                var desired = position + rotation * new Vector3(
                    Mathf.Cos(angle) * rewards.dropHalfWidth, 0f,
                    Mathf.Sin(angle) * rewards.dropHalfLength);
                // Passing points with count = index keeps each new acorn at least 0.8 from those
                // already placed. The predicate only accepts candidates on or outside the ellipse,
                // because the normalized radius squared must be ≥ 0.9999. So the grid fallback
                // never pulls a drop inside the ring.
                if (!TryFindGround(desired, map, points, index, out points[index], candidate =>
                {
                    var local = Quaternion.Inverse(rotation) * (candidate - position);
                    var x = local.x / rewards.dropHalfWidth;
                    var z = local.z / rewards.dropHalfLength;
                    return x * x + z * z >= 0.9999f;
                }))
                    return false;
            }
            if (!spawner.TrySpawnBossRewards(acorn, points, out var spawned)) return false;
            // Granting after the spawn succeeds means a failed attempt leaves the encounter open
            // for a later retry.
            economy.Grant(encounter);
            active.AddRange(spawned);
            // Every spawned item has its pending flag cleared before the first notification is
            // sent.
            foreach (var item in spawned)
                item.ChestRewardPending = false;
            foreach (var item in spawned)
                spawner.NotifyChestReward(item);
            return true;
        }

        /// <summary>
        /// First tries the desired point with y set to 0. If that fails, it scans every grid cell
        /// center and keeps the nearest one that is safe and free. It returns false when the
        /// desired point fails and there is no usable map, or when no cell passes.
        /// </summary>
        public static bool TryFindGround(Vector3 desired, StageObstructionMap map, IReadOnlyList<Vector3> occupied, int count, out Vector3 point, Predicate<Vector3> allowed = null)
        {
            bool Free(Vector3 candidate)
            {
                // Only the first count entries are checked, so slots the caller has not filled yet
                // are ignored.
                for (var index = 0; index < count; index += 1)
                    if ((occupied[index] - candidate).sqrMagnitude < 0.8f * 0.8f)
                        return false;
                return true;
            }
            bool Safe(Vector3 candidate)
            {
                if (allowed is not null && !allowed(candidate)) return false;
                // Probes a sphere of radius 0.35 lifted 0.4 above the candidate on all layers,
                // ignoring triggers. Any collider that PlayerDropController.IsBlocker flags
                // rejects the spot.
                foreach (var hit in Physics.OverlapSphere(candidate + Vector3.up * 0.4f, 0.35f, ~0, QueryTriggerInteraction.Ignore))
                    if (PlayerDropController.IsBlocker(hit)) return false;
                // With no map, or a map of zero size, only the predicate and the physics probe
                // decide.
                if (map == null || map.GridSize.x <= 0 || map.GridSize.y <= 0) return true;
                var cell = RoadGrid.WorldToCell(candidate);
                // The cell must lie inside the grid and be free of river, mountain and standing
                // nodes.
                return cell.x >= 0 && cell.y >= 0 && cell.x < map.GridSize.x && cell.y < map.GridSize.y && !map.IsRiver(cell) && !map.IsMountain(cell) && !map.HasStandingNode(cell);
            }

            desired.y = 0f;
            point = desired;
            if (Safe(desired) && Free(desired)) return true;
            // Without a usable map there are no cells to fall back on.
            if (map == null || map.GridSize.x <= 0 || map.GridSize.y <= 0) return false;
            var best = float.PositiveInfinity;
            // The scan runs an overlap query for each cell that the predicate allows, so its cost
            // grows with the grid area.
            for (var z = 0; z < map.GridSize.y; z += 1)
                for (var x = 0; x < map.GridSize.x; x += 1)
                {
                    var candidate = RoadGrid.CellToWorld(new Vector2Int(x, z));
                    if (!Safe(candidate) || !Free(candidate)) continue;
                    var distance = (candidate - desired).sqrMagnitude;
                    // The strict comparison keeps the first cell found, in row-major order, when
                    // distances tie.
                    if (distance >= best) continue;
                    best = distance;
                    point = candidate;
                }
            // best stays infinite when no cell passed; point is then still the flattened desired
            // position.
            return float.IsFinite(best);
        }

        /// <summary>
        /// Only the authority clears. Each live item is marked pending again before removal.
        /// Spawned network objects are despawned; anything else is destroyed, immediately when not
        /// in play mode. Destroyed entries are skipped and the list is always emptied.
        /// </summary>
        public static void Clear()
        {
            if (!NetworkAuthority.IsAuthority) return;
            foreach (var item in active)
            {
                if (item == null) continue;
                item.ChestRewardPending = true;
                var networked = item.GetComponent<NetworkObject>();
                var spawned = networked != null && networked.IsSpawned;
                if (spawned) networked.Despawn();
                else if (Application.isPlaying) UnityEngine.Object.Destroy(item.gameObject);
                else UnityEngine.Object.DestroyImmediate(item.gameObject);
            }
            active.Clear();
        }
    }

    /// <summary>boss-mammoth.json 의 매머드 보스 수치.</summary>
    public sealed class MammothRules
    {
        /// <summary>
        /// Cached after the first successful parse; a throw from Parse leaves it null, so the next
        /// access tries again.
        /// </summary>
        static MammothRules current;
        readonly Data data;

        MammothRules(Data data)
        {
            this.data = data;
        }

        /// <summary>Resources 의 StageData/boss-mammoth 를 처음 쓸 때 한 번 읽는다.</summary>
        public static MammothRules Current =>
            current ??= Parse(Resources.Load<TextAsset>("StageData/boss-mammoth").text);

        /// <summary>
        /// Throws when the HP table is null or empty, or when any of the body, chase, aggro, stab,
        /// slam, charge, kingPressure, reward or resistance blocks is missing. Encounters are
        /// optional.
        /// </summary>
        public static MammothRules Parse(string json)
        {
            var data = JsonUtility.FromJson<Data>(json);
            if (data is null || data.maxHpByStartingPlayers is null || data.maxHpByStartingPlayers.Length == 0
                || data.body is null || data.chase is null || data.aggro is null || data.attacks?.stab is null
                || data.attacks.slam is null || data.attacks.charge is null || data.kingPressure is null
                || data.reward is null || data.resistance is null)
                throw new InvalidOperationException("boss-mammoth.json 이 비었다");
            return new MammothRules(data);
        }

        public double WakeSeconds => data.wakeSeconds;
        public MammothChaseRules Chase => data.chase;
        public MammothAggroRules Aggro => data.aggro;
        public MammothKingPressureRules KingPressure => data.kingPressure;
        public MammothRewardRules Reward => data.reward;
        public MammothResistanceRules Resistance => data.resistance;
        public MammothAttackRules Attacks => data.attacks;
        public float BodyRadius => data.body.radius;
        public float BodyHeight => data.body.height;

        public float MaxHp(int startingPlayers)
        {
            var hp = data.maxHpByStartingPlayers;
            // Clamps the player count into the table range: with 4 entries, 6 players reads the
            // fourth value and 0 reads the first.
            return hp[Math.Clamp(startingPlayers, 1, hp.Length) - 1];
        }

        /// <summary>
        /// Returns the first area whose id matches, skipping null entries, or null when none match
        /// or the list is absent.
        /// </summary>
        public MammothEncounterArea Encounter(string id)
        {
            foreach (var area in data.encounters ?? Array.Empty<MammothEncounterArea>())
                if (area is not null && area.id == id) return area;
            return null;
        }

        public IReadOnlyList<MammothEncounterArea> Encounters =>
            Array.AsReadOnly(data.encounters ?? Array.Empty<MammothEncounterArea>());

        /// <summary>JsonUtility 는 없는 키를 조용히 기본값으로 두니, Parse 가 필수 블록을 확인한다.</summary>
        [Serializable] sealed class Data
        {
            public int schema;
            public string kind;
            public float[] maxHpByStartingPlayers;
            public double wakeSeconds;
            public MammothChaseRules chase;
            public MammothAggroRules aggro;
            public MammothAttackRules attacks;
            public MammothKingPressureRules kingPressure;
            public MammothRewardRules reward;
            public MammothResistanceRules resistance;
            public Body body;
            public MammothEncounterArea[] encounters;
        }

        [Serializable] sealed class Body
        {
            public float radius;
            public float height;
        }
    }

    [Serializable] public sealed class MammothChaseRules
    {
        public float speed;
        public float turnDegreesPerSecond = 20f;
        public float walkTurnMaxDegrees;
        public float pivotDegreesPerSecond;
        public float turnAccelerationDegreesPerSecondSquared;
        public double replanSeconds;
        public double breakThroughRetrySeconds;
    }

    [Serializable] public sealed class MammothAggroRules
    {
        public double damageWindowSeconds;
        public double reevaluateSeconds;
        public double minHoldSeconds;
        public double switchMargin;
        public double damageWeight;
        public double distanceWeight;
        public double fullScoreDistance;
        public double zeroScoreDistance;
    }

    [Serializable] public sealed class MammothKingPressureRules
    {
        public float enterDistance;
        public float exitDistance;
        public float moodPerSecond;
    }

    [Serializable] public sealed class MammothResistanceRules
    {
        public double stunSeconds;
        public double stunImmunitySeconds;
        public double slowSeconds;
        public float slowRate;
    }

    [Serializable] public sealed class MammothRewardRules
    {
        public int acorns;
        public float gatherTimeFactor;
        public float dropHalfWidth;
        public float dropHalfLength;
    }

    [Serializable] public sealed class MammothAttackRules
    {
        public float tuskTipForward;
        public float StabStandoff => stabCommitDistance;
        /// <summary>
        /// Reach from the body center is the tusk tip offset plus the stab length; for example, 2 +
        /// 3 gives 5. Sweep uses this as the fan radius.
        /// </summary>
        public float StabReach => tuskTipForward + stab.length;
        public MammothStabRules stab;
        public MammothSlamRules slam;
        public MammothChargeRules charge;
        public float stabCommitDistance;
    }

    [Serializable] public sealed class MammothStabRules
    {
        public double telegraphSeconds;
        public double lockSeconds;
        public double recoverySeconds;
        public float damage;
        public float length;
        public float angleDegrees;
    }

    [Serializable] public sealed class MammothChargeRules
    {
        public double telegraphSeconds;
        public double lockSeconds;
        public double recoverySeconds;
        public double cooldownMinSeconds;
        public double cooldownMaxSeconds;
        public double demoCooldownSeconds;
        public double bossStunSeconds;
        public double playerStunSeconds;
        public float damage;
        public float speed;
        public float maxDistance;
        public float playerRadius;
        public float sweepStep;

        /// <summary>
        /// Returns the same value for the same seed and index. Each index is mixed through shifts,
        /// xors and multiplications that wrap because of unchecked.
        /// </summary>
        public double Cooldown(ulong seed, int index)
        {
            unchecked
            {
                long input = (long)seed + (index + 1) * -7046029254386353131L;
                input = (input ^ (long)((ulong)input >> 30)) * -4658895280553007687L;
                input = (input ^ (long)((ulong)input >> 27)) * -7723592293110705685L;
                var value = (ulong)(input ^ (long)((ulong)input >> 31));
                // value >> 11 keeps the top 53 bits, so dividing by 2^53 gives t in [0, 1). The
                // result then lies between cooldownMinSeconds and just below cooldownMaxSeconds.
                var t = (value >> 11) * (1.0 / 9007199254740992d);
                return cooldownMinSeconds + (cooldownMaxSeconds - cooldownMinSeconds) * t;
            }
        }
    }

    [Serializable] public sealed class MammothSlamRules
    {
        public double telegraphSeconds;
        public double recoverySeconds;
        public double cooldownSeconds;
        public double dwellSeconds;
        public float damage;
        public float radius;
        public int crowdPlayers;
    }

    [Serializable] public sealed class MammothEncounterArea
    {
        public string id;
        public string scene;
        public float centerX;
        public float centerZ;
        public float radiusX;
        public float radiusZ;

        /// <summary>평면 근사(Y 무시). 타원 경계는 포함.</summary>
        public bool Contains(double x, double z)
        {
            // Non-finite coordinates and a zero or negative radius are never inside.
            if (!double.IsFinite(x) || !double.IsFinite(z) || radiusX <= 0f || radiusZ <= 0f) return false;
            var dx = (x - centerX) / radiusX;
            var dy = (z - centerZ) / radiusZ;
            // 경계 위 점이 부동소수 오차로 빠지지 않게 조금 여유를 둔다.
            return dx * dx + dy * dy <= 1.000000001;
        }
    }

    /// <summary>회차별 보스 보상 기록. 같은 encounter 는 한 번만 도토리를 주고,
    /// 첫 매머드 처치면 도토리 채집 시간 버프를 켠다.</summary>
    public sealed class MammothRunRewards
    {
        /// <summary>
        /// Shared instance built on first use from the rule's reward block; see Current below.
        /// </summary>
        static MammothRunRewards current;
        public static event Action BossKilled;
        readonly MammothRewardRules rules;
        readonly HashSet<string> granted = new HashSet<string>();
        /// <summary>
        /// Run id last seen by BeginAttempt; 0 after ResetRun, and entry then holds the snapshot
        /// from the first entry into a run and segment.
        /// </summary>
        uint run;
        (uint run, uint segment, bool buff)? entry;
        public bool GatherBuff { get; private set; }

        public MammothRunRewards(MammothRewardRules rules)
        {
            this.rules = rules ?? throw new ArgumentNullException(nameof(rules));
        }

        public static MammothRunRewards Current => current ??= new MammothRunRewards(MammothRules.Current.Reward);
        /// <summary>
        /// The authority reads its own instance and gets 1 when none exists. Clients read the
        /// BossGatherBuff flag from the latest combat state and apply the configured factor.
        /// </summary>
        public static float CurrentGatherTimeFactor => NetworkAuthority.IsAuthority
            ? current?.GatherTimeFactor ?? 1f
            : CombatStateView.Latest?.BossGatherBuff == true ? MammothRules.Current.Reward.gatherTimeFactor : 1f;
        public static bool CurrentGatherBuff => current?.GatherBuff ?? false;
        public static bool CurrentGranted(string encounter) => current?.Granted(encounter) ?? false;
        public static void ResetCurrentRun() => current?.ResetRun();
        /// <summary>
        /// Clears the instance and all BossKilled subscribers when the subsystem registers.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)] static void ResetStatics() { current = null; BossKilled = null; }
        public float GatherTimeFactor => GatherBuff ? rules.gatherTimeFactor : 1f;

        /// <summary>보스 시도 시작. 회차가 바뀌면 기록을 모두 비우고, 보상 기록은 매번 비운다.
        /// 같은 회차·구간에 다시 들어오면 처음 들어왔을 때의 채집 버프로 되돌린다.
        /// deferEntryCommit 이면 이번 입장을 기록하지 않는다.</summary>
        public void BeginAttempt(uint runId, uint segment, bool deferEntryCommit = false)
        {
            // Example: BeginAttempt(5, 2) first records (5, 2, false). After a kill turns the buff
            // on, re-entering run 5 segment 2 restores false. A different segment records the
            // current buff instead. Grants are cleared on every call.
            if (runId != run) ResetRun();
            run = runId;
            granted.Clear();
            if (entry is { } prior && prior.run == runId && prior.segment == segment)
            {
                GatherBuff = prior.buff;
                return;
            }
            if (!deferEntryCommit) entry = (runId, segment, GatherBuff);
        }

        /// <summary>이 encounter 의 보상을 이미 줬는지.</summary>
        public bool Granted(string encounter) => !string.IsNullOrEmpty(encounter) && granted.Contains(encounter);

        /// <summary>encounter 마다 한 번 도토리 수를 돌려준다(이미 줬으면 0).
        /// 드랍 위치는 호출부가 정한다.</summary>
        public int Grant(string encounter)
        {
            // HashSet.Add returns false for a repeat, so a second grant for the same encounter
            // yields 0.
            if (string.IsNullOrEmpty(encounter) || !granted.Add(encounter)) return 0;
            return rules.acorns;
        }

        /// <summary>이번 회차 첫 매머드 처치 — 도토리 채집 버프를 켠다. 반환=방금 켰는지.</summary>
        public bool OnKill()
        {
            // Only the first kill in a run turns the buff on; later kills return false.
            if (GatherBuff) return false;
            GatherBuff = true;
            // Only the shared instance publishes combat state and raises BossKilled; other
            // instances only change their own flag.
            if (ReferenceEquals(this, current))
            {
                CombatStateHub.Publish(AdvanceLink.Current);
                BossKilled?.Invoke();
            }
            return true;
        }

        /// <summary>
        /// Puts every piece of per-run state back to its initial value, including the run id,
        /// entry, grants and buff.
        /// </summary>
        public void ResetRun() { run = 0; entry = null; granted.Clear(); GatherBuff = false; }
    }
}

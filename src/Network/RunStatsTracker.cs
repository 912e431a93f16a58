using System.Collections.Generic;
using CallaDex.Cart;
using CallaDex.Core;
using CallaDex.Player;
using Unity.Netcode;
using UnityEngine;

namespace CallaDex.Network
{
    /// <summary>
    /// 그 판에서 플레이어별로 얼마나 움직였고 무엇을 캤는지를 기록한다.
    ///
    /// **서버 권위**: 모이는 쪽도 모두 서버에서만 일어난다. 이동 거리는 플레이어의
    /// 위치를 서버에서 일정 간격마다 표본으로 재서 더하고, 캔 양은 캘 때 서버가 이미 아는 값으로 더한다.
    /// 클라이언트가 보내는 수치는 한 숫자도 없다 — 합계를 위조할 입력 경로 자체가 없다.
    ///
    /// **판 동안에만 모은다**: `ResetRun`~`CompleteRun` 사이만 센다. 로비에서 뛰어다닌 거리나
    /// 실수로 캔 돌이 결과에 섞이면 숫자가 거짓이 된다.
    ///
    /// 은닉 없음: 참여자가 돈 거리·캔 양은 숨길 사실이 아니라 전원에게 보낸다.
    /// </summary>
    [DisallowMultipleComponent]
    public sealed class RunStatsTracker : NetworkBehaviour
    {
        public static RunStatsTracker Instance { get; private set; }

        [Tooltip("이동 거리와 감정표현 시간을 재는 간격(초). 짧을수록 정확하고 길수록 싸다.\n0.25 면 초당 네 번인데, 한 칸이 2유닛이라 이 정도면 사람 눈에 오차가 안 보인다.")]
        [SerializeField, Min(0.05f)] private float sampleInterval = 0.25f;

        [Tooltip("한 번에 이만큼 넘게 움직였으면 순간이동으로 보고 세지 않는다(유닛).\n스폰·부활·씬 전환으로 좌표가 튀는 것을 이동 거리로 세면 안 된다.")]
        [SerializeField, Min(1f)] private float teleportThreshold = 8f;

        private NetworkList<PlayerRunStats> entries;
        private readonly NetworkVariable<float> elapsedSeconds = new NetworkVariable<float>();
        private readonly NetworkVariable<TeamRunEconomy> team = new NetworkVariable<TeamRunEconomy>();
        private UpgradePointWallet wallet;
        private double startedAt;
        private bool recording;
        private float nextSampleTime;
        private float lastSampleTime;
        private LobbyRoster roster;

        /// <summary>자리별 마지막 표본 위치(서버만, 저장하지 않는다).</summary>
        private readonly Dictionary<int, Vector3> lastSampled = new Dictionary<int, Vector3>();

        /// <summary>
        /// **판 동안만 붙잡는 명부.** 여기에 없는 사람이 한 일은
        /// 그 판의 기록에 들어가지 않는다(`SyncRoster`) — 판 도중에 나간 사람이 더 쌓이지 않도록.
        /// </summary>
        private readonly Dictionary<ulong, int> participants = new Dictionary<ulong, int>();

        public int Count => entries == null ? 0 : entries.Count;
        public float ElapsedSeconds => elapsedSeconds.Value;
        public TeamRunEconomy Team => team.Value;

        /// <summary>변경되었을 때 알린다.</summary>
        public event System.Action OnStatsChanged;

        private void Awake()
        {
            // NetworkList is created in Awake, before spawn, because Netcode must see every
            // network variable when the object spawns; a null list would make Count, Snapshot and
            // every Record call treat the tracker as empty.
            entries = new NetworkList<PlayerRunStats>();
        }

        public override void OnNetworkSpawn()
        {
            // DontDestroyOnLoad only works on root objects, so a parented tracker is left to live
            // and die with its parent.
            if (transform.parent == null)
            {
                DontDestroyOnLoad(gameObject);
            }

            Instance = this;
            entries.OnListChanged += HandleListChanged;
            elapsedSeconds.OnValueChanged += HandleElapsedChanged;
            team.OnValueChanged += HandleTeamChanged;

            if (IsServer)
            {
                BindRoster();
            }

            // Raised once on spawn so listeners that subscribed early draw the values already
            // replicated, without waiting for the next change.
            OnStatsChanged?.Invoke();
        }

        public override void OnNetworkDespawn()
        {
            // Only the server may write the NetworkList; clients just drop their handlers.
            if (IsServer && entries != null)
            {
                entries.Clear();
            }

            if (entries != null)
            {
                entries.OnListChanged -= HandleListChanged;
            }

            elapsedSeconds.OnValueChanged -= HandleElapsedChanged;
            team.OnValueChanged -= HandleTeamChanged;

            if (wallet != null)
            {
                // 묶인 채로 두면 지갑이 사라진 이 객체를 붙잡고 있는다.
                wallet.OnEconomyChanged -= HandleWalletChanged;
            }

            wallet = null;

            if (roster != null)
            {
                roster.OnRosterChanged -= SyncRoster;
            }

            roster = null;
            recording = false;
            lastSampled.Clear();
            participants.Clear();

            if (Instance == this)
            {
                Instance = null;
            }
        }

        private void HandleListChanged(NetworkListEvent<PlayerRunStats> change)
        {
            OnStatsChanged?.Invoke();
        }

        private void HandleElapsedChanged(float previous, float next)
        {
            OnStatsChanged?.Invoke();
        }

        private void HandleTeamChanged(TeamRunEconomy previous, TeamRunEconomy next)
        {
            OnStatsChanged?.Invoke();
        }

        // ------------------------------------------------------------------ 지갑 변경 수신

        /// <summary>
        /// 지갑이 바뀔 때마다 받는다 — **구조물을 짓는 곳도, 다른 자원을 쓰는 곳도 건드리지 않는다**.
        /// 판을 기록하는 중이 아니면 아무 일도 일어나지 않는다.
        /// </summary>
        private void HandleWalletChanged(WalletChangeKind kind, int before, int after)
        {
            if (!recording)
            {
                return;
            }

            // Team spending is derived from each before/after pair the wallet reports, so nothing
            // here needs to know who spent what.
            team.Value = team.Value.Apply(kind, before, after);
        }

        /// <summary>재시도를 센다. **서버에서만 한다.**</summary>
        public void RecordRetry()
        {
            if (!IsServer || !recording)
            {
                return;
            }

            // TeamRunEconomy is a value copy: it must be changed and assigned back, or the
            // NetworkVariable never sees the change and never replicates it.
            var economy = team.Value;
            economy.Retries++;
            team.Value = economy;
        }

        /// <summary>전원의 숫자를 읽는다(자리 순). 결과 화면이 읽는다 — 서버에서도 쓸 수 있다.</summary>
        public List<PlayerRunStats> Snapshot()
        {
            var result = new List<PlayerRunStats>();
            if (entries == null)
            {
                return result;
            }

            foreach (var entry in entries)
            {
                result.Add(entry);
            }

            // Sorted by seat because NetworkList order follows first-touch order in Mutate, not
            // seat order.
            result.Sort((a, b) => a.Seat.CompareTo(b.Seat));
            return result;
        }

        /// <summary>
        /// 누군가 자원을 캤다. **서버에서만** 센다.
        /// </summary>
        public void RecordGather(ulong clientId, ResourceType resourceType, int amount)
        {
            // Zero or negative amounts are dropped so a failed or reverted gather can never lower
            // a total.
            if (!IsServer || !recording || amount <= 0)
            {
                return;
            }

            if (!TrySeatOf(clientId, out var seat))
            {
                return;
            }

            Mutate(seat, stats =>
            {
                switch (resourceType)
                {
                    case ResourceType.Stone: stats.Stone += amount; break;
                    case ResourceType.Sand: stats.Sand += amount; break;
                    case ResourceType.Wood: stats.Wood += amount; break;
                }
                return stats;
            });
        }

        /// <summary>길 놓기에 성공했다. **서버에서만** 센다.</summary>
        public void RecordRoadPlaced(ulong clientId)
        {
            if (!IsServer || !recording)
            {
                return;
            }

            if (!TrySeatOf(clientId, out var seat))
            {
                return;
            }

            Mutate(seat, stats =>
            {
                stats.RoadsPlaced++;
                return stats;
            });
        }

        /// <summary>집행되었다. 이 판에 참여한 자리만 센다.</summary>
        public void RecordExecuted(int seat)
        {
            // Executions are keyed by seat, so the seat must still belong to a current
            // participant; a seat that already left is ignored.
            if (!IsServer || !recording || seat < 0 || !participants.ContainsValue(seat))
            {
                return;
            }

            Mutate(seat, stats =>
            {
                stats.Executions++;
                return stats;
            });
        }

        /// <summary>
        /// 판을 처음부터 다시 센다 — **겹쳐 쌓지 않는다**. 이 순간부터 숫자가 쌓인다.
        /// 가는 거리·캔 양·몇 분 걸렸는지를 이전 판 위에 얹으면 숫자가 두 배가 된다.
        /// 로비에 있던 동안의 이동은 세지 않는다.
        /// </summary>
        public void ResetRun()
        {
            if (!IsServer)
            {
                return;
            }

            // Cleared before rebinding the wallet so a wallet event arriving mid-reset cannot land
            // on the previous run's totals.
            entries.Clear();
            team.Value = default;

            // 지갑 인스턴스가 바뀌었을 수 있다 — 남아 있는 묶임부터 푼다.
            var nextWallet = GameManager.Instance != null ? GameManager.Instance.UpgradePoints : null;
            if (wallet != nextWallet)
            {
                if (wallet != null)
                {
                    wallet.OnEconomyChanged -= HandleWalletChanged;
                }

                wallet = nextWallet;
                if (wallet != null)
                {
                    wallet.OnEconomyChanged += HandleWalletChanged;
                }
            }

            lastSampled.Clear();
            elapsedSeconds.Value = 0f;
            // Elapsed time is measured from server network time, so CompleteRun gives the same
            // duration regardless of frame rate or Update timing.
            startedAt = SimulationTime.Server(NetworkManager.ServerTime.Time);
            recording = true;
            // Both times restart now, so the first sample never counts lobby time as emote time.
            lastSampleTime = SimulationTime.time;
            nextSampleTime = SimulationTime.time + sampleInterval;
            // participants is filled from roster entries, so the roster must be bound first; if it
            // is still missing the run starts with nobody counted.
            BindRoster();

            // 이 판에 참여한 사람을 적어 둔다 — 판 동안에만 붙잡아 두고,
            // 여기에 없는 사람이 한 일은 셈하지 않는다.
            participants.Clear();
            if (roster != null)
            {
                foreach (var member in roster.Entries())
                {
                    participants[member.ClientId] = member.Seat;
                }
            }

            // Writes names and characters into entries at once, and marks anyone already gone
            // between the roster read and now.
            SyncRoster();
        }

        /// <summary>집은 양을 센다 — **캔 양과는 따로 둔다**. **서버에서만** 센다.</summary>
        public void RecordCarried(ulong clientId, int amount)
        {
            // Carried is kept apart from Stone, Sand and Wood, so one load that is gathered and
            // then picked up counts in both.
            if (!IsServer || !recording || amount <= 0 || !TrySeatOf(clientId, out var seat))
            {
                return;
            }

            Mutate(seat, stats =>
            {
                stats.Carried += amount;
                return stats;
            });
        }

        /// <summary>판을 마친다 — 결과 화면이 쓰는 값이 여기서 확정된다.</summary>
        public void CompleteRun()
        {
            if (!IsServer || !recording)
            {
                return;
            }

            SyncRoster();
            // A final sample with zero elapsed adds the last stretch of distance but no emote
            // time.
            SamplePlayers(0f);
            // Clamped at zero so a server clock that reads earlier than startedAt cannot show a
            // negative duration.
            elapsedSeconds.Value = (float)System.Math.Max(0d, SimulationTime.Server(NetworkManager.ServerTime.Time) - startedAt);
            recording = false;
            lastSampled.Clear();
            OnStatsChanged?.Invoke();
        }

        /// <summary>
        /// 이번 판의 앞으로 간 거리를 적는다(cm). 기록 중이 아니면 팀 값을 비운 채 거리만 적는다.
        /// </summary>
        public void SetChallengeForwardDistance(uint centimeters)
        {
            if (!IsServer)
            {
                return;
            }

            // Outside a run the distance is written onto an empty economy, so spending from a
            // finished run is not shown again beside it.
            var economy = recording ? team.Value : default;
            economy.HasForwardDistance = true;
            economy.ForwardDistanceCm = centimeters;
            team.Value = economy;
            OnStatsChanged?.Invoke();
        }

        // ------------------------------------------------------------------ 표본

        private void Update()
        {
            if (!IsServer || entries == null) return;

            // Binding is retried every frame because the roster may spawn after this tracker.
            BindRoster();
            if (!recording)
            {
                return;
            }

            if (SimulationTime.time < nextSampleTime)
            {
                return;
            }

            var elapsed = SimulationTime.time - lastSampleTime;
            lastSampleTime = SimulationTime.time;
            nextSampleTime = SimulationTime.time + sampleInterval;
            // If more than four intervals passed (1 s at 0.25), the frame hitch is counted as zero
            // emote time instead of one big jump; distance is still measured.
            SamplePlayers(elapsed > sampleInterval * 4f ? 0f : elapsed);
        }

        private void SamplePlayers(float elapsed)
        {
            var manager = NetworkManager;
            if (manager == null || manager.SpawnManager == null) return;

            foreach (var clientId in manager.ConnectedClientsIds)
            {
                var playerObject = manager.SpawnManager.GetPlayerNetworkObject(clientId);
                if (playerObject == null)
                {
                    continue;
                }

                if (!TrySeatOf(clientId, out var seat))
                {
                    // 이 판의 참여자가 아니다 — 세지 않는다.
                    continue;
                }

                // The last position is forgotten so that after revival the first sample only sets
                // a starting point.
                if (IsExecuted(clientId))
                {
                    // 집행된 사람의 거리·시간은 더 더하지 않는다.
                    lastSampled.Remove(seat);
                    continue;
                }

                if (elapsed > 0f && playerObject.TryGetComponent<NetworkPlayer>(out var player) && player.IsEmoting)
                {
                    // Copied to a local so the lambda captures this sample's value.
                    var danced = elapsed;
                    Mutate(seat, stats =>
                    {
                        stats.EmoteSeconds += danced;
                        return stats;
                    });
                }

                var position = playerObject.transform.position;
                if (!lastSampled.TryGetValue(seat, out var before))
                {
                    // The first sample of a seat only sets the baseline; there is nothing to
                    // measure against yet.
                    lastSampled[seat] = position;
                    continue;
                }

                // The baseline moves even when the step is thrown away as a teleport, so the next
                // step is measured from the new place.
                lastSampled[seat] = position;
                var moved = CountableMove(before, position, teleportThreshold);
                if (moved <= 0f)
                {
                    continue;
                }

                Mutate(seat, stats =>
                {
                    stats.DistanceMoved += moved;
                    return stats;
                });
            }
        }

        /// <summary>
        /// 위치 두 개 사이에서 셀 이동 거리를 구한다(수직은 제외).
        /// 한 번에 <paramref name="teleportThreshold"/> 넘게 움직였으면 0 — 순간이동·재스폰을 거리로 세지 않는다.
        /// </summary>
        public static float CountableMove(Vector3 before, Vector3 now, float teleportThreshold)
        {
            // Only x and z count: falling or climbing does not add distance. With the 8 default, a
            // step from (0,0,0) to (3,5,4) counts 5, one to (9,0,0) counts 0.
            var distance = Vector2.Distance(new Vector2(before.x, before.z), new Vector2(now.x, now.z));
            // Standing-still jitter under 0.0001 units is not counted.
            if (distance <= 0.0001f)
            {
                return 0f;
            }

            if (distance > teleportThreshold)
            {
                // 순간이동으로 보고 이 표본만 버린다.
                return 0f;
            }

            return distance;
        }

        // ------------------------------------------------------------------ 명부(로비) 반영

        private LobbyRoster Roster
        {
            get
            {
                BindRoster();
                return roster;
            }
        }

        private void BindRoster()
        {
            if (roster != null)
            {
                return;
            }

            roster = FindAnyObjectByType<LobbyRoster>();
            if (roster == null)
            {
                return;
            }

            if (IsServer)
            {
                roster.OnRosterChanged += SyncRoster;
                SyncRoster();
            }
        }

        /// <summary>
        /// 명부가 바뀔 때마다 **판 기준의 참여자** 대장을 갱신한다.
        /// 명부에 남아 있는 사람의 이름·캐릭터는 항상 최신이다. 대장에 있는 사람이 명부에서 사라진 경우에만,
        /// 그 판에서 만든 항목을 <see cref="PlayerRunStats.Left"/> 로 표시한다.
        /// </summary>
        private void SyncRoster()
        {
            if (!IsServer || !recording || roster == null || entries == null)
            {
                return;
            }

            var gone = new List<ulong>();
            foreach (var pair in participants)
            {
                // A member who is still listed but on another seat counts as gone, so two seats
                // never collect numbers for one client.
                if (roster.TryGet(pair.Key, out var member) && member.Seat == pair.Value)
                {
                    var seat = pair.Value;
                    Mutate(seat, stats =>
                    {
                        stats.DisplayName = member.DisplayName;
                        stats.Character = member.Character;
                        return stats;
                    });
                    continue;
                }

                gone.Add(pair.Key);
                MarkLeft(pair.Value);
            }

            // Removed after the loop because a dictionary cannot be changed while it is being
            // enumerated.
            foreach (var id in gone)
            {
                participants.Remove(id);
            }
        }

        /// <summary>판 도중에 나간 자리를 **나간 사람**으로 표시한다. 숫자는 그때까지의 것이 그대로 남는다.</summary>
        private void MarkLeft(int seat)
        {
            for (var i = 0; i < entries.Count; i++)
            {
                var stats = entries[i];
                if (stats.Seat == seat)
                {
                    if (!stats.Left)
                    {
                        stats.Left = true;
                        entries[i] = stats;
                    }
                }
            }

            lastSampled.Remove(seat);
        }

        private static bool IsExecuted(ulong clientId)
        {
            var session = GameManager.Instance != null ? GameManager.Instance.PlayerSession : null;
            var info = session != null ? session.FindByClientId(clientId) : null;
            return info != null && info.LifeState == PlayerLifeState.Executed;
        }

        private bool TrySeatOf(ulong clientId, out int seat)
        {
            return participants.TryGetValue(clientId, out seat);
        }

        /// <summary>자리의 숫자를 바꾼다. 처음 보는 자리면 칸을 만든다.</summary>
        private void Mutate(int seat, System.Func<PlayerRunStats, PlayerRunStats> change)
        {
            for (var i = 0; i < entries.Count; i++)
            {
                if (entries[i].Seat == seat)
                {
                    // A seat marked Left is frozen; even name updates are skipped, so the result
                    // screen shows the values from when the player left.
                    if (entries[i].Left)
                    {
                        // 나간 자리다(`MarkLeft`). 숫자는 그때까지의 것으로 둔다.
                        return;
                    }

                    entries[i] = change(entries[i]);
                    return;
                }
            }

            // An entry only appears when something is first written for that seat, so a
            // participant who never did anything shows only after SyncRoster writes their name.
            entries.Add(change(new PlayerRunStats { Seat = seat }));
        }
    }
}

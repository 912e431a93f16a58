/*
 * Keeps each player's seat, readiness, life state and carried resource in PlayerInfo records keyed
 * by PlayerId, changes them in place, and raises an event after each change. Subscribers receive
 * the same shared PlayerInfo objects, so they always see the current fields. Server-side calls
 * add, remove and update records, while NotifyMirrorUpdated re-announces a record that networking
 * code has already changed. Resolve prefers the instance held by GameManager and otherwise falls
 * back to the scene registry that Awake and OnDestroy maintain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CallaDex.Core
{
    [Serializable]
    public class PlayerInfo
    {
        /// <summary>
        /// The dictionary key used by every id-based method in the manager.
        /// </summary>
        public int      PlayerId;
        public ulong    ClientId;
        public string   DisplayName;
        public bool     IsReady;
        public PlayerLifeState LifeState;
        public JobType  Job;
        /// <summary>
        /// Null means empty hands. The reset paths always clear this together with HeldAmount.
        /// </summary>
        public ResourceType?   HeldResourceType;
        public int      HeldAmount;
        /// <summary>
        /// Each new PlayerInfo starts with capacity 3, and no reset in the manager changes it.
        /// </summary>
        public int      InventoryCapacity = 3;
    }

    public class PlayerSessionManager : MonoBehaviour, IInitializable
    {
        public event Action<PlayerInfo> OnPlayerJoined;
        public event Action<PlayerInfo> OnPlayerLeft;
        public event Action<PlayerInfo> OnPlayerReadyChanged;
        public event Action<PlayerInfo> OnPlayerExecuted;
        public event Action<PlayerInfo> OnPlayerRespawned;
        public event Action<PlayerInfo> OnInventoryChanged;
        public event Action<PlayerInfo> OnPlayerReset;

        public static PlayerSessionManager Resolve()
        {
            if (GameManager.Instance != null
                && GameManager.Instance.PlayerSession != null)
                return GameManager.Instance.PlayerSession;
            return SceneObjects<PlayerSessionManager>.FindAny();
        }

        private void Awake()       => SceneObjects<PlayerSessionManager>.Register(this);
        private void OnDestroy() => SceneObjects<PlayerSessionManager>.Unregister(this);

        /// <summary>
        /// Nothing needs setting up, so the coroutine ends on its first step.
        /// </summary>
        public IEnumerator Initialize()
        {
            yield break;
        }
        private readonly Dictionary<int, PlayerInfo> players = new();

        /// <summary>
        /// This is a live view of the dictionary, not a copy. Adding or removing a player while
        /// someone is enumerating it makes the enumeration throw.
        /// </summary>
        public IReadOnlyCollection<PlayerInfo> Players => players.Values;

        /// <summary>player ID로 플레이어 정보를 반환합니다. 없으면 null.</summary>
        public PlayerInfo FindBySeat(int seat)
            => players.TryGetValue(seat, out var info) ? info : null;

        /// <summary>NGO clientId로 플레이어 정보를 반환합니다. 없으면 null.</summary>
        public PlayerInfo FindByClientId(ulong clientId)
        {
            // A linear scan that returns the first record with a matching ClientId.
            foreach (var p in players.Values)
                if (p.ClientId == clientId) return p;
            return null;
        }

        /// <summary>NetworkController mirror 갱신 후 호출 — 전체 열기에서도 구독자에게 알림.</summary>
        public void NotifyMirrorUpdated(PlayerInfo info)
        {
            // Always raises the inventory event, then exactly one of executed or respawned based
            // on the current LifeState, even if nothing actually changed.
            if (info == null) return;
            OnInventoryChanged?.Invoke(info);
            if (info.LifeState == PlayerLifeState.Executed)
                OnPlayerExecuted?.Invoke(info);
            else
                OnPlayerRespawned?.Invoke(info);
        }
        public bool AllPlayersReady()
        {
            // An empty room never counts as ready.
            if (players.Count == 0) return false;
            foreach (var p in players.Values)
                if (!p.IsReady) return false;
            return true;
        }

        // ── 서버 전용 호출 ──────────────────────────────────────

        /// <summary>플레이어를 로컬 상태에 추가합니다 (서버에서 직접 호출).</summary>
        public void AddPlayer(PlayerInfo info)
        {
            // The indexer replaces any record already stored under the same PlayerId without
            // raising OnPlayerLeft for the old one.
            players[info.PlayerId] = info;
            OnPlayerJoined?.Invoke(info);
        }

        public void RemovePlayer(int playerId)
        {
            // An unknown id is ignored, and no event is raised.
            if (players.TryGetValue(playerId, out var info))
            {
                players.Remove(playerId);
                OnPlayerLeft?.Invoke(info);
            }
        }

        public void SetReady(int playerId, bool isReady)
        {
            if (players.TryGetValue(playerId, out var info))
            {
                info.IsReady = isReady;
                OnPlayerReadyChanged?.Invoke(info);
            }
        }

        public void SetExecuted(int playerId)
        {
            if (!players.TryGetValue(playerId, out var info))
                return;

            // Executing a player who is already executed does nothing, so OnPlayerExecuted fires
            // once per death.
            if (info.LifeState == PlayerLifeState.Executed)
                return;

            info.LifeState = PlayerLifeState.Executed;
            OnPlayerExecuted?.Invoke(info);
        }

        public void ResetForNewAttempt()
        {
            // 갱신 중 Players 컬렉션이 바뀌지 않도록 안정적인 사본으로 이벤트를 보낸다.
            var snapshot = new List<PlayerInfo>(players.Values);
            foreach (var info in snapshot)
            {
                // Every player is reset whatever their state. Job and InventoryCapacity are kept.
                info.LifeState = PlayerLifeState.Alive;
                info.HeldResourceType = null;
                info.HeldAmount = 0;
                info.IsReady = false;
                OnPlayerReset?.Invoke(info);
            }
        }

        public void ResetReady()
        {
            // Only the flag is cleared. Unlike SetReady, no OnPlayerReadyChanged event is raised.
            foreach (var info in players.Values)
                    info.IsReady = false;
        }

        public void PrepareForMaintenance() => ResetStageState(true);

        /// <summary>현재 스테이지에서 소모됐던 손·처형·준비 상태를 다시 연결된 대기실로 되돌린다.</summary>
        public void ClearForWaitingRoom() => ResetStageState(false);

        /// <summary>
        /// With notifyWhenClean false, players who are already alive, empty-handed and not ready
        /// are skipped. With true, every player is reset and both events fire for each.
        /// </summary>
        private void ResetStageState(bool notifyWhenClean)
        {
            var snapshot = new List<PlayerInfo>(players.Values);
            foreach (var info in snapshot)
            {
                if (info.LifeState == PlayerLifeState.Alive
                    && !info.HeldResourceType.HasValue
                    && info.HeldAmount == 0
                    && !info.IsReady
                    && !notifyWhenClean)
                    continue;
                info.LifeState = PlayerLifeState.Alive;
                info.HeldResourceType = null;
                info.HeldAmount = 0;
                info.IsReady = false;
                OnInventoryChanged?.Invoke(info);
                OnPlayerRespawned?.Invoke(info);
            }
        }

        /// <summary>
        /// Brings the player back without touching held resources, unlike RespawnForPardon.
        /// </summary>
        public void Respawn(int playerId)
        {
            if (players.TryGetValue(playerId, out var info))
            {
                info.LifeState = PlayerLifeState.Alive;
                OnPlayerRespawned?.Invoke(info);
            }
        }

        /// <summary>
        /// 처형된 플레이어를 되살린다. 소지품은 비우되 직업은 보존한다.
        /// </summary>
        public bool RespawnForPardon(int playerId, Action confirm)
        {
            // Pardon only applies to an executed player and needs a confirm callback. In any other
            // case nothing changes and the result is false.
            if (confirm == null || !players.TryGetValue(playerId, out var info)
                || info.LifeState != PlayerLifeState.Executed)
                return false;
            info.HeldResourceType = null;
            info.HeldAmount = 0;
            info.LifeState = PlayerLifeState.Alive;
            // The callback runs after the record is reset but before subscribers are notified, so
            // it sees the restored state first.
            confirm.Invoke();
            OnInventoryChanged?.Invoke(info);
            OnPlayerRespawned?.Invoke(info);
            return true;
        }

        public bool TryPickUpResource(int playerId, ResourceType type, int amount = 1)
        {
            if (!players.TryGetValue(playerId, out var info)) return false;
            // CarryRules decides whether the carry is allowed and updates the record. The event
            // fires only on success.
            if (!CarryRules.TryCarry(info, type, amount)) return false;
            OnInventoryChanged?.Invoke(info);
            return true;
        }

        public bool TryConsumeResource(int playerId, ResourceType type, int amount)
        {
            if (!players.TryGetValue(playerId, out var info)) return false;
            // The inventory event fires only when CarryRules reports a successful consume.
            if (!CarryRules.TryConsume(info, type, amount)) return false;
            OnInventoryChanged?.Invoke(info);
            return true;
        }
    }
}

/*
 * Exposes one player's held resource. It reads the session PlayerInfo whose id matches playerId
 * when a session resolves and lists it, and otherwise a locally created PlayerInfo limited to
 * fallbackCapacity. Every read goes through Info, which resolves the session again on each access.
 * TryCarry and TryConsume go to the session or to CarryRules on the local info and raise
 * OnCarryChanged on success. Session events for the same id are forwarded as OnCarryChanged, and
 * each instance stays registered in SceneObjects<PlayerCarry> from Awake until OnDestroy.
 */
using System;
using UnityEngine;
using CallaDex.Core;
using CallaDex.Items;

namespace CallaDex.Player
{
    /// <summary>
    /// 플레이어가 들고 있는 자원.
    /// 값은 PlayerSessionManager의 PlayerInfo에서 온다. 여기에 두 별명을 둔 이유는
    /// 저울·상점·프리팹 계약이 이미 이 이름을 쓰기 때문이다.
    ///
    /// 세션이 없는 씬(Mining 샌드박스)은 내장 값으로 버틴다.
    /// </summary>
    public class PlayerCarry : MonoBehaviour
    {
        [Tooltip("세션에 등록되지 않았을 때 쓰는 소지 한도.")]
        [SerializeField, Min(1)] private int fallbackCapacity = 3;
        [Tooltip("세션에서 이 플레이어를 찾는 데 쓰는 id. Sandbox 씬에서는 아무 값이어도 된다.")]
        [SerializeField] private int playerId;

        /// <summary>
        /// Created lazily and cleared when the seat changes, so it never holds another seat's
        /// state.
        /// </summary>
        private PlayerInfo localInfo;
        /// <summary>
        /// Kept so OnDisable unsubscribes from the same instance it subscribed to, even if Resolve
        /// would now return a different one.
        /// </summary>
        private PlayerSessionManager boundSession;
        public event Action<PlayerCarry> OnCarryChanged;

        public int PlayerId => playerId;

        private void Awake()
        {
            SceneObjects<PlayerCarry>.Register(this);
        }

        private void OnDestroy()
        {
            SceneObjects<PlayerCarry>.Unregister(this);
        }

        private void OnEnable()
        {
            boundSession = PlayerSessionManager.Resolve();
            if (boundSession == null)
                return;
            boundSession.OnInventoryChanged += HandleSessionChanged;
            boundSession.OnPlayerReset += HandleSessionChanged;
            boundSession.OnPlayerExecuted += HandleSessionChanged;
            boundSession.OnPlayerRespawned += HandleSessionChanged;
        }

        private void OnDisable()
        {
            if (boundSession == null)
                return;
            boundSession.OnInventoryChanged -= HandleSessionChanged;
            boundSession.OnPlayerReset -= HandleSessionChanged;
            boundSession.OnPlayerExecuted -= HandleSessionChanged;
            boundSession.OnPlayerRespawned -= HandleSessionChanged;
            boundSession = null;
        }

        private void HandleSessionChanged(PlayerInfo info)
        {
            // The session raises these events for all players, so only events for this id are
            // forwarded.
            if (info != null && info.PlayerId == playerId)
                OnCarryChanged?.Invoke(this);
        }

        public void AssignPlayerId(int seat)
        {
            // Assigning the same seat again is a no-op and raises no event.
            if (playerId == seat)
                return;
            playerId = seat;
            // 로컬 폴백 값은 이전 좌석의 상태이므로 비운다.
            localInfo = null;
            OnCarryChanged?.Invoke(this);
        }

        public ResourceType? HeldResourceType => Info.HeldResourceType;
        public int HeldAmount => Info.HeldAmount;
        public int Capacity => CarryRules.Capacity(Info);
        public int RemainingCapacity => CarryRules.RemainingCapacity(Info);
        public bool IsEmpty => Info.HeldAmount <= 0;
        public bool IsFull => CarryRules.RemainingCapacity(Info) <= 0;
        public bool IsSessionBacked => FindSessionInfo() != null;

        private PlayerSessionManager Session => PlayerSessionManager.Resolve();

        /// <summary>
        /// The session entry always wins; e.g. if a session exists but has no entry for this id,
        /// the local fallback is used.
        /// </summary>
        private PlayerInfo Info
        {
            get
            {
                PlayerInfo session = FindSessionInfo();
                return session ?? LocalInfo;
            }
        }

        private PlayerInfo LocalInfo
        {
            get
            {
                if (localInfo == null)
                    localInfo = new PlayerInfo { PlayerId = playerId, InventoryCapacity = fallbackCapacity };
                return localInfo;
            }
        }

        /// <summary>다른 손이 이미 비싼 대상을 들고 있으면 광물로 마지막 손을 덮지 못한다.</summary>
        private bool OtherHandSlotOccupied
        {
            get
            {
                // The hand counts as occupied when the carried cart is an upgrade part, when a
                // corpse is carried, or when ItemPickup reports that a resource would need a hand
                // replacement.
                PlayerCartCarry cart = GetComponent<PlayerCartCarry>();
                if (cart is { IsUpgradePart: true })
                    return true;
                PlayerCorpseCarrier corpse = GetComponent<PlayerCorpseCarrier>();
                return corpse is { IsCarrying: true }
                       || ItemPickup.NeedsHandReplacement(gameObject, ItemCategory.Resource);
            }
        }

        public bool CanCarry(ResourceType type, int amount = 1)
        {
            // The hand check runs before the capacity and type rules, and only on pickup;
            // TryConsume skips it.
            return !OtherHandSlotOccupied && CarryRules.CanCarry(Info, type, amount);
        }

        public bool TryCarry(ResourceType type, int amount = 1)
        {
            if (!CanCarry(type, amount)) return false;

            PlayerSessionManager session = Session;
            // The session path is used only when both the session and an entry for this id exist;
            // otherwise the local info is changed through CarryRules.
            bool ok = session != null && FindSessionInfo() != null
                ? session.TryPickUpResource(playerId, type, amount)
                : CarryRules.TryCarry(LocalInfo, type, amount);
            if (ok) OnCarryChanged?.Invoke(this);
            return ok;
        }

        public bool TryConsume(ResourceType type, int amount = 1)
        {
            PlayerSessionManager session = Session;
            bool ok = session != null && FindSessionInfo() != null
                ? session.TryConsumeResource(playerId, type, amount)
                : CarryRules.TryConsume(LocalInfo, type, amount);
            if (ok) OnCarryChanged?.Invoke(this);
            return ok;
        }

        public bool TryConsumeAll()
        {
            PlayerInfo info = Info;
            // When nothing is held, it returns false without raising an event.
            if (info.HeldResourceType == null || info.HeldAmount <= 0)
                return false;
            // Consumes the whole held amount of the held type; e.g. holding 3 of a type calls
            // TryConsume with that type and 3.
            return TryConsume(info.HeldResourceType.Value, info.HeldAmount);
        }

        // 세션이 다른 씬(로비)에 남았을 수 있으므로 playerId로 다시 찾는다.
        private PlayerInfo FindSessionInfo()
        {
            PlayerSessionManager session = Session;
            if (session == null)
                return null;
            // Null entries are skipped and the first entry with a matching id wins.
            foreach (PlayerInfo info in session.Players)
            {
                if (info != null && info.PlayerId == playerId)
                    return info;
            }
            return null;
        }
    }
}

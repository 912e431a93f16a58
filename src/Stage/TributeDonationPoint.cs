/*
 * Turns an interaction with a carriage trigger into a tribute donation of the actor's carried
 * loot. Interact checks, in order, the accept flag, the action gate and the actor's
 * PlayerLootCarry. The authority then calls ItemManager.TryDonate directly, while any other peer
 * only sends RequestDonateTribute through WorldReplication.Current. Results go out through
 * OnTributeDonated or OnDonationRejected. The highlight root and the interaction body are resolved
 * from the parent KingCarriage.
 */
using System;
using Unity.Netcode;
using CallaDex.Interaction;
using CallaDex.Network;
using CallaDex.Network.Advance;
using CallaDex.Player;
using UnityEngine;

namespace CallaDex.Stage
{
    /// <summary>
    /// 마차에 선 플레이어의 전리품을 회차 운반량으로 옮기는 헌납 지점.
    ///
    /// 권위가 있으면 `ItemManager` 에 헌납을 넘기고, 없으면 `IWorldNetworkState.RequestDonateTribute` 로
    /// 요청만 보낸다.
    /// </summary>
    [DisallowMultipleComponent]
    [RequireComponent(typeof(BoxCollider))]
    public class TributeDonationPoint : MonoBehaviour, IInteractable, IInteractionBodyProvider, IHighlightRootProvider
    {
        [Tooltip("헌납을 넘길 매니저. 비우면 씬에서 찾는다.")]
        [SerializeField] private ItemManager itemManager;

        [Tooltip("조준했을 때 띄울 문구.")]
        [SerializeField] private string donatePrompt = "공물 바치기";

        [Tooltip("조준했을 때 외곽선을 그릴 왕 모델. 비우면 같은 마차에 앉은 왕을 찾는다.")]
        [SerializeField] private Transform highlightRoot;

        [Tooltip("더 받을 수 있는지. 왕이 없는 구간에서는 끈다.")]
        [SerializeField] private bool acceptsMore = true;

        [System.NonSerialized] private Transform resolvedHighlightRoot;

        /// <summary>공물을 성공적으로 받았을 때. 항목과 행위자를 실어 보낸다.</summary>
        public event Action<CallaDex.Items.ItemDefinition, GameObject> OnTributeDonated;

        /// <summary>공물 행위를 거절했을 때(보유 전리품 없음·막힌 행위·권위 반려). 행위자를 싣는다.</summary>
        public event Action<GameObject> OnDonationRejected;

        /// <summary>
        /// The required box is made a trigger so it does not physically block players.
        /// </summary>
        private void Awake()
        {
            BoxCollider box = GetComponent<BoxCollider>();
            if (box != null) box.isTrigger = true;
        }

        /// <summary>
        /// 더 받을지 정한다.
        /// </summary>
        public void SetAcceptsMore(bool value) => acceptsMore = value;

        public bool Interact(GameObject actor)
        {
            // A closed point or a missing actor fails without an event. Every later refusal raises
            // OnDonationRejected.
            if (!acceptsMore || actor == null) return false;
            if (PlayerActionGate.IsBlocked(actor))
            {
                OnDonationRejected?.Invoke(actor);
                return false;
            }
            PlayerLootCarry loot = actor.GetComponentInParent<PlayerLootCarry>();
            if (loot == null)
            {
                OnDonationRejected?.Invoke(actor);
                return false;
            }
            if (loot.IsEmpty)
            {
                OnDonationRejected?.Invoke(actor);
                return false;
            }

            if (!HasAuthority)
            {
                // 권위가 없으면 월드 복제 경로로 요청만 보낸다.
                IWorldNetworkState network = WorldReplication.Current;
                if (network == null) { OnDonationRejected?.Invoke(actor); return false; }
                network.RequestDonateTribute();
                // Returns true as soon as the request is sent. OnTributeDonated is not raised on
                // this path, because the outcome is decided by the authority.
                return true;
            }

            ItemManager manager = ResolveManager();
            if (manager == null)
            {
                Debug.LogWarning($"{nameof(TributeDonationPoint)}: ItemManager 가 없어 헌납을 처리할 수 없다.", this);
                OnDonationRejected?.Invoke(actor);
                return false;
            }
            // The donor id comes from the owning client of a spawned NetworkObject. Without one,
            // the id falls back to 1.
            ulong actorId = actor.GetComponentInParent<NetworkObject>() is { IsSpawned: true } net
                ? AdvancePlayerId.FromNgo(net.OwnerClientId)
                : 1UL;
            if (manager.TryDonate(loot, actorId, out CallaDex.Items.ItemDefinition donated))
            {
                OnTributeDonated?.Invoke(donated, actor);
                return true;
            }
            OnDonationRejected?.Invoke(actor);
            return false;
        }

        /// <summary>
        /// 헌납을 직접 처리할 권위가 있는지.
        /// </summary>
        private static bool HasAuthority => NetworkAuthority.IsAuthority;

        private ItemManager ResolveManager()
        {
            // The scene lookup is cached in the serialized field so later calls skip the search. A
            // null result is searched again next time.
            return itemManager != null ? itemManager : itemManager = FindAnyObjectByType<ItemManager>();
        }

        public Transform Transform => transform;

        public Transform HighlightRoot
        {
            get
            {
                if (highlightRoot != null) return highlightRoot;
                // The seated king is cached once found. While none exists the value stays null,
                // and the search repeats on every read.
                if (resolvedHighlightRoot == null)
                {
                    KingCarriage carriage = GetComponentInParent<KingCarriage>();
                    SeatedKingMotion seated = carriage != null ? carriage.GetComponentInChildren<SeatedKingMotion>(true) : null;
                    resolvedHighlightRoot = seated != null ? seated.transform : null;
                }
                return resolvedHighlightRoot;
            }
        }

        public Transform InteractionBody
        {
            get
            {
                KingCarriage carriage = GetComponentInParent<KingCarriage>();
                // Falls back to the parent transform when the point is not under a KingCarriage.
                return carriage != null ? carriage.transform : transform.parent;
            }
        }

        public string InteractionPrompt => donatePrompt;

        /// <summary>
        /// Reports the same flag that Interact checks first.
        /// </summary>
        public bool IsInteractable => acceptsMore;
    }
}

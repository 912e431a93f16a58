/*
 * Moves resources from a player's carry into an IResourceReceiver found on this object or a
 * parent, or simply consumes them when there is no receiver. Evaluate is the single gate that
 * EvaluateAvailability, CanInteract and Interact all reuse. It checks acceptsMore, the actor gate,
 * cart carrying and the carry in that order, then hands the held type and amount to DeliveryRules.
 * Interact then splits by network role. A non-authority client forwards the amount to the
 * receiver. The authority deposits into a TrainCart through a consume callback, or consumes first
 * and then calls ReceiveResource. Successful authority deliveries raise OnResourceDelivered, and
 * failures raise OnDeliveryRejected.
 */
using System;
using CallaDex.Cart;
using CallaDex.Core;
using CallaDex.Interaction;
using CallaDex.Network;
using CallaDex.Player;
using Unity.Netcode;
using UnityEngine;

namespace CallaDex.Resource
{
    /// <summary>
    /// 모닥불, 토템, 재료 상자처럼 자원을 넣을 다른 지점.
    /// 받는 방식(기부, 진행도, 자원 칸)은 IResourceReceiver가 알아서 한다.
    /// </summary>
    public class ResourceDeliveryPoint : MonoBehaviour, IInteractable, IInteractionActorGated, IInteractionAvailability
    {
        /// <summary>
        /// Passed to DeliveryRules together with acceptedType and requiredAmount, and also switches
        /// the fallback prompt to the generic label.
        /// </summary>
        [Header("Accepts")]
        [Tooltip("켜면 종류를 가리지 않고 받는다.")]
        [SerializeField] private bool acceptsAnyType = false;

        [Tooltip("acceptsAnyType이 꺼져 있을 때 받는 자원 종류.")]
        [SerializeField] private ResourceType acceptedType;

        [Tooltip("한 번에 받는 개수.")]
        [SerializeField, Min(1)] private int requiredAmount = 1;

        /// <summary>
        /// Whitespace-only text counts as empty, because the prompt uses IsNullOrWhiteSpace.
        /// </summary>
        [Header("UI")]
        [Tooltip("비우면 받는 자원으로 문구를 만든다.")]
        [SerializeField] private string promptOverride;

        /// <summary>
        /// Checked first in both Evaluate and IsInteractable, so false blocks delivery whatever the
        /// receiver or the actor's state.
        /// </summary>
        [Tooltip("더 받을 수 있는지. 건설이 끝난 지점은 꺼서 조준 대상에서 뺀다.")]
        [SerializeField] private bool acceptsMore = true;

        /// <summary>이 지점에 꽂힌 수령 규칙. 없으면 무한 저장소로 받는다.</summary>
        private IResourceReceiver Receiver => GetComponentInParent<IResourceReceiver>();

        public Transform Transform => transform;

        public string InteractionPrompt
        {
            get
            {
                if (string.IsNullOrWhiteSpace(promptOverride))
                {
                    // The receiver's own label wins when it is non-null. For example, with no
                    // receiver, acceptsAnyType off and acceptedType Wood, the label comes from
                    // ResourceLabel(Wood) and the suffix is appended.
                    string label = Receiver?.ResourceLabel
                                   ?? (acceptsAnyType ? "자원" : ResourceLabel(acceptedType));
                    return label + " 넣기";
                }
                return promptOverride;
            }
        }

        /// <summary>
        /// Ignores what the player holds: it only probes the receiver with one unit each of Stone,
        /// Sand and Wood. With no receiver, only acceptsMore matters.
        /// </summary>
        public bool IsInteractable =>
            acceptsMore && (Receiver == null
                            || Receiver.GetAcceptableAmount(ResourceType.Stone, 1) > 0
                            || Receiver.GetAcceptableAmount(ResourceType.Sand, 1) > 0
                            || Receiver.GetAcceptableAmount(ResourceType.Wood, 1) > 0);

        /// <summary>건설이 끝나 더 받지 않게 될 때 호출해 조준 대상에서 뺀다.</summary>
        public void SetAcceptsMore(bool value)
        {
            acceptsMore = value;
        }

        /// <summary>
        /// 무엇을 오갈 수 있는지 판정한다. 넣을 수 있으면(None) amount에 실제 들어가는 개수를 준다.
        /// </summary>
        public DeliveryBlockReason Evaluate(GameObject actor, out int amount)
        {
            // Zeroed first, so every early return reports 0 and only DeliveryRules can set a real
            // amount.
            amount = 0;
            // The check order decides which reason wins; a point that is not accepting reports
            // NotAccepting even to a blocked actor.
            if (!acceptsMore)
            {
                return DeliveryBlockReason.NotAccepting;
            }
            else if (PlayerActionGate.IsBlocked(actor))
            {
                return DeliveryBlockReason.ActorBlocked;
            }

            // Pulling a cart counts as occupied hands before any resource is examined.
            var cart = actor.GetComponentInParent<PlayerCartCarry>();
            if (cart != null && cart.IsCarrying)
            {
                return DeliveryBlockReason.HandsOccupied;
            }

            var carry = actor.GetComponentInParent<PlayerCarry>();
            if (carry == null)
            {
                return DeliveryBlockReason.EmptyHands;
            }

            return DeliveryRules.Evaluate(carry.HeldResourceType, carry.HeldAmount, Receiver,
                acceptsAnyType, acceptedType, requiredAmount, out amount);
        }

        public InteractionBlockReason EvaluateAvailability(GameObject actor)
        {
            var reason = Evaluate(actor, out _);
            // NotAccepting and any unlisted reason both collapse to Unavailable.
            switch (reason)
            {
                case DeliveryBlockReason.None: return InteractionBlockReason.None;
                case DeliveryBlockReason.ActorBlocked: return InteractionBlockReason.ActorBlocked;
                case DeliveryBlockReason.HandsOccupied: return InteractionBlockReason.HandsOccupied;
                case DeliveryBlockReason.EmptyHands: return InteractionBlockReason.EmptyHands;
                case DeliveryBlockReason.WrongType: return InteractionBlockReason.WrongResource;
                case DeliveryBlockReason.Full: return InteractionBlockReason.StorageFull;
                default: return InteractionBlockReason.Unavailable;
            }
        }

        public bool CanInteract(GameObject actor)
        {
            return Evaluate(actor, out _) == DeliveryBlockReason.None;
        }

        public bool Interact(GameObject actor)
        {
            // Evaluate runs again here so that listeners receive the exact reason for a rejection;
            // the event is skipped for a null actor.
            var reason = Evaluate(actor, out _);
            if (reason != DeliveryBlockReason.None)
            {
                if (actor != null)
                {
                    OnDeliveryRejected?.Invoke(reason, actor);
                }
                return false;
            }

            var carry = actor.GetComponentInParent<PlayerCarry>();
            var receiver = Receiver;
            // The authority skips the ownership check, while a client may only deliver from a
            // carry it controls.
            if (!NetworkAuthority.IsAuthority && !PlayerOwnership.CanControl(carry))
            {
                return false;
            }
            // Captured once so that deposit, consume and notification all use the same type.
            var heldType = carry.HeldResourceType.Value;
            int wanted = ResolveAcceptableAmount(carry, receiver);
            if (wanted <= 0)
            {
                return false;
            }
            // Client path: the amount goes straight to the receiver without consuming from the
            // carry here. A TrainCart must be listed in CartReplication.Current, otherwise nothing
            // is sent.
            if (receiver != null && !NetworkAuthority.IsAuthority)
            {
                var clientCart = receiver as TrainCart;
                if (clientCart != null)
                {
                    var network = CartReplication.Current;
                    if (network == null || network.IndexOf(clientCart) < 0)
                    {
                        return false;
                    }
                }
                receiver.ReceiveResource(heldType, wanted);
                return true;
            }
            // A client with no receiver has nothing to forward to.
            if (!NetworkAuthority.IsAuthority)
            {
                return false;
            }

            if (receiver is TrainCart cart)
            {
                // The cart consumes from the carry through the callback and reports how many it
                // accepted. Any failure is reported to listeners as Full.
                if (!cart.TryDepositResource(heldType, wanted, quantity => carry.TryConsume(heldType, quantity), out int accepted))
                {
                    OnDeliveryRejected?.Invoke(DeliveryBlockReason.Full, actor);
                    return false;
                }
                var netCarrier = carry.GetComponentInParent<NetworkObject>();
                // Stats go to the owner of a spawned carrier object, otherwise to the local client
                // id.
                ulong carrierId = netCarrier != null && netCarrier.IsSpawned
                    ? netCarrier.OwnerClientId : NetworkAuthority.LocalClientId;
                RunStatsTracker.Instance?.RecordCarried(carrierId, accepted);
                NotifyDelivered(heldType, accepted, actor);
                return true;
            }

            // Consumes before handing over, so a failed consume leaves the receiver untouched.
            // With a null receiver the resources are still consumed and the delivery is still
            // announced.
            if (!carry.TryConsume(heldType, wanted))
            {
                OnDeliveryRejected?.Invoke(DeliveryBlockReason.EmptyHands, actor);
                return false;
            }

            receiver?.ReceiveResource(heldType, wanted);
            NotifyDelivered(heldType, wanted, actor);
            return true;
        }

        /// <summary>
        /// Returns 0 for a null carry and otherwise discards the block reason, keeping only the
        /// amount from DeliveryRules.
        /// </summary>
        private int ResolveAcceptableAmount(PlayerCarry carry, IResourceReceiver receiver)
        {
            if (carry == null)
            {
                return 0;
            }
            DeliveryRules.Evaluate(carry.HeldResourceType, carry.HeldAmount, receiver,
                acceptsAnyType, acceptedType, requiredAmount, out int wanted);
            return wanted;
        }

        /// <summary>
        /// 받은 걸 외부에 알린다. 내려놓기 래퍼처럼 자원을 따로 받아 배달 처리를 하는 곳이 쓴다.
        /// </summary>
        public void NotifyDelivered(ResourceType type, int amount, GameObject actor)
        {
            // Only the authority announces deliveries, and only when the amount is positive.
            if (NetworkAuthority.IsAuthority && amount > 0)
            {
                OnResourceDelivered?.Invoke(type, amount, actor);
            }
        }

        /// <summary>자원이 들어갔을 때. 상자 애니메이션처럼 실제 공급에 반응하는 것이 쓴다.</summary>
        public event Action<ResourceType, int, GameObject> OnResourceDelivered;

        public event Action<DeliveryBlockReason, GameObject> OnDeliveryRejected;

        /// <summary>
        /// Falls back to the enum name for any type other than the three listed.
        /// </summary>
        private static string ResourceLabel(ResourceType type)
        {
            switch (type)
            {
                case ResourceType.Stone: return "돌";
                case ResourceType.Sand: return "모래";
                case ResourceType.Wood: return "나무";
                default: return type.ToString();
            }
        }
    }
}

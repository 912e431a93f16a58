/*
 * Lets a player pick up an executed player's corpse and set it down again. With a network session
 * active, the controlling client only sends seat-based requests through StageReplication, and the
 * corpse is attached when replication later calls ApplyReplicatedCorpse. Offline, TryPickUp frees
 * the hands and calls that same method directly. ApplyReplicatedCorpse and ClearForMaintenance
 * keep CarriedCorpse and the corpse's Carrier link in step, and they raise the pick-up and release
 * events.
 */
using System;
using CallaDex.Cart;
using CallaDex.Network;
using CallaDex.Resource;
using UnityEngine;
using UnityEngine.InputSystem;

namespace CallaDex.Player
{
public class PlayerCorpseCarrier : MonoBehaviour
{
    [Tooltip("업힌 시신을 놓을 위치. 비우면 이 오브젝트 기준으로 offset만 적용한다.")]
    [SerializeField] private Transform carrySocket;
    [Tooltip("carrySocket이 없을 때 쓰는 오프셋. 등에 업은 느낌으로 뒤쪽 위에 둔다.")]
    [SerializeField] private Vector3 carryOffset = new Vector3(0f, 0.8f, -0.5f);
    [Tooltip("비우면 같은 오브젝트에서 찾는다. 손을 비울 때 쓴다.")]
    [SerializeField] private PlayerDropController dropController;

    public PlayerCorpse CarriedCorpse { get; private set; }
    public bool IsCarrying => CarriedCorpse != null;
    /// <summary>
    /// Carrying a corpse or a cart locks the hands, and TryPickUp refuses while either is held.
    /// </summary>
    public bool HandsLocked => IsCarrying || TryGetComponent(out PlayerCartCarry cart) && cart.IsCarrying;

    public event Action<PlayerCorpse> OnCorpsePickedUp;
    public event Action<PlayerCorpse> OnCorpseReleased;

    private PlayerDropController DropController
    {
        get { return dropController != null ? dropController : dropController = GetComponent<PlayerDropController>(); }
    }

    public Vector3 CorpsePosition => CarryPosition();

    public bool TryPickUp(PlayerCorpse corpse)
    {
        if (corpse == null || corpse.gameObject == gameObject || HandsLocked
            || TryGetComponent(out PlayerExecutionState state) && state.IsExecuted)
            return false;
        if (!corpse.IsInteractable)
            return false;
        if (NetworkAuthority.IsSessionActive)
        {
            if (!PlayerOwnership.CanControl(this)) return false;
            // Returns true once the request is sent, before anything is attached. Hands are not
            // freed on this path.
            return RequestCorpseCarry(corpse, true);
        }
        if (!TryFreeHands()) return false;
        ApplyReplicatedCorpse(corpse);
        return true;
    }

    public PlayerCorpse ReleaseTo(Vector3 position)
    {
        if (!IsCarrying) return null;
        var result = CarriedCorpse;
        if (NetworkAuthority.IsSessionActive)
        {
            // The position argument is ignored here. The corpse stays carried until replication
            // clears it.
            if (!PlayerOwnership.CanControl(this) || !RequestCorpseCarry(result, false))
                return null;
            return result;
        }
        CarriedCorpse = null;
        result.Detach();
        result.ExecutionState.MoveDownedTo(position);
        OnCorpseReleased?.Invoke(result);
        return result;
    }

    /// <summary>
    /// Resolves a seat from a spawned NetworkPlayer first, otherwise from DedicatedPlayerIdentity
    /// with owner id 0. A negative seat fails the request.
    /// </summary>
    private static bool RequestCorpseCarry(PlayerCorpse corpse, bool take)
    {
        var replication = StageReplication.Current;
        if (replication == null || corpse == null) return false;
        var networkPlayer = corpse.GetComponent<NetworkPlayer>();
        if (networkPlayer != null && networkPlayer.IsSpawned)
        {
            if (networkPlayer.Seat < 0) return false;
            if (take) replication.RequestCarryCorpse(networkPlayer.Seat);
            else replication.RequestDropCorpse(networkPlayer.Seat, networkPlayer.OriginalOwnerClientId);
            return true;
        }
        var identity = corpse.GetComponent<DedicatedPlayerIdentity>();
        if (identity == null || identity.Seat < 0) return false;
        if (take) replication.RequestCarryCorpse(identity.Seat);
        else replication.RequestDropCorpse(identity.Seat, 0);
        return true;
    }

    public PlayerCorpse Release()
    {
        // Offline, an invalid drop spot returns null and the corpse stays carried. In a session
        // this check is skipped.
        if (!NetworkAuthority.IsSessionActive && IsCarrying && !CarriedCorpse.ExecutionState.CanReleaseDownedAt(transform.position))
            return null;
        var corpse = ReleaseTo(transform.position);
        if (corpse != null && !NetworkAuthority.IsSessionActive) corpse.ExecutionState.PlaceDownedOnGround(transform.position);
        return corpse;
    }

    public void ApplyReplicatedCorpse(PlayerCorpse corpse)
    {
        // Skips repeated replication of the same corpse so events do not fire twice.
        if (corpse == CarriedCorpse) return;
        // Clears first so the previous corpse is released even if the new one is rejected. Passing
        // null therefore just drops the current corpse.
        ClearForMaintenance();
        if (corpse == null || corpse.gameObject == gameObject || !corpse.ExecutionState.IsExecuted || corpse.IsStored)
            return;
        // Takes the corpse from any other carrier so two players never hold it at once.
        corpse.Carrier?.ClearForMaintenance();
        CarriedCorpse = corpse;
        corpse.AttachTo(this);
        corpse.ExecutionState.MoveDownedTo(CarryPosition());
        OnCorpsePickedUp?.Invoke(corpse);
    }

    public void ClearForMaintenance()
    {
        if (CarriedCorpse == null) return;
        var corpse = CarriedCorpse;
        CarriedCorpse = null;
        // Detaches only if the corpse still points here, so a corpse already taken by someone else
        // stays with them.
        if (corpse.Carrier == this) corpse.Detach();
        OnCorpseReleased?.Invoke(corpse);
    }

    private Vector3 CarryPosition()
    {
        if (carrySocket != null)
        {
            return carrySocket.position;
        }

        // For example, the default offset (0, 0.8, -0.5) with no rotation at (10, 0, 10) gives
        // (10, 0.8, 9.5). The offset turns with the player.
        return transform.position + transform.rotation * carryOffset;
    }

    public bool TryFreeHands()
    {
        // Any one of these held items means the hands must be emptied before carrying.
        bool hasOtherHandItem = BombCarryService.IsHolding(gameObject)
            || (TryGetComponent(out PlayerCarry playerCarry) && !playerCarry.IsEmpty)
            || (TryGetComponent(out ResourceGatherer gatherer) && gatherer.HeldTool != ToolType.None)
            || (TryGetComponent(out PlayerRoadTileCarry roadCarry) && roadCarry.HasRoadTile)
            || (TryGetComponent(out PlayerLootCarry lootCarry) && !lootCarry.IsEmpty);
        if (!hasOtherHandItem)
            return true;

        var drop = DropController;
        if (drop == null)
        {
            Debug.LogWarning("PlayerCorpseCarrier: 소지품을 내려놓을 수 없어 시신 운반을 거절한다.", this);
            return false;
        }

        // Pickup fails if dropping everything fails.
        return drop.TryDropAllHeld();
    }

    private void OnDestroy()
    {
        // Detaches the corpse and raises the release event so listeners are not left with a
        // destroyed carrier.
        ClearForMaintenance();
    }
}
}

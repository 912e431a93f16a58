/*
 * Lets a player lay a carried, downed teammate on the cart to start a revival run by
 * RevivalCartManager, or take the body back out. Interact only sends requests to the manager. The
 * cart's own fields change in the manager's started, cancelled and completed handlers. Those
 * handlers seat the corpse, drive the coffin motion and smoke, hand the body back, or move the
 * revived player. The component binds to the manager when enabled, retries in LateUpdate while
 * unbound, and unbinds when disabled. It tracks three things separately: the corpse it holds, the
 * corpse its visuals show, and one pending take-out request.
 */
using CallaDex.Core;
using CallaDex.Interaction;
using CallaDex.Network;
using CallaDex.Player;
using CallaDex.Stage;
using UnityEngine;

namespace CallaDex.Cart
{
    /// <summary>
    /// 소생 수레. 쓰러진 동료를 눕혀 싣고 소생 타이머를 돌린다.
    ///
    /// - 시신을 든 플레이어가 누르면(Interact) 매니저에 안치를 요청한다.
    /// - 빈손으로 누르면 소생 중인 시신을 꺼내 다시 든다.
    /// - 다른 경로로 소생이 시작되면 시신에 가장 가까운 수레가 시신을 싣는다.
    ///
    /// 관 연출과 소생 연기는 ReviveCoffinMotion과 ReviveCoffinSmoke가 맡는다.
    /// </summary>
    public class ReviveCart : MonoBehaviour, IInteractable
    {
        [Tooltip("소생 타이머와 부활을 담당하는 매니저. 비우면 씬에서 찾는다.")]
        [SerializeField] private RevivalCartManager revivalCartManager;
        [Tooltip("시신을 안치할 위치. 비우면 이 오브젝트 위치를 쓴다.")]
        [SerializeField] private Transform corpseSlot;
        [Tooltip("부활한 플레이어가 설 위치. 비우면 수레 옆으로 밀어낸다.")]
        [SerializeField] private Transform reviveSpawn;
        [Tooltip("reviveSpawn이 없을 때 수레 기준 오프셋.")]
        [SerializeField] private Vector3 reviveSpawnOffset = new Vector3(1.5f, 0f, 0f);

        /// <summary>
        /// This is assigned only in HandleRevivalStarted and cleared on cancel or completion.
        /// IsReviving and the prompt text both read it.
        /// </summary>
        private PlayerCorpse heldCorpse;

        /// <summary>바인드한 매니저. 소생 이벤트는 이 인스턴스에서만 구독한다.</summary>
        private RevivalCartManager boundManager;

        /// <summary>
        /// This is created fresh on every enable and disposed on every disable.
        /// </summary>
        private ReviveCoffinMotion coffinMotion;
        private PlayerCorpse presentedCorpse;
        /// <summary>
        /// This is the simulation time of the last presentation change. The coffin motion receives
        /// the time elapsed since then.
        /// </summary>
        private double revivalVisualStartedAt;
        /// <summary>
        /// This is the unscaled time before which LateUpdate skips its corpse scan.
        /// </summary>
        private float nextPresentationLookup;
        private ReviveCoffinSmoke revivalSmoke;
        /// <summary>
        /// -1 means none. The id survives when LateUpdate drops the visuals, so a later completion
        /// for that player can still clear up and burst smoke.
        /// </summary>
        private int presentedPlayerId = -1;

        public PlayerCorpse HeldCorpse
        {
            get { return heldCorpse; }
        }

        public bool IsReviving
        {
            get { return heldCorpse != null; }
        }

        public event System.Action<PlayerCorpse> OnCorpsePlaced;
        public event System.Action<PlayerCorpse> OnCorpseRemoved;
        public event System.Action<PlayerCorpse> OnPlayerRevived;

        public Transform Transform
        {
            get { return transform; }
        }

        public string InteractionPrompt
        {
            get { return heldCorpse == null ? "쓰러진 동료 안치" : "쓰러진 동료 꺼내기"; }
        }

        public bool IsInteractable
        {
            get { return true; }
        }

        private Vector3 CorpsePosition
        {
            get { return corpseSlot != null ? corpseSlot.position : transform.position; }
        }

        public Vector3 StoragePosition
        {
            get { return CorpsePosition; }
        }

        private Vector3 RevivePosition
        {
            get
            {
                if (reviveSpawn != null)
                {
                    return reviveSpawn.position;
                }

                // The offset turns with the cart. The default (1.5, 0, 0) on a cart yawed 90°
                // becomes (0, 0, -1.5) in world space, which is still the cart's right side.
                return transform.position + transform.rotation * reviveSpawnOffset;
            }
        }

        private RevivalCartManager Manager
        {
            get
            {
                if (revivalCartManager == null)
                {
                    // This is looked up lazily and cached in the serialized field. It is searched
                    // again on every access while still null.
                    revivalCartManager = FindAnyObjectByType<RevivalCartManager>();
                }

                return revivalCartManager;
            }
        }

        private void OnEnable()
        {
            // Order: attach the coffin visual, build a new motion object, ensure smoke, then bind
            // to the manager.
            ReviveCartCoffinVisual.EnsureAttached(transform);
            coffinMotion = new ReviveCoffinMotion(transform);
            revivalSmoke = ReviveCoffinSmoke.EnsureAttached(transform);
            BindManagerIfAvailable();
        }

        private void BindManagerIfAvailable()
        {
            // An already bound manager returns early, which keeps the handlers from being
            // subscribed twice.
            if (boundManager != null)
            {
                return;
            }

            boundManager = Manager;
            if (boundManager == null)
            {
                // The warning appears once per component, because the flag is never reset.
                if (!managerWarningLogged)
                {
                    Debug.LogWarning("ReviveCart: RevivalCartManager를 찾지 못해 소생을 진행할 수 없다.", this);
                    managerWarningLogged = true;
                }

                return;
            }

            boundManager.OnRevivalStarted += HandleRevivalStarted;
            boundManager.OnRevivalCancelled += HandleRevivalCancelled;
            boundManager.OnRevivalCompleted += HandleRevivalCompleted;

            // 매니저가 뒤늦게 바인드될 수 있다. 이미 실린 시신이 있으면 표현을 맞춰 둔다.
            if (heldCorpse != null)
            {
                PresentCorpse(heldCorpse);
            }
        }

        private void OnDisable()
        {
            if (boundManager != null)
            {
                boundManager.OnRevivalStarted -= HandleRevivalStarted;
                boundManager.OnRevivalCancelled -= HandleRevivalCancelled;
                boundManager.OnRevivalCompleted -= HandleRevivalCompleted;
                // Clearing the reference lets the next OnEnable bind and subscribe again.
                // heldCorpse is kept across a disable.
                boundManager = null;
            }

            coffinMotion?.Dispose();
            coffinMotion = null;
            presentedCorpse = null;
            presentedPlayerId = -1;
            ClearPendingTakeOut();
            revivalSmoke?.Clear();
        }

        private void LateUpdate()
        {
            // This expiry check runs before the Advancing gate, so a pending take-out still
            // expires while the simulation is paused.
            if (pendingTakeOutCarrier != null && Time.unscaledTime >= pendingTakeOutExpiresAt)
            {
                ClearPendingTakeOut();
            }

            if (!SimulationTime.Advancing)
            {
                return;
            }

            // 바인드 시점과 소생 시작 시점의 순서가 뒤집히면 이벤트를 놓친다.
            if (boundManager == null)
            {
                // While unbound, this retries every advancing frame, so events are caught once a
                // manager appears.
                BindManagerIfAvailable();
            }

            // 보여 주던 시신이 더 이상 쓰러져 있지 않거나 꺼졌으면 표현을 내린다.
            if (presentedCorpse != null
                && (!presentedCorpse.ExecutionState.IsExecuted
                    || !presentedCorpse.gameObject.activeInHierarchy))
            {
                PresentCorpse(null);
            }

            // 소생 중인 시신을 찾아 표현을 되잇는다(HandleRevivalStarted가 다시 불려도 무해하다).
            if (presentedCorpse == null
                && boundManager != null
                && Time.unscaledTime >= nextPresentationLookup)
            {
                // The scene scan runs at most every 0.25 s of unscaled time.
                nextPresentationLookup = Time.unscaledTime + 0.25f;
                PlayerCorpse[] all = FindObjectsByType<PlayerCorpse>();
                for (int i = 0; i < all.Length; i++)
                {
                    PlayerCorpse c = all[i];
                    // Each corpse that is downed and has an active revival goes through
                    // HandleRevivalStarted, which decides whether this cart takes it.
                    if (c.ExecutionState.IsExecuted && boundManager.IsReviving(c.ExecutionState.PlayerId))
                    {
                        HandleRevivalStarted(c.ExecutionState.PlayerId);
                    }
                }
            }

            // 보류된 꺼내기는 유한하게 기다린다.
            if (pendingTakeOutCarrier != null && Time.unscaledTime >= pendingTakeOutExpiresAt)
            {
                ClearPendingTakeOut();
            }

            // The motion steps by simulation delta and receives the time elapsed since the last
            // presentation change.
            coffinMotion?.Advance(SimulationTime.deltaTime, SimulationTime.timeAsDouble - revivalVisualStartedAt);
        }

        private void PresentCorpse(PlayerCorpse corpse)
        {
            // Presenting the same corpse again does not restart the elapsed time.
            if (presentedCorpse == corpse)
            {
                return;
            }

            presentedCorpse = corpse;
            // 시신이 실릴 때만 id를 잡는다. 비울 때는 ClearPresentation이 id를 지운다.
            if (corpse != null)
            {
                presentedPlayerId = corpse.ExecutionState.PlayerId;
            }
            // Showing a corpse and clearing one both restart the elapsed time.
            revivalVisualStartedAt = SimulationTime.timeAsDouble;
            coffinMotion?.SetOccupant(corpse != null ? corpse.transform : null);
        }

        private void HandleRevivalStarted(int playerId)
        {
            // 이미 실린 시신이면 표현만 건다. 보여 주기는 멱등이다.
            if (heldCorpse != null && heldCorpse.ExecutionState.PlayerId == playerId)
            {
                PresentCorpse(heldCorpse);
                return;
            }

            // 한 수레에 시신은 하나다. 시신에 가장 가까운 수레가 싣는다.
            PlayerCorpse[] all = FindObjectsByType<PlayerCorpse>();
            for (int i = 0; i < all.Length; i++)
            {
                PlayerCorpse c = all[i];
                if (c.ExecutionState.PlayerId != playerId || !c.ExecutionState.IsExecuted)
                {
                    continue;
                }

                // 가까운 수레 하나만 안치한다.
                ReviveCart nearest = this;
                // The search starts from this cart, so another cart wins only when it is strictly
                // closer to the corpse.
                float nearestSq = (transform.position - c.transform.position).sqrMagnitude;
                ReviveCart[] carts = FindObjectsByType<ReviveCart>();
                for (int k = 0; k < carts.Length; k++)
                {
                    float sq = (carts[k].transform.position - c.transform.position).sqrMagnitude;
                    if (sq < nearestSq)
                    {
                        nearestSq = sq;
                        nearest = carts[k];
                    }
                }

                // A cart that is not the nearest, or that already holds a corpse, leaves this one
                // alone.
                if (nearest != this || heldCorpse != null)
                {
                    return;
                }

                heldCorpse = c;
                // 시신을 보관물로 표시한다. 소생이 끝나거나 취소되면 SetStored(false)로 되돌린다.
                c.SetStored(true);
                // This seats the body only when the coffin instance exists. Without it, the body
                // stays where it is.
                ReviveCartCoffinVisual.SeatCorpse(c, transform);
                PresentCorpse(c);
                OnCorpsePlaced?.Invoke(c);
                return;
            }
        }

        private void HandleRevivalCancelled(int playerId)
        {
            // Only the cart holding this player's corpse releases it. Other carts just clear any
            // pending request and visuals.
            if (heldCorpse != null && heldCorpse.ExecutionState.PlayerId == playerId)
            {
                PlayerCorpse corpse = heldCorpse;
                heldCorpse = null;

                // 보관물 표시를 되돌려 시신을 플레이어에게 넘긴다.
                corpse.SetStored(false);
                corpse.Carrier?.ClearForMaintenance();
                OnCorpseRemoved?.Invoke(corpse);

                // 꺼내기를 요청한 사람에게 시신을 다시 들려 준다. 스테이지가 진행 중이 아니면
                // 넘기지 않는다.
                StageManager stage = FindAnyObjectByType<StageManager>();

                // The body is handed back only to the carrier who asked to take out this same
                // player, and only if no StageManager exists or the stage is in progress.
                if (pendingTakeOutPlayerId == playerId
                    && pendingTakeOutCarrier != null
                    && (stage == null || stage.CurrentState == StageStateType.InProgress))
                {
                    pendingTakeOutCarrier.TryPickUp(corpse);
                }
            }

            if (pendingTakeOutPlayerId == playerId)
            {
                ClearPendingTakeOut();
            }

            ClearPresentation(playerId);
        }

        /// <summary>이 플레이어의 시신을 보여 주고 있으면 표현을 지운다.</summary>
        private void ClearPresentation(int playerId)
        {
            if (presentedPlayerId != playerId)
            {
                return;
            }

            presentedPlayerId = -1;
            PresentCorpse(null);
        }

        /// <summary>
        /// 소생이 끝났다. 시신을 풀고 플레이어를 부활 위치로 옮긴다.
        /// </summary>
        private void HandleRevivalCompleted(int playerId)
        {
            // The held corpse comes first. Otherwise the presented corpse with the same id is
            // used.
            PlayerCorpse corpse = heldCorpse != null && heldCorpse.ExecutionState.PlayerId == playerId
                ? heldCorpse
                : presentedCorpse != null && presentedCorpse.ExecutionState.PlayerId == playerId
                    ? presentedCorpse
                    : null;
            // With no matching corpse, the handler continues only if the visuals still carry this
            // id, so it can clear them and burst smoke.
            if (corpse == null && presentedPlayerId != playerId)
            {
                return;
            }

            if (heldCorpse == corpse)
            {
                heldCorpse = null;
            }

            if (corpse != null)
            {
                corpse.SetStored(false);
                corpse.Carrier?.ClearForMaintenance();
                MovePlayerToRevivePosition(corpse.ExecutionState);
                OnPlayerRevived?.Invoke(corpse);
            }

            if (pendingTakeOutPlayerId == playerId)
            {
                ClearPendingTakeOut();
            }

            ClearPresentation(playerId);
            // Smoke bursts even when no corpse object was found.
            revivalSmoke?.Burst();
        }

        private void MovePlayerToRevivePosition(PlayerExecutionState state)
        {
            if (state == null)
            {
                return;
            }

            // A spawned networked player is moved only on the server, facing the cart's yaw.
            // Clients return without touching the position.
            NetworkPlayer network = state.GetComponent<NetworkPlayer>();
            if (network != null && network.IsSpawned)
            {
                if (network.IsServer)
                {
                    network.ServerMoveTo(RevivePosition, transform.eulerAngles.y);
                }

                return;
            }

            // A player who is still downed is revived directly at the spawn point.
            if (state.IsExecuted)
            {
                state.ReviveAt(RevivePosition);
                return;
            }

            // An enabled CharacterController can override a direct transform write, so it is
            // switched off around the move and re-enabled only if it was on before.
            CharacterController controller = state.GetComponent<CharacterController>();
            bool wasEnabled = controller != null && controller.enabled;
            if (wasEnabled)
            {
                controller.enabled = false;
            }

            state.transform.position = RevivePosition;

            if (wasEnabled)
            {
                controller.enabled = true;
            }

            state.GetComponent<PlayerMovement>()?.Teleport(RevivePosition);
        }

        /// <summary>
        /// The pending take-out is the carrier waiting for the cancel event, that carrier's player
        /// id (-1 when none), and an expiry time in unscaled seconds.
        /// </summary>
        private PlayerCorpseCarrier pendingTakeOutCarrier;
        private int pendingTakeOutPlayerId = -1;
        private double pendingTakeOutExpiresAt;
        private bool managerWarningLogged;

        private void ClearPendingTakeOut()
        {
            pendingTakeOutCarrier = null;
            pendingTakeOutPlayerId = -1;
            pendingTakeOutExpiresAt = 0d;
        }

        /// <summary>
        /// This cancels the held corpse through the same handler as a manager cancel, so a pending
        /// requester may receive the body. It then clears the visuals, the pending request and the
        /// smoke.
        /// </summary>
        public void PrepareForMaintenance()
        {
            if (heldCorpse != null)
            {
                HandleRevivalCancelled(heldCorpse.ExecutionState.PlayerId);
            }

            ClearPresentation(presentedPlayerId);
            ClearPendingTakeOut();
            revivalSmoke?.Clear();
        }

        /// <summary>
        /// The carrier is searched for among the actor's parents. Empty hands take out, carrying
        /// hands place, and an actor without a carrier gets false.
        /// </summary>
        public bool Interact(GameObject actor)
        {
            if (actor == null)
            {
                return false;
            }

            PlayerCorpseCarrier carrier = actor.GetComponentInParent<PlayerCorpseCarrier>();
            if (carrier == null)
            {
                return false;
            }

            if (!carrier.IsCarrying)
            {
                return TryTakeOut(carrier);
            }

            return TryPlace(carrier);
        }

        private bool TryPlace(PlayerCorpseCarrier carrier)
        {
            // One corpse per cart: a cart already holding a corpse refuses.
            if (heldCorpse != null)
            {
                return false;
            }

            RevivalCartManager manager = Manager;
            if (manager == null)
            {
                return false;
            }

            PlayerCorpse corpse = carrier.CarriedCorpse;
            // Only a corpse that is still downed can be placed.
            if (corpse == null || !corpse.ExecutionState.IsExecuted)
            {
                return false;
            }

            // In a session, a client sends only the player id. Offline, the body is first released
            // at the slot and then registered with the manager.
            if (NetworkAuthority.IsSessionActive)
            {
                if (!NetworkAuthority.IsAuthority)
                {
                    return manager.PlaceBody(corpse.ExecutionState.PlayerId);
                }

                // 놓기 명령에는 수레가 함께 간다.
                return manager.TryPlaceBodyFromCart(carrier, corpse, this);
            }

            PlayerCorpse placed = carrier.ReleaseTo(CorpsePosition);
            if (placed == null)
            {
                return false;
            }

            if (manager.PlaceBody(placed.ExecutionState.PlayerId))
            {
                return true;
            }

            // 안치가 거부되면 시신을 다시 든다.
            carrier.TryPickUp(placed);

            return false;
        }

        private bool TryTakeOut(PlayerCorpseCarrier carrier)
        {
            if (heldCorpse == null)
            {
                return false;
            }

            PlayerCorpse corpse = heldCorpse;
            RevivalCartManager manager = Manager;
            // Take-out needs an active revival for this player and no other pending request, so
            // only one request runs at a time.
            if (manager == null || !manager.IsReviving(corpse.ExecutionState.PlayerId)
                || pendingTakeOutCarrier != null)
            {
                return false;
            }

            // 매니저가 시신을 내리면 취소 이벤트에서 이 사람에게 시신을 다시 들려 준다.
            // 응답이 없으면 5초 뒤 보류를 푼다.
            pendingTakeOutCarrier = carrier;
            pendingTakeOutPlayerId = corpse.ExecutionState.PlayerId;
            pendingTakeOutExpiresAt = Time.unscaledTime + 5d;
            // On success the hand-back happens later, in HandleRevivalCancelled. On refusal the
            // pending request is cleared at once.
            if (manager.RemoveBody(pendingTakeOutPlayerId))
            {
                return true;
            }

            ClearPendingTakeOut();
            return false;
        }
    }
}

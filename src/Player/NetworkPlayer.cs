/*
 * Keeps one player's shared state in network variables. Most of it is server-written; animation
 * and push input are owner-written. Session events and each server Update publish life state, held
 * resource, inventory counts, pending cart and corpse-carrier seat; clients apply those values to
 * local components and copy them into the session's PlayerInfo through SyncLocalMirror. Owner
 * input reaches the server through RPCs, and QA launches use epoch-checked variants. The downed
 * body holds the seat of the player carrying it, and LateUpdate re-applies or releases that link
 * every frame. OnNetworkSpawn binds all handlers in a set order, and despawn and destroy undo
 * them.
 */
using Unity.Netcode;
using Unity.Collections;
using UnityEngine;
using CallaDex.Core;
using CallaDex.Cart;
using CallaDex.Cosmetics;
using CallaDex.Combat;
using CallaDex.Items;
using CallaDex.Resource;
using CallaDex.Network;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using CallaDex.BattleRules.Runtime;
using CallaDex.QA.Runtime;
using CallaDex.Stage;

namespace CallaDex.Player
{
    /// <summary>
    /// Supplies server-owned seat input to the ordinary <see cref="PlayerCarry"/> authority.
    /// It does not create pickups or own session/resource decisions.
    /// </summary>
    [RequireComponent(typeof(NetworkObject))]
    public sealed partial class NetworkPlayer : NetworkBehaviour
    {
        /// <summary>
        /// Cart id held while still awaiting purchase, or -1. The server writes it in
        /// SyncPendingCart, and clients use it to build their own carrier replica.
        /// </summary>
        private readonly NetworkVariable<int> pendingCart = new NetworkVariable<int>(-1, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);
        /// <summary>
        /// Upgrade id of a held upgrade part, or -1 when the carrier holds none or the part has no
        /// source.
        /// </summary>
        private readonly NetworkVariable<int> pendingUpgrade = new NetworkVariable<int>(-1, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);
        /// <summary>
        /// Lives on the carried body, not on the carrier, so finding what a carrier holds means
        /// scanning every player for a body whose value equals the carrier's seat.
        /// </summary>
        private readonly NetworkVariable<int> corpseCarrierSeat = new NetworkVariable<int>(NoResource, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);
        /// <summary>
        /// Worn outfit as slot item ids joined with '|' in fixed slot order. It must fit in 128
        /// bytes or PushOutfit cannot publish it.
        /// </summary>
        private readonly NetworkVariable<FixedString128Bytes> outfit = new NetworkVariable<FixedString128Bytes>(default, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);
        /// <summary>
        /// Sprint life stamped with run and attempt ids, so a value left over from an earlier
        /// attempt can be told apart and ignored.
        /// </summary>
        private readonly NetworkVariable<SprintLifeReplica> sprintLife = new NetworkVariable<SprintLifeReplica>(default, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);

        private PlayerCartCarry cartCarrier;

        /// <summary>
        /// Encode writes exactly this many fields and Decode rejects any other count, so changing
        /// it changes the packed outfit format on both sides.
        /// </summary>
        private const int OutfitSlotCount = 3;
        private const char OutfitSeparator = '|';
        private const float CostumeShopReach = 4f;
        private PlayerCosmetics cosmetics;
        /// <summary>
        /// Callback for the owner's single in-flight outfit request. While it is non-null, further
        /// requests are refused until the server result RPC or despawn clears it.
        /// </summary>
        private System.Action<bool> outfitRequest;

        /// <summary>
        /// Raised when the sprint replica or the current attempt changes; UpdateSprintLife clears
        /// it once the session mirror has been refreshed.
        /// </summary>
        private bool sprintLifeMirrorPending;
        /// <summary>
        /// Last run and attempt ids this client saw, used to notice that a new attempt began.
        /// </summary>
        private uint sprintMirrorRun;
        private uint sprintMirrorAttempt;

        /// <summary>
        /// Shared "none" value (-1) for resource, cart, upgrade, loot item and corpse-carrier seat
        /// fields.
        /// </summary>
        private const int NoResource = -1;
        public const int NotGathering = -1;

        /// <summary>
        /// The tooltip describes the carry component that receives the seat number; when left
        /// empty, Awake looks it up on the same object.
        /// </summary>
        [Tooltip("좌석 번호를 넘겨줄 소지 컴포넌트. 비우면 같은 오브젝트에서 찾는다.")]
        [SerializeField]
        private PlayerCarry carry;
        private PlayerSessionManager session;
        private PlayerEmote emote;
        private PlayerLocomotionAnimator locomotion;
        private ResourceGatherer gatherer;
        /// <summary>
        /// True only after this object added a PlayerInfo to the session, so despawn removes a seat
        /// it actually registered.
        /// </summary>
        private bool registeredInSession;
        private PlayerFoxMove foxMove;

        /// <summary>
        /// Called at spawn and every Update. The server publishes the carrier's upgrade and
        /// pending-cart ids and returns. A client turns those ids into a local carrier replica.
        /// </summary>
        private void SyncPendingCart()
        {
            // Found lazily because the component may be missing at spawn and added later.
            if (cartCarrier == null)
                cartCarrier = GetComponent<PlayerCartCarry>();
            if (IsServer)
            {
                // An upgrade part with no source publishes -1, the same as holding nothing.
                pendingUpgrade.Value = cartCarrier != null
                                       && cartCarrier.IsUpgradePart
                                       && cartCarrier.UpgradeSource != null
                    ? (int)cartCarrier.UpgradeSource.UpgradeId
                    : NoResource;
                // A cart counts here only while it is carried and still awaiting purchase; a
                // bought cart or empty hands publishes -1.
                pendingCart.Value = cartCarrier != null && cartCarrier.IsCarrying && cartCarrier.IsPendingPurchase
                    ? (int)cartCarrier.Held : NoResource;
                return;
            }
            // The carrier is server-owned (cart held ⇒ nothing else in hand), so the replica
            // must create its own or the visible mesh has nothing to apply.
            if ((pendingCart.Value >= 0 || pendingUpgrade.Value >= 0)
                && cartCarrier == null)
                cartCarrier = gameObject.AddComponent<PlayerCartCarry>();
            // With both ids at -1 and no carrier on this client, there is nothing to apply.
            if (cartCarrier == null)
                return;
            // Prefers the game manager's cart roster catalog and falls back to the first purchase
            // stand in the scene; either may yield null, which is passed on as is.
            var catalog = GameManager.Instance != null ? GameManager.Instance.CartRoster?.Catalog
                : Object.FindAnyObjectByType<CallaDex.Cart.CartPurchaseStand>()?.ShopCatalog;
            // Both values are applied on every call, -1 included, so the replica follows each
            // change without its own change handler.
            cartCarrier.ApplyPendingReplica(pendingCart.Value, catalog);
            cartCarrier.ApplyUpgradeReplica(pendingUpgrade.Value);
        }

        /// <summary>Seat of the player carrying this downed body, or <see cref="NoResource"/> (-1).</summary>
        public int CorpseCarrierSeat => corpseCarrierSeat.Value;

        /// <summary>
        /// Subscribes, then syncs at once, so a carrier seat that arrived with the spawn is applied
        /// without waiting for a change event.
        /// </summary>
        private void BindCorpseReplication()
        {
            corpseCarrierSeat.OnValueChanged += HandleCorpseCarrierChanged;
            SyncCorpseCarrier();
        }

        /// <summary>
        /// Clears both roles this object can play: the carrier link on this body, and this player's
        /// own corpse-carrier component.
        /// </summary>
        private void UnbindCorpseReplication()
        {
            corpseCarrierSeat.OnValueChanged -= HandleCorpseCarrierChanged;
            GetComponent<PlayerCorpse>()?.Carrier?.ClearForMaintenance();
            GetComponent<PlayerCorpseCarrier>()?.ClearForMaintenance();
        }

        private void HandleCorpseCarrierChanged(int previous, int current) => SyncCorpseCarrier();

        /// <summary>
        /// Runs on spawn, on seat change, after carry or release, and every LateUpdate. On the
        /// server it first ends a carry that is no longer valid. On every peer it then either
        /// clears the body's carrier link or hands the body to the carrier's component.
        /// </summary>
        private void SyncCorpseCarrier()
        {
            PlayerCorpse corpse = GetComponent<PlayerCorpse>();
            if (corpse == null)
                return;

            // Null when the seat is -1 or no spawned player has that seat.
            NetworkPlayer carrier = FindCorpsePlayer(corpseCarrierSeat.Value);
            if (IsServer && corpseCarrierSeat.Value >= 0)
            {
                // The carry ends if the body revived, was put in storage, or the carrier despawned
                // or went down. The release writes -1, which fires the change handler again and
                // clears the link.
                if (IsAlive || corpse.IsStored || carrier == null || !carrier.IsAlive)
                {
                    ServerReleaseCorpse();
                    return;
                }
            }

            // A living body or no carrier seat means nothing should hold this body on this peer.
            if (IsAlive || corpseCarrierSeat.Value < 0)
            {
                corpse.Carrier?.ClearForMaintenance();
                return;
            }
            // Downed state, spawn pose and owner can arrive in different spawn messages.
            if (carrier == null || !carrier.IsAlive || !corpse.ExecutionState.IsExecuted)
                return;
            carrier.GetComponent<PlayerCorpseCarrier>()?.ApplyReplicatedCorpse(corpse);
        }

        /// <summary>
        /// Linear scan over the registered players; returns the first spawned one whose seat
        /// matches.
        /// </summary>
        private static NetworkPlayer FindCorpsePlayer(int playerSeat)
        {
            if (playerSeat < 0) return null;
            foreach (NetworkPlayer player in SceneObjects<NetworkPlayer>.Active)
            {
                if (player.IsSpawned && player.Seat == playerSeat)
                    return player;
            }
            return null;
        }

        /// <summary>Server-owned validated pickup of a downed body by an alive, nearby player
        /// whose hands and cart are free.</summary>
        public bool ServerTryCarryCorpse(NetworkPlayer actor)
        {
            // Each condition must hold. The call runs on the server; this body is spawned and
            // down; the actor is another spawned, seated, living player with a corpse-carrier
            // component; the corpse exists and is interactable; no one carries it yet.
            PlayerCorpse corpse = GetComponent<PlayerCorpse>();
            PlayerCorpseCarrier carrier = actor != null ? actor.GetComponent<PlayerCorpseCarrier>() : null;
            if (!IsServer || !IsSpawned || IsAlive || actor == null || actor == this
                || !actor.IsSpawned || actor.Seat < 0 || !actor.IsAlive || carrier == null
                || corpse == null || !corpse.IsInteractable || corpseCarrierSeat.Value >= 0)
                return false;
            // A player pushing or holding a cart cannot also pick up a body.
            PlayerCartCarry actorCart = actor.GetComponent<PlayerCartCarry>();
            if (actorCart != null && actorCart.IsCarrying)
                return false;

            // A rescue handoff is already walking this body upward — refuse so the two
            // mutators cannot race this tick. The cart only touches it on release.
            RevivalCartManager rescue = Object.FindAnyObjectByType<RevivalCartManager>();
            if (rescue != null && rescue.IsReviving(Seat))
                return false;
            // Height is ignored. A squared horizontal distance over 9 (more than 3 units) fails: 2
            // across and 2 along gives 8 and passes, 3 and 1 gives 10 and fails. NaN or infinite
            // positions also fail.
            Vector3 sepDelta = transform.position - actor.transform.position;
            sepDelta.y = 0f;
            if (!float.IsFinite(sepDelta.sqrMagnitude) || sepDelta.sqrMagnitude > 9f) return false;
            // One carrier may hold only one body.
            foreach (NetworkPlayer alreadyCarrying
                     in Object.FindObjectsByType<NetworkPlayer>(FindObjectsSortMode.None))
            {
                if (alreadyCarrying.IsSpawned && alreadyCarrying.CorpseCarrierSeat == actor.Seat)
                    return false;
            }
            // Freeing hands comes last, so every failed check returns before anything in the
            // actor's hands is touched.
            if (!carrier.TryFreeHands())
                return false;
            // Syncing right after the write applies the carry on the server this frame instead of
            // at the next LateUpdate.
            corpseCarrierSeat.Value = actor.Seat;
            SyncCorpseCarrier();
            return true;
        }

        /// <summary>Carrier-only manual drop; final rescue release remains elsewhere.</summary>
        public bool ServerTryDropCorpse(NetworkPlayer actor)
        {
            // Only the player whose seat is recorded as carrier may drop the body.
            if (!IsServer || !IsSpawned || actor == null || !actor.IsSpawned || actor.Seat < 0
                || corpseCarrierSeat.Value != actor.Seat)
                return false;
            PlayerExecutionState execution = GetComponent<PlayerExecutionState>();
            // The drop point is the carrier's position, and the execution state decides whether
            // the body may be released there.
            if (execution == null || !execution.CanReleaseDownedAt(actor.transform.position))
                return false;
            ServerReleaseCorpse();
            return true;
        }

        /// <summary>Moves only a body already carried by this actor into persistent cold storage.</summary>
        public bool ServerTryStoreCorpse(NetworkPlayer actor, Vector3 storagePosition)
        {
            PlayerCorpse corpse = GetComponent<PlayerCorpse>();
            // Besides the carry checks, the body must be executed and not already stored, the
            // actor must be its current carrier, and the storage position must be finite.
            if (!IsServer || !IsSpawned || actor == null || !actor.IsSpawned || !actor.IsAlive
                || actor == this || actor.Seat < 0 || IsAlive || corpse == null
                || !corpse.ExecutionState.IsExecuted || corpse.IsStored
                || corpseCarrierSeat.Value != actor.Seat
                || !float.IsFinite(storagePosition.sqrMagnitude))
                return false;

            // Clears the carrier seat and the carrier link before moving the body, so nothing
            // keeps pulling it back toward the carrier once it is in storage.
            corpseCarrierSeat.Value = NoResource;
            corpse.SetStored(true);
            corpse.ExecutionState.MoveDownedTo(storagePosition);
            corpse.Carrier?.ClearForMaintenance();
            return true;
        }

        /// <summary>
        /// Calling this on a body nobody carries just writes -1 again and clears any carrier link.
        /// </summary>
        private void ServerReleaseCorpse()
        {
            if (!IsServer || !IsSpawned) return;
            // Read before the overwrite, because the re-anchor below depends on whether a carry
            // actually ended.
            bool wasCarried = corpseCarrierSeat.Value >= 0;
            corpseCarrierSeat.Value = NoResource;
            PlayerCorpse corpse = GetComponent<PlayerCorpse>();
            if (corpse != null && corpse.Carrier != null)
                corpse.Carrier.ClearForMaintenance();
            // Re-anchor movement validation only for a body that was actually carried.
            if (wasCarried)
            {
                ValidatedPlayerTransform movement = GetComponent<ValidatedPlayerTransform>();
                // Re-anchors server movement validation at where the body was dropped, not at the
                // pose it had before it was carried.
                if (movement != null) movement.ServerRelocate(transform.position);
            }
        }

        /// <summary>
        /// Server side of a life-state update. A revived player releases its own body; a player who
        /// went down releases any body it was carrying, found by scanning for bodies whose carrier
        /// seat equals this seat.
        /// </summary>
        private void SyncCorpseLifeState(PlayerInfo info)
        {
            if (info.LifeState == PlayerLifeState.Alive)
            {
                ServerReleaseCorpse();
                return;
            }
            int playerSeat = Seat;
            if (playerSeat < 0) return;
            foreach (NetworkPlayer player in Object.FindObjectsByType<NetworkPlayer>(FindObjectsSortMode.None))
            {
                if (player.IsSpawned && player.CorpseCarrierSeat == playerSeat)
                    player.ServerReleaseCorpse();
            }
        }

        /// <summary>
        /// Makes sure the cosmetics component exists. The server publishes the outfit now and again
        /// on every cosmetics change. Clients apply the current replicated outfit and then follow
        /// its changes.
        /// </summary>
        private void SpawnCosmetics()
        {
            if (!TryGetComponent(out cosmetics))
                cosmetics = gameObject.AddComponent<PlayerCosmetics>();
            if (IsServer)
            {
                cosmetics.OnChanged += PushOutfit;
                PushOutfit();
                return;
            }
            outfit.OnValueChanged += OutfitChanged;
            ApplyOutfit(cosmetics, outfit.Value.ToString());
        }

        /// <summary>
        /// Removes both handlers whichever role subscribed, because removing a handler that was
        /// never added does nothing. Any pending request then finishes as failed.
        /// </summary>
        private void DespawnCosmetics()
        {
            outfit.OnValueChanged -= OutfitChanged;
            if (cosmetics != null)
                cosmetics.OnChanged -= PushOutfit;
            CompleteOutfitRequest(false);
        }

        /// <summary>The clothes rail asks, the server's till decides. The caller is told the
        /// outcome — never charged blind — and the replicated current value wakes it even when
        /// its own request was the one already being worn.</summary>
        public void RequestCosmeticOutfit(CosmeticOutfitDraft draft, System.Action<bool> completed)
        {
            // Refused when no draft is given, the object is not spawned or not owned, a request is
            // already waiting, or the QA gameplay gate blocks input.
            if (draft == null || !IsSpawned || !IsOwner || outfitRequest != null || QaGameplayGate.Blocked(NetworkManager))
            {
                completed?.Invoke(false);
                return;
            }
            if (IsServer)
            {
                // On a host the purchase is decided at once against the server wallet, and the
                // result is returned in the same call.
                completed?.Invoke(CosmeticPurchase.TryApply(cosmetics, draft, ServerWallet()));
                return;
            }
            FixedString128Bytes packed;
            // An outfit that does not fit 128 bytes is refused locally and never sent.
            if (!TryPack(Encode(draft), out packed))
            {
                completed?.Invoke(false);
                return;
            }
            // A non-null placeholder keeps the in-flight guard active even when the caller passed
            // no callback.
            outfitRequest = completed ?? delegate { };
            RequestCosmeticOutfitRpc(packed);
        }

        [Rpc(SendTo.Server, InvokePermission = RpcInvokePermission.Owner)]
        private void RequestCosmeticOutfitRpc(FixedString128Bytes requested)
        {
            // Outside QA launches the player must be near a costume shop.
            ApplyRequestedCosmeticOutfit(requested, !RuntimeLaunch.IsQa);
        }

        private void ApplyRequestedCosmeticOutfit(FixedString128Bytes requested, bool requireShop)
        {
            // The shop check runs first, so a player out of reach never reaches the wallet.
            bool success = (!requireShop || IsNearCostumeShop())
                           && TryApplyRequestedOutfit(cosmetics, requested.ToString(), ServerWallet());
            // The worn value travels with the result because buying the outfit already worn leaves
            // the variable unchanged, and no change event would reach the owner.
            CosmeticPurchaseResultRpc(success, outfit.Value);
        }

        [Rpc(SendTo.Owner, InvokePermission = RpcInvokePermission.Server)]
        private void CosmeticPurchaseResultRpc(bool success, FixedString128Bytes current)
        {
            // The finally block makes the waiting callback finish even if applying the outfit
            // throws.
            try { ApplyOutfit(cosmetics, current.ToString()); }
            finally { CompleteOutfitRequest(success); }
        }

        /// <summary>
        /// Clears the field before invoking, so a callback that starts a new request is not refused
        /// by the one it is finishing.
        /// </summary>
        private void CompleteOutfitRequest(bool success)
        {
            var completed = outfitRequest;
            outfitRequest = null;
            completed?.Invoke(success);
        }

        private void OutfitChanged(FixedString128Bytes previous, FixedString128Bytes current)
        {
            ApplyOutfit(cosmetics, current.ToString());
        }

        /// <summary>
        /// Server only. It reads the current cosmetics into a draft, encodes it and publishes it.
        /// When the packed text is too long, the previous value stays and an error is logged.
        /// </summary>
        private void PushOutfit()
        {
            var draft = new CosmeticOutfitDraft();
            draft.Load(cosmetics);
            if (TryPack(Encode(draft), out FixedString128Bytes packed))
                outfit.Value = packed;
            else
                Debug.LogError("NetworkPlayer: 착용 조합이 복제 한도를 넘어 다른 피어에 보내지 못했다.", this);
        }

        /// <summary>
        /// Scans every costume shopkeeper on each call and succeeds at the first one within reach.
        /// </summary>
        private bool IsNearCostumeShop()
        {
            foreach (var shop in UnityEngine.Object.FindObjectsByType<CallaDex.Interaction.CostumeShopKeeper>())
            {
                if (CallaDex.Cart.FunctionalCart.CanReach(gameObject, shop.transform, CostumeShopReach))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the game manager's upgrade points, else the active cart upgrade manager's wallet,
        /// else null.
        /// </summary>
        private static UpgradePointWallet ServerWallet()
        {
            var manager = GameManager.Instance;
            if (manager != null && manager.UpgradePoints != null)
                return manager.UpgradePoints;
            return CartUpgradeManager.Active != null ? CartUpgradeManager.Active.Wallet : null;
        }

        /// <summary>Fixed slot order with no per-piece network overhead.</summary>
        private static string Encode(CosmeticOutfitDraft draft)
        {
            var ids = new string[OutfitSlotCount];
            for (int index = 0; index < OutfitSlotCount; index++)
                ids[index] = draft.Get((CosmeticSlot)index)?.ItemId ?? string.Empty;
            return string.Join(OutfitSeparator, ids);
        }

        private static string[] Decode(string encoded)
        {
            // Split keeps empty fields, so "a||b" gives three ids; any other field count returns
            // null.
            var ids = encoded.Split(OutfitSeparator);
            return ids.Length == OutfitSlotCount ? ids : null;
        }

        private static bool TryPack(string text, out FixedString128Bytes packed)
        {
            packed = default;
            // Succeeds only when the whole text fits; null is treated as an empty string.
            return packed.CopyFrom(text ?? string.Empty) == CopyError.None;
        }

        private static void ApplyOutfit(PlayerCosmetics wearer, string encoded)
        {
            var ids = Decode(encoded);
            // Nothing is applied when the wearer is missing or the text does not decode to three
            // ids.
            if (wearer != null && ids != null) wearer.ApplyReplicatedOutfit(ids, ids);
        }

        private static bool TryApplyRequestedOutfit(PlayerCosmetics wearer, string requested,
                                                    UpgradePointWallet wallet)
        {
            // Server-side check of ids sent by the client: each must exist in the default catalog
            // and belong to the slot at its position.
            var ids = Decode(requested);
            var catalog = CosmeticCatalog.Default;
            if (ids == null || catalog == null) return false;
            var draft = new CosmeticOutfitDraft();
            for (int index = 0; index < OutfitSlotCount; index++)
            {
                // An empty field leaves that slot unselected in the draft.
                if (ids[index].Length == 0) continue;
                var item = catalog.Find(ids[index]);
                // A part of another slot is rejected, not relocated.
                if (item == null || (int)CosmeticOutfitDraft.EquipmentSlot(item.Slot) != index)
                    return false;
                draft.Select(item);
            }
            // The purchase itself, with its cost checked against the wallet, is decided by
            // CosmeticPurchase.
            return CosmeticPurchase.TryApply(wearer, draft, wallet);
        }

        public bool TrySprintChargeLife(out uint life, out bool down)
        {
            // The out values are always filled from the replica. The result tells whether they
            // belong to the current attempt. A replica stamped for run 5, attempt 2 reads false
            // once the session moves to attempt 3, until the server stamps again.
            SprintLifeReplica replica = sprintLife.Value;
            AdvanceSession advance = AdvanceLink.Session;
            life = replica.Life;
            down = replica.Down;
            return IsSpawned && advance.IsRunActive && advance.AttemptId != 0u
                   && replica.Run == advance.RunId && replica.Attempt == advance.AttemptId;
        }

        internal void SetSprintChargeLife(AdvanceContext context, SprintChargeAuthority.Charge charge)
        {
            // Requires a restart pose, so nothing is stamped before ServerInitialize. A zero run
            // or attempt id is refused, which keeps zero meaning "no attempt" in the replica.
            if (!IsServer || !IsSpawned || !hasRestartPose || context == null
                || context.RunId == 0u || context.AttemptId == 0u)
                return;
            sprintLife.Value = new SprintLifeReplica
            {
                Run = context.RunId,
                Attempt = context.AttemptId,
                Life = charge.Life,
                Down = charge.Down,
            };
        }

        /// <summary>
        /// Marks the mirror pending, so the first client Update refreshes the session. The server
        /// stamps this player at once.
        /// </summary>
        private void BindSprintLife()
        {
            sprintLife.OnValueChanged += HandleSprintLifeChanged;
            sprintLifeMirrorPending = true;
            if (IsServer)
                SprintChargeService.StampPlayer(this);
        }

        private void UnbindSprintLife()
        {
            sprintLife.OnValueChanged -= HandleSprintLifeChanged;
        }

        private void HandleSprintLifeChanged(SprintLifeReplica previous, SprintLifeReplica current)
        {
            sprintLifeMirrorPending = true;
        }

        /// <summary>
        /// The server restamps every frame and stops there. A client marks the mirror pending when
        /// the run or attempt id changes. It refreshes only while no run is active or the replica
        /// matches the current attempt; otherwise the flag stays set and the check repeats next
        /// frame.
        /// </summary>
        private void UpdateSprintLife()
        {
            if (IsServer)
            {
                SprintChargeService.StampPlayer(this);
                return;
            }
            AdvanceSession advance = AdvanceLink.Session;
            if (sprintMirrorRun != advance.RunId || sprintMirrorAttempt != advance.AttemptId)
            {
                sprintMirrorRun = advance.RunId;
                sprintMirrorAttempt = advance.AttemptId;
                sprintLifeMirrorPending = true;
            }
            if (!sprintLifeMirrorPending || (advance.IsRunActive && !TrySprintChargeLife(out _, out _)))
                return;
            sprintLifeMirrorPending = false;
            SyncLocalMirror();
        }

        /// <summary>
        /// Outside a run the replicated life state is used. During a run the sprint replica's Down
        /// flag decides between Executed and Alive. A stale replica fails and re-marks the mirror
        /// pending, so SyncLocalMirror skips this round.
        /// </summary>
        private bool TryMirrorLife(out PlayerLifeState value)
        {
            value = lifeState.Value;
            if (!AdvanceLink.Session.IsRunActive)
                return true;
            if (!TrySprintChargeLife(out _, out bool down))
            {
                sprintLifeMirrorPending = true;
                return false;
            }
            value = down ? PlayerLifeState.Executed : PlayerLifeState.Alive;
            return true;
        }

        /// <summary>
        /// -1 until ServerInitialize assigns a seat; negative seats are ignored by the mirror and
        /// by component assignment.
        /// </summary>
        private readonly NetworkVariable<int> seat = new NetworkVariable<int>(
            -1,
            NetworkVariableReadPermission.Everyone,
            NetworkVariableWritePermission.Server);
        /// <summary>
        /// Written by the owner each Update and applied by the other peers through PlayerNudge.
        /// </summary>
        private readonly NetworkVariable<Vector2> pushIntent = new NetworkVariable<Vector2>(
            Vector2.zero,
            NetworkVariableReadPermission.Everyone,
            NetworkVariableWritePermission.Owner);
        private readonly NetworkVariable<FixedString32Bytes> displayName = new NetworkVariable<FixedString32Bytes>(
            default,
            NetworkVariableReadPermission.Everyone,
            NetworkVariableWritePermission.Server);
        private readonly NetworkVariable<PlayerLifeState> lifeState = new NetworkVariable<PlayerLifeState>(
            PlayerLifeState.Alive,
            NetworkVariableReadPermission.Everyone,
            NetworkVariableWritePermission.Server);
        private readonly NetworkVariable<int> heldResource = new NetworkVariable<int>(
            NoResource,
            NetworkVariableReadPermission.Everyone,
            NetworkVariableWritePermission.Server);
        private readonly NetworkVariable<int> heldAmount = new NetworkVariable<int>(
            0,
            NetworkVariableReadPermission.Everyone,
            NetworkVariableWritePermission.Server);
        /// <summary>
        /// These lists hold exactly the renderers and colliders this object turned off, so a
        /// restore re-enables only those and leaves parts that were already disabled alone.
        /// </summary>
        private readonly System.Collections.Generic.List<Renderer> hiddenCorpseRenderers =
            new System.Collections.Generic.List<Renderer>();
        private readonly System.Collections.Generic.List<Collider> hiddenCorpseColliders =
            new System.Collections.Generic.List<Collider>();
        /// <summary>True while this released body's renderers and colliders are hidden.</summary>
        public bool ReleasedCorpseHidden { get; private set; }

        /// <summary>
        /// The flag makes repeated calls do nothing. Children are searched including inactive ones,
        /// but only enabled parts are recorded and disabled.
        /// </summary>
        public void HideReleasedCorpse()
        {
            if (ReleasedCorpseHidden) return;
            ReleasedCorpseHidden = true;
            foreach (Renderer renderer in GetComponentsInChildren<Renderer>(true))
            {
                if (!renderer.enabled) continue;
                hiddenCorpseRenderers.Add(renderer);
                renderer.enabled = false;
            }
            foreach (Collider collider in GetComponentsInChildren<Collider>(true))
            {
                if (!collider.enabled) continue;
                hiddenCorpseColliders.Add(collider);
                collider.enabled = false;
            }
        }

        /// <summary>
        /// Hides the body only in a challenge run, only when it is executed, and only when it lies
        /// below the lowest chunk row. Chunks at OriginY 4, 7 and 10 give row 4, so a body in cell
        /// row 3 is hidden and one in row 4 is not.
        /// </summary>
        public void HideIfReleasedChallengeCorpse()
        {
            AdvanceSession session = AdvanceLink.Session;
            if (!session.IsChallengeRun || GetComponent<PlayerExecutionState>() is not { IsExecuted: true }
                || session.Run.Chunks.Count == 0)
                return;
            int lowestRow = int.MaxValue;
            foreach (ChallengeChunk chunk in session.Run.Chunks)
                lowestRow = Mathf.Min(lowestRow, chunk.OriginY);
            if (RoadGrid.WorldToCell(transform.position).y < lowestRow)
                HideReleasedCorpse();
        }

        /// <summary>
        /// Null checks skip parts destroyed while hidden. Both lists are emptied, so a later hide
        /// records afresh.
        /// </summary>
        public void RestoreReleasedCorpse()
        {
            if (!ReleasedCorpseHidden) return;
            ReleasedCorpseHidden = false;
            foreach (Renderer renderer in hiddenCorpseRenderers)
                if (renderer != null) renderer.enabled = true;
            foreach (Collider collider in hiddenCorpseColliders)
                if (collider != null) collider.enabled = true;
            hiddenCorpseRenderers.Clear();
            hiddenCorpseColliders.Clear();
        }

        /// <summary>
        /// A player who is down is never treated as dodging.
        /// </summary>
        public bool IsFoxDodging(double at) => IsAlive && foxDodge.IsInvulnerable(at);

        public void InterruptFoxDodge()
        {
            // Interrupts on the server clock, the same clock LateUpdate uses to observe the dodge.
            foxDodge.Interrupt(CombatPlayers.ServerNow());
        }

        private readonly NetworkVariable<int> heldTool = new NetworkVariable<int>(
            0,
            NetworkVariableReadPermission.Everyone,
            NetworkVariableWritePermission.Server);
        private readonly NetworkVariable<int> roadTiles = new NetworkVariable<int>(
            0,
            NetworkVariableReadPermission.Everyone,
            NetworkVariableWritePermission.Server);
        private readonly NetworkVariable<int> lootCount = new NetworkVariable<int>(
            0,
            NetworkVariableReadPermission.Everyone,
            NetworkVariableWritePermission.Server);
        private readonly NetworkVariable<int> lootItem = new NetworkVariable<int>(
            NoResource,
            NetworkVariableReadPermission.Everyone,
            NetworkVariableWritePermission.Server);
        private readonly NetworkVariable<ulong> originalOwner = new NetworkVariable<ulong>(
            0,
            NetworkVariableReadPermission.Everyone,
            NetworkVariableWritePermission.Server);
        /// <summary>
        /// The fields from here on are owner-written animation state, read by the other peers in
        /// SyncAnimation.
        /// </summary>
        private readonly NetworkVariable<bool> emoting = new NetworkVariable<bool>(
            false,
            NetworkVariableReadPermission.Everyone,
            NetworkVariableWritePermission.Owner);
        private readonly NetworkVariable<int> gatheringResource = new NetworkVariable<int>(
            NotGathering,
            NetworkVariableReadPermission.Everyone,
            NetworkVariableWritePermission.Owner);
        private readonly NetworkVariable<float> moveSpeed = new NetworkVariable<float>(
            0f,
            NetworkVariableReadPermission.Everyone,
            NetworkVariableWritePermission.Owner);
        private readonly NetworkVariable<bool> grounded = new NetworkVariable<bool>(
            true,
            NetworkVariableReadPermission.Everyone,
            NetworkVariableWritePermission.Owner);
        private readonly NetworkVariable<float> foxMoveTime = new NetworkVariable<float>(
            0f,
            NetworkVariableReadPermission.Everyone,
            NetworkVariableWritePermission.Owner);
        private readonly NetworkVariable<bool> foxAirborne = new NetworkVariable<bool>(
            false,
            NetworkVariableReadPermission.Everyone,
            NetworkVariableWritePermission.Owner);
        /// <summary>
        /// Local time at which foxMoveTime last changed, used to extrapolate the remote playhead
        /// between updates.
        /// </summary>
        private float foxMoveReceivedAt;
        private float foxMoveLastTime;
        private readonly FoxDodgeWindow foxDodge = new FoxDodgeWindow();
        /// <summary>
        /// Smallest speed change the owner sends. Smaller changes keep the old replicated value.
        /// </summary>
        private const float SpeedSendThreshold = 0.05f;
        /// <summary>
        /// Vector3.zero means "not yet set"; TryApplySpawnPose skips the pose until a real position
        /// arrives.
        /// </summary>
        private readonly NetworkVariable<Vector3> spawnPosition = new NetworkVariable<Vector3>(
            Vector3.zero,
            NetworkVariableReadPermission.Everyone,
            NetworkVariableWritePermission.Server);
        private readonly NetworkVariable<float> spawnYaw = new NetworkVariable<float>(
            0f,
            NetworkVariableReadPermission.Everyone,
            NetworkVariableWritePermission.Server);
        /// <summary>
        /// Bumps on every server reset (강화의 다리) only — initial join leaves it 0, so the existing
        /// first-spawn path owns that case — to move the client pose even while its CC is disabled
        /// (a downed body is never wired or stepped, so nothing else repositions it until revival).
        /// </summary>
        private readonly NetworkVariable<int> spawnResetCount = new NetworkVariable<int>(
            0,
            NetworkVariableReadPermission.Everyone,
            NetworkVariableWritePermission.Server);
        /// <summary>
        /// Server-only restart pose, kept by ServerInitialize and ServerRelocate and used by a
        /// session reset. hasRestartPose also gates sprint life stamping.
        /// </summary>
        private Vector3 restartPosition;
        private float restartYaw;
        private bool hasRestartPose;
        private bool spawnPoseApplied;
        /// <summary>
        /// Set by the reset counter handler on the owner and consumed in the next Update.
        /// </summary>
        private bool spawnResetPending;
        public int Seat => seat.Value;
        public bool IsEmoting => emoting.Value;
        public ulong OriginalOwnerClientId => originalOwner.Value;
        /// <summary>Monotonic movement revision seen by every peer, including server/host.</summary>
        public int MovementRevision => spawnResetCount.Value;
        public string DisplayName => displayName.Value.ToString();
        /// <summary>
        /// The server reads its life state. A client prefers the Down flag of a sprint replica
        /// matching the current attempt, and falls back to the replicated life state otherwise.
        /// </summary>
        public bool IsAlive
        {
            get
            {
                if (IsServer || !TrySprintChargeLife(out _, out bool down))
                    return lifeState.Value == PlayerLifeState.Alive;
                return !down;
            }
        }
        /// <summary>Replicated owner-authoritative grounded flag (close enough for thrust feel).</summary>
        public bool PositionGrounded => grounded.Value;
        public int GatheringResource => gatheringResource.Value;

        /// <summary>
        /// Registering here, before spawn, lets seat lookups such as FindCorpsePlayer see this
        /// player. A missing serialized carry reference falls back to the component on this object.
        /// </summary>
        private void Awake()
        {
            SceneObjects<NetworkPlayer>.Register(this);
            if (carry == null)
                carry = GetComponent<PlayerCarry>();
            emote = GetComponent<PlayerEmote>();
            locomotion = GetComponent<PlayerLocomotionAnimator>();
            gatherer = GetComponent<ResourceGatherer>();
        }

        public override void OnNetworkSpawn()
        {
            // Keeps the player object alive when its owning client disconnects.
            if (IsServer)
                NetworkObject.DontDestroyWithOwner = true;
            // The session is resolved before anything else, because SyncLocalMirror and the server
            // event subscriptions need it.
            session = GameManager.Instance != null
                ? GameManager.Instance.PlayerSession
                : Object.FindAnyObjectByType<PlayerSessionManager>();
            BindSprintLife();
            heldTool.OnValueChanged += HandleToolChanged;
            roadTiles.OnValueChanged += HandleRoadTilesChanged;
            lootCount.OnValueChanged += HandleLootCountChanged;
            lootItem.OnValueChanged += HandleLootItemChanged;
            seat.OnValueChanged += HandleSeatChanged;
            originalOwner.OnValueChanged += HandleOwnerChanged;
            displayName.OnValueChanged += HandleNameChanged;
            lifeState.OnValueChanged += HandleLifeChanged;
            heldResource.OnValueChanged += HandleHeldChanged;
            heldAmount.OnValueChanged += HandleAmountChanged;
            spawnResetCount.OnValueChanged += HandleSpawnResetChanged;
            // Handlers are subscribed before the initial applies below, so a value changing during
            // spawn is not missed.
            TryApplySpawnPose();
            SyncPendingCart();
            if (IsServer && session != null)
            {
                // Publish both road-grid inventory and executed/revived lifecycle from the
                // server's own authority events; the component bags do not own those facts.
                session.OnInventoryChanged += PushToNetwork;
                session.OnPlayerExecuted += PushToNetwork;
                session.OnPlayerRespawned += PushToNetwork;
                session.OnPlayerReset += PushToNetwork;
                session.OnPlayerReset += HandleSessionReset;
            }
            SyncLocalMirror();
            ApplyLoot();
            // Calls the handler with the current value so the initial tool is applied without a
            // change event; on the server it returns at once.
            HandleToolChanged(heldTool.Value, heldTool.Value);
            BindCorpseReplication();
            SpawnCosmetics();
        }

        public override void OnNetworkDespawn()
        {
            UnbindSessionEvents();
            UnbindSprintLife();
            UnbindCorpseReplication();
            DespawnCosmetics();
            heldTool.OnValueChanged -= HandleToolChanged;
            roadTiles.OnValueChanged -= HandleRoadTilesChanged;
            lootCount.OnValueChanged -= HandleLootCountChanged;
            lootItem.OnValueChanged -= HandleLootItemChanged;
            seat.OnValueChanged -= HandleSeatChanged;
            originalOwner.OnValueChanged -= HandleOwnerChanged;
            displayName.OnValueChanged -= HandleNameChanged;
            lifeState.OnValueChanged -= HandleLifeChanged;
            heldResource.OnValueChanged -= HandleHeldChanged;
            heldAmount.OnValueChanged -= HandleAmountChanged;
            spawnResetCount.OnValueChanged -= HandleSpawnResetChanged;
            // Removes the seat only if this object registered it, on the server in
            // ServerInitialize or on a client in SyncLocalMirror.
            if (session != null && registeredInSession)
                session.RemovePlayer(seat.Value);
            registeredInSession = false;
        }

        public override void OnDestroy()
        {
            SceneObjects<NetworkPlayer>.Unregister(this);
            // Also unbinds here for objects destroyed without a despawn; unsubscribing twice does
            // nothing.
            UnbindSessionEvents();
            base.OnDestroy();
        }

        private void UnbindSessionEvents()
        {
            if (session == null)
                return;
            session.OnInventoryChanged -= PushToNetwork;
            session.OnPlayerExecuted -= PushToNetwork;
            session.OnPlayerRespawned -= PushToNetwork;
            session.OnPlayerReset -= PushToNetwork;
            session.OnPlayerReset -= HandleSessionReset;
        }

        /// <summary>
        /// Server-only first setup. It snaps the spawn to ground, writes identity and a clean life
        /// and hand state, stores the restart pose, anchors movement validation, and registers the
        /// seat. Sprint life is stamped last because SetSprintChargeLife refuses until
        /// hasRestartPose is set.
        /// </summary>
        public void ServerInitialize(int seatIndex, ulong ownerClientId, string name, Vector3 spawnPoint, float spawnFacingYaw)
        {
            if (!IsServer)
                return;
            spawnPoint = PlayerSpawnPose.SnapToGround(transform, spawnPoint, GetComponent<CharacterController>());
            seat.Value = seatIndex;
            originalOwner.Value = ownerClientId;
            displayName.Value = new FixedString32Bytes(name ?? string.Empty);
            lifeState.Value = PlayerLifeState.Alive;
            heldResource.Value = NoResource;
            heldAmount.Value = 0;
            spawnYaw.Value = spawnFacingYaw;
            spawnPosition.Value = spawnPoint;
            restartPosition = spawnPoint;
            restartYaw = spawnFacingYaw;
            // This is the first point where a run reset or a sprint stamp can proceed.
            hasRestartPose = true;
            // Anchor server movement validation at the spawn point.
            ValidatedPlayerTransform movement = GetComponent<ValidatedPlayerTransform>();
            if (movement != null) movement.ServerRelocate(spawnPoint);
            if (session != null)
            {
                // Adds the server's session record; registeredInSession lets despawn remove it
                // again.
                session.AddPlayer(new PlayerInfo
                {
                    PlayerId = seatIndex,
                    ClientId = ownerClientId,
                    DisplayName = name,
                });
                registeredInSession = true;
            }
            ApplySeatToComponents(seatIndex);
            CallaDex.Network.Advance.SprintChargeService.StampPlayer(this);
        }

        /// <summary>
        /// Applies a server-owned identity correction (e.g. a debug join name) without
        /// rebuilding the seat directory.
        /// </summary>
        public void ServerSetDisplayName(string name)
        {
            if (!IsServer || !IsSpawned)
                return;
            displayName.Value = new FixedString32Bytes(name ?? string.Empty);
            var info = session != null ? session.FindBySeat(Seat) : null;
            if (info != null)
                info.DisplayName = displayName.Value.ToString();
        }

        /// <summary>
        /// Moves the player and keeps the pose as its restart position for later resets.
        /// </summary>
        public void ServerRelocate(Vector3 position, float yaw)
        {
            if (!IsServer || !IsSpawned)
                return;
            restartPosition = position;
            restartYaw = yaw;
            hasRestartPose = true;
            ServerMoveTo(position, yaw);
        }

        /// <summary>Server-only spawn relocation, including an already running run restart.</summary>
        public void ServerMoveTo(Vector3 position, float yaw)
        {
            if (!IsServer || !IsSpawned)
                return;
            position = PlayerSpawnPose.SnapToGround(transform, position, GetComponent<CharacterController>());
            spawnPosition.Value = position;
            spawnYaw.Value = yaw;
            ValidatedPlayerTransform movement = GetComponent<ValidatedPlayerTransform>();
            if (movement != null) movement.ServerRelocate(position);
            spawnResetCount.Value++;
        }

        /// <summary>
        /// QA launches send the current gameplay epoch, so the server can refuse input from an
        /// earlier epoch.
        /// </summary>
        public void RequestDropRequest()
        {
            if (RuntimeLaunch.IsQa) { RequestDropQaRpc(QaGameplayGate.Epoch(NetworkManager)); return; }
            RequestDropRpc();
        }

        [Rpc(SendTo.Server, InvokePermission = RpcInvokePermission.Owner)]
        public void RequestDropRpc()
        {
            // Ignored in QA launches, so only the epoch-checked path acts there.
            if (RuntimeLaunch.IsQa) return;
            ApplyRequestDrop();
        }

        [Rpc(SendTo.Server, InvokePermission = RpcInvokePermission.Owner)]
        private void RequestDropQaRpc(ulong qaEpoch)
        {
            if (!QaGameplayGate.Accept(NetworkManager, qaEpoch, false)) return;
            ApplyRequestDrop();
        }

        /// <summary>Server-permitted input takes effect; no client result is trusted.</summary>
        private void ApplyRequestDrop()
        {
            // No drop while down or while carrying a body.
            if (!IsAlive || GetComponent<PlayerCorpseCarrier>() is { IsCarrying: true })
                return;
            PlayerDropController dropController = GetComponent<PlayerDropController>();
            if (dropController != null) dropController.TryDrop();
        }

        public void RequestThrowRequest(Vector3 direction, Vector3 releaseOffset, Vector3 body,
                                        bool targeted, Vector3 target, RpcParams rpcParams = default)
        {
            if (RuntimeLaunch.IsQa) { RequestThrowQaRpc(QaGameplayGate.Epoch(NetworkManager), direction, releaseOffset, body, targeted, target, rpcParams); return; }
            RequestThrowRpc(direction, releaseOffset, body, targeted, target, rpcParams);
        }

        /// <summary>
        /// This RPC carries no owner-only permission, so the sender check in ApplyRequestThrow is
        /// what limits it to the owner.
        /// </summary>
        [Rpc(SendTo.Server)]
        public void RequestThrowRpc(Vector3 direction, Vector3 releaseOffset, Vector3 body,
                                    bool targeted, Vector3 target, RpcParams rpcParams = default)
        {
            if (RuntimeLaunch.IsQa) return;
            ApplyRequestThrow(direction, releaseOffset, body, targeted, target, rpcParams);
        }

        [Rpc(SendTo.Server)]
        private void RequestThrowQaRpc(ulong qaEpoch, Vector3 direction, Vector3 releaseOffset, Vector3 body,
                                       bool targeted, Vector3 target, RpcParams rpcParams = default)
        {
            if (!QaGameplayGate.Accept(NetworkManager, qaEpoch, false)) return;
            ApplyRequestThrow(direction, releaseOffset, body, targeted, target, rpcParams);
        }

        private void ApplyRequestThrow(Vector3 direction, Vector3 releaseOffset, Vector3 body,
                                       bool targeted, Vector3 target, RpcParams rpcParams = default)
        {
            // Only the alive owner may throw; the client supplies facing, release geometry,
            // body center and an optional target, and the drop controller validates them.
            if (rpcParams.Receive.SenderClientId != OwnerClientId || !IsAlive)
                return;
            PlayerDropController dropController = GetComponent<PlayerDropController>();
            if (dropController == null)
                return;
            // Passes the target only when the throw is targeted; note that body comes before
            // releaseOffset here.
            dropController.TryThrowWith(direction, body, releaseOffset,
                targeted ? target : (Vector3?)null);
        }

        public void RequestPlaceRequest(Vector3 point, RpcParams rpcParams = default)
        {
            if (RuntimeLaunch.IsQa) { RequestPlaceQaRpc(QaGameplayGate.Epoch(NetworkManager), point, rpcParams); return; }
            RequestPlaceRpc(point, rpcParams);
        }

        [Rpc(SendTo.Server)]
        public void RequestPlaceRpc(Vector3 point, RpcParams rpcParams = default)
        {
            if (RuntimeLaunch.IsQa) return;
            ApplyRequestPlace(point, rpcParams);
        }

        [Rpc(SendTo.Server)]
        private void RequestPlaceQaRpc(ulong qaEpoch, Vector3 point, RpcParams rpcParams = default)
        {
            if (!QaGameplayGate.Accept(NetworkManager, qaEpoch, false)) return;
            ApplyRequestPlace(point, rpcParams);
        }

        private void ApplyRequestPlace(Vector3 point, RpcParams rpcParams = default)
        {
            // Same owner, alive and not-carrying checks as a drop, with the point handed to the
            // drop controller.
            if (rpcParams.Receive.SenderClientId != OwnerClientId
                || !IsAlive || GetComponent<PlayerCorpseCarrier>() is { IsCarrying: true })
                return;
            GetComponent<PlayerDropController>()?.TryDropAt(point);
        }

        /// <summary>
        /// Sent by the server to every client and the host, so all peers play the throw.
        /// </summary>
        [Rpc(SendTo.ClientsAndHost, InvokePermission = RpcInvokePermission.Server)]
        public void PlayThrowAnimationRpc()
        {
            GetComponent<PlayerToolWorkAnimation>()?.PlayThrow();
        }

        private void HandleSpawnResetChanged(int previous, int current)
        {
            // Only an increase counts, so a repeated or older count is ignored.
            if (current <= previous)
                return;
            // Only the controlling player needs this adoption path, because its direct
            // transform is intentionally local.
            if (!IsOwner)
                return;
            // Applied later in Update rather than here, in the owner's normal frame.
            spawnResetPending = true;
        }

        /// <summary>
        /// Revives any executed body before posing it, so a reset never leaves a downed body at the
        /// new spot.
        /// </summary>
        private void ApplyResetSpawnPose()
        {
            // Executed corpses do not survive a run reset.
            PlayerExecutionState execution = GetComponent<PlayerExecutionState>();
            if (execution != null) execution.Revive();
            ApplySpawnPose();
        }

        /// <summary>
        /// A zero position is treated as not yet received, so a client is never moved to the world
        /// origin.
        /// </summary>
        private void TryApplySpawnPose()
        {
            // Never move a client to world origin if state arrives before its pose.
            if (spawnPosition.Value == Vector3.zero)
                return;
            ApplySpawnPose();
            spawnPoseApplied = true;
        }

        private void ApplySpawnPose()
        {
            PlayerSpawnPose.Apply(transform, spawnPosition.Value, spawnYaw.Value, snapToGround: true);
        }

        /// <summary>
        /// Does nothing while simulation time is paused or the object is not spawned. Order: sprint
        /// mirror, push intent, pending reset pose, pending cart, then server inventory publishing.
        /// </summary>
        private void Update()
        {
            if (!SimulationTime.Advancing) return;
            if (!IsSpawned) return;
            UpdateSprintLife();
            if (IsOwner)
            {
                // A down player, or one without movement, publishes zero push intent.
                pushIntent.Value = IsAlive ? GetComponent<PlayerMovement>()?.PushIntent ?? Vector2.zero : Vector2.zero;
            }
            else
            {
                GetComponent<PlayerNudge>()?.ApplyRemote(pushIntent.Value);
            }
            if (spawnResetPending && IsOwner)
            {
                spawnResetPending = false;
                ApplyResetSpawnPose();
                spawnPoseApplied = true;
            }
            SyncPendingCart();

            if (!IsServer)
                return;

            SyncComponentInventory();
        }

        /// <summary>
        /// Server only, every Update. It copies the held tool, road tile count, loot count and the
        /// loot item's catalog index into replicated variables.
        /// </summary>
        private void SyncComponentInventory()
        {
            ResourceGatherer gatherer = GetComponent<ResourceGatherer>();
            if (gatherer != null)
                heldTool.Value = (int)gatherer.HeldTool;

            PlayerRoadTileCarry tileCarry = GetComponent<PlayerRoadTileCarry>();
            if (tileCarry != null)
                roadTiles.Value = tileCarry.Count;

            PlayerLootCarry loot = GetComponent<PlayerLootCarry>();
            if (loot != null)
            {
                lootCount.Value = loot.Count;
                // NoResource when the loot bag has no catalog.
                lootItem.Value = ResolveLootCatalog(loot)?.IndexOf(loot.Peek()) ?? NoResource;
            }
        }

        /// <summary>
        /// After Update, every frame: animation sync, server-side observation of the fox dodge,
        /// then corpse carrier re-sync.
        /// </summary>
        private void LateUpdate()
        {
            if (!SimulationTime.Advancing) return;
            if (!IsSpawned) return;
            SyncAnimation();
            if (IsServer)
            {
                // A down player is observed at frame 0, whatever the replicated playhead says.
                float animationFrame = IsAlive ? foxMoveTime.Value : 0f;
                foxDodge.Observe(animationFrame, foxAirborne.Value, CombatPlayers.ServerNow());
            }
            SyncCorpseCarrier();
        }

        /// <summary>
        /// The owner writes its animation state; every other peer reads and applies it.
        /// </summary>
        private void SyncAnimation()
        {
            if (foxMove == null)
                foxMove = PlayerFoxMove.Ensure(gameObject);

            if (IsOwner)
            {
                PlayerMovement movement = GetComponent<PlayerMovement>();
                foxAirborne.Value = movement != null && movement.IsFoxInvulnerable;
                // Send up only when the remote playhead has drifted far enough to matter.
                if (Mathf.Abs(foxMove.NetworkTime - foxMoveTime.Value) > 0.04f || foxMove.NetworkTime == 0f)
                    foxMoveTime.Value = foxMove.NetworkTime;
                if (emote != null)
                    emoting.Value = emote.IsPlaying;
                if (locomotion != null)
                {
                    float speed = locomotion.TargetSpeed;
                    // Local 2.04 against a replicated 2.00 is not sent; 2.05 is.
                    if (Mathf.Abs(speed - moveSpeed.Value) >= SpeedSendThreshold)
                        moveSpeed.Value = speed;
                    grounded.Value = locomotion.AnimatorGrounded;
                }
                // Published only while the owner's gatherer is active, gathering, targeting a node
                // with a definition, and the player is alive.
                gatheringResource.Value = ResolveGatheringResource();
                return;
            }

            if (emote != null)
                emote.ApplyReplicatedEmote(emoting.Value);
            // A receiver extrapolates the playhead. Receiving 1.2 at time 10.0 and rendering at
            // 10.3 plays 1.5. A replicated zero stays zero.
            if (foxMoveLastTime != foxMoveTime.Value)
            {
                foxMoveLastTime = foxMoveTime.Value;
                foxMoveReceivedAt = SimulationTime.time;
            }
            foxMove.ApplyReplicatedTime(foxMoveTime.Value > 0f
                ? foxMoveTime.Value + (SimulationTime.time - foxMoveReceivedAt) : 0f);
            if (locomotion != null)
                locomotion.ApplyReplicatedLocomotion(moveSpeed.Value, grounded.Value);
        }

        private int ResolveGatheringResource()
        {
            if (gatherer == null || !gatherer.isActiveAndEnabled || !gatherer.IsGathering || !IsAlive)
                return NotGathering;
            ResourceNode target = gatherer.Target;
            if (target == null)
                return NotGathering;
            ResourceNodeDefinition definition = target.Definition;
            if (definition == null)
                return NotGathering;
            return (int)definition.ResourceType;
        }

        /// <summary>
        /// Server handler for the session's inventory, executed, respawned and reset events; events
        /// for other seats are ignored.
        /// </summary>
        private void PushToNetwork(PlayerInfo info)
        {
            if (!IsServer || info == null || info.PlayerId != seat.Value)
                return;
            // Going down or being revived both end any fox dodge in progress.
            bool dodged = !IsAlive && info.LifeState == PlayerLifeState.Alive;
            if (info.LifeState != PlayerLifeState.Alive || dodged)
                InterruptFoxDodge();
            // Written before the corpse update, so a revived body's release and a downed carrier's
            // release both act on the new state.
            lifeState.Value = info.LifeState;
            SyncCorpseLifeState(info);
            if (dodged)
            {
                // Re-anchor movement validation where the revived body lies.
                ValidatedPlayerTransform movement = GetComponent<ValidatedPlayerTransform>();
                if (movement != null) movement.ServerRelocate(transform.position);
            }
            // A held resource of null is published as -1.
            heldResource.Value = info.HeldResourceType.HasValue
                ? (int)info.HeldResourceType.Value
                : NoResource;
            heldAmount.Value = info.HeldAmount;
        }

        /// <summary>
        /// Server handler for a session reset of this seat. It empties the tool, road tiles and
        /// loot, then moves the player to its restart pose, which bumps the reset counter.
        /// </summary>
        private void HandleSessionReset(PlayerInfo info)
        {
            if (!IsServer || info == null || info.PlayerId != seat.Value)
                return;
            ResourceGatherer gatherer = GetComponent<ResourceGatherer>();
            if (gatherer != null)
                gatherer.HeldTool = ToolType.None;
            PlayerRoadTileCarry tileCarry = GetComponent<PlayerRoadTileCarry>();
            if (tileCarry != null)
                tileCarry.DropAll();
            PlayerLootCarry loot = GetComponent<PlayerLootCarry>();
            if (loot != null)
                loot.Clear();
            if (!hasRestartPose)
            {
                // Logs a reset signal that arrived before server initialization, and leaves the
                // player where it is.
                Debug.LogError(string.Format("{0}: 좌석 {1} 의 재도전 시작 자리가 없다. 서버 초기화 전에 재도전 신호가 왔다.",
                    nameof(NetworkPlayer), seat.Value), this);
                return;
            }
            ServerMoveTo(restartPosition, restartYaw);
        }

        /// <summary>
        /// Client only; the server is the source of the tool value.
        /// </summary>
        private void HandleToolChanged(int previous, int current)
        {
            if (IsServer)
                return;

            ResourceGatherer gatherer = GetComponent<ResourceGatherer>();
            if (gatherer != null)
                gatherer.HeldTool = (ToolType)current;
        }

        private void HandleRoadTilesChanged(int previous, int current)
        {
            if (IsServer)
                return;
            PlayerRoadTileCarry tileCarry = GetComponent<PlayerRoadTileCarry>();
            if (tileCarry != null)
                tileCarry.ApplyReplicatedCount(current);
        }

        private void HandleLootCountChanged(int previous, int current) => ApplyLoot();
        private void HandleLootItemChanged(int previous, int current) => ApplyLoot();

        /// <summary>
        /// Client only. It resolves the replicated index through the loot bag's own catalog and
        /// applies the count with that item.
        /// </summary>
        private void ApplyLoot()
        {
            if (IsServer)
                return;
            PlayerLootCarry loot = GetComponent<PlayerLootCarry>();
            if (loot == null)
                return;
            ItemCatalog catalog = ResolveLootCatalog(loot);
            ItemDefinition item = catalog != null ? catalog.ByIndex(lootItem.Value) : null;
            loot.ApplyReplicatedCount(lootCount.Value, item);
        }

        /// <summary>
        /// The loot bag's own catalog.
        /// </summary>
        private static ItemCatalog ResolveLootCatalog(PlayerLootCarry loot)
        {
            return loot != null ? loot.Catalog : null;
        }

        /// <summary>
        /// Assigns the new seat to components, then refreshes the session mirror under that seat.
        /// </summary>
        private void HandleSeatChanged(int previous, int current)
        {
            ApplySeatToComponents(current);
            SyncLocalMirror();
        }

        private void HandleOwnerChanged(ulong previous, ulong current) => SyncLocalMirror();
        private void HandleNameChanged(FixedString32Bytes previous, FixedString32Bytes current) => SyncLocalMirror();
        private void HandleLifeChanged(PlayerLifeState previous, PlayerLifeState current) => SyncLocalMirror();
        private void HandleHeldChanged(int previous, int current) => SyncLocalMirror();
        private void HandleAmountChanged(int previous, int current) => SyncLocalMirror();

        /// <summary>
        /// The server only pushes the seat into components, because the session already holds its
        /// own record. A client writes the replicated identity, life, held resource and amount into
        /// the PlayerInfo for this seat, then notifies the session.
        /// </summary>
        private void SyncLocalMirror()
        {
            if (session == null || seat.Value < 0)
                return;
            if (IsServer)
            {
                ApplySeatToComponents(seat.Value);
                return;
            }
            // Skipped while the sprint replica is stale; the pending flag retries it from
            // UpdateSprintLife.
            if (!TryMirrorLife(out PlayerLifeState mirroredLife))
                return;

            PlayerInfo info = session.FindBySeat(seat.Value);
            if (info == null)
            {
                // A client creates a record for a seat it sees for the first time and marks it
                // registered, so despawn removes it.
                info = new PlayerInfo { PlayerId = seat.Value };
                session.AddPlayer(info);
                registeredInSession = true;
            }

            info.ClientId = originalOwner.Value;
            info.DisplayName = displayName.Value.ToString();
            info.LifeState = mirroredLife;
            info.HeldResourceType = heldResource.Value != NoResource
                ? (ResourceType?)heldResource.Value
                : null;
            info.HeldAmount = heldAmount.Value;
            ApplySeatToComponents(seat.Value);
            // Notifies only after every field is written, so listeners see a complete record.
            session.NotifyMirrorUpdated(info);
        }

        private void ApplySeatToComponents(int seatIndex)
        {
            // A negative seat is ignored, so components never receive the unassigned -1.
            if (seatIndex < 0)
                return;
            if (carry != null)
                carry.AssignPlayerId(seatIndex);
            PlayerExecutionState execution = GetComponent<PlayerExecutionState>();
            if (execution != null)
                execution.AssignPlayerId(seatIndex);
        }

        /// <summary>
        /// The run and attempt ids tie the life and down values to one attempt. Equality compares
        /// all four fields, so a change in any of them counts as a new value.
        /// </summary>
        public struct SprintLifeReplica : INetworkSerializable, System.IEquatable<SprintLifeReplica>
        {
            public uint Run;
            public uint Attempt;
            public uint Life;
            public bool Down;

            /// <summary>
            /// Fields are read in the same order they are written, so this order must match on
            /// sender and receiver.
            /// </summary>
            public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
            {
                serializer.SerializeValue(ref Run);
                serializer.SerializeValue(ref Attempt);
                serializer.SerializeValue(ref Life);
                serializer.SerializeValue(ref Down);
            }

            public bool Equals(SprintLifeReplica other)
            {
                return Run == other.Run && Attempt == other.Attempt && Life == other.Life && Down == other.Down;
            }
        }
    }
}

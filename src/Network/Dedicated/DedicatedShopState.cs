/*
 * Keeps the newest shop document the server has published and projects it onto the local game. The
 * cart roster gets stock, ownership, horse stage and upgrade stock, and each spawned player gets
 * garments and a carried item through ApplyPlayer. Apply admits only strictly newer versions and
 * then runs Tick at once. Tick repeats the projection but uses the applied map to skip avatars
 * already brought up to the current version. Requests go the other way: Request numbers each one,
 * sends it through the client and hears the verdict later through Apply(ShopResult).
 */
using System.Collections.Generic;
using CallaDex.Cart;
using CallaDex.Cosmetics;
using CallaDex.Core;
using CallaDex.Network.Proto;
using CallaDex.Player;
using UnityEngine;
using CartPurchaseStock = CallaDex.Cart.CartPurchaseStock;

namespace CallaDex.Network.Dedicated
{
    /// <summary>
    /// The dedicated build's reading of the shop. The server publishes one
    /// document - the carts, the spawned players' garments and their
    /// carrying - and every newer copy of it is applied here.
    /// </summary>
    public sealed class DedicatedShopState
    {
        public const int TakeCarriedCart = 6;

        private readonly DedicatedSessionClient client;
        private ShopState snapshot;
        /// <summary>
        /// The first id handed out is 1, so Request's return of 0 for an unsent request can be told
        /// apart from a sent one.
        /// </summary>
        private uint nextRequest;

        public DedicatedShopState(DedicatedSessionClient client)
        {
            this.client = client;
        }

        public ShopState Snapshot { get { return snapshot; } }
        public event System.Action<uint, bool> OnResult;
        public event System.Action<ShopRequest> OnRequested;

        public bool Apply(ShopState state)
        {
            // A null state, or one whose version is not above the held one, is refused; with no
            // snapshot held, any version is taken. Example: holding version 5, a version 5 copy
            // returns false and version 6 replaces it.
            if (state == null || (snapshot != null && state.Version <= snapshot.Version))
            {
                return false;
            }
            // Keeps a clone rather than the caller's object, then projects it straight away
            // instead of waiting for the next Tick.
            snapshot = state.Clone();
            Tick();
            return true;
        }

        public void Apply(ShopResult result)
        {
            // Passes the server's verdict on with the id Request returned, so listeners can match
            // answers to their own requests.
            if (OnResult != null) OnResult(result.RequestId, result.Success);
        }

        public uint Request(int action, int itemId = 0, int targetKind = 0,
            CosmeticOutfitDraft outfit = null, ulong expectedInstanceId = 0UL)
        {
            // Returns 0 without sending when there is no client or it is not yet welcomed.
            if (client == null || !client.IsWelcomed) return 0;
            // Generation stamps the request with the client's current scene generation.
            var request = new ShopRequest
            {
                RequestId = ++nextRequest,
                Generation = client.SceneGeneration,
                Action = action,
                ItemId = itemId,
                TargetKind = targetKind,
                ExpectedInstanceId = expectedInstanceId
            };
            if (outfit != null)
            {
                // The outfit always goes as three positional entries for slots 0 to 2, with an
                // empty string for an empty slot, so position stands for slot.
                for (var i = 0; i < 3; i++)
                {
                    request.Outfit.Add(outfit.Get((CosmeticSlot)i)?.ItemId ?? string.Empty);
                }
            }
            client.Send(new Envelope { ShopRequest = request });
            if (OnRequested != null) OnRequested(request);
            return request.RequestId;
        }

        /// <summary>
        /// Each wrapper sends a fixed action code with the cart kind or horse stage in ItemId, and
        /// returns the request id or 0.
        /// </summary>
        public uint Unequip(CartKind kind) { return Request(7, (int)kind); }
        public uint Equip(CartKind kind) { return Request(8, (int)kind); }
        public uint BuyHorse(int stage) { return Request(9, stage); }
        public uint CancelHorse(int stage) { return Request(10, stage); }
        public uint BuyCart(CartKind kind) { return Request(11, (int)kind); }
        public uint BuyCartUpgrade(CartKind kind) { return Request(12, (int)kind); }
        public uint CancelCart(CartKind kind) { return Request(13, (int)kind); }
        public uint CancelCartUpgrade(CartKind kind) { return Request(14, (int)kind); }

        /// <summary>Safe to call every frame once welcomed; re-applies onto
        /// each spawned avatar only when its copy is not current.</summary>
        public void Tick()
        {
            if (snapshot == null || client == null || !client.IsWelcomed) return;
            var roster = GameManager.Instance != null ? GameManager.Instance.CartRoster : null;
            // A missing purchase stock becomes the default struct, and SoldMask is narrowed to a
            // byte.
            if (roster != null) roster.ApplyPurchaseStock(snapshot.PurchaseStock == null ? default(CartPurchaseStock) : new CartPurchaseStock
            {
                Visit = snapshot.PurchaseStock.Visit, First = snapshot.PurchaseStock.First,
                Second = snapshot.PurchaseStock.Second, SoldMask = (byte)snapshot.PurchaseStock.SoldMask
            });
            if (roster != null) roster.ApplyDedicatedRoster(snapshot.Roster, snapshot.Owned,
                snapshot.HorseStage, snapshot.HorsePending);
            if (roster != null) roster.ApplyUpgradeStock(CallaDex.Cart.CartUpgradeStock.From(snapshot.UpgradeStock));
            foreach (var state in snapshot.Players)
            {
                GameObject actor;
                if (!client.Players.TryGetSpawned(state.ClientId, out actor)) continue;
                (GameObject, uint) last;
                // Skips a player whose recorded pair is this same GameObject and this snapshot
                // version; a respawned avatar is a new object and so is dressed again.
                if (applied.TryGetValue(state.ClientId, out last) && last.Item1 == actor && last.Item2 == snapshot.Version) continue;
                if (ApplyPlayer(actor, state, roster != null ? roster.Catalog : null))
                {
                    // Recorded only when ApplyPlayer reports success, so a failed attempt is
                    // retried on the next Tick.
                    applied[state.ClientId] = (actor, snapshot.Version);
                }
            }
        }

        /// <summary>
        /// Per client id, the avatar and snapshot version last applied successfully.
        /// </summary>
        private readonly Dictionary<ulong, (GameObject, uint)> applied =
            new Dictionary<ulong, (GameObject, uint)>();

        public static bool ApplyPlayer(GameObject actor, ShopPlayer state, CartCatalog catalog)
        {
            // Missing cosmetics and carry components are added, so a bare avatar can be dressed.
            if (!actor.TryGetComponent(out PlayerCosmetics cosmetics))
                cosmetics = actor.AddComponent<PlayerCosmetics>();
            cosmetics.ApplyReplicatedOutfit(state.OwnedCosmetics, state.Outfit);
            if (!actor.TryGetComponent(out PlayerCartCarry carry))
                carry = actor.AddComponent<PlayerCartCarry>();
            // A non-negative upgrade wins over a carried cart; success needs the carry component
            // to report the upgrade part with a source.
            if (state.CarriedUpgrade >= 0)
            {
                carry.ApplyUpgradeReplica(state.CarriedUpgrade);
                return carry.IsUpgradePart && carry.UpgradeSource != null;
            }
            // Otherwise a non-negative cart is shown as a pending purchase, succeeding only once
            // the component reports that state.
            if (state.CarriedCart >= 0)
            {
                carry.ApplyPendingReplica(state.CarriedCart, catalog);
                return carry.IsPendingPurchase;
            }
            // Carrying nothing: whatever is held is put down and the player counts as done.
            carry.TryPutDown(out _);
            return true;
        }

        public void ResetScene()
        {
            // With no snapshot the next Apply accepts any version, and clearing applied forces
            // every avatar to be dressed again.
            snapshot = null;
            applied.Clear();
        }

        public void Reset()
        {
            ResetScene();
            // Listeners receive request id 0 with failure; no sent request carries id 0.
            if (OnResult != null) OnResult(0, false);
        }
    }
}

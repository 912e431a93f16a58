/*
 * Adapts the live Unity scene to the slot and stop cart rule interfaces, looking up the stage
 * manager, the cart of the given kind and the player's body afresh on every call. Its only held
 * state is a combat world used for player positions. SceneSlotWorld answers the slot rules' checks
 * and carries out their side effects: paying mood, awarding acorns and handing out road tiles or
 * items. SceneStopCartWorld reuses a SceneSlotWorld for player checks and adds the stop cart's own
 * state write and a bomb-in-hand check. A missing scene object usually yields false, -1, 0 or no
 * action rather than an exception.
 */
using UnityEngine;
using CallaDex.Combat;
using CallaDex.Core;
using CallaDex.Items;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using CallaDex.Player;
using CallaDex.Stage;

namespace CallaDex.Cart
{
    public sealed class SceneSlotWorld : ISlotWorld
    {
        private readonly SceneCombatWorld combatWorld;

        public SceneSlotWorld(IAdvanceLink link)
        {
            // Positions are the only thing taken from the combat world; every other query goes
            // straight to the scene.
            combatWorld = new SceneCombatWorld(link, null);
        }

        /// <summary>
        /// False when the scene has no StageManager, so no use can start or continue outside a
        /// running stage.
        /// </summary>
        public bool InProgress =>
            SceneObjects<StageManager>.FindAny() is var stages && stages != null
            && stages.CurrentState == StageStateType.InProgress;

        /// <summary>
        /// Taking output is allowed in InProgress or Clear (the king arrived), a different set of states from
        /// InProgress, so rewards can still be collected after uses are no longer accepted.
        /// </summary>
        public bool Playing =>
            SceneObjects<StageManager>.FindAny() is var stages && stages != null
            && (stages.CurrentState == StageStateType.InProgress
                || stages.CurrentState == StageStateType.Clear);

        /// <summary>
        /// The cart is returned through Unity's object-to-bool conversion; when no slot cart
        /// exists, state is left at its default.
        /// </summary>
        public bool TryGetSlot(out FunctionalCartState state)
        {
            var cart = FunctionalCart.Find(CartKind.Slot);
            state = cart ? cart.State : default;
            return cart;
        }

        public void SetSlot(FunctionalCartState state) => FunctionalCart.Find(CartKind.Slot)?.SetSlotState(state);
        public bool IsMember(ulong playerId) => CombatPlayers.Find(playerId) != null;
        /// <summary>
        /// The body is looked up once and passed to the private overload, which also serves
        /// UserReason.
        /// </summary>
        public bool IsAlive(ulong playerId) => IsAlive(playerId, CombatPlayers.Find(playerId));

        /// <summary>
        /// A player counts as dead without a body, once executed, or when the combat authority
        /// reports HP at or below zero; with no combat authority, a present and unexecuted body
        /// counts as alive.
        /// </summary>
        private static bool IsAlive(ulong playerId, GameObject body)
        {
            if (body == null || body.GetComponent<PlayerExecutionState>() is { IsExecuted: true }) return false;
            var authority = CombatAuthorityService.Current;
            return authority == null || authority.HpOf(playerId) > 0f;
        }

        /// <summary>
        /// Lets SlotAuthority.Tick get both the left and died checks from a single body lookup;
        /// Unspecified means there is no reason to cancel.
        /// </summary>
        internal CartActionReason UserReason(ulong playerId)
        {
            var body = CombatPlayers.Find(playerId);
            if (body == null) return CartActionReason.UserLeft;
            if (!IsAlive(playerId, body)) return CartActionReason.UserDied;
            return CartActionReason.Unspecified;
        }

        /// <summary>
        /// Hands count as empty only when a body exists, FunctionalCart.HandsFree agrees, and no
        /// PlayerCorpseCarrier on the body or its parents is carrying; having no carrier component
        /// passes the pattern.
        /// </summary>
        public bool HandsEmpty(ulong playerId)
        {
            var body = CombatPlayers.Find(playerId);
            return body && FunctionalCart.HandsFree(body)
                && body.GetComponentInParent<PlayerCorpseCarrier>() is not { IsCarrying: true };
        }

        /// <summary>
        /// The 3D X and Z become the 2D x and y, so height is ignored when SlotAuthority measures
        /// drift from the start anchor.
        /// </summary>
        public bool TryGetPosition(ulong playerId, out Vector2 position)
        {
            var found = combatWorld.TryGetPosition(playerId, out var point);
            position = found ? new Vector2((float)point.X, (float)point.Z) : default;
            return found;
        }

        /// <summary>
        /// Needs both the cart and the body in the scene, within a reach radius of 3.5 units; the
        /// stop cart uses the same radius.
        /// </summary>
        public bool InReach(ulong playerId)
        {
            var cart = FunctionalCart.Find(CartKind.Slot);
            var body = CombatPlayers.Find(playerId);
            return cart && body && FunctionalCart.CanReach(body, cart.transform, 3.5f);
        }

        /// <summary>
        /// The cost is applied as a negative mood delta; without a KingManager nothing is charged.
        /// </summary>
        public void PayMood(float cost)
        {
            var keeper = Object.FindAnyObjectByType<KingManager>();
            if (keeper) keeper.ApplyMoodDelta(-cost);
        }

        /// <summary>
        /// Prefers the GameManager's wallet and falls back to any UpgradePointWallet in the scene;
        /// with neither, the acorns are dropped.
        /// </summary>
        public void AwardAcorns(int amount)
        {
            var wallet = GameManager.Instance != null ? GameManager.Instance.UpgradePoints : null;
            if (wallet == null) wallet = Object.FindAnyObjectByType<UpgradePointWallet>();
            if (wallet) wallet.AwardTreasure(amount);
        }

        /// <summary>
        /// Catalog index of the road tile definition, or -1 when no catalog is found; SlotAuthority
        /// compares a cart's OutputItem against it to choose the partial-take path.
        /// </summary>
        public int RoadTileItem
        {
            get
            {
                var catalog = Catalog();
                return catalog ? catalog.IndexOf(catalog.ByCategory(ItemCategory.RoadTile)) : -1;
            }
        }

        /// <summary>
        /// Returns the index of the first definition whose SheetId matches, or -1 when there is no
        /// catalog or no match; SlotAuthority passes this as the lookup for reward reservation.
        /// </summary>
        public int TributeItem(string sheetId)
        {
            var catalog = Catalog();
            if (catalog == null || catalog.Definitions == null) return -1;
            foreach (var definition in catalog.Definitions)
            {
                if (definition != null && definition.SheetId == sheetId) return catalog.IndexOf(definition);
            }
            return -1;
        }

        /// <summary>
        /// Gives only what fits: with capacity 10, count 7 and amount 5, 3 tiles are added and 3 is
        /// returned. It returns 0 when the player is full or AddRoadTile fails, so the caller can
        /// keep the rest in the output.
        /// </summary>
        public int GiveRoadTiles(ulong playerId, int amount)
        {
            var body = CombatPlayers.Find(playerId);
            var carry = body ? body.GetComponent<PlayerRoadTileCarry>() : null;
            if (carry == null) return 0;
            var given = Mathf.Min(amount, carry.Capacity - carry.Count);
            return given > 0 && carry.AddRoadTile(given) ? given : 0;
        }

        /// <summary>
        /// The index is resolved through the receiving player's catalog, and MakeRoomForLoot runs
        /// only after a definition is found.
        /// </summary>
        public bool GiveItem(ulong playerId, int itemIndex)
        {
            var body = CombatPlayers.Find(playerId);
            var carry = body ? body.GetComponent<PlayerLootCarry>() : null;
            var definition = carry && carry.Catalog ? carry.Catalog.ByIndex(itemIndex) : null;
            return definition && FunctionalCart.MakeRoomForLoot(body) && carry.TryStore(definition);
        }

        /// <summary>
        /// Takes the catalog of whichever PlayerLootCarry the scene search returns first.
        /// </summary>
        private static ItemCatalog Catalog()
        {
            var carry = Object.FindAnyObjectByType<PlayerLootCarry>();
            return carry ? carry.Catalog : null;
        }
    }

    public sealed class SceneStopCartWorld : IStopCartWorld
    {
        private readonly SceneSlotWorld players;
        private readonly IAdvanceLink link;

        public SceneStopCartWorld(IAdvanceLink link)
        {
            this.link = link;
            players = new SceneSlotWorld(link);
        }

        public bool InProgress => players.InProgress;
        /// <summary>
        /// Both membership and liveness must hold.
        /// </summary>
        public bool IsAlive(ulong playerId) => players.IsMember(playerId) && players.IsAlive(playerId);
        public bool IsSlotUser(ulong playerId) => SlotOccupancy.IsUsing(playerId);

        public bool TryGetStop(out FunctionalCartState state)
        {
            var cart = FunctionalCart.Find(CartKind.Stop);
            state = cart ? cart.State : default;
            return cart;
        }

        /// <summary>
        /// The cart state is written first; while it is processing, the carriage mover is told to
        /// start the stop effect with the event id and start time.
        /// </summary>
        public void SetStop(FunctionalCartState state)
        {
            FunctionalCart.Find(CartKind.Stop)?.SetStopState(state);
            if (state.Processing) Object.FindAnyObjectByType<KingCarriageMover>()?.BeginStopCartEffect(state.StopEventId, state.StartedAt);
        }

        public bool HandsEmpty(ulong playerId)
        {
            // The slot world's checks (body, free hands, no corpse) come first; a bomb is checked
            // only after they pass.
            if (!players.HandsEmpty(playerId)) return false;
            // A bomb also occupies the hands.
            if (link.Authority != null)
            {
                // Any bomb held by this player counts; without an authority, bombs are not checked
                // at all.
                foreach (var bomb in link.Authority.Bombs.Bombs)
                {
                    if (bomb.HolderKind == HolderKind.Player && bomb.HolderId == playerId) return false;
                }
            }
            return true;
        }

        public bool InReach(ulong playerId)
        {
            var cart = FunctionalCart.Find(CartKind.Stop);
            var body = CombatPlayers.Find(playerId);
            // Same 3.5-unit reach as the slot cart, measured to the stop cart's transform.
            return cart && body && FunctionalCart.CanReach(body, cart.transform, 3.5f);
        }
    }
}

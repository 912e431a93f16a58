/*
 * Finds, for one scene, the things enemy bandits may steal, then checks and carries out each
 * theft. Refresh snapshots the scene's item pickups and rebuilds floor candidates only when that
 * snapshot or the terrain revision changes. RefreshSources then rebuilds the cart, slot-cart and
 * chest candidates on every call, keeping each source object in a dictionary keyed by the
 * candidate's ground id. Callers read Candidates, recheck a choice with Available or Current, and
 * complete it with Transfer, all of which resolve objects through those dictionaries, so their
 * answers reflect the last Refresh. HasGroundTribute asks whether any source exists without
 * building candidates.
 */
using System.Collections.Generic;
using CallaDex.Cart;
using CallaDex.Core;
using CallaDex.Items;
using CallaDex.Network.Proto;
using CallaDex.Player;
using CallaDex.Stage;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace CallaDex.Enemy
{
    public sealed class SceneEnemyTheftWorld
    {
        private readonly EnemyNavigationWorld navigation;
        private readonly ItemCatalog catalog;
        private readonly Scene scene;
        /// <summary>
        /// Floor items kept by the last floor rebuild, keyed by the holding's instance id;
        /// Available and Transfer resolve floor candidates through this map.
        /// </summary>
        private readonly Dictionary<ulong, Item> items = new Dictionary<ulong, Item>();
        /// <summary>
        /// Craft carts, the slot cart and unopened chests kept by the last RefreshSources, each
        /// keyed by the id built with SourceId.
        /// </summary>
        private readonly Dictionary<ulong, TrainCart> carts = new Dictionary<ulong, TrainCart>();
        private readonly Dictionary<ulong, FunctionalCart> slots = new Dictionary<ulong, FunctionalCart>();
        private readonly Dictionary<ulong, LootChest> chests = new Dictionary<ulong, LootChest>();
        /// <summary>
        /// Scene pickups sorted by entity id; the list is refilled only when the pickup registry
        /// version changes.
        /// </summary>
        private readonly List<ItemPickup> pickups = new List<ItemPickup>();
        /// <summary>
        /// Both start at -1, so the first Refresh normally refills the pickup cache and rebuilds
        /// floor candidates.
        /// </summary>
        private int registryVersion = -1;
        private int terrainRevision = -1;
        /// <summary>
        /// One tuple per pickup: item, position, ground flag, definition, amount, instance id and
        /// origin, compared element by element to detect any change.
        /// </summary>
        private List<(Item, Vector3, bool, ItemDefinition, int, ulong, int)> states =
            new List<(Item, Vector3, bool, ItemDefinition, int, ulong, int)>();
        /// <summary>
        /// Second buffer, swapped with states after a rebuild so the two lists are reused rather
        /// than reallocated.
        /// </summary>
        private List<(Item, Vector3, bool, ItemDefinition, int, ulong, int)> nextStates =
            new List<(Item, Vector3, bool, ItemDefinition, int, ulong, int)>();
        public readonly List<EnemyTheftCandidate> Candidates = new List<EnemyTheftCandidate>();
        /// <summary>
        /// Counts floor-candidate rebuilds only; a Refresh that finds nothing changed leaves it as
        /// it is.
        /// </summary>
        public int CandidateBuildCount { get; private set; }
        /// <summary>
        /// Returns 0 when no catalog was found or the index has no entry.
        /// </summary>
        public float MoodBonus(int index) => catalog?.ByIndex(index)?.MoodBonus ?? 0f;
        /// <summary>
        /// Sets the top bit, puts the tag from bit 32 up and the key's 32 bits below, so different
        /// source kinds never share an id; tag 2 with key 5 gives 0x8000000200000005, and a
        /// negative key keeps its two's-complement bits.
        /// </summary>
        private static ulong SourceId(int tag, int key) => 0x8000000000000000UL | ((ulong)tag << 32) | (uint)key;

        public SceneEnemyTheftWorld(Scene scene, EnemyNavigationWorld navigation) : this(scene, navigation, null)
        {
        }
        /// <summary>
        /// navigationRevision lets the caller supply the terrain revision; without it Refresh reads
        /// navigation.Revision.
        /// </summary>
        internal SceneEnemyTheftWorld(Scene scene, EnemyNavigationWorld navigation, int? navigationRevision)
        {
            this.navigation = navigation;
            this.scene = scene;
            // The catalog comes from the player's loot carry, else from an item spawner; it may
            // stay null, which leaves road-tile and acorn indexes at -1.
            var carry = Object.FindAnyObjectByType<PlayerLootCarry>();
            catalog = carry != null ? carry.Catalog : null;
            if (catalog == null) catalog = Object.FindAnyObjectByType<ItemSpawner>()?.Catalog;
            if (navigationRevision.HasValue) Refresh(navigationRevision.Value);
            else Refresh();
        }

        /// <summary>
        /// Returns -1 for anything an enemy should not target; otherwise the priority
        /// PriorityForShape derives from category, amount, resource type and catalog index, which
        /// is -1 without a catalog.
        /// </summary>
        private static int GroundPriority(Item item, Scene scene, EnemyNavigationWorld navigation, ItemCatalog catalog)
        {
            if (navigation == null || item == null || item.gameObject.scene != scene || !IsGroundItem(item)
                || item.Definition == null)
                return -1;
            int priority = EnemyTheft.PriorityForShape((int)item.Category, item.Amount,
                (int)item.ResourceType, catalog != null ? catalog.IndexOf(item.Definition) : -1);
            var position = item.transform.position;
            // CanMove from the position to itself tests that the item's own spot is navigable.
            return priority < 0 || !navigation.CanMove(position, position) ? -1 : priority;
        }

        /// <summary>
        /// Stops at the first stealable source found; it uses the same conditions as Refresh,
        /// except that chests count here when interactable rather than when unopened.
        /// </summary>
        public static bool HasGroundTribute(Scene scene, EnemyNavigationWorld navigation)
        {
            var carry = Object.FindAnyObjectByType<PlayerLootCarry>();
            var catalog = carry?.Catalog;
            if (catalog == null) catalog = Object.FindAnyObjectByType<ItemSpawner>()?.Catalog;
            foreach (var pickup in SceneObjects<ItemPickup>.Objects)
                if (pickup != null && GroundPriority(pickup.SourceItem, scene, navigation, catalog) >= 0)
                    return true;
            foreach (var cart in SceneObjects<TrainCart>.Objects)
                if (cart != null && catalog?.ByCategory(ItemCategory.RoadTile) != null
                        && cart.gameObject.scene == scene && cart.isActiveAndEnabled
                        && cart.Kind == CartKind.Craft && cart.GetComponent<CartTrainFollower>() is var follower
                        && follower != null && follower.Front != null && cart.Inventory?.StoredOutput > 0)
                    return true;
            var slot = FunctionalCart.Find(CartKind.Slot);
            // With no catalog the right side is null, so the comparison is false and the slot cart
            // never counts.
            if (slot != null && slot.gameObject.scene == scene && slot.isActiveAndEnabled
                    && slot.GetComponent<CartTrainFollower>() is var slotFollower
                    && slotFollower != null && slotFollower.Front != null && slot.State.Output > 0
                    && slot.State.OutputItem == catalog?.IndexOf(
                        catalog.ByCategory(ItemCategory.RoadTile)))
                return true;
            foreach (var chest in SceneObjects<LootChest>.Objects)
                if (chest != null && chest.gameObject.scene == scene && chest.isActiveAndEnabled
                        && chest.IsInteractable)
                    return true;
            return false;
        }

        public void Refresh() => Refresh(navigation.Revision);
        /// <summary>
        /// Rebuilds floor candidates only when the pickups or the terrain revision changed, then
        /// always rebuilds the other sources.
        /// </summary>
        internal void Refresh(int terrain)
        {
            int versionNow = SceneObjects<ItemPickup>.Version;
            if (registryVersion != versionNow)
            {
                pickups.Clear();
                foreach (var item in SceneObjects<ItemPickup>.Objects)
                    if (item != null && item.gameObject.scene == scene)
                        pickups.Add(item);
                // Sorting by entity id gives a stable order, so states and nextStates line up
                // index by index.
                pickups.Sort((a, b) => a.GetEntityId() < b.GetEntityId() ? -1
                    : a.GetEntityId() > b.GetEntityId() ? 1 : 0);
                registryVersion = versionNow;
            }
            nextStates.Clear();
            foreach (var pickup in pickups)
            {
                if (pickup == null) continue;
                var item = pickup.GetComponent<Item>();
                if (item == null) continue;
                var position = item.transform.position;
                nextStates.Add((item, position, IsGroundItem(item), item.Definition,
                    item.Amount, item.InstanceId, (int)item.Origin));
            }
            // A moved, picked-up, dropped or altered item, a different pickup count or a new
            // terrain revision forces a rebuild; tuple Equals compares all seven fields.
            bool unchanged = terrainRevision == terrain && states.Count == nextStates.Count;
            for (int i = 0; unchanged && i < states.Count; i++)
                unchanged = states[i].Equals(nextStates[i]);
            if (unchanged)
            {
                // Floor candidates stay as they are, but cart, slot and chest candidates are still
                // rebuilt.
                RefreshSources();
                return;
            }

            terrainRevision = terrain;
            CandidateBuildCount++;
            items.Clear();
            Candidates.Clear();
            foreach (var pickup in pickups)
            {
                if (pickup == null) continue;
                var item = pickup.GetComponent<Item>();
                // An item must pass the ground, scene, navigation and shape checks and then a
                // non-negative holding priority to become a candidate.
                if (GroundPriority(item, scene, navigation, catalog) < 0) continue;
                var holding = item.CaptureHolding(catalog);
                if (EnemyTheft.Priority(holding) < 0) continue;
                var position = item.transform.position;
                items[holding.InstanceId] = item;
                Candidates.Add(new EnemyTheftCandidate(
                    holding.InstanceId, new Vector2(position.x, position.z), holding,
                    EnemyTheftSource.Floor, 0));
            }
            for (int i = 0; i < nextStates.Count; i++)
            {
                var state = nextStates[i];
                state.Item6 = state.Item1.InstanceId;
                nextStates[i] = state;
            }
            // Swapping keeps the new snapshot in states; the old list is cleared and refilled on
            // the next call.
            var oldStates = states;
            states = nextStates;
            nextStates = oldStates;
            RefreshSources();
        }
        private void RefreshSources()
        {
            // Removes only the previous cart, slot and chest candidates, so floor candidates
            // survive.
            Candidates.RemoveAll(candidate => candidate.Source != EnemyTheftSource.Floor);
            carts.Clear();
            slots.Clear();
            chests.Clear();
            // Stays -1 when the catalog is missing or has no road tile, and then no craft cart is
            // offered.
            int roadTileIndex = catalog?.IndexOf(catalog.ByCategory(ItemCategory.RoadTile)) ?? -1;
            foreach (var cart in SceneObjects<TrainCart>.Objects)
            {
                if (cart == null || cart.gameObject.scene != scene || !cart.isActiveAndEnabled
                        || roadTileIndex < 0 || cart.Kind != CartKind.Craft
                        || !(cart.GetComponent<CartTrainFollower>() is { Front: { } })
                        || cart.Inventory == null || cart.Inventory.StoredOutput <= 0)
                    continue;
                // Each craft cart gets its own id, keyed by the cart object's instance id, so
                // every candidate maps back to its own cart.
                ulong id = SourceId(1, cart.GetInstanceID());
                var position = cart.transform.position;
                carts[id] = cart;
                // Offers at most 3 tiles: stored output 5 gives an amount of 3, stored output 2
                // gives 2.
                Candidates.Add(new EnemyTheftCandidate(id,
                    new Vector2(position.x, position.z),
                    new Holding
                    {
                        InstanceId = id, Category = (int)ItemCategory.RoadTile,
                        ItemIndex = roadTileIndex,
                        Amount = Mathf.Min(3, cart.Inventory.StoredOutput),
                        Resource = -1, Origin = ItemOrigin.Gathered
                    }, EnemyTheftSource.Cart, (int)cart.Kind));
            }
            var slot = FunctionalCart.Find(CartKind.Slot);
            if (slot != null && slot.gameObject.scene == scene && slot.isActiveAndEnabled
                    && slot.GetComponent<CartTrainFollower>() is { Front: { } } follower
                    && slot.State.Output > 0 && slot.State.OutputItem == roadTileIndex)
            {
                // Only one slot cart is looked up, so its id is fixed by the tag and the slot
                // kind.
                ulong id = SourceId(3, (int)CartKind.Slot);
                var position = slot.transform.position;
                slots[id] = slot;
                Candidates.Add(new EnemyTheftCandidate(id,
                    new Vector2(position.x, position.z),
                    new Holding
                    {
                        InstanceId = id, Category = (int)ItemCategory.RoadTile,
                        ItemIndex = roadTileIndex,
                        Amount = Mathf.Min(3, slot.State.Output),
                        Resource = -1, Origin = ItemOrigin.Gathered
                    }, EnemyTheftSource.SlotCart, (int)CartKind.Slot));
            }
            foreach (var chest in SceneObjects<LootChest>.Objects)
            {
                if (chest == null || chest.gameObject.scene != scene || !chest.isActiveAndEnabled
                        || chest.IsOpened)
                    continue;
                ulong id = SourceId(2, chest.ChestId);
                var position = chest.transform.position;
                // An acorn chest offers its whole acorn reward with the acorn catalog index, -1
                // without a catalog; any other chest offers one loot unit with index 0.
                bool acorns = chest.AcornReward > 0;
                chests[id] = chest;
                Candidates.Add(new EnemyTheftCandidate(id,
                    new Vector2(position.x, position.z),
                    new Holding
                    {
                        InstanceId = id,
                        Category = acorns ? (int)ItemCategory.Acorn : (int)ItemCategory.Loot,
                        ItemIndex = acorns ? catalog?.IndexOf(
                            catalog.ByCategory(ItemCategory.Acorn)) ?? -1 : 0,
                        Amount = acorns ? chest.AcornReward : 1,
                        Resource = -1, Origin = ItemOrigin.Chest
                    }, EnemyTheftSource.Chest, chest.ChestId));
            }
        }

        /// <summary>
        /// An item is on the ground when it is active, its pickup is interactable and no player
        /// carry, loot carry, cart, carriage or train follower is among its parents.
        /// </summary>
        private static bool IsGroundItem(Item item) =>
            item != null && item.isActiveAndEnabled && item.gameObject.activeInHierarchy &&
            item.GetComponent<ItemPickup>() is { IsInteractable: true } &&
            item.GetComponentInParent<PlayerCarry>() == null &&
            item.GetComponentInParent<PlayerLootCarry>() == null &&
            item.GetComponentInParent<TrainCart>() == null &&
            item.GetComponentInParent<KingCarriage>() == null &&
            item.GetComponentInParent<CartTrainFollower>() == null;

        /// <summary>
        /// Rechecks a candidate against the objects kept by the last refresh; an id not kept then
        /// is unavailable.
        /// </summary>
        public bool Available(EnemyTheftCandidate candidate)
        {
            if (candidate.Source == EnemyTheftSource.Cart)
                return carts.TryGetValue(candidate.GroundId, out var cart) && cart != null &&
                       cart.Inventory != null &&
                       cart.Inventory.StoredOutput >= candidate.Holding.Amount;
            if (candidate.Source == EnemyTheftSource.SlotCart)
                return slots.TryGetValue(candidate.GroundId, out var slot) && slot != null &&
                       slot.State.OutputItem == candidate.Holding.ItemIndex &&
                       slot.State.Output >= candidate.Holding.Amount;
            if (candidate.Source == EnemyTheftSource.Chest)
                return chests.TryGetValue(candidate.GroundId, out var chest) && chest != null && !chest.IsOpened;
            // A floor item must still be on the ground, on a navigable spot, and match a fresh
            // snapshot of itself through EnemyTheft.Same.
            if (!items.TryGetValue(candidate.GroundId, out var item) || !IsGroundItem(item)) return false;
            var position = item.transform.position;
            return navigation.CanMove(position, position) &&
                   EnemyTheft.Same(candidate, new EnemyTheftCandidate(candidate.GroundId,
                       new Vector2(position.x, position.z), item.CaptureHolding(catalog),
                       EnemyTheftSource.Floor, 0));
        }

        /// <summary>
        /// Returns true only when goods actually moved; it needs a target, a due theft timer and a
        /// candidate still available.
        /// </summary>
        public bool Transfer(EnemyBandit bandit, double now)
        {
            if (!bandit.Theft.Target.HasValue || !bandit.Theft.Due(now)) return false;
            var candidate = bandit.Theft.Target.Value;
            if (!Available(candidate)) return false;
            if (candidate.Source == EnemyTheftSource.Cart)
            {
                var cart = carts[candidate.GroundId];
                var position = cart.transform.position;
                // Cart and slot thefts require the bandit within 1.5 units on the XZ plane; the
                // cart's inventory calls AcceptTheft as part of taking its output.
                return Vector2.Distance(bandit.Position, new Vector2(position.x, position.z)) <= 1.5f &&
                       cart.Inventory.TryTakeOutput(candidate.Holding.Amount,
                           () => bandit.AcceptTheft(now, candidate.Holding));
            }
            if (candidate.Source == EnemyTheftSource.SlotCart)
            {
                var slot = slots[candidate.GroundId];
                var position = slot.transform.position;
                // The bandit must accept the holding first; the slot output is reduced only after
                // that succeeds.
                if (Vector2.Distance(bandit.Position, new Vector2(position.x, position.z)) > 1.5f
                    || !bandit.AcceptTheft(now, candidate.Holding)) return false;
                // Output 5 minus a take of 3 leaves 2; taking everything resets OutputItem to -1
                // before SetSlotState writes the state back.
                var state = slot.State;
                state.Output -= candidate.Holding.Amount;
                if (state.Output == 0) state.OutputItem = -1;
                slot.SetSlotState(state);
                return true;
            }
            // Chest candidates never transfer here; Chest hands the chest object to the caller
            // instead.
            if (candidate.Source == EnemyTheftSource.Chest)
                return false;
            // The item itself moves the holding and passes it to AcceptTheft.
            return Available(candidate) && items[candidate.GroundId].TryTransferForTheft(
                candidate.Holding, holding => bandit.AcceptTheft(now, holding));
        }
        /// <summary>
        /// Returns null for non-chest candidates or chests not kept by the last refresh.
        /// </summary>
        public LootChest Chest(EnemyTheftCandidate candidate) =>
            candidate.Source == EnemyTheftSource.Chest && chests.TryGetValue(candidate.GroundId, out var chest)
                ? chest : null;
        /// <summary>
        /// Floor candidates come back unchanged; others are matched to a rebuilt candidate with the
        /// same source and source id that still offers at least the old amount, otherwise the old
        /// candidate is returned.
        /// </summary>
        public EnemyTheftCandidate Current(EnemyTheftCandidate candidate)
        {
            if (candidate.Source == EnemyTheftSource.Floor) return candidate;
            foreach (var option in Candidates)
                if (option.Source == candidate.Source && option.SourceId == candidate.SourceId &&
                    option.Holding.Amount >= candidate.Holding.Amount) return option;
            return candidate;
        }
    }
}

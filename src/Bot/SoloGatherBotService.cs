/*
 * Drives one computer-controlled helper in a stage that has exactly one human player. It is
 * installed once, kept across scenes, and binds lazily to the stage objects it needs. Each
 * LateUpdate it does one of three things: removes the helper when the stage is not eligible,
 * mirrors a pushed remote state while a dedicated session is active, or, on the authority, spawns
 * and ticks the helper. Team signals go through IssueCommand, which sets Command and Mode. Tick
 * then dispatches to tool pickup and node gathering (Plan), hauling loose stone or sand to the
 * combine cart (TickHaul), or walking back to a caller (TickRecall). Every route comes from
 * SoloBotNavigation over grid cells blocked by obstructions, art cells, live nodes, unopened
 * chests and train bodies, with per-plan caches opened by BeginTravelPlan.
 */
using CallaDex.Core;
using CallaDex.Cart;
using CallaDex.Items;
using CallaDex.Network;
using CallaDex.Network.Advance;
using CallaDex.Network.Dedicated;
using CallaDex.Network.Proto;
using CallaDex.Player;
using CallaDex.Resource;
using CallaDex.Stage;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace CallaDex.Bot
{
    // Runs after all normal gameplay/network services have published their frame state.
    [DefaultExecutionOrder(30)]
    public sealed class SoloGatherBotService : MonoBehaviour
    {
        /// <summary>
        /// Tuning values filled from the "StageData/solo-bot" JSON text asset in Awake, or left at
        /// these defaults when that asset is absent.
        /// </summary>
        [System.Serializable]
        public sealed class Settings
        {
            public float moveSpeed = 5f;
            /// <summary>
            /// Body radius: sets the capsule radius, widens every train rectangle, and is the probe
            /// offset in TravelClearUncached.
            /// </summary>
            public float radius = 0.3f;
            /// <summary>
            /// One reach used for three things: tool pickup and node interaction distance, loose
            /// pickup distance in NearLoose, and handoff distance to the combine cart.
            /// </summary>
            public float gatherRange = 2.6f;
            /// <summary>
            /// Lateral half extents of a train part before the body radius is added; TrainWidth
            /// picks the king value for parts carrying a KingCarriage and the cart value otherwise.
            /// </summary>
            public float kingHalfWidth = 1.2f;
            public float cartHalfWidth = 0.9f;
            /// <summary>
            /// Longitudinal half extent shared by every train part, king or cart.
            /// </summary>
            public float vehicleHalfLength = 1.1f;
        }

        private static SoloGatherBotService instance;
        /// <summary>
        /// Last state handed over by ApplyRemote; while a dedicated session is active, LateUpdate
        /// only copies this into the local body and view.
        /// </summary>
        private static SoloBotState remote;
        public static SoloGatherBotService Instance => instance;
        public Transform Actor => actor != null ? actor.transform : null;
        /// <summary>
        /// Numeric activity code written by the planners and tick methods; Tick relies on 0, 4 and
        /// values of 9 or more as idle or waiting (player nudge applies) and on 1, 2 and 3 as
        /// gather states that may replan.
        /// </summary>
        public int Mode { get; private set; }
        public ToolType Tool => holder != null ? holder.HeldTool : ToolType.None;
        /// <summary>
        /// Set from the signal kind in IssueCommand and reset to 0 by Halt; 0 makes Tick return
        /// before any movement or work.
        /// </summary>
        public int Command { get; private set; }
        public ResourceType? Cargo => cargo;
        public int CargoAmount => cargoAmount;

        private Settings settings;
        private StageManager stage;
        private StageObstructionMap map;
        private KingManager king;
        private ItemSpawner spawner;
        private GameObject actor;
        private ResourceGatherer holder;
        private SoloBotView view;
        private ResourceNode target;
        /// <summary>
        /// Node this helper put into the Gathering state; SelectTarget suspends it when the target
        /// moves to a different node.
        /// </summary>
        private ResourceNode claimed;
        private ItemPickup toolTarget;
        /// <summary>
        /// Reused buffers for SceneObjects copies, so frequent scans do not allocate new lists.
        /// </summary>
        private readonly List<CallaDex.Cart.TrainCart> registeredCarts = new List<CallaDex.Cart.TrainCart>();
        private readonly List<ItemPickup> haulCandidates = new List<ItemPickup>();
        private readonly List<ItemPickup> collectCandidates = new List<ItemPickup>();
        private readonly List<ItemPickup> materialCandidates = new List<ItemPickup>();
        /// <summary>
        /// Haul failure memo with five kinds. Kinds 0 and 1 are material searches by resource slot,
        /// 2 and 3 are searches for an extra pickup near the current load, and 4 is the route to
        /// the combine cart. Each kind records the haul state hash, a valid flag and an expiry on
        /// haulClock.
        /// </summary>
        private readonly ulong[] failedHaulState = new ulong[5];
        private readonly bool[] failedHaulValid = new bool[5];
        private readonly double[] failedHaulUntil = new double[5];
        private ResourceType? cargo;
        private int cargoAmount;
        /// <summary>
        /// Per-trip carry cap; HaulLimit lowers it further to the combine cart's free room for the
        /// type.
        /// </summary>
        private const int HaulCapacity = 3;
        /// <summary>
        /// Extra pickups only count when they lie within this distance of collectOrigin, the first
        /// pickup taken on the current trip.
        /// </summary>
        private const float CollectRadius = 6f;
        /// <summary>
        /// Longest route, in world units from the actor through the cell centres, that PlanHaul
        /// accepts for a detour to an extra pickup.
        /// </summary>
        private const float CollectDetour = 8f;
        private Vector3 collectOrigin;
        private ItemPickup haulTarget;
        private TrainCart combine;
        private TrainCart craft;
        /// <summary>
        /// Seconds to wait before replanning after MoveSafely refused a step; it counts down in
        /// TickHaul.
        /// </summary>
        private float haulRetry;
        /// <summary>
        /// Hash from CaptureHaulState; compared against waitingHaulState to hold the wait latch and
        /// against failedHaulState to skip repeated searches.
        /// </summary>
        private ulong haulState;
        private ulong waitingHaulState;
        private bool haulWaiting;
        private double haulClock;
        /// <summary>
        /// Set by HaulFailed when a remembered failure is suppressing a search only because its
        /// expiry has not passed; WaitHaul then does not latch, so the search is tried again once
        /// the window ends.
        /// </summary>
        private bool haulDeferred;
        /// <summary>
        /// ItemPickup.NavigationVersion seen at the last candidate refresh; together with
        /// candidatesValid it lets RefreshHaulCandidates skip rescans.
        /// </summary>
        private uint candidateVersion;
        private bool candidatesValid;
        private ResourceNode[] nodes;
        /// <summary>
        /// Layout that nodes, chests and the parsed cell tables were built from; Tick and
        /// IssueCommand rebuild them when map.Layout no longer matches.
        /// </summary>
        private StageLayoutData boundLayout;
        private LootChest[] chests;
        private Vector2Int startCell;
        /// <summary>
        /// Search scratch space passed to every SoloBotNavigation.Find call and reused between
        /// searches.
        /// </summary>
        private readonly SoloBotNavigation.Workspace navigation = new SoloBotNavigation.Workspace();
        /// <summary>
        /// Current route as grid cells, with waypoint as the index of the next cell to walk to; a
        /// null path means a plan is needed.
        /// </summary>
        private List<Vector2Int> path;
        private int waypoint;
        /// <summary>
        /// unscaledTime after which LateUpdate may try Bind again; bind attempts are spaced 0.5
        /// seconds apart.
        /// </summary>
        private float nextBind;
        /// <summary>
        /// True only while Tick is inside target.Hit, so Produced reacts only to completions caused
        /// by this helper's own work.
        /// </summary>
        private bool applyingWork;

        /// <summary>
        /// King carriage and active cart followers, rebuilt by RefreshTrain; trainWidths caches
        /// each part's lateral half extent.
        /// </summary>
        private readonly List<Transform> train = new List<Transform>();
        private readonly List<CallaDex.Stage.KingCarriage> registeredCarriages = new List<CallaDex.Stage.KingCarriage>();
        private readonly List<CallaDex.Cart.CartTrainFollower> registeredFollowers = new List<CallaDex.Cart.CartTrainFollower>();
        private readonly Dictionary<Transform, float> trainWidths = new Dictionary<Transform, float>();
        private readonly List<Vector2Int> smoothRoute = new List<Vector2Int>();
        /// <summary>
        /// Cells whose centres fall inside a train rectangle this call, and the subset covered by
        /// the combine cart; the last* sets keep the previous result so trainCellVersion only
        /// increments on a real change.
        /// </summary>
        private readonly HashSet<Vector2Int> trainCells = new HashSet<Vector2Int>();
        private readonly HashSet<Vector2Int> trainDestinationCells = new HashSet<Vector2Int>();
        private readonly HashSet<Vector2Int> lastTrainCells = new HashSet<Vector2Int>();
        private readonly HashSet<Vector2Int> lastTrainDestinationCells = new HashSet<Vector2Int>();
        /// <summary>
        /// Caches that are valid only while travelPlanDepth is above zero: static cell answers,
        /// unopened chest cells, segment results and frozen train poses. The outermost TravelPlan
        /// clears them.
        /// </summary>
        private readonly Dictionary<Vector2Int, bool> staticCells = new Dictionary<Vector2Int, bool>();
        private readonly HashSet<Vector2Int> chestCells = new HashSet<Vector2Int>();
        private readonly Dictionary<(Vector3, Vector3), bool> travelSegments = new Dictionary<(Vector3, Vector3), bool>();
        private readonly List<TrainSnapshot> trainSnapshot = new List<TrainSnapshot>();
        /// <summary>
        /// Parsed from the layout JSON: extra bot-only blocked cells, cells mapped to the node ids
        /// standing on them, and nodes indexed by DedicatedWorldView.CellId.
        /// </summary>
        private HashSet<Vector2Int> artBlocked = new HashSet<Vector2Int>();
        private Dictionary<Vector2Int, int[]> nodeCells = new Dictionary<Vector2Int, int[]>();
        private Dictionary<int, ResourceNode> nodesById = new Dictionary<int, ResourceNode>();
        private float trainRefresh;
        /// <summary>
        /// Nesting depth of open travel plans; caches are filled at the first level and cleared
        /// when it returns to zero.
        /// </summary>
        private int travelPlanDepth;
        /// <summary>
        /// Tool spawn cells from the layout; Spawn refuses to place the helper on any of them.
        /// </summary>
        private HashSet<Vector2Int> toolSpawnCells = new HashSet<Vector2Int>();

        private readonly List<ItemPickup> toolCandidates = new List<ItemPickup>();
        private Vector3 recallDestination;
        /// <summary>
        /// Recall ends once the body is within this distance of the caller's recorded position with
        /// a clear line to it.
        /// </summary>
        private const float RecallDistance = 2f;
        /// <summary>
        /// How far in front of, behind or beside the body a dropped item is placed.
        /// </summary>
        private const float DropDistance = 0.9f;

        /// <summary>
        /// Returns true when nothing is carried or when the spawner placed the whole load at
        /// DropPoint. On failure the cargo is kept and false is returned, so IssueCommand and
        /// RemoveActor stop rather than lose the load.
        /// </summary>
        private bool ReleaseCargo()
        {
            if (!cargo.HasValue) return true;
            if (spawner == null || !spawner.TrySpawn(spawner.Resolve(cargo.Value), DropPoint(), cargoAmount, out _)) return false;
            cargo = null;
            cargoAmount = 0;
            return true;
        }

        /// <summary>
        /// Enters a haul wait. Mode becomes 10 for stone cargo, 11 for other cargo, 12 when empty
        /// and full is set, or 9 otherwise. The current haul state is recorded, so TickHaul stays
        /// idle until CaptureHaulState produces a different hash.
        /// </summary>
        private void WaitHaul(bool full)
        {
            Mode = cargo.HasValue ? cargo.Value == ResourceType.Stone ? 10 : 11 : full ? 12 : 9;
            path = null;
            haulTarget = null;
            haulRetry = 0f;
            haulWaiting = !haulDeferred;
            waitingHaulState = haulState;
        }

        /// <summary>
        /// True when a body standing at from can take an item at to. The item must be within
        /// gatherRange on the body's height, the sampled straight line must cross no blocking cell
        /// (the item's own cell may be art-blocked), and no train part may lie across the segment.
        /// </summary>
        private bool NearLoose(Vector3 from, Vector3 to)
        {
            to.y = from.y;
            var looseCell = RoadGrid.WorldToCell(to);
            return Vector3.Distance(from, to) <= settings.gatherRange
                && HaulApproachClear(from, to, looseCell)
                && !TrainSegmentBlocked(from, to);
        }

        /// <summary>
        /// Samples the straight line every 0.25 units, ends included, against PickupBlocked rather
        /// than the cached StaticBlocked. For example, a 1.0 unit line gives steps 4 and five
        /// samples. Art blocking is ignored only on the cell equal to looseCell.
        /// </summary>
        private bool HaulApproachClear(Vector3 from, Vector3 to, Vector2Int? looseCell = null)
        {
            int steps = Mathf.Max(1, Mathf.CeilToInt(Vector3.Distance(from, to) / 0.25f));
            for (int i = 0; i <= steps; i++)
            {
                var cell = RoadGrid.WorldToCell(Vector3.Lerp(from, to, i / (float)steps));
                if (PickupBlocked(cell, looseCell.HasValue && cell == looseCell.Value)) return false;
            }
            return true;
        }

        /// <summary>
        /// Example: combine room for sand 2 gives a limit of 2; room 0 gives 0, which makes
        /// CollectNearby return at once.
        /// </summary>
        private int HaulLimit(ResourceType type) => Mathf.Min(HaulCapacity, combine.Inventory.GetRoom(type));

        /// <summary>
        /// Takes as much as allowed from first, then sweeps the other live resource pickups of the
        /// same type, nearest first, that are also within NearLoose reach, until HaulLimit is met.
        /// collectOrigin is only set when the trip starts empty, so later extras are measured from
        /// the first pickup.
        /// </summary>
        private void CollectNearby(ItemPickup first)
        {
            if (first == null || !first.IsInteractable || !NearLoose(actor.transform.position, first.transform.position)) return;
            var type = first.SourceItem.ResourceType;
            if (cargo.HasValue && type != cargo.Value) return;
            int limit = HaulLimit(type);
            if (cargoAmount >= limit) return;
            if (!cargo.HasValue) collectOrigin = first.transform.position;
            // The out argument replaces type with the type actually taken, and that value becomes
            // the cargo type.
            int taken = first.TryTakeResource(actor, limit - cargoAmount, out type);
            if (taken <= 0) return;
            cargo = type;
            cargoAmount += taken;
            // Scans every active pickup, not only haulCandidates, sorted by squared distance from
            // the actor.
            SceneObjects<CallaDex.Items.ItemPickup>.CopyActiveTo(collectCandidates);
            collectCandidates.Sort(ComparePickupDistance);
            foreach (var item in collectCandidates)
            {
                if (cargoAmount >= limit) return;
                var source = item.SourceItem;
                if (item == first || !item.isActiveAndEnabled || !item.IsInteractable || source == null || source.Category != ItemCategory.Resource || source.ResourceType != type || !NearLoose(actor.transform.position, item.transform.position)) continue;
                cargoAmount += item.TryTakeResource(actor, limit - cargoAmount, out _);
            }
        }

        /// <summary>
        /// True when from is a valid handoff spot for the combine cart. It must be within
        /// gatherRange of the cart centre, outside every train body, and have a clear approach to a
        /// point 1.4 units out from the cart towards the body. The cart's own rectangle is ignored
        /// for that segment. Example: standing 2 units east of the cart puts the approach point 1.4
        /// units east of it.
        /// </summary>
        private bool NearCombine(Vector3 from)
        {
            if (combine == null) return false;
            var target = combine.transform.position;
            target.y = from.y;
            const float laneDistance = 1.4f;
            var receiveRoad = target + (from - target).normalized * laneDistance;
            return Vector3.Distance(from, target) <= settings.gatherRange
                && !TrainBlocked(from)
                && HaulApproachClear(from, receiveRoad)
                && !TrainSegmentBlocked(from, receiveRoad, combine.transform);
        }

        /// <summary>
        /// One haul step. It resolves the carts, refreshes candidates, handles the idle and wait
        /// cases, delivers when standing at a handoff spot, and otherwise follows or replans the
        /// route. An extra pickup is collected when its route ends. Failed moves back off for 0.2
        /// seconds.
        /// </summary>
        private void TickHaul(float dt)
        {
            haulClock += dt;
            haulDeferred = false;
            // Carts are resolved again only when one is missing or disabled; the first active cart
            // of each role wins.
            if (combine == null || craft == null || !combine.isActiveAndEnabled || !craft.isActiveAndEnabled)
            {
                combine = null;
                craft = null;
                SceneObjects<CallaDex.Cart.TrainCart>.CopyActiveTo(registeredCarts);
                foreach (var cart in registeredCarts)
                {
                    if (!cart.isActiveAndEnabled) continue;
                    if (combine == null && cart.Role == CartRole.Combine) combine = cart;
                    if (craft == null && cart.Role == CartRole.Craft) craft = cart;
                }
            }
            RefreshHaulCandidates();
            // Nothing carried and nothing to pick up: Mode 12 when a cart is missing or the
            // combine cart has no room for either type, else 9. The wait latch is cleared so a new
            // pickup is noticed on the next tick.
            if (!cargo.HasValue && haulCandidates.Count == 0)
            {
                bool blocked = combine == null || craft == null
                    || (combine.Inventory.GetRoom(ResourceType.Stone) <= 0 && combine.Inventory.GetRoom(ResourceType.Sand) <= 0);
                Mode = blocked ? 12 : 9;
                path = null;
                haulTarget = null;
                haulRetry = 0f;
                haulWaiting = false;
                return;
            }
            // While latched, the tick does nothing until the map, nodes, chests, pickups, train
            // cells, carts, inventory or cargo change the hash.
            CaptureHaulState();
            if (haulWaiting && waitingHaulState == haulState) return;
            if (haulWaiting) haulWaiting = false;
            // Also waits as full when the hands are empty and the combine cart can take neither
            // stone nor sand.
            if (combine == null || craft == null || !cargo.HasValue && combine.Inventory.GetRoom(ResourceType.Stone) <= 0 && combine.Inventory.GetRoom(ResourceType.Sand) <= 0)
            {
                WaitHaul(true);
                return;
            }
            // Delivers only when not heading for an extra pickup. Example: carrying 3 sand with
            // room 2 hands over 2 and keeps 1 sand; the next tick replans and, with room now 0,
            // enters WaitHaul(true).
            if (cargo.HasValue && haulTarget == null && NearCombine(actor.transform.position))
            {
                var type = cargo.Value;
                if (combine.Inventory.GetRoom(type) > 0)
                {
                    int accepted = Mathf.Min(cargoAmount, combine.Inventory.GetRoom(type));
                    combine.ReceiveResource(type, accepted);
                    cargoAmount -= accepted;
                    if (cargoAmount == 0) cargo = null;
                    path = null;
                    haulRetry = 0f;
                    Mode = 9;
                    return;
                }
                WaitHaul(true);
                return;
            }
            haulRetry -= dt;
            // After a refused move the path is null, so planning waits until haulRetry has run
            // down.
            if (ReferenceEquals(path, null) && haulRetry > 0f) return;
            // A target that was taken or disabled cancels the route so a new plan is made below.
            if (haulTarget != null && (!haulTarget.isActiveAndEnabled || !haulTarget.IsInteractable))
            {
                path = null;
                haulTarget = null;
            }
            // Drops the route when its next cell has become blocked, for example by the train
            // moving into it.
            if (!ReferenceEquals(path, null) && waypoint < path.Count && Blocked(path[waypoint])) path = null;
            if (ReferenceEquals(path, null) || waypoint >= path.Count)
            {
                // Reaching the end of a route to a still-active pickup collects it and any
                // same-type neighbours in reach before replanning.
                if (haulTarget != null && haulTarget.isActiveAndEnabled)
                {
                    CollectNearby(haulTarget);
                    haulTarget = null;
                }
                // Captured again because collecting may have changed the cargo, and PlanHaul
                // records failures against this hash.
                CaptureHaulState();
                if (!PlanHaul())
                {
                    WaitHaul(false);
                    return;
                }
            }
            if (waypoint < path.Count)
            {
                var next = RoadGrid.CellToWorld(path[waypoint], 0f);
                // A refused step clears the route and sets a 0.2 second pause before the next
                // plan.
                if (!MoveSafely(next, dt))
                {
                    path = null;
                    haulRetry = 0.2f;
                    return;
                }
                if ((actor.transform.position - next).sqrMagnitude < 0.0001f) waypoint++;
            }
        }

        /// <summary>
        /// Chooses the next haul route inside one travel plan. With cargo below the limit it first
        /// tries an extra pickup near collectOrigin; a route longer than CollectDetour is recorded
        /// as an extra-search failure. Otherwise it routes to any free cell where NearCombine
        /// holds. Empty-handed, it tries the type the combine cart stores less of first, on ties
        /// stone. Example: stored stone 4 and sand 6 gives stone first.
        /// </summary>
        private bool PlanHaul()
        {
            using var travel = BeginTravelPlan();
            waypoint = 0;
            if (cargo.HasValue)
            {
                Mode = cargo.Value == ResourceType.Stone ? 7 : 8;
                if (cargoAmount < HaulLimit(cargo.Value) && FindHaulMaterial(cargo.Value, true, out var extra, out var extraPath))
                {
                    if (RouteLength(extraPath) <= CollectDetour)
                    {
                        haulTarget = extra;
                        path = extraPath;
                        return true;
                    }
                    RememberHaulFailure(cargo.Value == ResourceType.Stone ? 2 : 3);
                }
                haulTarget = null;
                // A remembered failure of the combine route for this state, or one still within
                // its expiry, skips the search and makes TickHaul wait.
                if (HaulFailed(4))
                {
                    path = null;
                    return false;
                }
                if (FindPath(cell => !Blocked(cell) && NearCombine(RoadGrid.CellToWorld(cell, 0f)), out path)) return true;
                RememberHaulFailure(4);
                return false;
            }
            var first = combine.Inventory.GetStored(ResourceType.Stone) <= combine.Inventory.GetStored(ResourceType.Sand) ? ResourceType.Stone : ResourceType.Sand;
            for (int i = 0; i < 2; i++)
            {
                var type = i == 0 ? first : first == ResourceType.Stone ? ResourceType.Sand : ResourceType.Stone;
                // A type is skipped when the combine cart has no room for it or no reachable
                // pickup of it is found; the out argument fills path directly.
                if (combine.Inventory.GetRoom(type) <= 0 || !FindHaulMaterial(type, false, out var item, out path)) continue;
                haulTarget = item;
                Mode = 6;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Folds the value's 32-bit pattern into the hash with XOR and a wrapping 64-bit multiply;
        /// MixCell folds x and then y.
        /// </summary>
        private static ulong Mix(ulong hash, int value) => (hash ^ unchecked((uint)value)) * 1099511628211UL;
        private static ulong MixCell(ulong hash, Vector2Int cell) => Mix(Mix(hash, cell.x), cell.y);

        /// <summary>
        /// Builds a hash of everything a haul decision depends on: navigation versions of the map,
        /// nodes, chests and pickups, the layout identity, the train cell version, carts, combine
        /// inventory and the current cargo. Equal hashes are treated as an unchanged situation by
        /// the wait latch and the failure memo.
        /// </summary>
        private void CaptureHaulState()
        {
            ulong state = 14695981039346656037UL;
            state = Mix(state, (int)map.NavigationVersion);
            state = Mix(state, map.Layout.GetEntityId().GetHashCode());
            state = Mix(state, (int)ResourceNode.NavigationVersion);
            state = Mix(state, (int)LootChest.NavigationVersion);
            state = Mix(state, (int)ItemPickup.NavigationVersion);
            RefreshHaulCandidates();
            // TrainCellKey yields a counter that only increases when the set of covered cells
            // changes, so a train moving within the same cells leaves the hash as it was.
            state = (state ^ TrainCellKey()) * 1099511628211UL;
            if (combine != null)
            {
                state = Mix(state, combine.GetEntityId().GetHashCode());
                state = Mix(state, combine.Inventory.GetRoom(ResourceType.Stone));
                state = Mix(state, combine.Inventory.GetRoom(ResourceType.Sand));
                state = Mix(state, combine.Inventory.GetStored(ResourceType.Stone));
                state = Mix(state, combine.Inventory.GetStored(ResourceType.Sand));
            }
            state = Mix(state, craft != null ? craft.GetEntityId().GetHashCode() : 0);
            state = Mix(state, cargo.HasValue ? (int)cargo.Value : -1);
            state = Mix(state, cargoAmount);
            haulState = state;
        }

        /// <summary>
        /// Keeps only interactable stone or sand resource pickups, compacting the list in place and
        /// trimming the tail. The scan is skipped while ItemPickup.NavigationVersion matches the
        /// version seen last; Halt forces a rescan by clearing candidatesValid.
        /// </summary>
        private void RefreshHaulCandidates()
        {
            if (candidatesValid && candidateVersion == ItemPickup.NavigationVersion) return;
            candidatesValid = true;
            candidateVersion = ItemPickup.NavigationVersion;
            SceneObjects<CallaDex.Items.ItemPickup>.CopyActiveTo(haulCandidates);
            int count = 0;
            for (int i = 0; i < haulCandidates.Count; i++)
            {
                var pickup = haulCandidates[i];
                if (!pickup.isActiveAndEnabled) continue;
                var item = pickup.SourceItem;
                if (item == null || item.Category != ItemCategory.Resource || item.ResourceType != ResourceType.Stone && item.ResourceType != ResourceType.Sand || !pickup.IsInteractable) continue;
                haulCandidates[count++] = pickup;
            }
            haulCandidates.RemoveRange(count, haulCandidates.Count - count);
        }

        /// <summary>
        /// Returns true to skip a search. That happens when a failure of this kind was recorded for
        /// the identical state, or for a different state whose expiry has not passed; the second
        /// case also sets haulDeferred. Once the expiry passes and the state has changed, it
        /// returns false so the search runs again.
        /// </summary>
        private bool HaulFailed(int kind)
        {
            if (!failedHaulValid[kind]) return false;
            if (failedHaulState[kind] == haulState) return true;
            if (haulClock >= failedHaulUntil[kind]) return false;
            haulDeferred = true;
            return true;
        }

        /// <summary>
        /// With searched false the expiry is the current clock, so any state change permits a retry
        /// at once. A real search that failed holds off retries for 0.5 seconds even if the state
        /// changes.
        /// </summary>
        private void RememberHaulFailure(int kind, bool searched = true)
        {
            failedHaulValid[kind] = true;
            failedHaulState[kind] = haulState;
            failedHaulUntil[kind] = haulClock + (searched ? 0.5d : 0d);
        }

        /// <summary>
        /// Orders pickups by squared distance from the actor's current position, nearest first.
        /// </summary>
        private int ComparePickupDistance(ItemPickup a, ItemPickup b)
        {
            var aDistance = (a.transform.position - actor.transform.position).sqrMagnitude;
            return aDistance.CompareTo((b.transform.position - actor.transform.position).sqrMagnitude);
        }

        /// <summary>
        /// Finds a route to a cell from which some candidate of the given type is within NearLoose
        /// reach. With extra set, only pickups within CollectRadius of collectOrigin count, and
        /// failures use memo kind 2 or 3 instead of 0 or 1. An empty candidate set records a
        /// failure without the 0.5 second hold-off.
        /// </summary>
        private bool FindHaulMaterial(ResourceType type, bool extra, out ItemPickup selected, out List<Vector2Int> route)
        {
            selected = null; route = null;
            int slot = (int)type == 0 ? 0 : 1, fail = slot + (extra ? 2 : 0);
            if (HaulFailed(fail)) return false;
            materialCandidates.Clear();
            foreach (var pickup in haulCandidates)
            {
                if (pickup == null || !pickup.isActiveAndEnabled || !pickup.IsInteractable || pickup.SourceItem.ResourceType != type) continue;
                if (extra && Vector3.Distance(pickup.transform.position, collectOrigin) > CollectRadius) continue;
                materialCandidates.Add(pickup);
            }
            if (materialCandidates.Count == 0)
            {
                RememberHaulFailure(fail, false);
                return false;
            }
            // The goal callback stores the pickup that made the most recently accepted cell a
            // goal; that pickup is returned as the haul target.
            ItemPickup chosen = null;
            if (FindPath(cell =>
            {
                if (Blocked(cell)) return false;
                var point = RoadGrid.CellToWorld(cell, 0f);
                foreach (var pickup in materialCandidates) if (NearLoose(point, pickup.transform.position)) { chosen = pickup; return true; }
                return false;
            }, out route))
            {
                selected = chosen;
                return true;
            }
            RememberHaulFailure(fail);
            return false;
        }

        /// <summary>
        /// Opens a reentrant planning scope and must be disposed, which the callers do with using.
        /// Only the outermost call snapshots unopened chest cells and each active train part's pose
        /// and expanded extents. Nested calls, such as FindPath inside Plan, share those snapshots
        /// and the memo tables until the outermost dispose clears them.
        /// </summary>
        private TravelPlan BeginTravelPlan()
        {
            ++travelPlanDepth;
            if (travelPlanDepth == 1)
            {
                staticCells.Clear();
                chestCells.Clear();
                travelSegments.Clear();
                trainSnapshot.Clear();
                if (chests != null)
                {
                    foreach (var chest in chests)
                        if (chest != null && chest.gameObject.activeInHierarchy && !chest.IsOpened)
                            chestCells.Add(RoadGrid.WorldToCell(chest.transform.position));
                }
                foreach (var part in train)
                {
                    if (part == null || !part.gameObject.activeInHierarchy) continue;
                    trainSnapshot.Add(new TrainSnapshot
                    {
                        Part = part,
                        Position = part.position,
                        Inverse = Quaternion.Inverse(part.rotation),
                        Width = TrainWidth(part) + settings.radius,
                        Length = settings.vehicleHalfLength + settings.radius
                    });
                }
            }
            return new TravelPlan(this);
        }

        /// <summary>
        /// Scope token that lowers travelPlanDepth on dispose and empties every per-plan cache when
        /// the depth returns to zero.
        /// </summary>
        private readonly struct TravelPlan : System.IDisposable
        {
            private readonly SoloGatherBotService owner;
            internal TravelPlan(SoloGatherBotService owner) => this.owner = owner;
            public void Dispose()
            {
                if (--owner.travelPlanDepth != 0) return;
                owner.staticCells.Clear();
                owner.chestCells.Clear();
                owner.travelSegments.Clear();
                owner.trainSnapshot.Clear();
            }
        }

        /// <summary>
        /// Frozen pose of one train part: position, inverse rotation, and half extents that already
        /// include the body radius.
        /// </summary>
        private struct TrainSnapshot
        {
            internal Transform Part;
            internal Vector3 Position;
            internal Quaternion Inverse;
            internal float Width;
            internal float Length;
        }

        /// <summary>
        /// Segment test against the frozen train poses. Each endpoint is moved into the part's
        /// local frame. The part is skipped when the segment's local bounding box lies entirely
        /// outside the expanded rectangle, with a small tolerance that grows with coordinate size.
        /// Otherwise points every 0.1 units are tested with strict inequalities. Example: a 0.35
        /// unit segment gives steps 4 and five samples; from equal to to is a single point test.
        /// </summary>
        private bool SnapshotSegmentBlocked(Vector3 from, Vector3 to, Transform ignored)
        {
            int steps = Mathf.Max(1, Mathf.CeilToInt(Vector3.Distance(from, to) / 0.1f));
            foreach (var snapshot in trainSnapshot)
            {
                var part = snapshot.Part;
                if (part == ignored) continue;
                var localFrom = snapshot.Inverse * (from - snapshot.Position);
                var localTo = snapshot.Inverse * (to - snapshot.Position);
                float tolerance = 0.001f * (1f + from.magnitude + to.magnitude + snapshot.Position.magnitude);
                if (Mathf.Min(localFrom.x, localTo.x) > snapshot.Width + tolerance || Mathf.Max(localFrom.x, localTo.x) < -snapshot.Width - tolerance
                    || Mathf.Min(localFrom.z, localTo.z) > snapshot.Length + tolerance || Mathf.Max(localFrom.z, localTo.z) < -snapshot.Length - tolerance) continue;
                for (int i = 0; i <= steps; i++)
                {
                    var local = snapshot.Inverse * (Vector3.Lerp(from, to, i / (float)steps) - snapshot.Position);
                    if (Mathf.Abs(local.x) < snapshot.Width && Mathf.Abs(local.z) < snapshot.Length) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Searches from the actor's cell. The start cell only counts as a goal when the body can
        /// walk straight to its centre. Edges leaving the start cell are tested from the actor's
        /// real position rather than the cell centre. The route is then trimmed and smoothed, and
        /// false is returned when smoothing finds no clear first step.
        /// </summary>
        private bool FindPath(System.Func<Vector2Int, bool> goal, out List<Vector2Int> route)
        {
            using var travel = BeginTravelPlan();
            var start = RoadGrid.WorldToCell(actor.transform.position);
            bool found = SoloBotNavigation.Find(map.GridSize, start, Blocked, cell => (cell != start || TravelClear(actor.transform.position, RoadGrid.CellToWorld(cell))) && goal(cell), out route, (a, b) => TravelClear(a == start ? actor.transform.position : RoadGrid.CellToWorld(a), RoadGrid.CellToWorld(b)), navigation);
            // Drop the first cell when the actor cannot reach it directly from its current position.
            if (found && route.Count > 1 && !TravelClear(actor.transform.position, RoadGrid.CellToWorld(route[0]))) route.RemoveAt(0);
            // Shorten the route to the farthest directly reachable cells.
            if (found) route = SmoothRoute(route);
            return found && route != null;
        }

        /// <summary>
        /// Sums straight distances from the actor's position through each cell centre in order;
        /// PlanHaul compares the result against CollectDetour.
        /// </summary>
        private float RouteLength(List<Vector2Int> route)
        {
            float length = 0f; var previous = actor.transform.position;
            foreach (var cell in route) { var point = RoadGrid.CellToWorld(cell); length += Vector3.Distance(previous, point); previous = point; }
            return length;
        }

        /// <summary>
        /// Inside a travel plan, results are memoised by the exact pair of endpoints; outside one,
        /// every call is computed afresh.
        /// </summary>
        private bool TravelClear(Vector3 from, Vector3 to)
        {
            if (travelPlanDepth == 0) return TravelClearUncached(from, to);
            if (travelSegments.TryGetValue((from, to), out bool cached)) return cached;
            cached = TravelClearUncached(from, to);
            travelSegments[(from, to)] = cached;
            return cached;
        }

        /// <summary>
        /// A segment is clear when no train body crosses it and no static blocked cell lies under
        /// it. For a single step between the centres of neighbouring cells, with a radius from 0 to
        /// 0.3, only the two cells are checked. Otherwise points every 0.15 units are tested
        /// together with probes offset by radius along each navigation direction. Example: a 1 unit
        /// segment gives steps 7, so eight sample points.
        /// </summary>
        private bool TravelClearUncached(Vector3 from, Vector3 to)
        {
            if (TrainSegmentBlocked(from, to)) return false;
            var fromCell = RoadGrid.WorldToCell(from);
            var toCell = RoadGrid.WorldToCell(to);
            if (travelPlanDepth > 0 && settings.radius >= 0f && settings.radius <= 0.3f
                && from.Equals(RoadGrid.CellToWorld(fromCell)) && to.Equals(RoadGrid.CellToWorld(toCell))
                && Mathf.Abs(fromCell.x - toCell.x) + Mathf.Abs(fromCell.y - toCell.y) == 1)
                return !StaticBlocked(fromCell) && !StaticBlocked(toCell);
            int steps = Mathf.Max(1, Mathf.CeilToInt(Vector3.Distance(from, to) / 0.15f));
            for (int i = 0; i <= steps; i++)
            {
                var point = Vector3.Lerp(from, to, i / (float)steps);
                if (StaticBlocked(RoadGrid.WorldToCell(point))) return false;
                foreach (var direction in SoloBotNavigation.Directions)
                    if (StaticBlocked(RoadGrid.WorldToCell(point + new Vector3(direction.x, 0f, direction.y) * settings.radius))) return false;
            }
            return true;
        }

        /// <summary>
        /// Greedy shortcut: from the current point, pick the farthest later cell that TravelClear
        /// reaches directly, jump there, and repeat. Example: for route [A,B,C,D] with D visible
        /// from the actor, the result is [D]. It returns null when no later cell is reachable. The
        /// result is the shared smoothRoute buffer, so the next smoothing call clears and refills
        /// any path that still refers to it.
        /// </summary>
        private List<Vector2Int> SmoothRoute(List<Vector2Int> route)
        {
            var smoothed = smoothRoute;
            smoothed.Clear();
            var from = actor.transform.position;
            int index = 0;
            while (index < route.Count)
            {
                // Choose the farthest clear lookahead with a direct body test.
                int next = -1;
                for (int i = route.Count - 1; i >= index; i--)
                    if (TravelClear(from, RoadGrid.CellToWorld(route[i]))) { next = i; break; }
                if (next < 0) return null;
                smoothed.Add(route[next]);
                from = RoadGrid.CellToWorld(route[next]);
                index = next + 1;
            }
            return smoothed;
        }

        /// <summary>
        /// Rebuilds the train list from the first active KingCarriage and every active
        /// CartTrainFollower, with their half widths. The half-second throttle only applies when
        /// the application is not playing and the list is not empty.
        /// </summary>
        private void RefreshTrain()
        {
            if (!Application.isPlaying && Time.unscaledTime < trainRefresh && train.Count > 0) return;
            trainRefresh = Time.unscaledTime + 0.5f;
            train.Clear(); trainWidths.Clear();
            SceneObjects<CallaDex.Stage.KingCarriage>.CopyActiveTo(registeredCarriages);
            if (registeredCarriages.Count > 0)
            {
                var king = registeredCarriages[0];
                train.Add(king.transform);
                trainWidths[king.transform] = settings.kingHalfWidth;
            }
            SceneObjects<CallaDex.Cart.CartTrainFollower>.CopyActiveTo(registeredFollowers);
            foreach (var cart in registeredFollowers)
            {
                if (!cart.isActiveAndEnabled) continue;
                train.Add(cart.transform);
                trainWidths[cart.transform] = settings.cartHalfWidth;
            }
        }

        /// <summary>
        /// Returns the cached half width; for a part not seen by RefreshTrain, it decides from the
        /// presence of a KingCarriage component and caches the answer.
        /// </summary>
        private float TrainWidth(Transform part)
        {
            if (trainWidths.TryGetValue(part, out float width)) return width;
            width = part.GetComponent<CallaDex.Stage.KingCarriage>() != null ? settings.kingHalfWidth : settings.cartHalfWidth;
            trainWidths[part] = width;
            return width;
        }

        /// <summary>
        /// Inside a travel plan the frozen snapshot is used, so a whole search sees one train pose;
        /// outside it, live transforms are read.
        /// </summary>
        private bool TrainBlocked(Vector3 point, Transform ignored = null)
        {
            if (travelPlanDepth > 0) return SnapshotSegmentBlocked(point, point, ignored);
            foreach (var part in train)
            {
                if (part == null || part == ignored || !part.gameObject.activeInHierarchy) continue;
                if (TrainPartBlocked(part, point)) return true;
            }
            return false;
        }

        /// <summary>
        /// Point test in the part's local frame, with both half extents widened by the body radius;
        /// a point exactly on the edge does not count as blocked.
        /// </summary>
        private bool TrainPartBlocked(Transform part, Vector3 point)
        {
            var local = Quaternion.Inverse(part.rotation) * (point - part.position);
            return Mathf.Abs(local.x) < TrainWidth(part) + settings.radius && Mathf.Abs(local.z) < settings.vehicleHalfLength + settings.radius;
        }

        /// <summary>
        /// Finds the cells whose centres fall inside any train rectangle, scanning a square bounded
        /// by the rectangle's half diagonal. Example: king halfX 1.5 and halfZ 1.4 give an extent
        /// of about 2.05. Cells of the combine cart are also collected separately. The version
        /// counter increases only when either set differs from the previous call.
        /// </summary>
        private ulong TrainCellKey()
        {
            trainCells.Clear(); trainDestinationCells.Clear();
            foreach (var part in train)
            {
                if (part == null || !part.gameObject.activeInHierarchy) continue;
                float halfX = TrainWidth(part) + settings.radius;
                float halfZ = settings.vehicleHalfLength + settings.radius;
                float extent = Mathf.Sqrt(halfX * halfX + halfZ * halfZ);
                var min = RoadGrid.WorldToCell(part.position - new Vector3(extent, 0f, extent));
                var max = RoadGrid.WorldToCell(part.position + new Vector3(extent, 0f, extent));
                for (int z = min.y; z <= max.y; z++)
                    for (int x = min.x; x <= max.x; x++)
                    {
                        var cell = new Vector2Int(x, z);
                        if (!TrainPartBlocked(part, RoadGrid.CellToWorld(cell))) continue;
                        trainCells.Add(cell);
                        if (combine != null && part == combine.transform) trainDestinationCells.Add(cell);
                    }
            }
            if (!trainCells.SetEquals(lastTrainCells) || !trainDestinationCells.SetEquals(lastTrainDestinationCells))
            {
                lastTrainCells.Clear(); lastTrainCells.UnionWith(trainCells);
                lastTrainDestinationCells.Clear(); lastTrainDestinationCells.UnionWith(trainDestinationCells);
                trainCellVersion++;
            }
            return trainCellVersion;
        }
        private ulong trainCellVersion;

        /// <summary>
        /// Outside a plan, samples the segment every 0.1 units against live parts, ends included.
        /// </summary>
        private bool TrainSegmentBlocked(Vector3 from, Vector3 to, Transform ignored = null)
        {
            if (travelPlanDepth > 0) return SnapshotSegmentBlocked(from, to, ignored);
            int steps = Mathf.Max(1, Mathf.CeilToInt(Vector3.Distance(from, to) / 0.1f));
            for (int i = 0; i <= steps; i++)
                if (TrainBlocked(Vector3.Lerp(from, to, i / (float)steps), ignored)) return true;
            return false;
        }

        /// <summary>
        /// Moves at most moveSpeed times dt towards next, for example 5 times 0.02 gives 0.1 units.
        /// The step is refused, with nothing moved, when TravelClear fails. Facing turns at up to
        /// 540 degrees per second and only when the step has length.
        /// </summary>
        private bool MoveSafely(Vector3 next, float dt)
        {
            var desired = Vector3.MoveTowards(actor.transform.position, next, settings.moveSpeed * dt);
            if (!TravelClear(actor.transform.position, desired)) return false;
            var direction = desired - actor.transform.position;
            if (direction.sqrMagnitude > 0.0001f) actor.transform.rotation = Quaternion.RotateTowards(actor.transform.rotation, Quaternion.LookRotation(direction), 540f * dt);
            actor.transform.position = desired;
            return true;
        }

        /// <summary>
        /// When the body overlaps a train part, it tries spots just outside each side of every
        /// part, 0.03 beyond the widened half width, at the body's local position along that part.
        /// The nearest spot that is clear as a point and has a clear approach from the body wins.
        /// The body is placed there and the route is dropped. If no spot qualifies, the body stays
        /// where it is.
        /// </summary>
        private void AvoidTrainOverlap()
        {
            if (!TrainBlocked(actor.transform.position)) return;
            var origin = actor.transform.position;
            Vector3? best = null;
            float bestDistance = float.MaxValue;
            foreach (var part in train)
            {
                if (part == null) continue;
                var localOrigin = Quaternion.Inverse(part.rotation) * (origin - part.position);
                float lateral = TrainWidth(part) + settings.radius + 0.03f;
                for (int side = 0; side < 2; side++)
                {
                    var localCandidate = new Vector3(side == 0 ? lateral : -lateral, 0f, localOrigin.z);
                    var candidate = part.position + part.rotation * localCandidate;
                    candidate.y = origin.y;
                    float distance = (candidate - origin).sqrMagnitude;
                    // A zero-length TravelClear works as a point test against train bodies and
                    // static cells at the candidate.
                    if (distance < bestDistance && TravelClear(candidate, candidate) && SoloBotNavigation.ClearApproach(origin, candidate, cell => StaticBlocked(cell)))
                    {
                        bestDistance = distance;
                        best = candidate;
                    }
                }
            }
            if (best.HasValue)
            {
                actor.transform.position = best.Value;
                path = null;
            }
        }

        /// <summary>
        /// Clears static references at subsystem registration, so play sessions that skip a domain
        /// reload do not see a destroyed instance or stale remote state.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetStatics()
        {
            instance = null;
            remote = null;
        }

        // The service is installed once and kept across scenes, but stays inert unless the stage is eligible.
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        private static void Install()
        {
            // AfterSceneLoad runs only on the first scene load; the instance check keeps a second
            // host from being created.
            if (instance != null) return;
            var host = new GameObject("SoloGatherBotService");
            DontDestroyOnLoad(host);
            host.AddComponent<SoloGatherBotService>();
        }

        /// <summary>
        /// Called from outside to push or clear the mirrored state that LateUpdate uses during
        /// dedicated sessions.
        /// </summary>
        public static void ApplyRemote(SoloBotState state) => remote = state;
        public static void ClearRemote() => remote = null;

        /// <summary>
        /// Registers the singleton before anything else can query it, then subscribes to team
        /// signals and scene loads; OnDestroy undoes both subscriptions.
        /// </summary>
        private void Awake()
        {
            instance = this;
            var asset = Resources.Load<TextAsset>("StageData/solo-bot");
            settings = asset != null ? JsonUtility.FromJson<Settings>(asset.text) : new Settings();
            TeamSignal.Received += Receive;
            SceneManager.sceneLoaded += SceneLoaded;
        }

        private void OnDestroy()
        {
            TeamSignal.Received -= Receive;
            SceneManager.sceneLoaded -= SceneLoaded;
            if (king != null) king.OnKingReset -= ResetAttempt;
            RemoveActor(false);
            if (instance == this) instance = null;
        }

        /// <summary>
        /// Scene changes discard the helper without dropping items, and clear the stage, map, train
        /// and cart bindings so LateUpdate binds again, immediately since nextBind is reset.
        /// </summary>
        private void SceneLoaded(Scene scene, LoadSceneMode mode)
        {
            RemoveActor(false);
            stage = null;
            map = null;
            nextBind = 0f;
            train.Clear();
            trainRefresh = 0f;
            combine = null;
            craft = null;
            if (king != null) king.OnKingReset -= ResetAttempt;
            king = null;
        }

        private void ResetAttempt() => RemoveActor(false);

        private T FindSceneAny<T>() where T : Object => FindAnyObjectByType<T>();
        private T[] FindSceneAll<T>(FindObjectsSortMode sort) where T : Object => FindObjectsByType<T>(sort);

        /// <summary>
        /// Finds the stage objects and moves the king reset subscription to the active KingManager.
        /// World sources are only refreshed when a map with a layout is present.
        /// </summary>
        private void Bind()
        {
            stage = FindSceneAny<StageManager>();
            map = FindSceneAny<StageObstructionMap>();
            spawner = FindSceneAny<ItemSpawner>();
            var activeKing = FindSceneAny<KingManager>();
            if (king != activeKing)
            {
                if (king != null) king.OnKingReset -= ResetAttempt;
                king = activeKing;
                if (king != null) king.OnKingReset += ResetAttempt;
            }
            if (map == null || map.Layout == null) return;
            RefreshWorldSources();
        }

        /// <summary>
        /// Caches node and chest components and parses the layout JSON. Missing arrays become empty
        /// sets, and a missing spawn cell becomes (0,0). Nodes sharing a CellId keep the first one
        /// found.
        /// </summary>
        private void RefreshWorldSources()
        {
            boundLayout = map.Layout;
            nodes = FindSceneAll<ResourceNode>(FindObjectsSortMode.None);
            chests = FindSceneAll<LootChest>(FindObjectsSortMode.None);
            var layoutAsset = map.Layout.SourceLayout;
            var layout = layoutAsset != null ? JsonUtility.FromJson<Layout>(layoutAsset.text) : new Layout();
            artBlocked = new HashSet<Vector2Int>((layout.botBlocked ?? new Cell[0]).Select(c => c.Value));
            nodeCells = (layout.botNodeCells ?? new NodeCell[0]).ToDictionary(c => new Vector2Int(c.x, c.y), c => c.nodes);
            nodesById = nodes.GroupBy(n => DedicatedWorldView.CellId(n.transform.position)).ToDictionary(g => g.Key, g => g.First());
            startCell = layout.spawn?.kingCarriage?.Value ?? Vector2Int.zero;
            toolSpawnCells = new HashSet<Vector2Int>((layout.spawn?.tools ?? new Cell[0]).Select(c => c.Value));
        }

        /// <summary>
        /// Serialisable mirror of the layout JSON fields this service reads: bot-only blocked
        /// cells, node ids per cell, and spawn cells.
        /// </summary>
        [System.Serializable]
        private sealed class Layout
        {
            public Cell[] botBlocked;
            public NodeCell[] botNodeCells;
            public SpawnData spawn;
        }

        [System.Serializable]
        private sealed class Cell
        {
            public int x;
            public int y;
            public Vector2Int Value => new(x, y);
        }

        [System.Serializable]
        private sealed class SpawnData
        {
            public Cell kingCarriage;
            public Cell[] tools;
        }

        [System.Serializable]
        private sealed class NodeCell
        {
            public int x;
            public int y;
            public int[] nodes;
        }

        /// <summary>
        /// Counts the room roster while a room session is active, else the local session players; 0
        /// when neither exists.
        /// </summary>
        private int Humans
        {
            get
            {
                if (RoomSession.Current.IsActive) return RoomSession.Current.Roster.Count;
                var sessions = PlayerSessionManager.Resolve();
                return sessions != null ? sessions.Players.Count : 0;
            }
        }
        /// <summary>
        /// The helper exists only for a numbered stage in progress with exactly one human and,
        /// inside a room session, only during the stage phase.
        /// </summary>
        private bool Eligible => stage != null && spawner != null && map != null && map.Layout != null && map.Layout.StageNumber > 0 && Humans == 1
            && (stage.CurrentState == StageStateType.InProgress)
            && (!RoomSession.Current.IsActive || RoomSession.Current.Phase == CallaDex.Network.RoomPhase.Stage);

        private void LateUpdate()
        {
            // Nothing advances while simulation time is paused.
            if (!SimulationTime.Advancing) return;
            // A missing stage, map or spawner triggers a rebind at most every half second of
            // unscaled time.
            if (stage == null || map == null || spawner == null)
            {
                if (Time.unscaledTime >= nextBind) { Bind(); nextBind = Time.unscaledTime + 0.5f; }
            }
            // Leaving eligibility drops carried items and tools only when this peer is the
            // authority.
            if (!Eligible) { RemoveActor(NetworkAuthority.IsAuthority); return; }
            // Mirror mode: the body snaps when more than 3 units off, otherwise it closes in at
            // 1.5 times move speed. Mode, command, tool and cargo display come straight from the
            // remote state.
            if (NetworkAuthority.Dedicated?.IsSessionActive ?? false)
            {
                if (remote == null || !remote.Active) { RemoveActor(false); return; }
                if (actor == null) CreateActor(new Vector3(remote.X, 0f, remote.Z));
                var target = new Vector3(remote.X, 0f, remote.Z);
                actor.transform.position = Vector3.Distance(actor.transform.position, target) > 3f ? target : Vector3.MoveTowards(actor.transform.position, target, settings.moveSpeed * SimulationTime.deltaTime * 1.5f);
                actor.transform.rotation = Quaternion.Euler(0f, remote.Yaw, 0f);
                Mode = remote.Mode;
                Command = remote.Command;
                holder.HeldTool = (ToolType)remote.Tool;
                RefreshView((int)remote.CargoAmount);
                return;
            }
            if (!NetworkAuthority.IsAuthority) { RemoveActor(false); return; }
            // The simulated step is clamped to 0.25 seconds so a long frame cannot carry the body
            // through several cells at once.
            if (actor == null && !Spawn()) return;
            Tick(Mathf.Min(SimulationTime.deltaTime, 0.25f));
            RefreshView(cargoAmount);
        }

        /// <summary>
        /// Pushes the current mode, command, held tool, move speed and the given cargo amount to
        /// the view component.
        /// </summary>
        private void RefreshView(int amount) => view.Refresh(Mode, Command, Tool, settings.moveSpeed, amount);

        /// <summary>
        /// Places a new helper at the first free cell the search reaches from the local player's
        /// cell, or from the layout start cell when the player is elsewhere. That cell may not be
        /// the search start, the start cell or a tool spawn cell. During a room session it waits
        /// until the local player is in the map's scene.
        /// </summary>
        private bool Spawn()
        {
            RefreshTrain();
            var localPlayer = Player.LocalPlayer.Find();
            bool playerInScene = localPlayer != null && localPlayer.gameObject.scene == map.gameObject.scene;
            if (RoomSession.Current.IsActive && (localPlayer == null || localPlayer.gameObject.scene != map.gameObject.scene)) return false;
            var start = playerInScene
                ? RoadGrid.WorldToCell(localPlayer.position)
                : startCell;
            if (!SoloBotNavigation.Find(map.GridSize, start, Blocked,
                cell => cell != start && cell != startCell && !toolSpawnCells.Contains(cell) && !Blocked(cell), out var route,
                null, navigation)) return false;
            CreateActor(RoadGrid.CellToWorld(route[^1]));
            return true;
        }

        /// <summary>
        /// Components are added while the object is inactive and it is activated once they are all
        /// present. The gatherer is disabled; this service only reads and writes its HeldTool.
        /// </summary>
        private void CreateActor(Vector3 position)
        {
            actor = new GameObject("SoloGatherBot");
            actor.SetActive(false);
            actor.transform.position = position;
            var body = actor.AddComponent<CapsuleCollider>();
            body.radius = settings.radius;
            body.height = 1.6f;
            body.center = Vector3.up * 0.8f;
            holder = actor.AddComponent<ResourceGatherer>();
            holder.enabled = false;
            view = actor.AddComponent<SoloBotView>();
            actor.SetActive(true);
            Mode = 0;
            Command = 0;
        }

        /// <summary>
        /// Train bodies are checked at the cell centre before the static checks.
        /// </summary>
        private bool Blocked(Vector2Int cell)
        {
            // A train can stretch across a cell with no legal way around the body.
            if (TrainBlocked(RoadGrid.CellToWorld(cell))) return true;
            return StaticBlocked(cell);
        }

        /// <summary>
        /// Inside a plan, answers are cached per cell; the train is never part of this test.
        /// </summary>
        private bool StaticBlocked(Vector2Int cell)
        {
            if (travelPlanDepth == 0) return PickupBlocked(cell, false);
            if (staticCells.TryGetValue(cell, out bool blocked)) return blocked;
            blocked = PickupBlocked(cell, false);
            staticCells[cell] = blocked;
            return blocked;
        }

        /// <summary>
        /// A cell is blocked when it is outside the grid (the lower y bound is the layout's
        /// OriginY), obstructed, art-blocked unless ignoreArt is set, holding a node that is not
        /// depleted, or holding an unopened chest. Inside a plan, chests come from the snapshot
        /// taken at plan start.
        /// </summary>
        private bool PickupBlocked(Vector2Int cell, bool ignoreArt)
        {
            if (cell.x < 0 || cell.y < map.Layout.OriginY || cell.x >= map.GridSize.x || cell.y >= map.GridSize.y || map.IsObstructed(cell) || !ignoreArt && artBlocked.Contains(cell)) return true;
            if (nodeCells.TryGetValue(cell, out var ids)) foreach (var id in ids) if (nodesById.TryGetValue(id, out var node) && node != null && !node.IsDepleted) return true;
            if (travelPlanDepth > 0) return chestCells.Contains(cell);
            if (chests != null) foreach (var chest in chests) if (chest != null && chest.gameObject.activeInHierarchy && !chest.IsOpened && RoadGrid.WorldToCell(chest.transform.position) == cell) return true;
            return false;
        }

        /// <summary>
        /// Only the authority acts on a signal, and only from a seat whose player exists and is not
        /// executed.
        /// </summary>
        private void Receive(CallaDex.Network.TeamSignalMessage message)
        {
            if (!NetworkAuthority.IsAuthority || !Eligible) return;
            var player = FindSceneAll<PlayerExecutionState>(FindObjectsSortMode.None).FirstOrDefault(p => p.PlayerId == message.Seat);
            if (player == null || player.IsExecuted) return;
            IssueCommand(message.Kind, player.transform);
        }

        /// <summary>
        /// Handles a team signal. It spawns or refreshes the world, frees the body from the train,
        /// and drops cargo; a failed drop aborts the whole command. It then resets with Halt and
        /// sets up a recall, tool swap, haul or gather plan. Kinds other than the five accepted
        /// ones are ignored.
        /// </summary>
        public void IssueCommand(TeamSignalKind kind, Transform callingPlayer = null)
        {
            if (kind != TeamSignalKind.Stone && kind != TeamSignalKind.Sand && kind != TeamSignalKind.No && kind != TeamSignalKind.Help && kind != TeamSignalKind.Road) return;
            if (actor == null && !Spawn()) return; RefreshTrain();
            if (map != null && map.Layout != boundLayout) RefreshWorldSources();
            AvoidTrainOverlap();
            if (!ReleaseCargo()) return;
            Halt(false);
            if (kind == TeamSignalKind.Help)
            {
                // A missing, inactive or executed caller leaves the helper blocked (Mode 4)
                // instead of recalling.
                if (callingPlayer == null || !callingPlayer.gameObject.activeInHierarchy ||
                    callingPlayer.TryGetComponent<PlayerExecutionState>(out var caller) && caller.IsExecuted)
                {
                    Halt(true);
                    return;
                }
                recallDestination = new Vector3(callingPlayer.position.x, 0f, callingPlayer.position.z);
                Command = (int)kind;
                PlanRecall();
                return;
            }
            ToolType required = kind == TeamSignalKind.Stone ? ToolResourceMap.GetRequiredTool(ResourceType.Stone) : kind == TeamSignalKind.Sand ? ToolResourceMap.GetRequiredTool(ResourceType.Sand) : ToolType.None;
            // A held tool that does not match the needed one is dropped; if it cannot be dropped,
            // the helper halts as blocked. No needs no tool, so it only drops the tool and stays
            // idle.
            if (Tool != required && !ReleaseTool()) { Halt(true); return; }
            if (kind == TeamSignalKind.No) return;
            Command = (int)kind;
            // Road starts the haul loop with no plan and no backoff; routes are chosen on later
            // ticks.
            if (kind == TeamSignalKind.Road) { haulRetry = 0f; Mode = 9; return; }
            Plan();
        }

        /// <summary>
        /// Moves the completion subscription to the new node. Changing target suspends the
        /// previously claimed node, and the claim is kept only when the same node is selected
        /// again.
        /// </summary>
        private void SelectTarget(ResourceNode node)
        {
            if (target != null) target.OnGatherCompleted -= Produced;
            if (claimed != null && claimed != node) claimed.SuspendGather();
            if (claimed != node) claimed = null;
            target = node;
            if (target != null) target.OnGatherCompleted += Produced;
        }

        /// <summary>
        /// Acts only for completions caused by this helper's own Hit on its target while in Mode 3.
        /// It publishes the node's gathered count to the world state and spawns the yield for that
        /// completion at the node.
        /// </summary>
        private void Produced(ResourceNode node)
        {
            if (!NetworkAuthority.IsAuthority || node != target || Mode != 3 || !applyingWork) return;
            if (WorldNetworkState.Instance != null) WorldNetworkState.Instance.PublishResourceNode(node.NodeId, node.GatheredCount);
            int yield = node.Definition.GetYieldForCompletedGather(node.GatheredCount);
            if (yield > 0) spawner.ReceiveYield(new GatherYield(node.Definition.ResourceType, yield, node.transform.position, actor));
        }

        /// <summary>
        /// Clears every plan, target, haul latch, failure memo and candidate cache, so the next
        /// command starts from scratch. Mode becomes 4 when blocked is set, else 0.
        /// </summary>
        private void Halt(bool blocked)
        {
            SelectTarget(null);
            toolTarget = null;
            path = null;
            waypoint = 0;
            haulTarget = null;
            haulRetry = 0f;
            haulWaiting = false;
            System.Array.Clear(failedHaulValid, 0, failedHaulValid.Length);
            haulDeferred = false; candidatesValid = false;
            recallDestination = default;
            Command = 0;
            Mode = blocked ? 4 : 0;
        }

        // During a challenge run, moves a worker that is still behind the given row to a free cell at or beyond it,
        // searching outward from the king's carriage.
        public void RecallIntoChallengeWindow(int firstY)
        {
            // Does nothing outside a challenge run, or when the body is already at or past firstY.
            if (!NetworkAuthority.IsAuthority || !AdvanceLink.Session.IsChallengeRun || actor == null || map == null || map.Layout == null || RoadGrid.WorldToCell(actor.transform.position).y >= firstY) return;
            var truth = FindSceneAny<CallaDex.Stage.KingCarriageMover>();
            if (truth == null) return;
            Halt(false);
            var kingCell = RoadGrid.WorldToCell(truth.transform.position);
            // The search spreads over static cells only, so train bodies do not stop it, but the
            // chosen cell must also be clear of the train.
            if (SoloBotNavigation.Find(map.GridSize, kingCell, StaticBlocked, cell => cell.y >= firstY && cell != kingCell && !Blocked(cell), out var route, null, navigation))
                actor.transform.position = RoadGrid.CellToWorld(route[^1]);
        }

        /// <summary>
        /// The held tool is only cleared after the spawner accepts the dropped copy; on failure
        /// false is returned and the tool is kept.
        /// </summary>
        private bool ReleaseTool()
        {
            if (Tool == ToolType.None) return true;
            if (spawner == null || !spawner.TrySpawn(Tool, DropPoint(), out _)) return false;
            holder.HeldTool = ToolType.None; return true;
        }

        /// <summary>
        /// Tries the spots DropDistance ahead, behind, to the left and to the right, in that order,
        /// and takes the first one the body could walk to. Without a map, or when none is clear, it
        /// uses the body's own position.
        /// </summary>
        private Vector3 DropPoint()
        {
            var point = actor.transform.position;
            if (map == null) return point;
            var forward = actor.transform.forward; forward.y = 0f;
            forward = forward.sqrMagnitude > 0.001f ? forward.normalized : Vector3.forward;
            var side = new Vector3(forward.z, 0f, -forward.x);
            foreach (var candidate in new[] { forward, -forward, -side, side })
            {
                var target = point + candidate * DropDistance;
                if (TravelClear(point, target)) return target;
            }
            return point;
        }

        /// <summary>
        /// With drop set, failing to drop cargo keeps the helper unchanged. Cargo is then cleared
        /// and the helper halted, and a failed tool drop keeps the body alive, halted and
        /// empty-handed. Without drop, cargo and tool are discarded with the body.
        /// </summary>
        private void RemoveActor(bool drop)
        {
            if (actor == null) return;
            if (drop && !ReleaseCargo()) return;
            cargo = null;
            cargoAmount = 0;
            Halt(false);
            if (drop && !ReleaseTool()) return;
            Destroy(actor);
            actor = null;
            holder = null;
            view = null;
        }

        /// <summary>
        /// Compacts the shared buffer to interactable tool pickups of the required type and sorts
        /// them by position.
        /// </summary>
        private List<ItemPickup> GatherToolCandidates(CallaDex.Resource.ToolType required)
        {
            SceneObjects<CallaDex.Items.ItemPickup>.CopyActiveTo(toolCandidates);
            int count = 0;
            for (int i = 0; i < toolCandidates.Count; i++)
            {
                var pickup = toolCandidates[i];
                var source = pickup.SourceItem;
                if (!pickup.isActiveAndEnabled || source == null || source.Category != ItemCategory.Tool ||
                    source.ToolType != required || !pickup.IsInteractable) continue;
                toolCandidates[count++] = pickup;
            }
            toolCandidates.RemoveRange(count, toolCandidates.Count - count);
            toolCandidates.Sort(CompareToolPosition);
            return toolCandidates;
        }

        private static int CompareToolPosition(ItemPickup a, ItemPickup b)
        {
            // Position order is independent of hierarchy order, so scene object enumeration cannot change
            // which equally distant replacement tool the bot selects.
            int comparison = a.transform.position.z.CompareTo(b.transform.position.z);
            return comparison != 0 ? comparison : a.transform.position.x.CompareTo(b.transform.position.x);
        }

        /// <summary>
        /// Plans the route for a gather command inside one travel plan. With the wrong tool, the
        /// goal is a cell beside a matching tool pickup, within gatherRange and not on mountain or
        /// closed river. With the right tool, the goal is a cell from which the first matching,
        /// live node in the nodes array can be reached and is within gatherRange. A missing tool
        /// supply or an empty search halts as blocked.
        /// </summary>
        private void Plan()
        {
            using var travel = BeginTravelPlan();
            // Command 1 means Stone and uses the stone tool; any other gather command uses the sand
            // tool. This mirrors the tool choice in IssueCommand.
            var required = Command == 1 ? ToolResourceMap.GetRequiredTool(ResourceType.Stone) : ToolResourceMap.GetRequiredTool(ResourceType.Sand);
            SelectTarget(null);
            toolTarget = null;
            var pickups = Tool == required ? null : GatherToolCandidates(required);
            if (pickups != null && pickups.Count == 0) { Halt(true); return; }
            ResourceNode chosenNode = null;
            ItemPickup chosenTool = null;
            if (!FindPath(cell =>
            {
                if (Blocked(cell)) return false;
                if (Tool != required)
                {
                    foreach (var pickup in pickups)
                    {
                        var position = pickup.transform.position;
                        var baseCell = RoadGrid.WorldToCell(position);
                        var delta = baseCell - cell;
                        if (Mathf.Abs(delta.x) + Mathf.Abs(delta.y) > 1 || map.IsMountain(baseCell) ||
                            map.IsRiverClosed(baseCell) || Vector3.Distance(position, RoadGrid.CellToWorld(cell)) > settings.gatherRange) continue;
                        chosenTool = pickup;
                        return true;
                    }
                    return false;
                }
                // Node cell tables from the layout can link a node to neighbouring cells other
                // than its base cell.
                bool Connected(ResourceNode candidate, Vector2Int direction)
                {
                    return nodeCells.TryGetValue(cell + direction, out var ids) &&
                        System.Linq.Enumerable.Contains(ids, DedicatedWorldView.CellId(candidate.transform.position));
                }
                bool AdjacentToActor(Vector3 position)
                {
                    var baseCell = RoadGrid.WorldToCell(position);
                    var delta = baseCell - cell;
                    return Mathf.Abs(delta.x) + Mathf.Abs(delta.y) <= 1 && !map.IsMountain(baseCell) && !map.IsRiverClosed(baseCell);
                }
                bool ReachableFrom(ResourceNode candidate)
                {
                    if (AdjacentToActor(candidate.transform.position)) return true;
                    // Mine bases are clipped/layered art, not the gather point. Entering from either open neighbour is
                    // authoritative because close-range interaction checks distance to the collider, not the base cell.
                    foreach (var direction in SoloBotNavigation.Directions) if (Connected(candidate, direction)) return true;
                    return false;
                }
                // The first qualifying node in scene order wins; the route's goal cell is the one
                // the search accepted last.
                chosenNode = nodes.FirstOrDefault(n => n != null && n.isActiveAndEnabled && !n.IsDepleted && n.MatchesTool(required) &&
                    ReachableFrom(n) && Vector3.Distance(n.ClosestInteractionPoint(RoadGrid.CellToWorld(cell)), RoadGrid.CellToWorld(cell)) <= settings.gatherRange);
                return chosenNode != null;
            }, out path)) { Halt(true); return; }
            // Mode 1 walks to the tool; Mode 2 walks to the node and becomes 3 on arrival.
            waypoint = 0;
            if (Tool != required)
            {
                toolTarget = chosenTool;
                Mode = 1;
                return;
            }
            SelectTarget(chosenNode);
            Mode = 2;
        }

        /// <summary>
        /// One authoritative step. It refreshes the world and train, frees the body from the train,
        /// and nudges it away from players while idle or waiting. It then dispatches haul and
        /// recall commands and otherwise runs the gather loop: check targets, follow the route,
        /// pick up the tool, or hit the node.
        /// </summary>
        public void Tick(float dt)
        {
            if (map != null && map.Layout != boundLayout) RefreshWorldSources();
            RefreshTrain();
            if (actor != null && dt > 0f) AvoidTrainOverlap();
            if (actor != null && dt > 0f)
            {
                if (Mode == 0 || Mode == 4 || Mode >= 9)
                {
                    // An idle or waiting unit is nudged away from overlapping players.
                    var nudge = PlayerNudge.FromPlayers(actor.transform.position, settings.radius) * (0.6f * Mathf.Min(dt, 0.1f));
                    if (nudge.sqrMagnitude > 0f && TravelClear(actor.transform.position, actor.transform.position + nudge))
                    {
                        actor.transform.position += nudge;
                        path = null; // Re-evaluate cached progress after the body's world position changes.
                    }
                }
            }
            // Nothing below runs without a body, a command or elapsed time.
            if (actor == null || Command == 0 || dt <= 0f) return;
            // Commands 3 and 5 take over the whole step and skip the gather logic.
            if (Command == 3) { TickHaul(dt); return; }
            if (Command == 5) { TickRecall(dt); return; }
            // A tool that disappeared or became non-interactable during the walk halts as blocked.
            if (Mode == 1 && (toolTarget == null || !toolTarget.IsInteractable)) { Halt(true); return; }
            if (target != null && target.IsDepleted) Plan();
            if (path == null && (Mode == 1 || Mode == 2 || Mode == 3)) Plan();
            if (Command == 0) return; // Planning can fail synchronously and halt this frame.
            if (!ReferenceEquals(path, null) && waypoint < path.Count)
            {
                // A blocked next cell or a refused move triggers a full replan this frame.
                if (Blocked(path[waypoint])) { Plan(); return; }
                var next = RoadGrid.CellToWorld(path[waypoint]);
                var direction = next - actor.transform.position; direction.y = 0f;
                if (!MoveSafely(next, dt)) { Plan(); return; }
                if ((actor.transform.position - next).sqrMagnitude < 0.0001f) waypoint++;
                return;
            }
            if (Mode == 1)
            {
                // A body out of reach of the tool replans; picking the tool up replans again, now
                // aiming for a node.
                if (Vector3.Distance(actor.transform.position, toolTarget.transform.position) > settings.gatherRange) { Plan(); return; }
                if (!toolTarget.Interact(actor)) { Halt(true); return; }
                Plan(); return;
            }
            if (target == null) { Halt(true); return; }
            // A node out of reach at the end of the route halts as blocked rather than replanning.
            if (Vector3.Distance(target.ClosestInteractionPoint(actor.transform.position), actor.transform.position) > settings.gatherRange) { Halt(true); return; }
            var face = target.transform.position - actor.transform.position; face.y = 0f;
            if (face.sqrMagnitude > 0.001f) actor.transform.rotation = Quaternion.LookRotation(face);
            Mode = 3;
            applyingWork = true;
            bool wasIdle = target.State == CallaDex.Resource.ResourceNodeState.Idle;
            try
            {
                // Work per frame is dt times the tool's speed divided by the gather duration,
                // which is floored at 0.1. Example: dt 0.02, speed 1 and duration 2 give 0.01.
                target.Hit(dt * GatherUpgradeRules.SpeedFor(Tool) / Mathf.Max(0.1f, target.Definition.GatherDuration));
            }
            finally { applyingWork = false; }
            // A node becomes claimed when this hit starts it from idle, or stays claimed while it
            // keeps gathering; once it leaves the Gathering state the claim is dropped.
            if (target != null && (wasIdle || claimed == target))
                claimed = target.State == CallaDex.Resource.ResourceNodeState.Gathering ? target : null;
            if (target != null && target.IsDepleted) Plan();
        }

        /// <summary>
        /// Requires both closeness to the caller's recorded position and a clear line to it over
        /// unblocked cells.
        /// </summary>
        private bool NearCaller(Vector3 from, Vector3 destination)
        {
            // Finish in the open rather than pressing against the caller's solid body.
            return Vector3.Distance(from, destination) <= RecallDistance && SoloBotNavigation.ClearApproach(from, destination, Blocked);
        }

        /// <summary>
        /// Finds any free cell near the caller's recorded position; failure halts as blocked.
        /// </summary>
        private void PlanRecall()
        {
            if (!FindPath(cell => !Blocked(cell) && NearCaller(RoadGrid.CellToWorld(cell), recallDestination), out path))
            {
                Halt(true);
                return;
            }
            waypoint = 0;
            Mode = 5;
        }

        /// <summary>
        /// Finishes by facing the caller and halting when already in range. Otherwise it replans
        /// when the route is missing, used up or blocked. A refused move replans at once.
        /// </summary>
        private void TickRecall(float dt)
        {
            var destination = recallDestination;
            if (NearCaller(actor.transform.position, destination))
            {
                var face = destination - actor.transform.position;
                if (face.sqrMagnitude > 0.001f) actor.transform.rotation = Quaternion.LookRotation(face);
                Halt(false);
                return;
            }
            if (path == null || waypoint >= path.Count || Blocked(path[waypoint])) PlanRecall();
            if (Command == 0 || path == null) return;
            var next = RoadGrid.CellToWorld(path[waypoint]);
            var direction = next - actor.transform.position; direction.y = 0f;
            if (!MoveSafely(next, dt)) { PlanRecall(); return; }
            if ((actor.transform.position - next).sqrMagnitude < 0.0001f) waypoint++;
        }
    }
}

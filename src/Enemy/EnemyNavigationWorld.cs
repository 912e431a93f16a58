/*
 * Builds and caches a grid model of the stage for enemy and bot path planning. It combines each
 * cell's blocked state from the map, the layout's baked art cells and node footprints, live
 * resource nodes and closed chests, with boxes around moving carriages. CaptureTerrain compares
 * the live objects with the last capture and then takes one of three paths: it returns the same
 * snapshot, it rebuilds only the carriage boxes and keeps the cell array, or it rebuilds every
 * cell. Any capture that is not identical to the last one increments the revision. Scene object
 * lists are recollected only when a SceneObjects version changes, and the layout is reparsed only
 * when the layout asset changes. CaptureBatch pins one snapshot and its exits so that many origins
 * plan against the same terrain, while CanMove tests single segments against live state.
 */
using System;
using System.Collections.Generic;
using CallaDex.Bot;
using CallaDex.Cart;
using CallaDex.Core;
using CallaDex.Items;
using CallaDex.Resource;
using CallaDex.Stage;
using UnityEngine;

namespace CallaDex.Enemy
{
    // One model behind the bandits' and the bot's path planning.
    //
    // A caller asks once per enemy per re-evaluation; the world names what
    // changed since the last answer and rebuilds at most that.
    public sealed partial class EnemyNavigationWorld
    {
        readonly StageObstructionMap map;

        // In a mammoth chase, chests, standing resources and vehicles are not
        // counted as walls.
        readonly bool mammothChase;

        /// <summary>
        /// Walker radius and vehicle half extents, loaded once in the constructor from the solo-bot
        /// resource, or defaults when that asset is absent.
        /// </summary>
        readonly SoloGatherBotService.Settings settings;
        /// <summary>
        /// Method delegates bound once in the constructor, so each CanMove passes them without
        /// creating new delegates.
        /// </summary>
        readonly Func<Vector2Int, bool> liveCells;
        readonly Func<Vector3, bool> liveVehicles;
        /// <summary>
        /// The layout asset last parsed into baked; it is compared by reference to detect a layout
        /// change.
        /// </summary>
        TextAsset source;
        /// <summary>
        /// Null until the first membership refresh, which forces the first parse.
        /// </summary>
        Layout baked;

        public EnemyNavigationWorld(StageObstructionMap map, bool mammothChase = false)
        {
            this.mammothChase = mammothChase;
            if (map == null) throw new ArgumentNullException(nameof(map));
            this.map = map;
            liveCells = LiveBlocked;
            liveVehicles = LiveVehicleBlocked;
            TextAsset asset = Resources.Load<TextAsset>("StageData/solo-bot");
            // A missing asset falls back to a default-constructed Settings rather than failing.
            settings = asset != null ? JsonUtility.FromJson<SoloGatherBotService.Settings>(asset.text) : new SoloGatherBotService.Settings();
        }

        // Convenient at a call site that plans once. Anything that keeps asking
        // holds its own cache and asks through CaptureBatch.
        public EnemyNavigation Capture(Vector3 origin, EnemyNavigationCache cache = null)
        {
            // Each call starts a fresh batch, so the terrain is re-checked, and possibly rebuilt,
            // before the single capture.
            return BeginCaptureBatch().Capture(origin, cache);
        }

        // The terrain, refreshed, for spawn-site placement. A scene without
        // exits of its own takes the world's.
        public EnemySpawnSiteMap CaptureSites(EnemySpawnSiteScene scene)
        {
            // Capturing first resolves exits before the scene borrows them; exits is still null if
            // no layout has ever been captured.
            Snapshot snapshot = CaptureTerrain();
            if (scene.Exits == null) scene.Exits = exits;
            // The segment test lifts 2D points onto the XZ plane at y = 0; the last argument is
            // true only on the challenge-chunk layout.
            return new EnemySpawnSiteMap(snapshot.Size,
                                        2f,
                                        snapshot.Blocked,
                                        (Vector2 from, Vector2 to) => snapshot.SegmentClear(new Vector3(from.x, 0f, from.y), new Vector3(to.x, 0f, to.y)),
                                        SightBlocked,
                                        scene,
                                        snapshot.OriginY,
                                        map.Layout != null && map.Layout.StageNumber == ChallengeChunkContract.LayoutNumber);
        }

        // Sight is blocked by mountains, standing nodes and the art's blocked
        // cells -- not by rivers, chests or vehicles.
        public bool SightBlocked(Vector2Int cell)
        {
            // Unlike LiveBlocked, there is no bounds check, no river check and no mammoth-chase
            // exemption here.
            if (map.IsMountain(cell) || map.HasStandingNode(cell) || artBlocked.Contains(cell))
                return true;
            // Reads nodesById as the last capture or object refresh left it; a footprint blocks
            // only while at least one of its listed nodes is active and not depleted.
            if (nodeFootprints.TryGetValue(cell, out int[] blocked))
                foreach (int instance in blocked)
                    if (nodesById.TryGetValue(instance, out ResourceNode node) && node != null
                        && node.isActiveAndEnabled && !node.IsDepleted)
                        return true;
            return false;
        }

        // Exact, not cached: liveness changes under the planner.
        public bool CanMove(Vector3 from, Vector3 to)
        {
            // A vehicle is sampled every 0.15 units along the segment unless the caller picks
            // another step.
            return CanMove(from, to, 0.15f);
        }

        public bool CanMove(Vector3 from, Vector3 to, float vehicleStep)
        {
            // Without a layout, no move is allowed.
            if (map == null || map.Layout == null) return false;
            // The object lists and chest cells are brought up to date first because LiveBlocked
            // and the vehicle boxes read them.
            EnsureObjects();
            ReindexChests();
            // rebuilt per query: vehicles move during play
            movementVehicles.Clear();
            // Carriages are boxed from their current transforms; in a mammoth chase the list stays
            // empty, so vehicles never block.
            foreach ((Behaviour carriage, bool boss) in train)
                if (!mammothChase && carriage != null && carriage.isActiveAndEnabled)
                    movementVehicles.Add(new Vehicle(carriage.transform,
                                                    boss ? settings.kingHalfWidth : settings.cartHalfWidth,
                                                    settings.vehicleHalfLength));

            // Passing null when there are no vehicles lets SegmentClear skip the per-step sampling
            // entirely.
            return SegmentClear(map.GridSize, map.Layout.OriginY, from, to,
                                liveCells, movementVehicles.Count == 0 ? null : liveVehicles,
                                settings.radius, vehicleStep);
        }

        /// <summary>
        /// Anything outside the grid, including rows below OriginY, counts as blocked, so a path
        /// can never leave the map.
        /// </summary>
        bool LiveBlocked(Vector2Int cell)
        {
            // bounds first
            if (cell.x < 0 || cell.y < map.Layout.OriginY || cell.x >= map.GridSize.x || cell.y >= map.GridSize.y)
                return true;
            // Mountains, closed rivers and art cells block even in a mammoth chase; the checks
            // after the early return do not.
            if (map.IsMountain(cell) || map.IsRiverClosed(cell) || artBlocked.Contains(cell))
                return true;
            if (mammothChase) return false;
            if (map.HasStandingNode(cell)) return true;

            if (nodeFootprints.TryGetValue(cell, out int[] blocked))
                foreach (int instance in blocked)
                    if (nodesById.TryGetValue(instance, out ResourceNode node) && node != null
                        && node.isActiveAndEnabled && !node.IsDepleted)
                        return true;

            // chestCells must be current; CanMove reindexes it on every query, and a full terrain
            // rebuild does too.
            return chestCells.Contains(cell);
        }

        // Closed chests block their cell. Indexed by cell, refreshed per query:
        // they open during play.
        readonly HashSet<Vector2Int> chestCells = new HashSet<Vector2Int>();

        /// <summary>
        /// In a mammoth chase the set is left empty, so chests never block; several chests in one
        /// cell collapse into a single entry.
        /// </summary>
        void ReindexChests()
        {
            chestCells.Clear();
            if (mammothChase) return;
            foreach (LootChest chest in chests)
                if (chest != null && chest.gameObject.activeInHierarchy && !chest.IsOpened)
                    chestCells.Add(RoadGrid.WorldToCell(chest.transform.position));
        }

        /// <summary>
        /// A point is blocked if it lies inside any carriage box widened by the radius; CanMove
        /// rebuilds movementVehicles just before this runs.
        /// </summary>
        bool LiveVehicleBlocked(Vector3 point)
        {
            foreach (Vehicle vehicle in movementVehicles)
                if (vehicle.Blocks(point, settings.radius))
                    return true;
            return false;
        }

        // A walker of the given radius against the path's cells, then, if there
        // are vehicles, at fixed steps along the segment against them.
        static bool SegmentClear(Vector2Int size, int originY, Vector3 from, Vector3 to,
                                 Func<Vector2Int, bool> cells, Func<Vector3, bool> vehicles,
                                 float radius, float vehicleStep = 0.15f)
        {
            // NaN or infinite coordinates are rejected before any grid walk.
            if (!float.IsFinite(from.x) || !float.IsFinite(from.z) || !float.IsFinite(to.x) || !float.IsFinite(to.z))
                return false;
            float length = new Vector2(to.x - from.x, to.z - from.z).magnitude;
            // Segments longer than twice the grid's extent are refused; for a 20×30 grid with
            // OriginY 5, anything over (20 + 30 − 5) × 2 = 90 fails.
            if (length > (size.x + size.y - originY) * 2f)
                return false;
            Vector2 start = new Vector2(from.x, from.z);
            Vector2 end = new Vector2(to.x, to.z);
            // The centre line is tested first, then the same line shifted by the radius along each
            // of SoloBotNavigation.Directions, so the walker's sides are also checked.
            if (!EnemyNavigation.GridSegmentClear(start, end, cells))
                return false;
            foreach (Vector2Int direction in SoloBotNavigation.Directions)
            {
                Vector2 offset = new Vector2(direction.x, direction.y) * radius;
                if (!EnemyNavigation.GridSegmentClear(start + offset, end + offset, cells))
                    return false;
            }
            if (vehicles == null)
                return true;
            // For example, a length of 1.0 at step 0.15 gives ceil(6.67) = 7 steps and 8 samples
            // including both ends; a zero-length segment still samples its point twice.
            int steps = Mathf.Max(1, Mathf.CeilToInt(length / vehicleStep));
            for (int i = 0; i <= steps; i++)
                if (vehicles(Vector3.Lerp(from, to, (float)i / steps)))
                    return false;
            return true;
        }

        // A carriage's footprint: a box in its own frame, widened by the
        // walker's radius.
        readonly struct Vehicle
        {
            readonly Vector3 position;
            readonly Quaternion inverse;
            readonly float width;
            readonly float length;

            /// <summary>
            /// Position and inverse rotation are copied at construction, so the box stays where the
            /// carriage stood when it was captured.
            /// </summary>
            public Vehicle(Transform root, float width, float length)
            {
                position = root.position;
                inverse = Quaternion.Inverse(root.rotation);
                this.width = width;
                this.length = length;
            }

            public bool Blocks(Vector3 point, float radius)
            {
                // Moving the point into the carriage's own frame lets an axis-aligned test handle
                // any heading; height is ignored.
                Vector3 local = inverse * (point - position);
                // Width and length are half extents; for example, with half width 1, half length 2
                // and radius 0.4, local (1.3, 0, 0) is blocked, but (0, 0, 2.5) is not, because
                // 2.5 ≥ 2.4.
                return Mathf.Abs(local.x) < width + radius && Mathf.Abs(local.z) < length + radius;
            }
        }

        IReadOnlyList<Vector2Int> ResolveExits()
        {
            // the site pocket: bandits leave through its sides
            if (map.Layout != null && map.Layout.StageNumber == ChallengeChunkContract.LayoutNumber)
                return EnemyNavigation.SideExits(map.GridSize, map.Layout.OriginY);
            // the road: (19,1) and the goal cell
            if (map.Layout != null && map.Layout.StageNumber == EndlessFlatMap.LayoutNumber)
                return new[] { new Vector2Int(19, 1), map.Layout.GoalCell };
            // Without a layout, the exits for stage number 0 are used.
            return EnemyExits.For(map.Layout != null ? map.Layout.StageNumber : 0);
        }

        // The editor-owned art data, parsed once per layout asset.
        [Serializable]
        sealed class Cell
        {
            /// <summary>
            /// Field names are the JSON keys that JsonUtility matches, so renaming one leaves it at
            /// its default after parsing.
            /// </summary>
            public int x;
            public int y;
            public Vector2Int Value { get { return new Vector2Int(x, y); } }
        }

        [Serializable]
        sealed class NodeCell
        {
            public int x;
            public int y;
            /// <summary>
            /// Ids that are looked up in nodesById, which is keyed by DedicatedWorldView.CellId of
            /// each node's position.
            /// </summary>
            public int[] nodes;
        }

        [Serializable]
        sealed class Layout
        {
            /// <summary>
            /// Either array may be absent from the JSON; RefreshMembership treats null as empty.
            /// </summary>
            public Cell[] botBlocked;
            public NodeCell[] botNodeCells;
        }

        /// <summary>
        /// Cells the layout art marks as blocked; rebuilt only when a new layout asset is parsed.
        /// </summary>
        readonly HashSet<Vector2Int> artBlocked = new HashSet<Vector2Int>();
        /// <summary>
        /// Maps a cell to the ids of the nodes whose footprint covers it; a later entry for the
        /// same cell replaces an earlier one.
        /// </summary>
        readonly Dictionary<Vector2Int, int[]> nodeFootprints = new Dictionary<Vector2Int, int[]>();
        /// <summary>
        /// Active nodes keyed by CellId; when two nodes share an id, the last one indexed wins.
        /// </summary>
        readonly Dictionary<int, ResourceNode> nodesById = new Dictionary<int, ResourceNode>();
        readonly List<ResourceNode> nodes = new List<ResourceNode>();
        readonly List<LootChest> chests = new List<LootChest>();
        /// <summary>
        /// Carriages in the map's scene; the flag is true for a KingCarriage and selects the king's
        /// half width.
        /// </summary>
        readonly List<(Behaviour carriage, bool boss)> train = new List<(Behaviour, bool)>();
        /// <summary>
        /// Scratch list refilled on every CanMove call.
        /// </summary>
        readonly List<Vehicle> movementVehicles = new List<Vehicle>();

        /// <summary>
        /// Diagnostic counters: captures requested, full terrain rebuilds, membership refreshes and
        /// actual layout parses.
        /// </summary>
        public int CaptureCount { get; private set; }
        /// <summary>
        /// Zero until the first capture exists.
        /// </summary>
        public int EdgeCheckCount { get { return terrain == null ? 0 : terrain.EdgeCheckCount; } }
        public int TerrainBuildCount { get; private set; }
        public int ObjectRefreshCount { get; private set; }
        public int LayoutParseCount { get; private set; }
        /// <summary>
        /// Reading Revision runs a capture, so the read itself can rebuild terrain and advance the
        /// number.
        /// </summary>
        public int Revision { get { CaptureTerrain(); return revision; } }

        // The scene-membership versions the object lists were last collected at,
        // so "the scene has not changed" is known without walking it.
        (int nodes, int chests, int train, int followers) membership;

        /// <summary>
        /// Fast path: nothing is collected again while the layout asset and all four scene versions
        /// match the last collection.
        /// </summary>
        void EnsureObjects()
        {
            (int, int, int, int) next = (SceneObjects<ResourceNode>.Version,
                                          SceneObjects<LootChest>.Version,
                                          SceneObjects<KingCarriage>.Version,
                                          SceneObjects<CartTrainFollower>.Version);
            TextAsset source = map != null && map.Layout != null ? map.Layout.SourceLayout : null;
            if (baked != null && this.source == source && membership == next)
                return;

            RefreshMembership();
        }

        /// <summary>
        /// Forces the next capture to rebuild every cell, even when no scene version changed.
        /// </summary>
        public void RefreshObjects()
        {
            staticDirty = true;
            RefreshMembership();
        }

        void RefreshMembership()
        {
            ObjectRefreshCount++;
            TextAsset source = map != null && map.Layout != null ? map.Layout.SourceLayout : null;
            // Carriage and follower versions are left out here because they only move, and
            // CaptureTerrain re-captures their boxes without rebuilding cells.
            staticDirty |= baked == null || this.source != source
                || membership.nodes != SceneObjects<ResourceNode>.Version
                || membership.chests != SceneObjects<LootChest>.Version;
            // A parse happens only for a new asset; with no asset, an empty Layout means no art
            // cells and no footprints.
            if (baked == null || this.source != source)
            {
                this.source = source;
                baked = this.source != null ? JsonUtility.FromJson<Layout>(this.source.text) : new Layout();
                if (this.source != null) LayoutParseCount++;
                artBlocked.Clear();
                nodeFootprints.Clear();
                foreach (Cell cell in baked.botBlocked ?? Array.Empty<Cell>())
                    artBlocked.Add(cell.Value);
                foreach (NodeCell entry in baked.botNodeCells ?? Array.Empty<NodeCell>())
                    nodeFootprints[new Vector2Int(entry.x, entry.y)] = entry.nodes ?? Array.Empty<int>();
            }

            // Only objects in the scene that owns the map belong to the model.
            nodes.Clear();
            chests.Clear();
            train.Clear();
            foreach (ResourceNode node in SceneObjects<ResourceNode>.Objects)
                if (node != null && node.gameObject.scene == map.gameObject.scene)
                    nodes.Add(node);
            foreach (LootChest chest in SceneObjects<LootChest>.Objects)
                if (chest != null && chest.gameObject.scene == map.gameObject.scene)
                    chests.Add(chest);
            foreach (KingCarriage carriage in SceneObjects<KingCarriage>.Objects)
                if (carriage != null && carriage.gameObject.scene == map.gameObject.scene)
                    train.Add((carriage, true));
            foreach (CartTrainFollower cart in SceneObjects<CartTrainFollower>.Objects)
                if (cart != null && cart.gameObject.scene == map.gameObject.scene)
                    train.Add((cart, false));
            // Recorded after collection so EnsureObjects can skip the next walk while nothing is
            // added or removed.
            membership = (SceneObjects<ResourceNode>.Version, SceneObjects<LootChest>.Version,
                          SceneObjects<KingCarriage>.Version, SceneObjects<CartTrainFollower>.Version);
            // Rebuilding nodesById at once lets SightBlocked and LiveBlocked see the new node
            // list.
            ReindexNodes();
        }

        /// <summary>
        /// Only nodes active in the hierarchy are indexed, so an inactive node's footprint never
        /// blocks.
        /// </summary>
        void ReindexNodes()
        {
            nodesById.Clear();
            foreach (ResourceNode node in nodes)
                if (node != null && node.gameObject.activeInHierarchy)
                    nodesById[Network.Dedicated.DedicatedWorldView.CellId(node.transform.position)] = node;
        }
        // Content-derived terrain: the answers for every cell, rebuilt only when
        // the live objects no longer match the last capture.
        Snapshot terrain;
        /// <summary>
        /// Object states at the last capture, in the order nodes, chests, then carriages; for
        /// carriages the last flag holds the boss marker. nextStates is swapped with it, so no list
        /// is allocated per capture.
        /// </summary>
        List<(UnityEngine.Object instance, Vector3 position, Quaternion rotation, bool present, bool usable)> states
            = new List<(UnityEngine.Object, Vector3, Quaternion, bool, bool)>();
        List<(UnityEngine.Object instance, Vector3 position, Quaternion rotation, bool present, bool usable)> nextStates
            = new List<(UnityEngine.Object, Vector3, Quaternion, bool, bool)>();
        IReadOnlyList<Vector2Int> exits;
        /// <summary>
        /// Starts true so that the first capture builds every cell.
        /// </summary>
        bool staticDirty = true;
        /// <summary>
        /// How many leading entries of states are nodes and chests; a change in that count forces a
        /// full rebuild.
        /// </summary>
        int staticStateCount;
        StageLayoutData capturedLayout;
        uint mapVersion;
        int revision;
        static readonly Unity.Profiling.ProfilerMarker CaptureMarker = new Unity.Profiling.ProfilerMarker("Enemy.Capture");

        Snapshot CaptureTerrain()
        {
            // Each capture is timed under the "Enemy.Capture" profiler marker.
            using var scope = CaptureMarker.Auto();
            CaptureCount++;
            if (map == null || map.Layout == null)
            {
                // The empty snapshot is built only once; later calls return it without bumping the
                // revision.
                if (terrain == null || terrain.Size != Vector2Int.zero)
                {
                    revision++;
                    TerrainBuildCount++;
                    terrain = new Snapshot(Vector2Int.zero, 0, Array.Empty<bool>(), Array.Empty<Vehicle>(), settings.radius);
                }
                return terrain;
            }
            EnsureObjects();
            Vector2Int size = map != null && map.Layout != null ? map.GridSize : Vector2Int.zero;
            int originY = map != null && map.Layout != null ? map.Layout.OriginY : 0;
            nextStates.Clear();
            foreach (ResourceNode node in nodes)
                if (node != null) nextStates.Add((node, node.transform.position, Quaternion.identity, node.isActiveAndEnabled, !node.IsDepleted));
            foreach (LootChest chest in chests)
                if (chest != null) nextStates.Add((chest, chest.transform.position, Quaternion.identity, chest.gameObject.activeInHierarchy, !chest.IsOpened));
            // Everything before this index decides whether cells must be rebuilt; the rest are
            // carriages.
            int staticCount = nextStates.Count;
            foreach ((Behaviour carriage, bool boss) in train)
                if (carriage != null) nextStates.Add((carriage, carriage.transform.position, carriage.transform.rotation, carriage.isActiveAndEnabled, boss));

            // The cells stand while the layout, the map version and every node
            // and chest answer as before; then only the carriages are re-captured.
            bool movedOnly = !staticDirty && terrain != null && capturedLayout == map.Layout
                && mapVersion == map.NavigationVersion
                && terrain.Size == size && terrain.OriginY == originY && staticStateCount == staticCount;
            // Tuple equality compares instance, position, rotation and both flags, so a node that
            // moves, hides or depletes forces a rebuild.
            for (int i = 0; movedOnly && i < staticCount; i++)
                movedOnly = states[i].Equals(nextStates[i]);
            // Identical carriage states as well mean nothing changed at all.
            bool unchanged = movedOnly && states.Count == nextStates.Count;
            for (int i = staticCount; unchanged && i < states.Count; i++)
                unchanged = states[i].Equals(nextStates[i]);
            // The same snapshot and revision are returned, keeping any cache keyed on them valid.
            if (unchanged)
                return terrain;
            (nextStates, states) = (states, nextStates);
            staticStateCount = staticCount;
            capturedLayout = map.Layout;
            mapVersion = map.NavigationVersion;

            revision++;
            if (!movedOnly)
            {
                TerrainBuildCount++;
                ReindexNodes();
                ReindexChests();
                // Node and chest indexes and exits are refreshed only on a full rebuild; a
                // carriage-only change reuses them.
                exits = ResolveExits();
            }
            // Cleared before the size check, so an oversized grid does not retry on every call.
            staticDirty = false;
            // The cap is 262,144 cells: 512×512 passes and 513×512 does not; a grid with no width
            // or no rows also yields the empty snapshot.
            if ((long)size.x * (size.y - originY) > 262_144 || size.x <= 0 || size.y <= originY)
                return terrain = new Snapshot(Vector2Int.zero, 0, Array.Empty<bool>(), Array.Empty<Vehicle>(), settings.radius);
            // A carriage-only change shares the previous snapshot's cell array instead of copying
            // it.
            bool[] cells = movedOnly ? terrain.Cells : new bool[size.x * (size.y - originY)];
            if (!movedOnly)
            {
                // CellIds of the nodes that are active and not depleted, used to test footprints
                // by id.
                HashSet<int> liveNodes = new HashSet<int>();
                foreach (ResourceNode node in nodes)
                    if (node != null && node.isActiveAndEnabled && !node.IsDepleted)
                        liveNodes.Add(Network.Dedicated.DedicatedWorldView.CellId(node.transform.position));

                for (int y = originY; y < size.y; y++)
                    for (int x = 0; x < size.x; x++)
                    {
                        Vector2Int cell = new Vector2Int(x, y);
                        bool blocked = LiveBlocked(cell);
                        if (!mammothChase && nodeFootprints.TryGetValue(cell, out int[] footprint))
                            foreach (int instance in footprint)
                                if (liveNodes.Contains(instance)) { blocked = true; break; }
                        // Row-major from OriginY: with size.x 20 and OriginY 5, cell (3, 7) lands
                        // at (7 − 5) × 20 + 3 = 43.
                        cells[(y - originY) * size.x + x] = blocked;
                    }
            }
            // Vehicle boxes are rebuilt from current transforms on every non-identical capture; in
            // a mammoth chase the list is empty.
            List<Vehicle> vehicles = new List<Vehicle>();
            foreach ((Behaviour carriage, bool boss) in train)
                if (!mammothChase && carriage != null && carriage.isActiveAndEnabled)
                    vehicles.Add(new Vehicle(carriage.transform,
                        boss ? settings.kingHalfWidth : settings.cartHalfWidth,
                        settings.vehicleHalfLength));
            // A new Snapshot is created even on a carriage-only change, so its per-snapshot arrays
            // start fresh.
            return terrain = new Snapshot(size, originY, cells, vehicles.ToArray(), settings.radius);
        }

        public CaptureBatch BeginCaptureBatch() => new CaptureBatch(this);

        /// <summary>
        /// Pins one snapshot, its exits and the revision at creation, so every Capture through one
        /// batch plans against the same terrain.
        /// </summary>
        public readonly struct CaptureBatch
        {
            readonly Snapshot snapshot;
            readonly IReadOnlyList<Vector2Int> exits;

            public int Revision { get; }

            internal CaptureBatch(EnemyNavigationWorld world)
            {
                // The capture runs before exits are read because a full rebuild can replace them.
                snapshot = world.CaptureTerrain();
                exits = world.exits;
                Revision = world.revision;
            }

            public EnemyNavigation Capture(Vector3 origin, EnemyNavigationCache cache = null)
            {
                // Without a cache, a fresh EnemyNavigation is built each time; with one, the cache
                // receives the snapshot along with the same tests.
                return cache == null
                    ? new EnemyNavigation(snapshot.Size, origin, snapshot.BlockedTest,
                                          snapshot.SegmentTest, snapshot.OriginY).WithExits(exits)
                    : cache.Capture(snapshot, snapshot.Size, snapshot.OriginY, origin,
                                    snapshot.BlockedTest, snapshot.SegmentTest, exits);
            }
        }

        sealed partial class Snapshot
        {
            public readonly Vector2Int Size;
            public readonly int OriginY;
            readonly bool[] cells;
            readonly Vehicle[] vehicles;
            readonly float radius;
            readonly Func<Vector2Int, bool> cellCheck;
            readonly Func<Vector3, bool> vehicleCheck;
            readonly sbyte[] edges;
            readonly sbyte[] occupied;
            public readonly Func<Vector2Int, bool> BlockedTest;
            public readonly Func<Vector3, Vector3, bool> SegmentTest;
            public bool[] Cells { get { return cells; } }
            public int EdgeCheckCount { get; private set; }

            /// <summary>
            /// Delegates are bound once here so that planners reuse them; edges holds four entries
            /// per cell and occupied holds one.
            /// </summary>
            public Snapshot(Vector2Int size, int originY, bool[] cells, Vehicle[] vehicles, float radius)
            {
                Size = size;
                OriginY = originY;
                this.cells = cells;
                this.vehicles = vehicles;
                this.radius = radius;
                edges = new sbyte[cells.Length * 4];
                occupied = new sbyte[cells.Length];
                cellCheck = CellBlocked;
                vehicleCheck = VehicleBlocked;
                BlockedTest = Blocked;
                SegmentTest = SegmentClear;
            }

            /// <summary>
            /// Uses the boxes and radius fixed when the snapshot was taken, not the live carriages.
            /// </summary>
            bool VehicleBlocked(Vector3 point)
            {
                foreach (Vehicle vehicle in vehicles)
                    if (vehicle.Blocks(point, radius))
                        return true;
                return false;
            }
        }
    }
}

/*
 * Plans a boss chase route over a navigation snapshot and keeps the last failed search so later
 * calls can reuse it. TryRoute captures a snapshot from the world and tries the target directly.
 * If the route is unavailable, it falls back to the closest reachable cell within approachRange.
 * On failure it stores the snapshot and a fingerprint of the stage as a list of longs: the
 * obstruction grid, resource nodes, chests, carriages and carts. TryChaseRoute turns a found route
 * into shortened world points and picks the first resource node the body would sweep into.
 * CanStrikeBlockingNode and the retry methods use that node.
 */
using System.Collections.Generic;
using System.Linq;
using CallaDex.Cart;
using CallaDex.Core;
using CallaDex.Enemy;
using CallaDex.Items;
using CallaDex.Network.Dedicated;
using CallaDex.Resource;
using CallaDex.Stage;
using UnityEngine;

namespace CallaDex.Boss
{
    /// <summary>Transient memoization of failed routes for a Mammoth chase; no networked state persists.</summary>
    public sealed class MammothChaseSearch
    {
        private readonly StageObstructionMap map;
        private readonly EnemyNavigationWorld world;
        private readonly float approachRange;
        /// <summary>
        /// One cache instance is passed to every world.Capture call, so all captures made by this
        /// search share it.
        /// </summary>
        private readonly EnemyNavigationCache navigationCache = new EnemyNavigationCache();
        private readonly List<ResourceNode> stateNodes = new();
        private readonly List<LootChest> stateChests = new();
        private readonly List<KingCarriage> stateKings = new();
        private readonly List<CartTrainFollower> stateCarts = new();
        /// <summary>
        /// Fingerprint buffers. previous holds the stage state recorded when the last search
        /// failed, current is refilled on each reuse check, and SameState compares the two.
        /// </summary>
        private readonly List<long> previous = new(), current = new();
        /// <summary>
        /// TryChaseRoute resets this to null on every call and sets it only on success, to the
        /// shortened world-space waypoints ending at the route endpoint.
        /// </summary>
        public IReadOnlyList<Vector2> PreparedPath { get; private set; }
        public ResourceNode BreakNode { get; private set; }
        /// <summary>
        /// SearchCount counts fresh world captures. ReusedFailureCount counts calls that matched
        /// the stored failure and so skipped a capture, whether or not the retry then succeeded.
        /// </summary>
        public int SearchCount { get; private set; }
        public int ReusedFailureCount { get; private set; }
        /// <summary>
        /// The remembered failure is the captured navigation plus the origin and target cell it was
        /// searched for. searchOrigin is the latest origin given to TryRoute and is used to rank
        /// approach cells.
        /// </summary>
        private EnemyNavigation failed; private Vector2 failedOrigin; private Vector2Int failedCell; private Vector2 searchOrigin;
        /// <summary>
        /// approachCell and approachTarget keep the last chosen approach cell for a target id so it
        /// is tried first next time; failedTarget is the exact target last tried against the stored
        /// failure.
        /// </summary>
        private Vector2Int? approachCell; private ulong approachTarget; private Vector3 failedTarget;

        /// <summary>
        /// With the default approachRange of 0 the approach fallback in TryRouteOrApproach never
        /// runs.
        /// </summary>
        public MammothChaseSearch(StageObstructionMap map, EnemyNavigationWorld world, float approachRange = 0f)
        { this.map = map; this.world = world; this.approachRange = approachRange; }

        /// <summary>
        /// The stored failure is reused only when the origin matches exactly, the target lies in
        /// the same road cell and a fresh fingerprint equals the stored one. Then an identical
        /// target returns false at once, while another target in that cell is retried on the old
        /// snapshot without a new capture. Any mismatch falls through to a fresh capture.
        /// </summary>
        public bool TryRoute(Vector2 origin, ulong targetId, Vector3 target, out EnemyNavigationRoute route)
        {
            var candidate = new EnemyNavigationCandidate(targetId, target);
            searchOrigin = origin;
            var cell = RoadGrid.WorldToCell(target);
            if (failed != null && failedOrigin.Equals(origin) && failedCell == cell) {
                CaptureState(current);
                if (SameState()) {
                    ReusedFailureCount++; route = null;
                    if (failedTarget.Equals(target)) return false;
                    failedTarget = target;
                    if (!TryRouteOrApproach(failed, candidate, out route)) return false;
                    // A reused snapshot that succeeds is dropped, so the next call starts from a
                    // fresh capture.
                    failed = null; return true;
                }
            }

            SearchCount++;
            // The 2D origin maps to world x and z, with y fixed at 0.
            var navigation = world.Capture(
                new Vector3(origin.x, 0f, origin.y),
                navigationCache);
            if (TryRouteOrApproach(navigation, candidate, out route)) {
                failed = null;
                return true;
            }

            // The fingerprint is taken right after a failed fresh search and becomes the baseline
            // that later calls compare against.
            failed = navigation; failedOrigin = origin; failedCell = cell; failedTarget = target;
            CaptureState(previous);
            return false;
        }

        /// <summary>
        /// Works only on the snapshot kept from the last failed search and returns false when none
        /// is held. The predicate passed accepts every candidate.
        /// </summary>
        public bool TryApproach(ulong targetId, Vector3 target, float range,
            out EnemyNavigationRoute route)
        {
            route = null;
            return failed != null && failed.TryApproach(new EnemyNavigationCandidate(targetId, target),
                range, (_, __) => true, out route);
        }

        /// <summary>
        /// BreakNode and PreparedPath are cleared on every call, so a failed search leaves both
        /// null.
        /// </summary>
        public bool TryChaseRoute(Vector2 origin, ulong targetId, Vector3 target, double now, MammothRules rules,
            out EnemyNavigationRoute route)
        {
            bool found = TryRoute(origin, targetId, target, out route);
            BreakNode = null; PreparedPath = null;
            if (found) {
                var points = new List<Vector2>();
                // Each route cell becomes its world centre at y 0, projected onto x and z. The
                // exact endpoint is appended last, so the path ends on the target rather than on a
                // cell centre.
                foreach (var step in route.Cells) {
                    var world = RoadGrid.CellToWorld(step, 0f);
                    points.Add(new Vector2(world.x, world.z));
                }
                points.Add(new Vector2(route.Endpoint.x, route.Endpoint.z));
                // A shortcut is kept only where world.CanMove reports the straight segment
                // passable; this.world names the field, not the loop's local world.
                PreparedPath = ShortenPath(origin, points, (a, b) =>
                    this.world.CanMove(new Vector3(a.x, 0f, a.y), new Vector3(b.x, 0f, b.y)));
                // The body radius from rules sets the width of the sweep that finds a blocking
                // node.
                SelectBlockingNode(origin, PreparedPath, rules.BodyRadius);
            }
            return found;
        }

        /// <summary>
        /// When the last point is directly clear from origin, the whole path collapses to that one
        /// point; otherwise the shared EnemyNavigation shortening runs. For example, points A, B, C
        /// with clear(origin, C) true return just C. DemoBuild.Enabled skips this direct shortcut.
        /// </summary>
        public static List<Vector2> ShortenPath(Vector2 origin, IReadOnlyList<Vector2> points,
            System.Func<Vector2, Vector2, bool> clear)
        {
            if (!DemoBuild.Enabled && points.Count > 0
                && clear(origin, points[points.Count - 1])) return new List<Vector2> { points[points.Count - 1] };
            return EnemyNavigation.ShortenPath(origin, points, clear);
        }

        /// <summary>
        /// Walks the path one segment at a time: origin to the first point, then point to point. It
        /// stops at the first segment whose body sweep hits a node, and BreakNode stays null when
        /// none does.
        /// </summary>
        public void SelectBlockingNode(Vector2 origin, IReadOnlyList<Vector2> path, float radius)
        {
            BreakNode = null;
            if (DemoBuild.Enabled) return;
            foreach (var point in path) {
                BreakNode = FirstBlockingNode(origin, point, radius);
                // Unity's implicit bool conversion is false for destroyed objects as well as null.
                if (BreakNode) return;
                origin = point;
            }
        }

        /// <summary>
        /// True only when a live, undepleted BreakNode lies within stab reach (plus a small float
        /// tolerance) and a stab aimed at it touches the node's cell. The yaw is Atan2(dx, dz) in
        /// degrees, so a node straight along +z gives 0 and along +x gives 90.
        /// </summary>
        public bool CanStrikeBlockingNode(Vector2 origin, MammothRules rules)
        {
            if (!BreakNode || BreakNode.IsDepleted) return false;
            var p = BreakNode.transform.position;
            var target = new Vector2(p.x, p.z);
            return Vector2.Distance(origin, target) <= rules.Attacks.StabReach + 0.0001f
                && MammothFootprint.StabTouchesCell(rules.Attacks, origin,
                    Mathf.Atan2(target.x - origin.x, target.y - origin.y) * Mathf.Rad2Deg,
                    RoadGrid.WorldToCell(p), 2f);
        }

        /// <summary>
        /// Uses the early-exit mode, so it only answers whether anything blocks, not which node is
        /// hit first.
        /// </summary>
        public bool BodyClear(Vector2 from, Vector2 to, float radius)
        { return FirstBlockingNode(from, to, radius, true) == null; }

        /// <summary>
        /// Records the node's gathered count and position alongside the next allowed time. A null
        /// or destroyed node is ignored and the previous record is kept.
        /// </summary>
        public void RememberBreakAttempt(ResourceNode node, double nextAttempt)
        {
            if (!node) return;
            retryNode = node; retryGathered = node.GatheredCount;
            retryPosition = node.transform.position; retryAt = nextAttempt;
        }

        /// <summary>
        /// A node may be struck if it is alive, enabled and not depleted, and also any one of these
        /// holds: it is not the remembered node, it has been gathered since, it has moved, or the
        /// wait has passed.
        /// </summary>
        public bool CanRetryBreak(ResourceNode node, double now)
        {
            return node && node.isActiveAndEnabled && !node.IsDepleted && (node != retryNode
                || node.GatheredCount != retryGathered || node.transform.position != retryPosition || now >= retryAt);
        }

        private ResourceNode retryNode; private int retryGathered; private Vector3 retryPosition; private double retryAt;
        /// <summary>
        /// JSON shape of the layout source: each entry names a cell and the node keys that also
        /// occupy it.
        /// </summary>
        [System.Serializable] private sealed class NodeCell { public int x; public int y; public int[] nodes; }
        [System.Serializable] private sealed class Layout { public NodeCell[] botNodeCells; }
        private TextAsset footprintSource;
        /// <summary>
        /// Maps a node key from the layout JSON to every extra cell listed for it. It is rebuilt
        /// whenever the map's source layout asset changes.
        /// </summary>
        private readonly Dictionary<int, List<Vector2Int>> footprints = new();
        /// <summary>
        /// Reused buffer of approach candidates, each paired with its straight distance from
        /// searchOrigin.
        /// </summary>
        private readonly List<(float distance, Vector2Int cell)> discCells = new();

        /// <summary>
        /// Returns the node whose footprint the body sweep from origin to target enters earliest.
        /// Each node's own cell is checked, plus any extra cells the layout lists for it. Ties go
        /// to the lower NodeId, so scene order does not matter. With any set, it returns the first
        /// node found to be hit at all.
        /// </summary>
        private ResourceNode FirstBlockingNode(Vector2 origin, Vector2 target, float radius, bool any = false)
        {
            var source = map.Layout.SourceLayout;
            // Reparsing happens only when the layout asset reference changes. A null source, or
            // JSON without cells, leaves the table empty.
            if (source != footprintSource) {
                footprintSource = source; footprints.Clear();
                var parsed = source ? JsonUtility.FromJson<Layout>(source.text) : null;
                if (parsed?.botNodeCells != null) {
                    foreach (var pad in parsed.botNodeCells)
                        foreach (var node in pad.nodes ?? System.Array.Empty<int>()) {
                            if (!footprints.TryGetValue(node, out var cells))
                                footprints[node] = cells = new List<Vector2Int>();
                            cells.Add(new Vector2Int(pad.x, pad.y));
                        }
                }
            }
            float first = float.PositiveInfinity; ResourceNode result = null;
            void Consider(ResourceNode node, Vector2Int cell)
            {
                var entry = MammothFootprint.BodySweepEntry(origin, target, radius, cell, 2f);
                // A null entry means the sweep misses the cell. An entry later than the current
                // best is ignored.
                if (entry == null || entry.Value > first) return;
                if (entry.Value == first && result != null && result.NodeId <= node.NodeId) return;
                first = entry.Value; result = node;
            }
            foreach (var node in SceneObjects<ResourceNode>.Objects) {
                // A node never blocks if it is in another scene, inactive, depleted, without a
                // definition, or has NodeId 0.
                if (!node || node.gameObject.scene != map.gameObject.scene || !node.isActiveAndEnabled
                    || node.IsDepleted || !node.Definition || node.NodeId == 0) continue;
                Consider(node, RoadGrid.WorldToCell(node.transform.position));
                if (any && result != null) return result;
                // Extra cells are looked up under the key DedicatedWorldView.CellId returns for
                // the node's position.
                if (footprints.TryGetValue(DedicatedWorldView.CellId(node.transform.position), out var cells)) {
                    foreach (var cell in cells) { Consider(node, cell); if (any && result != null) return result; }
                }
            }
            return result;
        }

        /// <summary>
        /// Collects every grid cell whose world centre is within approachRange of the target,
        /// clamped to the grid and to rows from OriginY up. It sorts them by straight distance from
        /// searchOrigin and tries a route to each in turn. The search stops once a cell's straight
        /// distance exceeds the best route distance found.
        /// </summary>
        private EnemyNavigationRoute ShortestApproach(EnemyNavigation navigation, ulong id, Vector3 target)
        {
            EnemyNavigationRoute best = null;
            var center = RoadGrid.WorldToCell(target);
            // The square scan radius in cells is approachRange halved and rounded up, so a range
            // of 5 scans 3 cells each way; the distance test below trims the corners.
            int radius = Mathf.CeilToInt(approachRange / 2f), minY = map.Layout.OriginY;
            var size = map.GridSize;
            discCells.Clear();
            for (int dx = Mathf.Max(0, center.x - radius); dx <= Mathf.Min(size.x - 1, center.x + radius); dx++)
            for (int dy = Mathf.Max(minY, center.y - radius); dy <= Mathf.Min(size.y - 1, center.y + radius); dy++) {
                var candidate = new Vector2Int(dx, dy);
                var world = RoadGrid.CellToWorld(candidate, 0f);
                if (new Vector2(world.x - target.x, world.z - target.z).sqrMagnitude > approachRange * approachRange) continue;
                discCells.Add((Vector2.Distance(searchOrigin, new Vector2(world.x, world.z)), candidate));
            }
            discCells.Sort((a, b) => a.distance.CompareTo(b.distance));
            foreach (var item in discCells) {
                float distance = item.distance; var candidate = item.cell;
                if (best != null && distance > best.Distance) break;
                if (!navigation.TryRoute(new EnemyNavigationCandidate(id,
                    RoadGrid.CellToWorld(candidate, 0f)), out var route)) continue;
                // Ties on route distance prefer the lower destination x, then the lower y, so
                // equal routes always resolve the same way.
                if (best == null || route.Distance < best.Distance
                    || route.Distance == best.Distance && (candidate.x < best.Destination.x
                        || candidate.x == best.Destination.x && candidate.y < best.Destination.y)) best = route;
            }
            return best;
        }

        /// <summary>
        /// Tries the target directly first. The approach fallback runs only on a RouteUnavailable
        /// status with a positive finite range and finite target x and z. The cell chosen last time
        /// for the same target id is retried first if it is still in range and routable; otherwise
        /// the disc search runs and its destination is remembered.
        /// </summary>
        private bool TryRouteOrApproach(EnemyNavigation navigation,
            EnemyNavigationCandidate target, out EnemyNavigationRoute route)
        {
            bool InRange(Vector3 point)
            { return new Vector2(point.x - target.Position.x, point.z - target.Position.z)
                .sqrMagnitude <= approachRange * approachRange; }
            // A direct route clears the remembered approach cell.
            if (navigation.TryRoute(target, out route)) { approachCell = null; return true; }
            if (navigation.RouteStatus != EnemyNavigationStatus.RouteUnavailable || !float.IsFinite(approachRange)
                || approachRange <= 0f || !float.IsFinite(target.Position.x) || !float.IsFinite(target.Position.z)) return false;
            if (approachCell.HasValue && approachTarget == target.Id) {
                var world = RoadGrid.CellToWorld(approachCell.Value, 0f);
                if (InRange(world) && navigation.TryRoute(new EnemyNavigationCandidate(target.Id, world), out route))
                    return true;
            }
            // A stale cached cell is dropped before searching, so a failed search leaves none
            // behind.
            approachCell = null;
            route = ShortestApproach(navigation, target.Id, target.Position);
            if (route == null) return false;
            approachCell = route.Destination; approachTarget = target.Id;
            return true;
        }

        /// <summary>
        /// Compares the two fingerprints element by element; they differ in length whenever entity
        /// counts or grid size change.
        /// </summary>
        private bool SameState()
        {
            if (previous.Count != current.Count) return false;
            for (int i = 0; i < previous.Count; i++) if (previous[i] != current[i]) return false;
            return true;
        }

        /// <summary>
        /// Builds the fingerprint: identities of the map, layout and source, then grid size and
        /// OriginY, then one flag per grid cell, then entries for nodes, chests, carriages and
        /// carts. A 0 separates the entity groups. Floats are stored as raw bits, so any change in
        /// position or rotation alters the fingerprint.
        /// </summary>
        private void CaptureState(List<long> into)
        {
            into.Clear();
            into.Add(map ? Identity(map) : 0);
            var layout = map ? map.Layout : null;
            into.Add(layout != null ? Identity(layout) : 0);
            // With no layout, only the map and layout entries are recorded.
            if (layout == null) return;
            var source = layout.SourceLayout;
            into.Add(source != null ? Identity(source) : 0);
            var size = map.GridSize;
            into.Add(size.x); into.Add(size.y); into.Add(layout.OriginY);
            // The obstruction grid is sampled only when the region from OriginY up has at most
            // 262144 cells. For example, 400 by 600 gives 240000 cells and is sampled; larger
            // grids contribute only their size and identities.
            long wall = (long)size.x * (size.y - layout.OriginY);
            if (wall <= 262144)
                for (int y = layout.OriginY; y < size.y; y++)
                    for (int x = 0; x < size.x; x++)
                        into.Add(map.IsObstructed(new Vector2Int(x, y)) ? 1 : 0);
            foreach (var node in Ordered(stateNodes)) {
                if (node.gameObject.scene != map.gameObject.scene) continue;
                into.Add(Identity(node)); into.Add(node.isActiveAndEnabled ? 1 : 0);
                into.Add(node.GatheredCount); into.Add(node.IsDepleted ? 1 : 0);
                Position(into, node.transform.position);
            }
            into.Add(0);
            foreach (var chest in Ordered(stateChests)) {
                if (chest.gameObject.scene != map.gameObject.scene) continue;
                into.Add(Identity(chest)); into.Add(chest.IsOpened ? 1 : 0);
                Position(into, chest.transform.position);
            }
            into.Add(0);
            // Only enabled carriages and carts count, each as its identity, position and rotation.
            foreach (var king in Ordered(stateKings))
                if (king.gameObject.scene == map.gameObject.scene && king.isActiveAndEnabled) Vehicle(into, king.transform);
            into.Add(0);
            foreach (var track in Ordered(stateCarts))
                if (track.gameObject.scene == map.gameObject.scene && track.isActiveAndEnabled) Vehicle(into, track.transform);
        }

        /// <summary>
        /// Fills the given buffer with objects that are active in the hierarchy and sorts them by
        /// entity id, so the fingerprint order is stable between calls. The returned list is the
        /// buffer itself, which the next call with it overwrites.
        /// </summary>
        private static List<T> Ordered<T>(List<T> buffer) where T : Component
        {
            buffer.Clear();
            foreach (var item in SceneObjects<T>.Objects)
                if (item != null && item.gameObject.activeInHierarchy) buffer.Add(item);
            buffer.Sort((a, b) => a.GetEntityId() < b.GetEntityId() ? -1 : a.GetEntityId() > b.GetEntityId() ? 1 : 0);
            return buffer;
        }
        /// <summary>
        /// The raw entity id, widened to long for the fingerprint.
        /// </summary>
        private static long Identity(Object value) { return (long)value.GetEntityId().GetRawData(); }
        private static void Position(List<long> into, Vector3 position)
        {
            // Raw bit patterns make the comparison exact, so even 0 and -0 count as different
            // values.
            into.Add(System.BitConverter.SingleToInt32Bits(position.x));
            into.Add(System.BitConverter.SingleToInt32Bits(position.y));
            into.Add(System.BitConverter.SingleToInt32Bits(position.z));
        }
        private static void Vehicle(List<long> into, Transform root)
        {
            into.Add(Identity(root)); Position(into, root.position);
            var rot = root.rotation;
            into.Add(System.BitConverter.SingleToInt32Bits(rot.x));
            into.Add(System.BitConverter.SingleToInt32Bits(rot.y));
            into.Add(System.BitConverter.SingleToInt32Bits(rot.z));
            into.Add(System.BitConverter.SingleToInt32Bits(rot.w));
        }
    }
}

/*
 * Loads a terrain rule catalog from a JSON resource, rejects it unless it matches fixed expected
 * values, and uses its reservation rules to decide which grid cells belong to the start and goal
 * zones. A second class turns a generated flat map layout into a plan of route regions and
 * reserved cell lists. The catalog is parsed once into a shared static instance through Current,
 * and both Describe and ValidateSpace read it from there. Describe calls ValidateSpace before
 * building anything. In the reservation tests, forward is the map's y coordinate and lateral is
 * its x coordinate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CallaDex.Stage
{
    [Serializable]
    public sealed class EndlessTerrainCatalog
    {
        [Serializable]
        public sealed class TerrainRule
        {
            public string id;
            public int pathRadius;
            public int workTile;
            public int maxWorkCells;
            public int minDetour;
            public int minOpenDetour;
            public int minDistance;
            public int maxDistance;
            public int starterStock;
            public int openFaces;
            public int upstreamWood;
        }

        [Serializable]
        public sealed class ReservationRules
        {
            public int startForward;
            public int startLateral;
            public int startHalfWidth;
            public int stagingForward;
            public int stagingHalfWidth;
            public int stagingSum;
            public int goalDepth;
            public int goalHalfWidth;
        }

        [Serializable]
        public sealed class CompositionRules
        {
            public int minEncounters;
            public int maxEncounters;
            public int maxSameKind;
            public int bypassShapes;
            public int maxSkirtStep;
        }

        [Serializable]
        public sealed class EconomyRules
        {
            public int minChests;
            public int maxChests;
            public int chestSpacing;
            public int maxAlignedChests;
        }

        [Serializable]
        public sealed class PassageRules
        {
            public int maxCarts;
            public int gapMm;
            public int halfWidthMm;
            public int halfLengthMm;
            public int turnRadiusMm;
            public int sampleMm;
            public int startRow;
        }

        /// <summary>
        /// Interpolates linearly from minChests at minWidth to maxChests at maxWidth, rounding to
        /// nearest by adding half the divisor first. Parse requires widths 40 and 50 and chests 14
        /// and 18, so the divisor is 10. For example, width 45 gives 14 + (5*4 + 5)/10 = 16, width
        /// 43 gives 14 + 17/10 = 15, and width 60 is clamped to 50 and gives 18.
        /// </summary>
        public int ChestCount(int width)
        {
            return economy.minChests + ((Math.Clamp(width, minWidth, maxWidth) - minWidth) * (economy.maxChests - economy.minChests)
                + (maxWidth - minWidth) / 2) / (maxWidth - minWidth);
        }

        public int version;
        public int height;
        public int minWidth;
        public int maxWidth;
        public string layoutProfile;
        public ReservationRules reservations;
        public TerrainRule[] types;
        public CompositionRules composition;
        public EconomyRules economy;
        public PassageRules passage;
        /// <summary>
        /// Shared cache filled on the first read of Current and reused after that.
        /// </summary>
        static EndlessTerrainCatalog current;
        /// <summary>
        /// Only Parse fills this, so the indexer works only on instances returned by Parse. An id
        /// that isn't present throws KeyNotFoundException.
        /// </summary>
        Dictionary<string, TerrainRule> byId;

        public static EndlessTerrainCatalog Current
        {
            get { return current ?? (current = Parse(Resources.Load<TextAsset>("StageData/endless-terrain-v1").text)); }
        }

        public TerrainRule this[string id] => byId[id];

        public static EndlessTerrainCatalog Parse(string json)
        {
            var rules = JsonUtility.FromJson<EndlessTerrainCatalog>(json);
            // Sorting the ids before comparing lets the JSON list types in any order. It still
            // rejects missing, extra or duplicate ids, so the ToDictionary call below cannot hit a
            // duplicate key.
            if (rules == null || rules.version != 1 || rules.layoutProfile != "landscape-v12"
                || rules.height != 40 || rules.minWidth != 40 || rules.maxWidth != 50
                || rules.reservations == null || rules.types == null || rules.types.Any(t => t == null)
                || !rules.types.Select(t => t.id).OrderBy(s => s).SequenceEqual(new[] { "bridge", "plain", "quarry", "resources", "tribute" }))
                throw new InvalidOperationException("terrain-catalog-format");
            rules.byId = rules.types.ToDictionary(t => t.id);
            var c = rules.composition;
            // Bounds encounters to 1..3, same-kind repeats to 1..2, bypass shapes to 1..3 and
            // skirt step to 1..2.
            if (c == null || c.minEncounters < 1 || c.maxEncounters < c.minEncounters || c.maxEncounters > 3
                || c.maxSameKind < 1 || c.maxSameKind > 2 || c.bypassShapes < 1 || c.bypassShapes > 3 || c.maxSkirtStep < 1 || c.maxSkirtStep > 2)
                throw new InvalidOperationException("terrain-composition-format");
            var p = rules.passage;
            if (p == null || p.maxCarts != 7 || p.gapMm != 2800 || p.halfWidthMm < 1200 || p.halfLengthMm < 1100
                || p.turnRadiusMm < 1600 || p.sampleMm != 250 || p.startRow != 11)
                throw new InvalidOperationException("terrain-passage-format");
            var e = rules.economy;
            if (e == null || e.minChests != 14 || e.maxChests != 18 || e.chestSpacing < 3 || e.maxAlignedChests != 2)
                throw new InvalidOperationException("terrain-economy-format");
            var r = rules.reservations;
            // Start and goal depths must fit inside the map height, and the start lateral must fit
            // inside the narrowest width.
            if (r.startForward < 1 || r.startForward >= rules.height || r.startLateral < 1 || r.startLateral >= rules.minWidth
                || r.startHalfWidth < 1 || r.stagingForward < 1 || r.stagingHalfWidth < 1 || r.stagingSum < 1
                || r.goalDepth < 2 || r.goalDepth >= rules.height || r.goalHalfWidth < 1)
                throw new InvalidOperationException("terrain-reservation-format");
            // These lookups are safe because the five ids were confirmed above. The plain
            // pathRadius is pinned to 1, and later checks and corridor builds depend on it.
            if (rules["plain"].pathRadius != 1 || rules["quarry"].workTile != 3 || rules["bridge"].workTile != 2
                || rules["bridge"].upstreamWood < 1 || rules["resources"].starterStock < 1 || rules["resources"].openFaces < 1)
                throw new InvalidOperationException("terrain-type-format");
            foreach (var id in new[] { "quarry", "bridge" })
                if (rules[id].maxWorkCells < 1 || rules[id].minDetour < 1 || rules[id].minOpenDetour < 1)
                    throw new InvalidOperationException("terrain-choice-format");
            // Resource and tribute content must lie farther from the route than the plain corridor
            // radius, with a non-empty distance range.
            foreach (var id in new[] { "resources", "tribute" })
                if (rules[id].minDistance <= rules["plain"].pathRadius || rules[id].maxDistance < rules[id].minDistance)
                    throw new InvalidOperationException("terrain-content-format");
            return rules;
        }

        /// <summary>
        /// Returns true when either of two zones contains the cell: a strip of rows up to
        /// startForward within startHalfWidth of startLateral, or a wider staging area cut
        /// diagonally by forward + span &lt;= stagingSum. The &amp;&amp; operators bind before ||.
        /// For example, with stagingSum 8, a cell at forward 5 is inside at span 3 but outside at
        /// span 4.
        /// </summary>
        public bool IsStart(int forward, int lateral)
        {
            var r = reservations; var span = Math.Abs(lateral - r.startLateral);
            return forward <= r.startForward && span <= r.startHalfWidth || forward <= r.stagingForward && span <= r.stagingHalfWidth && forward + span <= r.stagingSum;
        }

        /// <summary>
        /// Covers the last goalDepth rows. With height 40 and goalDepth 3, that means forward 37
        /// and above, within goalHalfWidth columns of the goal's column.
        /// </summary>
        public bool IsGoal(int forward, int lateral, int goalLateral)
        {
            return forward >= height - reservations.goalDepth && Math.Abs(lateral - goalLateral) <= reservations.goalHalfWidth;
        }

        public bool Reserved(int forward, int lateral, int goalLateral) => IsStart(forward, lateral) || IsGoal(forward, lateral, goalLateral);
    }

    [Serializable]
    public sealed class EndlessTerrainPlan
    {
        [Serializable]
        public sealed class Region
        {
            public string kind;
            public EndlessFlatMap.Cell entry;
            public EndlessFlatMap.Cell exit;
            public EndlessFlatMap.Cell[] path;
            public EndlessFlatMap.Cell[] shortcut;
            public EndlessFlatMap.Cell[] sites;
        }

        [Serializable]
        public sealed class Reservation
        {
            public string purpose;
            public EndlessFlatMap.Cell[] cells;
        }

        public int version;
        public Region[] regions;
        public Reservation[] reservations;

        /// <summary>
        /// Builds new cells from the coordinates, so the plan holds its own cell objects rather
        /// than the layout's.
        /// </summary>
        static EndlessFlatMap.Cell Copy(EndlessFlatMap.Cell c) => new EndlessFlatMap.Cell(c.x, c.y);
        static EndlessFlatMap.Cell[] Copy(IEnumerable<EndlessFlatMap.Cell> cells) => cells.Select(Copy).ToArray();

        public static EndlessTerrainPlan Describe(EndlessFlatMap.Layout map)
        {
            ValidateSpace(map);
            var rules = EndlessTerrainCatalog.Current;
            var regions = new List<Region>();
            // Entry and exit are the first and last cells of the path, so the path must not be
            // empty.
            void Add(string kind, IEnumerable<EndlessFlatMap.Cell> path, IEnumerable<EndlessFlatMap.Cell> shortcut = null, IEnumerable<EndlessFlatMap.Cell> sites = null)
            {
                var c = Copy(path);
                regions.Add(new Region { kind = kind, entry = Copy(c[0]), exit = Copy(c[c.Length - 1]), path = c,
                    shortcut = shortcut == null ? Array.Empty<EndlessFlatMap.Cell>() : Copy(shortcut),
                    sites = sites == null ? Array.Empty<EndlessFlatMap.Cell>() : Copy(sites) });
            }
            // Index into map.route where the next plain stretch starts.
            int at = 0;
            foreach (var choice in map.choices)
            {
                // FindIndex returns -1 for a port that is not on the route. The a < at and b <= a
                // tests then reject it.
                int a = Array.FindIndex(map.route, c => c.x == choice.entry.x && c.y == choice.entry.y);
                int b = Array.FindIndex(map.route, c => c.x == choice.exit.x && c.y == choice.exit.y);
                // Choices must appear in route order and must not overlap, although a choice may
                // begin at the previous choice's exit. The bypass must equal the route slice
                // between the ports exactly.
                if (a < at || b <= a || b - a + 1 != choice.bypass.Length || !map.route.Skip(a).Take(b - a + 1)
                    .Select(c => (c.x, c.y)).SequenceEqual(choice.bypass.Select(c => (c.x, c.y))))
                    throw new InvalidOperationException("terrain-port-order");
                // The plain stretch includes the choice entry cell, so neighbouring regions share
                // their boundary cells. For example, with a 20-cell route and a choice from index
                // 5 to 9, the regions are plain 0..5, choice 5..9 and plain 9..19.
                Add("plain", map.route.Skip(at).Take(a - at + 1));
                Add(choice.kind, choice.bypass, choice.shortcut);
                at = b;
            }
            Add("plain", map.route.Skip(at));
            // Resource and tribute regions span the whole route. Their sites come from map points
            // filtered by type.
            foreach (var id in new[] { "resources", "tribute" })
                Add(id, map.route, null, map.points.Where(p => id == "resources" ? p.type == "nodeStoneM" || p.type == "nodeSandstone" || p.type == "nodeWood"
                    : p.type == "chest" || p.type == "chestSupply").Select(p => new EndlessFlatMap.Cell(p.x, p.y)));
            int radius = rules["plain"].pathRadius;
            var start = new List<EndlessFlatMap.Cell>();
            var goal = new List<EndlessFlatMap.Cell>();
            var route = new List<EndlessFlatMap.Cell>();
            // Skips the outer border row and column, which ValidateSpace also ignores.
            for (int x = 1; x < map.grid - 1; x++) for (int y = 1; y < map.gridHeight - 1; y++)
            {
                if (rules.IsStart(y, x)) start.Add(new EndlessFlatMap.Cell(x, y));
                if (rules.IsGoal(y, x, map.goal.x)) goal.Add(new EndlessFlatMap.Cell(x, y));
                // Uses Chebyshev distance, so with radius 1 each route cell reserves its 3x3
                // neighbourhood, the same square that ValidateSpace builds.
                if (map.route.Any(c => Math.Max(Math.Abs(c.x - x), Math.Abs(c.y - y)) <= radius)) route.Add(new EndlessFlatMap.Cell(x, y));
            }
            // The three reservations always appear in this fixed order: start, goal, route
            // corridor.
            return new EndlessTerrainPlan { version = rules.version, regions = regions.ToArray(), reservations = new[] {
                new Reservation { purpose = "start-road-tools-formation", cells = start.ToArray() },
                new Reservation { purpose = "goal-work-area-supply-allowed", cells = goal.ToArray() },
                new Reservation { purpose = "route-work-corridor", cells = route.ToArray() }
            } };
        }

        public static void ValidateSpace(EndlessFlatMap.Layout map)
        {
            var rules = EndlessTerrainCatalog.Current;
            int radius = rules["plain"].pathRadius;
            // The set may include coordinates outside the grid, but Check only looks up in-grid
            // cells, so they have no effect.
            var corridor = new HashSet<(int x, int y)>();
            foreach (var c in map.route)
                for (int dx = -radius; dx <= radius; dx++)
                    for (int dy = -radius; dy <= radius; dy++)
                        corridor.Add((c.x + dx, c.y + dy));
            // Mountain and river cells are never treated as supply, so they are barred from both
            // start and goal zones.
            foreach (var c in map.mountain.Concat(map.river))
                Check(c.x, c.y, false);
            foreach (var p in map.points)
                Check(p.x, p.y, p.type == "chestSupply");
            // Border cells are exempt. Otherwise the first cell that falls in the corridor or in a
            // reserved zone throws, with its coordinates in the message. Chest supply points may
            // sit in the goal zone but not in the start zone.
            void Check(int x, int y, bool supply)
            {
                if (x == 0 || y == 0 || x == map.grid - 1 || y == map.gridHeight - 1) return;
                if (corridor.Contains((x, y))) throw new InvalidOperationException($"terrain-corridor:{x},{y}");
                if (rules.IsStart(y, x) || !supply && rules.IsGoal(y, x, map.goal.x))
                    throw new InvalidOperationException($"terrain-reserved:{x},{y}");
            }
        }
    }
}

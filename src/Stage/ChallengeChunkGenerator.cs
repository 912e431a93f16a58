/*
 * Builds and checks 40-by-16 terrain chunks for an endless stream that runs north,
 * deterministically from a seed, a chunk index and a player count. Build tries candidates 0 to 7
 * through ReplayCandidate and falls back to the simpler candidate 8. Each replay derives the
 * shared south and north boundaries, walks a route with an optional encounter detour, paints tile
 * codes, places resources and supply chests, and Rebalance then tops up counts and density. Every
 * replay ends in Validate, and a failed check throws, which moves Build on to the next candidate.
 * Encode turns a chunk into JSON, and ValidatePair checks that two consecutive chunks meet at
 * their shared edge.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using CallaDex.BattleRules.Runtime;
using CallaDex.Network.Advance;

using Cell = CallaDex.Stage.ChallengeChunkContract.Cell;
using Point = CallaDex.Stage.ChallengeChunkContract.Point;
using Cells = CallaDex.Stage.ChallengeChunkContract.Cells;
using ChunkLayout = CallaDex.Stage.ChallengeChunkContract.ChunkLayout;

namespace CallaDex.Stage
{
    public static class ChallengeChunkGenerator
    {
        /// <summary>
        /// Row 0 is a chunk's south edge and row 15 is its north edge; the route enters at row 0
        /// and leaves at row 15.
        /// </summary>
        private const int W = 40, H = 16;
        /// <summary>
        /// The four orthogonal neighbour offsets, used for clearing around paths, for adjacency
        /// tests and for the breadth-first search in Accessible.
        /// </summary>
        private static readonly (int dx, int dy)[] Directions = { (1, 0), (-1, 0), (0, 1), (0, -1) };
        /// <summary>
        /// Indexed by tile code minus 3, so codes 3, 4, 5 and 6 map to these types in order. Codes
        /// 0, 1 and 2 are empty, river and mountain.
        /// </summary>
        private static readonly string[] PointKinds = { "nodeStoneM", "nodeSandstone", "nodeWood", "chestSupply" };
        private const string Profile = "landscape-stream-v1";
        /// <summary>
        /// Validate compares JsonUtility.ToJson of the spawn with this exact text, so its key order
        /// and formatting must stay what JsonUtility emits. Encode also writes it verbatim.
        /// </summary>
        private const string SpawnJson = "{\"kingCarriage\":{\"x\":19,\"y\":11,\"facing\":\"north\"},\"players\":[{\"x\":18,\"y\":4},{\"x\":18,\"y\":2},{\"x\":20,\"y\":4},{\"x\":20,\"y\":2}],\"tools\":[{\"x\":21,\"y\":2,\"type\":\"shovel\"},{\"x\":21,\"y\":3,\"type\":\"pickaxe\"},{\"x\":21,\"y\":4,\"type\":\"axe\"}],\"startingResources\":[{\"x\":18,\"y\":1,\"type\":\"stone\",\"count\":3},{\"x\":20,\"y\":1,\"type\":\"sand\",\"count\":3}]}";
        /// <summary>
        /// Encode writes this text whenever startRoad is set; it must describe the same road that
        /// ReplayCandidate builds and that Validate checks field by field.
        /// </summary>
        private const string RoadJson = "[{\"x\":19,\"y\":1,\"direction\":\"north\",\"length\":12}]";
        /// <summary>
        /// Entry and exit sit at rows 5 and 11 of the passage column. The bypass is the detour
        /// spliced into the route, and the shortcut is the straight line through the obstacle band.
        /// </summary>
        [Serializable] public sealed class Encounter { public string kind; public Cell entry, exit; public Cell[] bypass, shortcut; }
        // candidate == 8 is the no-rubble rejection fallback; normal rebuilds are 0-7.
        [Serializable] public sealed class Chunk { public uint schema, index; public string profile; public int origin_y, width, length; public Cells cells; public Cell[] route; public int entryX, exitX; public Encounter encounter; public EndlessFlatMap.Spawn spawn; public EndlessFlatMap.Road[] startRoad; public uint candidate; }
        /// <summary>
        /// One horizontal edge shared by two chunks: x is the column where the route crosses it,
        /// and river and mountain are the sorted columns drawn on the edge rows of both chunks.
        /// </summary>
        private sealed class Boundary { public int x; public int[] river, mountain; }
        private static Cell At(int x, int y) => new Cell { x = x, y = y };
        private static (int, int) Key(Cell p) => (p.x, p.y);
        private static bool Inside(Cell p) => p != null && p.x >= 0 && p.x < W && p.y >= 0 && p.y < H;
        private static bool Same(Cell a, Cell b) => a != null && b != null && a.x == b.x && a.y == b.y;
        private static int Distance(Cell a, Cell b) => Math.Abs(a.x - b.x) + Math.Abs(a.y - b.y);
        private static int Roll(ref Pcg32 rng, int bound) => (int)rng.Below((uint)bound);
        /// <summary>
        /// Every generation and validation failure throws InvalidOperationException, which Build
        /// catches in order to try the next candidate; the reason names the failed check.
        /// </summary>
        private static void Fail(string reason) { throw new InvalidOperationException(reason); }

        /// <summary>
        /// Returns width consecutive columns that stay at least two columns from routeX and avoid
        /// used. The raw start is kept when it qualifies; otherwise a search moves outward from a
        /// start beside the route.
        /// </summary>
        private static int[] PlaceSpan(int raw, int width, int routeX, int[] used)
        {
            // The fallback search starts beside the route on whichever side the raw span's center
            // falls. For example, routeX 10 with width 3 starts at x 6 when the center is at or
            // left of 10, and at 12 otherwise.
            int max = W - 2 - width, center = raw + width / 2, y = center <= routeX ? routeX - 1 - width : routeX + 2, x = raw;
            // A start qualifies when the span lies in columns 2 through W-3 and no column is
            // within one of the route or already used. Example: width 3 gives max 35, so the span
            // ends at column 37 at most.
            bool Good(int a) => a >= 2 && a <= max && Enumerable.Range(a, width).All(v => Math.Abs(v - routeX) > 1 && !used.Contains(v));
            if (!Good(x))
            {
                y = Math.Clamp(y, 2, max);
                bool found = false;
                // The search tries y+d and then y-d for each growing d, so the closest start to y
                // wins and the larger side wins ties.
                for (int d = 0; d < W && !found; d++)
                    foreach (int a in new[] { y + d, y - d })
                        if (Good(a)) { x = a; found = true; break; }
                if (!found) Fail("challenge-boundary-terrain");
            }
            return Enumerable.Range(x, width).ToArray();
        }

        /// <summary>
        /// Any two chunks meeting at a boundary derive it from the same seed and boundary number,
        /// so both get the same crossing column and terrain. Boundary 0 is the stream's south edge:
        /// route at column 19 and no terrain.
        /// </summary>
        private static Boundary BoundaryAt(ulong seed, uint boundary)
        {
            if (boundary == 0) return new Boundary { x = 19, river = Array.Empty<int>(), mountain = Array.Empty<int>() };
            var rng = Pcg32.Derive(seed, boundary, "challenge.boundary-v1");
            // Roll(30) gives 0 to 29, so the crossing column lies between 5 and 34.
            int routeX = 5 + Roll(ref rng, W - 10);
            bool hasRiver = Roll(ref rng, 2) != 0;
            // All draws happen in a fixed order even when the river or a mountain span goes
            // unused, so the random sequence never depends on earlier choices. Mode 0 draws no
            // mountain, mode 1 one span of 2 to 6 columns, and mode 2 two spans.
            int count1 = 1 + Roll(ref rng, 3), raw1 = 2 + Roll(ref rng, W - 3 - count1), mode = Roll(ref rng, 3), count2 = 2 + Roll(ref rng, 5), raw2 = 2 + Roll(ref rng, W - 3 - count2), count3 = 2 + Roll(ref rng, 5), raw3 = 2 + Roll(ref rng, W - 3 - count3);
            int[] river = hasRiver ? PlaceSpan(raw1, count1, routeX, Array.Empty<int>()) : Array.Empty<int>();
            var mountain = new List<int>();
            if (mode >= 1) mountain.AddRange(PlaceSpan(raw2, count2, routeX, river));
            if (mode == 2)
            {
                var occupied = river.ToList();
                // Each first-span column and its two neighbours count as used, so the second span
                // keeps at least one empty column between itself and the first.
                foreach (int x in mountain) occupied.AddRange(new[] { x - 1, x, x + 1 });
                mountain.AddRange(PlaceSpan(raw3, count3, routeX, occupied.ToArray()));
            }
            // Sorted so that it matches Edge's ascending output in Validate's SequenceEqual
            // checks.
            mountain.Sort();
            return new Boundary { x = routeX, river = river, mountain = mountain.ToArray() };
        }

        /// <summary>
        /// Returns null, "bridge" or "quarry". Chunks come in groups of three, and chunks 0 and 1
        /// never get an encounter.
        /// </summary>
        private static string EncounterKind(ulong seed, uint index)
        {
            if (index < 2) return null;
            uint group = index / 3; var rng = Pcg32.Derive(seed, group, "challenge.group-v1");
            int optional = Roll(ref rng, 2), high = 1 + Roll(ref rng, 2), pair = Roll(ref rng, 3), low = (pair + 1 + Roll(ref rng, 2)) % 3;
            // Group 0 always yields an encounter here, which means only chunk 2. In later groups
            // the chunk whose position in the group equals pair always qualifies, and when high is
            // 2 the position low qualifies too. Low never equals pair, so such groups hold one or
            // two encounters. Example: pair 1 and high 1 in group 1 gives an encounter only to
            // chunk 4.
            if (group != 0 && index % 3 != (uint)pair && (high == 1 || index % 3 != (uint)low)) return null;
            // Same derivation that group 0 uses, so its first draw equals group 0's optional roll.
            // The kind therefore follows that roll plus the group's parity, alternating between
            // bridge and quarry from group to group.
            var kind = Pcg32.Derive(seed, 0, "challenge.group-v1");
            int groupOptional = group == 0 ? optional : Roll(ref kind, 2);
            return (groupOptional + (int)group) % 2 != 0 ? "bridge" : "quarry";
        }

        /// <summary>
        /// Appends unit steps from the path's last cell to (x, y), moving along x first and then
        /// along y. Example: from (3,0) to (5,2) it adds (4,0), (5,0), (5,1) and (5,2). A target
        /// equal to the last cell adds nothing.
        /// </summary>
        private static void Walk(List<Cell> path, int x, int y)
        {
            var last = path[path.Count - 1]; int sx = last.x, sy = last.y;
            while (sx != x || sy != y)
            {
                if (sx != x) sx += Math.Sign(x - sx); else sy += Math.Sign(y - sy);
                path.Add(At(sx, sy));
            }
        }
        /// <summary>
        /// In chunk 0 this block around the spawn is cleared during generation, and Validate
        /// rejects any blocker inside it.
        /// </summary>
        private static bool Reserved(uint index, Cell p) => index == 0 && p.x >= 16 && p.x <= 22 && p.y <= 12;
        private static int RouteDistance(IEnumerable<Cell> route, Cell p) => route.Min(q => Distance(p, q));
        /// <summary>
        /// Turns route length and speed into a step count, scales it by a per-player rate of 400 to
        /// 1000, and rounds up the division by 140000. Players must be 1 to 4 to index the rate
        /// table. Example: if SpeedMilli returned 500 for a 30-cell route, steps is 120, and with
        /// four players (1000*120*3+139999)/140000 gives 3. The result is clamped to 3 through 8.
        /// </summary>
        public static int SupplyCount(int length, uint index, int players)
        {
            long steps = length * 2000L / ChallengeChunkContract.SpeedMilli(players, index), candidate = (new[] { 400L, 600L, 800L, 1000L }[players - 1] * steps * 3 + 139999) / 140000;
            return (int)Math.Clamp(candidate, 3, 8);
        }
        /// <summary>
        /// 134217727 times 16 is still below int.MaxValue, so origin_y = index*16 cannot overflow.
        /// </summary>
        private static void Request(uint index, int players) { if (players < 1 || players > 4) Fail("challenge-players"); if (index > 134217727u) Fail("challenge-chunk-origin"); }

        /// <summary>
        /// Scatters 32 sites, one per cell of an 8-by-4 lattice with spacing 7 and a random offset
        /// of 0 to 6. The lattice reaches beyond the grid so that edge cells also have nearby
        /// sites.
        /// </summary>
        private static List<(int x, int y, int kind)> NaturalSites(ref Pcg32 rng)
        {
            var sites = new List<(int, int, int)>();
            for (int sx = -4; sx < 47; sx += 7)
                for (int sy = -4; sy < 23; sy += 7)
                {
                    int x = sx + Roll(ref rng, 7), y = sy + Roll(ref rng, 7), roll = Roll(ref rng, 100);
                    // Of 100 rolls, 38 give wood (5), 22 stone (3), 20 sandstone (4), 12 river (1)
                    // and 8 mountain (2).
                    sites.Add((x, y, roll < 38 ? 5 : roll < 60 ? 3 : roll < 80 ? 4 : roll < 92 ? 1 : 2));
                }
            return sites;
        }
        /// <summary>
        /// Finds the site nearest by squared distance, optionally only among sites of one kind,
        /// with ties going to the lower index. When no site matches, it returns the squared
        /// distance to (20,8) with index 0, so unmatched cells sort by closeness to the grid
        /// centre.
        /// </summary>
        private static (int distance, int index) NearestSite(List<(int x, int y, int kind)> sites, int x, int y, int? kind)
        {
            var best = ((x - 20) * (x - 20) + (y - 8) * (y - 8), 0); bool found = false;
            for (int i = 0; i < sites.Count; i++)
            {
                var site = sites[i];
                if (kind == null || site.kind == kind.Value)
                {
                    var candidate = ((x - site.x) * (x - site.x) + (y - site.y) * (y - site.y), i);
                    if (!found || candidate.CompareTo(best) < 0) { best = candidate; found = true; }
                }
            }
            return best;
        }
        /// <summary>
        /// Raises mountain, stone, sandstone and wood to their minimum counts, then adds or clears
        /// tiles until the number of non-empty cells hits an exact target. Protected cells and rows
        /// 0 and 15 are never changed.
        /// </summary>
        private static void Rebalance(int[,] tiles, bool[,] protectedCells, int[,] detail, List<(int x, int y, int kind)> sites)
        {
            var counts = new int[7]; for (int x = 0; x < W; x++) for (int y = 0; y < H; y++) counts[tiles[x, y]]++;
            // Minimum counts per tile code. River and chest have a minimum of 0, so any river tile
            // can be taken over; Validate checks the same minimums for wood, stone, sandstone and
            // mountain.
            var limits = new[] { 0, 0, 40, 24, 24, 30, 0 };
            foreach (int kind in new[] { 2, 3, 4, 5 })
            {
                var candidates = new List<((int distance, int index), int x, int y)>();
                // Candidates are sorted by distance to the nearest site of the wanted kind, then
                // by x and y. Mountain is never placed next to a supply chest.
                for (int x = 0; x < W; x++) for (int y = 1; y < 15; y++) if (!protectedCells[x, y] && tiles[x, y] != kind && (kind != 2 || !AdjacentSupply(tiles, x, y))) candidates.Add((NearestSite(sites, x, y, kind), x, y));
                candidates.Sort((a, b) => a.CompareTo(b));
                // An occupied cell is only taken from a kind that is above its own minimum, so
                // topping up one kind never pushes an earlier kind back below its floor.
                foreach (var c in candidates) { if (counts[kind] >= limits[kind]) break; int old = tiles[c.x, c.y]; if (old != 0 && counts[old] <= limits[old]) continue; if (old != 0) counts[old]--; tiles[c.x, c.y] = kind; counts[kind]++; }
                if (counts[kind] < limits[kind]) Fail("challenge-resources");
            }
            // Counts non-empty cells over the whole grid, including chests, protected cells and
            // the edge rows.
            int rubble = counts.Skip(1).Sum(), accessible = rubble;
            for (int x = 0; x < W; x++) for (int y = 1; y < 15; y++) if (tiles[x, y] == 0 && !protectedCells[x, y]) accessible++;
            // The target is every reachable cell up to 400; fewer than 320 cannot meet Validate's
            // density floor.
            int target = Math.Min(accessible, 400); if (target < 320) Fail("challenge-density");
            var both = new List<(int detail, int x, int y)>();
            for (int x = 0; x < W; x++) for (int y = 1; y < 15; y++) if (!protectedCells[x, y]) both.Add((detail[x, y], x, y));
            if (rubble < target)
            {
                // Cells with the highest detail value are filled first, each taking the kind of
                // its nearest natural site.
                both.Sort((a, b) => b.CompareTo(a));
                foreach (var c in both) { if (rubble == target) break; if (tiles[c.x, c.y] != 0) continue; int kind = sites[NearestSite(sites, c.x, c.y, null).index].kind; if (kind == 2 && AdjacentSupply(tiles, c.x, c.y)) continue; tiles[c.x, c.y] = kind; counts[kind]++; rubble++; }
            }
            else if (rubble > target)
            {
                // Cells with the lowest detail value are cleared first, and only from kinds still
                // above their minimum.
                both.Sort((a, b) => a.CompareTo(b));
                foreach (var c in both) { if (rubble == target) break; int old = tiles[c.x, c.y]; if (old != 0 && counts[old] > limits[old]) { tiles[c.x, c.y] = 0; counts[old]--; rubble--; } }
            }
            if (rubble != target) Fail("challenge-density");
        }
        private static bool AdjacentSupply(int[,] tiles, int x, int y) => Directions.Any(d => x + d.dx >= 0 && x + d.dx < W && y + d.dy >= 0 && y + d.dy < H && tiles[x + d.dx, y + d.dy] == 6);

        public static string Generate(ulong seed, uint index, int players) => Encode(Build(seed, index, players));

        /// <summary>
        /// Each candidate either returns a validated chunk or throws, and the first one that
        /// validates wins. A failure of candidate 8 is not caught and reaches the caller.
        /// </summary>
        public static Chunk Build(ulong seed, uint index, int players)
        {
            Request(index, players);
            for (uint candidate = 0; candidate < 8; candidate++)
            {
                try { return ReplayCandidate(seed, index, players, candidate); }
                catch (InvalidOperationException) { continue; }
            }
            return ReplayCandidate(seed, index, players, 8);
        }

        /// <summary>
        /// Rebuilds one numbered candidate from scratch, so the candidate stored in a chunk is
        /// enough to reproduce it.
        /// </summary>
        public static Chunk ReplayCandidate(ulong seed, uint index, int players, uint candidate)
        {
            Request(index, players); if (candidate > 8) Fail("challenge-candidate");
            // This chunk's south boundary is the previous chunk's north boundary, which is what
            // lets consecutive chunks line up.
            var south = BoundaryAt(seed, index); var north = BoundaryAt(seed, index + 1);
            // The stream depends on the player count and the candidate, while the boundaries do
            // not, so retries change only the chunk interior.
            var rng = Pcg32.Derive(seed, index, "challenge.chunk-v1." + players.ToString(CultureInfo.InvariantCulture) + "." + candidate.ToString(CultureInfo.InvariantCulture));
            // passageY is a column between 16 and 22; bandHeight is 1 to 3 rows, the boundary
            // depths are 2 to 6 rows, and passageLength is 5, 7 or 9 columns.
            int pairY = 3 + Roll(ref rng, 2), passageY = H + Roll(ref rng, 7), passageOffset = Roll(ref rng, 2) == 0 ? -1 : 1, bandHeight = 1 + Roll(ref rng, 3), southDepth = 2 + Roll(ref rng, 5), northDepth = 2 + Roll(ref rng, 5), passageLength = 5 + 2 * Roll(ref rng, 3);
            var route = new List<Cell> { At(south.x, 0) }; Encounter encounter = null;
            // Chunk 0 and the fallback run straight north up the entry column to row 13.
            if (index == 0 || candidate == 8) { Walk(route, south.x, 13); }
            else
            {
                Walk(route, south.x, pairY); Walk(route, passageY, pairY); Walk(route, passageY, 5);
                string kind = EncounterKind(seed, index);
                if (kind != null)
                {
                    // The detour column lies two columns past the band's end. Example: passageY
                    // 18, length 7 and offset +1 give a band over columns 15 to 21 and a detour at
                    // column 23, so the bypass has 17 cells against the shortcut's 7. Clearing the
                    // route's neighbours then reaches only column 22 and leaves the band intact.
                    var bypass = new List<Cell> { At(passageY, 5) }; int sideX = passageY + passageOffset * (passageLength / 2 + 2);
                    Walk(bypass, sideX, 5); Walk(bypass, sideX, 11); Walk(bypass, passageY, 11);
                    var shortcut = new List<Cell> { At(passageY, 5) }; Walk(shortcut, passageY, 11);
                    // The route already ends at the entry cell, so the bypass is appended without
                    // its first cell.
                    route.AddRange(bypass.Skip(1));
                    encounter = new Encounter { kind = kind, entry = At(passageY, 5), exit = At(passageY, 11), bypass = bypass.ToArray(), shortcut = shortcut.ToArray() };
                }
                else Walk(route, passageY, 11);
                Walk(route, passageY, 13);
            }
            // Every route crosses row 13 to the north crossing column and then climbs to the edge.
            Walk(route, north.x, 13); Walk(route, north.x, 15);
            // values holds tile codes, entropy holds the per-cell design roll that Rebalance uses
            // for ordering, and anchored marks cells that later steps must not change.
            var values = new int[W, H]; var entropy = new int[W, H]; var anchored = new bool[W, H];
            var natural = candidate == 8 ? new List<(int x, int y, int kind)>() : NaturalSites(ref rng);
            if (candidate != 8)
                for (int x = 0; x < W; x++) for (int y = 0; y < H; y++)
                    {
                        int kind = natural[NearestSite(natural, x, y, null).index].kind, design = Roll(ref rng, 100);
                        // A design roll below 12 empties cells whose nearest site is a resource
                        // kind, which leaves about one in eight of them open. River and mountain
                        // cells stay.
                        entropy[x, y] = design; values[x, y] = kind >= 3 && design < 12 ? 0 : kind;
                    }
            // The edge rows are cleared so that they hold only boundary terrain, which Validate
            // compares exactly with BoundaryAt.
            for (int x = 0; x < W; x++) { values[x, 0] = 0; values[x, 15] = 0; anchored[x, 0] = anchored[x, 15] = true; }
            foreach (var boundary in new[] { (south, 0, southDepth), (north, 15, northDepth) })
            {
                // Boundary terrain is drawn inward for depth rows, for example rows 0 to 2 and 15
                // to 13 for a depth of 3; the fallback draws only the edge row.
                for (int i = 0; i < (candidate == 8 ? 1 : boundary.Item3); i++)
                {
                    int y = boundary.Item2 == 0 ? i : boundary.Item2 - i;
                    foreach (int x in boundary.Item1.river) { values[x, y] = 1; anchored[x, y] = true; }
                    foreach (int x in boundary.Item1.mountain) { values[x, y] = 2; anchored[x, y] = true; }
                }
            }
            if (encounter != null)
            {
                // The band spans passageLength columns centred on passageY and bandHeight rows
                // starting at 8 - bandHeight/2, for example rows 7 to 9 for height 3. A bridge
                // fills it with river. A quarry fills it with mountain except for stone on the
                // passage column, which is the work that Validate expects on the shortcut.
                for (int x = passageY - passageLength / 2; x <= passageY + passageLength / 2; x++)
                    for (int y = 8 - bandHeight / 2; y < 8 - bandHeight / 2 + bandHeight; y++)
                    {
                        values[x, y] = encounter.kind == "bridge" ? 1 : x == passageY ? 3 : 2;
                        anchored[x, y] = true;
                    }
            }
            // Each route cell and its four neighbours are cleared, which keeps Validate's
            // route-width rule.
            if (candidate != 8)
                foreach (var p in route) foreach (var d in Directions.Append((dx: 0, dy: 0)))
                    {
                        var q = At(p.x + d.dx, p.y + d.dy); if (!Inside(q)) continue;
                        values[q.x, q.y] = 0; anchored[q.x, q.y] = true;
                    }
            if (candidate != 8 && encounter != null)
                foreach (var p in encounter.shortcut) foreach (var d in Directions.Append((dx: 0, dy: 0)))
                    {
                        var q = At(p.x + d.dx, p.y + d.dy);
                        // Around the shortcut only cells outside the band rows are cleared, so the
                        // band cells on the shortcut remain as its only obstacles.
                        if (Inside(q) && (q.y < 8 - bandHeight / 2 || q.y >= 8 - bandHeight / 2 + bandHeight)) { values[q.x, q.y] = 0; anchored[q.x, q.y] = true; }
                    }
            if (candidate != 8 && index == 0)
                for (int x = 16; x <= 22; x++) for (int y = 0; y <= 12; y++) { values[x, y] = 0; anchored[x, y] = true; }
            var route_cells = new List<(int detail, int x, int y)>();
            for (int x = 0; x < W; x++) for (int y = 0; y < H; y++)
                {
                    // Rolled for every cell before any filtering, so the random sequence does not
                    // depend on which cells qualify.
                    int detail = Roll(ref rng, 1024);
                    var p = At(x, y); int distance = RouteDistance(route, p);
                    // Keeps unanchored cells in rows 1 to 14 and columns 4 to 35, two to six steps
                    // from the route, outside the band rows and the spawn block, and more than one
                    // step from the shortcut.
                    if (y < 1 || y >= 15 || x < 4 || x >= 36 || distance < 2 || distance > 6 || (candidate != 8 && (anchored[x, y] || y >= 8 - bandHeight / 2 && y < 8 - bandHeight / 2 + bandHeight)) || Reserved(index, p) || (encounter != null && RouteDistance(encounter.shortcut, p) <= 1)) continue;
                    route_cells.Add((candidate == 8 ? distance : detail, x, y));
                }
            // Tuples sort by the key, then x, then y; the key is the random detail value, or route
            // distance in the fallback.
            route_cells.Sort();
            if (candidate == 8)
            {
                // Fixed layout around the entry column. Example: chunk 0 enters at column 19,
                // giving stone at column 15, sandstone at 23, wood at 13, and chests at 25 and
                // then 13, all outside the spawn block.
                int half = index == 0 ? 4 : 2;
                for (int i = 0; i < 4; i++) { values[south.x - half, 2 + i * 2] = 3; values[south.x + half, 2 + i * 2] = 4; }
                for (int i = 0; i < 3; i++) values[south.x - half - 2, 2 + i * 3] = 5;
                for (int i = 0; i < SupplyCount(route.Count, index, players); i++)
                {
                    // The first four chests go east at rows 2, 5, 8 and 11; the rest go west at
                    // rows 1, 4, 7 and 10, between the wood tiles at rows 2, 5 and 8.
                    int x = i < 4 ? south.x + half + 2 : south.x - half - 2, y = i < 4 ? 2 + i * 3 : 1 + (i - 4) * 3;
                    values[x, y] = 6;
                }
            }
            else
            {
                var placed = new List<Cell>();
                if (index == 0)
                {
                    // Chunk 0 gets fixed stone at column 15 and sandstone at column 23 on rows 2,
                    // 4, 6 and 8, just outside the spawn block.
                    foreach (var spec in new[] { (3, 15), (4, 23) })
                        foreach (int y in new[] { 2, 4, 6, 8 }) { values[spec.Item2, y] = spec.Item1; anchored[spec.Item2, y] = true; placed.Add(At(spec.Item2, y)); }
                }
                else foreach (int kind in new[] { 3, 4 })
                        for (int i = 0; i < 4; i++)
                        {
                            // Takes the first cell in detail order that is exactly two steps from
                            // the route and at least two steps from every earlier placement. Four
                            // stone and four sandstone placed this way cover Validate's access
                            // check.
                            int pick = route_cells.FindIndex(s => RouteDistance(route, At(s.x, s.y)) == 2 && placed.All(q => Distance(At(s.x, s.y), q) >= 2));
                            if (pick < 0) Fail("challenge-resources");
                            var chosen = route_cells[pick]; values[chosen.x, chosen.y] = kind; anchored[chosen.x, chosen.y] = true; placed.Add(At(chosen.x, chosen.y));
                        }
                // OrderBy is stable, so cells at the same route distance keep their detail order.
                route_cells = route_cells.OrderBy(s => RouteDistance(route, At(s.x, s.y))).ToList();
                for (int i = 0; i < SupplyCount(route.Count, index, players); i++)
                {
                    // Chests must lie within four steps of the route and keep the same spacing
                    // from earlier placements.
                    int pick = route_cells.FindIndex(s => RouteDistance(route, At(s.x, s.y)) <= 4 && placed.All(q => Distance(At(s.x, s.y), q) >= 2));
                    if (pick < 0) Fail("challenge-resources");
                    var chosen = route_cells[pick]; values[chosen.x, chosen.y] = 6; anchored[chosen.x, chosen.y] = true; placed.Add(At(chosen.x, chosen.y));
                }
                // Placed resources and chests are anchored, so Rebalance only fills the remaining
                // cells.
                Rebalance(values, anchored, entropy, natural);
            }
            var river = new List<Cell>(); var mountain = new List<Cell>(); var points = new List<Point>();
            // Scanning x-major orders each list by x and then by y.
            for (int x = 0; x < W; x++) for (int y = 0; y < H; y++)
                {
                    int value = values[x, y];
                    if (value == 1) river.Add(At(x, y));
                    else if (value == 2) mountain.Add(At(x, y));
                    else if (value >= 3 && value <= 6) points.Add(new Point { x = x, y = y, type = PointKinds[value - 3] });
                }
            var chunk = new Chunk
            {
                schema = 1, profile = Profile, index = index, origin_y = (int)index * 16, width = W, length = H,
                cells = new Cells { river = river.ToArray(), mountain = mountain.ToArray(), points = points.ToArray() },
                route = route.ToArray(), entryX = south.x, exitX = north.x, encounter = encounter,
                spawn = index == 0 ? UnityEngine.JsonUtility.FromJson<EndlessFlatMap.Spawn>(SpawnJson) : null,
                startRoad = index == 0 ? new[] { new EndlessFlatMap.Road { x = 19, y = 1, direction = "north", length = 12 } } : null,
                candidate = candidate
            };
            // Validating before returning turns any broken layout into an exception that Build
            // catches.
            Validate(chunk, seed, players); return chunk;
        }

        private static void Number(StringBuilder json, long value) => json.Append(value.ToString(CultureInfo.InvariantCulture));
        private static void WriteCell(StringBuilder json, Cell cell) { json.Append("{\"x\":"); Number(json, cell.x); json.Append(",\"y\":"); Number(json, cell.y); json.Append('}'); }
        private static void WriteCells(StringBuilder json, Cell[] cells) { json.Append('['); for (int i = 0; i < cells.Length; i++) { if (i > 0) json.Append(','); WriteCell(json, cells[i]); } json.Append(']'); }
        /// <summary>
        /// Writes the JSON by hand in a fixed key order. Spawn is written as null or as the
        /// SpawnJson constant, while startRoad is left out entirely when unset.
        /// </summary>
        public static string Encode(Chunk chunk)
        {
            var json = new StringBuilder(); json.Append("{\"schema\":"); Number(json, chunk.schema); json.Append(",\"profile\":\"").Append(chunk.profile).Append("\",\"index\":"); Number(json, chunk.index); json.Append(",\"origin_y\":"); Number(json, chunk.origin_y); json.Append(",\"width\":"); Number(json, chunk.width); json.Append(",\"length\":"); Number(json, chunk.length);
            json.Append(",\"cells\":{\"river\":"); WriteCells(json, chunk.cells.river); json.Append(",\"mountain\":"); WriteCells(json, chunk.cells.mountain); json.Append(",\"points\":[");
            for (int i = 0; i < chunk.cells.points.Length; i++) { var p = chunk.cells.points[i]; if (i > 0) json.Append(','); json.Append("{\"x\":"); Number(json, p.x); json.Append(",\"y\":"); Number(json, p.y); json.Append(",\"type\":\"").Append(p.type).Append("\"}"); }
            json.Append("]},\"route\":"); WriteCells(json, chunk.route); json.Append(",\"entryX\":"); Number(json, chunk.entryX); json.Append(",\"exitX\":"); Number(json, chunk.exitX); json.Append(",\"encounter\":");
            var encounter = chunk.encounter; if (encounter == null) json.Append("null");
            else { json.Append("{\"kind\":\"").Append(encounter.kind).Append("\",\"entry\":"); WriteCell(json, encounter.entry); json.Append(",\"exit\":"); WriteCell(json, encounter.exit); json.Append(",\"bypass\":"); WriteCells(json, encounter.bypass); json.Append(",\"shortcut\":"); WriteCells(json, encounter.shortcut); json.Append('}'); }
            json.Append(",\"spawn\":").Append(chunk.spawn == null ? "null" : SpawnJson); if (chunk.startRoad != null) json.Append(",\"startRoad\":").Append(RoadJson);
            json.Append(",\"candidate\":"); Number(json, chunk.candidate); json.Append('}');
            return json.ToString();
        }

        private static void ValidateContract(Chunk chunk)
        {
            // Copies only the layout fields into the shared contract type, so that check sees no
            // route, encounter or spawn.
            ChallengeChunkContract.Validate(chunk == null ? null : new ChunkLayout { schema = chunk.schema, profile = chunk.profile, index = chunk.index, origin_y = chunk.origin_y, width = chunk.width, length = chunk.length, cells = chunk.cells });
        }
        /// <summary>
        /// Requires a non-empty path inside the grid with no repeated cell, where each consecutive
        /// pair is one orthogonal step apart.
        /// </summary>
        private static bool PathValid(Cell[] path) => path != null && path.Length > 0 && path.All(Inside) && path.Select(Key).Distinct().Count() == path.Length && path.Zip(path.Skip(1), (a, b) => Distance(a, b) == 1).All(valid => valid);
        private static int[] Edge(Cell[] cells, int y) => cells.Where(p => p != null && p.y == y).Select(p => p.x).OrderBy(x => x).ToArray();
        /// <summary>
        /// Breadth-first search from all route cells at step 0 through unblocked cells. Cells
        /// reached at step 6 are recorded but not expanded, so no recorded step exceeds 6.
        /// </summary>
        private static Dictionary<(int, int), int> Accessible(Cell[] route, HashSet<(int, int)> blocked)
        {
            var values = route.ToDictionary(Key, p => 0); var queue = new Queue<(int, int)>(route.Select(Key));
            while (queue.Count > 0)
            {
                var c = queue.Dequeue(); int distance = values[c] + 1; if (distance > 6) continue;
                foreach (var d in Directions)
                {
                    var p = (c.Item1 + d.dx, c.Item2 + d.dy);
                    if (p.Item1 < 0 || p.Item1 >= W || p.Item2 < 0 || p.Item2 >= H || blocked.Contains(p) || values.ContainsKey(p)) continue;
                    values.Add(p, distance); queue.Enqueue(p);
                }
            }
            return values;
        }
        public static void Validate(Chunk chunk, ulong seed, int players)
        {
            Request(chunk == null ? 0 : chunk.index, players);
            ValidateContract(chunk);
            if (chunk.candidate > 8) Fail("challenge-candidate");
            if (chunk.cells.river.Any(p => !Inside(p)) || chunk.cells.mountain.Any(p => !Inside(p)) || chunk.cells.points.Any(p => p == null || p.x < 0 || p.x >= W || p.y < 0 || p.y >= H)) Fail("challenge-cell-range");
            var blockers = chunk.cells.river.Concat(chunk.cells.mountain).Concat(chunk.cells.points.Select(p => At(p.x, p.y))).ToArray();
            var blocked = new HashSet<(int, int)>(blockers.Select(Key));
            // A cell listed twice, within one list or across lists, makes the set smaller than the
            // array.
            if (blockers.Length != blocked.Count) Fail("challenge-cell-overlap");
            // Plain "chest" is accepted in addition to the four generated types.
            if (chunk.cells.points.Any(p => !PointKinds.Contains(p.type) && p.type != "chest")) Fail("challenge-point-type");
            if (!PathValid(chunk.route) || !Same(chunk.route[0], At(chunk.entryX, 0)) || !Same(chunk.route[chunk.route.Length - 1], At(chunk.exitX, 15))) Fail("challenge-route");
            if (chunk.route.Any(p => blocked.Contains(Key(p)))) Fail("challenge-route-occupied");
            // The route must also stay off the outer columns, and none of its orthogonal
            // neighbours may be blocked.
            if (chunk.route.Any(p => p.x < 1 || p.x >= W - 1 || Directions.Any(d => blocked.Contains((p.x + d.dx, p.y + d.dy))))) Fail("challenge-route-width");
            var south = BoundaryAt(seed, chunk.index); var north = BoundaryAt(seed, chunk.index + 1);
            if (chunk.entryX != south.x || chunk.exitX != north.x) Fail("challenge-boundary-route");
            // The edge rows must hold exactly the boundary's river and mountain columns, which is
            // also what ValidatePair relies on.
            foreach (var edge in new[] { (south, 0), (north, 15) })
                if (!Edge(chunk.cells.river, edge.Item2).SequenceEqual(edge.Item1.river) || !Edge(chunk.cells.mountain, edge.Item2).SequenceEqual(edge.Item1.mountain)) Fail("challenge-boundary-terrain");
            if (chunk.candidate != 8)
            {
                // Generated candidates hit Rebalance's target of at most 400, and 450 leaves room
                // above it.
                if (blockers.Length < 320 || blockers.Length > 450) Fail("challenge-density");
                foreach (var species in new[] { ("nodeStoneM", 24), ("nodeSandstone", 24), ("nodeWood", 30) })
                    if (chunk.cells.points.Count(p => p.type == species.Item1) < species.Item2) Fail("challenge-resources");
                if (chunk.cells.mountain.Length < W) Fail("challenge-resources");
            }
            var open = Accessible(chunk.route, blocked);
            foreach (var kind in new[] { "nodeStoneM", "nodeSandstone" })
                if (chunk.cells.points.Count(p => p.type == kind && Directions.Any(d => open.TryGetValue((p.x + d.dx, p.y + d.dy), out int step) && step < 6)) < 4) Fail("challenge-resources");
            // The chest count must match SupplyCount for this route length, so the route length
            // and the chest count are tied together.
            if (chunk.cells.points.Count(p => p.type == "chestSupply") != SupplyCount(chunk.route.Length, chunk.index, players)) Fail("challenge-supply");
            if (chunk.cells.points.Any(p => p.type == "chestSupply" && !Directions.Any(d => open.ContainsKey((p.x + d.dx, p.y + d.dy))))) Fail("challenge-supply-access");
            // The fallback never has an encounter, and other candidates must carry exactly the
            // kind that EncounterKind derives.
            string expected = chunk.candidate == 8 ? null : EncounterKind(seed, chunk.index);
            if (chunk.encounter?.kind != expected) Fail("challenge-encounter-kind");
            var encounter = chunk.encounter;
            if (encounter != null)
            {
                // Both paths must link entry to exit, the bypass must appear as a contiguous run
                // inside the route, and it must be at least four cells longer than the shortcut.
                if (!PathValid(encounter.bypass) || !PathValid(encounter.shortcut) || new[] { encounter.bypass, encounter.shortcut }.Any(path => !Same(path[0], encounter.entry) || !Same(path[path.Length - 1], encounter.exit)) || !Enumerable.Range(0, Math.Max(0, chunk.route.Length - encounter.bypass.Length + 1)).Any(start => encounter.bypass.Select((p, i) => Same(chunk.route[start + i], p)).All(same => same)) || encounter.bypass.Length < encounter.shortcut.Length + 4) Fail("challenge-encounter-path");
                var work = encounter.shortcut.Where(p => blocked.Contains(Key(p))).ToArray();
                // The shortcut must cross one to three blocked cells, which matches the band
                // height, and each of them must be river for a bridge or stone for a quarry.
                if (work.Length < 1 || work.Length > 3 || work.Any(p => encounter.kind == "bridge" ? chunk.cells.river.All(q => !Same(p, q)) : chunk.cells.points.All(q => p.x != q.x || p.y != q.y || q.type != "nodeStoneM"))) Fail("challenge-encounter-work");
            }
            if (chunk.index == 0)
            {
                // Chunk 0 must carry the fixed spawn and road, keep the spawn block free of
                // blockers, and have the route cover column 19 from row 0 to row 12.
                if (chunk.spawn == null || UnityEngine.JsonUtility.ToJson(chunk.spawn) != SpawnJson || chunk.startRoad == null || chunk.startRoad.Length != 1 || chunk.startRoad[0] == null || chunk.startRoad[0].x != 19 || chunk.startRoad[0].y != 1 || chunk.startRoad[0].direction != "north" || chunk.startRoad[0].length != 12 || blockers.Any(p => Reserved(0, p)) || !Enumerable.Range(0, 13).All(y => chunk.route.Any(p => p.x == 19 && p.y == y))) Fail("challenge-spawn");
            }
            else if (chunk.spawn != null || chunk.startRoad != null) Fail("challenge-spawn");
        }
        /// <summary>
        /// Checks that north directly follows south and that the route and edge terrain continue
        /// across their shared boundary.
        /// </summary>
        public static void ValidatePair(Chunk south, Chunk north)
        {
            ValidateContract(south); ValidateContract(north);
            // Adding 1ul compares in 64-bit arithmetic, so an index at uint.MaxValue does not wrap
            // to 0.
            if (south.index + 1ul != north.index || south.exitX != north.entryX || south.route == null || south.route.Length == 0 || north.route == null || north.route.Length == 0 || !Same(south.route[south.route.Length - 1], At(south.exitX, 15)) || !Same(north.route[0], At(north.entryX, 0))) Fail("challenge-pair-route");
            if (!Edge(south.cells.river, 15).SequenceEqual(Edge(north.cells.river, 0)) || !Edge(south.cells.mountain, 15).SequenceEqual(Edge(north.cells.mountain, 0))) Fail("challenge-pair-terrain");
        }
    }
}

/*
 * Builds the tile layouts for the endless stage, serializes them to JSON and checks them.
 * ReplayCandidate runs a Builder for one candidate index. The Builder derives deterministic random
 * streams from seed, segment and candidate, paints terrain regions and lays a route through a
 * series of choice passages. It then tops up resource and chest tiles, turns the tile grid into
 * coordinate lists, swaps every x and y through OrientNorth and calls Validate. Generate and
 * GenerateRuntime pass ReplayCandidate to EndlessGeneration.Select as a per-candidate callback,
 * and the runtime path logs rejections and the accepted candidate. Validate works on the rotated
 * coordinates and keys cells as (y, x), and Read pairs it with the SHA-256 check from Hash.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using CallaDex.BattleRules.Runtime;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using UnityEngine;

namespace CallaDex.Stage
{
    public static class EndlessFlatMap
    {
        /// <summary>
        /// The builder also uses this value as the largest unrotated x of the starter area, both
        /// the area it keeps top-up resources out of and the area its Dijkstra search in
        /// PrepareStarterDeposits stays inside.
        /// </summary>
        public const int SceneNumber = 13;
        /// <summary>
        /// Validate rejects any layout whose stageNumber differs from this.
        /// </summary>
        public const int LayoutNumber = 101;
        /// <summary>
        /// Validate requires gridHeight to equal this and grid to lie between this and 50.
        /// </summary>
        public const int MaxHeight = 40;
        public const string SceneName = "Endless";
        /// <summary>
        /// Written into every Layout, required by Validate and used as the first part of the
        /// runtime log key.
        /// </summary>
        public const string Profile = "landscape-v12";
        /// <summary>
        /// Highest index ReplayCandidate accepts. This index takes its terrain stream from seed
        /// 123, segment 1 and variant 2 and never derives a composition stream, so its tiles do not
        /// vary with the caller's seed. It also alternates encounter kinds and uses only bypass
        /// shape 0.
        /// </summary>
        private const int FallbackCandidate = 32;

        /// <summary>
        /// The null-conditional access makes this false when there is no current run.
        /// </summary>
        public static bool Active =>
            CallaDex.Network.Advance.AdvanceLink.Session.Run?.Mode == RunMode.Endless;

        /// <summary>
        /// Plain grid coordinate; the public fields are what JsonUtility serializes.
        /// </summary>
        [Serializable]
        public class Cell
        {
            public int x;
            public int y;

            public Cell(int x, int y)
            {
                this.x = x;
                this.y = y;
            }
        }

        /// <summary>
        /// A typed cell; the builder fills type from its tile-value name table, and Validate
        /// matches on those names.
        /// </summary>
        [Serializable]
        public class Point
        {
            public int x;
            public int y;
            public string type;
        }

        [Serializable]
        public class Road
        {
            public int x;
            public int y;
            public int length;
            /// <summary>
            /// OrientNorth rewrites this to north on every start road it builds.
            /// </summary>
            public string direction = "east";
        }

        [Serializable]
        public class King
        {
            /// <summary>
            /// These defaults are in the builder's unrotated frame; OrientNorth swaps them to (19,
            /// 11) and sets facing to north.
            /// </summary>
            public int x = 11;
            public int y = 19;
            public string facing = "east";
        }

        [Serializable]
        public class Stock
        {
            public int x;
            public int y;
            public string type;
            public int count = 3;
        }

        [Serializable]
        public class Spawn
        {
            /// <summary>
            /// Every spawn coordinate below is unrotated and gets swapped by OrientNorth before
            /// validation.
            /// </summary>
            public King kingCarriage = new King();
            public Cell[] players =
            {
                new Cell(4, 18),
                new Cell(2, 18),
                new Cell(4, 20),
                new Cell(2, 20)
            };
            public Point[] tools =
            {
                new Point { x = 2, y = 21, type = "shovel" },
                new Point { x = 3, y = 21, type = "pickaxe" },
                new Point { x = 4, y = 21, type = "axe" },
                new Point { x = 5, y = 21, type = "sword" },
                new Point { x = 6, y = 20, type = "bow" }
            };
            public Stock[] startingResources =
            {
                new Stock { x = 1, y = 18, type = "stone" },
                new Stock { x = 1, y = 20, type = "sand" }
            };
        }

        /// <summary>
        /// One passage on the route. shortcut is the straight entry-to-exit line that crosses a
        /// work obstacle, and bypass is the open route stretch between the same two cells. Validate
        /// requires both to start at entry and end at exit.
        /// </summary>
        [Serializable]
        public class Choice
        {
            public string kind;
            public Cell entry;
            public Cell exit;
            public Cell[] bypass;
            public Cell[] shortcut;
        }

        /// <summary>
        /// Serialized result of one build. After OrientNorth, Validate reads grid as the x extent
        /// and gridHeight as the y extent.
        /// </summary>
        [Serializable]
        public class Layout
        {
            /// <summary>
            /// Validate accepts only schema 12.
            /// </summary>
            public int schema = 12;
            public string profile = Profile;
            public int stageNumber = LayoutNumber;
            public uint segment;
            public int cellSize = 2;
            public int grid;
            public int gridHeight;
            public Cell goal;
            public Cell[] river;
            public Cell[] mountain;
            public Road[] startRoad;
            /// <summary>
            /// NonSerialized keeps this field out of the JSON, so it does not survive a
            /// serialization round trip.
            /// </summary>
            [NonSerialized] public Cell[] departureRoad;
            public Spawn spawn = new Spawn();
            public Point[] points;
            public Cell[] route;
            /// <summary>
            /// Index that produced this layout; GenerateRuntime reads it back from the accepted
            /// JSON to log whether the fallback was used.
            /// </summary>
            public int candidate;
            public Choice[] choices;
        }

        /// <summary>
        /// Breadth-first search over 4-neighbours from the spawn tuple (4, 18), limited to interior
        /// cells (1 to w-2 and 1 to h-2) that the occupied callback leaves free. It returns each
        /// reached cell with its step count. The builder passes (x, y) tuples, while Validate
        /// passes (y, x) tuples with the rotated extents, so in Validate the start reads as y 4, x
        /// 18.
        /// </summary>
        private static Dictionary<(int, int), int> StarterWalk(int w, int h, Func<int, int, bool> occupied)
        {
            var distance = new Dictionary<(int, int), int> { [(4, 18)] = 0 };
            var frontier = new Queue<(int, int)>();
            frontier.Enqueue((4, 18));
            while (frontier.Count > 0)
            {
                var current = frontier.Dequeue();
                int next = distance[current] + 1;
                // A cell twelve steps out still keeps its entry; only its neighbours are skipped,
                // so no distance exceeds 12.
                if (next > 12)
                {
                    continue;
                }
                foreach (var d in new[] { (1, 0), (-1, 0), (0, 1), (0, -1) })
                {
                    var created = (current.Item1 + d.Item1, current.Item2 + d.Item2);
                    // The outer ring of cells is never entered, and a cell already in the
                    // dictionary is never revisited, so each distance is the first and shortest
                    // found.
                    if (created.Item1 < 1 || created.Item1 >= w - 1 ||
                        created.Item2 < 1 || created.Item2 >= h - 1 ||
                        occupied(created.Item1, created.Item2) || distance.ContainsKey(created))
                    {
                        continue;
                    }
                    distance[created] = next;
                    frontier.Enqueue(created);
                }
            }
            return distance;
        }

        /// <summary>
        /// Rotates a built layout into the stored frame, mutating its cells in place. It exchanges
        /// x and y of the grid size, goal, terrain, route, points, choice shortcuts and endpoints,
        /// start roads and spawn contents, and sets road direction and carriage facing to north.
        /// For example, the route start (12, 19) becomes x 19, y 12, which Validate expects.
        /// </summary>
        private static void OrientNorth(Layout map)
        {
            void Swap(Cell p) { (p.x, p.y) = (p.y, p.x); }
            (map.grid, map.gridHeight) = (map.gridHeight, map.grid);
            Swap(map.goal);
            // Cells are swapped through one concatenated sequence, so each object must appear in
            // only one of these arrays or it would be swapped twice.
            foreach (var p in map.river.Concat(map.mountain).Concat(map.route)) { Swap(p); }
            // Point is a separate class from Cell, so the swap is written inline here and for the
            // spawn tools and resources.
            foreach (var p in map.points) { (p.x, p.y) = (p.y, p.x); }
            foreach (var c in map.choices)
            {
                // The bypass cells came from the route list, so they are the same objects the
                // route loop above has already swapped. Copying them unchanged gives the choice
                // its own cells; swapping them again would undo the rotation, and this must run
                // after the route swap.
                c.bypass = c.bypass.Select(p => new Cell(p.x, p.y)).ToArray();
                foreach (var p in c.shortcut) { Swap(p); }
                Swap(c.entry);
                Swap(c.exit);
            }
            foreach (var r in map.startRoad)
            {
                (r.x, r.y) = (r.y, r.x);
                r.direction = "north";
            }
            var s = map.spawn;
            (s.kingCarriage.x, s.kingCarriage.y) = (s.kingCarriage.y, s.kingCarriage.x);
            s.kingCarriage.facing = "north";
            foreach (var p in s.players) { Swap(p); }
            foreach (var p in s.tools) { (p.x, p.y) = (p.y, p.x); }
            foreach (var p in s.startingResources) { (p.x, p.y) = (p.y, p.x); }
        }

        /// <summary>
        /// Each attempt EndlessGeneration.Select makes is a full ReplayCandidate call. For a given
        /// terrain catalog, the same seed, segment and index rebuild the same JSON. onRejected is
        /// forwarded and receives a candidate index and a reason text.
        /// </summary>
        public static string Generate(
            ulong seed, uint segment, int players,
            Action<int, string> onRejected = null)
            => EndlessGeneration.Select(
                c => ReplayCandidate(seed, segment, players, c),
                null,
                true,
                onRejected);

        public static string ReplayCandidate(ulong seed, uint segment, int players, int candidate)
        {
            // Segment 0, player counts outside 1 to 4 and candidate indexes outside 0 to
            // FallbackCandidate are refused before any building starts.
            if (segment == 0 || players < 1 || players > 4 ||
                candidate < 0 || candidate > FallbackCandidate)
            {
                throw new ArgumentOutOfRangeException();
            }
            // Failures in the builder's own steps throw InvalidOperationException with a short
            // reason such as resource-prefix, chest-space or starter-face. Otherwise the
            // serialized layout is returned.
            return JsonUtility.ToJson(new Builder(seed, segment, players, candidate).map);
        }

        public static string GenerateRuntime(ulong seed, uint segment, int players)
        {
            // Tags every log line and error, e.g. landscape-v12/7/3/2, with the candidate index
            // appended in the log messages.
            string key = $"{Profile}/{seed}/{segment}/{players}";
            try
            {
                string accepted = EndlessGeneration.Select(
                    c => ReplayCandidate(seed, segment, players, c),
                    null,
                    false,
                    (candidate, why) => Debug.LogWarning(
                        $"[Endless generation] key={key}/{candidate} rejected={why}"));
                // The accepted JSON is parsed only to read its candidate index for the log. The
                // string itself is returned unchanged, so the logged hash is the hash of exactly
                // what the caller receives.
                var offer = JsonUtility.FromJson<Layout>(accepted);
                Debug.Log($"[Endless generation] key={key}/{offer.candidate} " +
                    $"fallback={offer.candidate == FallbackCandidate} hash={Hash(accepted)}");
                return accepted;
            }
            catch (InvalidOperationException exception)
            {
                // The key is prefixed to the message and the original exception kept as inner, so
                // the failing input shows up wherever the error is reported.
                throw new InvalidOperationException(key + ": " + exception.Message, exception);
            }
        }

        /// <summary>
        /// Does all generation work in its constructor and leaves the result in map. tiles holds
        /// one value per unrotated cell: 0 open, 1 mountain, 2 river, 3 nodeStoneM, 4
        /// nodeSandstone, 5 nodeWood and 6 chest, matching the export name table. Once the route is
        /// finished, distance holds each cell's Chebyshev distance to the nearest route cell.
        /// </summary>
        private sealed class Builder
        {
            public Layout map;
            /// <summary>
            /// Switched between the terrain stream and the composition stream during construction;
            /// Roll draws from whichever one rng holds at that moment.
            /// </summary>
            private Pcg32 rng;
            private readonly EndlessTerrainCatalog rules = EndlessTerrainCatalog.Current;
            private readonly int[,] tiles;
            private readonly int[,] distance;
            private readonly List<Cell> route = new List<Cell>();
            private readonly List<Choice> choices = new List<Choice>();

            public Builder(ulong seed, uint segment, int players, int candidate)
            {
                // True when (cx, cy) is within one cell, in Chebyshev distance, of any shortcut
                // cell of the choices created so far. Resource and chest placement use it to keep
                // the shortcut surroundings free.
                bool InChoice(int cx, int cy) => choices.Any(c => c.shortcut.Any(
                    p => Math.Max(Math.Abs(p.x - cx), Math.Abs(p.y - cy)) <= 1));
                var terrainSeed = candidate == FallbackCandidate ? 123UL : seed;
                var terrainSegment = candidate == FallbackCandidate ? 1u : segment;
                var terrainStream = "terrain.landscape-v4.";
                int terrainVariant = candidate == FallbackCandidate ? 2 : candidate;
                rng = Pcg32.Derive(terrainSeed, terrainSegment, terrainStream + terrainVariant.ToString());
                // Before orientation, W (grid) is rules.height and H (gridHeight) is a width
                // rolled between rules.minWidth and rules.maxWidth inclusive. OrientNorth swaps
                // the two, so Validate sees gridHeight equal to rules.height.
                map = new Layout
                {
                    segment = segment,
                    grid = rules.height,
                    gridHeight = rules.minWidth + Roll(rules.maxWidth - rules.minWidth + 1),
                    candidate = candidate
                };
                // The goal sits three columns from the far edge with y between 10 and H-11; for
                // example, H 44 gives 10 + Roll(24), which is 10 to 33.
                map.goal = new Cell(W - 3, 10 + Roll(H - 20));
                tiles = new int[W, H];
                distance = new int[W, H];
                // Terrain is a nearest-anchor partition. Anchors start at -4 every 7 cells,
                // reaching past both edges, and each is jittered by 0 to 6. A roll out of 100
                // picks the kind: below 38 wood (5), below 60 stone (3), below 80 sandstone (4),
                // below 92 mountain (1), otherwise river (2).
                var anchors = new List<(int x, int y, int kind)>();
                for (int ax = -4; ax < W + 7; ax += 7)
                {
                    for (int ay = -4; ay < H + 7; ay += 7)
                    {
                        int jitterX = ax + Roll(7);
                        int jitterY = ay + Roll(7);
                        int pick = Roll(100);
                        anchors.Add((jitterX, jitterY, pick < 38 ? 5 : pick < 60 ? 3 : pick < 80 ? 4 : pick < 92 ? 1 : 2));
                    }
                }
                for (int x = 0; x < W; x++)
                {
                    for (int y = 0; y < H; y++)
                    {
                        int nearest = int.MaxValue;
                        int kind = 0;
                        foreach (var a in anchors)
                        {
                            // Squared distance is enough for comparison, and with strict less-than
                            // a tie keeps the anchor added first.
                            int dd = (x - a.x) * (x - a.x) + (y - a.y) * (y - a.y);
                            if (dd < nearest)
                            {
                                nearest = dd;
                                kind = a.kind;
                            }
                        }
                        // The clearing roll is drawn for every cell, even cells that cannot become
                        // open, so the number of draws depends only on the grid size. A cell in a
                        // resource region (kind 3 and up) opens on 12 rolls out of 100.
                        int clearing = Roll(100);
                        tiles[x, y] = kind >= 3 && clearing < 12 ? 0 : kind;
                    }
                }
                // The terrain stream is kept here and restored after the route is laid (except for
                // the fallback), so resource placement continues the terrain sequence while the
                // route uses its own composition stream per candidate.
                var terrainRng = rng;
                if (candidate != FallbackCandidate)
                {
                    rng = Pcg32.Derive(seed, segment, "composition.landscape-v10." + candidate);
                }
                var composition = rules.composition;
                // The route begins at (12, 19), the cell Validate expects as x 19, y 12 after
                // rotation.
                route.Add(new Cell(12, 19));
                int encounters = composition.minEncounters + Roll(
                    composition.maxEncounters - composition.minEncounters + 1);
                // Each encounter starts with 4 columns between entry and exit, with 2 background
                // columns between encounters and none before the first or after the last. Slack
                // fills the rest, so for up to three encounters gaps plus backgrounds total 21 and
                // the cell after the last encounter is x 35.
                var gaps = Enumerable.Repeat(4, encounters).ToArray();
                var background = Enumerable.Repeat(2, encounters + 1).ToArray();
                background[0] = background[^1] = 0;
                // Example: two encounters use 4 + 4 + 2 = 10 columns, leaving 11 slack draws. An
                // odd slot 2k+1 widens gap k while it is below 10, and otherwise the draw goes to
                // background k. An even slot 2k widens background k, so slot 0 grows the lead-in
                // and slot 2 × encounters the tail.
                for (int slack = 0; slack < 21 - (encounters * 4 + (encounters - 1) * 2); slack++)
                {
                    int slot = Roll(encounters * 2 + 1);
                    if (slot % 2 == 1 && gaps[slot / 2] < 10)
                    {
                        gaps[slot / 2]++;
                    }
                    else
                    {
                        background[slot / 2]++;
                    }
                }
                // Encounter kind index: 0 is quarry and 1 is bridge.
                int firstKind = Roll(2);
                int entryX = 14 + background[0];
                int lastKind = -1, run = 0;
                for (int i = 0; i < encounters; i++)
                {
                    // rowGap is the encounter's midpoint column; for example, entry 17 with gap 5
                    // gives exit 22 and midpoint 19.
                    int exitX = entryX + gaps[i];
                    int rowGap = (entryX + exitX) / 2;
                    // orthogonal is 7 to 10. column, the row the shortcut runs along, then lies
                    // between orthogonal+3 and H-orthogonal-4, which keeps skirt (column ±
                    // orthogonal) between 3 and H-4.
                    int orthogonal = 7 + Roll(4);
                    int column = orthogonal + 3 + Roll(H - 2 * orthogonal - 6);
                    int sideSign = Roll(2) == 0 ? -1 : 1;
                    int skirt = column + sideSign * orthogonal;
                    int shortcutShape = Roll(3);
                    int shift = 2 + Roll(3);
                    // Shape 0 exits on the shortcut row. Shape 1 moves the exit toward the bypass
                    // side by at most orthogonal-4, and shape 2 moves it away by 2 to 4. The clamp
                    // then keeps exitY between 4 and H-5.
                    int sideDelta = shortcutShape switch
                    {
                        1 => sideSign * Math.Min(shift, orthogonal - 4),
                        0 => 0,
                        _ => -sideSign * shift,
                    };
                    int exitY = Math.Clamp(column + sideDelta, 4, H - 5);
                    // The fallback alternates kinds starting from firstKind, while other
                    // candidates roll every kind after the first. Once maxSameKind equal kinds
                    // have run, a repeat is flipped; with maxSameKind 2, quarry, quarry, quarry
                    // becomes quarry, quarry, bridge.
                    int kindIndex = candidate == FallbackCandidate
                        ? (i + firstKind) % 2
                        : i == 0 ? firstKind : Roll(2);
                    if (run >= composition.maxSameKind && kindIndex == lastKind)
                    {
                        kindIndex = 1 - kindIndex;
                    }
                    run = kindIndex == lastKind ? run + 1 : 1;
                    lastKind = kindIndex;
                    // workTile is the catalog tile value that blocks this encounter's shortcut.
                    int workTile = rules[kindIndex == 0 ? "quarry" : "bridge"].workTile;
                    // Paints an ellipse centred on (rowGap, column) with half-width ellipseRow
                    // across x and half-height orthogonal-2 across y. It is river when the work
                    // tile is 2 and mountain otherwise. The integer test is the ellipse equation
                    // multiplied through by both squared axes; a gap of 6 gives ellipseRow 2.
                    int ellipseColumn = orthogonal - 2;
                    int ellipseRow = Math.Max(1, (exitX - entryX - 2) / 2);
                    for (int x = rowGap - ellipseRow; x <= rowGap + ellipseRow; x++)
                    {
                        for (int y = column - ellipseColumn; y <= column + ellipseColumn; y++)
                        {
                            if ((x - rowGap) * (x - rowGap) * ellipseColumn * ellipseColumn +
                                (y - column) * (y - column) * ellipseRow * ellipseRow <=
                                ellipseRow * ellipseRow * ellipseColumn * ellipseColumn)
                            {
                                tiles[x, y] = workTile == 2 ? 2 : 1;
                            }
                        }
                    }
                    // Approach from the current route end: run along its row to a random turn
                    // column strictly between it and entryX, change rows to column, then step over
                    // to the entry cell.
                    var start = route[route.Count - 1];
                    int turnX = start.x + 1 + Roll(entryX - start.x - 1);
                    Walk(route, turnX, start.y);
                    Walk(route, turnX, column);
                    Walk(route, entryX, column);
                    // entryIndex marks the entry cell so the bypass can later be cut from the
                    // route list from here on.
                    int entryIndex = route.Count - 1;
                    // The bypass leaves the entry toward skirt on the sideSign side, crosses to
                    // exitX and returns to exitY. Shapes 1 and 2 add a jog at a gateway column
                    // strictly between entry and exit. The jog goes between skirt and outer, a row
                    // 1 to maxSkirtStep closer to column: shape 1 runs skirt then outer, and shape
                    // 2 outer then skirt. Each Walk resumes from the route's last cell.
                    int bypassShape = candidate == FallbackCandidate
                        ? 0 : Roll(composition.bypassShapes);
                    int outer = bypassShape == 0 ? skirt : skirt - sideSign * (1 + Roll(composition.maxSkirtStep));
                    int gateway = bypassShape == 0 ? rowGap : entryX + 1 + Roll(exitX - entryX - 1);
                    Walk(route, entryX, bypassShape == 2 ? outer : skirt);
                    if (bypassShape != 0)
                    {
                        Walk(route, gateway, route[route.Count - 1].y);
                        Walk(route, gateway, bypassShape == 2 ? skirt : outer);
                    }
                    Walk(route, exitX, route[route.Count - 1].y);
                    Walk(route, exitX, exitY);
                    // The shortcut is the direct line along the column row to exitX and then
                    // vertically to exitY. It is built in its own list and is never part of the
                    // route.
                    var all = new List<Cell> { new Cell(entryX, column) };
                    Walk(all, exitX, column);
                    Walk(all, exitX, exitY);
                    choices.Add(new Choice
                    {
                        kind = workTile == 2 ? "bridge" : "quarry",
                        entry = new Cell(entryX, column),
                        exit = new Cell(exitX, exitY),
                        bypass = route.Skip(entryIndex).ToArray(),
                        shortcut = all.ToArray()
                    });
                    // Across the three rows around column from entry to exit, cells within barrier
                    // of the midpoint get the work tile and the rest open. A gap of 6 or more
                    // gives a 3-cell wide blocker, otherwise 1 cell. This overwrites the ellipse
                    // there, so the shortcut is blocked only by the work tile.
                    int barrier = exitX - entryX >= 6 ? 1 : 0;
                    for (int x = entryX; x <= exitX; x++)
                    {
                        for (int y = column - 1; y <= column + 1; y++)
                        {
                            tiles[x, y] = Math.Abs(x - rowGap) <= barrier ? workTile : 0;
                        }
                    }
                    // Opens a 3-wide lane at exitX from the shortcut row to exitY so the
                    // shortcut's final leg is free.
                    for (int y = Math.Min(column, exitY); y <= Math.Max(column, exitY); y++)
                    {
                        for (int x = exitX - 1; x <= exitX + 1; x++) { tiles[x, y] = 0; }
                    }
                    // The next encounter's entry follows after its background columns.
                    entryX = exitX + background[i + 1];
                }
                // Finish along the current row to W-4, turn to the goal row and take one step
                // east, so the cell before the goal is (W-4, goal.y); after rotation Validate
                // checks it as one y below the goal.
                Walk(route, W - 4, route[route.Count - 1].y);
                Walk(route, W - 4, map.goal.y);
                Walk(route, W - 3, map.goal.y);
                // Restores the terrain stream; the fallback keeps drawing from its single stream.
                if (candidate != FallbackCandidate)
                {
                    rng = terrainRng;
                }
                for (int x = 0; x < W; x++)
                {
                    for (int y = 0; y < H; y++)
                    {
                        // Chebyshev distance to the nearest route cell, found by scanning the
                        // whole route for each cell. Anything within the plain pathRadius of the
                        // route or reserved by the catalog is opened.
                        distance[x, y] = route.Min(p => Math.Max(Math.Abs(p.x - x), Math.Abs(p.y - y)));
                        if (distance[x, y] <= rules["plain"].pathRadius || Reserved(x, y)) { tiles[x, y] = 0; }
                    }
                }
                // Around every shortcut cell, a 3×3 block keeps only that choice kind's work tile
                // and opens everything else, so no other terrain or resource stands on or beside
                // the shortcut.
                foreach (var c in choices)
                {
                    foreach (var p in c.shortcut)
                    {
                        for (int x = p.x - 1; x <= p.x + 1; x++)
                        {
                            for (int y = p.y - 1; y <= p.y + 1; y++)
                            {
                                if (tiles[x, y] != rules[c.kind].workTile) { tiles[x, y] = 0; }
                            }
                        }
                    }
                }
                PrepareStarterDeposits();
                for (int x = 0; x < W; x++)
                {
                    for (int y = 0; y < H; y++)
                    {
                        // Frames the grid with mountain so the reach searches below stop at the
                        // edge.
                        if (x == 0 || y == 0 || x == W - 1 || y == H - 1) { tiles[x, y] = 1; }
                    }
                }
                // Reach passes everything except mountain and river, so resource tiles that cannot
                // be walked to from (12, 20) turn into mountain. access is computed once and
                // reused for chest placement, while the top-up below recomputes reach per limit.
                var access = Reach(W - 1);
                for (int x = 0; x < W; x++)
                {
                    for (int y = 0; y < H; y++)
                    {
                        if (tiles[x, y] >= 3 && !access.Contains((x, y))) { tiles[x, y] = 1; }
                    }
                }
                // Tops up wood, then stone, then sandstone, for each choice entry column and
                // finally the whole map. Stone and sandstone need ceil(5/4 × prefix). A prefix of
                // 30 needs (150 + 3) / 4 = 38, and with the 3 counted in advance this satisfies
                // Validate's (3 + count) × 4 >= prefix × 5.
                foreach (int kind in new[] { 5, 3, 4 })
                {
                    foreach (int limit in choices.Select(c => c.entry.x).Append(W - 1))
                    {
                        int prefixLength = limit == W - 1
                            ? route.Count - 2
                            : route.Count(p => p.x <= limit + 6) - 1;
                        // Wood needs three per river tile within one cell of the shortcut of each
                        // bridge choice entered at or before the limit, counted per choice, and
                        // never fewer than 12.
                        int required = kind == 5
                            ? Math.Max(12, choices.Where(c => c.kind == "bridge" && c.entry.x <= limit)
                                .Sum(c => Enumerable.Range(1, W - 2).Sum(x => Enumerable.Range(1, H - 2)
                                    .Count(y => tiles[x, y] == 2 &&
                                        c.shortcut.Any(p => Math.Max(Math.Abs(p.x - x), Math.Abs(p.y - y)) <= 1)))) * 3)
                            : (prefixLength * 5 + 3) / 4;
                        var reachable = Reach(limit);
                        // Only reachable tiles of the kind that lie in the starter box or within
                        // the resources maxDistance of the route count; stone and sandstone start
                        // from 3.
                        int existing = (kind == 5 ? 0 : 3) + reachable.Count(
                            p => tiles[p.Item1, p.Item2] == kind && ValidAnchor(p.Item1, p.Item2));
                        var choicesBy = new List<(int deficit, int x, int y)>();
                        // Candidates lie up to the limit, inside the resource distance band and
                        // outside the reserved area, the starter area and shortcut surroundings.
                        // They must be open, or, for stone and sandstone only, wood that can be
                        // converted.
                        for (int x = 2; x <= limit; x++)
                        {
                            for (int y = 2; y < H - 2; y++)
                            {
                                if (!reachable.Contains((x, y)) ||
                                    distance[x, y] < rules["resources"].minDistance ||
                                    distance[x, y] > rules["resources"].maxDistance ||
                                    Reserved(x, y)) { continue; }
                                // x up to SceneNumber with y 11 to 28 is the spawn area, which
                                // PrepareStarterDeposits fills instead.
                                if (x <= SceneNumber && y >= 11 && y <= 28) { continue; }
                                if (InChoice(x, y)) { continue; }
                                if (tiles[x, y] != 0 && (kind == 5 || tiles[x, y] != 5)) { continue; }
                                // Score is 4 per distance step plus a 0 to 31 roll, minus 24 per
                                // same-kind neighbour, so low scores sit near the route and beside
                                // existing deposits. Tuple sorting breaks ties by x then y. For
                                // example, distance 3, roll 10 and one neighbour score 12 + 10 -
                                // 24 = -2.
                                choicesBy.Add((distance[x, y] * 4 + Roll(32) -
                                    new[] { (1, 0), (-1, 0), (0, 1), (0, -1) }
                                        .Count(d => tiles[x + d.Item1, y + d.Item2] == kind) * 24, x, y));
                            }
                        }
                        choicesBy.Sort();
                        foreach (var c in choicesBy)
                        {
                            if (existing >= required) { break; }
                            tiles[c.x, c.y] = kind;
                            existing++;
                        }
                        // When all candidates are used up and the requirement is still not met,
                        // this candidate fails with resource-prefix.
                        if (existing < required) { throw new InvalidOperationException("resource-prefix"); }
                    }
                }
                // Places rules.ChestCount(H) chests one at a time. Each round collects every open
                // or wood cell from x 15 to W-6 that is in the tribute distance band, in access,
                // outside reserved and shortcut surroundings, and spaced from earlier chests by
                // ValidChest. It then picks one at random and marks it 6. Each pick narrows later
                // rounds, and an empty round throws chest-space.
                var placed = new List<Cell>();
                for (int count = 0; count < rules.ChestCount(H); count++)
                {
                    var chest = new List<Cell>();
                    for (int x = 15; x < W - 5; x++)
                    {
                        for (int y = 2; y < H - 2; y++)
                        {
                            if (distance[x, y] < rules["tribute"].minDistance ||
                                distance[x, y] > rules["tribute"].maxDistance ||
                                !access.Contains((x, y)) ||
                                Reserved(x, y) ||
                                InChoice(x, y) ||
                                (tiles[x, y] != 0 && tiles[x, y] != 5) ||
                                !ValidChest(x, y, placed)) { continue; }
                            chest.Add(new Cell(x, y));
                        }
                    }
                    if (chest.Count == 0) { throw new InvalidOperationException("chest-space"); }
                    var cell = chest[Roll(chest.Count)];
                    tiles[cell.x, cell.y] = 6;
                    placed.Add(cell);
                }
                var river = new List<Cell>();
                var mountain = new List<Cell>();
                var points = new List<Point>();
                // Indexed by tile value; only values 3 and up become points, so the first three
                // entries never appear as types.
                var names = new[] { "", "", "", "nodeStoneM", "nodeSandstone", "nodeWood", "chest" };
                for (int x = 0; x < W; x++)
                {
                    for (int y = 0; y < H; y++)
                    {
                        int value = tiles[x, y];
                        if (value == 1) { mountain.Add(new Cell(x, y)); }
                        else if (value == 2) { river.Add(new Cell(x, y)); }
                        else if (value >= 3) { points.Add(new Point { x = x, y = y, type = names[value] }); }
                    }
                }
                map.river = river.ToArray();
                map.mountain = mountain.ToArray();
                map.points = points.ToArray();
                map.route = route.ToArray();
                map.choices = choices.ToArray();
                // Two start roads: twelve cells from (1, 19), and a single cell at the goal.
                map.startRoad = new[]
                {
                    new Road { x = 1, y = 19, length = 12 },
                    new Road { x = map.goal.x, y = map.goal.y, length = 1 }
                };
                // Rotation must happen before Validate, which only understands the rotated frame.
                OrientNorth(map);
                Validate(map);
            }

            /// <summary>
            /// W and H read the unrotated extents and are used only before OrientNorth swaps the
            /// two fields.
            /// </summary>
            private int W => map.grid;
            private int H => map.gridHeight;
            /// <summary>
            /// Draws a value below bound from whichever stream rng currently holds;
            /// chest[Roll(chest.Count)] indexes with it.
            /// </summary>
            private int Roll(int bound) => (int)rng.Below((uint)bound);
            /// <summary>
            /// Reservation depends on the goal row, so this is meaningful only after map.goal is
            /// set.
            /// </summary>
            private bool Reserved(int x, int y) => rules.Reserved(x, y, map.goal.y);

            /// <summary>
            /// Makes the starter box (x 5 to 12, y 12 to 27) hold at least starterStock stone and
            /// sandstone tiles. It then carves open paths from the spawn until openFaces tiles of
            /// each kind touch a cell reachable within 12 steps. Reserved cells and cells at
            /// distance 1 or less from the route are never chosen here.
            /// </summary>
            private void PrepareStarterDeposits()
            {
                foreach (int kind in new[] { 3, 4 })
                {
                    var cells = new List<(int order, int x, int y)>();
                    for (int x = 5; x <= 12; x++)
                    {
                        for (int y = 12; y <= 27; y++)
                        {
                            if (!Reserved(x, y) && distance[x, y] > 1)
                            {
                                // The order key puts cells already of the kind first (others get
                                // +1000), then cells close to (7, 19), weighted 3 across x and 4
                                // across y, plus a 0 to 7 roll. cells[0] becomes the anchor new
                                // deposits grow around.
                                cells.Add(((tiles[x, y] == kind ? 0 : 1000) +
                                    Math.Abs(x - 7) * 3 + Math.Abs(y - 19) * 4 + Roll(8), x, y));
                            }
                        }
                    }
                    cells.Sort();
                    var anchor = cells[0];
                    int existing = cells.Count(c => tiles[c.x, c.y] == kind);
                    while (existing < rules["resources"].starterStock)
                    {
                        // A target is any cell not already this kind, except a stone or sandstone
                        // cell whose kind has no more than starterStock in the box, so growth
                        // never drops the other kind below its stock. The score is 3 times the
                        // squared distance to the anchor, plus order modulo 8, minus 5 per
                        // same-kind neighbour; ties go to lower x, then y.
                        var target = cells
                            .Where(c => tiles[c.x, c.y] != kind &&
                                (tiles[c.x, c.y] < 3 || tiles[c.x, c.y] > 4 ||
                                    cells.Count(n => tiles[n.x, n.y] == tiles[c.x, c.y]) >
                                        rules["resources"].starterStock))
                            .Select(c => (order: (c.x - anchor.x) * (c.x - anchor.x) * 3 +
                                (c.y - anchor.y) * (c.y - anchor.y) * 3 + c.order % 8 -
                                new[] { (1, 0), (-1, 0), (0, 1), (0, -1) }
                                    .Count(d => tiles[c.x + d.Item1, c.y + d.Item2] == kind) * 5,
                                c.x, c.y))
                            .OrderBy(c => c.order)
                            .ThenBy(c => c.x)
                            .ThenBy(c => c.y)
                            .ToArray();
                        if (target.Length == 0) { throw new InvalidOperationException("starter-growth"); }
                        tiles[target[0].x, target[0].y] = kind;
                        existing++;
                    }
                }
                // Up to 24 rounds. Each round finds the open cells within 12 steps of the spawn
                // and the kinds with fewer than openFaces box tiles touching them. When no kind is
                // short it returns; otherwise it opens one path and tries again. Running out of
                // rounds throws starter-access.
                for (int correction = 0; correction < 24; correction++)
                {
                    var open = StarterWalk(W, H, (x, y) => tiles[x, y] != 0);
                    var missing = new[] { 3, 4 }
                        .Where(kind => Enumerable.Range(5, 8).Sum(x => Enumerable.Range(12, 16)
                            .Count(y => tiles[x, y] == kind &&
                                new[] { (1, 0), (-1, 0), (0, 1), (0, -1) }
                                    .Any(d => open.ContainsKey((x + d.Item1, y + d.Item2))))) <
                            rules["resources"].openFaces)
                        .ToArray();
                    if (missing.Length == 0) { return; }
                    // Dijkstra from the spawn inside x 1 to SceneNumber and y 11 to 28, never
                    // through stone or sandstone. Each step costs 64, plus 1 when the entered tile
                    // is not open. While fewer than 64 cells are blocked, cost / 64 is the step
                    // count and cost % 64 the cells to clear; 5 steps through 2 blocked cells cost
                    // 322.
                    var distances = new Dictionary<(int, int), int> { [(4, 18)] = 0 };
                    var cameFrom = new Dictionary<(int, int), (int, int)>();
                    var queue = new SortedSet<(int dist, int x, int y)> { (0, 4, 18) };
                    while (queue.Count > 0)
                    {
                        var node = queue.Min;
                        queue.Remove(node);
                        // A cell may sit in the queue several times; entries whose cost is no
                        // longer the best known are stale and skipped.
                        if (distances[(node.x, node.y)] != node.dist) { continue; }
                        foreach (var d in new[] { (1, 0), (-1, 0), (0, 1), (0, -1) })
                        {
                            int x = node.x + d.Item1, y = node.y + d.Item2;
                            if (x < 1 || x > SceneNumber || y < 11 || y > 28 ||
                                tiles[x, y] is 3 or 4) { continue; }
                            int cost = node.dist + 64 + (tiles[x, y] != 0 ? 1 : 0);
                            if (distances.TryGetValue((x, y), out int known) && known <= cost) { continue; }
                            distances[(x, y)] = cost;
                            cameFrom[(x, y)] = (node.x, node.y);
                            queue.Add((cost, x, y));
                        }
                    }
                    // Picks the cheapest reached cell that needs at least one clearing, is at most
                    // 12 steps away, is not yet in the open walk and touches a starter-box tile of
                    // a missing kind; ties go to lower x, then y.
                    var target = distances
                        .Where(c => c.Value % 64 > 0 && c.Value / 64 <= 12 &&
                            !open.ContainsKey(c.Key) &&
                            new[] { (1, 0), (-1, 0), (0, 1), (0, -1) }
                                .Any(d => StarterAnchor(c.Key.Item1 + d.Item1, c.Key.Item2 + d.Item2) &&
                                    missing.Contains(tiles[c.Key.Item1 + d.Item1, c.Key.Item2 + d.Item2])))
                        .OrderBy(c => c.Value).ThenBy(c => c.Key.Item1).ThenBy(c => c.Key.Item2)
                        .ToArray();
                    if (target.Length == 0) { throw new InvalidOperationException("starter-face"); }
                    var cell = target[0].Key;
                    // Follows predecessors back to the spawn and opens every cell on the way; the
                    // spawn cell itself is not rewritten.
                    while (cell != (4, 18))
                    {
                        tiles[cell.Item1, cell.Item2] = 0;
                        cell = cameFrom[cell];
                    }
                }
                throw new InvalidOperationException("starter-access");
            }

            /// <summary>
            /// Starter box in unrotated coordinates; Validate tests the same box with its axes
            /// exchanged.
            /// </summary>
            internal static bool StarterAnchor(int x, int y) =>
                x >= 5 && x <= 12 && y >= 12 && y <= 27;

            /// <summary>
            /// A node counts toward stock if it is in the starter box or within the resources
            /// maxDistance of the route.
            /// </summary>
            private bool ValidAnchor(int x, int y) =>
                StarterAnchor(x, y) || distance[x, y] <= rules["resources"].maxDistance;

            /// <summary>
            /// Every earlier chest must be at least chestSpacing away in Manhattan distance, and
            /// fewer than maxAlignedChests may already share this column or this row.
            /// </summary>
            private bool ValidChest(int x, int y, List<Cell> placed) =>
                placed.All(p => Math.Abs(p.x - x) + Math.Abs(p.y - y) >= rules.economy.chestSpacing) &&
                placed.Count(p => p.x == x) < rules.economy.maxAlignedChests &&
                placed.Count(p => p.y == y) < rules.economy.maxAlignedChests;

            /// <summary>
            /// Extends path from its last cell toward (x, y) in unit steps, finishing the x
            /// difference before the y difference and adding each visited cell but not the start.
            /// From (12, 19) to (14, 21) it adds (13, 19), (14, 19), (14, 20) and (14, 21). A
            /// target equal to the last cell adds nothing, and path must not be empty.
            /// </summary>
            private static void Walk(List<Cell> path, int x, int y)
            {
                var from = path[path.Count - 1];
                int cx = from.x, cy = from.y;
                while (cx != x || cy != y)
                {
                    if (cx != x) { cx += Math.Sign(x - cx); } else { cy += Math.Sign(y - cy); }
                    path.Add(new Cell(cx, cy));
                }
            }

            /// <summary>
            /// Breadth-first flood from (12, 20) over 4-neighbours with x from 0 to limit that
            /// stops only at mountain and river, so resources and chests count as walkable. The
            /// start is in the result whatever its tile.
            /// </summary>
            private HashSet<(int, int)> Reach(int limit)
            {
                var visited = new HashSet<(int, int)> { (12, 20) };
                var queue = new Queue<(int, int)>();
                queue.Enqueue((12, 20));
                while (queue.Count > 0)
                {
                    var current = queue.Dequeue();
                    foreach (var d in new[] { (1, 0), (-1, 0), (0, 1), (0, -1) })
                    {
                        var created = (current.Item1 + d.Item1, current.Item2 + d.Item2);
                        if (created.Item1 >= 0 && created.Item1 <= limit &&
                            created.Item2 >= 0 && created.Item2 < H &&
                            tiles[created.Item1, created.Item2] != 1 &&
                            tiles[created.Item1, created.Item2] != 2 &&
                            visited.Add(created)) { queue.Enqueue(created); }
                    }
                }
                return visited;
            }
        }

        /// <summary>
        /// Checks a rotated layout, keying each cell as (y, x) and testing bounds with In(y, x).
        /// Each failed rule throws InvalidOperationException with its own reason code, so the first
        /// failing check decides the message. EndlessTerrainPlan and EndlessPassageValidator are
        /// reached only after every rule here has passed.
        /// </summary>
        public static void Validate(Layout map)
        {
            var rules = EndlessTerrainCatalog.Current;
            if (map == null || map.profile != Profile || map.stageNumber != LayoutNumber ||
                map.segment < 1 || map.schema != 12 || map.grid < MaxHeight || map.grid > 50 ||
                map.gridHeight != MaxHeight || map.route == null || map.route.Length < 2 ||
                map.points == null || map.mountain == null || map.river == null ||
                map.choices == null || map.choices.Length < 1 || map.choices.Length > 3)
            {
                throw new InvalidOperationException("layout-format");
            }
            // Parameter order is (y, x): y is checked against gridHeight and x against grid.
            bool In(int y, int x) => y >= 0 && x >= 0 && y < map.gridHeight && x < map.grid;
            var hard = new HashSet<(int, int)>();
            var occupied = new HashSet<(int, int)>();
            // Mountain and river cells form the hard set that blocks Reach. occupied also gains
            // every point, and any duplicate across these lists counts as an overlap.
            foreach (var p in map.mountain.Concat(map.river))
            {
                if (!In(p.y, p.x) || !occupied.Add((p.y, p.x))) { throw new InvalidOperationException("terrain-overlap"); }
                hard.Add((p.y, p.x));
            }
            foreach (var p in map.points)
            {
                if (!In(p.y, p.x) || !occupied.Add((p.y, p.x))) { throw new InvalidOperationException("point-overlap"); }
            }
            var path = new HashSet<(int, int)>();
            // The route must stay in bounds, never revisit a cell, never cross an occupied cell
            // and move exactly one orthogonal step each time.
            for (int i = 0; i < map.route.Length; i++)
            {
                var p = map.route[i];
                if (!In(p.y, p.x) || !path.Add((p.y, p.x)) || occupied.Contains((p.y, p.x))) { throw new InvalidOperationException("route-blocked"); }
                if (i > 0 && Math.Abs(p.y - map.route[i - 1].y) + Math.Abs(p.x - map.route[i - 1].x) != 1) { throw new InvalidOperationException("route-disconnected"); }
            }
            var start = map.route[0];
            var end = map.route[map.route.Length - 1];
            // The start (19, 12) is the builder's (12, 19) after rotation.
            if (start.y != 12 || start.x != 19 || end.y != map.goal.y || end.x != map.goal.x) { throw new InvalidOperationException("route-endpoint"); }
            var approach = map.route[map.route.Length - 2];
            if (approach.x != map.goal.x || approach.y != map.goal.y - 1) { throw new InvalidOperationException("goal-approach"); }

            // Same flood as the builder's Reach from the rotated start, with the limit applied to
            // y; only mountain and river block, so point cells are walkable.
            HashSet<(int, int)> Reach(int limit)
            {
                var visited = new HashSet<(int, int)> { (12, 20) };
                var queue = new Queue<(int, int)>();
                queue.Enqueue((12, 20));
                while (queue.Count > 0)
                {
                    var current = queue.Dequeue();
                    foreach (var d in new[] { (1, 0), (-1, 0), (0, 1), (0, -1) })
                    {
                        var created = (current.Item1 + d.Item1, current.Item2 + d.Item2);
                        if (created.Item1 <= limit && In(created.Item1, created.Item2) &&
                            !hard.Contains(created) && visited.Add(created)) { queue.Enqueue(created); }
                    }
                }
                return visited;
            }

            // True in the rotated starter box, or within the resources maxDistance of any route
            // cell in Chebyshev distance, mirroring the builder's ValidAnchor.
            bool ValidAnchor(Point p) =>
                (p.y >= 5 && p.y <= 12 && p.x >= 12 && p.x <= 27) ||
                map.route.Any(c => Math.Max(Math.Abs(c.x - p.x), Math.Abs(c.y - p.y)) <= rules["resources"].maxDistance);

            var reachable = Reach(map.gridHeight - 1);
            if (map.points.Any(p => !reachable.Contains((p.y, p.x)))) { throw new InvalidOperationException("unreachable-content"); }
            // Unlike the builder's call, this walk also treats points as obstacles; the tuples are
            // (y, x).
            var starterOpen = StarterWalk(map.gridHeight, map.grid, (x, y) => occupied.Contains((x, y)));
            // Stone and sandstone each need starterStock nodes in the rotated starter box, and at
            // least openFaces of them with a 4-neighbour reached by the starter walk.
            foreach (var kind in new[] { "nodeStoneM", "nodeSandstone" })
            {
                var starter = map.points.Where(p => p.type == kind &&
                    p.y >= 5 && p.y <= 12 && p.x >= 12 && p.x <= 27).ToArray();
                if (starter.Length < rules["resources"].starterStock) { throw new InvalidOperationException("starter-stock"); }
                if (starter.Count(p => new[] { (1, 0), (-1, 0), (0, 1), (0, -1) }
                    .Any(d => starterOpen.ContainsKey((p.y + d.Item1, p.x + d.Item2)))) <
                    rules["resources"].openFaces)
                { throw new InvalidOperationException("starter-work-face"); }
            }
            // For each choice, reachable nodes with y up to its entry row that pass ValidAnchor
            // must satisfy (3 + count) × 4 >= prefix × 5. The prefix is the route cells with y up
            // to entry + 6, minus one; a prefix of 24 needs 27 nodes.
            foreach (int limit in map.choices.Select(c => c.entry.y))
            {
                var accessible = Reach(limit);
                int prefixLength = map.route.Count(p => p.y <= limit + 6) - 1;
                foreach (var kind in new[] { "nodeStoneM", "nodeSandstone" })
                {
                    if ((3 + map.points.Count(p => p.type == kind &&
                        ValidAnchor(p) &&
                        accessible.Contains((p.y, p.x)))) * 4 < prefixLength * 5)
                    {
                        throw new InvalidOperationException("unreachable-prefix-stock");
                    }
                }
            }
            // The same stock rule against the whole route, with the prefix taken as route length
            // minus 2.
            foreach (var kind in new[] { "nodeStoneM", "nodeSandstone" })
            {
                if ((3 + map.points.Count(p => p.type == kind &&
                    ValidAnchor(p))) * 4 < (map.route.Length - 2) * 5)
                { throw new InvalidOperationException("resource-stock"); }
            }
            // The chest count must equal ChestCount(grid), and any chestSupply point fails this
            // check.
            var chests = map.points.Where(p => p.type == "chest" || p.type == "chestSupply").ToArray();
            if (chests.Length != rules.ChestCount(map.grid) ||
                chests.Any(p => p.type != "chest"))
            {
                throw new InvalidOperationException("chest-count");
            }
            // No column or row may hold more than maxAlignedChests chests, and every pair must be
            // at least chestSpacing apart in Manhattan distance.
            if (chests.GroupBy(p => p.x).Any(g => g.Count() > rules.economy.maxAlignedChests) ||
                chests.GroupBy(p => p.y).Any(g => g.Count() > rules.economy.maxAlignedChests) ||
                chests.Any(p => chests.Any(q => q != p && Math.Abs(p.x - q.x) + Math.Abs(p.y - q.y) < rules.economy.chestSpacing)))
            {
                throw new InvalidOperationException("chest-spacing");
            }
            // wood accumulates over the bridge choices in order, 3 per work cell on the river as
            // reported by EndlessPassageValidator.WorkCells. Each bridge needs that running total
            // of anchored wood reachable with y up to its entry row. OnRiver is a local function
            // declared further down, which C# permits.
            int wood = 0;
            foreach (var bridge in map.choices.Where(c => c.kind == "bridge"))
            {
                wood += EndlessPassageValidator.WorkCells(map, bridge).Count(OnRiver) * 3;
                var upstream = Reach(bridge.entry.y);
                if (map.points.Count(p => p.type == "nodeWood" && ValidAnchor(p) &&
                    upstream.Contains((p.y, p.x))) < wood)
                { throw new InvalidOperationException("wood-prefix"); }
            }
            // Terrain plus points must cover 50% to 82% of the grid; 40 × 45 = 1800 cells allow
            // 900 to 1476 occupied.
            int area = map.gridHeight * map.grid;
            if (occupied.Count * 100 < area * 50 || occupied.Count * 100 > area * 82)
            {
                throw new InvalidOperationException("terrain-density");
            }
            bool OnRiver(Cell p) => map.river.Any(r => r.x == p.x && r.y == p.y);
            bool Occupied(Cell p) => occupied.Contains((p.y, p.x));
            // A choice's bypass must exceed its shortcut by minDetour cells. Both must run from
            // entry to exit in unit steps, and the bypass must be fully clear. The shortcut must
            // hold 1 to maxWorkCells occupied cells, all river for a bridge and all nodeStoneM
            // points for a quarry.
            foreach (var c in map.choices)
            {
                if (c.kind != "quarry" && c.kind != "bridge") { throw new InvalidOperationException("choice-kind"); }
                if (c.bypass == null || c.shortcut == null || c.shortcut.Length < 2 ||
                    c.bypass.Length - c.shortcut.Length < rules[c.kind].minDetour)
                { throw new InvalidOperationException("choice-length"); }
                foreach (var side in new[] { c.bypass, c.shortcut })
                {
                    if (side[0].y != c.entry.y || side[0].x != c.entry.x ||
                        side[side.Length - 1].y != c.exit.y || side[side.Length - 1].x != c.exit.x)
                    { throw new InvalidOperationException("choice-endpoint"); }
                    for (int i = 0; i < side.Length; i++)
                    {
                        if (!In(side[i].y, side[i].x) || (i > 0 && Math.Abs(side[i].y - side[i - 1].y) + Math.Abs(side[i].x - side[i - 1].x) != 1))
                        { throw new InvalidOperationException("choice-disconnected"); }
                    }
                }
                if (c.bypass.Any(Occupied)) { throw new InvalidOperationException("choice-bypass-blocked"); }
                var work = c.shortcut.Where(Occupied).ToArray();
                if (work.Length < 1 || work.Length > rules[c.kind].maxWorkCells)
                { throw new InvalidOperationException("choice-work"); }
                if (work.Any(p => c.kind == "bridge"
                    ? !OnRiver(p)
                    : !map.points.Any(q => q.y == p.y && q.x == p.x && q.type == "nodeStoneM")))
                { throw new InvalidOperationException("choice-work-type"); }
                // Breadth-first search from the entry over unoccupied cells. The exit must be
                // reachable and at least shortcut length - 1 + minOpenDetour steps away, so going
                // around takes minOpenDetour more steps than the straight line; a 7-cell shortcut
                // with minOpenDetour 4 needs 10.
                var choiceDistances = new Dictionary<(int, int), int> { [(c.entry.y, c.entry.x)] = 0 };
                var choiceQueue = new Queue<(int, int)>();
                choiceQueue.Enqueue((c.entry.y, c.entry.x));
                while (choiceQueue.Count > 0)
                {
                    var current = choiceQueue.Dequeue();
                    foreach (var d in new[] { (1, 0), (-1, 0), (0, 1), (0, -1) })
                    {
                        var created = (current.Item1 + d.Item1, current.Item2 + d.Item2);
                        if (In(created.Item1, created.Item2) && !occupied.Contains(created) &&
                            !choiceDistances.ContainsKey(created))
                        {
                            choiceDistances[created] = choiceDistances[current] + 1;
                            choiceQueue.Enqueue(created);
                        }
                    }
                }
                if (!choiceDistances.TryGetValue((c.exit.y, c.exit.x), out int reached) ||
                    reached < c.shortcut.Length - 1 + rules[c.kind].minOpenDetour)
                { throw new InvalidOperationException("choice-trivial-bypass"); }
                // A bridge also needs upstreamWood wood nodes anywhere on the map with y below its
                // entry row.
                if (c.kind == "bridge" && map.points.Count(p => p.type == "nodeWood" && p.y < c.entry.y) < rules["bridge"].upstreamWood)
                { throw new InvalidOperationException("bridge-wood"); }
            }
            EndlessTerrainPlan.ValidateSpace(map);
            EndlessPassageValidator.Validate(map);
        }

        /// <summary>
        /// SHA-256 of the UTF-8 bytes as 64 lowercase hex characters; the exact JSON text matters,
        /// so any reformatting changes the result.
        /// </summary>
        public static string Hash(string json)
        {
            using var sha = SHA256.Create();
            return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(json)))
                .Replace("-", "").ToLowerInvariant();
        }

        /// <summary>
        /// Rejects a null or empty string, or one whose Hash differs from the given value, before
        /// parsing. It then runs Validate, so a returned layout has passed all of its rules.
        /// </summary>
        public static Layout Read(string json, string hash)
        {
            if (string.IsNullOrEmpty(json) || Hash(json) != hash)
            { throw new InvalidOperationException("무한 맵 데이터가 일치하지 않습니다."); }
            var layout = JsonUtility.FromJson<Layout>(json);
            Validate(layout);
            return layout;
        }
    }
}

/*
 * Checks a server endless layout and throws InvalidOperationException with "rule:x,y" on the first
 * broken rule. It also returns the number of enemy spawn candidates. Validate checks the fixed
 * convoy start and start road, then sweeps a square footprint in millimetres (2000 mm per cell)
 * along the tail space and along the route of every combination of taken choices. For each
 * combination, Route splices the chosen shortcuts into the server route, and WorkCells supplies
 * the cells that taking a choice clears. EnemyCandidates runs breadth-first searches over the
 * cells that stay blocked in every case.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CallaDex.Stage
{
    /// <summary>서버 노선을 실제 선택 부분집합과 이동 표본으로 검수합니다.</summary>
    public static class EndlessPassageValidator
    {
        /// <summary>선택 차선을 열기 위해 치워야 하는 칸입니다.</summary>
        public static IEnumerable<EndlessFlatMap.Cell> WorkCells(EndlessFlatMap.Layout map, EndlessFlatMap.Choice choice) =>
            map.river.Concat(map.points.Where(p => p.type == "nodeStoneM").Select(p => new EndlessFlatMap.Cell(p.x, p.y)))
                .Where(p => choice.shortcut.Any(c => Math.Max(Math.Abs(c.x - p.x), Math.Abs(c.y - p.y)) <= 1));

        /// <summary>서버의 도로 순서를 잃지 않고 완료된 차선으로 경로를 잇습니다.</summary>
        public static EndlessFlatMap.Cell[] Route(EndlessFlatMap.Layout map, int mask)
        {
            // Each choice looks up its entry and exit in the route as already changed by earlier
            // choices. If entry is at index 2 and exit at index 5, the four cells 2 to 5 are
            // replaced by the shortcut.
            var route = map.route.ToList();
            for (int b = 0; b < map.choices.Length; b++) if ((mask & (1 << b)) != 0)
            {
                var c = map.choices[b];
                int start = route.FindIndex(p => p.x == c.entry.x && p.y == c.entry.y);
                int end = route.FindIndex(p => p.x == c.exit.x && p.y == c.exit.y);
                // An exit at or before the entry, or a missing entry, fails.
                if (start < 0 || end <= start) Fail("choice-order", c.entry.x, c.entry.y);
                route.RemoveRange(start, end - start + 1);
                route.InsertRange(start, c.shortcut);
            }
            return route.ToArray();
        }

        /// <summary>모든 선택 조합의 경로를 표본 검수하고 적 생성 후보 수를 돌려줍니다.</summary>
        public static int Validate(EndlessFlatMap.Layout map)
        {
            var passage = EndlessTerrainCatalog.Current.passage;
            int startX = map.spawn.kingCarriage.x, startY = map.spawn.kingCarriage.y;
            if (startX != 19 || startY != passage.startRow || map.spawn.kingCarriage.facing != "north")
                Fail("convoy-start", startX, startY);
            // 시작 도로는 남쪽 테두리에서 북쪽으로 진입해야 합니다.
            if (map.startRoad.Length != 2 || map.startRoad[0].x != startX ||
                map.startRoad[0].y != 1 || map.startRoad[0].length != 12 ||
                map.startRoad[0].direction != "north") Fail("convoy-start-road", startX, startY);
            if (map.route.Length < 2 || map.route[1].x != startX || map.route[1].y != 13) Fail("start-road-facing", startX, 12);
            // The tail is in millimetres: the carriage centre y minus the convoy length. For
            // startY 10, 4 carts and a 3000 mm gap, it is 21000 − 12000 = 9000.
            int tail = startY * 2000 + 1000 - passage.maxCarts * passage.gapMm;
            // The rear half-length must stay clear of the outer ring of cells.
            if (tail - passage.halfLengthMm < 2000) Fail("convoy-tail", startX, tail / 2000);
            var fixedBlocked = new HashSet<(int X, int Y)>(map.mountain.Concat(map.river).Select(p => (p.x, p.y)));
            fixedBlocked.UnionWith(map.points.Select(p => (p.x, p.y)));
            // Samples the straight segment from a to b at each sampleMm step and checks a square
            // of half-side reach at every sample.
            void Sweep(int ax, int ay, int bx, int by, HashSet<(int X, int Y)> blocked, string rule, bool work)
            {
                int d = Math.Abs(bx - ax) + Math.Abs(by - ay), sx = Math.Sign(bx - ax), sz = Math.Sign(by - ay);
                // Work segments use the turn radius. Other segments use the larger of the half
                // width and the half length.
                int reach = work ? passage.turnRadiusMm : Math.Max(passage.halfWidthMm, passage.halfLengthMm);
                for (int i = 0; i <= d; i += passage.sampleMm)
                {
                    int x = ax + sx * i, y = ay + sz * i;
                    if (x - reach < 2000 || y - reach < 2000 || x + reach > (map.grid - 1) * 2000 || y + reach > (map.gridHeight - 1) * 2000)
                        Fail("convoy-boundary", x / 2000, y / 2000);
                    // The −1 stops an edge that lies on a cell boundary from reaching the next
                    // cell. With x 21000 and reach 1000, only cell 10 is checked.
                    for (int cx = (x - reach) / 2000; cx <= (x + reach - 1) / 2000; cx++)
                        for (int cy = (y - reach) / 2000; cy <= (y + reach - 1) / 2000; cy++)
                            if (blocked.Contains((cx, cy))) Fail(rule, cx, cy);
                }
            }
            Sweep(startX * 2000 + 1000, tail, startX * 2000 + 1000, startY * 2000 + 1000, fixedBlocked, "convoy-start-space", false);
            // Every subset of choices is tested: 2^n masks, where mask 0 takes none.
            for (int mask = 0; mask < 1 << map.choices.Length; mask++)
            {
                var blocked = new HashSet<(int X, int Y)>(fixedBlocked);
                for (int i = 0; i < map.choices.Length; i++) if ((mask & (1 << i)) != 0)
                    foreach (var cell in WorkCells(map, map.choices[i])) blocked.Remove((cell.x, cell.y));
                // The carriage cell is prepended, so its link to the first route cell is checked
                // and the route may not revisit it.
                var route = new[] { new EndlessFlatMap.Cell(startX, startY) }.Concat(Route(map, mask)).ToArray();
                var seen = new HashSet<(int X, int Y)>();
                for (int i = 0; i < route.Length; i++)
                {
                    var p = route[i];
                    if (!seen.Add((p.x, p.y))) Fail("road-repeat", p.x, p.y);
                    if (i == 0) continue;
                    var a = route[i - 1];
                    if (Math.Abs(a.x - p.x) + Math.Abs(a.y - p.y) != 1) Fail("road-connection", p.x, p.y);
                    Sweep(a.x * 2000 + 1000, a.y * 2000 + 1000, p.x * 2000 + 1000, p.y * 2000 + 1000, blocked, "convoy-clearance", true);
                }
            }
            // Counting uses fixedBlocked, so cells cleared by choices do not help spawns.
            int spawns = EnemyCandidates(map, fixedBlocked);
            if (map.segment >= 4 && spawns == 0) Fail("enemy-spawn-exit", startX, startY);
            return spawns;
        }

        static int EnemyCandidates(EndlessFlatMap.Layout map, HashSet<(int X, int Y)> blocked)
        {
            // A multi-source breadth-first search over four neighbours inside the outer ring. Each
            // cell gets the step count to its nearest unblocked start.
            Dictionary<(int X, int Y), int> Distances(IEnumerable<(int X, int Y)> starts)
            {
                var distances = new Dictionary<(int X, int Y), int>();
                var q = new Queue<(int X, int Y)>();
                foreach (var s in starts) if (!blocked.Contains(s) && !distances.ContainsKey(s)) { distances[s] = 0; q.Enqueue(s); }
                while (q.Count > 0)
                {
                    var p = q.Dequeue();
                    foreach (var d in new[] { (1, 0), (-1, 0), (0, 1), (0, -1) })
                    {
                        var n = (p.X + d.Item1, p.Y + d.Item2);
                        if (n.Item1 >= 1 && n.Item2 >= 1 && n.Item1 < map.grid - 1 && n.Item2 < map.gridHeight - 1 &&
                            !blocked.Contains(n) && !distances.ContainsKey(n)) { distances[n] = distances[p] + 1; q.Enqueue(n); }
                    }
                }
                return distances;
            }
            var cart = Distances(new[] { (map.spawn.kingCarriage.x, map.spawn.kingCarriage.y) });
            var goal = Distances(new[] { (19, 1), (map.goal.x, map.goal.y) });
            int count = 0;
            foreach (var p in cart.Keys)
            {
                // Offsets are in world units (2 per cell). Squared distances from 576 to 1600 mean
                // 24 to 40 units, which is 12 to 20 cells from the carriage.
                var dx = (p.X - map.spawn.kingCarriage.x) * 2; var dy = (p.Y - map.spawn.kingCarriage.y) * 2;
                int distance = dx * dx + dy * dy;
                // The candidate must also be at least 10 steps from the nearer of (19,1) and the
                // goal.
                if (distance >= 576 && distance <= 1600 && goal.TryGetValue(p, out int toExit) && toExit * 2 >= 20) count++;
            }
            return count;
        }

        static void Fail(string rule, int x, int y) => throw new InvalidOperationException($"{rule}:{x},{y}");
    }
}

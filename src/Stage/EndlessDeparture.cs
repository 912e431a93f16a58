/*
 * Derives how far up the road the king carriage starts from the number of carts. It then rewrites
 * a layout so its spawn row, start road, departure road and route agree with that distance.
 */
using System;
using System.Linq;

namespace CallaDex.Stage
{
    /// <summary>Shared departure placement for the client preview and server layout.</summary>
    public static class EndlessDeparture
    {
        /// <summary>
        /// Works in millimetres, with cells 2000 mm long. For example, half length 3000 mm with 5
        /// carts and a 2500 mm gap gives 16500 mm, which rounds up to 9 rows; the result is never
        /// below 6.
        /// </summary>
        public static int KingRow(int carts)
        {
            var passage = EndlessTerrainCatalog.Current.passage;
            int halfLength = Math.Max(passage.halfLengthMm, passage.halfWidthMm);
            int clearLength = halfLength + Math.Clamp(carts, 3, passage.maxCarts)
                * passage.gapMm + 1000;
            return Math.Max(6, (clearLength + 1999) / 2000);
        }
        public static int RoadLength(int carts) => KingRow(carts) + 3;

        public static void Apply(EndlessFlatMap.Layout map, int carts)
        {
            map.spawn.kingCarriage.y = KingRow(carts);
            int length = RoadLength(carts);
            map.startRoad[0].length = length;
            // Column 19, rows 0–11, is put in front of the existing route. The departure road
            // keeps the first length + 2 cells and the route starts at index length, so both share
            // two cells.
            var path = Enumerable.Range(0, 12).Select(y => new EndlessFlatMap.Cell(19, y))
                .Concat(map.route).ToArray();
            map.departureRoad = path.Take(length + 2).ToArray();
            map.route = path.Skip(length).ToArray();
        }
    }
}

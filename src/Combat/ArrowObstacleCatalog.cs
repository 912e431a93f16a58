/*
 * Resolves the collision shape an arrow obstacle gets from a node kind and a world position.
 * Authored campaign nodes are checked first, then the per-kind profiles. ForNode builds its lookup
 * tables on first call. It looks up authored nodes by layout, grid cell and kind, picks the one
 * whose root lies nearest in X/Z, and accepts it only if the layout fingerprint matches. Otherwise
 * it uses the first profile of that kind, optionally picking the part nearest a local position and
 * rescaling procedural obstacles. KindForDefinition supplies the kind strings from definition
 * names.
 */
using System.Collections.Generic;
using System.Globalization;

namespace CallaDex.Combat
{
    [System.Serializable]
    public sealed class ArrowObstacleCatalog
    {
        [System.Serializable] public class Shape
        {
            public double[] root;
            public double radius, bottom, height;
            public ArrowObstacle At(StrikePoint position) => new ArrowObstacle(position, radius, bottom, height);
        }
        [System.Serializable] public sealed class Profile
        {
            public string kind, source;
            public Shape[] parts;
        }
        [System.Serializable] public sealed class Node : Shape { public int x, y; public string kind, source; }
        [System.Serializable] public sealed class Campaign
        {
            public string layout, layoutFingerprint; public int stage, width, height; public Node[] nodes;
            /// <summary>
            /// A campaign without a stored fingerprint matches any layout. Otherwise the stored
            /// string is parsed as hexadecimal and must equal the given value, so a null argument
            /// or an unparseable string fails.
            /// </summary>
            public bool MatchesLayout(ulong? fingerprint) => layoutFingerprint == null || (fingerprint.HasValue && ulong.TryParse(layoutFingerprint, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var expected) && expected == fingerprint.Value);
        }
        public Profile[] profiles;
        public Campaign[] campaign;
        /// <summary>
        /// Several authored nodes can share one layout, cell and kind, so each key holds a list and
        /// ForNode chooses among them by distance.
        /// </summary>
        Dictionary<(string layout, int x, int y, string kind), List<Node>> authored;
        Dictionary<string, Campaign> layouts;
        void Index()
        {
            // Both tables are filled together here, so checking authored alone is enough. If two
            // campaigns share a layout name, the last one wins in layouts while both contribute
            // nodes to authored.
            if (authored != null) return;
            authored = new Dictionary<(string, int, int, string), List<Node>>();
            layouts = new Dictionary<string, Campaign>(System.StringComparer.Ordinal);
            foreach (var track in campaign ?? System.Array.Empty<Campaign>()) { layouts[track.layout] = track; foreach (var node in track.nodes) { var key = (track.layout, node.x, node.y, node.kind); if (!authored.TryGetValue(key, out var nodes)) authored[key] = nodes = new List<Node>(); nodes.Add(node); } }
        }
        public ArrowObstacle ForNode(string layoutName, string kind, StrikePoint position, bool procedural = false, StrikePoint? localPosition = null, ulong? layoutFingerprint = null)
        {
            var cell = ArrowRules.Cell(position);
            Index();
            // The fingerprint is checked only after a key hit; a mismatch falls through to the
            // profile path rather than failing.
            if (layoutName != null && authored.TryGetValue((layoutName, cell.Item1, cell.Item2, kind), out var authoredNodes) && layouts[layoutName].MatchesLayout(layoutFingerprint))
            {
                Node best = null;
                var bestScore = double.PositiveInfinity;
                foreach (var node in authoredNodes)
                {
                    // Squared horizontal distance with Y ignored. The strict comparison keeps the
                    // earliest node on ties.
                    var score = System.Math.Pow(position.X - node.root[0], 2) + System.Math.Pow(position.Z - node.root[2], 2);
                    if (score < bestScore) { bestScore = score; best = node; }
                }
                // Only the chosen node's dimensions are used; the obstacle is placed at the query
                // position, not at the node's root.
                if (best != null) return best.At(position);
            }
            foreach (var profile in profiles ?? System.Array.Empty<Profile>())
            {
                // The first profile with a matching kind decides the result; if none matches, the
                // loop ends and the exception below is thrown.
                if (profile.kind != kind) continue;
                var shape = profile.parts[0];
                // Without a local position, part 0 is used; with one, the part whose root is
                // nearest in X/Z is used.
                if (localPosition is StrikePoint local) { var bestScore = double.PositiveInfinity; foreach (var part in profile.parts) { var score = System.Math.Pow(local.X - part.root[0], 2) + System.Math.Pow(local.Z - part.root[2], 2); if (score < bestScore) { bestScore = score; shape = part; } } }
                var footprint = 0.0;
                // Footprint is the largest horizontal half-extent over all parts: a part rooted at
                // (0.5, y, -1.2) with radius 0.3 gives max(0.5, 1.2) + 0.3 = 1.5.
                foreach (var part in profile.parts) footprint = System.Math.Max(footprint, System.Math.Max(System.Math.Abs(part.root[0]), System.Math.Abs(part.root[2])) + part.radius);
                // Procedural wood becomes a per-tile varied tree. Other procedural kinds are
                // scaled so the footprint spans 1.75 across: a footprint of 1.5 gives 1.75 / 3 ≈
                // 0.583.
                if (procedural && kind == "nodeWood") return ProceduralTree(profile, position); var scale = procedural && kind != "nodeWood" ? 1.75 / (footprint * 2) : 1;
                return new ArrowObstacle(position, shape.radius * scale, shape.bottom * scale, shape.height * scale);
            }
            throw new System.ArgumentException("Unknown arrow obstacle node kind: " + kind);
        }
        public static string KindForDefinition(string name) => name switch
        {
            "StoneSmallDefinition" => "nodeStoneS",
            "StoneMediumDefinition" => "nodeStoneM",
            "StoneLargeDefinition" => "nodeStoneL",
            "StoneHugeDefinition" => "nodeStoneH",
            "HardStoneDefinition" => "nodeStoneMassive",
            "SandstoneDefinition" => "nodeSandstone",
            "ManaStoneDefinition" => "nodeMana",
            "StoneNodeDefinition" or "StoneChunkDefinition" => "nodeStone",
            "SandNodeDefinition" => "nodeSand",
            "WoodNodeDefinition" => "nodeWood",
            "AcornTreeDefinition" => "nodeAcorn",
            _ => null
        };
        public static ArrowObstacle ProceduralTree(Profile profile, StrikePoint root)
        {
            // Positions are grouped into 2-unit tiles, so every root within one tile gets the same
            // variation.
            var tileX = (int)System.Math.Floor(root.X / 2); var tileZ = (int)System.Math.Floor(root.Z / 2);
            // The hash is in 0..1 in steps of 0.01, giving width scale 0.92..1.02. Height
            // alternates in a checkerboard between 1.10 and 0.78, times 0.94..1.06. For tile (0,
            // 0) the hash is 0, giving scaleX 0.92 and scaleY 1.10 × 0.94 = 1.034.
            var hash = unchecked((uint)(tileX * 73856093 ^ tileZ * 19349663)) % 101 / 100.0; var scaleX = .92 + .1 * hash; var scaleY = ((tileX + tileZ & 1) == 0 ? 1.10 : .78) * (.94 + .12 * hash);
            // Only the first part is used as the trunk, and its scaled radius is widened by a
            // fixed 0.28.
            var trunk = profile.parts[0]; return new ArrowObstacle(root, trunk.radius * scaleX + .28, trunk.bottom * scaleY, trunk.height * scaleY);
        }
    }
}

/*
 * Parses a compact binary collision bake for arrows and answers whether a world point lies inside
 * a blocking vertical span. The constructor reads a header, then, from version 2, an owner table
 * and shared span lists, then sorted runs of grid cells that each reference a span array; version
 * 1 stores spans inline per run. TryGetBlockingSpan maps a point to a quarter-unit cell,
 * binary-searches the runs and tests spans at the point's height. For owned spans it asks a
 * caller-supplied gather-state callback whether they still block.
 */
using System;
using System.IO;

namespace CallaDex.Combat
{
    public sealed class ArrowCollisionBake
    {
        public const double ColumnSize = .25d;
        public readonly int Stage, GridWidth, GridHeight, MinX, MinZ, Width, Depth;
        public readonly int Version;
        public readonly ulong LayoutFingerprint;
        /// <summary>
        /// Sorted by Start with non-overlapping ranges, which the binary search in
        /// TryGetBlockingSpan relies on.
        /// </summary>
        readonly ColumnRun[] columns;
        readonly Owner[] owners;

        public static ulong Fingerprint(byte[] bytes)
        {
            // FNV-1a, skipping carriage returns.
            ulong h = 0xcbf29ce484222325UL;
            foreach (byte b in bytes) if (b != (byte)'\r') h = (h ^ b) * 1099511628211UL;
            return h;
        }
        /// <summary>
        /// Only a version 3 bake can match, since older versions carry no fingerprint.
        /// </summary>
        public bool MatchesLayout(int stage, int width, int height, ulong fingerprint) =>
            Version == 3 && Stage == stage && GridWidth == width && GridHeight == height && LayoutFingerprint == fingerprint;

        public ArrowCollisionBake(byte[] bytes)
        {
            using var ms = new MemoryStream(bytes, false);
            using var r = new BinaryReader(ms);
            uint magic = r.ReadUInt32();
            if (magic != 0x31424341 && magic != 0x32424341 && magic != 0x33424341) throw new InvalidDataException("Invalid arrow bake magic");
            // The top magic byte minus 0x30 gives the version, so 0x31 becomes 1 and 0x33 becomes
            // 3.
            Version = (int)(magic >> 24) - 0x30;
            Stage = r.ReadInt32(); GridWidth = r.ReadInt32(); GridHeight = r.ReadInt32();
            MinX = r.ReadInt32(); MinZ = r.ReadInt32(); Width = r.ReadInt32(); Depth = r.ReadInt32();
            // Before version 2 there is no owner table or span list, so both counts stay 0; cnt is
            // the number of cell runs.
            int ownerCount = Version >= 2 ? r.ReadInt32() : 0, spanListCount = Version >= 2 ? r.ReadInt32() : 0, cnt = r.ReadInt32();
            LayoutFingerprint = Version == 3 ? r.ReadUInt64() : 0;
            long area = (long)Width * Depth;
            // The area bound keeps the flat index Z*Width+X inside int range, and there cannot be
            // more runs than cells.
            if (Stage < 0 || GridWidth <= 0 || GridHeight <= 0 || Width <= 0 || Depth <= 0 || area > int.MaxValue || cnt < 0 || cnt > area)
                throw new InvalidDataException("Invalid arrow bake dimensions");
            long remaining = ms.Length - ms.Position;
            // Counts are capped by the bytes left before anything is allocated. Each owner takes
            // five int32s (20 bytes) and each span list at least one byte. Each run takes at least
            // 3 varint bytes in version 2+, or a 12-byte header plus one 12-byte span in version
            // 1.
            if (ownerCount < 0 || ownerCount > remaining / 20 || spanListCount < 0 || spanListCount > ms.Length - ms.Position ||
                cnt > (ms.Length - ms.Position) / (Version >= 2 ? 3 : 24))
                throw new InvalidDataException("Invalid arrow bake counts");
            owners = new Owner[ownerCount];
            for (int i = 0; i < ownerCount; i++)
            {
                int node = r.ReadInt32(), cell = r.ReadInt32(), mode = r.ReadInt32(), pieces = r.ReadInt32(), total = r.ReadInt32();
                // Node 0 is reserved for static spans, so an owner needs a nonzero one; mode 4 is
                // only accepted in version 3.
                if (node == 0 || mode < 0 || mode > (Version == 3 ? 4 : 3) || pieces <= 0 || total <= 0 || (mode == 2 && pieces != 3)) throw new InvalidDataException("Invalid ACB2/3 owner");
                // The stored node becomes Owner.Cell and the stored cell becomes Owner.Instance,
                // the pair later passed to the gather-state callback.
                owners[i] = new Owner(node, cell, mode, pieces, total);
            }
            var lists = new Span[spanListCount][];
            for (int li = 0; li < spanListCount; li++)
            {
                uint spanCount = ReadVar(r);
                // Every span needs at least four one-byte varints, so the count is capped at a
                // quarter of the remaining bytes.
                if (spanCount == 0 || spanCount > (ms.Length - ms.Position) / 4) throw new InvalidDataException("Invalid ACB2/3 span list");
                var spans = new Span[(int)spanCount];
                for (int i = 0; i < spans.Length; i++)
                {
                    // Heights are zigzag varints in tenths of a unit, scaled by .1 below.
                    int low = Signed(ReadVar(r)), high = Signed(ReadVar(r));
                    uint ownerReference = ReadVar(r);
                    int piece = Signed(ReadVar(r));
                    // ownerReference is 1-based, and 0 marks a static span whose piece must be 0.
                    // An owned span needs a piece in [0, Pieces), and mode 3 also allows -1.
                    if (low > high || ownerReference > ownerCount || (ownerReference == 0 && piece != 0 ||
                        ownerReference > 0 && (piece < (owners[(int)ownerReference - 1].Mode == 3 ? -1 : 0) || piece >= owners[(int)ownerReference - 1].Pieces)))
                        throw new InvalidDataException("Invalid ACB2/3 span");
                    spans[i] = new Span(low * .1f, high * .1f, ownerReference == 0 ? 0 : owners[(int)ownerReference - 1].Cell, (int)ownerReference - 1, piece);
                }
                lists[li] = spans;
            }
            columns = new ColumnRun[cnt];
            int prior = 0;
            for (int run = 0; run < cnt; run++)
            {
                int start, len, spanCount; long end;
                Span[] spans;
                if (Version >= 2)
                {
                    uint rs = ReadVar(r), rl = ReadVar(r), li = ReadVar(r);
                    long q = (long)rs + rl;
                    // Runs must start at or after the previous end, be non-empty and stay inside
                    // the grid. For example rs=10, rl=4 covers cells 10 to 13 and sets prior to
                    // 14. Several runs may share one list.
                    if (rs < prior || rl == 0 || q > area || li >= spanListCount) throw new InvalidDataException("Invalid ACB2/3 run");
                    columns[run] = new ColumnRun((int)rs, (int)q, lists[li]);
                    prior = (int)q; continue;
                }
                start = r.ReadInt32(); len = r.ReadInt32(); spanCount = r.ReadInt32(); end = (long)start + len;
                // spanCount is capped by the remaining bytes divided by 12, the size of one span.
                if (start < prior || len <= 0 || end > area || spanCount <= 0 || spanCount > (ms.Length - ms.Position) / 12)
                    throw new InvalidDataException("Invalid ACB1 column");
                prior = (int)end; spans = new Span[spanCount];
                for (int i = 0; i < spanCount; i++)
                {
                    float low = r.ReadSingle(), high = r.ReadSingle();
                    int node = r.ReadInt32();
                    if (!float.IsFinite(low) || !float.IsFinite(high) || low > high) throw new InvalidDataException("Invalid ACB1 interval");
                    spans[i] = new Span(low, high, node);
                }
                columns[run] = new ColumnRun(start, (int)end, spans);
            }
            // Every byte must be consumed, so extra trailing data is rejected.
            if (ms.Position != ms.Length) throw new InvalidDataException("Trailing arrow bake bytes");
        }

        /// <summary>
        /// Zigzag decode: 0 gives 0, 1 gives -1, 2 gives 1, and 5 gives 2 XOR -1, which is -3.
        /// </summary>
        static int Signed(uint value) => (int)(value >> 1) ^ -(int)(value & 1);
        static uint ReadVar(BinaryReader reader)
        {
            // Base-128, low group first. A byte below 128 ends the value. The fifth byte may carry
            // at most 4 bits (up to 15), so the result fits in 32 bits.
            uint v = 0; for (int s = 0; s <= 28; s += 7) { byte b = reader.ReadByte(); if (s == 28 && b > 15) throw new InvalidDataException("ACB2/3 varint overflow"); v |= (uint)(b & 127) << s; if (b < 128) return v; } throw new InvalidDataException("Invalid ACB2/3 varint");
        }
        readonly struct Owner { public readonly int Cell, Instance, Mode, Pieces, Total; public Owner(int cell,int instance,int mode,int pieces,int total){Cell=cell;Instance=instance;Mode=mode;Pieces=pieces;Total=total;} }
        readonly struct ColumnRun { public readonly int Start, End; public readonly Span[] Spans; public ColumnRun(int start, int end, Span[] spans) { Start = start; End = end; Spans = spans; } }
        readonly struct Span
        {
            public readonly float Low, High; public readonly int Node, Owner, Piece;
            public Span(float low, float high, int node, int owner = -1, int piece = 0) { Low = low; High = high; Node = node; Owner = owner; Piece = piece; }
        }
        public readonly struct BlockingSpan
        {
            /// <summary>
            /// Absolute cell coordinates, MinX or MinZ plus the grid offset.
            /// </summary>
            public readonly long ColumnX, ColumnZ;
            public readonly float Low, High;
            public readonly int Node, OwnerIndex, Instance, Mode, Piece, Pieces, Gathered, Total;
            public bool IsStatic => Node == 0;
            internal BlockingSpan(long x,long z,float low,float high,int node,int ownerIndex,int instance,int mode,int piece,int pieces,int gathered,int total)
            { ColumnX=x;ColumnZ=z;Low=low;High=high;Node=node;OwnerIndex=ownerIndex;Instance=instance;Mode=mode;Piece=piece;Pieces=pieces;Gathered=gathered;Total=total; }
        }

        /// <summary>Returns true only for a positive cell/span intersection.</summary>
        public bool Contains(StrikePoint point, Func<int, bool> standing) => ContainsGathered(point, (cell,_) => (standing(cell) ? 0 : int.MaxValue, 1));
        /// <summary>
        /// The callback receives an owner's Cell and Instance and returns its gather progress.
        /// Contains maps a standing owner to 0 of 1 and any other to int.MaxValue of 1, which
        /// always passes through.
        /// </summary>
        public bool ContainsGathered(StrikePoint point, Func<int, int, (int Gathered, int Total)> state) =>
            TryGetBlockingSpan(point, state, out _);
        public bool TryGetBlockingSpan(StrikePoint point, Func<int, int, (int Gathered, int Total)> state, out BlockingSpan blocker)
        {
            blocker = default;
            if (!double.IsFinite(point.X) || !double.IsFinite(point.Y) || !double.IsFinite(point.Z)) return false;
            // X = 1.3 gives floor(5.2) = 5, and with MinX = 2 the grid column is 3.
            double cellXRaw = Math.Floor(point.X * 4);
            double cellZRaw = Math.Floor(point.Z * 4);
            double cellX = cellXRaw - MinX, cellZ = cellZRaw - MinZ;
            if (cellX < 0 || cellZ < 0 || cellX >= Width || cellZ >= Depth) return false;
            int at = (int)cellZ * Width + (int)cellX, lo = 0, hi = columns.Length;
            // Finds the first run whose Start exceeds at, so lo-1 is the last run starting at or
            // before it.
            while (lo < hi) { int mid = lo + (hi - lo) / 2; if (columns[mid].Start <= at) lo = mid + 1; else hi = mid; }
            // End is exclusive, so a cell in the gap after that run has no spans.
            if (lo == 0 || at >= columns[lo - 1].End) return false;
            foreach (Span s in columns[lo - 1].Spans)
            {
                // Bounds are inclusive, and the first span that blocks in stored order wins.
                if (point.Y < s.Low || point.Y > s.High) continue;
                if (s.Node == 0) { blocker = new BlockingSpan((long)MinX+(long)cellX,(long)MinZ+(long)cellZ,s.Low,s.High,0,-1,0,0,s.Piece,0,0,0); return true; }
                // Version 1 spans have no owner, so a one-piece mode 0 owner keyed by the span's
                // node is synthesized.
                Owner owner = s.Owner >= 0 ? owners[s.Owner] : new Owner(s.Node,0,0,1,1);
                var gathered = state(owner.Cell, owner.Instance);
                // Total is clamped to at least 1 to avoid division by zero; a fully gathered owner
                // lets the point through.
                int total = Math.Max(1,gathered.Total), gather = Math.Max(0,gathered.Gathered);
                if (gather >= total) continue;
                // Floor of the gathered share of pieces: 3 pieces with 1 of 2 gathered gives 3*1/2
                // = 1.
                long blockedPieces = (long)owner.Pieces * gather / total;
                // Mode 0 blocks until fully gathered. Mode 1 keeps pieces at or above
                // blockedPieces, and modes 2 and 4 only the piece equal to it. Mode 3 keeps piece
                // -1 only before any gathering and the others like mode 1 once gathering starts.
                // Unknown modes never block.
                bool appears = owner.Mode switch
                {
                    0 => true,
                    1 => s.Piece >= blockedPieces,
                    2 => s.Piece == blockedPieces,
                    3 => s.Piece == -1 ? gather == 0 : gather > 0 && s.Piece >= blockedPieces,
                    4 => s.Piece == blockedPieces,
                    _ => false
                };
                if (!appears) continue;
                blocker = new BlockingSpan((long)MinX+(long)cellX,(long)MinZ+(long)cellZ,s.Low,s.High,owner.Cell,s.Owner,owner.Instance,owner.Mode,s.Piece,owner.Pieces,gather,total);
                return true;
            }
            return false;
        }
    }
}

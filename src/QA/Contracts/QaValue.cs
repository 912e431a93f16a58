/*
 * Immutable tree of JSON-like values with a fixed size budget and a deterministic text encoding.
 * Factories build leaves and containers. Each container derives its depth, node count and
 * estimated encoded size from its children. The private constructor rejects anything past 16
 * levels, 4096 nodes or 262144 bytes, so a tree within budget can only be built bottom-up.
 * Canonical writes a typed, length-prefixed form with object keys sorted ordinally, and
 * Fingerprint hashes that form with SHA-256.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace CallaDex.QA.Contracts
{
    /// JSON-compatible deterministic value. Canonical form is typed/length-delimited.
    public sealed class QaValue
    {
        /// <summary>
        /// This single instance is shared for every null value.
        /// </summary>
        public static QaValue Null { get; } = new QaValue(QaValueKind.Null, null);

        public QaValueKind Kind { get; }
        public int Depth { get; }
        public int NodeCount { get; }
        public int EncodedBytes { get; }
        private readonly object value;

        /// <summary>
        /// Totals are checked as long before the int casts, so oversized sums are rejected before
        /// they are narrowed. Leaves default to depth 1, one node and 32 bytes.
        /// </summary>
        private QaValue(QaValueKind kind, object value, int depth = 1, long nodes = 1, long encodedBytes = 32)
        {
            if (depth > 16 || nodes > 4096 || encodedBytes > 262144)
                throw new ArgumentException("Argument structure exceeds the contract budget.");
            Kind = kind; this.value = value; Depth = depth; NodeCount = (int)nodes; EncodedBytes = (int)encodedBytes;
        }

        public static QaValue Boolean(bool value) => new(QaValueKind.Boolean, value);
        public static QaValue Integer(long value) => new(QaValueKind.Integer, value);
        public static QaValue Number(double value)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
                throw new ArgumentOutOfRangeException(nameof(value));
            return new(QaValueKind.Number, value);
        }
        public static QaValue Text(string value)
        {
            if (value is null || Encoding.UTF8.GetByteCount(value) > 4096)
                throw new ArgumentException("Invalid/oversized string.");
            // The loop walks UTF-16 units: a high surrogate followed by a low one is skipped as a
            // pair through ++i, and any other surrogate throws. For example, an emoji passes, but
            // a lone low surrogate fails.
            for (var i = 0; i < value.Length; i++)
            {
                if (char.IsSurrogate(value[i]))
                {
                    if (char.IsHighSurrogate(value[i]) && i + 1 < value.Length && char.IsLowSurrogate(value[++i]))
                        continue;
                    throw new ArgumentException("Unpaired UTF-16 surrogate.");
                }
            }
            // The size estimate is the UTF-8 length plus 32 bytes of overhead.
            return new(QaValueKind.String, value, 1, 1, Encoding.UTF8.GetByteCount(value) + 32L);
        }
        public static QaValue Map(IEnumerable<KeyValuePair<string, QaValue>> fields)
        {
            var frozen = QaContract.FreezeMap(fields);
            // Depth is one more than the deepest child, or 1 when empty. For example, an object
            // with key "k" holding the one-byte string "a" has depth 2 and 2 nodes. Its size is 32
            // + (33 + 1 + 32) = 98.
            return new(QaValueKind.Object, frozen,
                       1 + (frozen.Count == 0 ? 0 : frozen.Values.Max(v => v.Depth)),
                       1 + frozen.Values.Sum(v => (long)v.NodeCount),
                       32L
                       + frozen.Sum(p => (long)p.Value.EncodedBytes + p.Key.Length + 32L));
        }
        public static QaValue List(IEnumerable<QaValue> items)
        {
            var frozen = QaContract.Freeze(items);
            return new(QaValueKind.Array, frozen,
                       1 + (frozen.Count == 0 ? 0 : frozen.Max(v => v.Depth)),
                       1 + frozen.Sum(v => (long)v.NodeCount),
                       32L + frozen.Sum(v => (long)v.EncodedBytes));
        }

        /// <summary>
        /// A kind mismatch throws InvalidOperationException instead of converting the value.
        /// </summary>
        private T Read<T>(QaValueKind expected)
        {
            if (Kind != expected) throw new InvalidOperationException("Wrong argument kind.");
            return (T)value;
        }
        public bool AsBoolean => Read<bool>(QaValueKind.Boolean);
        public long AsInteger => Read<long>(QaValueKind.Integer);
        /// <summary>
        /// AsNumber also accepts Integer values and widens them to double.
        /// </summary>
        public double AsNumber => Kind == QaValueKind.Integer ? AsInteger : Read<double>(QaValueKind.Number);
        public string AsString => Read<string>(QaValueKind.String);
        public IReadOnlyDictionary<string, QaValue> AsObject => Read<IReadOnlyDictionary<string, QaValue>>(QaValueKind.Object);
        public IReadOnlyList<QaValue> AsArray => Read<IReadOnlyList<QaValue>>(QaValueKind.Array);

        public static bool TryUInt64(string text, out ulong value)
        {
            value = 0;
            // Only plain decimal digits are accepted, with no sign or spaces, no leading zero
            // except "0" itself, and at most 20 characters. ulong.TryParse then rejects 20-digit
            // values above ulong.MaxValue, such as 18446744073709551616.
            if (string.IsNullOrEmpty(text) || text.Length > 20 || text.Length > 1 && text[0] == '0') return false;
            foreach (var c in text) if (c is < '0' or > '9') return false;
            return ulong.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out value);
        }

        public string Canonical()
        {
            var b = new StringBuilder();
            WriteCanonical(b);
            return b.ToString();
        }
        private void WriteCanonical(StringBuilder b)
        {
            switch (Kind)
            {
                case QaValueKind.Null: b.Append('z'); break;
                case QaValueKind.Boolean: b.Append(AsBoolean ? "b1" : "b0"); break;
                // Integers end with ';' so that the digits cannot run into the next token.
                case QaValueKind.Integer: b.Append('i').Append(AsInteger.ToString(CultureInfo.InvariantCulture)).Append(';'); break;
                case QaValueKind.Number:
                    // Numbers are written as their raw IEEE bit pattern in 16 hex digits, so
                    // nothing is rounded and -0.0 encodes differently from 0.0.
                    b.Append('n').Append(((ulong)BitConverter.DoubleToInt64Bits(AsNumber))
                        .ToString("x16", CultureInfo.InvariantCulture));
                    break;
                case QaValueKind.String: WriteString(b, AsString); break;
                case QaValueKind.Object:
                    b.Append('o').Append(AsObject.Count.ToString(CultureInfo.InvariantCulture)).Append('{');
                    // Keys are sorted ordinally, so the order in which the map was built does not
                    // change the output.
                    foreach (var pair in AsObject.OrderBy(p => p.Key, StringComparer.Ordinal))
                    { WriteString(b, pair.Key); pair.Value.WriteCanonical(b); }
                    b.Append('}');
                    break;
                case QaValueKind.Array:
                    b.Append('a').Append(AsArray.Count.ToString(CultureInfo.InvariantCulture)).Append('[');
                    foreach (var item in AsArray) item.WriteCanonical(b);
                    b.Append(']');
                    break;
            }
        }
        /// <summary>
        /// The length prefix counts UTF-8 bytes, not characters; for example, "é" is written as
        /// s2:é.
        /// </summary>
        private static void WriteString(StringBuilder b, string s)
        {
            b.Append('s').Append(Encoding.UTF8.GetByteCount(s).ToString(CultureInfo.InvariantCulture))
                .Append(':').Append(s);
        }
        public string Fingerprint()
        {
            // The hash covers the UTF-8 bytes of the canonical string, and the result is 64
            // lowercase hex characters.
            using var sha = SHA256.Create();
            return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(Canonical()))
                .Select(v => v.ToString("x2", CultureInfo.InvariantCulture)));
        }
    }
}

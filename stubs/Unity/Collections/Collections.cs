// Stand-in for Unity's Collections package: Allocator, NativeArray<T> over a managed array, and FixedString*Bytes text values of bounded UTF-8 size.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Unity.Collections
{
    public enum Allocator
    {
        Invalid = 0,
        None = 1,
        Temp = 2,
        TempJob = 3,
        Persistent = 4
    }

    public enum NativeArrayOptions
    {
        UninitializedMemory = 0,
        ClearMemory = 1
    }

    public struct NativeArray<T> : IDisposable, IEnumerable<T>, IEquatable<NativeArray<T>> where T : struct
    {
        private T[] items;

        /// <summary>
        /// Both the allocator and the options are ignored here, so the data lives in a managed
        /// array that is always zeroed. Unity instead allocates native memory and leaves it
        /// uninitialized when UninitializedMemory is passed.
        /// </summary>
        public NativeArray(int length, Allocator allocator, NativeArrayOptions options = NativeArrayOptions.ClearMemory)
        {
            if (length < 0) throw new ArgumentOutOfRangeException(nameof(length));
            items = new T[length];
        }

        public NativeArray(T[] array, Allocator allocator)
        {
            if (array == null) throw new ArgumentNullException(nameof(array));
            items = (T[])array.Clone();
        }

        public int Length => items != null ? items.Length : 0;

        public T this[int index]
        {
            get => items[index];
            set => items[index] = value;
        }

        /// <summary>
        /// Dispose here only drops the array reference, so indexing afterwards throws
        /// NullReferenceException. Unity's safety checks throw ObjectDisposedException for a
        /// deallocated array.
        /// </summary>
        public void Dispose() => items = null;

        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)(items ?? Array.Empty<T>())).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public bool Equals(NativeArray<T> other) => ReferenceEquals(items, other.items);
        public override bool Equals(object obj) => obj is NativeArray<T> other && Equals(other);
        public override int GetHashCode() => items != null ? items.GetHashCode() : 0;
    }

    public enum CopyError
    {
        None,
        Truncation
    }

    internal static class FixedStringText
    {
        // Cuts text to at most capacity UTF-8 bytes without splitting a character, as the fixed strings truncate.
        public static string Fit(string text, int capacity)
        {
            if (string.IsNullOrEmpty(text)) return string.Empty;
            if (Encoding.UTF8.GetByteCount(text) <= capacity) return text;
            var builder = new StringBuilder();
            int used = 0;
            for (int i = 0; i < text.Length; i++)
            {
                int width = char.IsHighSurrogate(text[i]) && i + 1 < text.Length ? 2 : 1;
                int bytes = Encoding.UTF8.GetByteCount(text.Substring(i, width));
                if (used + bytes > capacity) break;
                builder.Append(text, i, width);
                used += bytes;
                i += width - 1;
            }
            return builder.ToString();
        }
    }

    public struct FixedString32Bytes : IEquatable<FixedString32Bytes>, IComparable<FixedString32Bytes>
    {
        public const int UTF8MaxLengthInBytes = 29;
        private string text;

        public FixedString32Bytes(string source)
        {
            // Text that is too long is cut silently here, and the implicit conversion below does
            // the same. Unity's constructor throws ArgumentException when the source exceeds the
            // capacity.
            text = FixedStringText.Fit(source, UTF8MaxLengthInBytes);
        }

        public string Value => text ?? string.Empty;
        public int Length => Encoding.UTF8.GetByteCount(Value);

        public static implicit operator FixedString32Bytes(string source) => new FixedString32Bytes(source);
        public bool Equals(FixedString32Bytes other) => Value == other.Value;
        public override bool Equals(object obj) => obj is FixedString32Bytes other && Equals(other);
        public override int GetHashCode() => Value.GetHashCode();
        public int CompareTo(FixedString32Bytes other) => string.CompareOrdinal(Value, other.Value);

        public override string ToString() => Value;
    }

    public struct FixedString64Bytes : IEquatable<FixedString64Bytes>, IComparable<FixedString64Bytes>
    {
        public const int UTF8MaxLengthInBytes = 61;
        private string text;

        public FixedString64Bytes(string source)
        {
            text = FixedStringText.Fit(source, UTF8MaxLengthInBytes);
        }

        public string Value => text ?? string.Empty;

        public bool Equals(FixedString64Bytes other) => Value == other.Value;
        public override bool Equals(object obj) => obj is FixedString64Bytes other && Equals(other);
        public override int GetHashCode() => Value.GetHashCode();
        public int CompareTo(FixedString64Bytes other) => string.CompareOrdinal(Value, other.Value);

        public override string ToString() => Value;
    }

    public struct FixedString128Bytes : IEquatable<FixedString128Bytes>, IComparable<FixedString128Bytes>
    {
        public const int UTF8MaxLengthInBytes = 125;
        private string text;

        public FixedString128Bytes(string source)
        {
            text = FixedStringText.Fit(source, UTF8MaxLengthInBytes);
        }

        public string Value => text ?? string.Empty;

        public bool Equals(FixedString128Bytes other) => Value == other.Value;
        public override bool Equals(object obj) => obj is FixedString128Bytes other && Equals(other);
        public override int GetHashCode() => Value.GetHashCode();
        public int CompareTo(FixedString128Bytes other) => string.CompareOrdinal(Value, other.Value);

        /// <summary>Copies as much of the text as fits; reports Truncation when some was cut.</summary>
        public CopyError CopyFrom(string source)
        {
            text = FixedStringText.Fit(source, UTF8MaxLengthInBytes);
            return text.Length == (source ?? string.Empty).Length ? CopyError.None : CopyError.Truncation;
        }

        public override string ToString() => Value;
    }

    public struct FixedString512Bytes : IEquatable<FixedString512Bytes>, IComparable<FixedString512Bytes>
    {
        public const int UTF8MaxLengthInBytes = 509;
        private string text;

        public FixedString512Bytes(string source)
        {
            text = FixedStringText.Fit(source, UTF8MaxLengthInBytes);
        }

        public string Value => text ?? string.Empty;

        public bool Equals(FixedString512Bytes other) => Value == other.Value;
        public override bool Equals(object obj) => obj is FixedString512Bytes other && Equals(other);
        public override int GetHashCode() => Value.GetHashCode();
        public int CompareTo(FixedString512Bytes other) => string.CompareOrdinal(Value, other.Value);

        public override string ToString() => Value;
    }
}

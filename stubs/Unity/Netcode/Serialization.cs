// Stand-in for Netcode's serialization: FastBufferWriter/FastBufferReader over a growable byte buffer and BufferSerializer for INetworkSerializable.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using Unity.Collections;
using UnityEngine;

namespace Unity.Netcode
{
    public interface INetworkSerializable
    {
        void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter;
    }

    public interface INetworkSerializeByMemcpy
    {
    }

    public interface IReaderWriter
    {
        bool IsReader { get; }
        FastBufferReader GetFastBufferReader();
        FastBufferWriter GetFastBufferWriter();
    }

    internal sealed class ByteBuffer
    {
        public byte[] Data;
        public int Length;
        public int Position;
        public int MaxCapacity;
        public bool Disposed;
    }

    public struct FastBufferWriter : IDisposable
    {
        public struct ForPrimitives { }
        public struct ForEnums { }
        public struct ForStructs { }
        public struct ForNetworkSerializable { }

        private ByteBuffer buffer;

        /// <summary>
        /// The allocator argument is ignored and the bytes sit in a managed array. Netcode
        /// allocates native memory with that allocator, which Dispose then frees; here Dispose only
        /// sets a flag.
        /// </summary>
        public FastBufferWriter(int size, Allocator allocator, int maxSize = -1)
        {
            buffer = new ByteBuffer
            {
                Data = new byte[Math.Max(0, size)],
                MaxCapacity = maxSize < size ? Math.Max(0, size) : maxSize
            };
        }

        public bool IsInitialized => buffer != null && !buffer.Disposed;
        public int Length => Math.Max(buffer.Length, buffer.Position);

        public void Dispose()
        {
            if (buffer != null) buffer.Disposed = true;
        }

        public bool TryBeginWrite(int bytes)
        {
            int needed = buffer.Position + bytes;
            if (needed <= buffer.Data.Length) return true;
            if (needed > buffer.MaxCapacity) return false;
            int grown = Math.Max(needed, Math.Min(buffer.MaxCapacity, Math.Max(16, buffer.Data.Length * 2)));
            Array.Resize(ref buffer.Data, grown);
            return true;
        }

        public byte[] ToArray()
        {
            var copy = new byte[Length];
            Array.Copy(buffer.Data, copy, copy.Length);
            return copy;
        }

        internal void WriteRaw(ReadOnlySpan<byte> bytes)
        {
            if (!IsInitialized) throw new ObjectDisposedException(nameof(FastBufferWriter));
            if (!TryBeginWrite(bytes.Length))
                throw new OverflowException("Writing past the end of the buffer");
            bytes.CopyTo(new Span<byte>(buffer.Data, buffer.Position, bytes.Length));
            buffer.Position += bytes.Length;
            if (buffer.Position > buffer.Length) buffer.Length = buffer.Position;
        }

        internal void WriteUnmanaged<T>(T value) where T : unmanaged
        {
            WriteRaw(MemoryMarshal.AsBytes(MemoryMarshal.CreateReadOnlySpan(ref value, 1)));
        }

        internal void WriteUnmanagedArray<T>(T[] value) where T : unmanaged
        {
            WriteUnmanaged(value.Length);
            WriteRaw(MemoryMarshal.AsBytes(new ReadOnlySpan<T>(value)));
        }

        public void WriteValueSafe<T>(in T value, ForPrimitives unused = default) where T : unmanaged, IComparable, IConvertible, IComparable<T>, IEquatable<T> => WriteUnmanaged(value);
        public void WriteValueSafe<T>(T[] value, ForPrimitives unused = default) where T : unmanaged, IComparable, IConvertible, IComparable<T>, IEquatable<T> => WriteUnmanagedArray(value);

        /// <summary>
        /// oneByteChars is ignored: this stub writes an int byte count followed by the UTF-8 bytes.
        /// Netcode writes the character count followed by one byte per character when oneByteChars
        /// is set, or two bytes otherwise, so the two byte layouts differ.
        /// </summary>
        public void WriteValueSafe(string s, bool oneByteChars = false)
        {
            var bytes = Encoding.UTF8.GetBytes(s ?? string.Empty);
            WriteUnmanaged(bytes.Length);
            WriteRaw(bytes);
        }
    }

    public struct FastBufferReader : IDisposable
    {
        private ByteBuffer buffer;

        /// <summary>
        /// copyAllocator is ignored; the chosen span of the buffer is always copied into a new
        /// managed array.
        /// </summary>
        public FastBufferReader(byte[] buffer, Allocator copyAllocator, int length = -1, int offset = 0)
        {
            if (length < 0) length = buffer.Length - offset;
            var data = new byte[length];
            Array.Copy(buffer, offset, data, 0, length);
            this.buffer = new ByteBuffer { Data = data, Length = length, MaxCapacity = length };
        }

        public bool IsInitialized => buffer != null && !buffer.Disposed;

        public void Dispose()
        {
            if (buffer != null) buffer.Disposed = true;
        }

        public bool TryBeginRead(int bytes) => buffer.Position + bytes <= buffer.Length;

        internal ReadOnlySpan<byte> ReadRaw(int count)
        {
            if (!IsInitialized) throw new ObjectDisposedException(nameof(FastBufferReader));
            if (count < 0 || !TryBeginRead(count))
                throw new OverflowException("Reading past the end of the buffer");
            var span = new ReadOnlySpan<byte>(buffer.Data, buffer.Position, count);
            buffer.Position += count;
            return span;
        }

        internal T ReadUnmanaged<T>() where T : unmanaged
        {
            return MemoryMarshal.Read<T>(ReadRaw(Marshal.SizeOf<T>()));
        }

        internal T[] ReadUnmanagedArray<T>() where T : unmanaged
        {
            int count = ReadUnmanaged<int>();
            if (count < 0) throw new OverflowException("Negative array length");
            var result = new T[count];
            ReadRaw(count * Marshal.SizeOf<T>()).CopyTo(MemoryMarshal.AsBytes(new Span<T>(result)));
            return result;
        }

        public void ReadValueSafe<T>(out T value, FastBufferWriter.ForPrimitives unused = default) where T : unmanaged, IComparable, IConvertible, IComparable<T>, IEquatable<T> => value = ReadUnmanaged<T>();
        public void ReadValueSafe<T>(out T[] value, FastBufferWriter.ForPrimitives unused = default) where T : unmanaged, IComparable, IConvertible, IComparable<T>, IEquatable<T> => value = ReadUnmanagedArray<T>();

        public void ReadValueSafe(out string s, bool oneByteChars = false)
        {
            int count = ReadUnmanaged<int>();
            s = Encoding.UTF8.GetString(ReadRaw(count));
        }
    }

    /// <summary>Reads or writes each value in the order the struct names them, as the one serializer both ways.</summary>
    public struct BufferSerializer<TReaderWriter> where TReaderWriter : IReaderWriter
    {
        private TReaderWriter implementation;

        public bool IsReader => implementation.IsReader;
        public FastBufferReader GetFastBufferReader() => implementation.GetFastBufferReader();
        public FastBufferWriter GetFastBufferWriter() => implementation.GetFastBufferWriter();

        private void Unmanaged<T>(ref T value) where T : unmanaged
        {
            if (IsReader) value = GetFastBufferReader().ReadUnmanaged<T>();
            else GetFastBufferWriter().WriteUnmanaged(value);
        }

        private void UnmanagedArray<T>(ref T[] value) where T : unmanaged
        {
            if (IsReader) value = GetFastBufferReader().ReadUnmanagedArray<T>();
            else GetFastBufferWriter().WriteUnmanagedArray(value ?? Array.Empty<T>());
        }

        public void SerializeValue<T>(ref T value, FastBufferWriter.ForPrimitives unused = default) where T : unmanaged, IComparable, IConvertible, IComparable<T>, IEquatable<T> => Unmanaged(ref value);
        public void SerializeValue<T>(ref T[] value, FastBufferWriter.ForPrimitives unused = default) where T : unmanaged, IComparable, IConvertible, IComparable<T>, IEquatable<T> => UnmanagedArray(ref value);
        public void SerializeValue<T>(ref T value, FastBufferWriter.ForEnums unused = default) where T : unmanaged, Enum => Unmanaged(ref value);
        public void SerializeValue<T>(ref T[] value, FastBufferWriter.ForEnums unused = default) where T : unmanaged, Enum => UnmanagedArray(ref value);
        public void SerializeValue<T>(ref T value, FastBufferWriter.ForStructs unused = default) where T : unmanaged, INetworkSerializeByMemcpy => Unmanaged(ref value);
        public void SerializeValue<T>(ref T[] value, FastBufferWriter.ForStructs unused = default) where T : unmanaged, INetworkSerializeByMemcpy => UnmanagedArray(ref value);

        public void SerializeValue<T>(ref T value, FastBufferWriter.ForNetworkSerializable unused = default) where T : INetworkSerializable, new()
        {
            if (IsReader)
            {
                value = new T();
            }
            value.NetworkSerialize(this);
        }

        public void SerializeValue<T>(ref T[] value, FastBufferWriter.ForNetworkSerializable unused = default) where T : INetworkSerializable, new()
        {
            int count = value != null ? value.Length : 0;
            Unmanaged(ref count);
            if (IsReader) value = new T[count];
            for (int i = 0; i < count; i++) SerializeValue(ref value[i], default(FastBufferWriter.ForNetworkSerializable));
        }

        public void SerializeValue(ref string s, bool oneByteChars = false)
        {
            if (IsReader) GetFastBufferReader().ReadValueSafe(out s, oneByteChars);
            else GetFastBufferWriter().WriteValueSafe(s, oneByteChars);
        }

        public void SerializeValue(ref Vector2 value) => Unmanaged(ref value);
        public void SerializeValue(ref Vector3 value) => Unmanaged(ref value);
        public void SerializeValue(ref Vector4 value) => Unmanaged(ref value);
        public void SerializeValue(ref Quaternion value) => Unmanaged(ref value);
        public void SerializeValue(ref Color value) => Unmanaged(ref value);
        public void SerializeValue(ref Vector2[] value) => UnmanagedArray(ref value);
        public void SerializeValue(ref Vector3[] value) => UnmanagedArray(ref value);

        public void SerializeValue(ref FixedString32Bytes value) { var s = value.Value; SerializeValue(ref s); value = new FixedString32Bytes(s); }
        public void SerializeValue(ref FixedString64Bytes value) { var s = value.Value; SerializeValue(ref s); value = new FixedString64Bytes(s); }
        public void SerializeValue(ref FixedString128Bytes value) { var s = value.Value; SerializeValue(ref s); value = new FixedString128Bytes(s); }
        public void SerializeValue(ref FixedString512Bytes value) { var s = value.Value; SerializeValue(ref s); value = new FixedString512Bytes(s); }
    }
}

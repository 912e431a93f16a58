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
        bool IsWriter { get; }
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
        public struct ForFixedStrings { }

        private ByteBuffer buffer;

        public FastBufferWriter(int size, Allocator allocator, int maxSize = -1)
        {
            buffer = new ByteBuffer
            {
                Data = new byte[Math.Max(0, size)],
                MaxCapacity = maxSize < size ? Math.Max(0, size) : maxSize
            };
        }

        public bool IsInitialized => buffer != null && !buffer.Disposed;
        public int Position { get => buffer.Position; set => buffer.Position = value; }
        public int Length => Math.Max(buffer.Length, buffer.Position);
        public int Capacity => buffer.Data.Length;
        public int MaxCapacity => buffer.MaxCapacity;

        public void Dispose()
        {
            if (buffer != null) buffer.Disposed = true;
        }

        public void Seek(int where) => buffer.Position = Math.Max(0, Math.Min(where, Length));
        public void Truncate(int where = -1)
        {
            if (where < 0) where = buffer.Position;
            buffer.Length = Math.Min(buffer.Length, where);
            if (buffer.Position > where) buffer.Position = where;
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

        public bool TryBeginWriteValue<T>(in T value) where T : unmanaged => TryBeginWrite(Marshal.SizeOf<T>());

        public byte[] ToArray()
        {
            var copy = new byte[Length];
            Array.Copy(buffer.Data, copy, copy.Length);
            return copy;
        }

        public void WriteBytesSafe(byte[] value, int size = -1, int offset = 0)
        {
            if (size < 0) size = value.Length - offset;
            WriteRaw(new ReadOnlySpan<byte>(value, offset, size));
        }

        public void WriteByteSafe(byte value) => WriteRaw(new ReadOnlySpan<byte>(new[] { value }));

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
        public void WriteValueSafe<T>(in T value, ForEnums unused = default) where T : unmanaged, Enum => WriteUnmanaged(value);
        public void WriteValueSafe<T>(T[] value, ForEnums unused = default) where T : unmanaged, Enum => WriteUnmanagedArray(value);
        public void WriteValueSafe<T>(in T value, ForStructs unused = default) where T : unmanaged, INetworkSerializeByMemcpy => WriteUnmanaged(value);
        public void WriteValueSafe<T>(T[] value, ForStructs unused = default) where T : unmanaged, INetworkSerializeByMemcpy => WriteUnmanagedArray(value);

        public void WriteValueSafe<T>(in T value, ForNetworkSerializable unused = default) where T : INetworkSerializable
        {
            var copy = value;
            copy.NetworkSerialize(new BufferSerializer<BufferSerializerWriter>(new BufferSerializerWriter(this)));
        }

        public void WriteValueSafe<T>(T[] value, ForNetworkSerializable unused = default) where T : INetworkSerializable
        {
            WriteUnmanaged(value.Length);
            foreach (var item in value) WriteValueSafe(item, default(ForNetworkSerializable));
        }

        public void WriteValueSafe(string s, bool oneByteChars = false)
        {
            var bytes = Encoding.UTF8.GetBytes(s ?? string.Empty);
            WriteUnmanaged(bytes.Length);
            WriteRaw(bytes);
        }

        public void WriteValueSafe(in Vector2 value) => WriteUnmanaged(value);
        public void WriteValueSafe(in Vector3 value) => WriteUnmanaged(value);
        public void WriteValueSafe(in Vector4 value) => WriteUnmanaged(value);
        public void WriteValueSafe(in Quaternion value) => WriteUnmanaged(value);
        public void WriteValueSafe(in Color value) => WriteUnmanaged(value);
        public void WriteValueSafe(in FixedString32Bytes value) => WriteValueSafe(value.Value);
        public void WriteValueSafe(in FixedString64Bytes value) => WriteValueSafe(value.Value);
        public void WriteValueSafe(in FixedString128Bytes value) => WriteValueSafe(value.Value);
        public void WriteValueSafe(in FixedString512Bytes value) => WriteValueSafe(value.Value);
    }

    public struct FastBufferReader : IDisposable
    {
        private ByteBuffer buffer;

        public FastBufferReader(byte[] buffer, Allocator copyAllocator, int length = -1, int offset = 0)
        {
            if (length < 0) length = buffer.Length - offset;
            var data = new byte[length];
            Array.Copy(buffer, offset, data, 0, length);
            this.buffer = new ByteBuffer { Data = data, Length = length, MaxCapacity = length };
        }

        public FastBufferReader(FastBufferWriter writer, Allocator copyAllocator, int length = -1, int offset = 0)
            : this(writer.ToArray(), copyAllocator, length, offset)
        {
        }

        public FastBufferReader(FastBufferReader reader, Allocator copyAllocator, int length = -1, int offset = 0)
            : this(reader.ToArray(), copyAllocator, length, offset)
        {
        }

        public bool IsInitialized => buffer != null && !buffer.Disposed;
        public int Position => buffer.Position;
        public int Length => buffer.Length;

        public void Dispose()
        {
            if (buffer != null) buffer.Disposed = true;
        }

        public void Seek(int where) => buffer.Position = Math.Max(0, Math.Min(where, buffer.Length));
        public bool TryBeginRead(int bytes) => buffer.Position + bytes <= buffer.Length;
        public bool TryBeginReadValue<T>(in T value) where T : unmanaged => TryBeginRead(Marshal.SizeOf<T>());

        public byte[] ToArray()
        {
            var copy = new byte[buffer.Length];
            Array.Copy(buffer.Data, copy, copy.Length);
            return copy;
        }

        public void ReadBytesSafe(ref byte[] value, int size, int offset = 0)
        {
            ReadRaw(size).CopyTo(new Span<byte>(value, offset, size));
        }

        public void ReadByteSafe(out byte value) => value = ReadRaw(1)[0];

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
        public void ReadValueSafe<T>(out T value, FastBufferWriter.ForEnums unused = default) where T : unmanaged, Enum => value = ReadUnmanaged<T>();
        public void ReadValueSafe<T>(out T[] value, FastBufferWriter.ForEnums unused = default) where T : unmanaged, Enum => value = ReadUnmanagedArray<T>();
        public void ReadValueSafe<T>(out T value, FastBufferWriter.ForStructs unused = default) where T : unmanaged, INetworkSerializeByMemcpy => value = ReadUnmanaged<T>();
        public void ReadValueSafe<T>(out T[] value, FastBufferWriter.ForStructs unused = default) where T : unmanaged, INetworkSerializeByMemcpy => value = ReadUnmanagedArray<T>();

        public void ReadValueSafe<T>(out T value, FastBufferWriter.ForNetworkSerializable unused = default) where T : INetworkSerializable, new()
        {
            value = new T();
            value.NetworkSerialize(new BufferSerializer<BufferSerializerReader>(new BufferSerializerReader(this)));
        }

        public void ReadValueSafe<T>(out T[] value, FastBufferWriter.ForNetworkSerializable unused = default) where T : INetworkSerializable, new()
        {
            int count = ReadUnmanaged<int>();
            value = new T[count];
            for (int i = 0; i < count; i++) ReadValueSafe(out value[i], default(FastBufferWriter.ForNetworkSerializable));
        }

        public void ReadValueSafe(out string s, bool oneByteChars = false)
        {
            int count = ReadUnmanaged<int>();
            s = Encoding.UTF8.GetString(ReadRaw(count));
        }

        public void ReadValueSafe(out Vector2 value) => value = ReadUnmanaged<Vector2>();
        public void ReadValueSafe(out Vector3 value) => value = ReadUnmanaged<Vector3>();
        public void ReadValueSafe(out Vector4 value) => value = ReadUnmanaged<Vector4>();
        public void ReadValueSafe(out Quaternion value) => value = ReadUnmanaged<Quaternion>();
        public void ReadValueSafe(out Color value) => value = ReadUnmanaged<Color>();
        public void ReadValueSafe(out FixedString32Bytes value) { ReadValueSafe(out string s); value = new FixedString32Bytes(s); }
        public void ReadValueSafe(out FixedString64Bytes value) { ReadValueSafe(out string s); value = new FixedString64Bytes(s); }
        public void ReadValueSafe(out FixedString128Bytes value) { ReadValueSafe(out string s); value = new FixedString128Bytes(s); }
        public void ReadValueSafe(out FixedString512Bytes value) { ReadValueSafe(out string s); value = new FixedString512Bytes(s); }
    }

    public struct BufferSerializerWriter : IReaderWriter
    {
        private FastBufferWriter writer;
        public BufferSerializerWriter(FastBufferWriter writer) { this.writer = writer; }
        public bool IsReader => false;
        public bool IsWriter => true;
        public FastBufferReader GetFastBufferReader() => throw new InvalidOperationException("Cannot retrieve a FastBufferReader from a serializer where IsReader = false");
        public FastBufferWriter GetFastBufferWriter() => writer;
    }

    public struct BufferSerializerReader : IReaderWriter
    {
        private FastBufferReader reader;
        public BufferSerializerReader(FastBufferReader reader) { this.reader = reader; }
        public bool IsReader => true;
        public bool IsWriter => false;
        public FastBufferReader GetFastBufferReader() => reader;
        public FastBufferWriter GetFastBufferWriter() => throw new InvalidOperationException("Cannot retrieve a FastBufferWriter from a serializer where IsWriter = false");
    }

    /// <summary>Reads or writes each value in the order the struct names them, as the one serializer both ways.</summary>
    public struct BufferSerializer<TReaderWriter> where TReaderWriter : IReaderWriter
    {
        private TReaderWriter implementation;

        public BufferSerializer(TReaderWriter implementation) { this.implementation = implementation; }

        public bool IsReader => implementation.IsReader;
        public bool IsWriter => implementation.IsWriter;
        public FastBufferReader GetFastBufferReader() => implementation.GetFastBufferReader();
        public FastBufferWriter GetFastBufferWriter() => implementation.GetFastBufferWriter();

        public bool PreCheck(int amount) => IsReader ? GetFastBufferReader().TryBeginRead(amount) : GetFastBufferWriter().TryBeginWrite(amount);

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

        public void SerializeValueSafe<T>(ref T value, FastBufferWriter.ForPrimitives unused = default) where T : unmanaged, IComparable, IConvertible, IComparable<T>, IEquatable<T> => Unmanaged(ref value);
        public void SerializeValueSafe<T>(ref T value, FastBufferWriter.ForEnums unused = default) where T : unmanaged, Enum => Unmanaged(ref value);
        public void SerializeValueSafe(ref string s, bool oneByteChars = false) => SerializeValue(ref s, oneByteChars);
    }
}

// Stand-in for Netcode's NetworkVariable<T> and NetworkList<T>: one value shared by every manager in the process, raising the change events when it changes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Unity.Netcode
{
    public enum NetworkVariableReadPermission
    {
        Everyone,
        Owner
    }

    public enum NetworkVariableWritePermission
    {
        Server,
        Owner
    }

    public abstract class NetworkVariableBase : IDisposable
    {
        public const NetworkVariableReadPermission DefaultReadPerm = NetworkVariableReadPermission.Everyone;
        public const NetworkVariableWritePermission DefaultWritePerm = NetworkVariableWritePermission.Server;

        private bool isDirty;

        protected NetworkVariableBase(
            NetworkVariableReadPermission readPerm = DefaultReadPerm,
            NetworkVariableWritePermission writePerm = DefaultWritePerm)
        {
            ReadPerm = readPerm;
            WritePerm = writePerm;
        }

        public string Name { get; internal set; }
        public NetworkVariableReadPermission ReadPerm { get; }
        public NetworkVariableWritePermission WritePerm { get; }
        internal NetworkBehaviour Behaviour { get; set; }

        public void Initialize(NetworkBehaviour networkBehaviour)
        {
            Behaviour = networkBehaviour;
        }

        public virtual void SetDirty(bool isDirty) => this.isDirty = isDirty;

        public virtual void Dispose()
        {
        }
    }

    public class NetworkVariable<T> : NetworkVariableBase
    {
        public delegate void OnValueChangedDelegate(T previousValue, T newValue);

        public OnValueChangedDelegate OnValueChanged;

        private T internalValue;
        private T previousValue;

        public NetworkVariable(
            T value = default,
            NetworkVariableReadPermission readPerm = DefaultReadPerm,
            NetworkVariableWritePermission writePerm = DefaultWritePerm)
            : base(readPerm, writePerm)
        {
            internalValue = value;
            previousValue = value;
        }

        public virtual T Value
        {
            get => internalValue;
            // This setter checks no write permission, so any caller can change the value, whereas
            // Netcode rejects a write from a client without write permission.
            set
            {
                if (EqualityComparer<T>.Default.Equals(internalValue, value)) return;
                Set(value);
            }
        }

        private void Set(T value)
        {
            var before = internalValue;
            internalValue = value;
            previousValue = before;
            SetDirty(true);
            OnValueChanged?.Invoke(before, internalValue);
            previousValue = internalValue;
        }

        public override void Dispose()
        {
            OnValueChanged = null;
            base.Dispose();
        }

        public override string ToString() => internalValue?.ToString() ?? string.Empty;
    }

    public struct NetworkListEvent<T>
    {
        public enum EventType : byte
        {
            Add,
            Insert,
            Remove,
            RemoveAt,
            Value,
            Clear,
            Full
        }

        public EventType Type;
        public T Value;
        public T PreviousValue;
        public int Index;
    }

    public class NetworkList<T> : NetworkVariableBase, IList<T>, IReadOnlyList<T>
    {
        public delegate void OnListChangedDelegate(NetworkListEvent<T> changeEvent);

        public event OnListChangedDelegate OnListChanged;

        private readonly List<T> list = new List<T>();

        /// <summary>
        /// Only a parameterless constructor exists here, so a list always starts empty with the
        /// default permissions; Netcode's constructor also takes initial values and permissions.
        /// </summary>
        public NetworkList() : base()
        {
        }

        public int Count => list.Count;
        public bool IsReadOnly => false;

        public T this[int index]
        {
            get => list[index];
            set
            {
                var before = list[index];
                list[index] = value;
                if (EqualityComparer<T>.Default.Equals(before, value)) return;
                Raise(NetworkListEvent<T>.EventType.Value, index, value, before);
            }
        }

        public void Add(T item)
        {
            list.Add(item);
            Raise(NetworkListEvent<T>.EventType.Add, list.Count - 1, item, default);
        }

        public void Insert(int index, T item)
        {
            list.Insert(index, item);
            Raise(NetworkListEvent<T>.EventType.Insert, index, item, default);
        }

        public bool Remove(T item)
        {
            int index = list.IndexOf(item);
            if (index < 0) return false;
            list.RemoveAt(index);
            Raise(NetworkListEvent<T>.EventType.Remove, index, item, default);
            return true;
        }

        public void RemoveAt(int index)
        {
            var item = list[index];
            list.RemoveAt(index);
            Raise(NetworkListEvent<T>.EventType.RemoveAt, index, item, default);
        }

        public void Clear()
        {
            list.Clear();
            Raise(NetworkListEvent<T>.EventType.Clear, 0, default, default);
        }

        public bool Contains(T item) => list.Contains(item);
        public int IndexOf(T item) => list.IndexOf(item);
        public void CopyTo(T[] array, int arrayIndex) => list.CopyTo(array, arrayIndex);
        public List<T>.Enumerator GetEnumerator() => list.GetEnumerator();
        IEnumerator<T> IEnumerable<T>.GetEnumerator() => list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => list.GetEnumerator();

        private void Raise(NetworkListEvent<T>.EventType type, int index, T value, T previous)
        {
            SetDirty(true);
            OnListChanged?.Invoke(new NetworkListEvent<T> { Type = type, Index = index, Value = value, PreviousValue = previous });
        }

        public override void Dispose()
        {
            OnListChanged = null;
            base.Dispose();
        }
    }
}

using System.Collections.Generic;
using UnityEngine;

namespace CallaDex.Core
{
    /// <summary>
    /// Registry of live components of one type, so lookups need no scene search. Components
    /// register themselves (usually in Awake) and unregister in OnDestroy. Objects holds every
    /// registered component, inactive ones included; Active and the Find methods only those that
    /// are active and enabled (a plain Component: on an active object). Version changes on every
    /// registration change.
    /// </summary>
    public static class SceneObjects<T> where T : Component
    {
        private static readonly List<T> objects = new List<T>();

        public static IReadOnlyList<T> Objects => objects;
        public static int Version { get; private set; }

        public static IEnumerable<T> Active
        {
            get
            {
                // Walks by index over a live list; objects registered meanwhile are visited too and
                // removed ones are skipped.
                for (int i = 0; i < objects.Count; i++)
                {
                    T item = objects[i];
                    if (item != null && IsActive(item)) yield return item;
                }
            }
        }

        private static bool IsActive(T item) => item is Behaviour behaviour
            ? behaviour.isActiveAndEnabled
            : item.gameObject.activeInHierarchy;

        public static void Register(T item)
        {
            if (objects.Contains(item)) return;
            objects.Add(item);
            Version++;
        }

        public static void Unregister(T item)
        {
            if (!objects.Remove(item)) return;
            Version++;
        }

        /// <summary>An active registered instance, or null.</summary>
        public static T FindAny()
        {
            foreach (T item in Active) return item;
            return null;
        }

        /// <summary>The earliest registered active instance, or null.</summary>
        public static T FindFirst() => FindAny();

        /// <summary>Clears the list and fills it with the active instances.</summary>
        public static void CopyActiveTo(List<T> target)
        {
            target.Clear();
            foreach (T item in Active) target.Add(item);
        }
    }
}

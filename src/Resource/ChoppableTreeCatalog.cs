/*
 * Holds the low-poly tree variants and picks one deterministically from a world position.
 */
using System;
using UnityEngine;

namespace CallaDex.Resource
{
    [CreateAssetMenu(menuName = "CallaDex/Choppable Tree Catalog")]
    public sealed class ChoppableTreeCatalog : ScriptableObject
    {
        [Serializable]
        public sealed class Entry
        {
            public string Name;
            public Mesh Canopy;
            public Mesh[] Canopies;
            public Mesh[] Trunks;
            public Mesh[] Offcuts;
            public Material Material;
        }

        public Entry[] Trees;

        /// <summary>
        /// Rounds x and z to centimetres, mixes them with a multiplicative hash (int overflow
        /// wraps) and takes the unsigned remainder. The result is always in 0..Trees.Length-1 and
        /// depends only on position; at the origin the hash stays 0, so variant 0 is chosen.
        /// </summary>
        public int VariantAt(Vector3 position)
        {
            if (Trees == null || Trees.Length == 0)
                return 0;
            var x = Mathf.RoundToInt(position.x * 100f);
            var z = Mathf.RoundToInt(position.z * 100f);
            var hash = x * 73856093 ^ z * 19349663;
            hash = (hash ^ (int)((uint)hash >> 13)) * 1274126177;
            return (int)((uint)hash % (uint)Trees.Length);
        }
    }
}

using System;
using UnityEngine;

namespace CallaDex.Cosmetics
{
    // The one little promise that keeps instanced meshes from leaking: this
    // object's mesh is destroyed when the object is. Cosmetic objects are
    // rebuilt every time a guest changes clothes, so without this every change
    // would pile up another copy of the mesh in memory.
    public sealed class CosmeticOwnedMesh : MonoBehaviour
    {
        [NonSerialized] private Mesh owned;

        /// <summary>
        /// The mesh passed here is destroyed along with this object, so it must not be shared with
        /// other objects.
        /// </summary>
        internal void Own(Mesh mesh)
        {
            owned = mesh;
        }

        private void OnDestroy()
        {
            if (owned == null)
            {
                return;
            }
            // Destroy is deferred and only allowed in play mode; the editor needs
            // DestroyImmediate.
            if (Application.isPlaying)
            {
                Destroy(owned);
            }
            else
            {
                DestroyImmediate(owned);
            }
            owned = null;
        }
    }
}

/*
 * Returns the tree material at a variant index, or the given fallback when the component is
 * disabled, the list is missing, the index is out of range or the slot is empty.
 */
using UnityEngine;

namespace CallaDex.Resource
{
    [DisallowMultipleComponent]
    public sealed class SceneTreePalette : MonoBehaviour
    {
        public Material[] TreeMaterials;

        public Material MaterialFor(int variant, Material fallback)
        {
            return enabled && TreeMaterials != null && variant >= 0 &&
                variant < TreeMaterials.Length
                    && TreeMaterials[variant] != null
                    ? TreeMaterials[variant] : fallback;
        }
    }
}

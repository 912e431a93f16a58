/*
 * Builds and manages see-through preview objects for placement. Create makes an inactive, unsaved
 * copy of a prefab, or of a fallback object when no prefab is given, and the slab and cylinder
 * helpers build collider-free primitive parts. MakeTranslucent and Tint restyle every renderer
 * under a ghost. All of them share one material that the Material getter creates on first use, and
 * Dispose destroys it along with any ghosts passed in. The renderer list and the property block
 * are reused scratch state, filled again on each call.
 */
using System;
using System.Collections.Generic;
using CallaDex.Core;
using UnityEngine;
using Object = UnityEngine.Object;

namespace CallaDex.Stage
{
    // 설치·해체를 미리 보여 주는 반투명 유령 오브젝트를 만든다.
    public sealed class PlacementGhost
    {
        /// <summary>
        /// Property IDs are looked up once. Tint writes the same color to both names, so it reaches
        /// a shader whichever of the two names it reads.
        /// </summary>
        static readonly int BaseColorId = Shader.PropertyToID("_BaseColor");
        static readonly int LegacyColorId = Shader.PropertyToID("_Color");

        /// <summary>
        /// Scratch buffer that MakeTranslucent and Tint clear and refill. Its contents are only
        /// meaningful during one call.
        /// </summary>
        readonly List<Renderer> renderers = new List<Renderer>();

        /// <summary>
        /// Null until the Material getter first builds it. Dispose destroys it and sets it back to
        /// null, so the next use creates a fresh one.
        /// </summary>
        Material material;
        MaterialPropertyBlock block;

        public GameObject Create(GameObject prefab, string name, Func<GameObject> fallback, Transform owner = null)
        {
            // The fallback is invoked only when prefab is null, so it must be non-null and return
            // an object in that case.
            var ghost = prefab != null ? Object.Instantiate(prefab) : fallback();
            ghost.name = name;
            if (owner != null)
            {
                // Passing false keeps the ghost's local position, rotation and scale, now taken
                // relative to the owner.
                ghost.transform.SetParent(owner, false);
            }
            // The ghost is kept out of saved scenes and starts inactive, so the caller decides
            // when to show it.
            ghost.hideFlags = HideFlags.DontSaveInEditor;
            ghost.SetActive(false);
            return ghost;
        }

        public GameObject CreateSlabRoot(string name)
        {
            var root = new GameObject(name);
            // A single slab of SlabSize is centred on the new root's origin.
            AddSlab(root.transform, Vector3.zero, SlabSize);
            return root;
        }

        public static Vector3 SlabSize => new Vector3(1.8f, 0.02f, 1.8f);

        public static Vector3 MarkSize => new Vector3(0.6f, 0.06f, 0.6f);

        public static float EdgeOffset => 0.7f;

        public void AddSlab(Transform parent, Vector3 localPosition, Vector3 scale)
        {
            AddPrimitive(PrimitiveType.Cube, parent, localPosition, scale);
        }

        public GameObject AddCylinder(
            Transform parent,
            Vector3 localPosition,
            Vector3 scale,
            Material material = null)
        {
            return AddPrimitive(PrimitiveType.Cylinder, parent, localPosition, scale, material);
        }

        private GameObject AddPrimitive(
            PrimitiveType type,
            Transform parent,
            Vector3 localPosition,
            Vector3 scale,
            Material material = null)
        {
            // CreatePrimitive adds a collider and the default material. Both are replaced below so
            // the preview part takes no part in physics or raycasts.
            var part = GameObject.CreatePrimitive(type);
            part.transform.SetParent(parent, false);
            part.transform.localPosition = localPosition;
            part.transform.localScale = scale;
            var renderer = part.GetComponent<Renderer>();
            if (renderer != null)
            {
                // A material passed in overrides the shared ghost material. Otherwise the getter
                // creates the shared one on first use.
                renderer.sharedMaterial = material != null ? material : Material;
            }

            var collider = part.GetComponent<Collider>();
            if (collider != null)
            {
                // Destroy is deferred and is for play mode. In edit mode, DestroyImmediate is
                // needed instead.
                if (Application.isPlaying)
                {
                    Object.Destroy(collider);
                }
                else
                {
                    Object.DestroyImmediate(collider);
                }
            }

            return part;
        }

        // 투명한 재질을 적용한다.
        public void MakeTranslucent(GameObject ghost)
        {
            renderers.Clear();
            // Passing true includes inactive children, which matters because Create returns ghosts
            // deactivated.
            ghost.GetComponentsInChildren<Renderer>(true, renderers);
            foreach (var ghostRenderer in renderers)
            {
                // Every material slot is replaced by the shared ghost material, and the slot count
                // is kept. Mathf.Max gives a renderer with no materials one slot, so it still
                // draws translucent.
                var materials = new Material[Mathf.Max(1, ghostRenderer.sharedMaterials.Length)];
                for (var index = 0; index < materials.Length; index++)
                {
                    materials[index] = Material;
                }
                ghostRenderer.sharedMaterials = materials;
            }
        }

        public void Tint(GameObject ghost, Color color)
        {
            // The block is created once and reused. Reading each renderer's block first keeps that
            // renderer's other per-renderer overrides while only the colors change, and the shared
            // material itself is never modified.
            block ??= new MaterialPropertyBlock();
            renderers.Clear();
            ghost.GetComponentsInChildren<Renderer>(true, renderers);
            foreach (var ghostRenderer in renderers)
            {
                ghostRenderer.GetPropertyBlock(block);
                block.SetColor(BaseColorId, color);
                block.SetColor(LegacyColorId, color);
                ghostRenderer.SetPropertyBlock(block);
            }
        }

        /// <summary>
        /// Wraps the single ghost in an array, so the shared material is destroyed too.
        /// </summary>
        public void Dispose(GameObject ghost) => Dispose(new[] { ghost });

        /// <summary>
        /// With null, only the shared material is destroyed. The material is always destroyed, and
        /// the next Material access builds a new one.
        /// </summary>
        public void Dispose(IEnumerable<GameObject> ghosts = null)
        {
            if (ghosts != null)
            {
                foreach (var ghost in ghosts)
                {
                    DestroyNow(ghost);
                }
            }
            DestroyNow(material);
            material = null;
        }

        static void DestroyNow(UnityEngine.Object target)
        {
            // Unity's overloaded equality also treats an already destroyed object as null, so it
            // is skipped.
            if (target == null)
            {
                return;
            }

            if (Application.isPlaying)
            {
                Object.Destroy(target);
            }
            else
            {
                Object.DestroyImmediate(target);
            }
        }

        /// <summary>
        /// Lazily creates the shared material and sets it up for alpha blending. It uses a
        /// transparent surface, no depth writes, SrcAlpha over OneMinusSrcAlpha blending, the
        /// transparent render queue, and the transparent surface keywords in place of the opaque
        /// one.
        /// </summary>
        Material Material
        {
            get
            {
                if (material != null)
                {
                    return material;
                }

                material = RuntimeMaterialLibrary.Create("RuntimeMaterials/Placement");
                material.name = "PlacementGhost (생성)";
                material.hideFlags = HideFlags.DontSaveInEditor;
                material.SetFloat("_Surface", 1f);
                material.SetFloat("_Blend", 0f);
                material.SetFloat("_ZWrite", 0f);
                material.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
                material.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                material.SetOverrideTag("RenderType", "Transparent");
                material.renderQueue = (int)UnityEngine.Rendering.RenderQueue.Transparent;
                material.DisableKeyword("_SURFACE_TYPE_OPAQUE");
                material.EnableKeyword("_SURFACE_TYPE_TRANSPARENT");
                material.EnableKeyword("_ALPHAPREMULTIPLY_ON");
                return material;
            }
        }
    }
}

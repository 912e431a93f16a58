/*
 * Gives an item a flat halo quad that faces the main camera and is tinted by the item definition's
 * value. Start builds the quad once, and only for values of 40 or more with a material assigned.
 * The tint goes through a property block. LateUpdate then copies the camera's rotation onto the
 * quad while simulation time advances.
 */
using CallaDex.Core;
using CallaDex.Interaction;
using UnityEngine;

namespace CallaDex.Items
{
    public sealed class LootAura : MonoBehaviour
    {
        [SerializeField] private Material auraMaterial;

        private Transform halo;
        private Camera view;
        private MeshRenderer haloRenderer;
        private MaterialPropertyBlock properties;

        /// <summary>
        /// Thresholds on value: below 40 gives 0, 40–69 gives 1, 70–89 gives 2, and 90 or more
        /// gives 3. For example, 75 lands in tier 2.
        /// </summary>
        public static int Tier(int value) => value < 40 ? 0 : value < 70 ? 1 : value < 90 ? 2 : 3;
        public static Color Tint(int value)
        {
            // Tier 1 is blue and tier 2 is red; tiers 0 and 3 both fall through to white.
            switch (Tier(value))
            {
                case 1: return new Color(0.25f, 0.55f, 1f);
                case 2: return new Color(1f, 0.2f, 0.19f);
                default: return Color.white;
            }
        }

        private void Start()
        {
            Item item = GetComponent<Item>();
            // An early return leaves halo null, and LateUpdate tests for that, so these items
            // never get a halo.
            if (item == null || item.Definition == null || Tier(item.Definition.Value) == 0 || auraMaterial == null)
                return;

            GameObject disk = GameObject.CreatePrimitive(PrimitiveType.Quad);
            disk.name = "LootHalo"; disk.layer = 2;
            disk.AddComponent<IgnoreInteractionHighlight>();
            Destroy(disk.GetComponent<Collider>());
            halo = disk.transform; halo.SetParent(transform, false);
            halo.localPosition = new Vector3(0f, 0.25f, 0f);
            halo.localScale = Vector3.one * 1.05f;
            haloRenderer = disk.GetComponent<MeshRenderer>();
            haloRenderer.sharedMaterial = auraMaterial;
            haloRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            haloRenderer.receiveShadows = false;
            // The property block carries _Tint per renderer while every halo keeps the same shared
            // material.
            properties = new MaterialPropertyBlock();
            properties.SetColor("_Tint", Tint(item.Definition.Value));
            haloRenderer.SetPropertyBlock(properties);
        }

        private void LateUpdate()
        {
            if (!SimulationTime.Advancing) return;
            if (halo == null) return;
            // The cached camera is re-fetched whenever it is gone or disabled.
            if (view == null || !view.isActiveAndEnabled) view = Camera.main;
            if (view == null) return;
            halo.rotation = view.transform.rotation;
        }
    }
}

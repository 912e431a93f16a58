/*
 * Draws an item's amount as a small pile. The original renderer stands for the first unit, and up
 * to two child copies of the same mesh stand for the rest. Apply runs on enable and after every
 * OnAmountChanged event: it finds the mesh and renderer lazily, grows the copy list and
 * repositions each copy through PositionCopy. PositionCopy picks a resource layout, a road-tile
 * pile or a tapering spiral by item category. Disabling hides the copies and restores the
 * renderer's captured state.
 */
using System.Collections.Generic;
using UnityEngine;
using CallaDex.Core;
using CallaDex.Interaction;

namespace CallaDex.Items
{
    public sealed class ItemStackVisual : MonoBehaviour
    {
        [SerializeField] private MeshFilter source;
        [Tooltip("자원·도로 타일이 아닌 아이템의 배치 간격. 돌·모래·나무는 ResourceStackLayout 의 바닥 배치를 따르고, 도로 타일은 두께만큼 겹쳐 쌓는다.")]
        [SerializeField] private float spread = 0.55f;
        [SerializeField] private float layerHeight = 0.7f;
        [SerializeField] private float layerTaper = 0.7f;
        [SerializeField] private float randomYaw = 40f;
        [SerializeField] private int maxVisible = 3;

        private readonly List<GameObject> copies = new List<GameObject>();
        private Item item;
        private Renderer originalRenderer;
        /// <summary>
        /// Captured once, the first time Apply finds the renderer, so switching the renderer off
        /// for an amount of zero can be undone later without losing whether it started visible.
        /// </summary>
        private bool originalEnabled;

        private const float RoadTileYaw = 4f;

        private void OnEnable()
        {
            item = GetComponent<Item>();
            if (item != null)
            {
                item.OnAmountChanged += Refresh;
                Apply(item.Amount);
            }
        }

        private void OnDisable()
        {
            if (item != null)
            {
                item.OnAmountChanged -= Refresh;
            }
            foreach (GameObject copy in copies)
            {
                if (copy != null)
                {
                    copy.SetActive(false);
                }
            }
            if (originalRenderer != null)
            {
                originalRenderer.enabled = originalEnabled;
            }
        }

        private void Refresh(Item value)
        {
            Apply(value.Amount);
        }

        public void Apply(int amount)
        {
            if (source == null)
            {
                source = GetComponentInChildren<MeshFilter>(true);
            }
            if (source == null || source.sharedMesh == null)
            {
                return;
            }
            if (originalRenderer == null)
            {
                originalRenderer = source.GetComponent<Renderer>();
                if (originalRenderer == null)
                {
                    return;
                }
                originalEnabled = originalRenderer.enabled;
            }

            // The cap is at least one and never above three, whatever maxVisible says. maxVisible
            // 5 with amount 7 gives 3, the original plus two copies; maxVisible 0 with amount 4
            // gives 1; amount 0 gives 0 and hides the original as well.
            int visible = Mathf.Clamp(amount, 0, Mathf.Min(Mathf.Max(1, maxVisible), 3));
            originalRenderer.enabled = originalEnabled && visible > 0;

            // The original renderer is the first visible unit, so only visible - 1 copies are
            // needed.
            while (copies.Count < visible - 1)
            {
                int index = copies.Count + 1;
                GameObject copy = new GameObject($"Stack visual {index}", typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider));
                copy.transform.SetParent(source.transform, false);
                copy.layer = HighlightLayerSwap.OriginalLayer(source.gameObject);
                copy.GetComponent<MeshFilter>().sharedMesh = source.sharedMesh;
                copy.GetComponent<MeshRenderer>().sharedMaterials = originalRenderer.sharedMaterials;
                CopyAimShape(copy.GetComponent<BoxCollider>());
                copies.Add(copy);
            }
            // Copies are never destroyed here; surplus ones are hidden, and all of them stay
            // hidden when the original renderer started disabled.
            for (int index = 0; index < copies.Count; index++)
            {
                PositionCopy(copies[index].transform, index + 1);
                copies[index].SetActive(index < visible - 1 && originalEnabled);
            }
        }

        private void CopyAimShape(BoxCollider box)
        {
            BoxCollider source = this.source.GetComponent<BoxCollider>();
            Bounds bounds = this.source.sharedMesh.bounds;
            // Uses the source's box collider shape when there is one, otherwise the mesh bounds;
            // the box is a trigger, so it produces no collision response.
            box.center = source != null ? source.center : bounds.center;
            box.size = source != null ? source.size : bounds.size;
            box.isTrigger = true;
        }

        private void PositionCopy(Transform copy, int index)
        {
            Bounds bounds = source.sharedMesh.bounds;
            if (TryGetResource(out ResourceType type))
            {
                Place(copy, bounds, ResourceStackLayout.GroundOffset(type, index, bounds.size), ResourceStackLayout.GroundRotation(type, index));
                return;
            }
            if (Is(ItemCategory.RoadTile))
            {
                // Layer 1 turns +4 degrees and layer 2 turns -4, each resting one mesh height
                // above the previous one.
                float yaw = index % 2 == 1 ? RoadTileYaw : -RoadTileYaw;
                Place(copy, bounds, Vector3.up * (index * bounds.size.y), Quaternion.Euler(0f, yaw, 0f));
                return;
            }

            // Each layer turns a further 135 degrees about the source, so layer 1 sits at 135 and
            // layer 2 at 270 degrees, spread away and layerHeight higher per layer. It is scaled
            // by layerTaper to the power of the layer, which is 0.7 and then 0.49 by default.
            float angle = index * Mathf.PI * 0.75f;
            copy.localScale = Vector3.one * Mathf.Pow(layerTaper, index);
            // Deterministic offsets keep every player's appearance identical without any
            // per-item state having to travel over the network.
            copy.localPosition = new Vector3(Mathf.Cos(angle) * spread, index * layerHeight, Mathf.Sin(angle) * spread);
            copy.localRotation = Quaternion.Euler(0f, index % 2 == 0 ? randomYaw : -randomYaw, 0f);
        }

        private static void Place(Transform copy, Bounds bounds, Vector3 offset, Quaternion rotation)
        {
            // Subtracting rotation * bottomCentre turns the copy about the bottom centre of its
            // mesh bounds instead of its pivot, so that point lands exactly at bottomCentre +
            // offset and the copy keeps its footing however it is turned.
            Vector3 bottomCentre = new Vector3(bounds.center.x, bounds.min.y, bounds.center.z);
            copy.localScale = Vector3.one;
            copy.localRotation = rotation;
            copy.localPosition = bottomCentre + offset - rotation * bottomCentre;
        }

        private bool TryGetResource(out ResourceType type)
        {
            bool resource = Is(ItemCategory.Resource);
            type = resource ? item.ResourceType : default(ResourceType);
            return resource;
        }

        private bool Is(ItemCategory category)
        {
            // Apply is public and can run before OnEnable has cached the item, so the lookup is
            // repeated here.
            if (item == null)
            {
                item = GetComponent<Item>();
            }
            return item != null && item.Definition != null && item.Category == category;
        }

        private void OnDestroy()
        {
            foreach (GameObject copy in copies)
            {
                if (copy != null)
                {
                    Destroy(copy);
                }
            }
        }
    }
}

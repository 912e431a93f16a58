/*
 * Builds a cart's stock presentation in Start, then refreshes it from the inventory in LateUpdate
 * on each frame the simulation advances. Craft carts get an output column and a press that share
 * the output prefab's mesh. Other roles with an item catalog get a resource load. Everything built
 * hangs under one presentation child, which is toggled with enable and disable and destroyed with
 * the component. A cart with no recipe gets no presentation.
 */
using CallaDex.Core;
using CallaDex.Items;
using UnityEngine;

namespace CallaDex.Cart
{
    // One cart's stored stock: a resource load for gathering carts, and a stacked column of
    // finished pieces with a press for crafting carts. Nothing here schedules resource
    // production; it only reads TrainCart.Inventory.
    [RequireComponent(typeof(TrainCart))]
    public class CartStorageVisual : MonoBehaviour
    {
        /// <summary>
        /// Local height of the craft presentation above its origin; zero leaves it on the origin.
        /// </summary>
        public const float CraftDeckClearance = 0f;

        [Tooltip("재료 종류별 월드 프리팹을 찾는 목록.")]
        [SerializeField] private ItemCatalog catalog;
        [SerializeField][Min(0f)] private float scale = 0.3f;
        [Tooltip("쌓인 조각들이 놓이는 기준점. 비우면 수레 자신.")]
        [SerializeField] private Transform stackOrigin;
        [Tooltip("조각 크기 대비 조각 사이 간격 비율.")]
        [SerializeField][Min(0f)] private float gapRatio = 0.05f;
        [Tooltip("산출물(도로 타일) 더미가 차지하는 바닥 넓이 배율.")]
        [SerializeField][Min(0f)] private float outputFootprintScale = 4f;

        private TrainCart cart;

        private Transform presentation;
        private CraftCartOpenBed openBed;
        private CartCraftingVisual press;
        private CartResourceLoadVisual resourceLoad;
        /// <summary>
        /// Set only for craft carts whose output prefab has both a mesh and a material, together
        /// with press.
        /// </summary>
        private Column output;

        private void Start()
        {
            cart = GetComponent<TrainCart>();
            if (cart.Recipe == null) return;

            presentation = new GameObject("CartLoadPresentation").transform;
            // Parented without keeping world position, so it starts at the origin's local zero.
            presentation.SetParent(stackOrigin != null ? stackOrigin : transform, false);

            if (cart.Role == CartRole.Craft)
            {
                openBed = new CraftCartOpenBed(transform);
                presentation.localPosition = Vector3.up * CraftDeckClearance;
                var outputDefinition = cart.Recipe.OutputDefinition;
                var route = outputDefinition?.WorldPrefab;
                var mesh = route != null ? route.GetComponent<MeshFilter>()?.sharedMesh : null;
                var material = route != null ? route.GetComponent<MeshRenderer>()?.sharedMaterial : null;
                // With scale 0.3 and outputFootprintScale 4, each piece is 1.2 wide and deep at
                // half its mesh height.
                if (mesh != null && material != null)
                {
                    // The output column uses the route prefab's model, widened and flattened,
                    // so the finished pile stays low.
                    var pieceScale = new Vector3(scale * outputFootprintScale, 0.5f,
                        scale * outputFootprintScale);
                    output = new Column(presentation, "Stored road", mesh, material,
                        pieceScale, Vector3.zero, gapRatio);
                    press = new CartCraftingVisual(presentation, mesh, material, pieceScale);
                }
            }
            else if (catalog != null)
            {
                // The stone prefab's mesh is used for the load even though both stone and sand
                // counts are passed in below.
                var item = catalog.ByResource(ResourceType.Stone)?.WorldPrefab;
                var mesh = item != null ? item.GetComponent<MeshFilter>()?.sharedMesh : null;
                var material = item != null ? item.GetComponent<MeshRenderer>()?.sharedMaterial : null;
                if (mesh != null && material != null)
                {
                    // Receives the stack origin's height in the cart's local frame as the level
                    // where the load sits.
                    resourceLoad = new CartResourceLoadVisual(
                        transform, transform.InverseTransformPoint(presentation.position).y,
                        mesh, material);
                }
            }

            // Apply one frame now rather than waiting for another update.
            LateUpdate();
        }

        private void LateUpdate()
        {
            // Nothing is updated while simulation time is not advancing, so the visuals hold their
            // last state.
            if (!SimulationTime.Advancing) return;
            if (cart == null || cart.Inventory == null) return;

            resourceLoad?.Apply(
                cart.Inventory.GetStored(ResourceType.Stone), cart.Inventory.GetCapacity(ResourceType.Stone),
                cart.Inventory.GetStored(ResourceType.Sand), cart.Inventory.GetCapacity(ResourceType.Sand));
            output?.Show(cart.Inventory.StoredOutput);
            // press exists only when output does, so output.NextPosition always has a column
            // behind it. The press is placed where the next finished piece would go.
            press?.Apply(cart.IsProcessing, cart.ProcessingProgress, output.NextPosition,
                cart.Inventory.OutputCapacity, cart.EffectiveProcessDuration, cart.Inventory.StoredOutput);
        }

        private void OnEnable()
        {
            if (presentation != null) presentation.gameObject.SetActive(true);
            resourceLoad?.SetVisible(true);
        }

        private void OnDisable()
        {
            if (presentation != null) presentation.gameObject.SetActive(false);
            resourceLoad?.SetVisible(false);
        }

        private void OnDestroy()
        {
            // The helper visuals are disposed before the presentation root is destroyed.
            press?.Dispose();
            resourceLoad?.Dispose();
            openBed?.Dispose();
            if (presentation != null)
            {
                // Destroy is not allowed outside play mode, so edit-time teardown uses
                // DestroyImmediate.
                if (Application.isPlaying)
                    Destroy(presentation.gameObject);
                else
                    DestroyImmediate(presentation.gameObject);
            }
        }

        /// <summary>
        /// A vertical stack of mesh objects that grows on demand. Show creates pieces only beyond
        /// the existing count and hides extras instead of destroying them.
        /// </summary>
        private sealed class Column
        {
            private readonly System.Collections.Generic.List<GameObject> pieces =
                new System.Collections.Generic.List<GameObject>();
            private readonly Transform parent;
            private readonly string name;
            private readonly Mesh mesh;
            private readonly Material material;
            private readonly Vector3 scale;
            private readonly Vector3 origin;
            private readonly float step;
            private int count;

            public Vector3 NextPosition { get { return origin + Vector3.up * (step * count); } }

            public Column(Transform parent, string name, Mesh mesh, Material material,
                Vector3 scale, Vector3 offset, float gap)
            {
                this.parent = parent;
                this.name = name;
                this.mesh = mesh;
                this.material = material;
                this.scale = scale;
                // Shifts the origin so the scaled mesh's bottom centre rests at offset. Bounds min
                // y of -0.5 with scale y 0.5 give origin y +0.25.
                origin = offset - Vector3.Scale(new Vector3(
                    mesh.bounds.center.x, mesh.bounds.min.y, mesh.bounds.center.z), scale);
                // One step is the scaled mesh height plus the gap fraction. Height 1, scale y 0.5
                // and gap 0.05 give 0.525 per piece.
                step = mesh.bounds.size.y * scale.y * (1f + gap);
            }

            public void Show(int amount)
            {
                // Negative amounts clamp to zero, showing an empty column.
                count = Mathf.Max(0, amount);
                while (pieces.Count < count)
                {
                    var piece = new GameObject(name + " " + (pieces.Count + 1));
                    piece.transform.SetParent(parent, false);
                    piece.transform.localScale = scale;
                    // A new piece's height comes from its index, matching what NextPosition
                    // reports for that count.
                    piece.transform.localPosition = origin + Vector3.up * (step * pieces.Count);
                    piece.AddComponent<MeshFilter>().sharedMesh = mesh;
                    piece.AddComponent<MeshRenderer>().sharedMaterial = material;
                    pieces.Add(piece);
                }
                // Showing 5 and then 3 keeps five objects with the top two deactivated, ready to
                // reappear.
                for (var i = 0; i < pieces.Count; i++) pieces[i].SetActive(i < count);
            }
        }
    }
}

/*
 * Draws a flat red outline grid of a bomb's blast area, centered on the road cell under a given
 * point, for a radius of 1 or 2 cells. Present builds the renderer on first use, rebuilds the line
 * mesh only when the center cell or radius changes, and moves and recolors the grid on every call.
 */
using CallaDex.Interaction;
using CallaDex.Stage;
using UnityEngine;

namespace CallaDex.Cart
{
    public sealed class BombDangerGrid : MonoBehaviour
    {
        private Mesh mesh;
        private MeshRenderer display;
        private Vector2Int center;
        private uint radius;
        private MaterialPropertyBlock block;

        public Vector2Int Center => center;
        public uint Radius => radius;
        public bool Visible => display != null && display.enabled;

        private void Awake()
        {
            // Present calls Awake on every use, so this guard stops a second MeshFilter and
            // MeshRenderer from being added once the mesh exists.
            if (mesh != null) return;
            block = new MaterialPropertyBlock();
            if (GetComponent<IgnoreInteractionHighlight>() == null)
                gameObject.AddComponent<IgnoreInteractionHighlight>();
            mesh = new Mesh { name = "Bomb danger cells" };
            gameObject.AddComponent<MeshFilter>().sharedMesh = mesh;
            display = gameObject.AddComponent<MeshRenderer>();
            display.sharedMaterial = Resources.Load<Material>("Bomb/Warning");
            display.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            display.receiveShadows = false;
        }

        public void Present(Vector3 point, uint cells, double remaining)
        {
            Awake();
            // A fuse at or past zero, or any radius other than 1 or 2, hides the grid and leaves
            // the last mesh as it was.
            display.enabled = remaining > 0 && (cells == 1 || cells == 2);
            if (!display.enabled) return;
            var next = RoadGrid.WorldToCell(point);
            if (center != next || radius != cells)
            {
                center = next;
                radius = cells;
                var vertices = new System.Collections.Generic.List<Vector3>();
                var triangles = new System.Collections.Generic.List<int>();
                // Each line becomes a quad 0.05 wide in the XZ plane, offset sideways by the
                // segment direction crossed with up.
                void Strip(Vector3 a, Vector3 b)
                {
                    var normal = Vector3.Cross((b - a).normalized, Vector3.up) * 0.025f;
                    var start = vertices.Count;
                    vertices.AddRange(new[] { a - normal, a + normal, b + normal, b - normal });
                    triangles.AddRange(new[] { start, start + 1, start + 2, start, start + 2, start + 3 });
                }
                // Lines sit 2 apart at odd offsets. For cells = 1, limit = -3 and values run -3,
                // -1, 1, 3, giving a 3 by 3 block of squares; cells = 2 gives a 5 by 5 block.
                float limit = -(cells * 2f + 1f), outer = -limit;
                for (int i = 0; i <= cells * 2 + 1; i++)
                {
                    float value = limit + i * 2f;
                    Strip(new Vector3(limit, 0, value), new Vector3(outer, 0, value));
                    Strip(new Vector3(value, 0, limit), new Vector3(value, 0, outer));
                }
                mesh.Clear();
                mesh.SetVertices(vertices);
                mesh.SetTriangles(triangles, 0);
                mesh.RecalculateBounds();
            }
            transform.position = RoadGrid.CellToWorld(center, 0.08f);
            transform.rotation = Quaternion.identity;
            // Alpha rises from 0.58 to 0.85 in the final second, and the property block recolors
            // this renderer without changing the shared material.
            block.SetColor("_Color", new Color(1f, 0.22f, 0.1f, remaining <= 1 ? 0.85f : 0.58f));
            display.SetPropertyBlock(block);
        }

        private void OnDestroy()
        {
            // The mesh is created at runtime, so it is freed here. DestroyImmediate handles edit
            // mode, where Destroy cannot be used.
            if (mesh != null)
            {
                if (Application.isPlaying) Destroy(mesh);
                else DestroyImmediate(mesh);
            }
        }
    }
}

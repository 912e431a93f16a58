/*
 * Holds the boundary prefabs and builds a map's boundary piece by piece. Each instantiation is
 * followed by a yield, so a caller can spread construction over frames; the yielded numbers are
 * always 0. Build places the west and east side prefabs and then south and north castle walls,
 * while BuildChallengeSouth builds the south wall alone. A wall has a gate at a given column, wall
 * segments of up to four cells on either side, towers every eight cells and one long box collider.
 * Grid cells are two world units wide. A wall's body collider is added only after its last yield,
 * so callers must enumerate to the end.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CallaDex.Stage
{
    public sealed class EndlessBoundaryAssets : ScriptableObject
    {
        public GameObject west, east, gate, tower;
        public GameObject[] walls;
        public IEnumerable<int> Build(Transform parent, EndlessFlatMap.Layout map)
        {
            var root = new GameObject("CampaignBoundary");
            root.transform.SetParent(parent, false);
            foreach (int step in BuildSide(west, root.transform, 0)) yield return step;
            // The east side shifts by (grid − 40)·2 units: grid 40 leaves it at 0, and grid 60
            // moves it 40 units right.
            foreach (int step in BuildSide(east, root.transform, (map.grid - 40) * 2)) yield return step;
            // The south wall's gate is at the king carriage's spawn column and the north one at
            // the goal's. Rows 0 and 39 put the walls at z 1 and 79, the centres of those rows.
            foreach ((int side, int gateX) in new[] { (0, map.spawn.kingCarriage.x), (39, map.goal.x) })
            {
                var wall = new GameObject(side == 0 ? "CastleWallSouth" : "CastleWallNorth");
                wall.transform.SetParent(root.transform, false);
                float z = side * 2 + 1;
                var portal = Object.Instantiate(gate, wall.transform);
                portal.transform.localPosition = new Vector3(gateX * 2 + 1, 0, z);
                if (side == 0) portal.transform.localRotation = Quaternion.Euler(0, 180, 0);
                yield return 0;
                // Cells gateX−1 to gateX+1 are left open: with gateX 19 the runs cover cells 0–17
                // and 21 onward, and the gate sits at x 39, the centre of cell 19.
                foreach ((int from, int to) in new[] { (0, gateX - 1), (gateX + 2, map.grid) })
                {
                    for (int cell = from; cell < to;)
                    {
                        // Each step takes the longest prefab that still fits, so walls[0..3] must
                        // hold 1- to 4-cell pieces. A 10-cell run is built as 4, 4 and 2.
                        int count = Mathf.Min(4, to - cell);
                        Object.Instantiate(walls[count - 1], wall.transform).transform.localPosition =
                            new Vector3(cell * 2, 0, z);
                        cell += count; yield return 0;
                    }
                    // A tower stands at each run's first cell and then every eight cells, centred
                    // in its cell, with a 3.5×10×3.5 collider lifted 5 units.
                    for (int cell = from; cell < to; cell += 8)
                    {
                        var pylon = Object.Instantiate(tower, wall.transform);
                        pylon.transform.localPosition = new Vector3(cell * 2 + 1, 0, z);
                        var collider = pylon.AddComponent<BoxCollider>();
                        collider.center = new Vector3(0, 5, 0);
                        collider.size = new Vector3(3.5f, 10, 3.5f); yield return 0;
                    }
                }
                // One collider spans the full width including the gate gap: grid·2 + 0.2 wide, 60
                // tall and 4 deep, centred on x = grid and z 0 or 80.
                var body = wall.AddComponent<BoxCollider>();
                body.center = new Vector3(map.grid, 27, side == 0 ? 0 : 80);
                body.size = new Vector3(map.grid * 2 + .2f, 60, 4);
            }
        }
        // The camp's outside is always south of the start camp; one wall closes the whole
        // escape route everywhere except the player's own gate. North stays open because the
        // challenge is headed that way — closing both ends would be a pen.
        public IEnumerable<int> BuildChallengeSouth(Transform parent, int width, int gateX)
        {
            var wall = new GameObject("CastleWallSouth");
            wall.transform.SetParent(parent, false);
            var portal = Object.Instantiate(gate, wall.transform);
            portal.transform.localPosition = new Vector3(gateX * 2 + 1, 0, 1);
            portal.transform.localRotation = Quaternion.Euler(0, 180, 0);
            yield return 0;
            foreach ((int from, int to) in new[] { (0, gateX - 1), (gateX + 2, width) })
            {
                for (int cell = from; cell < to;)
                {
                    int count = Mathf.Min(4, to - cell);
                    Object.Instantiate(walls[count - 1], wall.transform).transform.localPosition =
                        new Vector3(cell * 2, 0, 1);
                    cell += count; yield return 0;
                }
                for (int cell = from; cell < to; cell += 8)
                {
                    var pylon = Object.Instantiate(tower, wall.transform);
                    pylon.transform.localPosition = new Vector3(cell * 2 + 1, 0, 1);
                    var collider = pylon.AddComponent<BoxCollider>();
                    collider.center = new Vector3(0, 5, 0);
                    collider.size = new Vector3(3.5f, 10, 3.5f); yield return 0;
                }
            }
            var body = wall.AddComponent<BoxCollider>();
            body.center = new Vector3(width, 27, 0);
            body.size = new Vector3(width * 2 + .2f, 60, 4);
        }

        /// <summary>
        /// Copies the prefab's top-level children under a new object shifted by offset along x,
        /// yielding after each copy.
        /// </summary>
        private static IEnumerable<int> BuildSide(GameObject prefab, Transform parent, float offset)
        {
            var side = new GameObject(prefab.name);
            side.transform.SetParent(parent, false);
            side.transform.localPosition = Vector3.right * offset;
            foreach (Transform child in prefab.transform)
            {
                // A child whose name contains Woodland is rebuilt as an empty group with the same
                // local transform. Its own children are then copied one per yield, so a dense
                // group never arrives in a single step.
                if (child.name.Contains("Woodland"))
                {
                    // Keep a named landmark while dense scattered meshes advance over frames.
                    var group = new GameObject(child.name);
                    group.transform.SetParent(side.transform, false);
                    group.transform.localPosition = child.localPosition;
                    group.transform.localRotation = child.localRotation;
                    group.transform.localScale = child.localScale;
                    foreach (Transform item in child)
                    { Object.Instantiate(item.gameObject, group.transform); yield return 0; }
                    continue;
                }
                Object.Instantiate(child.gameObject, side.transform); yield return 0;
            }
        }
    }
}

/*
 * Keeps a cart's upgrade shop stock as a networked value, shows it on the upgrade stations in the
 * scene, and splits known cart meshes so their wheels can roll. CartUpgradeStock.Draw fills three
 * slots from candidate offers, taking base upgrades first and then random expansions from a
 * generator seeded by seed and visit, so equal inputs give equal stock. CartUpgradeStockView reads
 * the roster's stock and hands slot n to the station at index n in x-then-z order. CartWheelVisual
 * caches split meshes by source mesh, name and cart-relative matrix, adds four rolling children
 * per split, and Tick spins them by how far each pivot moved along the cart's forward direction.
 */
using System;
using System.Collections.Generic;
using CallaDex.BattleRules.Runtime;
using CallaDex.Core;
using CallaDex.Network;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;

namespace CallaDex.Cart
{
    /// <summary>
    /// Visit zero means no stock has been drawn, and bit n of SoldMask marks slot n as sold.
    /// </summary>
    public struct CartUpgradeStock : INetworkSerializable, IEquatable<CartUpgradeStock>
    {
        /// <summary>
        /// QaRevision is serialized, compared and passed on to stations, but Draw and From leave it
        /// at zero.
        /// </summary>
        public uint Visit, QaRevision;
        public CartUpgradeSelection First, Second, Third;
        public byte SoldMask;
        public bool ExpansionReserved;
        public bool Initialized => Visit != 0;
        /// <summary>
        /// Indices outside 0 to 2 return the default selection.
        /// </summary>
        public CartUpgradeSelection At(int slot) => slot switch { 0 => First, 1 => Second, 2 => Third, _ => default };
        /// <summary>
        /// A slot can be bought only when stock has been drawn, the index is 0 to 2, the selection
        /// is valid and its SoldMask bit is clear; for example, SoldMask 0b010 blocks slot 1 only.
        /// </summary>
        public bool Available(int slot) => Initialized && slot >= 0 && slot < 3 && At(slot).Valid && (SoldMask & (1 << slot)) == 0;
        public bool TryGet(int key, out CartUpgradeSelection offer)
        {
            // Returns the first unsold valid slot whose key matches, so a key already sold in one
            // slot is still found in a later slot that holds the same key.
            for (int slot = 0; slot < 3; slot++) if (Available(slot) && At(slot).Key == key) { offer = At(slot); return true; }
            offer = default; return false;
        }
        public void Sell(int key)
        {
            // Marks every slot that holds the key, whether or not it is valid or already sold; a
            // key not in the stock changes nothing.
            for (int slot = 0; slot < 3; slot++) if (At(slot).Key == key) SoldMask |= (byte)(1 << slot);
        }
        /// <summary>
        /// Invalid selections and Purchase candidates are skipped, and equal selections are kept
        /// once. Base upgrades sorted by key take the first slots, so four bases fill every slot
        /// with the three lowest keys and no expansion is drawn.
        /// </summary>
        public static CartUpgradeStock Draw(ulong seed, uint visit, IReadOnlyList<CartShopOffer> candidates)
        {
            // The demo stock holds base upgrades only: keys 6, 7 and 8 fill the
            // first, second and third slot.
            if (DemoBuild.Enabled)
            {
                // Slots with no matching base candidate stay default, but Visit is still set, so
                // the stock counts as initialized.
                CartUpgradeStock demo = new() { Visit = visit };
                foreach (CartShopOffer candidate in candidates)
                {
                    if (candidate.Type != CartShopOfferType.BaseUpgrade) continue;
                    CartUpgradeSelection offer = CartUpgradeSelection.From(candidate);
                    if (!offer.Valid) continue;
                    // A later candidate with the same key overwrites the earlier one.
                    if (offer.Key == 6) demo.First = offer;
                    else if (offer.Key == 7) demo.Second = offer;
                    else if (offer.Key == 8) demo.Third = offer;
                }
                return demo;
            }
            List<CartUpgradeSelection> bases = new();
            // Sorted by kind, so the group list given to the generator has a fixed order whatever
            // order the candidates arrive in.
            SortedDictionary<int, List<CartUpgradeSelection>> expansions = new();
            foreach (CartShopOffer candidate in candidates)
            {
                CartUpgradeSelection offer = CartUpgradeSelection.From(candidate);
                if (!offer.Valid || candidate.Type == CartShopOfferType.Purchase) continue;
                // Any type other than Purchase and BaseUpgrade is treated as an expansion and
                // grouped by the offer's Kind.
                if (candidate.Type == CartShopOfferType.BaseUpgrade) { if (!bases.Contains(offer)) bases.Add(offer); }
                else
                {
                    if (!expansions.TryGetValue(offer.Kind, out List<CartUpgradeSelection> offers)) expansions.Add(offer.Kind, offers = new());
                    if (!offers.Contains(offer)) offers.Add(offer);
                }
            }
            List<int> groups = new(expansions.Keys);
            // The generator is derived from the seed, the visit and a fixed label, so each visit
            // gets its own repeatable sequence.
            Pcg32 random = Pcg32.Derive(seed, visit, "maintenance.cart.upgrade");
            CartUpgradeStock result = new() { Visit = visit };
            // Sorting by key makes the chosen bases independent of candidate order.
            bases.Sort((a, b) => a.Key.CompareTo(b.Key));
            int filled = 0;
            foreach (CartUpgradeSelection offer in bases)
            {
                if (filled == 3) break;
                if (filled == 0) result.First = offer; else if (filled == 1) result.Second = offer; else result.Third = offer;
                filled++;
            }
            // Each pass removes the kind it picked, so no two slots share an expansion kind; for
            // example, one base and kinds {2, 5} leave two slots, and each kind fills one of them
            // with a random choice from its own list.
            while (filled < 3 && groups.Count > 0)
            {
                // The group is drawn first and the choice second; swapping the two draws would
                // change the stock produced for every seed.
                int selected = (int)random.Below((uint)groups.Count); CartUpgradeSelection offer;
                int kind = groups[selected]; groups.RemoveAt(selected);
                // Choices are sorted before indexing, so the pick depends only on the generator
                // and not on candidate order.
                List<CartUpgradeSelection> choices = expansions[kind]; choices.Sort((a, b) => a.Key.CompareTo(b.Key));
                offer = choices[(int)random.Below((uint)choices.Count)];
                if (filled == 0) result.First = offer; else if (filled == 1) result.Second = offer; else result.Third = offer;
                filled++;
            }
            return result;
        }
        /// <summary>
        /// A null message gives the default, uninitialized stock; SoldMask keeps only its low eight
        /// bits and QaRevision is not carried over.
        /// </summary>
        public static CartUpgradeStock From(Network.Proto.CartUpgradeStock stock) => stock == null ? default : new()
        {
            Visit = stock.Visit, First = CartUpgradeSelection.From(stock.First), Second = CartUpgradeSelection.From(stock.Second), Third = CartUpgradeSelection.From(stock.Third),
            SoldMask = (byte)stock.SoldMask, ExpansionReserved = stock.ExpansionReserved
        };
        /// <summary>
        /// Both ends of the connection must use this field order; QaRevision is written last.
        /// </summary>
        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        { serializer.SerializeValue(ref Visit); serializer.SerializeValue(ref First); serializer.SerializeValue(ref Second); serializer.SerializeValue(ref Third); serializer.SerializeValue(ref SoldMask); serializer.SerializeValue(ref ExpansionReserved); serializer.SerializeValue(ref QaRevision); }
        /// <summary>
        /// Compares every serialized field, which keeps it in line with GetHashCode.
        /// </summary>
        public bool Equals(CartUpgradeStock other) => Visit == other.Visit && First.Equals(other.First) && Second.Equals(other.Second) && Third.Equals(other.Third) && SoldMask == other.SoldMask && ExpansionReserved == other.ExpansionReserved && QaRevision == other.QaRevision;
        public override bool Equals(object obj) => obj is CartUpgradeStock other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(Visit, First, Second, Third, SoldMask, ExpansionReserved, QaRevision);
    }

    /// <summary>
    /// Start, and Update while simulation time advances, call Refresh with initialize set, which
    /// asks the roster to begin the stock each time; RefreshAll only redisplays.
    /// </summary>
    public sealed class CartUpgradeStockView : MonoBehaviour
    {
        /// <summary>
        /// Collected on the first refresh and reused after that.
        /// </summary>
        private CartUpgradeStation[] stations;
        private void Start() => Refresh();
        private void Update() { if (SimulationTime.Advancing) Refresh(); }
        public static void RefreshAll() { foreach (CartUpgradeStockView view in UnityEngine.Object.FindObjectsByType<CartUpgradeStockView>(FindObjectsSortMode.None)) view.Refresh(false); }
        public void Refresh(bool initialize = true)
        {
            if (stations == null)
            {
                // Limited to this object's scene, so stations in other loaded scenes don't take
                // slots.
                stations = Array.FindAll(UnityEngine.Object.FindObjectsByType<CartUpgradeStation>(FindObjectsSortMode.None), station => station.gameObject.scene == gameObject.scene);
                // Sorted by x, with z breaking ties, so station index n shows slot n in a stable
                // spatial order.
                Array.Sort(stations, (a, b) => a.transform.position.x == b.transform.position.x ? a.transform.position.z.CompareTo(b.transform.position.z) : a.transform.position.x.CompareTo(b.transform.position.x));
            }
            CartRoster roster = CartRoster.Resolve(this);
            if (roster == null) return;
            if (initialize) roster.BeginUpgradeStock(CartUpgradeManager.Active);
            CartUpgradeStock stock = roster.UpgradeStock;
            // Stock counts as current only if it was drawn for this visit, and the visit is the
            // number of completed segments but at least 1; 0 or 1 completed segments both match
            // Visit 1. Otherwise stations get default offers and show nothing for sale.
            bool mutableStock = stock.Visit == Math.Max(1, roster.CompletedSegments);
            // Stations past index 2 get At's default selection, and Available returns false for
            // them.
            for (int slot = 0; slot < stations.Length; slot++)
            {
                CartUpgradeStation station = stations[slot];
                CartUpgradeSelection baseOffer = mutableStock ? stock.At(slot) : default;
                station.ConfigureStock(baseOffer, mutableStock && stock.Available(slot), stock.QaRevision);
            }
        }
    }

    // Splits the wheels of known cart meshes into separate rolling children.
    // Vertices are clustered by position and topology, and each triangle
    // follows the cluster of its own source indices.
    public sealed class CartWheelVisual : IDisposable
    {
        /// <summary>
        /// A wheel cluster whose farthest vertex lies more than 8% beyond the wheel radius is
        /// returned to the body; for example, radius 0.5 allows a rim distance of up to 0.54.
        /// </summary>
        public const float RimTolerance = 1.08f;
        /// <summary>
        /// Counts BuildSplit runs since the last cache clear; cache hits are not counted.
        /// </summary>
        public static int SplitCalculationCount { get; private set; }
        /// <summary>
        /// The same mesh placed differently gets its own entry. Null results are cached as well, so
        /// a mesh that failed to split is not tried again.
        /// </summary>
        private static readonly Dictionary<(Mesh, string, Matrix4x4), SplitResult> Cache = new();
        /// <summary>
        /// Holds each instance between Initialize and Dispose, for scene unloads and cache clears.
        /// </summary>
        private static readonly HashSet<CartWheelVisual> Live = new();
        private static readonly Unity.Profiling.ProfilerMarker SplitMarker = new("Cart.WheelSplit");
        private readonly Transform cart;
        private readonly List<Wheel> wheels = new();
        private readonly List<SplitResult> results = new();
        private readonly List<(MeshFilter, UnityEngine.Mesh, UnityEngine.Mesh)> bodies = new();
        /// <summary>
        /// needsRebuild is set after ClearCache disposes an instance, so the next Tick splits it
        /// again.
        /// </summary>
        private bool needsRebuild; private Vector3 previousPosition, previousForward; public int WheelCount => wheels.Count;
        static CartWheelVisual()
        {
            UnityEngine.SceneManagement.SceneManager.sceneUnloaded += OnSceneUnloaded;
            Application.quitting += ClearCache;
        }

        /// <summary>
        /// Clears the cache when subsystems register, before any scene loads.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetCache() => ClearCache();
        private static void OnSceneUnloaded(UnityEngine.SceneManagement.Scene scene)
        {
            // Loops over a copy because Dispose removes entries from Live; a destroyed cart
            // Transform compares equal to null under Unity's operator.
            foreach (CartWheelVisual wheel in new List<CartWheelVisual>(Live))
                if (wheel.cart == null) wheel.Dispose();
            // Cache entries that no live instance references are destroyed and removed; null
            // entries go too, since this set never holds null.
            HashSet<SplitResult> live = new();
            foreach (CartWheelVisual wheel in Live) foreach (SplitResult result in wheel.results) live.Add(result);
            foreach ((Mesh, string, Matrix4x4) key in new List<(Mesh, string, Matrix4x4)>(Cache.Keys))
                if (!live.Contains(Cache[key])) { DestroyResult(Cache[key]); Cache.Remove(key); }
        }
        private static void DestroyResult(SplitResult result)
        {
            if (result == null) return;
            if (result.Body != null) Destroy(result.Body);
            foreach (Mesh wheel in result.Wheels) if (wheel != null) Destroy(wheel);
        }
        private static void ClearCache()
        {
            // Disposing first puts the original meshes back before the split meshes are destroyed.
            foreach (CartWheelVisual wheel in new List<CartWheelVisual>(Live)) { wheel.Dispose(); wheel.needsRebuild = true; }
            foreach (SplitResult result in Cache.Values) DestroyResult(result);
            Cache.Clear(); SplitCalculationCount = 0;
        }
        public CartWheelVisual(Transform cart) { this.cart = cart; Initialize(); }
        /// <summary>
        /// Only readable meshes with the four listed names are split; Reset then records the
        /// starting positions and the instance joins Live.
        /// </summary>
        private void Initialize()
        {
            needsRebuild = false;
            foreach (MeshFilter filter in cart.GetComponentsInChildren<MeshFilter>())
            {
                Mesh mesh = filter.sharedMesh;
                if (mesh == null || !mesh.isReadable) continue;
                if (mesh.name != "WoodenWagon" && mesh.name != "CoffinChassis" && mesh.name != "Craft wagon open bed" && mesh.name != "RoyalCarriage") continue;
                Split(filter, mesh);
            }
            Reset(); Live.Add(this);
        }
        private void Split(MeshFilter filter, Mesh source)
        {
            // Without a renderer there are no materials to copy, so the filter is skipped before
            // the cache is touched.
            if (filter.GetComponent<MeshRenderer>() == null) return;
            Matrix4x4 toCart = RelativeMatrix(cart, filter.transform);
            var key = (source, source.name, toCart);
            if (!Cache.TryGetValue(key, out SplitResult result))
            {
                // A build that throws never reaches Cache.Add, so it is tried again next time.
                using (SplitMarker.Auto()) result = BuildSplit(source, toCart);
                Cache.Add(key, result);
            }
            if (result == null) return;
            // The original mesh is kept in bodies so that Dispose can restore it.
            results.Add(result); filter.sharedMesh = result.Body; bodies.Add((filter, source, result.Body));
            // Adds exactly four children at the pivots, in the filter's local space, copying the
            // body renderer's materials and lighting settings.
            for (int i = 0; i < 4; i++)
            {
                GameObject host = new("RollingWheel" + i) { layer = filter.gameObject.layer };
                host.transform.SetParent(filter.transform, false); host.transform.localPosition = result.Pivots[i];
                MeshFilter meshFilter = host.AddComponent<MeshFilter>(); meshFilter.sharedMesh = result.Wheels[i];
                MeshRenderer renderer = host.AddComponent<MeshRenderer>(); renderer.sharedMaterials = filter.GetComponent<MeshRenderer>().sharedMaterials;
                renderer.shadowCastingMode = filter.GetComponent<MeshRenderer>().shadowCastingMode; renderer.receiveShadows = filter.GetComponent<MeshRenderer>().receiveShadows;
                renderer.lightProbeUsage = filter.GetComponent<MeshRenderer>().lightProbeUsage; renderer.reflectionProbeUsage = filter.GetComponent<MeshRenderer>().reflectionProbeUsage;
                // Axle is the cart's right direction in the filter's space; Radius is scaled by
                // the cart's absolute y scale.
                wheels.Add(new Wheel { Pivot = host.transform, Axle = filter.transform.InverseTransformDirection(cart.right).normalized, Radius = result.Radii[i] * Mathf.Abs(cart.lossyScale.y) });
            }
        }
        /// <summary>
        /// Multiplies local TRS matrices from the part up to the cart; if the cart is not an
        /// ancestor, the chain runs to the root and the result is a world matrix.
        /// </summary>
        private static Matrix4x4 RelativeMatrix(Transform cart, Transform part)
        {
            Matrix4x4 matrix = Matrix4x4.identity;
            for (Transform current = part; current != null && current != cart; current = current.parent) matrix = Matrix4x4.TRS(current.localPosition, current.localRotation, current.localScale) * matrix;
            return matrix;
        }
        /// <summary>
        /// Union-find over vertices: weld matching positions, join the vertices of each triangle,
        /// then pick wheel clusters by size and placement relative to the widest |x|. Returns null
        /// if the mesh has no width or any of the four wheels has no centre estimate.
        /// </summary>
        private static SplitResult BuildSplit(Mesh source, Matrix4x4 toCart)
        {
            SplitCalculationCount++;
            Vector3[] local = source.vertices, cart = new Vector3[local.Length];
            int[] parent = new int[local.Length];
            // Path halving keeps parent chains short.
            int Find(int i) { while (parent[i] != i) { parent[i] = parent[parent[i]]; i = parent[i]; } return i; }
            Dictionary<Vector3Int, int> seam = new();
            for (int i = 0; i < local.Length; i++)
            {
                parent[i] = i; Vector3 p = cart[i] = toCart.MultiplyPoint3x4(local[i]);
                // Positions are rounded to 1e-5 units, so vertices duplicated at one point along
                // seams join one cluster; x values 0.1234501 and 0.1234549 both become 12345.
                Vector3Int key = new(Mathf.RoundToInt(p.x * 100000), Mathf.RoundToInt(p.y * 100000), Mathf.RoundToInt(p.z * 100000));
                if (seam.TryGetValue(key, out int other)) parent[Find(i)] = Find(other); else seam[key] = i;
            }
            int[] triangles = source.triangles;
            // Joins all three vertices of each triangle into one cluster.
            for (int i = 0; i < triangles.Length; i += 3) { parent[Find(triangles[i])] = Find(triangles[i + 1]); parent[Find(triangles[i])] = Find(triangles[i + 2]); }
            Dictionary<int, Bounds> bodyClusters = new(); float widest = 0;
            foreach (int i in triangles)
            {
                int root = Find(i); if (!bodyClusters.TryGetValue(root, out Bounds clusterBounds)) clusterBounds = new Bounds(cart[i], Vector3.zero); clusterBounds.Encapsulate(cart[i]); bodyClusters[root] = clusterBounds;
                // All cluster thresholds below scale with this largest |x| in cart space.
                widest = Mathf.Max(widest, Mathf.Abs(cart[i].x));
            }
            // If every vertex lies within 0.001 of x = 0, there are no sides on which to look for
            // wheels.
            if (widest <= .001f) return null;
            Dictionary<int, int> candidate = new(); Vector3[] estimates = new Vector3[4]; bool[] estimated = new bool[4];
            Bounds[] bounds = new Bounds[4]; bool[] found = new bool[4];
            bool carriage = source.name == "RoyalCarriage";
            foreach (KeyValuePair<int, Bounds> cluster in bodyClusters)
            {
                // Carriage wheel clusters are told apart by their position and
                // size relative to the widest vertex.
                if (carriage)
                {
                    if (Mathf.Abs(cluster.Value.center.x) <= .7f * widest || cluster.Value.center.y >= .75f * widest ||
                        Mathf.Abs(cluster.Value.center.z) <= .5f * widest || cluster.Value.size.x >= .2f * widest ||
                        cluster.Value.size.y >= 1.2f * widest || cluster.Value.size.z >= 1.2f * widest) continue;
                }
                else if (Mathf.Abs(cluster.Value.center.x) <= .75f * widest || cluster.Value.max.y >= .95f * widest) continue;
                // Index 0 is +x +z, 1 is +x −z, 2 is −x +z and 3 is −x −z; for example, centre
                // (−0.8, 0.2, −1) gives 2 + 1 = 3.
                int wheel = (cluster.Value.center.x > 0 ? 0 : 2) + (cluster.Value.center.z > 0 ? 0 : 1);
                candidate[cluster.Key] = wheel;
                if (!found[wheel]) { bounds[wheel] = cluster.Value; found[wheel] = true; }
                else bounds[wheel].Encapsulate(cluster.Value);
                // On the other carts a small hub-sized cluster near the outer
                // edge marks the wheel centre.
                if (!carriage && Mathf.Abs(cluster.Value.center.x) > .9f * widest && cluster.Value.extents.y > .04f * widest && cluster.Value.extents.y < .06f * widest && cluster.Value.extents.z > .04f * widest && cluster.Value.extents.z < .06f * widest)
                { estimates[wheel] = cluster.Value.center; estimated[wheel] = true; }
            }
            // The carriage has no hub test; its estimate is the combined bounds of the clusters in
            // each quadrant.
            if (carriage)
                for (int i = 0; i < 4; i++) if (found[i]) { estimates[i] = bounds[i].center; estimated[i] = true; }
            // If any of the four wheels has no estimate, the whole split fails.
            for (int i = 0; i < 4; i++) if (!estimated[i]) return null;
            Vector2[] pivot = new Vector2[4]; float[] radius = new float[4];
            foreach (KeyValuePair<int, int> pair in candidate)
            {
                Bounds clusterBounds = bodyClusters[pair.Key];
                // The candidate cluster with the largest y or z half-extent sets each wheel's
                // radius and its y-z pivot; extents (0.02, 0.3, 0.28) give radius 0.3.
                float r = Mathf.Max(clusterBounds.extents.y, clusterBounds.extents.z);
                if (r > radius[pair.Value]) { radius[pair.Value] = r; pivot[pair.Value] = new Vector2(clusterBounds.center.y, clusterBounds.center.z); }
            }
            // A cluster reaching beyond the wheel's rim tolerance is not part
            // of that wheel and stays with the body.
            Dictionary<int, float> rimWidth = new();
            foreach (int i in triangles)
            {
                int root = Find(i); if (!candidate.TryGetValue(root, out int wheel)) continue;
                // Distance in the y-z plane from the wheel's pivot, the plane the wheel turns in.
                float w = (new Vector2(cart[i].y, cart[i].z) - pivot[wheel]).magnitude;
                rimWidth[root] = rimWidth.TryGetValue(root, out float old) ? Mathf.Max(old, w) : w;
            }
            // Loops over a copy because entries are removed during the loop.
            foreach (KeyValuePair<int, int> pair in new List<KeyValuePair<int, int>>(candidate))
                if (rimWidth[pair.Key] > RimTolerance * radius[pair.Value]) candidate.Remove(pair.Key);
            // Bounds are rebuilt from the clusters that remain, so the pivot x below ignores the
            // removed ones.
            for (int i = 0; i < 4; i++) found[i] = false;
            foreach (KeyValuePair<int, int> pair in candidate)
            {
                if (!found[pair.Value]) { bounds[pair.Value] = bodyClusters[pair.Key]; found[pair.Value] = true; }
                else bounds[pair.Value].Encapsulate(bodyClusters[pair.Key]);
            }
            // Bucket 0 is the body and buckets 1 to 4 are the wheels, each split by submesh so
            // materials keep their slots.
            List<int>[][] partition = new List<int>[5][];
            for (int i = 0; i < partition.Length; i++) { partition[i] = new List<int>[source.subMeshCount]; for (int m = 0; m < source.subMeshCount; m++) partition[i][m] = new List<int>(); }
            for (int m = 0; m < source.subMeshCount; m++)
            {
                int[] meshTriangles = source.GetTriangles(m);
                for (int i = 0; i < meshTriangles.Length; i += 3)
                {
                    // A triangle goes by the cluster of its first vertex; after the joins above,
                    // all three vertices share that cluster.
                    int part = candidate.TryGetValue(Find(meshTriangles[i]), out int wheel) ? wheel + 1 : 0;
                    partition[part][m].Add(meshTriangles[i]); partition[part][m].Add(meshTriangles[i + 1]); partition[part][m].Add(meshTriangles[i + 2]);
                }
            }
            SplitResult result = new() { Radii = radius };
            try
            {
                result.Body = Extract(source, partition[0], Vector3.zero, source.name + " body");
                for (int wheel = 0; wheel < 4; wheel++)
                {
                    // Pivot x comes from the bounds centre and y and z from the cluster that set
                    // the radius, mapped back into the mesh's own space.
                    Vector3 localCentre = new(bounds[wheel].center.x, pivot[wheel].x, pivot[wheel].y);
                    Vector3 cartPivot = toCart.inverse.MultiplyPoint3x4(localCentre); result.Pivots[wheel] = cartPivot;
                    result.Wheels[wheel] = Extract(source, partition[wheel + 1], cartPivot, source.name + " wheel " + wheel);
                }
                return result;
            }
            catch
            {
                // Meshes already built are destroyed before the exception is rethrown.
                DestroyResult(result);
                throw;
            }
        }
        /// <summary>
        /// Keeps only the vertices the parts reference, in first-use order, shifts them by the
        /// pivot and copies every attribute the source has.
        /// </summary>
        private static Mesh Extract(Mesh source, List<int>[] parts, Vector3 pivot, string name)
        {
            List<int> indices = new();
            Dictionary<int, int> remap = new();
            foreach (List<int> list in parts) foreach (int index in list) if (!remap.ContainsKey(index)) { remap[index] = indices.Count; indices.Add(index); }
            Mesh mesh = new() { name = name, indexFormat = source.indexFormat };
            T[] Copy<T>(T[] values)
            {
                // Attributes missing from the source stay empty rather than being indexed.
                if (values.Length == 0) return Array.Empty<T>();
                T[] copy = new T[indices.Count]; for (int i = 0; i < copy.Length; i++) copy[i] = values[indices[i]]; return copy;
            }
            Vector3[] vertices = Copy(source.vertices);
            for (int i = 0; i < vertices.Length; i++) vertices[i] -= pivot;
            mesh.vertices = vertices; mesh.normals = Copy(source.normals); mesh.tangents = Copy(source.tangents); mesh.colors32 = Copy(source.colors32);
            // UVs are copied as Vector4, keeping up to four components in each of the eight
            // channels.
            for (int channel = 0; channel < 8; channel++) { List<Vector4> uv = new(); source.GetUVs(channel, uv); if (uv.Count > 0) mesh.SetUVs(channel, new List<Vector4>(Copy(uv.ToArray()))); }
            mesh.subMeshCount = parts.Length;
            // Bounds are not computed per submesh; RecalculateBounds runs once after all submeshes
            // are set.
            for (int m = 0; m < parts.Length; m++) mesh.SetTriangles(parts[m].ConvertAll(i => remap[i]), m, false);
            mesh.RecalculateBounds(); return mesh;
        }
        /// <summary>
        /// Zeroes every wheel's angle and records current positions, so the next Tick measures
        /// travel from here.
        /// </summary>
        public void Reset() { previousPosition = cart.position; previousForward = cart.forward; foreach (Wheel wheel in wheels) { wheel.Angle = 0; wheel.Pivot.localRotation = Quaternion.identity; wheel.Previous = wheel.Pivot.position; } }
        public void Tick()
        {
            if (needsRebuild) Initialize();
            // A move of more than 2 units in one tick (squared distance over 4) resets the wheels
            // instead of spinning them.
            if ((cart.position - previousPosition).sqrMagnitude > 4f) { Reset(); return; }
            // Averages this tick's forward direction with the last one, so turning doesn't bias
            // how travel is measured.
            Vector3 averageForward = (previousForward + cart.forward).normalized;
            foreach (Wheel wheel in wheels)
            {
                Vector3 current = wheel.Pivot.position; float travel = Vector3.Dot(current - wheel.Previous, averageForward); wheel.Previous = current;
                // Adds travel divided by radius, converted to degrees and wrapped into 0–360; for
                // example, 0.5 travel on radius 0.25 adds 2 rad, about 114.6°. The radius is
                // floored at 0.01.
                wheel.Angle = Mathf.Repeat(wheel.Angle + travel / Mathf.Max(.01f, wheel.Radius) * Mathf.Rad2Deg, 360f);
                wheel.Pivot.localRotation = Quaternion.AngleAxis(wheel.Angle, wheel.Axle);
            }
            previousPosition = cart.position; previousForward = cart.forward;
        }
        public void Dispose()
        {
            // Restores the original only where the filter still shows this split body.
            foreach ((MeshFilter filter, UnityEngine.Mesh body, UnityEngine.Mesh split) in bodies) if (filter != null && filter.sharedMesh == split) filter.sharedMesh = body;
            foreach (Wheel wheel in wheels) if (wheel.Pivot != null) Destroy(wheel.Pivot.gameObject);
            wheels.Clear(); results.Clear(); bodies.Clear(); Live.Remove(this);
        }
        /// <summary>
        /// Outside play mode, Destroy is not allowed, so DestroyImmediate is used.
        /// </summary>
        private static void Destroy(UnityEngine.Object item) { if (UnityEngine.Application.isPlaying) UnityEngine.Object.Destroy(item); else UnityEngine.Object.DestroyImmediate(item); }
        private sealed class Wheel { public Transform Pivot; public Vector3 Axle, Previous; public float Radius, Angle; }
        /// <summary>
        /// Radii is the same array BuildSplit filled; the three arrays are indexed by wheel 0 to 3.
        /// </summary>
        private sealed class SplitResult { public Mesh Body; public readonly Mesh[] Wheels = new Mesh[4]; public readonly Vector3[] Pivots = new Vector3[4]; public float[] Radii; }
    }
}

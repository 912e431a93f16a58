/*
 * Streams a challenge-mode run's map as a set of numbered chunks, building each chunk's scene
 * objects a few cells per frame and tearing them down in small timed batches. Awake and run
 * changes from the session start the Apply coroutine. Apply drives ApplyChunks, which validates
 * each chunk packet, builds missing ones through BuildChunk, releases unwanted ones, refreshes the
 * shared obstruction layout and confirms every chunk to listeners and the network authority.
 * Chunks under a protected cell (carriage or train) are kept as bare ground and walls until the
 * protected cell leaves their row range. Released objects are parked under an inactive graveyard
 * and dismantled between build steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CallaDex.Cart;
using CallaDex.Combat;
using CallaDex.Items;
using CallaDex.Network;
using CallaDex.Network.Advance;
using CallaDex.Network.Dedicated;
using CallaDex.Network.Proto;
using CallaDex.Player;
using CallaDex.Resource;
using UnityEngine;

namespace CallaDex.Stage
{
    /// <summary>
    /// A large negative execution order makes Unity call this component's event functions, Awake
    /// included, before those of scripts with the default order.
    /// </summary>
    [DefaultExecutionOrder(-30000)]
    public sealed class ChallengeMapView : MonoBehaviour
    {
        /// <summary>
        /// Build budget: how many cells or boundary pieces are generated before yielding a frame.
        /// </summary>
        const int CellsPerFrame = 64;
        /// <summary>
        /// Release budget per ReleaseStep call, capped by both this object count and
        /// ReleaseSecondsPerFrame of wall time.
        /// </summary>
        const int ObjectsPerReleaseFrame = 48;
        const double ReleaseSecondsPerFrame = 0.002;
        /// <summary>
        /// Once more roots than this are waiting, the oldest is released at once instead of
        /// piecemeal.
        /// </summary>
        const int MaxQueuedRoots = 4;
        /// <summary>
        /// A loaded chunk's scene root, its parsed layout, the packet hash it was built from, and
        /// the blockers and resource nodes collected for the obstruction map.
        /// </summary>
        sealed class ChunkRoot
        {
            public GameObject root;
            public ChallengeChunkContract.ChunkLayout layout;
            public string hash;
            public StageRiverBlocker[] blockers;
            public ResourceNode[] nodes;
        }
        [SerializeField] GameObject stonePrefab;
        [SerializeField] GameObject sandPrefab;
        [SerializeField] GameObject chestPrefab;
        [SerializeField] GameObject woodPrefab;
        [SerializeField] ItemDefinition chicken;
        [SerializeField] Transform floor;
        StageLayoutData layout;
        /// <summary>
        /// Chunks currently built, keyed by chunk index.
        /// </summary>
        readonly Dictionary<uint, ChunkRoot> roots = new();
        /// <summary>
        /// Released chunks that still held a protected cell, reduced to ground and walls until that
        /// cell leaves their rows.
        /// </summary>
        readonly Dictionary<uint, ChunkRoot> retiredRoots = new();
        /// <summary>
        /// Roots waiting to be dismantled by ReleaseStep, oldest first.
        /// </summary>
        readonly Queue<GameObject> releaseQueue = new();
        TextAsset startSource;
        /// <summary>
        /// The chunk being built; kept here so a stopped or failed build can be released by
        /// ReleasePending.
        /// </summary>
        GameObject pendingRoot;
        EndlessMapAssets pendingAssets;
        /// <summary>
        /// Inactive holder that hides roots queued for release; created on demand in this
        /// component's scene.
        /// </summary>
        GameObject graveyard;
        AdvanceSession session;
        Coroutine running;
        /// <summary>
        /// Set once a pass has loaded every desired chunk with no error, and never reset except
        /// when the run leaves challenge mode.
        /// </summary>
        bool initialComplete;
        bool startConfigured;
        /// <summary>
        /// Message from a failed start-chunk setup, copied into LastError at the start of each
        /// pass.
        /// </summary>
        string startupError;
        bool quitting;
        bool destroying;
        /// <summary>
        /// Returns a snapshot array of the keys, so callers can iterate while chunks are released.
        /// </summary>
        public IReadOnlyCollection<uint> ActiveIndices => roots.Keys.ToArray();
        public event Action<ChallengeChunkReady> ChunkReady;
        public bool Ready { get; private set; }
        public bool StartupFailed { get; private set; }
        /// <summary>
        /// Sums the meshes owned by terrain views plus each mineral outcrop that has a surface
        /// mesh, across every loaded chunk including inactive children.
        /// </summary>
        public int OwnedMeshCount { get { return roots.Values.Sum(chunk => chunk.root.GetComponentsInChildren<EndlessTerrainView>(true).Sum(terrain => terrain.OwnedMeshCount) + chunk.root.GetComponentsInChildren<MineralOutcropPatch>(true).Count(patch => patch.SurfaceMesh != null)); } }
        public string LastError { get; private set; }

        void Awake()
        {
            // Only runs in play mode; in edit mode the session is not read and no chunks are
            // built.
            if (!Application.isPlaying) return;
            session = AdvanceLink.Session;
            var run = session.Run;
            // A null run also fails this check, so entering without a challenge run marks startup
            // failed and builds nothing.
            if (run?.Mode != RunMode.Challenge)
            {
                StartupFailed = true;
                RecordError(new InvalidOperationException("대기방에서 도전 모드로 출발해 주세요."));
                return;
            }
            session.RunChanged += OnRunChanged;
            // Chunk index 0 carries the spawn and starting road; late is false because the road
            // manager lays the road itself at startup.
            ConfigureStart(run.Chunks.FirstOrDefault(chunk => chunk.Index == 0), false);
            UpdateRoadWindow(run.Chunks);
            running = StartCoroutine(Apply(run.Chunks));
        }

        /// <summary>
        /// Applies spawn, start road and starting-tool resources from chunk 0, at most once per
        /// run. A failure before `completing` is set (bad metadata or position) only records the
        /// error; a failure after it also marks startup failed unless the initial load already
        /// finished. With late true the road is laid immediately because scene startup has already
        /// passed.
        /// </summary>
        void ConfigureStart(ChallengeChunk start, bool late)
        {
            if (startConfigured || start == null) return;
            var completing = false;
            try
            {
                var metadata = ChallengeChunkContract.Read(start.Json, start.Hash);
                if (metadata.index != start.Index || metadata.origin_y != start.OriginY) throw new InvalidOperationException("도전 모드 청크 위치가 일치하지 않습니다.");
                completing = true;
                var data = JsonUtility.FromJson<ChallengeChunkGenerator.Chunk>(start.Json);
                EndlessMapView.ConfigureSpawn(gameObject, data.spawn);
                var road = InScene<RoadStartupLayout>();
                road?.ConfigureFlatProfile(data.startRoad);
                if (late) road?.Lay();
                startSource = new TextAsset(start.Json);
                InScene<StartingToolRespawner>()?.ConfigureRuntimeResources(startSource, late);
                startConfigured = true;
                startupError = null;
                LastError = null;
            }
            catch (Exception error)
            {
                startupError = error.Message;
                if (completing && !initialComplete) StartupFailed = true;
                RecordError(error);
            }
        }

        /// <summary>
        /// Returns the first component of type T in this component's own scene, including inactive
        /// objects, or null; other loaded scenes are ignored.
        /// </summary>
        T InScene<T>() where T : UnityEngine.Component =>
            FindObjectsByType<T>(FindObjectsInactive.Include, FindObjectsSortMode.None)
                .FirstOrDefault(component => component.gameObject.scene == gameObject.scene);
        /// <summary>
        /// Stops any pass in progress and discards its half-built chunk before reacting. Leaving
        /// challenge mode tears down every chunk, retired root and queued release at once and
        /// resets all run state, so a later challenge run starts from scratch.
        /// </summary>
        void OnRunChanged()
        {
            var run = session.Run;
            if (running != null) StopCoroutine(running);
            ReleasePending();
            if (run?.Mode != RunMode.Challenge)
            {
                foreach (var index in roots.Keys.ToArray()) ReleaseChunk(index);
                ReleaseRetired(true);
                FlushReleases();
                RefreshObstruction();
                InScene<RoadManager>()?.ClearActiveChallengeWindow();
                Ready = false;
                initialComplete = false;
                startConfigured = false;
                startupError = null;
                LastError = null;
                InScene<StartingToolRespawner>()?.ConfigureRuntimeResources(null, false);
                if (startSource != null)
                {
                    if (Application.isPlaying) Destroy(startSource);
                    else DestroyImmediate(startSource);
                    startSource = null;
                }
                return;
            }
            // Still in challenge mode: start a fresh pass over the new chunk list, which keeps
            // chunks whose hash is unchanged.
            UpdateRoadWindow(run.Chunks);
            running = StartCoroutine(Apply(run.Chunks));
        }

        void UpdateRoadWindow(IReadOnlyList<ChallengeChunk> chunks)
        {
            if (chunks.Count == 0) return;
            // The road window starts at the lowest chunk origin; ProtectedCells is passed as a
            // method, so the road manager can read current protected cells later.
            InScene<RoadManager>()?.UseActiveChallengeWindow(chunks.Min(chunk => chunk.OriginY), ProtectedCells);
        }

        /// <summary>
        /// Raises ChunkReady and, when a dedicated session or an active NGO link exists, sends the
        /// same message to the authority. An empty hash reports that the chunk failed to load or
        /// register.
        /// </summary>
        void Confirm(ChallengeChunk chunk, string hash, uint runStateVersion)
        {
            if (session == null) return;
            var ready = new ChallengeChunkReady
            {
                Index = chunk.Index,
                Hash = hash,
                Context = session.Context,
                RunStateVersion = runStateVersion
            };
            ChunkReady?.Invoke(ready);
            if (NetworkAuthority.Dedicated is { IsSessionActive: true } ||
                AdvanceLink.Ngo is { IsActive: true })
                AdvanceLink.Current.SendToAuthority(new Envelope { ChallengeChunkReady = ready });
        }

        /// <summary>
        /// Wraps ApplyChunks so that queued releases advance one ReleaseStep per yielded frame
        /// during building, then drains the queue. The finally block disposes the inner pass and
        /// releases any half-built chunk when the coroutine ends or is disposed.
        /// </summary>
        public IEnumerator Apply(IReadOnlyList<ChallengeChunk> chunks)
        {
            var apply = ApplyChunks(chunks);
            try
            {
                while (apply.MoveNext()) { ReleaseStep(); yield return apply.Current; }
                while (releaseQueue.Count > 0) { ReleaseStep(); yield return null; }
            }
            finally
            {
                (apply as IDisposable)?.Dispose();
                ReleasePending();
                running = null;
            }
        }

        /// <summary>
        /// One full reconciliation pass. `index` captures the run version at the start so every
        /// confirmation in this pass reports the same version even if the run changes meanwhile.
        /// </summary>
        IEnumerator ApplyChunks(IReadOnlyList<ChallengeChunk> chunks)
        {
            var index = session == null ? 0 : session.Run?.Version ?? 0;
            Ready = false;
            LastError = startupError;
            // Retired roots whose rows no longer hold a protected cell are released first.
            ReleaseRetired(false);
            var desired = new Dictionary<uint, ChallengeChunk>();
            // Keyed by chunk index; if the list repeats an index, the later entry wins.
            foreach (var chunk in chunks) desired[chunk.Index] = chunk;
            if (session != null && desired.TryGetValue(0, out var start))
                ConfigureStart(start, true);
            var obstructionChanged = false;
            // A loaded chunk is released when it is no longer wanted or its stored packet hash
            // differs from the new packet's hash, so a changed chunk is rebuilt below.
            foreach (var loaded in roots.Keys.ToArray())
                if (!desired.TryGetValue(loaded, out var wanted) || wanted.Hash != roots[loaded].hash) { ReleaseChunk(loaded); obstructionChanged = true; }
            if (obstructionChanged) RefreshObstruction();
            var loadedChunks = new List<(ChallengeChunk chunk, string hash)>();
            var loadedRoots = new List<uint>();
            // Chunks are processed in ascending index order. A chunk that fails hashing,
            // validation or building is confirmed with an empty hash and skipped, so it is missing
            // from roots and Ready stays false.
            foreach (var chunk in desired.Values.OrderBy(value => value.Index))
            {
                string hash;
                ChallengeChunkContract.ChunkLayout data;
                try
                {
                    hash = ChallengeChunkContract.Hash(chunk.Json);
                    data = ChallengeChunkContract.Read(chunk.Json, chunk.Hash);
                    if (data.index != chunk.Index || data.origin_y != chunk.OriginY) throw new InvalidOperationException("도전 모드 청크 위치가 일치하지 않습니다.");
                }
                catch (Exception error) { RecordError(error); loadedChunks.Add((chunk, "")); continue; }
                // Already built with the same hash: only reconfirm it.
                if (roots.ContainsKey(chunk.Index)) { loadedChunks.Add((chunk, hash)); continue; }
                var build = BuildChunk(chunk, data);
                var buildFailed = false;
                // The build iterator is stepped by hand because C# forbids yield return inside a
                // try block that has a catch, and any exception from a build step must be recorded
                // instead of ending the pass.
                while (true)
                {
                    bool advanced;
                    try { advanced = build.MoveNext(); }
                    catch (Exception error) { RecordError(error); buildFailed = true; break; }
                    if (!advanced) break;
                    yield return build.Current;
                }
                (build as IDisposable)?.Dispose();
                // A failed build leaves its partial root in pendingRoot; releasing it keeps roots
                // unchanged for this index.
                if (buildFailed) { ReleasePending(); loadedChunks.Add((chunk, "")); continue; }
                loadedRoots.Add(chunk.Index);
                loadedChunks.Add((chunk, hash));
            }
            var buildAllComplete = false;
            // If rebuilding the obstruction layout fails, every chunk built in this pass is
            // released again and all chunks in the pass are confirmed with an empty hash.
            try { RefreshObstruction(); buildAllComplete = true; }
            catch (Exception error) { RecordError(error); foreach (var loaded in loadedRoots) ReleaseChunk(loaded); }
            foreach (var loaded in loadedChunks) Confirm(loaded.chunk, buildAllComplete ? loaded.hash : "", index);
            TrimBelowActiveWindow();
            // Example: desired indices 0, 1 and 2, with chunk 1 failing validation, leaves two
            // roots for three desired chunks, so neither initialComplete nor Ready becomes true in
            // this pass.
            if (!initialComplete) initialComplete = LastError == null && desired.Count > 0 && desired.Count == roots.Count;
            Ready = initialComplete && LastError == null && desired.Count == roots.Count;
            ArrowFlightPresenter.PrepareStage();
        }

        void RecordError(Exception error)
        {
            LastError = error.Message;
            Debug.LogWarning($"[Challenge load] {error.Message}");
        }

        /// <summary>
        /// Builds one chunk under pendingRoot. Chunk-local rows are shifted by origin_y into
        /// absolute rows: with origin_y 32 and length 16, river cell (3, 5) becomes (3, 37) and
        /// gridHeight is 48. The temporary EndlessMapAssets is destroyed in the finally block
        /// whether or not the build completes.
        /// </summary>
        IEnumerator BuildChunk(ChallengeChunk packet, ChallengeChunkContract.ChunkLayout data)
        {
            var mapLayout = new EndlessFlatMap.Layout
            {
                segment = data.index,
                grid = data.width,
                gridHeight = data.origin_y + data.length,
                goal = null,
                river = data.cells.river.Select(p => new EndlessFlatMap.Cell(p.x, data.origin_y + p.y)).ToArray(),
                mountain = data.cells.mountain.Select(p => new EndlessFlatMap.Cell(p.x, data.origin_y + p.y)).ToArray(),
                points = data.cells.points.Select(p => new EndlessFlatMap.Point { x = p.x, y = data.origin_y + p.y, type = p.type }).ToArray()
            };
            pendingRoot = new GameObject("Chunk" + data.index);
            pendingRoot.transform.SetParent(transform, false);
            var assets = ScriptableObject.CreateInstance<EndlessMapAssets>();
            pendingAssets = assets;
            assets.stone = stonePrefab;
            assets.sand = sandPrefab;
            assets.wood = woodPrefab;
            assets.chest = chestPrefab;
            assets.chicken = chicken;
            try
            {
                // Generated objects go under inactive batches so nothing becomes visible or active
                // until the whole chunk is built; they are then activated one per frame.
                var structure = InactiveBatch("Structure", pendingRoot.transform);
                var terrain = InactiveBatch("Terrain", pendingRoot.transform);
                var terrainObjects = new List<GameObject> { structure, terrain };
                AddFloor(structure.transform, data);
                AddSideWall(structure.transform, "WestWall", -0.5f, data.origin_y);
                AddSideWall(structure.transform, "EastWall", data.width * 2 + 0.5f, data.origin_y);
                // Only the first chunk gets the south boundary, built in slices of CellsPerFrame
                // pieces per frame.
                if (data.index == 0)
                {
                    var boundary = Resources.Load<EndlessBoundaryAssets>("StageData/EndlessBoundaryAssets");
                    if (boundary == null) throw new InvalidOperationException("Missing campaign boundary assets");
                    var steps = 0;
                    foreach (var unused in boundary.BuildChallengeSouth(structure.transform, data.width, 19))
                        if (++steps >= CellsPerFrame) { steps = 0; yield return null; }
                }
                var build = assets.Build(mapLayout, terrain, false, CellsPerFrame, true, terrainObjects);
                try
                {
                    while (build.MoveNext()) yield return build.Current;
                }
                finally
                {
                    (build as IDisposable)?.Dispose();
                }
                foreach (var generated in terrainObjects) generated.transform.SetParent(pendingRoot.transform, false);
                foreach (var renderer in terrainObjects)
                {
                    renderer.SetActive(true);
                    yield return null;
                }
                // Move fixed boundaries into this chunk only after generation succeeds.
                foreach (var name in new[] { "ChunkGround", "WestWall", "EastWall" })
                    structure.transform.Find(name).SetParent(pendingRoot.transform, true);
                var blockers = pendingRoot.GetComponentsInChildren<StageRiverBlocker>(true);
                var nodes = pendingRoot.GetComponentsInChildren<ResourceNode>(true);
                yield return null;
                // Registers the finished chunk with the network world view before it is recorded
                // as loaded.
                IndexChunk(pendingRoot);
                // Dictionary.Add throws for an index already present; ApplyChunks only builds
                // indices missing from roots.
                roots.Add(packet.Index, new ChunkRoot
                {
                    root = pendingRoot,
                    layout = data,
                    hash = packet.Hash,
                    blockers = blockers,
                    nodes = nodes
                });
                pendingRoot = null;
                // A retired root left at this index is replaced by the new chunk and is queued for
                // release.
                if (retiredRoots.Remove(packet.Index, out var reused)) QueueRelease(reused.root);
            }
            finally
            {
                if (assets != null)
                {
                    if (Application.isPlaying) Destroy(assets); else DestroyImmediate(assets);
                }
                if (pendingAssets == assets) pendingAssets = null;
            }
        }

        /// <summary>
        /// Creates the object inactive before parenting, so children added later stay inactive
        /// until the object is switched on.
        /// </summary>
        static GameObject InactiveBatch(string name, Transform parent)
        {
            var result = new GameObject(name);
            result.SetActive(false);
            result.transform.SetParent(parent, false);
            return result;
        }

        /// <summary>
        /// Unregisters and queues the chunk under construction, if any, and destroys the temporary
        /// map assets. Safe to call when nothing is pending.
        /// </summary>
        void ReleasePending()
        {
            if (pendingRoot != null) ForgetChunk(pendingRoot);
            QueueRelease(pendingRoot);
            pendingRoot = null;
            if (pendingAssets == null) return;
            if (Application.isPlaying) Destroy(pendingAssets); else DestroyImmediate(pendingAssets);
            pendingAssets = null;
        }

        /// <summary>
        /// World units are two per cell. Example: width 20, origin_y 32, length 16 gives a ground
        /// centered at (20, -0.15, 80) scaled to 40 by 32.
        /// </summary>
        void AddFloor(Transform parent, ChallengeChunkContract.ChunkLayout data)
        {
            var tile = GameObject.CreatePrimitive(PrimitiveType.Cube);
            tile.name = "ChunkGround";
            tile.transform.SetParent(parent, false);
            tile.transform.position = new Vector3(data.width, -0.15f, (data.origin_y + data.length / 2f) * 2f);
            tile.transform.localScale = new Vector3(data.width * 2, 0.3f, data.length * 2);
            if (floor != null) tile.GetComponent<Renderer>().sharedMaterial = floor.GetComponent<Renderer>()?.sharedMaterial;
        }

        /// <summary>
        /// Walls have a fixed depth of 32 centered at (originY + 8) * 2; for originY 32 that is z
        /// 80.
        /// </summary>
        void AddSideWall(Transform parent, string name, float x, int originY)
        {
            var wall = GameObject.CreatePrimitive(PrimitiveType.Cube);
            wall.name = name;
            wall.transform.SetParent(parent, false);
            wall.transform.position = new Vector3(x, 10f, (originY + 8) * 2);
            wall.transform.localScale = new Vector3(1f, 20f, 32f);
            if (floor != null) wall.GetComponent<Renderer>().sharedMaterial = floor.GetComponent<Renderer>()?.sharedMaterial;
        }

        /// <summary>
        /// Requires index to be in roots, since the indexer throws otherwise. Clears corpses,
        /// roads, bridges, bridge decks and (on the authority) floor items in rows [startY, endY),
        /// sparing protected cells, then unregisters the chunk from the network view. A chunk still
        /// holding a protected cell is retired instead of released.
        /// </summary>
        void ReleaseChunk(uint index)
        {
            var loaded = roots[index];
            var startY = loaded.layout.origin_y;
            var endY = startY + loaded.layout.length;
            if (AdvanceLink.Session.IsChallengeRun)
                HideReleasedCorpses(FindObjectsByType<NetworkPlayer>(FindObjectsSortMode.None)
                    .Where(player => player.gameObject.scene == gameObject.scene), startY, endY);
            var protectedCells = ProtectedCells();
            InScene<RoadManager>()?.RemoveYRange(startY, endY, protectedCells);
            InScene<BridgeManager>()?.RemoveYRange(startY, endY, protectedCells);
            InScene<BridgeDeckView>()?.RemoveYRange(startY, endY, protectedCells);
            if (NetworkAuthority.IsAuthority && AdvanceLink.Ngo is { IsActive: true, IsAuthority: true })
                RemoveReleasedFloorItems(FindObjectsByType<Item>(FindObjectsInactive.Include, FindObjectsSortMode.None), startY, endY, protectedCells);
            ForgetChunk(loaded.root);
            if (protectedCells.Any(cell => cell.y >= startY && cell.y < endY))
            {
                RetireChunk(loaded);
                retiredRoots[index] = loaded;
            }
            else QueueRelease(loaded.root);
            roots.Remove(index);
        }

        /// <summary>
        /// Hides only executed players whose cell row lies in the half-open range [startY, endY);
        /// null entries are skipped.
        /// </summary>
        public static void HideReleasedCorpses(IEnumerable<NetworkPlayer> players, int startY, int endY)
        {
            foreach (var player in players)
            {
                if (player == null) continue;
                var execution = player.GetComponent<PlayerExecutionState>();
                if (execution is not { IsExecuted: true }) continue;
                var cell = RoadGrid.WorldToCell(player.transform.position).y;
                if (cell >= startY && cell < endY) player.HideReleasedCorpse();
            }
        }

        /// <summary>
        /// True for a loose item whose cell row is in [startY, endY) and whose cell is not
        /// protected.
        /// </summary>
        public static bool ReleasedFloorItem(Item item, int startY, int endY, ISet<Vector2Int> protectedCells)
        {
            // Cart cargo and carried items have no disposal authority until released.
            if (item.GetComponentInParent<TrainCart>(true) != null ||
                item.GetComponentInParent<PlayerCarry>(true) != null)
                return false;
            var cell = RoadGrid.WorldToCell(item.transform.position);
            return cell.y >= startY && cell.y < endY && !protectedCells.Contains(cell);
        }

        /// <summary>
        /// A spawned item is despawned only when this peer is its server and is left alone
        /// otherwise; an unspawned item is destroyed locally.
        /// </summary>
        public static void RemoveReleasedFloorItems(IEnumerable<Item> items, int startY, int endY, ISet<Vector2Int> protectedCells)
        {
            foreach (var item in items)
            {
                if (!ReleasedFloorItem(item, startY, endY, protectedCells)) continue;
                if (item.IsSpawned) { if (item.IsServer) item.NetworkObject.Despawn(); }
                else if (Application.isPlaying) Destroy(item.gameObject);
                else DestroyImmediate(item.gameObject);
            }
        }
        /// <summary>
        /// A dedicated world state uses the dedicated client's world view; otherwise the shared
        /// world network state, if any, indexes the chunk.
        /// </summary>
        static void IndexChunk(GameObject root)
        {
            if (WorldReplication.Current is DedicatedWorldState)
                DedicatedSessionClient.Active?.WorldView.IndexChunk(root);
            else WorldNetworkState.Instance?.IndexChunk(root);
        }

        /// <summary>
        /// Unregisters from both world views, whichever exist, regardless of which one indexed the
        /// chunk.
        /// </summary>
        static void ForgetChunk(GameObject root)
        {
            DedicatedSessionClient.Active?.WorldView.ForgetChunk(root);
            WorldNetworkState.Instance?.ForgetChunk(root);
        }

        /// <summary>
        /// Strips a chunk down to its ground and walls by moving every other child into a new
        /// holder that is queued for release. During teardown the whole root is queued instead.
        /// </summary>
        void RetireChunk(ChunkRoot chunk)
        {
            if (destroying || quitting || !gameObject.scene.isLoaded)
            {
                QueueRelease(chunk.root);
                return;
            }
            var assets = new GameObject(chunk.root.name + "RetiredAssets");
            QueueRelease(assets);
            foreach (Transform child in chunk.root.transform.Cast<Transform>().ToArray())
                if (child.name != "ChunkGround" && child.name != "WestWall" && child.name != "EastWall")
                    child.SetParent(assets.transform, true);
        }

        /// <summary>
        /// With force, releases every retired root; otherwise only those whose rows [origin_y,
        /// origin_y + length) contain no protected cell.
        /// </summary>
        void ReleaseRetired(bool force)
        {
            var cells = force ? null : ProtectedCells();
            foreach (var retired in retiredRoots.ToArray())
            {
                var startY = retired.Value.layout.origin_y;
                var endY = startY + retired.Value.layout.length;
                if (force || cells.All(cell => cell.y < startY || cell.y >= endY))
                {
                    QueueRelease(retired.Value.root);
                    retiredRoots.Remove(retired.Key);
                }
            }
        }

        /// <summary>
        /// During destruction, quit or scene unload the root is destroyed outright. Otherwise it is
        /// parked under the inactive graveyard and queued; when the queue exceeds MaxQueuedRoots
        /// the oldest root is released at once.
        /// </summary>
        void QueueRelease(GameObject root)
        {
            if (root == null) return;
            if (destroying || quitting || !gameObject.scene.isLoaded)
            {
                Destroy(root);
                return;
            }
            if (graveyard == null)
            {
                graveyard = new GameObject("ChunkGraveyard");
                graveyard.SetActive(false);
                UnityEngine.SceneManagement.SceneManager.MoveGameObjectToScene(graveyard, gameObject.scene);
            }
            root.transform.SetParent(graveyard.transform, true);
            releaseQueue.Enqueue(root);
            if (releaseQueue.Count > MaxQueuedRoots) EndlessMapAssets.ReleaseRoot(releaseQueue.Dequeue());
        }

        /// <summary>
        /// Makes later release and retire calls destroy directly instead of using the graveyard.
        /// </summary>
        void OnApplicationQuit() => quitting = true;
        /// <summary>
        /// Dismantles queued roots leaf first: each iteration walks down last children to the
        /// deepest one, deactivates, detaches and releases it. A root is dequeued only when it has
        /// no children left, so a root with two leaf children takes three iterations. The time
        /// check follows a release, so each call makes progress.
        /// </summary>
        void ReleaseStep()
        {
            var start = Time.realtimeSinceStartupAsDouble;
            var destroyed = 0;
            while (releaseQueue.Count > 0 && destroyed < ObjectsPerReleaseFrame)
            {
                var root = releaseQueue.Peek();
                if (root == null) { releaseQueue.Dequeue(); continue; }
                var child = root.transform;
                while (child.childCount > 0) child = child.GetChild(child.childCount - 1);
                if (child == root.transform) releaseQueue.Dequeue();
                child.gameObject.SetActive(false);
                child.SetParent(null, true);
                EndlessMapAssets.ReleaseRoot(child.gameObject);
                destroyed++;
                if (Time.realtimeSinceStartupAsDouble - start >= ReleaseSecondsPerFrame) break;
            }
        }

        /// <summary>
        /// Releases everything queued at once, then the graveyard itself with anything still under
        /// it.
        /// </summary>
        void FlushReleases()
        {
            while (releaseQueue.Count > 0) EndlessMapAssets.ReleaseRoot(releaseQueue.Dequeue());
            EndlessMapAssets.ReleaseRoot(graveyard);
            graveyard = null;
        }

        /// <summary>
        /// Collects cells that chunk release must not clear: the carriage's cell and pending
        /// target, and the cell of each active train follower that has a Front. The carriage
        /// transform is taken from KingCarriage when present, otherwise from the mover.
        /// </summary>
        HashSet<Vector2Int> ProtectedCells()
        {
            var cells = new HashSet<Vector2Int>();
            var cart = InScene<KingCarriage>();
            var mover = InScene<KingCarriageMover>();
            // A moving carriage projects its destination as well as its current
            // cell, otherwise a released chunk could be removed under the approach.
            var carriage = cart != null ? cart.transform : mover != null ? mover.transform : null;
            if (carriage != null && carriage.gameObject.activeInHierarchy)
            {
                cells.Add(RoadGrid.WorldToCell(carriage.position));
                if (mover != null && mover.PendingTargetCell.HasValue)
                    cells.Add(mover.PendingTargetCell.Value);
            }
            // When no composer provides a train root, an object named KingTrain is searched for in
            // this scene, inactive ones included.
            var train = InScene<CartTrainComposer>()?.TrainRoot;
            if (train == null)
                train = gameObject.scene.GetRootGameObjects().SelectMany(root => root.GetComponentsInChildren<Transform>(true))
                                  .FirstOrDefault(candidate => candidate.name == "KingTrain");
            if (train != null)
                foreach (var follower in train.GetComponentsInChildren<CartTrainFollower>(true))
                    if (follower.gameObject.activeInHierarchy && follower.Front != null)
                        cells.Add(RoadGrid.WorldToCell(follower.transform.position));
            return cells;
        }

        /// <summary>
        /// Removes roads and bridges in rows [0, lowest loaded origin), sparing protected cells.
        /// With no chunks loaded the range extends to int.MaxValue; a lowest origin of 0 removes
        /// nothing.
        /// </summary>
        void TrimBelowActiveWindow()
        {
            var first = roots.Count == 0 ? int.MaxValue : roots.Values.Min(chunk => chunk.layout.origin_y);
            if (first <= 0) return;
            var protectedCells = ProtectedCells();
            InScene<RoadManager>()?.RemoveYRange(0, first, protectedCells);
            InScene<BridgeManager>()?.RemoveYRange(0, first, protectedCells);
            if (InScene<BridgeDeckView>() is { } deck) deck.RemoveYRange(0, first, protectedCells);
        }

        /// <summary>
        /// Rebuilds the obstruction layout from every loaded chunk's river and mountain cells in
        /// absolute rows. With loaded keys 1 and 2 the height passed is (2 + 1) * 16 = 48 and the
        /// lowest origin is the smaller origin_y. The new layout is installed in the obstruction
        /// map, carriage mover and bridge window before the previous one is destroyed.
        /// </summary>
        void RefreshObstruction()
        {
            var next = ScriptableObject.CreateInstance<StageLayoutData>();
            var origin = new Vector2Int(40, roots.Count == 0 ? 16 : (int)(roots.Keys.Max() + 1) * 16);
            next.Fill(ChallengeChunkContract.LayoutNumber, new Vector2Int(40, origin.y), new Vector2Int(-1, -1),
                roots.Values.SelectMany(chunk => chunk.layout.cells.river.Select(p => new Vector2Int(p.x, chunk.layout.origin_y + p.y))),
                roots.Values.SelectMany(chunk => chunk.layout.cells.mountain.Select(p => new Vector2Int(p.x, chunk.layout.origin_y + p.y))),
                roots.Count == 0 ? 0 : roots.Values.Min(chunk => chunk.layout.origin_y));
            var map = InScene<StageObstructionMap>();
            map?.ConfigureRuntime(next, transform,
                roots.Values.SelectMany(chunk => chunk.blockers).ToArray(),
                roots.Values.SelectMany(chunk => chunk.nodes).ToArray(), true);
            if (map != null) InScene<KingCarriageMover>()?.SetLayout(map.Layout);
            InScene<BridgeManager>()?.UseActiveRiverWindow(ProtectedCells());
            if (layout != null) { if (Application.isPlaying) Destroy(layout); else DestroyImmediate(layout); }
            layout = next;
        }
        /// <summary>
        /// Sets destroying first so every release below destroys directly instead of queuing, then
        /// unsubscribes and tears down pending, loaded and retired chunks and the owned layout and
        /// start text.
        /// </summary>
        void OnDestroy()
        {
            destroying = true;
            if (session != null) session.RunChanged -= OnRunChanged;
            ReleasePending();
            foreach (var index in roots.Keys.ToArray()) ReleaseChunk(index);
            ReleaseRetired(true);
            FlushReleases();
            if (layout != null) { if (Application.isPlaying) Destroy(layout); else DestroyImmediate(layout); }
            if (startSource != null) { if (Application.isPlaying) Destroy(startSource); else DestroyImmediate(startSource); }
        }
    }
}

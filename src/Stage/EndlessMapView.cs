/*
 * Builds the endless-mode stage from the server layout of the current run, but only when that run
 * is in endless mode. Awake passes the run's layout JSON and hash to Build and logs any build
 * failure as a warning. Build parses the layout, adjusts it for the cart count, and places the
 * spawn markers and the train. It then takes a preloaded map for the hash or generates one from
 * prefabs within 30 seconds, parents it, and configures the scene components that read the layout.
 * On failure it releases the map root and clears the loaded state before rethrowing. OnDestroy
 * destroys the layout and text asset that Build created.
 */
using System;
using System.Diagnostics;
using System.Linq;
using CallaDex.Cart;
using CallaDex.Combat;
using CallaDex.Core;
using CallaDex.Items;
using CallaDex.Network.Advance;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace CallaDex.Stage
{
    /// <summary>출발을 공유한 서버 노선으로 무한 맵을 배치하고 프리팹 조각으로 잇습니다.</summary>
    [DefaultExecutionOrder(-30000)]
    public sealed class EndlessMapView : MonoBehaviour
    {
        /// <summary>
        /// These prefabs and the chicken item are copied into a temporary EndlessMapAssets only
        /// when no preloaded map exists for the hash.
        /// </summary>
        [SerializeField] private GameObject stonePrefab;
        [SerializeField] private GameObject sandPrefab;
        [SerializeField] private GameObject chestPrefab;
        [SerializeField] private GameObject woodPrefab;
        [SerializeField] private ItemDefinition chicken;
        [SerializeField] private Transform floor;
        [SerializeField] private Transform destination;
        /// <summary>
        /// The layout and source are created at runtime by Build, and OnDestroy destroys them.
        /// </summary>
        StageLayoutData layout;
        TextAsset source;
        public EndlessTerrainPlan TerrainPlan { get; private set; }
        public string LoadedHash { get; private set; }
        public bool Ready { get; private set; }
        /// <summary>미리 생성된 맵을 받았으면 true입니다.</summary>
        public bool UsedPreloadedMap { get; private set; }
        public EndlessFlatMap.Layout DepartureLayout { get; private set; }

        /// <summary>
        /// The very low execution order makes this Awake run before scripts with a higher order
        /// value.
        /// </summary>
        void Awake()
        {
            var run = AdvanceLink.Session.Run;
            if (run == null || run.Mode != Network.Proto.RunMode.Endless)
                throw new InvalidOperationException("대기방에서 무한 모드로 출발해 주세요.");
            try { Build(run.LayoutJson, run.LayoutHash); }
            catch (Exception e) { Debug.LogWarning("[Endless load] " + e.Message); }
        }

        /// <summary>서버가 확정한 노선으로 맵을 생성해 자식 오브젝트로 붙입니다.</summary>
        public void Build(string json, string hash)
        {
            // Ready becomes true only after a successful build, so a failed Build can be retried
            // but a successful one cannot be repeated.
            if (Ready) throw new InvalidOperationException("진행 중인 맵은 다시 생성할 수 없습니다.");
            GameObject map = null;
            try
            {
                var raw = EndlessFlatMap.Read(json, hash);
                // Three carts are assumed when the game manager or its cart roster is missing.
                var carts = GameManager.Instance?.CartRoster?.Carts.Count ?? 3;
                // Apply runs before raw is stored, described, serialized or used for spawns, so
                // any change it makes is seen by all of them.
                EndlessDeparture.Apply(raw, carts);
                DepartureLayout = raw;
                TerrainPlan = EndlessTerrainPlan.Describe(raw);
                ConfigureSpawn(gameObject, raw.spawn);
                // The adjusted layout is serialized once, so the stage layout data and the tool
                // respawner read the same source.
                source = new TextAsset(JsonUtility.ToJson(raw));
                layout = StageLayoutData.CreateFromSource(EndlessFlatMap.LayoutNumber, source);
                // Take returns null when no preloaded map matches the hash, and a null result
                // triggers generation here.
                map = EndlessMapPreloader.Take(hash);
                UsedPreloadedMap = map != null;
                if (map == null)
                {
                    map = new GameObject("GeneratedMap"); map.SetActive(false);
                    map.transform.SetParent(transform, false);
                    var assets = ScriptableObject.CreateInstance<EndlessMapAssets>();
                    assets.stone = stonePrefab; assets.sand = sandPrefab; assets.wood = woodPrefab;
                    assets.chest = chestPrefab; assets.chicken = chicken;
                    // The enumerator is drained within this frame, and elapsed time is checked
                    // after each step.
                    var build = assets.Build(raw, map, true, int.MaxValue, false, null); var watch = Stopwatch.StartNew();
                    try
                    {
                        while (build.MoveNext()) if (watch.Elapsed.TotalSeconds >= 30) throw new TimeoutException("Endless map loading exceeded 30 seconds");
                        // This catches a final step that crossed 30 seconds, because the loop only
                        // checks the time after MoveNext returns true.
                        if (watch.Elapsed.TotalSeconds >= 30) throw new TimeoutException("Endless map loading exceeded 30 seconds");
                    }
                    finally
                    {
                        (build as IDisposable)?.Dispose();
                        // Destroy is used in play mode and DestroyImmediate otherwise.
                        if (Application.isPlaying) Destroy(assets); else DestroyImmediate(assets);
                    }
                }
                // Both preloaded and generated maps are reparented here before activation.
                map.transform.SetParent(transform, false); map.SetActive(true);
                // StageObstructionMap and RoadStartupLayout must be in the scene, or the null
                // result throws and the catch cleanup runs.
                InScene<StageObstructionMap>().ConfigureRuntime(layout, map.transform, false);
                InScene<StartingToolRespawner>()?.ConfigureRuntimeResources(source, false);
                InScene<RoadStartupLayout>().ConfigureFlatProfile(raw.startRoad, raw.departureRoad);
                if (floor)
                {
                    // Each cell is 2 units wide, so the floor is centred on the grid. For grid 20,
                    // x is 20 and the width is 40.
                    floor.position = new Vector3(raw.grid, -0.15f, raw.gridHeight);
                    floor.localScale = new Vector3(raw.grid * 2, 0.3f, raw.gridHeight * 2);
                }
                if (destination)
                {
                    // This is the goal cell's centre, the same as CellCenter: a goal of (3,7)
                    // gives (7, 0, 15).
                    destination.position = new Vector3((raw.goal.x + .5f) * 2, 0f, (raw.goal.y + .5f) * 2);
                    var marker = destination.GetComponent<StageSpawnMarker>();
                    marker?.Configure(StageSpawnMarker.MarkerKind.Destination, "destination", new Vector2Int(raw.goal.x, raw.goal.y));
                }
                foreach (Transform child in transform)
                    if (child.name == "Boundary") child.gameObject.SetActive(false);
                LoadedHash = hash; Ready = true;
                ArrowFlightPresenter.PrepareStage();
                Debug.Log($"[Endless] loaded segment={raw.segment} hash={hash}");
            }
            catch
            {
                // Here map may still be null if the failure came before Take or generation.
                EndlessMapAssets.ReleaseRoot(map);
                TerrainPlan = null; LoadedHash = null; Ready = false; throw;
            }
        }

        /// <summary>
        /// Moves each spawn marker in the host's scene to its layout cell and then places the
        /// train. Start and KingCarriage markers go to the carriage cell. Player markers labelled 1
        /// to the player count use that player's cell. Tool markers use the first tool whose type
        /// equals their label. Other markers are left in place.
        /// </summary>
        internal static void ConfigureSpawn(GameObject host, EndlessFlatMap.Spawn spawn)
        {
            T Pick<T>() where T : Component =>
                host.scene.GetRootGameObjects().SelectMany(r => r.GetComponentsInChildren<T>(true)).FirstOrDefault();

            var markers = host.scene.GetRootGameObjects().SelectMany(r => r.GetComponentsInChildren<StageSpawnMarker>(true));
            foreach (var marker in markers)
            {
                Vector2Int cell;
                if (marker.Kind == StageSpawnMarker.MarkerKind.Start || marker.Kind == StageSpawnMarker.MarkerKind.KingCarriage)
                    cell = new Vector2Int(spawn.kingCarriage.x, spawn.kingCarriage.y);
                else if (marker.Kind == StageSpawnMarker.MarkerKind.Player && int.TryParse(marker.Label, out int n) && n >= 1 && n <= spawn.players.Length)
                    cell = new Vector2Int(spawn.players[n - 1].x, spawn.players[n - 1].y);
                else if (marker.Kind == StageSpawnMarker.MarkerKind.Tool)
                {
                    var p = spawn.tools.FirstOrDefault(t => t.type == marker.Label);
                    if (p == null) continue;
                    cell = new Vector2Int(p.x, p.y);
                }
                else continue;
                marker.Configure(marker.Kind, marker.Label, cell);
                marker.transform.SetPositionAndRotation(CellCenter(cell.x, cell.y, marker.transform.position.y), Quaternion.identity);
            }
            var king = Pick<KingCarriage>();
            // Single throws unless exactly one transform in the scene is named KingTrain.
            var train = host.scene.GetRootGameObjects().SelectMany(r => r.GetComponentsInChildren<Transform>(true)).Single(t => t.name == "KingTrain");
            // Rotating by the signed angle from the king's forward to world forward around the
            // king turns the train so the king faces north (+Z).
            train.RotateAround(king.transform.position, Vector3.up,
                Vector3.SignedAngle(king.transform.forward, Vector3.forward, Vector3.up));
            // The rotation pivots on the king, so the king has not moved yet. This shift then puts
            // it on its cell centre while keeping its height.
            train.position += CellCenter(spawn.kingCarriage.x, spawn.kingCarriage.y, king.transform.position.y) - king.transform.position;
            Pick<RoadKingPathProvider>().ConfigureStartDirection(RoadDirection.North);
        }

        /// <summary>
        /// Cells are 2 units wide, so cell (3,4) maps to (7, height, 9).
        /// </summary>
        internal static Vector3 CellCenter(int x, int y, float height = 0f) =>
            new Vector3(x * 2 + 1, height, y * 2 + 1);

        /// <summary>
        /// Returns the first matching component in the scene, inactive objects included, or null
        /// when there is none.
        /// </summary>
        T InScene<T>() where T : Component
        {
            return gameObject.scene.GetRootGameObjects().SelectMany(r => r.GetComponentsInChildren<T>(true)).FirstOrDefault();
        }

        void OnDestroy()
        {
            // Destroy is used in play mode and DestroyImmediate otherwise.
            if (Application.isPlaying) { if (layout) Destroy(layout); if (source) Destroy(source); }
            else { if (layout) DestroyImmediate(layout); if (source) DestroyImmediate(source); }
        }
    }
}

/*
 * Builds endless-mode maps under an inactive root over many frames and holds one prepared map for
 * the next segment. Build is a coroutine that lays down boundary, terrain, map points and outcrop
 * nodes, yielding whenever a slice reaches about two milliseconds. The preloader is a single
 * persistent object. It starts that coroutine when the run publishes its next layout, pumps it
 * once per frame under a thirty-second limit, and remembers failures by link, run and hash. Take
 * finishes any remaining steps at once and hands the root to the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using CallaDex.Core;
using CallaDex.Items;
using CallaDex.Network;
using CallaDex.Network.Advance;
using CallaDex.Network.Dedicated;
using CallaDex.Network.Proto;
using CallaDex.Resource;
namespace CallaDex.Stage{
public sealed class EndlessMapAssets:ScriptableObject{
    public GameObject stone,sand,wood,chest;
    public ItemDefinition chicken;
    const int ResourcesPerBatch=16;
    /// <summary>
    /// Phases run in order: boundary, terrain, points, then outcrop nodes built from the chunks
    /// just spawned. cellBudget caps terrain steps and points per slice. Passing activationBatches
    /// groups points into inactive children that the caller activates.
    /// </summary>
    public System.Collections.IEnumerator Build(EndlessFlatMap.Layout map,GameObject root,bool includeBoundary=true,int cellBudget=int.MaxValue,bool extendSeamRows=false,List<GameObject> activationBatches=null){
        // Objects instantiated under an inactive root stay inactive until the caller activates the
        // finished map.
        if(root.activeInHierarchy)throw new InvalidOperationException("Preload root must be inactive");
        double before=Time.realtimeSinceStartupAsDouble;
        if(includeBoundary){
            var boundaryAssets=Resources.Load<EndlessBoundaryAssets>("StageData/EndlessBoundaryAssets");
            if(boundaryAssets==null)throw new InvalidOperationException("Missing campaign boundary assets");
            // Whenever two milliseconds have passed since the last yield, the coroutine yields a
            // frame and restarts the clock.
            foreach(var _ in boundaryAssets.Build(root.transform,map)){if(Time.realtimeSinceStartupAsDouble-before>=0.002){yield return null;before=Time.realtimeSinceStartupAsDouble;}}
        }
        yield return null;before=Time.realtimeSinceStartupAsDouble;
        var view=root.AddComponent<EndlessTerrainView>();int cells=0;
        foreach(var _ in view.BuildSteps(map,includeBoundary,!includeBoundary,extendSeamRows)){
            // Yields after cellBudget steps or two milliseconds, whichever comes first; with
            // int.MaxValue only the time limit applies.
            if(++cells>=cellBudget||Time.realtimeSinceStartupAsDouble-before>=0.002){yield return null;cells=0;before=Time.realtimeSinceStartupAsDouble;}
        }
        yield return null;before=Time.realtimeSinceStartupAsDouble;
        var resourceParent=root.transform;int resources=0;
        foreach(var p in map.points){
            bool resource=p.type.StartsWith("node",StringComparison.Ordinal);
            // nodeStoneM maps to stone and nodeWood to wood. Any other node type maps to sand, and
            // every non-node point becomes a chest.
            var prefab=resource?p.type=="nodeStoneM"?stone:p.type=="nodeWood"?wood:sand:chest;
            if(prefab==null)throw new InvalidOperationException("Missing procedural prefab: "+p.type);
            // Every sixteenth point starts a new inactive batch under root, and chests are counted
            // too: points 0 to 15 go into Resources0 and points 16 to 31 into Resources1.
            if(activationBatches!=null&&resources%ResourcesPerBatch==0){
                var batch=new GameObject("Resources"+(resources/ResourcesPerBatch));batch.SetActive(false);batch.transform.SetParent(root.transform,false);activationBatches.Add(batch);resourceParent=batch.transform;
            }
            resources++;
            // Cells are two units wide and objects sit at cell centres, so point (3,5) lands at
            // (7,0,11).
            var go=UnityEngine.Object.Instantiate(prefab,resourceParent);go.name=p.type+"_"+p.x+"_"+p.y;go.transform.position=new Vector3(p.x*2+1,0,p.y*2+1);
            if(resource&&p.type!="nodeWood")FitResource(go);
            // The runtime id is a hash of the cell coordinates, with 0 replaced by 1; point (0,0)
            // hashes to 0 and gets id 1. Trees get a chopping visual only in play mode and only
            // when they have no AcornTreeReward.
            if(resource){int runtimeId=unchecked(p.x*73856093^p.y*19349663);go.GetComponent<ResourceNode>().ConfigureRuntimeId(runtimeId==0?1:runtimeId);if(Application.isPlaying&&p.type=="nodeWood"&&go.GetComponent<AcornTreeReward>()==null){if(!go.TryGetComponent(out ChoppableTreeVisual treeVisual))treeVisual=go.AddComponent<ChoppableTreeVisual>();treeVisual.Initialize(-1);}}
            else
            {
                if(!go.TryGetComponent(out LootChest lootChest))lootChest=go.AddComponent<LootChest>();lootChest.ConfigureProcedural(null);
                if(go.GetComponentInChildren<Collider>(true)==null)go.AddComponent<BoxCollider>();
                // Raises the chest so the bottom of its mesh bounds meets its pivot height. A
                // pivot at y 0 with a bounds bottom of -0.4 moves up by 0.4.
                if(TryWorldBounds(go,out var chestBounds))go.transform.position+=Vector3.up*(go.transform.position.y-chestBounds.min.y);
            }
            if(++cells>=cellBudget||Time.realtimeSinceStartupAsDouble-before>=0.002){yield return null;cells=0;before=Time.realtimeSinceStartupAsDouble;}
        }
        foreach(var _ in MineralOutcrop.BuildNodes(root.GetComponentsInChildren<ResourceNodeChunks>(true),false))if(Time.realtimeSinceStartupAsDouble-before>=0.002){yield return null;before=Time.realtimeSinceStartupAsDouble;}
    }
    /// <summary>
    /// Deactivates the root, lets terrain views and outcrop patches release what they own, then
    /// destroys it. DestroyImmediate is used outside play mode, where Destroy is unavailable.
    /// </summary>
    public static void ReleaseRoot(GameObject root){if(root==null)return;root.SetActive(false);foreach(var view in root.GetComponentsInChildren<EndlessTerrainView>(true))view.ReleaseOwned();foreach(var patch in root.GetComponentsInChildren<MineralOutcropPatch>(true))patch.ReleaseOwned();if(Application.isPlaying)UnityEngine.Object.Destroy(root);else UnityEngine.Object.DestroyImmediate(root);}
    /// <summary>
    /// Scales the object so its larger horizontal extent becomes 1.75 units; a rock 3.5 units wide
    /// is halved. The 0.01 floor avoids dividing by zero.
    /// </summary>
    static void FitResource(GameObject go){if(TryWorldBounds(go,out var b))go.transform.localScale*=1.75f/Mathf.Max(0.01f,Mathf.Max(b.size.x,b.size.z));}
    /// <summary>
    /// Transforms all eight corners of each mesh's local bounds to world space and encloses them.
    /// Meshes without a shared mesh are skipped, and false means no mesh contributed.
    /// </summary>
    static bool TryWorldBounds(GameObject go,out Bounds bounds){var meshes=go.GetComponentsInChildren<MeshFilter>(true);bool any=false;bounds=new Bounds();foreach(var mesh in meshes){if(mesh.sharedMesh==null)continue;var local=mesh.sharedMesh.bounds;for(int i=0;i<8;i++){var world=mesh.transform.TransformPoint(local.center+Vector3.Scale(local.extents,new Vector3((i&1)==0?-1:1,(i&2)==0?-1:1,(i&4)==0?-1:1)));if(!any){bounds=new Bounds(world,Vector3.zero);any=true;}else bounds.Encapsulate(world);}}return any;}
}
/// <summary>
/// Fields root, hash, owner and runId describe the map being prepared. The failed fields keep the
/// last failure after Discard.
/// </summary>
public sealed class EndlessMapPreloader:MonoBehaviour{
    static EndlessMapPreloader instance;
    /// <summary>
    /// True only once the build has finished and the root is still held; Take ends this by giving
    /// the root away.
    /// </summary>
    public static bool Ready=>instance!=null&&instance.root!=null&&instance.build==null;
    public static string PreparedHash=>instance==null?"":instance.hash;
    public static bool PreparationFailed=>instance!=null&&instance.ValidOwnerForFailure();
    /// <summary>
    /// A failure counts only for the same link object, the same active run, and a hash equal to the
    /// run's current next layout. A new run or a new layout therefore lifts it.
    /// </summary>
    bool ValidOwnerForFailure()=>ReferenceEquals(failedOwner,AdvanceLink.Current)&&failedRun==AdvanceLink.Session.RunId&&AdvanceLink.Session.IsRunActive&&!string.IsNullOrEmpty(failedHash)&&failedHash==AdvanceLink.Session.Run?.NextLayoutHash;
    public static string PreparationStatus{get{var run=AdvanceLink.Session.Run;if(run==null||string.IsNullOrEmpty(run.NextLayoutHash))return "다음 지형 생성 대기 중";if(PreparationFailed)return "맵 준비 실패 · 출발할 수 없습니다";return Ready&&PreparedHash==run.NextLayoutHash?"다음 맵 준비 완료":"다음 맵 불러오는 중 · 정비를 계속할 수 있습니다";}}
    public static bool Contains(Component component)=>component!=null&&instance!=null&&instance.root!=null&&component.transform.IsChildOf(instance.root.transform);
    public static double LastPreparationMilliseconds{get;private set;}
    public static double LastLargestSliceMilliseconds{get;private set;}
    public static double LastDepartureFinishMilliseconds{get;private set;}
    /// <summary>
    /// Resets statics at subsystem registration, so a play session without a domain reload starts
    /// with no instance and zeroed timings.
    /// </summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]static void ResetStatic(){instance=null;LastPreparationMilliseconds=LastLargestSliceMilliseconds=LastDepartureFinishMilliseconds=0;}
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]static void Initialize(){Ensure();}
    static EndlessMapPreloader Ensure(){if(instance==null){var go=new GameObject("Endless map preloader");DontDestroyOnLoad(go);instance=go.AddComponent<EndlessMapPreloader>();}return instance;}
    GameObject root;string hash="";IAdvanceLink owner;uint runId;
    string failedHash="";IAdvanceLink failedOwner;uint failedRun;
    System.Collections.IEnumerator build;Coroutine pump;double started;
    bool ValidOwner()=>ReferenceEquals(owner,AdvanceLink.Current)&&AdvanceLink.Session.IsRunActive&&runId==AdvanceLink.Session.RunId;
    void Update(){
        if(!SimulationTime.Advancing)return;
        var run=AdvanceLink.Session.Run;
        // Drops the prepared map once its owner is stale, or once its hash is neither the next nor
        // the current layout.
        if(root!=null&&(!ValidOwner()||(run.NextLayoutHash!=hash&&run.LayoutHash!=hash)))Discard();
        if(run==null||!AdvanceLink.Session.IsRunActive){failedHash="";return;}
        var intermission=SceneManager.GetSceneByName("IntermissionSandbox");
        // Preparation is requested every frame while the intermission scene is loaded. RequestNext
        // returns early when that hash is already prepared or has failed.
        if(intermission.IsValid()&&intermission.isLoaded&&!string.IsNullOrEmpty(run.NextLayoutHash))RequestNext();
    }
    public static void RequestNext(){
        if(!Application.isPlaying)return;
        var manager=Ensure();
        // Only endless runs whose next segment directly follows the current one are preloaded.
        var run=AdvanceLink.Session.Run;if(run==null||run.Mode!=RunMode.Endless||run.NextSegment!=run.Segment+1||string.IsNullOrEmpty(run.NextLayoutHash))return;
        if(manager.ValidOwner()&&manager.hash==run.NextLayoutHash)return;
        if(manager.ValidOwnerForFailure())return;
        manager.Discard();
        try{
            var layout=EndlessFlatMap.Read(run.NextLayoutJson,run.NextLayoutHash);
            if(layout.segment!=run.NextSegment)throw new InvalidOperationException("Preload segment mismatch");
            var assets=Resources.Load<EndlessMapAssets>("StageData/EndlessMapAssets");
            if(assets==null)throw new InvalidOperationException("Missing EndlessMapAssets");
            manager.owner=AdvanceLink.Current;manager.runId=AdvanceLink.Session.RunId;manager.hash=run.NextLayoutHash;
            // The root is made inactive before Build runs, which Build requires. It is parented to
            // this persistent object so it survives scene loads.
            manager.root=new GameObject("PreparedEndlessMap");manager.root.SetActive(false);manager.root.transform.SetParent(manager.transform,false);
            manager.build=assets.Build(layout,manager.root,true,int.MaxValue);
            manager.started=Time.realtimeSinceStartupAsDouble;LastLargestSliceMilliseconds=0;
            manager.pump=manager.StartCoroutine(manager.Run());
        }catch(Exception error){manager.Fail(run.NextLayoutHash,error);}
    }
    System.Collections.IEnumerator Run(){while(build!=null){if(!Step())yield break;yield return null;}}
    bool Step(){
        double before=Time.realtimeSinceStartupAsDouble;
        try{
            // The timeout is checked before and after MoveNext, so a slice that crosses thirty
            // seconds still fails.
            if(before-started>=30)throw new TimeoutException("Endless preload exceeded 30 seconds");
            bool more=build.MoveNext();
            if(Time.realtimeSinceStartupAsDouble-started>=30)throw new TimeoutException("Endless preload exceeded 30 seconds");
            LastLargestSliceMilliseconds=Math.Max(LastLargestSliceMilliseconds,(Time.realtimeSinceStartupAsDouble-before)*1000);
            if(more)return true;
            (build as IDisposable)?.Dispose();build=null;pump=null;
            LastPreparationMilliseconds=(Time.realtimeSinceStartupAsDouble-started)*1000;
            Debug.Log($"[Endless preload] ready hash={hash} elapsedMs={LastPreparationMilliseconds:F1} maxSliceMs={LastLargestSliceMilliseconds:F1}");
        }
        catch(Exception error){Fail(hash,error);}
        return false;
    }
    void Fail(string requestedHash,Exception error){
        Discard();failedHash=requestedHash;failedOwner=AdvanceLink.Current;failedRun=AdvanceLink.Session.RunId;
        Debug.LogWarning("[Endless preload] Map preparation failed: "+error.Message);
        AdvanceLink.Session.Journey.GenerationFailed();
        var dedicated=DedicatedSessionClient.Active;var network=NetworkAuthority.Dedicated;
        // Reports to the dedicated server while its session is active. Otherwise it reports to a
        // spawned SessionDirector, and failing that to the GameManager.
        if(network!=null&&network.IsSessionActive&&dedicated!=null)dedicated.Send(new Envelope{SceneFailed=new SceneFailed{SceneId=4,Generation=dedicated.SceneGeneration,Detail="Endless preload failed"}});
        else{var director=UnityEngine.Object.FindAnyObjectByType<SessionDirector>();if(director!=null&&director.IsSpawned)director.ReportEndlessPreloadFailed(requestedHash);else GameManager.Instance?.FinishEndlessFailure();}
    }
    bool FailedMap(string requestedHash)=>ReferenceEquals(failedOwner,AdvanceLink.Current)&&failedRun==AdvanceLink.Session.RunId&&failedHash==requestedHash&&!string.IsNullOrEmpty(failedHash);
    public static GameObject Take(string requestedHash){
        // A hash that already failed for this link and run throws here instead of returning null.
        if(instance!=null&&instance.FailedMap(requestedHash))throw new InvalidOperationException("Failed endless map cannot be loaded again");
        if(instance==null||!instance.ValidOwner()||instance.hash!=requestedHash)return null;
        var manager=instance;if(manager.pump!=null){manager.StopCoroutine(manager.pump);manager.pump=null;}
        double before=Time.realtimeSinceStartupAsDouble;
        // Finishes the remaining steps synchronously; the time spent becomes
        // LastDepartureFinishMilliseconds.
        while(manager.build!=null&&manager.Step()){}
        LastDepartureFinishMilliseconds=(Time.realtimeSinceStartupAsDouble-before)*1000;
        if(manager.root==null||manager.FailedMap(requestedHash))throw new InvalidOperationException("Failed endless map cannot be loaded again");
        // Ownership passes to the caller; nulling root keeps a later Discard from destroying the
        // returned map.
        var result=manager.root;manager.root=null;manager.hash="";manager.owner=null;if(result!=null)result.name="GeneratedMap";return result;
    }
    /// <summary>
    /// Unlike Discard alone, this also forgets a recorded failure, so the same hash can be
    /// requested again.
    /// </summary>
    public static void Clear(){if(instance!=null){instance.Discard();instance.failedHash="";}}
    void Discard(){if(pump!=null)StopCoroutine(pump);pump=null;(build as IDisposable)?.Dispose();build=null;EndlessMapAssets.ReleaseRoot(root);root=null;hash="";owner=null;runId=0;}
    void OnDestroy(){Discard();if(instance==this)instance=null;}
}
}

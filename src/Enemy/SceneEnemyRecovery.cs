/*
 * Finds a drop point near a bandit for its stolen holding and asks the scene's item spawners to
 * restore it there. RefreshSpace fingerprints live items, players, living bandits and solid
 * colliders, and bumps spaceRevision whenever the fingerprint differs. TryReturn caches each
 * bandit's outcome against that revision, its position and its holding. An unchanged situation
 * therefore reuses the earlier point or earlier failure instead of searching again. Collider and
 * hierarchy lists are rebuilt only when scene roots, transform shape, the map's navigation version
 * or the tracked object-set versions change.
 */
using System;
using System.Collections.Generic;
using CallaDex.Network.Proto;
using CallaDex.Network.Advance;
using CallaDex.Combat;
using CallaDex.Stage;
using CallaDex.Resource;
using CallaDex.Items;
using CallaDex.Core;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace CallaDex.Enemy{
    public sealed class SceneEnemyRecovery
    {
        readonly List<Item> items=new List<Item>();
        readonly List<Vector2> occupants=new List<Vector2>();
        readonly EnemyEscape.ReturnBuffer returnBuffer=new EnemyEscape.ReturnBuffer();
        readonly List<ItemSpawner> spawners=new List<ItemSpawner>();
        /// <summary>
        /// This is the ItemSpawner set version last copied into spawners. The value -1 forces the
        /// first rebuild.
        /// </summary>
        int spawnerMembership=-1;
        readonly List<Collider> colliders=new List<Collider>(),colliderBuffer=new List<Collider>();
        readonly List<Transform> transformBuffer=new List<Transform>();
        readonly List<(Transform parent,int children,int components)> hierarchy=new List<(Transform,int,int)>();
        List<GameObject> roots=new List<GameObject>(),nextRoots=new List<GameObject>();
        uint? mapVersion;
        /// <summary>
        /// These are the versions seen at the last collider rebuild. The value -1 makes the first
        /// RefreshSpace rebuild everything.
        /// </summary>
        int itemMembership=-1,nodeMembership=-1,chestMembership=-1,navigationRevision=-1;
        /// <summary>
        /// Cached results tagged with an older value are treated as stale.
        /// </summary>
        int spaceRevision;
        readonly StageObstructionMap map;
        readonly EnemyNavigationWorld navigation;
        /// <summary>
        /// Fingerprint entries are compared element by element with the previous call. The two
        /// lists are swapped instead of reallocated.
        /// </summary>
        List<(UnityEngine.Object identity,Vector3 center,Vector3 size,Quaternion rotation,
            ulong instanceId,int layer,bool active)>
            states=new List<(UnityEngine.Object,Vector3,Vector3,Quaternion,ulong,int,bool)>(),
            nextStates=new List<(UnityEngine.Object,Vector3,Vector3,Quaternion,ulong,int,bool)>();
        /// <summary>
        /// A null point records a failed search, so it is not repeated while nothing changes.
        /// </summary>
        readonly Dictionary<ulong,(int space,Vector2 position,Holding holding,Vector3? point)> results=
            new Dictionary<ulong,(int,Vector2,Holding,Vector3?)>();
        /// <summary>
        /// This counts only the searches actually run, which are the cache misses.
        /// </summary>
        public int ReturnSearchCount{get;private set;}
        bool hasSupply;
        StageLayoutData supplyLayout;
        TextAsset supplySource;
        Vector3 supplyPoint;

        public SceneEnemyRecovery(StageObstructionMap map)
        {
            this.map=map;
            navigation=new EnemyNavigationWorld(map,false);
        }

        public bool TryReturn(EnemyBandit bandit,IReadOnlyList<EnemyBandit> bandits,out Vector3 point){
            point=default;
            Holding holding=bandit.Theft.Stolen;
            if(holding==null||map==null||map.Layout==null)return false;
            RefreshSpace(bandit,bandits);
            bool fresh=results.TryGetValue(bandit.InstanceId,out var old)&&
                old.space==spaceRevision&&old.position.Equals(bandit.Position)&&
                Equals(old.holding,holding);
            // A cached failure returns at once.
            if(fresh&&!old.point.HasValue)return false;
            // If an item with the stolen instance id already exists in the scene, nothing is
            // restored.
            foreach(var item in items)if(item.InstanceId==holding.InstanceId)return false;
            Vector3 chosen=fresh?old.point.Value:default;
            Vector3 origin=new Vector3(bandit.Position.x,0,bandit.Position.y);
            if(!fresh){
                ReturnSearchCount++;
                // Supply parses the layout JSON, so its point is recomputed only when the layout
                // or its source asset changes.
                if(!hasSupply||supplyLayout!=map.Layout||supplySource!=map.Layout.SourceLayout){
                    supplyLayout=map.Layout;supplySource=supplyLayout.SourceLayout;
                    supplyPoint=Supply(supplyLayout);hasSupply=true;
                }
                // A candidate must be walkable and at least 0.6 from occupants. It must also be at
                // least 0.45 horizontally from live items, on flat ground, and free of
                // non-animated colliders in a 0.4 sphere half a unit up. The last accepted
                // candidate is kept in chosen.
                bool found=EnemyEscape.TryReturnPosition(origin,map.GridSize,supplyPoint,candidate=>{
                    if(!navigation.CanMove(candidate,candidate))return false;
                    Vector2 point2d=new Vector2(candidate.x,candidate.z);
                    foreach(var occupied in occupants)if((occupied-point2d).magnitude<0.6f)return false;
                    foreach(var item in items)if(item!=null){
                        Vector2 drop=new Vector2(item.transform.position.x-candidate.x,
                            item.transform.position.z-candidate.z);
                        if(drop.magnitude<0.45f)return false;
                    }
                    if(!TryGround(candidate,out Vector3 ground))return false;
                    foreach(var blocker in Physics.OverlapSphere(ground+Vector3.up*0.5f,0.4f,
                        Physics.AllLayers,QueryTriggerInteraction.Ignore))
                        if(blocker.GetComponentInParent<Animator>()==null)return false;
                    chosen=ground;return true;
                },out _,returnBuffer);
                results[bandit.InstanceId]=(spaceRevision,bandit.Position,holding,
                    found?chosen:(Vector3?)null);
                if(!found)return false;
            }
            // Spawners are sorted by entity id so that they are tried in the same order every
            // time.
            if(spawnerMembership!=SceneObjects<ItemSpawner>.Version){
                spawners.Clear();
                foreach(var spawner in SceneObjects<ItemSpawner>.Objects)
                    if(spawner!=null&&spawner.gameObject.scene==map.gameObject.scene)spawners.Add(spawner);
                spawners.Sort((a,b)=>a.GetEntityId()<b.GetEntityId()?-1:a.GetEntityId()>b.GetEntityId()?1:0);
                spawnerMembership=SceneObjects<ItemSpawner>.Version;
            }
            foreach(var spawner in spawners){
                if(spawner==null||!spawner.isActiveAndEnabled)continue;
                // The spawner receives a callback that clears the bandit's stolen holding. On
                // success the cache entry is dropped.
                if(spawner.TryRestore(holding,chosen,
                    ()=>bandit.Theft.ReleaseStolen(holding.InstanceId),out var item)){
                    point=chosen;
                    results.Remove(bandit.InstanceId);
                    return true;
                }
            }
            return false;
        }

        void RefreshSpace(EnemyBandit bandit,IReadOnlyList<EnemyBandit> bandits){
            Scene scene=map.gameObject.scene;
            int itemVersion=SceneObjects<Item>.Version,nodeVersion=SceneObjects<ResourceNode>.Version,
                chestVersion=SceneObjects<LootChest>.Version;
            nextRoots.Clear();scene.GetRootGameObjects(nextRoots);
            // A changed root list, a changed child or component count on any transform, or a
            // destroyed collider marks the space dirty.
            bool space=roots.Count!=nextRoots.Count;
            for(int i=0;!space&&i<roots.Count;i++)space=roots[i]!=nextRoots[i];
            foreach(var item in hierarchy)if(item.parent==null||item.parent.childCount!=item.children||
                item.parent.gameObject.GetComponentCount()!=item.components){space=true;break;}
            foreach(var collider in colliders)if(collider==null){space=true;break;}
            if(space||mapVersion!=map.NavigationVersion||
                itemMembership!=itemVersion||nodeMembership!=nodeVersion||chestMembership!=chestVersion){
                colliders.Clear();hierarchy.Clear();
                foreach(var root in nextRoots){
                    // Inactive objects are included, so a later activation appears as a state
                    // change without a rebuild.
                    root.GetComponentsInChildren(true,colliderBuffer);
                    colliders.AddRange(colliderBuffer);
                    root.GetComponentsInChildren(true,transformBuffer);
                    foreach(var node in transformBuffer)
                        hierarchy.Add((node,node.childCount,node.gameObject.GetComponentCount()));
                }
                // Sorting by entity id keeps the fingerprint order stable, which lets the
                // element-wise comparison work.
                colliders.Sort((a,b)=>a.GetEntityId()<b.GetEntityId()?-1:a.GetEntityId()>b.GetEntityId()?1:0);
                mapVersion=map.NavigationVersion;itemMembership=itemVersion;
                nodeMembership=nodeVersion;chestMembership=chestVersion;
            }
            (nextRoots,roots)=(roots,nextRoots);
            items.Clear();occupants.Clear();nextStates.Clear();
            foreach(var item in SceneObjects<Item>.Objects)
                if(item!=null&&item.gameObject.scene==scene&&item.gameObject.activeInHierarchy&&
                    item.Amount>0){
                    items.Add(item);
                    // For items, the amount fills the layer slot, so a changed stack size changes
                    // the fingerprint.
                    nextStates.Add((item,item.transform.position,default,Quaternion.identity,
                        item.InstanceId,item.Amount,true));
                }
            foreach(var (_,player) in SceneCombatWorld.Players(AdvanceLink.Current))
                if(player.gameObject.scene==scene)occupants.Add(new Vector2(
                    player.transform.position.x,player.transform.position.z));
            foreach(var point in occupants)nextStates.Add((null,new Vector3(point.x,0,point.y),
                default,Quaternion.identity,0,0,true));
            foreach(var other in bandits){
                // !(Hp>0) also skips NaN health. The current bandit is fingerprinted but not
                // counted as an occupant, so it never blocks its own drop point.
                if(!(other.Hp>0))continue;
                if(other!=bandit)occupants.Add(other.Position);
                nextStates.Add((null,new Vector3(other.Position.x,0,other.Position.y),default,
                    Quaternion.identity,other.InstanceId,0,true));
            }
            // Moved transforms are pushed into physics first, so the bounds read here and the
            // later ray and overlap queries see current positions.
            Physics.SyncTransforms();
            foreach(var collider in colliders){
                if(collider==null||!collider.enabled||!collider.gameObject.activeInHierarchy||
                    collider.isTrigger||collider.GetComponentInParent<Animator>()!=null)continue;
                nextStates.Add((collider,collider.bounds.center,collider.bounds.size,
                    collider.transform.rotation,0,collider.gameObject.layer,
                    collider.enabled&&collider.gameObject.activeInHierarchy&&!collider.isTrigger)); 
                // Mesh colliders also record their mesh and convex flag, so swapping the mesh
                // changes the fingerprint.
                if(collider is MeshCollider mesh)nextStates.Add((mesh.sharedMesh,
                    Vector3.zero,Vector3.zero,Quaternion.identity,0,0,mesh.convex));
            }
            int revision=navigation.Revision;
            // A change in navigation revision alone also bumps spaceRevision.
            bool same=navigationRevision==revision&&states.Count==nextStates.Count;
            for(int i=0;same&&i<states.Count;i++)same=states[i].Equals(nextStates[i]);
            if(!same)spaceRevision++;
            navigationRevision=revision;
            (nextStates,states)=(states,nextStates);
        }

        static bool TryGround(Vector3 point,out Vector3 ground)
        {
            ground=default;
            RaycastHit best=default;bool found=false;
            // The ray starts 3 units above and runs 6 units down. It ignores items and animated
            // objects and keeps the nearest remaining hit.
            foreach(var hit in Physics.RaycastAll(point+Vector3.up*3,Vector3.down,6f,
                Physics.AllLayers,QueryTriggerInteraction.Ignore))
                if(hit.collider.GetComponentInParent<Item>()==null&&
                    hit.collider.GetComponentInParent<Animator>()==null&&
                    (!found||hit.distance<best.distance)){best=hit;found=true;}
            // This rejects ground with a normal y below 0.7 (steeper than about 45.6 degrees),
            // ground more than 0.5 off the candidate height, and blockers.
            if(!found||best.normal.y<0.7f||Mathf.Abs(best.point.y-point.y)>0.5f||
                PlayerDropController.IsBlocker(best.collider))return false;
            ground=best.point;return true;
        }
        static Vector3 Supply(StageLayoutData data){
            var layout=data.SourceLayout==null?null:
                JsonUtility.FromJson<Layout>(data.SourceLayout.text);
            var spawn=layout==null?null:layout.spawn;
            // The first non-empty list wins, in order: starting resources, tools, players, then
            // the carriage cell. Null or empty arrays fall through.
            var cell=spawn==null?null:spawn.startingResources is {Length:>0}?spawn.startingResources[0]:
                spawn.tools is {Length:>0}?spawn.tools[0]:
                spawn.players is {Length:>0}?spawn.players[0]:spawn.kingCarriage;
            // With no cell at all, the point has NaN for x and z.
            return cell==null?new Vector3(float.NaN,0,float.NaN):
                RoadGrid.CellToWorld(new Vector2Int(cell.x,cell.y),0f);
        }

        /// <summary>
        /// These classes are serializable with public fields so that JsonUtility can fill them by
        /// name.
        /// </summary>
        [Serializable] sealed class Layout {public Spawn spawn;}
        [Serializable] sealed class Spawn {public Cell[] startingResources,tools,players;
            public Cell kingCarriage;}
        [Serializable] sealed class Cell {public int x,y;}
    }
}

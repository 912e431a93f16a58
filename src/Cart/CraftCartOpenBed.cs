/*
 * Replaces every readable mesh named WoodenWagon under the cart's Visual child with a copy that
 * lacks the upper boards. The three lists are parallel, so index i pairs a filter with its
 * original and its copy. RemoveUpperBoards groups vertices into boards with a union-find over
 * shared positions and triangle connections, then keeps or drops whole boards based on their
 * bounds in cart space. Dispose puts back each original where the filter still shows the copy, and
 * then destroys the copies.
 */
using System.Collections.Generic; using UnityEngine;
namespace CallaDex.Cart {
/// <summary>
/// 제작 수레의 "WoodenWagon" 메시에서 위판만 뺀 복사본을 만들어 쓰고, Dispose 시 원본 메시를 되돌린다.
/// </summary>
public sealed class CraftCartOpenBed : System.IDisposable {
 readonly List<MeshFilter> filters=new(); readonly List<Mesh> originals=new(),copies=new();
 public CraftCartOpenBed(Transform cart){
  Transform visual=cart.Find("Visual");
  if(visual==null) return;
  foreach(var filter in visual.GetComponentsInChildren<MeshFilter>(true)){
   // Vertex and triangle arrays must be readable on the CPU, so non-readable meshes are left as
   // they are.
   var source=filter.sharedMesh; if(source==null||source.name!="WoodenWagon"||!source.isReadable) continue;
   // This matrix maps mesh-local points into cart-local space, so the height thresholds apply in
   // cart space however the filter's object is placed.
   var copy=RemoveUpperBoards(source,cart.worldToLocalMatrix*filter.transform.localToWorldMatrix);
   filters.Add(filter); originals.Add(source); copies.Add(copy); filter.sharedMesh=copy;
  }
 }
 // 같은 위치의 정점과 삼각형 연결로 정점을 판 단위로 묶고,
 // 수레 로컬 높이 0.835 m 이상에서 시작해 1 m 를 넘는 판만 제거한다.
 static Mesh RemoveUpperBoards(Mesh source,Matrix4x4 toCart){
  var vertices=source.vertices; var local=new Vector3[vertices.Length]; var parent=new int[vertices.Length];
  for(var i=0;i<parent.Length;i++) parent[i]=i;
  // Find uses path halving, pointing each visited node at its grandparent, which keeps the chains
  // short.
  int Find(int index){while(parent[index]!=index){parent[index]=parent[parent[index]];index=parent[index];}return index;}
  void Join(int a,int b)=>parent[Find(a)]=Find(b);
  var coordinates=new Dictionary<Vector3Int,int>(); // 0.01 mm 단위로 양자화해 독립된 정점 복제도 같은 판으로 연결
  for(var i=0;i<vertices.Length;i++){
   var point=local[i]=toCart.MultiplyPoint3x4(vertices[i]);
   var key=new Vector3Int(Mathf.RoundToInt(point.x*100000),Mathf.RoundToInt(point.y*100000),Mathf.RoundToInt(point.z*100000));
   if(coordinates.TryGetValue(key,out var first))Join(i,first);else coordinates.Add(key,i);
  }
  var triangles=source.triangles;
  // Joining all three corners of each triangle gives every connected surface a single root.
  for(var i=0;i<triangles.Length;i+=3){Join(triangles[i],triangles[i+1]);Join(triangles[i],triangles[i+2]);}
  var panels=new Dictionary<int,Bounds>(); // 판 구획 번호별 로컬 경계 상자
  for(var i=0;i<vertices.Length;i++){int root=Find(i);if(!panels.TryGetValue(root,out var bounds))bounds=new Bounds(local[i],Vector3.zero);
   bounds.Encapsulate(local[i]);panels[root]=bounds;}
  var copy=Object.Instantiate(source); copy.name="Craft wagon open bed";
  for(var sub=0;sub<source.subMeshCount;sub++){
   var source_triangles=source.GetTriangles(sub); var retained=new List<int>(source_triangles.Length);
   for(var i=0;i<source_triangles.Length;i+=3){
    var triangle=panels[Find(source_triangles[i])];
    // A board spanning 0.9 to 1.05 is removed, but one spanning 0.5 to 1.2 is kept because it
    // starts below 0.835.
    var removed=triangle.min.y>=.835f&&triangle.max.y>1;
    if(!removed){retained.Add(source_triangles[i]);retained.Add(source_triangles[i+1]);retained.Add(source_triangles[i+2]);}
   }
   // Bounds are not recalculated here; they are set once after all submeshes are filtered.
   copy.SetTriangles(retained,sub,false);
  }
  // 남은 삼각형만으로 경계 상자를 다시 계산한다.
  var usedTriangles=copy.triangles;
  // These bounds use the mesh's own vertex space. If no triangles remain, the copy keeps the
  // bounds it was instantiated with.
  if(usedTriangles.Length>0){var bounds=new Bounds(vertices[usedTriangles[0]],Vector3.zero);foreach(var index in usedTriangles)bounds.Encapsulate(vertices[index]);copy.bounds=bounds;}
  return copy;
 }
 public void Dispose(){
  for(var i=0;i<copies.Count;i++){
   // The original is only restored if the filter still shows this copy, so a mesh assigned later
   // is not overwritten.
   if(filters[i]!=null&&filters[i].sharedMesh==copies[i])filters[i].sharedMesh=originals[i];
   // Destroy is only usable in play mode, so edit-mode cleanup uses DestroyImmediate.
   if(Application.isPlaying)Object.Destroy(copies[i]);else Object.DestroyImmediate(copies[i]);
  }
 }
}
}

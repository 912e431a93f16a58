/*
 * Builds a procedural press rig around a road mesh. The source mesh is split into separate
 * paving-stone fragments under a work node, while timber and iron boxes, gear drives, rack
 * extensions, a text sign and dust flakes are generated under one root. Each fragment's transform
 * in stones and its centroid in rest share an index. Every mesh and the three tinted materials are
 * recorded so that Dispose can destroy them, and the constructor ends with one call to Apply for
 * the starting pose.
 */
using System.Collections.Generic;
using CallaDex.Items;
using TMPro;
using UnityEngine;
namespace CallaDex.Cart
{public sealed partial class CartCraftingVisual:System.IDisposable{readonly GameObject root,work;readonly List<Transform> stones=new List<Transform>();
/// <summary>
/// Centroid of each fragment in scaled mesh space, at the same index as its transform in stones;
/// the fragment's vertices are stored relative to this point.
/// </summary>
readonly List<Vector3>rest=new List<Vector3>();
/// <summary>
/// Every mesh this instance creates (fragments, boxes, gears and flake), kept for Dispose; the
/// stone material passed in is never added or destroyed here.
/// </summary>
readonly List<Mesh>meshes=new List<Mesh>();
readonly Material timber,iron,powder;readonly Transform ram,shaft,crown,guide;readonly Transform[]uprights=new Transform[2],dust=new Transform[12],racks=new Transform[2],drives=new Transform[2];readonly Bounds bounds;
readonly TextMeshPro stockLabel;
/// <summary>
/// Equals the number of connected islands BuildStones found in the source mesh.
/// </summary>
public int FragmentCount=>stones.Count;
/// <summary>
/// The source bounds are scaled per axis, so size (2, 0.2, 1) with scale (0.5, 1, 1) becomes (1,
/// 0.2, 1), and the whole frame is sized from that. The fragments use stoneMaterial itself, because
/// the tinted copies are made afterwards.
/// </summary>
public CartCraftingVisual(Transform origin,Mesh source,Material stoneMaterial,Vector3 scale){root=new GameObject("RoadCraftingPress");root.transform.SetParent(origin,false);work=new GameObject("PavingInProgress");work.transform.SetParent(root.transform,false);bounds=new Bounds(Vector3.Scale(source.bounds.center,scale),Vector3.Scale(source.bounds.size,scale));BuildStones(source,stoneMaterial,scale);
timber=Solid(stoneMaterial,"Craft press timber",new Color(.48f,.26f,.12f));
iron=Solid(stoneMaterial,"Craft press iron",new Color(.24f,.27f,.29f));
powder=Solid(stoneMaterial,"Stone powder",new Color(.64f,.6f,.47f));
// Places the uprights 0.12 outside the scaled half-width, so extents.x 0.5 gives hx 0.62.
float hx=bounds.extents.x+.12f;
// side takes the values -1 and then 1, and (side+1)/2 maps them to upright index 0 (left) and 1
// (right).
for(int side=-1;side<=1;side+=2){uprights[(side+1)/2]=Box("Press upright",new Vector3(side*hx,.35f,0),new Vector3(.075f,1f,.1f),timber);Box("Upright bracket",new Vector3(side*hx,.05f,0),new Vector3(.095f,.09f,.12f),iron);}crown=Box("Press crown beam",new Vector3(0,.76f,0),new Vector3(hx*2+.1f,.09f,.12f),timber);
ram=Box("Tamping crosshead",new Vector3(0,.5f,0),new Vector3(bounds.size.x+.08f,.07f,.18f),iron);guide=Box("Shaft guide",new Vector3(0,.76f,0),new Vector3(.13f,.14f,.15f),iron);shaft=Box("Press shaft",Vector3.zero,new Vector3(.065f,1f,.065f),iron);
// Each extension level i sets its supports a further 0.12 outward, at hx+0.08 and then hx+0.2.
// Each drive gets its own gear mesh, placed on the -x side at heights 0.35 and 0.65.
for(int i=0;i<2;i++){Transform extension=new GameObject("RoadRackExtension"+(i+1)).transform;extension.SetParent(root.transform,false);for(int side=-1;side<=1;side+=2)Box("Extra road support",new Vector3(side*(hx+.08f+i*.12f),-.015f,0),new Vector3(.12f,.08f,bounds.size.z+.2f),timber,extension);racks[i]=extension;Mesh gear=BuildGear();meshes.Add(gear);drives[i]=Rendered("Upgraded press drive "+(i+1),root.transform,gear,iron).transform;drives[i].localPosition=new Vector3(-hx-.09f,.35f+i*.3f,0);}
Box("Road stock sign",new Vector3(0,.04f,bounds.extents.z+.12f),new Vector3(.95f,.25f,.035f),timber);
// The label sits 0.025 in front of the sign board and is turned 180° about Y so that its text
// faces away from the press.
GameObject scroll=new GameObject("Road capacity and speed");scroll.transform.SetParent(root.transform,false);scroll.transform.localPosition=new Vector3(0,.04f,bounds.extents.z+.145f);scroll.transform.localRotation=Quaternion.Euler(0,180,0);stockLabel=scroll.AddComponent<TextMeshPro>();stockLabel.font=TMP_Settings.defaultFontAsset;stockLabel.fontSize=1.1f;stockLabel.alignment=TextAlignmentOptions.Center;stockLabel.rectTransform.sizeDelta=new Vector2(.91f,.23f);
// All 12 dust objects share one flake mesh and the powder material.
Mesh flake=BuildFlake();meshes.Add(flake);for(int i=0;i<dust.Length;i++)dust[i]=Rendered("Stone dust",root.transform,flake,powder).transform;Apply(false,0,Vector3.zero,3,3.2f,0);}
public void SetVisible(bool visible)=>root.SetActive(visible);
/// <summary>
/// Gives a smoothed triangular bump: 1 at center and 0 once |p-center| reaches width. For example,
/// p 0.5, center 0.4 and width 0.2 give d 0.5, and SmoothStep returns 0.5.
/// </summary>
static float Pulse(float p,float center,float width){float d=1-Mathf.Abs(p-center)/width;return d<=0?0:Mathf.SmoothStep(0,1,d);}
/// <summary>
/// Builds 48 rim vertices on each face at x = ±0.04 in the YZ plane. The radius alternates in runs
/// of two (i%4&lt;2), giving 12 teeth at 0.21 over a 0.175 root; indices 96 and 97 are the face
/// centres.
/// </summary>
static Mesh BuildGear(){Vector3[]v=new Vector3[98];List<int>tris=new List<int>();for(int i=0;i<48;i++){float a=i*Mathf.PI*2/48,r=i%4<2?.21f:.175f;v[i]=new Vector3(-.04f,Mathf.Cos(a)*r,Mathf.Sin(a)*r);v[i+48]=new Vector3(.04f,v[i].y,v[i].z);}
// For each rim segment this adds one fan triangle per cap and two triangles for the side quad.
v[96]=Vector3.left*.04f;v[97]=Vector3.right*.04f;for(int i=0;i<48;i++){int n=(i+1)%48;tris.AddRange(new[]{96,n,i,97,i+48,n+48,i,n,n+48,i,n+48,i+48});}
Mesh m=new Mesh{name="Low poly press gear",vertices=v,triangles=tris.ToArray()};m.RecalculateNormals();m.RecalculateBounds();return m;}
void BuildStones(Mesh source,Material material,Vector3 scale)
{
Vector3[]vertices=source.vertices,normals=source.normals;
Vector2[]uv=source.uv;
Color[]colours=source.colors;
int[]triangles=source.triangles;
int[]parent=new int[vertices.Length];
for(int i=0;i<parent.Length;i++)parent[i]=i;
// Uses path halving, pointing each visited node at its grandparent so that later lookups stay
// short.
int Find(int i){while(parent[i]!=i)i=parent[i]=parent[parent[i]];return i;}
void Union(int a,int b){parent[Find(a)]=Find(b);}
// Quantises positions to 1e-5, so coincident vertices that were split for seams (different normals
// or UVs) are welded into one island; for example, x 0.123456 becomes key 12346.
const float precision=100000f;
var positions=new Dictionary<Vector3Int,int>();
for(int i=0;i<vertices.Length;i++)
{
Vector3 p=vertices[i];
Vector3Int key=new Vector3Int(Mathf.RoundToInt(p.x*precision),Mathf.RoundToInt(p.y*precision),Mathf.RoundToInt(p.z*precision));
if(positions.TryGetValue(key,out int first))Union(i,first);
else positions[key]=i;
}
// Joining each triangle's corners makes every group a connected island of touching triangles.
for(int i=0;i<triangles.Length;i+=3)
{
Union(triangles[i],triangles[i+1]);
Union(triangles[i],triangles[i+2]);
}
var groups=new Dictionary<int,List<int>>();
// Vertices are not deduplicated here: each triangle corner becomes its own vertex in the fragment
// mesh.
for(int i=0;i<triangles.Length;i+=3)
{
int root=Find(triangles[i]);
if(!groups.TryGetValue(root,out var indices)){indices=new List<int>();groups.Add(root,indices);}
indices.Add(triangles[i]);indices.Add(triangles[i+1]);indices.Add(triangles[i+2]);
}
foreach(var indices in groups.Values)
{
// max ends as the average of the group's scaled corners, counting a vertex once per triangle use;
// it is not a maximum.
Vector3 max=Vector3.zero;
foreach(int i in indices)max+=Vector3.Scale(vertices[i],scale);
max/=indices.Count;
var localVertices=new Vector3[indices.Count];
var localNormals=new Vector3[indices.Count];
var localUv=new Vector2[indices.Count];
var localColours=new Color[indices.Count];
var localTriangles=new int[indices.Count];
for(int i=0;i<indices.Count;i++)
{
int index=indices[i];
localVertices[i]=Vector3.Scale(vertices[index],scale)-max;
localTriangles[i]=i;
// Dividing by scale and normalising applies the inverse-transpose of a non-uniform scale. With
// scale (2, 1, 1), normal (1, 1, 0) becomes (0.5, 1, 0) before normalising. Missing or mismatched
// normals fall back to up.
localNormals[i]=normals.Length==vertices.Length?new Vector3(normals[index].x/scale.x,normals[index].y/scale.y,normals[index].z/scale.z).normalized:Vector3.up;
localUv[i]=uv.Length==vertices.Length?uv[index]:Vector2.zero;
localColours[i]=colours.Length==vertices.Length?colours[index]:Color.white;
}
// Normals are supplied, so only the bounds are recalculated.
Mesh mesh=new Mesh{name="Craft paving fragment",vertices=localVertices,normals=localNormals,uv=localUv,colors=localColours,triangles=localTriangles};
mesh.RecalculateBounds();meshes.Add(mesh);
stones.Add(Rendered("Paving stone",work.transform,mesh,material).transform);rest.Add(max);}}
/// <summary>
/// A white base map leaves _BaseColor as the only visible colour; the property names are those of
/// URP Lit.
/// </summary>
static Material Solid(Material template,string name,Color color){Material m=new Material(template){name=name};m.SetTexture("_BaseMap",Texture2D.whiteTexture);m.SetColor("_BaseColor",color);m.SetFloat("_Smoothness",.12f);return m;}
Transform Box(string name,Vector3 position,Vector3 size,Material material,Transform parent=null)
{
// Uses 36 unshared vertices, so RecalculateNormals gives flat faces; the unit cube is scaled by
// size, and parent defaults to root.
Mesh mesh=new Mesh{name=name};var p=new[]{new Vector3(-.5f,-.5f,-.5f),new Vector3(.5f,-.5f,-.5f),new Vector3(.5f,.5f,-.5f),new Vector3(-.5f,.5f,-.5f),new Vector3(-.5f,-.5f,.5f),new Vector3(.5f,-.5f,.5f),new Vector3(.5f,.5f,.5f),new Vector3(-.5f,.5f,.5f)};var tris=new[]{0,2,1,0,3,2,4,5,6,4,6,7,0,4,7,0,7,3,1,2,6,1,6,5,0,1,5,0,5,4,3,7,6,3,6,2};var v=new Vector3[tris.Length];var t=new int[tris.Length];
for(int i=0;i<tris.Length;i++){v[i]=Vector3.Scale(p[tris[i]],size);t[i]=i;}mesh.vertices=v;mesh.triangles=t;mesh.RecalculateNormals();meshes.Add(mesh);var o=Rendered(name,parent!=null?parent:root.transform,mesh,material);o.transform.localPosition=position;return o.transform;}
/// <summary>
/// An octahedron of radius 1 with six shared vertices, so its recalculated normals are smoothed.
/// </summary>
static Mesh BuildFlake(){Mesh m=new Mesh{name="Low poly stone dust"};m.vertices=new[]{Vector3.up,Vector3.down,Vector3.left,Vector3.right,Vector3.forward,Vector3.back};m.triangles=new[]{0,4,3,0,2,4,0,5,2,0,3,5,1,3,4,1,4,2,1,2,5,1,5,3};m.RecalculateNormals();return m;}
/// <summary>
/// Assigns sharedMesh and sharedMaterial so that renderers reference the generated assets without
/// instancing copies.
/// </summary>
static GameObject Rendered(string name,Transform parent,Mesh mesh,Material material){var o=new GameObject(name);o.transform.SetParent(parent,false);o.AddComponent<MeshFilter>().sharedMesh=mesh;o.AddComponent<MeshRenderer>().sharedMaterial=material;return o;}
/// <summary>
/// Destroying root removes every child object, but meshes and materials are separate assets and
/// must be destroyed one by one.
/// </summary>
public void Dispose(){Destroy(root);foreach(var m in meshes)Destroy(m);Destroy(timber);Destroy(iron);Destroy(powder);}
/// <summary>
/// Object.Destroy is deferred and works only in play mode, so the editor path uses
/// DestroyImmediate.
/// </summary>
static void Destroy(Object o){if(o==null)return;if(Application.isPlaying)Object.Destroy(o);else Object.DestroyImmediate(o);}}
}

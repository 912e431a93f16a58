/*
 * Tests whether mammoth attack shapes reach grid cells, and plays the mammoth's hit recoil and
 * impact effects. MammothFootprint is stateless geometry: circle, wedge and swept-circle tests
 * against square cells whose lower corner is cell × cellSize, padded by a small epsilon so grazing
 * contact counts. MammothImpactPresentation builds its effect objects once under the actor.
 * Present is then called every frame with the boss id and an impact time. The first call inside
 * the window latches that time and the entry pose, and later calls derive Age from it to pose
 * bones and animate the flash, streaks, ring and dust until their windows close.
 */
using CallaDex.Combat;
using CallaDex.Core;
using CallaDex.Network;
using CallaDex.Network.Proto;
using UnityEngine;
using UnityEngine.Rendering;

namespace CallaDex.Boss
{
    public static class MammothFootprint
    {
        /// <summary>
        /// Added to radii and clip distances so shapes that only touch a cell edge still count as
        /// hits.
        /// </summary>
        const float Epsilon = 0.0001f;
        /// <summary>
        /// Returns the fraction (0..1) of the from→to path at which a circle of this radius first
        /// touches the cell, or null if it never does. The cell grown by the radius is a rounded
        /// square, tested as two crossed rectangles plus four corner circles, and the smallest
        /// entry time wins. Example: cell (0,0), size 2, radius 0.5, path (-2,1)→(2,1): the wide
        /// rectangle is entered near t=0.375, the tall one at 0.5, and both corner circles are
        /// missed, so about 0.375 is returned.
        /// </summary>
        public static float? BodySweepEntry(Vector2 from, Vector2 to, float radius, Vector2Int cell, float cellSize)
        {
            radius += Epsilon;
            var center = new Vector2((cell.x + 0.5f) * cellSize, (cell.y + 0.5f) * cellSize);
            var half = cellSize * 0.5f;
            float first = float.PositiveInfinity;
            // Bounding-box reject: if the path's extent never comes within half + radius of the
            // centre on an axis, none of the pieces can be hit.
            float reach = half + radius + Epsilon;
            if (Mathf.Max(from.x, to.x) < center.x - reach || Mathf.Min(from.x, to.x) > center.x + reach
                || Mathf.Max(from.y, to.y) < center.y - reach || Mathf.Min(from.y, to.y) > center.y + reach)
            {
                return null;
            }
            var delta = to - from;
            // Slab test of the segment against a centre-aligned rectangle with half-extents x and
            // y, limited to t in [0,1]. A start inside the rectangle yields enter 0.
            void Box(float x, float y)
            {
                float enter = 0, leave = 1;
                for (int axis = 0; axis < 2; axis++)
                {
                    float start = from[axis] - center[axis];
                    float travel = delta[axis];
                    float limit = axis == 0 ? x : y;
                    // A path parallel to this axis can only hit if it already lies within the
                    // slab.
                    if (travel == 0)
                    {
                        if (Mathf.Abs(start) > limit) return;
                        continue;
                    }
                    float low = (-limit - start) / travel;
                    float high = (limit - start) / travel;
                    enter = Mathf.Max(enter, Mathf.Min(low, high));
                    leave = Mathf.Min(leave, Mathf.Max(low, high));
                    if (enter > leave) return;
                }
                first = Mathf.Min(first, enter);
            }
            Box(half + radius, half);
            Box(half, half + radius);
            for (int sx = -1; sx <= 1; sx += 2)
                for (int sy = -1; sy <= 1; sy += 2)
                {
                    // Corner circles: a start already inside one gives 0. Otherwise the smaller
                    // root of |offset + t·delta|² = radius² is the entry, kept only inside 0..1. A
                    // zero-length path (a = 0) cannot enter.
                    var offset = from - (center + new Vector2(sx * half, sy * half));
                    float c = offset.sqrMagnitude - radius * radius;
                    if (c <= 0) { first = 0; continue; }
                    float a = delta.sqrMagnitude;
                    float b = Vector2.Dot(offset, delta);
                    float d = b * b - a * c;
                    if (a == 0 || d < 0) continue;
                    float t = (-b - Mathf.Sqrt(d)) / a;
                    if (t >= 0 && t <= 1) first = Mathf.Min(first, t);
                }
            // Infinity means that no piece was entered.
            return float.IsFinite(first) ? first : null;
        }

        /// <summary>
        /// dx and dy are the gaps from the centre to the cell's nearest edges, and zero on an axis
        /// where the centre lies within the cell. Example: cell (1,0) with size 2 spans x 2..4 and
        /// y 0..2. Centre (1,1) with radius 1 gives dx 1 and dy 0, so the distance equals the
        /// radius and the edge touch counts.
        /// </summary>
        public static bool CircleTouchesCell(Vector2 center, float radius, Vector2Int cell, float cellSize)
        {
            float left = cell.x * cellSize, right = left + cellSize;
            float bottom = cell.y * cellSize, top = bottom + cellSize;
            float dx = Mathf.Max(Mathf.Max(left - center.x, 0), center.x - right);
            float dy = Mathf.Max(Mathf.Max(bottom - center.y, 0), center.y - top);
            radius += Epsilon;
            return dx * dx + dy * dy <= radius * radius;
        }

        public static bool SlamTouchesCell(MammothAttackRules rules, Vector2 boss, Vector2Int cell, float cellSize)
            => CircleTouchesCell(boss, rules.slam.radius, cell, cellSize);

        /// <summary>
        /// Wedge test. It first rejects cells beyond StabReach and accepts a cell that contains the
        /// boss. It then clips the cell square, in boss-relative coordinates, against both wedge
        /// edge lines and checks whether any remaining edge lies within StabReach of the boss at
        /// the origin. Yaw 0 faces +y and yaw 90 faces +x.
        /// </summary>
        public static bool StabTouchesCell(MammothAttackRules rules, Vector2 boss, float yaw, Vector2Int cell, float cellSize)
        {
            if (!CircleTouchesCell(boss, rules.StabReach, cell, cellSize))
            {
                return false;
            }
            float radians = yaw * Mathf.Deg2Rad;
            var forward = new Vector2(Mathf.Sin(radians), Mathf.Cos(radians));
            var right = new Vector2(forward.y, -forward.x);
            float half = rules.stab.angleDegrees * 0.5f * Mathf.Deg2Rad;
            var first = new Vector2(cell.x * cellSize, cell.y * cellSize) - boss;
            if (first.x <= 0 && first.y <= 0 && first.x + cellSize >= 0 && first.y + cellSize >= 0)
            {
                return true;
            }
            var polygon = new System.Collections.Generic.List<Vector2>
            {
                first,
                first + new Vector2(cellSize, 0),
                first + Vector2.one * cellSize,
                first + new Vector2(0, cellSize),
            };
            // Each normal is perpendicular to one wedge edge, set half the stab angle from
            // forward, and points inward. Sutherland–Hodgman clipping keeps vertices on the inner
            // side and inserts the crossing point wherever an edge changes side.
            foreach (var normal in new[] { forward * Mathf.Sin(half) + right * Mathf.Cos(half), forward * Mathf.Sin(half) - right * Mathf.Cos(half) })
            {
                var clipped = new System.Collections.Generic.List<Vector2>();
                for (int i = 0; i < polygon.Count; i++)
                {
                    var a = polygon[i];
                    var b = polygon[(i + 1) % polygon.Count];
                    float da = Vector2.Dot(a, normal) + Epsilon;
                    float db = Vector2.Dot(b, normal) + Epsilon;
                    if (da >= 0) clipped.Add(a);
                    if ((da >= 0) != (db >= 0)) clipped.Add(Vector2.LerpUnclamped(a, b, da / (da - db)));
                }
                // If nothing survives the clip, the polygon is empty, the edge loop below does
                // nothing, and the method returns false.
                polygon = clipped;
            }
            for (int i = 0; i < polygon.Count; i++)
            {
                if (MammothAttacks.SegmentDistance(polygon[i], polygon[(i + 1) % polygon.Count], Vector2.zero) <= rules.StabReach + Epsilon)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Approximates a swept circle with circles sampled at most step apart, both ends included.
        /// Example: distance 5 and step 2 give ceil(2.5)=3, testing t = 0, 1/3, 2/3 and 1. Step is
        /// floored at 0.001 so a zero step cannot divide by zero, and a zero-length path still
        /// tests from.
        /// </summary>
        public static bool SweepTouchesCell(Vector2 from, Vector2 to, float radius, float step, Vector2Int cell, float cellSize)
        {
            float distance = (to - from).magnitude;
            int samples = Mathf.Max(1, Mathf.CeilToInt(distance / Mathf.Max(step, 0.001f)));
            for (int i = 0; i <= samples; i++)
            {
                if (CircleTouchesCell(Vector2.Lerp(from, to, i / (float)samples), radius, cell, cellSize))
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Plays an impact on one boss instance. The Impact animator state is blended into the live
    /// pose as recoil for MotionSeconds, and billboard effects run for EffectSeconds, both timed
    /// from a latched impact time.
    /// </summary>
    public sealed class MammothImpactPresentation:System.IDisposable
    {
        public float Age { get; private set; }=float.PositiveInfinity;
        public const float MotionSeconds=1.1f;
        public const float EffectSeconds=0.9f;
        readonly Transform actor;
        readonly Animator animator;
        readonly Transform[] bones;
        readonly Vector3[] entryPositions;
        readonly Vector3[] basePositions;
        readonly Quaternion[] entryRotations;
        readonly Quaternion[] baseRotations;
        readonly GameObject root;
        readonly Transform flash;
        readonly LineRenderer[] rays=new LineRenderer[10];readonly LineRenderer ring;
        readonly Transform[] dust=new Transform[12];
        readonly Mesh burstMesh,cloudMesh;
        readonly MaterialPropertyBlock color=new MaterialPropertyBlock();
        readonly float size;
        Vector3 point,forward,right,up;
        ulong instance;
        /// <summary>
        /// Holds NaN until an impact is latched, and Age is derived from it every frame.
        /// </summary>
        double at=double.NaN;
        public bool Active=>root!=null&&root.activeSelf;
        public GameObject EffectsRoot=>root;

        /// <summary>
        /// Recovers when a replicated blocked charge hit: the end of recovery minus the charge's
        /// recovery length. Example: strike at 10, recovery end 12.5 and recoverySeconds 1.5 give
        /// 11. Returns NaN when the charge was not blocked, when the result is not finite, or when
        /// it would fall before the strike.
        /// </summary>
        public static double ReplicaImpactAt(double strikeAt,double recoveryEnd,bool blocked)
        {
            var charge=MammothRules.Current.Attacks.charge;
            double impact=recoveryEnd-charge.recoverySeconds;
            return blocked&&double.IsFinite(impact)&&impact>=strikeAt?impact:double.NaN;
        }
        public MammothImpactPresentation(Transform owner,Animator target)
        {
            // Without an animator nothing is built and root stays null, which makes Present return
            // at once.
            actor=owner;animator=target;if(animator==null)return;
            size=Mathf.Abs(animator.transform.lossyScale.x)/10.1827f;
            // The list includes the animator's own transform at index 0. The pose loops start at
            // 1, so that transform is never captured or overwritten.
            bones=animator.GetComponentsInChildren<Transform>();
            entryPositions=new Vector3[bones.Length];basePositions=new Vector3[bones.Length];
            entryRotations=new Quaternion[bones.Length];baseRotations=new Quaternion[bones.Length];
            root=new GameObject("Mammoth collision effects");root.transform.SetParent(actor,false);
            // The burst is a 12-point star with inner radius 0.25. The dust puff has equal radii,
            // so it is a 32-sided disc whose vertex colour is opaque white at the centre and
            // transparent at the rim.
            burstMesh=RadialMesh("Impact burst",12,0.25f);cloudMesh=RadialMesh("Dust puff",16,1);
            var colors=new Color[cloudMesh.vertexCount];colors[0]=Color.white;
            for(int i=1;i<colors.Length;i++)colors[i]=new Color(1,1,1,0);
            cloudMesh.colors=colors;
            var white=Resources.Load<Material>("Boss/MammothImpactFlash");
            var gold=Resources.Load<Material>("Boss/MammothImpactGold");
            var dirt=Resources.Load<Material>("Boss/MammothImpactDust");
            flash=MeshObject("Collision flash",burstMesh,white);
            for(int i=0;i<dust.Length;i++)dust[i]=MeshObject("Impact dust "+i,cloudMesh,dirt);
            for(int i=0;i<rays.Length;i++)rays[i]=Line("Impact streak "+i,gold,2);
            // Ten streaks take two points each. The ring takes 49 points so that the last point
            // repeats the first and closes the circle.
            ring=Line("Impact shock ring",white,49);
            // The effects stay hidden until Present finds an impact inside its window.
            root.SetActive(false);
        }

        public void Present(ulong id,bool awake,double now,double impactAt,bool continuingStun=false)
        {
            if(root==null)return;
            // Sleep, a zero id or a non-finite clock clears all state. A new id also clears it, so
            // one instance's impact never plays on another.
            if(!awake||id==0||!double.IsFinite(now)){Reset();return;}
            if(instance!=id){Reset();instance=id;}
            // A new impact time is latched only once the clock has reached it and while it is
            // still inside the motion window. An impact seen too late is ignored, and the same
            // impact is never latched twice.
            if(double.IsFinite(impactAt)&&impactAt!=at&&now>=impactAt&&now-impactAt<MotionSeconds)
            {
                at=impactAt;
                // The frame and hit point are frozen here, so the effects stay where the impact
                // happened while the actor moves on.
                forward=actor.forward;right=actor.right;up=actor.up;
                point=actor.position+size*(forward*6.3f+up*2.2f);
                // This pose is captured only on the first frame of the
                // recoil/effect window.
                for(int i=1;i<bones.Length;i++){entryPositions[i]=bones[i].localPosition;entryRotations[i]=bones[i].localRotation;}
            }
            Age=double.IsFinite(at)?(float)(now-at):float.PositiveInfinity;
            // Effects show for 0.9 s and recoil runs for 1.1 s. Past both windows Age keeps
            // counting, but nothing is posed or drawn.
            bool visible=Age>=0&&Age<EffectSeconds;root.SetActive(visible);
            if(Age>=0&&Age<MotionSeconds)SampleRecoil(continuingStun);
            if(visible)Draw();
        }

        /// <summary>
        /// Needs the Base Layer.Impact state. It saves the pose the animator produced this frame as
        /// base, then poses the Impact clip at Age / MotionSeconds with speed 0 and a zero-length
        /// update. It then blends in two steps: enter eases from the latched entry pose to the clip
        /// pose over 0.045 s, and restore eases back to base over the last 0.38 s (0.18 s when
        /// continuingStun). Example: Age 0.9 without continuingStun gives restore = SmoothStep of
        /// 0.2 / 0.38 ≈ 0.54, so the bones sit about halfway back to base.
        /// </summary>
        void SampleRecoil(bool continuingStun)
        {
            if(Age>=MotionSeconds||!animator.isActiveAndEnabled||!animator.HasState(0,Animator.StringToHash("Base Layer.Impact")))return;
            for(int i=1;i<bones.Length;i++){basePositions[i]=bones[i].localPosition;baseRotations[i]=bones[i].localRotation;}
            animator.speed=0;animator.Play("Impact",0,Age/MotionSeconds);animator.Update(0);
            float enter=Mathf.SmoothStep(0,1,Age/0.045f),restore=Mathf.SmoothStep(0,1,(MotionSeconds-Age)/(continuingStun?0.18f:0.38f));
            for(int i=1;i<bones.Length;i++)
            {
                var impact=Vector3.Lerp(entryPositions[i],bones[i].localPosition,enter);
                var posed=Quaternion.Slerp(entryRotations[i],bones[i].localRotation,enter);
                bones[i].localPosition=Vector3.Lerp(basePositions[i],impact,restore);
                bones[i].localRotation=Quaternion.Slerp(baseRotations[i],posed,restore);
            }
        }

        void Draw()
        {
            // Without a main camera the effects face along the actor's forward.
            var toCamera=Camera.main!=null?Camera.main.transform.position-point:forward;
            var face=Quaternion.LookRotation(toCamera,up);
            var tangent=face*Vector3.right;var ringSide=face*Vector3.up;
            float t=Age;
            flash.gameObject.SetActive(t<0.24f);
            if(t<0.24f)
            {
                flash.SetPositionAndRotation(point,face*Quaternion.Euler(0,0,12));
                // The flash grows from 0.45 to 1.5 within 0.09 s while fading linearly to zero at
                // 0.24 s.
                Scale(flash,Mathf.Lerp(0.45f,1.5f,Mathf.Clamp01(t/0.09f))*(1-t/0.24f));
                Tint(flash,new Color(1,0.96f,0.7f,1-t/0.24f));
            }
            float rayLevel=Mathf.Clamp01(1-t/0.38f);
            for(int i=0;i<rays.Length;i++)
            {
                rays[i].enabled=rayLevel>0;
                // Streaks are evenly spaced around the facing plane. Each moves outward at 5 size
                // units per second while its length, width and alpha fall to zero by 0.38 s.
                float angle=i*Mathf.PI*2/rays.Length+0.14f;
                var direction=tangent*Mathf.Cos(angle)+ringSide*Mathf.Sin(angle);
                float outer=(0.55f+t*5)*size;
                rays[i].SetPosition(0,point+direction*outer);rays[i].SetPosition(1,point+direction*(outer+0.6f*size*rayLevel));
                rays[i].widthMultiplier=0.12f*size*rayLevel;rays[i].startColor=rays[i].endColor=new Color(1,1,1,rayLevel);
            }
            float shockLevel=Mathf.Clamp01(1-t/0.42f);
            ring.enabled=shockLevel>0;ring.widthMultiplier=0.1f*size*shockLevel;ring.startColor=ring.endColor=new Color(1,1,1,shockLevel);
            // Indices 0 and 48 land on the same angle, which closes the ring. Its radius starts at
            // 0.35 and grows by 4.8 per second, both scaled by size.
            for(int i=0;i<=48;i++)
            {
                float angle=i*Mathf.PI*2/48;
                ring.SetPosition(i,point+(tangent*Mathf.Cos(angle)+ringSide*Mathf.Sin(angle))*((0.35f+4.8f*t)*size));
            }
            for(int i=0;i<dust.Length;i++)
            {
                // Dust puffs start in three groups staggered by 0.025 s and live 0.82 s each.
                // Alpha follows half a sine wave and peaks midway. Example: puff 5 is in group 2,
                // so it appears at t = 0.05.
                float age=t-(i%3)*0.025f;
                bool visible=age>=0&&age<0.82f;dust[i].gameObject.SetActive(visible);
                if(!visible)continue;
                float angle=i*2.39996322973f;
                var side=right*Mathf.Cos(angle)-forward*(0.35f+0.35f*Mathf.Sin(angle));
                var p=point-up*(0.45f*size)+size*(side*(0.25f+age*3.3f)+up*(age*(0.75f+(i%3)*0.3f)));
                dust[i].SetPositionAndRotation(p,face*Quaternion.Euler(0,0,i*31));
                Scale(dust[i],(0.2f+age*0.55f)*(1+(i%3)*0.2f));
                Tint(dust[i],new Color(0.67f,0.64f,0.57f,0.55f*Mathf.Sin(Mathf.PI*age/0.82f)));
            }
        }

        /// <summary>
        /// Dividing by the root's world scale makes the resulting world size amount × size,
        /// whatever the actor's scale.
        /// </summary>
        void Scale(Transform t,float amount){t.localScale=Vector3.one*(amount*size/Mathf.Abs(root.transform.lossyScale.x));}
        /// <summary>
        /// The colour goes through a property block, so the shared materials are not changed.
        /// </summary>
        void Tint(Transform t,Color value){color.SetColor("_BaseColor",value);t.GetComponent<Renderer>().SetPropertyBlock(color);}

        Transform MeshObject(string name,Mesh mesh,Material material)
        {
            var g=new GameObject(name);g.transform.SetParent(root.transform,false);
            g.AddComponent<MeshFilter>().sharedMesh=mesh;
            var r=g.AddComponent<MeshRenderer>();r.sharedMaterial=material;r.shadowCastingMode=ShadowCastingMode.Off;r.receiveShadows=false;
            return g.transform;
        }

        LineRenderer Line(string name,Material material,int count)
        {
            var g=new GameObject(name);g.transform.SetParent(root.transform,false);
            var line=g.AddComponent<LineRenderer>();line.sharedMaterial=material;
            line.useWorldSpace=true;line.positionCount=count;line.numCapVertices=3;
            line.shadowCastingMode=ShadowCastingMode.Off;line.receiveShadows=false;
            return line;
        }

        /// <summary>
        /// Builds a fan around vertex 0 with points × 2 rim vertices that alternate between radius
        /// 1 and inner. The last triangle wraps back to vertex 1. Example: 12 points give 24 rim
        /// vertices and 72 indices.
        /// </summary>
        static Mesh RadialMesh(string name,int points,float inner)
        {
            int count=points*2;var vertices=new Vector3[count+1];var triangles=new int[count*3];
            for(int i=0;i<count;i++)
            {
                float angle=i*Mathf.PI*2/count;float radius=i%2==0?1:inner;
                vertices[i+1]=new Vector3(Mathf.Cos(angle),Mathf.Sin(angle),0)*radius;
                triangles[i*3]=0;triangles[i*3+1]=i+1;triangles[i*3+2]=(i+1)%count+1;
            }
            var mesh=new Mesh{name=name,vertices=vertices,triangles=triangles};mesh.RecalculateNormals();mesh.RecalculateBounds();return mesh;
        }

        public void Reset()
        {Age=float.PositiveInfinity;at=double.NaN;instance=0;if(root!=null)root.SetActive(false);}
        /// <summary>
        /// Destroys the root together with its effect children, plus the generated meshes. The
        /// materials loaded from Resources are left alone.
        /// </summary>
        public void Dispose()
        {Reset();Release(root);Release(burstMesh);Release(cloudMesh);}
        /// <summary>
        /// DestroyImmediate is used outside play mode, where Destroy is not allowed.
        /// </summary>
        static void Release(Object value)
        {if(value==null)return;if(Application.isPlaying)Object.Destroy(value);else Object.DestroyImmediate(value);}
    }
}

// Stand-in for Unity's colliders and Rigidbody: shape state in local space, answered in world space by Physics.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        internal static readonly HashSet<Collider> Live = new HashSet<Collider>();

        /// <summary>
        /// m_Material and m_ContactOffset are stored but have no public properties here, while
        /// Unity's Collider exposes material, sharedMaterial and contactOffset.
        /// </summary>
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private bool m_IsTrigger;
        [SerializeField] private PhysicsMaterial m_Material;
        [SerializeField] private float m_ContactOffset = 0.01f;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }

        public Rigidbody attachedRigidbody => gameObject != null ? gameObject.GetComponentInParent<Rigidbody>() : null;

        internal override void OnEngineAttached()
        {
            base.OnEngineAttached();
            Live.Add(this);
            Physics.EnsureStepping();
        }
        internal override void OnEngineCloned(Component original)
        {
            base.OnEngineCloned(original);
            Live.Add(this);
            Physics.EnsureStepping();
        }
        internal override void OnEngineDestroyed()
        {
            base.OnEngineDestroyed();
            Live.Remove(this);
            Physics.Forget(this);
        }

        internal bool IsQueryable => m_Enabled && this != null && gameObject != null && gameObject.activeInHierarchy;

        internal virtual PhysicsShape WorldShape() => WorldShapeAt(transform.position, transform.rotation);
        internal virtual PhysicsShape WorldShapeAt(Vector3 position, Quaternion rotation) => PhysicsShape.Sphere(position, 0f);

        internal static Vector3 AbsScale(Transform t)
        {
            Vector3 s = t != null ? t.lossyScale : Vector3.one;
            return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
        }

        public Bounds bounds => IsQueryable ? WorldShape().WorldBounds : new Bounds();

        public Vector3 ClosestPoint(Vector3 position) => WorldShape().ClosestPoint(position);

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => RaycastWorld(ray.origin, ray.direction, maxDistance, out hitInfo);

        // A ray (unit direction) against this collider's geometry.
        internal virtual bool RaycastWorld(Vector3 origin, Vector3 direction, float maxDistance, out RaycastHit hitInfo)
        {
            hitInfo = default;
            if (!PhysicsGeometry.Raycast(WorldShape(), origin, direction, maxDistance, out float t, out Vector3 n)) return false;
            hitInfo = new RaycastHit { m_Collider = this, m_Distance = t, m_Point = origin + direction * t, m_Normal = n };
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] private Vector3 m_Center;
        [SerializeField] private Vector3 m_Size = Vector3.one;

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 size { get => m_Size; set => m_Size = value; }

        internal override PhysicsShape WorldShapeAt(Vector3 position, Quaternion rotation)
        {
            Vector3 s = AbsScale(transform);
            Vector3 c = position + rotation * Vector3.Scale(m_Center, transform != null ? transform.lossyScale : Vector3.one);
            return PhysicsShape.Box(c, rotation, Vector3.Scale(m_Size * 0.5f, s));
        }
    }

    public class SphereCollider : Collider
    {
        /// <summary>
        /// m_Center has no public property here, unlike Unity's SphereCollider.center, though it
        /// still offsets the shape in WorldShapeAt.
        /// </summary>
        [SerializeField] private Vector3 m_Center;
        [SerializeField] private float m_Radius = 0.5f;

        public float radius { get => m_Radius; set => m_Radius = value; }

        internal override PhysicsShape WorldShapeAt(Vector3 position, Quaternion rotation)
        {
            Vector3 s = AbsScale(transform);
            Vector3 c = position + rotation * Vector3.Scale(m_Center, transform != null ? transform.lossyScale : Vector3.one);
            return PhysicsShape.Sphere(c, m_Radius * Math.Max(s.x, Math.Max(s.y, s.z)));
        }
    }

    public class CapsuleCollider : Collider
    {
        [SerializeField] private Vector3 m_Center;
        [SerializeField] private float m_Radius = 0.5f;
        [SerializeField] private float m_Height = 2f;
        [SerializeField] private int m_Direction = 1;

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public float radius { get => m_Radius; set => m_Radius = value; }
        public float height { get => m_Height; set => m_Height = value; }
        public int direction { get => m_Direction; set => m_Direction = value; }

        internal override PhysicsShape WorldShapeAt(Vector3 position, Quaternion rotation)
            => CapsuleShape(transform, position, rotation, m_Center, m_Radius, m_Height, m_Direction);

        internal static PhysicsShape CapsuleShape(Transform t, Vector3 position, Quaternion rotation, Vector3 center, float radius, float height, int direction)
        {
            Vector3 s = AbsScale(t);
            Vector3 c = position + rotation * Vector3.Scale(center, t != null ? t.lossyScale : Vector3.one);
            Vector3 axis = direction == 0 ? Vector3.right : direction == 2 ? Vector3.forward : Vector3.up;
            float axisScale = direction == 0 ? s.x : direction == 2 ? s.z : s.y;
            float radiusScale = direction == 0 ? Math.Max(s.y, s.z) : direction == 2 ? Math.Max(s.x, s.y) : Math.Max(s.x, s.z);
            float r = radius * radiusScale;
            float half = Math.Max(0f, height * axisScale * 0.5f - r);
            Vector3 w = rotation * axis * half;
            return PhysicsShape.Capsule(c - w, c + w, r);
        }
    }

    public class MeshCollider : Collider
    {
        [SerializeField] private Mesh m_Mesh;
        [SerializeField] private bool m_Convex;

        public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }
        public bool convex { get => m_Convex; set => m_Convex = value; }

        // Rays test the mesh's triangles (front faces, unless Physics.queriesHitBackfaces); overlaps use its bounding box.
        internal override bool RaycastWorld(Vector3 origin, Vector3 direction, float maxDistance, out RaycastHit hitInfo)
        {
            hitInfo = default;
            if (m_Mesh == null || m_Mesh.vertexCount == 0) return false;
            PhysicsShape box = WorldShape();
            Vector3 local = box.ToLocal(origin);
            bool inside = Math.Abs(local.x) <= box.Half.x && Math.Abs(local.y) <= box.Half.y && Math.Abs(local.z) <= box.Half.z;
            if (!inside && !PhysicsGeometry.Raycast(box, origin, direction, maxDistance, out _, out _)) return false;
            Matrix4x4 m = Matrix4x4.TRS(transform.position, transform.rotation, transform.lossyScale);
            Vector3[] v = m_Mesh.vertices;
            for (int i = 0; i < v.Length; i++) v[i] = m.MultiplyPoint3x4(v[i]);
            Vector2[] uv = m_Mesh.uv;
            bool found = false;
            float best = maxDistance;
            int triangleBase = 0;
            for (int s = 0; s < m_Mesh.subMeshCount; s++)
            {
                int[] tris = m_Mesh.GetTriangles(s);
                if (m_Mesh.GetTopology(s) != MeshTopology.Triangles) { triangleBase += tris.Length / 3; continue; }
                for (int k = 0; k + 2 < tris.Length; k += 3)
                {
                    int ia = tris[k], ib = tris[k + 1], ic = tris[k + 2];
                    if (ia >= v.Length || ib >= v.Length || ic >= v.Length) continue;
                    Vector3 a = v[ia], b = v[ib], c = v[ic];
                    Vector3 n = Vector3.Cross(b - a, c - a);
                    if (!m_Convex && !Physics.queriesHitBackfaces && Vector3.Dot(n, direction) >= 0f) continue;
                    // Moller-Trumbore.
                    Vector3 e1 = b - a, e2 = c - a;
                    Vector3 p = Vector3.Cross(direction, e2);
                    float det = Vector3.Dot(e1, p);
                    if (Math.Abs(det) < 1e-12f) continue;
                    float inv = 1f / det;
                    Vector3 q = origin - a;
                    float u = Vector3.Dot(q, p) * inv;
                    if (u < 0f || u > 1f) continue;
                    Vector3 r = Vector3.Cross(q, e1);
                    float w = Vector3.Dot(direction, r) * inv;
                    if (w < 0f || u + w > 1f) continue;
                    float t = Vector3.Dot(e2, r) * inv;
                    if (t < 0f || t > best) continue;
                    best = t;
                    found = true;
                    Vector3 normal = n.normalized;
                    if (Vector3.Dot(normal, direction) > 0f) normal = -normal;
                    Vector2 texture = Vector2.zero;
                    if (uv.Length == v.Length) texture = uv[ia] * (1f - u - w) + uv[ib] * u + uv[ic] * w;
                    hitInfo = new RaycastHit
                    {
                        m_Collider = this, m_Distance = t, m_Point = origin + direction * t, m_Normal = normal,
                        m_FaceID = triangleBase + k / 3, m_UV = texture, m_Barycentric = new Vector3(1f - u - w, u, w)
                    };
                }
                triangleBase += tris.Length / 3;
            }
            return found;
        }

        // The mesh's bounding box stands for the mesh in overlaps and sweeps.
        internal override PhysicsShape WorldShapeAt(Vector3 position, Quaternion rotation)
        {
            Bounds b = m_Mesh != null ? m_Mesh.bounds : new Bounds(Vector3.zero, Vector3.zero);
            Vector3 scale = transform != null ? transform.lossyScale : Vector3.one;
            Vector3 c = position + rotation * Vector3.Scale(b.center, scale);
            return PhysicsShape.Box(c, rotation, Vector3.Scale(b.extents, AbsScale(transform)));
        }
    }

    // The stand-in terrain is flat: a slab whose top is the terrain's height, over the terrain data's area.
    public class TerrainCollider : Collider
    {
        [SerializeField] private TerrainData m_TerrainData;

        internal override PhysicsShape WorldShapeAt(Vector3 position, Quaternion rotation)
        {
            Vector3 size = m_TerrainData != null ? m_TerrainData.size : Vector3.zero;
            Vector3 center = position + new Vector3(size.x * 0.5f, -0.5f, size.z * 0.5f);
            return PhysicsShape.Box(center, Quaternion.identity, new Vector3(size.x * 0.5f, 0.5f, size.z * 0.5f));
        }
    }

    public class CharacterController : Collider
    {
        [SerializeField] private Vector3 m_Center;
        [SerializeField] private float m_Radius = 0.5f;
        [SerializeField] private float m_Height = 2f;
        /// <summary>
        /// Move below never reads m_SlopeLimit, m_StepOffset or m_SkinWidth, so it neither climbs
        /// steps nor treats steep slopes as walls as Unity's controller does; slopeLimit and
        /// minMoveDistance also have no public properties here.
        /// </summary>
        [SerializeField] private float m_SlopeLimit = 45f;
        [SerializeField] private float m_StepOffset = 0.3f;
        [SerializeField] private float m_SkinWidth = 0.08f;
        [SerializeField] private float m_MinMoveDistance = 0.001f;

        private Vector3 m_Velocity;
        private CollisionFlags m_Flags;
        private float m_SimpleMoveFall;

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public float radius { get => m_Radius; set => m_Radius = value; }
        public float height { get => m_Height; set => m_Height = value; }
        public float stepOffset { get => m_StepOffset; set => m_StepOffset = value; }
        public float skinWidth { get => m_SkinWidth; set => m_SkinWidth = value; }
        public Vector3 velocity => m_Velocity;
        public bool isGrounded => (m_Flags & CollisionFlags.Below) != 0;

        internal override PhysicsShape WorldShapeAt(Vector3 position, Quaternion rotation)
            => CapsuleCollider.CapsuleShape(transform, position, rotation, m_Center, m_Radius, m_Height, 1);

        // Collide and slide: the move is split into short steps; after each the capsule is pushed out of what it touches.
        public CollisionFlags Move(Vector3 motion)
        {
            Transform t = transform;
            if (t == null) return CollisionFlags.None;
            Vector3 start = t.position;
            m_Flags = CollisionFlags.None;
            if (!enabled || !gameObject.activeInHierarchy)
            {
                return m_Flags;
            }
            if (motion.sqrMagnitude < m_MinMoveDistance * m_MinMoveDistance && motion.y >= 0f)
            {
                m_Velocity = Vector3.zero;
                return m_Flags;
            }
            Vector3 pos = start;
            float stepLength = Math.Max(0.01f, m_Radius * 0.5f);
            int steps = Math.Max(1, Math.Min(64, (int)Math.Ceiling(motion.magnitude / stepLength)));
            Vector3 step = motion / steps;
            List<ControllerColliderHit> hits = new List<ControllerColliderHit>();
            for (int i = 0; i < steps; i++)
            {
                pos += step;
                for (int iter = 0; iter < 4; iter++)
                {
                    PhysicsShape me = WorldShapeAt(pos, t.rotation);
                    bool pushed = false;
                    foreach (Collider other in Physics.Candidates(Physics.AllLayers, QueryTriggerInteraction.Ignore))
                    {
                        if (other == this || Physics.IsIgnored(this, other)) continue;
                        if (Physics.GetIgnoreLayerCollision(gameObject.layer, other.gameObject.layer)) continue;
                        if (!PhysicsGeometry.Penetration(me, other.WorldShape(), out Vector3 dir, out float dist)) continue;
                        if (dist <= 1e-5f) continue;
                        pos += dir * dist;
                        me = WorldShapeAt(pos, t.rotation);
                        pushed = true;
                        if (dir.y > 0.7f) m_Flags |= CollisionFlags.Below;
                        else if (dir.y < -0.7f) m_Flags |= CollisionFlags.Above;
                        else m_Flags |= CollisionFlags.Sides;
                        if (!hits.Exists(h => h.m_Collider == other))
                        {
                            hits.Add(new ControllerColliderHit
                            {
                                m_Controller = this, m_Collider = other, m_Normal = dir,
                                m_Point = other.WorldShape().ClosestPoint(pos), m_MoveDirection = motion.normalized, m_MoveLength = motion.magnitude
                            });
                        }
                    }
                    if (!pushed) break;
                }
            }
            t.position = pos;
            float dt = Time.deltaTime;
            m_Velocity = dt > 0f ? (pos - start) / dt : Vector3.zero;
            foreach (ControllerColliderHit hit in hits) Physics.Notify(gameObject, "OnControllerColliderHit", hit);
            return m_Flags;
        }
    }

    /// <summary>
    /// Only useGravity and isKinematic are public; mass, velocity and the other stored state have
    /// no members here, and nothing moves the body, while Unity's Rigidbody exposes and simulates
    /// them.
    /// </summary>
    public class Rigidbody : Component
    {
        [SerializeField] private float m_Mass = 1f;
        [SerializeField] private float m_Drag;
        [SerializeField] private float m_AngularDrag = 0.05f;
        [SerializeField] private bool m_UseGravity = true;
        [SerializeField] private bool m_IsKinematic;
        [SerializeField] private RigidbodyInterpolation m_Interpolate;
        [SerializeField] private RigidbodyConstraints m_Constraints;
        [SerializeField] private CollisionDetectionMode m_CollisionDetection;

        private Vector3 m_Velocity;
        private Vector3 m_AngularVelocity;
        private bool m_Sleeping;

        public bool useGravity { get => m_UseGravity; set => m_UseGravity = value; }
        public bool isKinematic { get => m_IsKinematic; set => m_IsKinematic = value; }
    }
}

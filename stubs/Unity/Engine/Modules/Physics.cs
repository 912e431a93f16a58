// Stand-in for Unity's Physics: queries answered against the colliders that exist (enabled, active in hierarchy),
// by the geometry of their boxes, spheres and capsules, with layer masks and trigger handling. No simulation.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = -1;

        public static bool queriesHitTriggers { get; set; } = true;
        public static bool queriesHitBackfaces { get; set; }

        private static readonly HashSet<(int, int)> IgnoredPairs = new HashSet<(int, int)>();
        private static readonly bool[,] IgnoredLayers = new bool[32, 32];

        public static PhysicsScene defaultPhysicsScene => new PhysicsScene { handle = 1 };

        public static void SyncTransforms() { }
        /// <summary>
        /// Does nothing here, where Unity advances the physics world by the step and sends its
        /// contact and trigger messages; trigger events here come only from StepTriggers after
        /// FixedUpdate.
        /// </summary>
        public static void Simulate(float step) { }

        public static void IgnoreCollision(Collider collider1, Collider collider2) => IgnoreCollision(collider1, collider2, true);
        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore)
        {
            if (collider1 == null || collider2 == null) return;
            var key = Key(collider1, collider2);
            if (ignore) IgnoredPairs.Add(key); else IgnoredPairs.Remove(key);
        }
        public static bool GetIgnoreCollision(Collider collider1, Collider collider2)
            => collider1 != null && collider2 != null && IgnoredPairs.Contains(Key(collider1, collider2));
        internal static bool IsIgnored(Collider a, Collider b) => IgnoredPairs.Count > 0 && IgnoredPairs.Contains(Key(a, b));

        // A destroyed collider leaves the ignore list and the trigger pairs.
        internal static void Forget(Collider c)
        {
            int id = c.GetInstanceID();
            IgnoredPairs.RemoveWhere(p => p.Item1 == id || p.Item2 == id);
            TriggerPairs.RemoveWhere(p => ReferenceEquals(p.Item1, c) || ReferenceEquals(p.Item2, c));
        }
        private static (int, int) Key(Collider a, Collider b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? (x, y) : (y, x);
        }
        public static bool GetIgnoreLayerCollision(int layer1, int layer2)
            => layer1 >= 0 && layer1 <= 31 && layer2 >= 0 && layer2 <= 31 && IgnoredLayers[layer1, layer2];

        internal static List<Collider> Candidates(int layerMask, QueryTriggerInteraction triggers)
        {
            bool hitTriggers = triggers == QueryTriggerInteraction.Collide || (triggers == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            List<Collider> list = new List<Collider>();
            List<Collider> dead = null;
            foreach (Collider c in Collider.Live)
            {
                if (c == null)
                {
                    (dead ??= new List<Collider>()).Add(c);
                    continue;
                }
                if (!c.IsQueryable) continue;
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.isTrigger && !hitTriggers) continue;
                list.Add(c);
            }
            if (dead != null) foreach (Collider c in dead) Collider.Live.Remove(c);
            list.Sort((a, b) => a.GetInstanceID().CompareTo(b.GetInstanceID()));
            return list;
        }

        private static readonly Dictionary<(Type, string), (MethodInfo method, bool takesArgument)> MessageCache = new Dictionary<(Type, string), (MethodInfo, bool)>();

        private static (MethodInfo method, bool takesArgument) FindMessage(Type type, string name, Type argumentType)
        {
            lock (MessageCache)
            {
                if (MessageCache.TryGetValue((type, name), out var found)) return found;
                found = (null, false);
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name != name) continue;
                        ParameterInfo[] ps = m.GetParameters();
                        if (ps.Length == 1 && ps[0].ParameterType.IsAssignableFrom(argumentType)) { found = (m, true); break; }
                        if (ps.Length == 0) found = (m, false);
                    }
                    if (found.method != null) break;
                }
                MessageCache[(type, name)] = found;
                return found;
            }
        }

        // Sends a physics message to the scripts of an active object; trigger messages reach disabled scripts too, as in Unity.
        internal static void Notify(GameObject target, string method, object argument, bool includeDisabled = false)
        {
            if (target == null || !target.activeInHierarchy) return;
            foreach (MonoBehaviour b in target.GetComponents<MonoBehaviour>())
            {
                if (b == null || (!includeDisabled && !b.isActiveAndEnabled)) continue;
                var (m, takesArgument) = FindMessage(b.GetType(), method, argument.GetType());
                if (m == null) continue;
                try { m.Invoke(b, takesArgument ? new[] { argument } : null); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, b); }
            }
        }

        // ---- Trigger events, after each FixedUpdate ----
        private static readonly HashSet<(Collider, Collider)> TriggerPairs = new HashSet<(Collider, Collider)>();

        internal static void EnsureStepping()
        {
            PlayerLoopHost.AfterFixedUpdate -= StepTriggers;
            PlayerLoopHost.AfterFixedUpdate += StepTriggers;
        }

        // A pair reports trigger events when one is a trigger and one moves as a body (a Rigidbody or a CharacterController).
        private static bool CanTrigger(Collider a, Collider b)
        {
            if (!a.isTrigger && !b.isTrigger) return false;
            if (a.attachedRigidbody == null && b.attachedRigidbody == null && !(a is CharacterController) && !(b is CharacterController)) return false;
            if (a.attachedRigidbody != null && a.attachedRigidbody == b.attachedRigidbody) return false;
            if (IsIgnored(a, b) || GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer)) return false;
            return true;
        }

        private static void Send(Collider self, Collider other, string message)
        {
            Notify(self.gameObject, message, other, true);
            Rigidbody body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject) Notify(body.gameObject, message, other, true);
        }

        internal static void StepTriggers()
        {
            List<Collider> all = Candidates(AllLayers, QueryTriggerInteraction.Collide);
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Count; i++)
            {
                if (!all[i].isTrigger) continue;
                PhysicsShape trigger = all[i].WorldShape();
                for (int j = 0; j < all.Count; j++)
                {
                    if (i == j) continue;
                    Collider a = all[i], b = all[j];
                    if (b.isTrigger && j < i) continue;
                    if (!CanTrigger(a, b)) continue;
                    if (!PhysicsGeometry.Overlaps(trigger, b.WorldShape())) continue;
                    now.Add(a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a));
                }
            }
            foreach (var pair in now)
            {
                bool entered = !TriggerPairs.Contains(pair);
                string message = entered ? "OnTriggerEnter" : "OnTriggerStay";
                Send(pair.Item1, pair.Item2, message);
                Send(pair.Item2, pair.Item1, message);
            }
            foreach (var pair in TriggerPairs)
            {
                if (now.Contains(pair)) continue;
                // A collider that was disabled, deactivated or destroyed gets no exit, as in Unity.
                if (pair.Item1 == null || pair.Item2 == null || !pair.Item1.IsQueryable || !pair.Item2.IsQueryable) continue;
                Send(pair.Item1, pair.Item2, "OnTriggerExit");
                Send(pair.Item2, pair.Item1, "OnTriggerExit");
            }
            TriggerPairs.Clear();
            foreach (var pair in now) TriggerPairs.Add(pair);
        }

        // ---- Raycasts ----
        private static List<RaycastHit> RayHits(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction q)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero) return hits;
            foreach (Collider c in Candidates(layerMask, q))
            {
                if (c.RaycastWorld(origin, dir, maxDistance, out RaycastHit hit)) hits.Add(hit);
            }
            return hits;
        }

        private static bool Nearest(List<RaycastHit> hits, out RaycastHit hitInfo)
        {
            hitInfo = default;
            if (hits.Count == 0) return false;
            hitInfo = hits[0];
            foreach (RaycastHit h in hits) if (h.m_Distance < hitInfo.m_Distance) hitInfo = h;
            return true;
        }

        private static int Fill(List<RaycastHit> hits, RaycastHit[] results)
        {
            if (results == null) return 0;
            int n = Math.Min(results.Length, hits.Count);
            for (int i = 0; i < n; i++) results[i] = hits[i];
            return n;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Nearest(RayHits(origin, direction, maxDistance, layerMask, queryTriggerInteraction), out hitInfo);
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => RayHits(origin, direction, maxDistance, layerMask, queryTriggerInteraction).ToArray();
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => RaycastAll(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction);
        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Fill(RayHits(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction), results);
        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Fill(RayHits(origin, direction, maxDistance, layerMask, queryTriggerInteraction), results);

        // ---- Sweeps ----
        private static List<RaycastHit> SweepHits(PhysicsShape cast, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction q, bool includeStartOverlaps)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero) return hits;
            // Sweeps are cut off at 100000 units, so a target farther along the path is missed
            // even with an infinite maxDistance; Unity applies no such limit, and the raycasts
            // below are not capped either.
            if (float.IsInfinity(maxDistance) || maxDistance > 100000f) maxDistance = 100000f;
            foreach (Collider c in Candidates(layerMask, q))
            {
                PhysicsShape target = c.WorldShape();
                if (!PhysicsGeometry.Sweep(cast, dir, maxDistance, target, out float t, out bool inside)) continue;
                if (inside)
                {
                    if (includeStartOverlaps) hits.Add(new RaycastHit { m_Collider = c, m_Distance = 0f, m_Point = Vector3.zero, m_Normal = -dir });
                    continue;
                }
                PhysicsShape at = cast.Translated(dir * t);
                Vector3 point = target.ClosestPoint(at.Center);
                Vector3 normal = at.Center - point;
                normal = normal.sqrMagnitude > 1e-10f ? normal.normalized : -dir;
                hits.Add(new RaycastHit { m_Collider = c, m_Distance = t, m_Point = point, m_Normal = normal });
            }
            return hits;
        }

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => SweepHits(PhysicsShape.Sphere(origin, radius), direction, maxDistance, layerMask, queryTriggerInteraction, true).ToArray();
        public static int SphereCastNonAlloc(Vector3 origin, float radius, Vector3 direction, RaycastHit[] results, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Fill(SweepHits(PhysicsShape.Sphere(origin, radius), direction, maxDistance, layerMask, queryTriggerInteraction, true), results);

        public static RaycastHit[] BoxCastAll(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation = default, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => SweepHits(PhysicsShape.Box(center, Orientation(orientation), halfExtents), direction, maxDistance, layerMask, queryTriggerInteraction, true).ToArray();

        // A default (all zero) quaternion means no rotation, as Unity's optional orientation arguments do.
        private static Quaternion Orientation(Quaternion q) => q.x == 0f && q.y == 0f && q.z == 0f && q.w == 0f ? Quaternion.identity : q;

        // ---- Overlaps ----
        private static List<Collider> OverlapList(PhysicsShape shape, int layerMask, QueryTriggerInteraction q)
        {
            List<Collider> list = new List<Collider>();
            foreach (Collider c in Candidates(layerMask, q))
                if (PhysicsGeometry.Overlaps(shape, c.WorldShape())) list.Add(c);
            return list;
        }
        private static int Fill(List<Collider> found, Collider[] results)
        {
            if (results == null) return 0;
            int n = Math.Min(results.Length, found.Count);
            for (int i = 0; i < n; i++) results[i] = found[i];
            return n;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => OverlapList(PhysicsShape.Sphere(position, radius), layerMask, queryTriggerInteraction).ToArray();
        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Fill(OverlapList(PhysicsShape.Sphere(position, radius), layerMask, queryTriggerInteraction), results);
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation = default, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => OverlapList(PhysicsShape.Box(center, Orientation(orientation), halfExtents), layerMask, queryTriggerInteraction).ToArray();
        public static int OverlapBoxNonAlloc(Vector3 center, Vector3 halfExtents, Collider[] results, Quaternion orientation = default, int mask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Fill(OverlapList(PhysicsShape.Box(center, Orientation(orientation), halfExtents), mask, queryTriggerInteraction), results);
        public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => OverlapList(PhysicsShape.Capsule(point0, point1, radius), layerMask, queryTriggerInteraction).ToArray();
        public static int OverlapCapsuleNonAlloc(Vector3 point0, Vector3 point1, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Fill(OverlapList(PhysicsShape.Capsule(point0, point1, radius), layerMask, queryTriggerInteraction), results);

        public static bool ComputePenetration(Collider colliderA, Vector3 positionA, Quaternion rotationA, Collider colliderB, Vector3 positionB, Quaternion rotationB, out Vector3 direction, out float distance)
        {
            direction = Vector3.zero;
            distance = 0f;
            if (colliderA == null || colliderB == null) return false;
            return PhysicsGeometry.Penetration(colliderA.WorldShapeAt(positionA, rotationA), colliderB.WorldShapeAt(positionB, rotationB), out direction, out distance);
        }
    }
}

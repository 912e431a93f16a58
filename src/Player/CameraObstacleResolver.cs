/*
 * Moves a camera from a pivot toward a desired position while keeping a sphere of the given radius
 * out of world colliders. Resolve first pushes the origin out of any overlap. It then sphere-casts
 * toward the target and stops padding short of the nearest counted hit, and finally pushes out
 * again at the end. Depenetration needs a real collider to pass to Physics.ComputePenetration. A
 * hidden sphere collider is therefore created on the first overlap that counts, and it is kept
 * until Dispose.
 */
using System;
using UnityEngine;

namespace CallaDex.Player
{
    public sealed class CameraObstacleResolver : IDisposable
    {
        private SphereCollider probe;

        /// <summary>
        /// A collider never blocks the camera if it is the probe itself, lies in the owner's
        /// hierarchy or the extra ignored hierarchy, or is flagged by
        /// StageRiverBlocker.IsClimbGuard.
        /// </summary>
        private bool Ignored(Collider collider, Transform owner, Transform ignored) =>
            collider == probe || owner != null && collider.transform.IsChildOf(owner)
                || ignored != null && collider.transform.IsChildOf(ignored)
                || CallaDex.Stage.StageRiverBlocker.IsClimbGuard(collider);

        /// <summary>
        /// Returns the distance from the camera to a corner of its near plane, so a sphere of that
        /// radius encloses the near plane. Example: near 0.3, fov 60 and aspect 16/9 give a half
        /// height of about 0.173 and a result of about 0.46. A null or orthographic camera returns
        /// minimum.
        /// </summary>
        public static float Radius(Camera camera, float minimum, float fov)
        {
            if (camera == null || camera.orthographic) return minimum;
            var verticalHalf = camera.nearClipPlane * Mathf.Tan(fov * 0.5f * Mathf.Deg2Rad);
            return Mathf.Max(minimum, Mathf.Sqrt(camera.nearClipPlane * camera.nearClipPlane
                + verticalHalf * verticalHalf * (1f + camera.aspect * camera.aspect)));
        }

        public Vector3 Resolve(Vector3 origin, Vector3 desired, float radius, float padding,
            int mask, Transform owner, Transform ignored = null)
        {
            radius = Mathf.Max(0.001f, radius);
            var position = Depenetrate(origin, radius, padding, mask, owner, ignored);
            var offset = desired - origin;
            var distance = offset.magnitude;
            // A near-zero offset skips the cast, which avoids dividing by almost nothing when
            // normalising the direction.
            if (distance > 0.0001f)
            {
                var direction = offset / distance;
                // SphereCastAll returns every hit, not just the nearest. The loop therefore keeps
                // the smallest distance over the hits that count, each shortened by padding and
                // floored at 0.
                foreach (var hit in Physics.SphereCastAll(position, radius, direction, distance, mask, QueryTriggerInteraction.Ignore))
                    if (!Ignored(hit.collider, owner, ignored))
                        distance = Mathf.Min(distance, Mathf.Max(0f, hit.distance - padding));
                position += direction * distance;
            }
            // The final pass handles geometry that the cast started inside or came within padding
            // of.
            return Depenetrate(position, radius, padding, mask, owner, ignored);
        }

        private Vector3 Depenetrate(Vector3 position, float radius, float padding,
            int mask, Transform owner, Transform ignored)
        {
            var overlapping = Physics.OverlapSphere(position, radius, mask, QueryTriggerInteraction.Ignore);
            foreach (var collider in overlapping)
                if (!Ignored(collider, owner, ignored)) { EnsureProbe(radius); break; }
            if (probe == null) return position;
            probe.radius = radius;
            // Up to eight passes are made, because pushing out of one collider can push into
            // another; the loop stops early once a pass moves nothing. Each push goes the reported
            // depth plus padding plus 0.001.
            for (var pass = 0; pass < 8; pass++)
            {
                var changed = false;
                foreach (var collider in Physics.OverlapSphere(position, radius, mask, QueryTriggerInteraction.Ignore))
                {
                    if (Ignored(collider, owner, ignored)
                        || !Physics.ComputePenetration(probe, position, Quaternion.identity, collider,
                            collider.transform.position, collider.transform.rotation, out var direction, out var distance))
                        continue;
                    position += direction * (distance + padding + 0.001f);
                    changed = true;
                }
                if (!changed) break;
            }
            return position;
        }

        private void EnsureProbe(float radius)
        {
            if (probe != null) return;
            var carrier = new GameObject("Camera collision query") { hideFlags = HideFlags.HideAndDontSave };
            // The carrier is parked far below the scene. As a trigger it only serves as the shape
            // argument to ComputePenetration, which is given explicit poses.
            carrier.transform.position = new Vector3(0f, -100000f, 0f);
            probe = carrier.AddComponent<SphereCollider>();
            probe.radius = radius;
            probe.isTrigger = true;
            // SyncTransforms makes the new collider visible to physics queries in the same frame.
            Physics.SyncTransforms();
        }

        public void Dispose()
        {
            if (probe == null) return;
            // Destroy is used in play mode. Outside play mode, DestroyImmediate is used.
            if (Application.isPlaying) UnityEngine.Object.Destroy(probe.gameObject); else UnityEngine.Object.DestroyImmediate(probe.gameObject);
            probe = null;
        }
    }
}

/*
 * Presents a server-driven bandit on the client and shows what it carries. BanditBodyView takes
 * state rows through Bind and then ApplyAt, and drops rows that belong to another instance, spawn
 * or role. It feeds accepted positions to a BanditTransformState, and each LateUpdate it samples
 * that state, places the body and smooths its yaw toward the direction of travel. It registers the
 * body with CombatBodies while alive and unregisters it on death, retirement or disable.
 * BanditBombVisual and BanditCarryVisual build render-only copies of prefabs, scale them to a
 * fixed size and center them on a socket found by name under the animator.
 */
using System;
using System.Collections.Generic;
using CallaDex.Combat;
using CallaDex.Core;
using CallaDex.Items;
using CallaDex.Network.Proto;
using UnityEngine;

namespace CallaDex.Enemy
{
    /// <summary>
    /// Unity runs this component's callbacks, LateUpdate included, after those of scripts with a
    /// lower execution order value.
    /// </summary>
    [DefaultExecutionOrder(1125)]
    public sealed class BanditBodyView : MonoBehaviour, ICombatTarget
    {
        /// <summary>
        /// Below this sampled speed the body turns toward the row's yaw instead of its direction of
        /// travel.
        /// </summary>
        private const float HeadingSpeedThreshold = 0.1f;
        /// <summary>
        /// Maximum turn in degrees per second; at 60 frames per second one frame allows 540 / 60 =
        /// 9 degrees.
        /// </summary>
        private const float HeadingTurnRate = 540f;
        /// <summary>
        /// Seconds for the travel-direction filter to cover about 63% of a change (1 - e^-1); see
        /// the alpha computed in PresentMovement.
        /// </summary>
        private const double HeadingTimeConstant = 0.25d;

        /// <summary>
        /// Receives accepted positions through Observe and is sampled each frame through TrySample;
        /// Clear is called wherever the body stops being presented.
        /// </summary>
        private readonly BanditTransformState movement = new BanditTransformState();
        private ulong id;
        private BanditMotionView motion;
        /// <summary>
        /// NaN means no frame has been presented since the last ClearHeading, which makes the next
        /// sample re-seed the heading and use a zero time step.
        /// </summary>
        private double previousPresentedAt = double.NaN;
        /// <summary>
        /// Unit vector on the ground plane, smoothed toward the travel direction; zero after
        /// ClearHeading until the first presented frame seeds it from the sampled yaw.
        /// </summary>
        private Vector3 filteredHeading;
        private Vector3 previousDisplayedPosition;
        /// <summary>
        /// NaN after ClearHeading; the first presented frame overwrites it before any
        /// MoveTowardsAngle call reads it.
        /// </summary>
        private float displayedYaw;

        public ulong SpawnId { get; private set; }
        public EnemyRole Role { get; private set; }
        public BanditMotionView Motion => motion;
        public CombatTargetKind Kind => CombatTargetKind.Enemy;
        public bool IsCombatAlive { get; private set; }

        /// <summary>
        /// Identity fields are set before Apply because ApplyAt rejects any row whose instance,
        /// spawn or role differs from them. The motion view is reused or added, bound to the child
        /// Animator and to the given assets or ones loaded from Resources, and the body is placed
        /// at the row's position and yaw before the row is applied. Registration with CombatBodies
        /// happens only if that first row leaves the bandit alive.
        /// </summary>
        public void Bind(BanditState row, BanditPresentationAssets assets = null)
        {
            id = row.InstanceId;
            SpawnId = row.SpawnEventId;
            Role = (EnemyRole)row.Role;
            motion = GetComponent<BanditMotionView>();
            if (motion == null)
            {
                motion = gameObject.AddComponent<BanditMotionView>();
            }

            motion.Bind(
                GetComponentInChildren<Animator>(),
                assets ?? Resources.Load<BanditPresentationAssets>(nameof(BanditPresentationAssets)));
            movement.Clear();
            ClearHeading();
            motion.SetMovementSpeed(0f);
            transform.SetPositionAndRotation(
                new Vector3(row.X, 0f, row.Z),
                Quaternion.Euler(0f, row.Yaw, 0f));
            Apply(row);
            if (IsCombatAlive)
            {
                CombatBodies.RegisterEnemy(id, gameObject);
            }
        }

        public void Apply(BanditState row)
        {
            ApplyAt(row, BanditMotionView.ServerNow);
        }

        /// <summary>
        /// Uses the local unscaled simulation clock as the time the row was received.
        /// </summary>
        private bool ApplyAt(BanditState row, double serverNow)
        {
            return ApplyAt(row, serverNow, SimulationTime.unscaledTimeAsDouble);
        }

        /// <summary>
        /// Returns false and changes nothing in any of these cases: the receive time is not finite,
        /// the motion view is missing or retired, the row is null or from another instance, spawn
        /// or role, or motion.Observe rejects it. An accepted row updates IsCombatAlive. A dead
        /// bandit has its movement stopped and is unregistered, while a live one goes to
        /// movement.Observe, and when that returns true the body snaps to the row's position and
        /// yaw instead of being interpolated.
        /// </summary>
        public bool ApplyAt(
            BanditState row,
            double serverNow,
            double receivedTime)
        {
            if (!double.IsFinite(receivedTime))
            {
                return false;
            }

            if (motion == null
                || motion.Retired
                || row == null
                || row.InstanceId != id
                || row.SpawnEventId != SpawnId)
            {
                return false;
            }

            // Bind casts the row's role to EnemyRole, so both sides are compared as integers; a
            // row that reports a different role is rejected.
            if ((int)row.Role != (int)Role)
            {
                return false;
            }

            if (!motion.Observe(row, serverNow))
            {
                return false;
            }

            var target = new Vector3(row.X, 0f, row.Z);
            IsCombatAlive = BanditMotionState.Alive(row);
            if (!IsCombatAlive)
            {
                movement.Clear();
                ClearHeading();
                motion.SetMovementSpeed(0f);
                CombatBodies.UnregisterEnemy(id, gameObject);
            }
            else if (movement.Observe(target, row.Yaw, receivedTime))
            {
                ClearHeading();
                transform.SetPositionAndRotation(
                    target,
                    Quaternion.Euler(0f, row.Yaw, 0f));
                // Recording the snapped position keeps the next frame's displacement from spanning
                // the jump, which would otherwise turn the body toward it.
                previousDisplayedPosition = target;
                motion.SetMovementSpeed(0f);
            }

            return true;
        }

        /// <summary>
        /// Presentation runs only while SimulationTime reports it is advancing; otherwise the body
        /// holds its pose.
        /// </summary>
        private void LateUpdate()
        {
            if (SimulationTime.Advancing)
            {
                PresentMovement(
                    SimulationTime.unscaledTimeAsDouble,
                    BanditMotionView.ServerNow);
            }
        }

        public void PresentMovement(double localNow)
        {
            PresentMovement(localNow, BanditMotionView.ServerNow);
        }

        /// <summary>
        /// Samples the interpolated target, capped by the motion state's move speed limit; when
        /// TrySample yields nothing, the transform is left unchanged.
        /// </summary>
        public void PresentMovement(double localNow, double serverNow)
        {
            if (!IsCombatAlive || motion == null || motion.Retired)
            {
                return;
            }

            if (movement.TrySample(
                localNow,
                out var target,
                out var targetYaw,
                motion.State.MoveSpeedLimit))
            {
                var displacement = target - previousDisplayedPosition;
                var presentedSpeed = movement.Speed;
                var firstPresentation = double.IsNaN(previousPresentedAt);
                // The step is clamped at zero because a negative step would make MoveTowardsAngle
                // turn away from the goal; the first frame after a clear uses zero.
                var delta = firstPresentation
                    ? 0f
                    : (float)Math.Max(0d, localNow - previousPresentedAt);
                if (firstPresentation)
                {
                    // Seeds yaw and filtered direction from the sampled yaw; for example, yaw 90
                    // gives heading (1, 0, 0), which Atan2(x, z) below reads back as 90.
                    displayedYaw = targetYaw;
                    var radians = targetYaw * Mathf.Deg2Rad;
                    filteredHeading = new Vector3(
                        Mathf.Sin(radians),
                        0f,
                        Mathf.Cos(radians));
                }
                // While the motion state reports an attack, yaw jumps straight to the sampled yaw
                // with no turn-rate limit.
                if (motion.State.Attack(serverNow, out _, out _))
                {
                    displayedYaw = targetYaw;
                }
                else if (presentedSpeed > HeadingSpeedThreshold
                         && displacement.sqrMagnitude > 0.000000010f)
                {
                    // Moving faster than the threshold and by more than about 0.0001 units since
                    // the last frame, the body faces its horizontal displacement.
                    var horizontalHeading = new Vector3(
                        displacement.x,
                        0f,
                        displacement.z).normalized;
                    // Frame-rate-independent blend factor: at a delta of 1/60 s, 1 - exp(-0.0667)
                    // ≈ 0.064 of the way per frame.
                    var alpha = 1f - Mathf.Exp(
                        -(float)(delta / HeadingTimeConstant));
                    filteredHeading = Vector3.Slerp(
                        filteredHeading,
                        horizontalHeading,
                        alpha).normalized;
                    var measuredYaw = Mathf.Atan2(
                        filteredHeading.x,
                        filteredHeading.z) * Mathf.Rad2Deg;
                    // The filtered direction is turned back into a yaw and approached at no more
                    // than HeadingTurnRate degrees per second.
                    displayedYaw = Mathf.MoveTowardsAngle(
                        displayedYaw,
                        measuredYaw,
                        HeadingTurnRate * delta);
                }
                else
                {
                    // Standing or barely moving, the body turns toward the sampled yaw at the same
                    // rate limit.
                    displayedYaw = Mathf.MoveTowardsAngle(
                        displayedYaw,
                        targetYaw,
                        HeadingTurnRate * delta);
                }

                transform.SetPositionAndRotation(
                    target,
                    Quaternion.Euler(0f, displayedYaw, 0f));
                previousDisplayedPosition = target;
                previousPresentedAt = localNow;
                // Animator speed follows the interpolation speed, not the length of this frame's
                // displacement.
                motion.SetMovementSpeed(movement.Speed);
            }
        }

        /// <summary>
        /// Only when the row is accepted does the motion view present at the given server time
        /// right away, without waiting for the next frame.
        /// </summary>
        public void ApplyAttack(BanditState row, double serverNow)
        {
            if (ApplyAt(row, serverNow))
            {
                motion.Present(serverNow, 0f);
            }
        }

        /// <summary>
        /// Marks the body dead, clears its movement and heading, unregisters it and disables the
        /// colliders found on active children, so PresentMovement returns early from then on.
        /// </summary>
        public void Retire(bool killed)
        {
            IsCombatAlive = false;
            movement.Clear();
            ClearHeading();
            CombatBodies.UnregisterEnemy(id, gameObject);
            foreach (var collider in GetComponentsInChildren<Collider>())
            {
                collider.enabled = false;
            }
            motion?.Retire(killed);
        }

        /// <summary>
        /// Can run before Bind has set motion, hence the null-conditional; colliders are left as
        /// they are.
        /// </summary>
        private void OnDisable()
        {
            IsCombatAlive = false;
            movement.Clear();
            ClearHeading();
            motion?.SetMovementSpeed(0f);
            CombatBodies.UnregisterEnemy(id, gameObject);
        }

        /// <summary>
        /// Returns the heading to its not-yet-presented form: the next sampled frame re-seeds yaw
        /// and heading with a zero step, and displacement is measured from the current transform
        /// position.
        /// </summary>
        private void ClearHeading()
        {
            filteredHeading = Vector3.zero;
            previousDisplayedPosition = transform.position;
            previousPresentedAt = double.NaN;
            displayedYaw = float.NaN;
        }
    }

    /// <summary>
    /// Builds a bomb model for a carrier and finds the transform to attach it to.
    /// </summary>
    internal static class BanditBombVisual
    {
        private const int IgnoreRaycastLayer = 2;

        /// <summary>
        /// Returns null when the Resources asset is missing or has no renderers. The copy is scaled
        /// so its largest world-space extent equals size; size 0.3 over a 1.5 extent multiplies
        /// scale by 0.2, and the 0.001 floor avoids dividing by zero.
        /// </summary>
        public static GameObject Create(Transform parent, float size)
        {
            var asset = Resources.Load<GameObject>("Bomb/BombModel");
            if (asset == null)
            {
                return null;
            }

            // Layer 2 is Unity's built-in Ignore Raycast layer, which keeps the visual out of
            // default raycasts.
            var visual = new GameObject("Inactive bomb visual")
            {
                layer = IgnoreRaycastLayer
            };
            visual.transform.SetParent(parent, false);
            var model = new GameObject("Model").transform;
            model.SetParent(visual.transform, false);
            BanditCarryVisual.CopyTree(asset.transform, model, root: true);
            var renderers = visual.GetComponentsInChildren<Renderer>();
            if (renderers.Length == 0)
            {
                Delete(visual);
                return null;
            }
            var bounds = renderers[0].bounds;
            foreach (var renderer in renderers)
            {
                bounds.Encapsulate(renderer.bounds);
            }
            visual.transform.localScale *= size / Mathf.Max(0.001f,
                Mathf.Max(bounds.size.x, Mathf.Max(bounds.size.y, bounds.size.z)));
            // Bounds are gathered again because renderer bounds are in world space and have
            // changed with the new scale.
            bounds = renderers[0].bounds;
            foreach (var renderer in renderers)
            {
                bounds.Encapsulate(renderer.bounds);
            }
            // Shifts the visual so the center of its bounds lands on the parent's origin.
            visual.transform.localPosition -= parent.InverseTransformPoint(bounds.center);
            return visual;
        }

        /// <summary>
        /// Search order is the first active transform named BombSocket, then the first named
        /// CarrySocket, then the left-hand bone of an initialized humanoid, then the animator's own
        /// transform.
        /// </summary>
        public static Transform Socket(Animator animator)
        {
            if (animator == null)
            {
                return null;
            }
            Transform carrySocket = null;
            foreach (var transform in animator.GetComponentsInChildren<Transform>())
            {
                if (transform.name == "BombSocket")
                {
                    return transform;
                }
                if (transform.name == "CarrySocket" && carrySocket == null)
                {
                    carrySocket = transform;
                }
            }

            if (carrySocket != null)
            {
                return carrySocket;
            }
            return animator.isHuman && animator.isInitialized
                ? animator.GetBoneTransform(HumanBodyBones.LeftHand) ?? animator.transform
                : animator.transform;
        }

        /// <summary>
        /// Deactivates first so the object disappears at once, since Destroy completes at the end
        /// of the frame; DestroyImmediate is used outside play mode, where Destroy is not allowed.
        /// </summary>
        public static void Delete(GameObject value)
        {
            if (value == null)
            {
                return;
            }
            value.SetActive(false);
            if (Application.isPlaying)
            {
                UnityEngine.Object.Destroy(value);
            }
            else
            {
                UnityEngine.Object.DestroyImmediate(value);
            }
        }
    }

    /// <summary>
    /// Shows up to three render-only copies of a bandit's holding on the animator's CarrySocket,
    /// and rebuilds them only when the holding changes.
    /// </summary>
    public sealed class BanditCarryVisual
    {
        private const int IgnoreRaycastLayer = 2;

        private readonly List<GameObject> copies = new List<GameObject>();
        private Holding holding;
        /// <summary>
        /// Cached after the first successful search and kept across Clear.
        /// </summary>
        private Transform socket;

        public int Count => copies.Count;

        /// <summary>
        /// A null holding, a zero instance id, a non-positive amount or a missing animator clears
        /// the copies. If no socket, catalog or prefab is found, nothing is shown and the next call
        /// tries again.
        /// </summary>
        public void Present(
            Animator animator,
            BanditPresentationAssets assets,
            Holding next)
        {
            if (next == null
                || next.InstanceId == 0
                || next.Amount <= 0
                || animator == null)
            {
                Clear();
                return;
            }
            // An equal holding with copies already built needs no work; with zero copies it is
            // rebuilt.
            if (Equals(holding, next) && copies.Count > 0)
            {
                return;
            }
            Clear();
            if (socket == null)
            {
                // Includes inactive transforms, unlike BanditBombVisual.Socket.
                foreach (var candidate in animator.GetComponentsInChildren<Transform>(true))
                {
                    if (candidate.name == "CarrySocket")
                    {
                        socket = candidate;
                        break;
                    }
                }
            }
            if (socket == null || assets?.itemCatalog == null)
            {
                return;
            }
            ItemDefinition source;
            switch ((CarryCategory)next.Category)
            {
                case CarryCategory.Resource:
                    source = assets.itemCatalog.ByResource((ResourceType)next.Resource);
                    break;
                case CarryCategory.RoadTile:
                    source = assets.itemCatalog.ByCategory(ItemCategory.RoadTile);
                    break;
                case CarryCategory.Item:
                    source = assets.itemCatalog.ByIndex(next.ItemIndex);
                    break;
                default:
                    source = null;
                    break;
            }
            var prefab = source == null
                ? null
                : source.HeldVisualPrefab ?? source.WorldPrefab;
            if (prefab == null)
            {
                return;
            }
            // Recorded before the copies are built, so it is set even if every copy is dropped for
            // lacking renderers; the next call then rebuilds because copies is empty.
            holding = next.Clone();
            // Amount 5 gives three copies; amount 2 gives two.
            for (int index = 0; index < Mathf.Min(next.Amount, 3); index++)
            {
                var carried = new GameObject("Stolen item visual")
                {
                    layer = IgnoreRaycastLayer
                };
                carried.transform.SetParent(socket, false);
                var model = new GameObject("Model").transform;
                model.SetParent(carried.transform, false);
                CopyTree(prefab.transform, model, root: true);
                var renderers = carried.GetComponentsInChildren<Renderer>();
                if (renderers.Length == 0)
                {
                    Delete(carried);
                    continue;
                }
                var bounds = renderers[0].bounds;
                foreach (var renderer in renderers)
                {
                    bounds.Encapsulate(renderer.bounds);
                }
                var size = Mathf.Max(
                    bounds.size.x,
                    Mathf.Max(bounds.size.y, bounds.size.z));
                var scale = 0.27f / Mathf.Max(0.001f, size);
                carried.transform.localScale *= scale;
                bounds = renderers[0].bounds;
                foreach (var renderer in renderers)
                {
                    bounds.Encapsulate(renderer.bounds);
                }
                // Centers the copy on the socket, then stacks copies 0.13 up per index and 0.03
                // along the socket's z, so index 2 sits 0.26 up.
                carried.transform.localPosition +=
                    new Vector3(0f, index * 0.13f, 0.03f)
                    - socket.InverseTransformPoint(bounds.center);
                copies.Add(carried);
            }
        }

        /// <summary>
        /// Recreates the source hierarchy with matching names and local transforms, copying only
        /// MeshFilter and MeshRenderer pairs whose renderer is enabled and whose mesh is set; no
        /// other components are copied. Every copied object goes on layer 2, the root is always
        /// active, and each child keeps its own active flag.
        /// </summary>
        internal static void CopyTree(Transform source, Transform target, bool root = false)
        {
            target.gameObject.layer = IgnoreRaycastLayer;
            target.gameObject.SetActive(root || source.gameObject.activeSelf);
            target.localPosition = source.localPosition;
            target.localRotation = source.localRotation;
            target.localScale = source.localScale;
            var meshFilter = source.GetComponent<MeshFilter>();
            var meshRenderer = source.GetComponent<MeshRenderer>();
            if (meshFilter != null && meshRenderer != null && meshRenderer.enabled
                && meshFilter.sharedMesh != null)
            {
                target.gameObject.AddComponent<MeshFilter>().sharedMesh = meshFilter.sharedMesh;
                target.gameObject.AddComponent<MeshRenderer>().sharedMaterials =
                    meshRenderer.sharedMaterials;
            }
            foreach (Transform child in source)
            {
                var copiedChild = new GameObject(child.name).transform;
                copiedChild.SetParent(target, false);
                CopyTree(child, copiedChild);
            }
        }

        /// <summary>
        /// Deletes the copies and forgets the holding, so the next Present builds again; the cached
        /// socket is kept.
        /// </summary>
        public void Clear()
        {
            foreach (var copy in copies)
            {
                Delete(copy);
            }
            copies.Clear();
            holding = null;
        }

        private static void Delete(GameObject value)
        {
            if (value == null)
            {
                return;
            }
            value.SetActive(false);
            if (Application.isPlaying)
            {
                UnityEngine.Object.Destroy(value);
            }
            else
            {
                UnityEngine.Object.DestroyImmediate(value);
            }
        }
    }
}

/*
 * Dresses up a KingCarriage with procession art and animates it. RoyalCarriageAppearance loads the
 * art prefab from Resources once per carriage, parents it under the carriage, binds its seated
 * king and wheel components to the carriage root, hides older child visuals and resizes the body
 * and seat colliders. RoyalCarriageWheels rolls the wheels by how far the carriage moves along its
 * forward axis, and SeatedKingMotion sways the king's bones from time and travelled distance. Both
 * motion components act only while SimulationTime is advancing and restore their rest pose when
 * disabled.
 */
using System.Collections.Generic;
using CallaDex.Core;
using CallaDex.Cart;
using CallaDex.Items;
using Unity.Netcode;
using UnityEngine;

namespace CallaDex.Stage
{
    internal static class RoyalCarriageAppearance
    {
        public static void Apply(KingCarriage carriage)
        {
            // A SeatedKingMotion anywhere below the carriage, inactive ones included, marks the
            // art as applied, so a second call adds nothing.
            if (carriage.GetComponentInChildren<SeatedKingMotion>(true) != null)
            {
                return;
            }

            // Without the resource the carriage keeps its existing visuals.
            var artPrefab = Resources.Load<GameObject>("RoyalProcession/KingCarriageArt");
            if (artPrefab == null)
            {
                return;
            }

            var root = carriage.transform;
            // Passing false keeps the prefab's local position, rotation and scale relative to the
            // carriage root.
            var presentation = Object.Instantiate(artPrefab, root, false);
            presentation.name = "RoyalProcessionVisual";
            var motion = presentation.GetComponentInChildren<SeatedKingMotion>();
            // Bind throws if the rig lacks any of the named bones, which stops the rest of this
            // setup.
            motion.Bind(root, motion.transform);

            var wheels = presentation.GetComponentInChildren<RoyalCarriageWheels>();
            var generatedWheels = new List<Transform>();
            // The search includes the wheel component's own transform and skips inactive children;
            // only names starting with "Wheel" are kept.
            foreach (var wheel in wheels.GetComponentsInChildren<Transform>())
            {
                if (wheel.name.StartsWith("Wheel"))
                {
                    generatedWheels.Add(wheel);
                }
            }
            wheels.Bind(root, generatedWheels.ToArray());

            // Older visuals are deactivated rather than destroyed.
            foreach (var oldPath in new[] { "visual/Art", "KingSeat/Art", "KingSeat/Visual", "FlagPole" })
            {
                var old = root.Find(oldPath);
                if (old != null)
                {
                    old.gameObject.SetActive(false);
                }
            }

            // The body stays as a collider centred 0.7 units up, 2 by 1.4 by 2 in size, with its
            // renderer off so only the new art is drawn.
            var body = root.Find("visual/Body");
            if (body != null)
            {
                body.localPosition = new Vector3(0f, .7f, 0f);
                body.localRotation = Quaternion.identity;
                body.localScale = Vector3.one;
                var bodyCollider = body.GetComponent<BoxCollider>();
                if (bodyCollider != null)
                {
                    bodyCollider.center = Vector3.zero;
                    bodyCollider.size = new Vector3(2f, 1.4f, 2f);
                }
                var bodyRenderer = body.GetComponent<Renderer>();
                if (bodyRenderer != null)
                {
                    bodyRenderer.enabled = false;
                }
            }

            var seat = root.Find("KingSeat");
            if (seat != null)
            {
                seat.localPosition = new Vector3(0f, 1.04f, 0f);
                var seatCollider = seat.GetComponent<BoxCollider>();
                if (seatCollider != null)
                {
                    // The seat collider becomes a trigger, so it reports overlaps without blocking
                    // movement.
                    seatCollider.isTrigger = true;
                    seatCollider.center = new Vector3(0f, 1f, 0f);
                    seatCollider.size = new Vector3(1.5f, 2.16f, 1.65f);
                }
            }
        }
    }

    public sealed class RoyalCarriageWheels : MonoBehaviour
    {
        [SerializeField] private Transform carriageRoot;
        [SerializeField] private Transform[] wheels = System.Array.Empty<Transform>();
        [SerializeField] private float radius = .45f;
        /// <summary>
        /// Local rotations at Capture time; each frame sets a wheel to the roll angle applied on
        /// top of these, so no error builds up.
        /// </summary>
        private Quaternion[] rest;
        private Vector3 previous;
        private float angle;
        /// <summary>
        /// Created when no wheels are assigned at enable; while it exists, LateUpdate hands the
        /// work to it and ignores the wheels array.
        /// </summary>
        private CallaDex.Cart.CartWheelVisual generatedWheels;

        public void Bind(Transform carriage, Transform[] targets)
        {
            carriageRoot = carriage;
            wheels = targets;
            Capture();
        }

        private void Capture()
        {
            rest = new Quaternion[wheels.Length];
            for (var i = 0; i < wheels.Length; i++)
            {
                rest[i] = wheels[i].localRotation;
            }
            // Starting from the current position makes the first frame's movement zero.
            previous = carriageRoot.position;
            angle = 0f;
        }

        private void OnEnable()
        {
            if (wheels.Length == 0 && generatedWheels == null)
            {
                generatedWheels = new CallaDex.Cart.CartWheelVisual(transform);
            }

            if (carriageRoot != null)
            {
                Capture();
            }
        }

        private void LateUpdate()
        {
            if (!CallaDex.Core.SimulationTime.Advancing)
            {
                return;
            }
            if (generatedWheels != null)
            {
                generatedWheels.Tick();
                return;
            }
            if (carriageRoot == null || rest == null)
            {
                return;
            }

            var delta = carriageRoot.position - previous;
            previous = carriageRoot.position;
            // Moving over 2 units in one frame (squared length above 4) counts as a jump and
            // resets the roll.
            if (delta.sqrMagnitude > 4f)
            {
                angle = 0f;
            }
            else
            {
                // Roll angle is forward distance over radius in radians, turned into degrees: 0.45
                // forward with radius 0.45 adds about 57.3 degrees; reversing subtracts, and
                // Repeat keeps the angle within 0 to 360.
                angle = Mathf.Repeat(
                    angle + Vector3.Dot(delta, carriageRoot.forward) / radius * Mathf.Rad2Deg,
                    360f);
            }
            for (var i = 0; i < wheels.Length; i++)
            {
                // The carriage's right axis, expressed in the wheel parent's space, serves as the
                // axle whatever the wheel hierarchy's own orientation.
                var axis = wheels[i].parent.InverseTransformDirection(carriageRoot.right);
                wheels[i].localRotation = Quaternion.AngleAxis(angle, axis) * rest[i];
            }
        }

        private void OnDisable()
        {
            // Disposes the generated helper and returns the bound wheels to their rest rotations.
            generatedWheels?.Dispose();
            generatedWheels = null;
            if (rest == null)
            {
                return;
            }
            for (var i = 0; i < wheels.Length; i++)
            {
                if (wheels[i] != null)
                {
                    wheels[i].localRotation = rest[i];
                }
            }
        }
    }

    [DisallowMultipleComponent]
    public sealed class SceneGrassPalette : MonoBehaviour
    {
        public Mesh[] PatchMeshes;
        public bool NaturalPlacement;

        public void Apply(GameObject patch, int variant)
        {
            // A disabled component, a missing array, an out-of-range index or a null entry leaves
            // the patch unchanged; variant 3 with three meshes does nothing.
            if (!enabled || PatchMeshes == null || variant < 0 || variant >= PatchMeshes.Length
                || PatchMeshes[variant] == null)
            {
                return;
            }
            var filter = patch.GetComponent<MeshFilter>();
            if (filter != null)
            {
                filter.sharedMesh = PatchMeshes[variant];
            }
        }
    }

    [DisallowMultipleComponent]
    public sealed class SeatedKingMotion : MonoBehaviour
    {
        [SerializeField] private Transform carriageRoot;
        [SerializeField] private Transform chest;
        [SerializeField] private Transform head;
        [SerializeField] private Transform tailBase;
        [SerializeField] private Transform tailTip;
        [SerializeField] private Transform[] hands = System.Array.Empty<Transform>();
        /// <summary>
        /// Filled as chest, head, tail base, tail tip; ApplyPose addresses them by the indices 0 to
        /// 3.
        /// </summary>
        private Transform[] bones;
        private Quaternion[] restRotations;
        private Vector3[] handAnchors;
        private Vector3 previousPosition;
        private float distance;
        private float speedWeight;

        public void Bind(Transform carriage, Transform rig)
        {
            carriageRoot = carriage;
            chest = Find(rig, "Chest");
            head = Find(rig, "Head");
            tailBase = Find(rig, "TailBase");
            tailTip = Find(rig, "TailTip");
            hands = new[] { Find(rig, "HandL"), Find(rig, "HandR") };
            CacheRestPose();
        }

        /// <summary>
        /// Takes the first exact name match among all descendants, inactive ones included, and
        /// throws when the bone is absent.
        /// </summary>
        private static Transform Find(Transform root, string name)
        {
            foreach (var child in root.GetComponentsInChildren<Transform>(true))
            {
                if (child.name == name)
                {
                    return child;
                }
            }

            throw new System.InvalidOperationException("Seated king is missing bone " + name);
        }

        private void OnEnable()
        {
            // OnDisable puts the bones back at rest, so caching again here reads a true rest pose.
            if (chest != null)
            {
                CacheRestPose();
            }
            previousPosition = carriageRoot != null ? carriageRoot.position : transform.position;
            distance = speedWeight = 0f;
        }

        private void CacheRestPose()
        {
            bones = new[] { chest, head, tailBase, tailTip };
            restRotations = new Quaternion[bones.Length];
            for (var i = 0; i < bones.Length; i++)
            {
                restRotations[i] = bones[i].localRotation;
            }
            handAnchors = new Vector3[hands.Length];
            for (var i = 0; i < hands.Length; i++)
            {
                // Hand positions are stored in this component's local space so ApplyPose can pin
                // them back after the chest moves.
                handAnchors[i] = transform.InverseTransformPoint(hands[i].position);
            }
        }

        private void LateUpdate()
        {
            if (!SimulationTime.Advancing)
            {
                return;
            }
            if (carriageRoot == null || bones == null || SimulationTime.deltaTime <= 0f)
            {
                return;
            }

            var delta = carriageRoot.position - previousPosition;
            previousPosition = carriageRoot.position;
            var step = new Vector2(delta.x, delta.z).magnitude;
            // More than 2 units of ground travel in one frame counts as a jump, clearing distance
            // and speed weight.
            if (step > 2f)
            {
                distance = 0f;
                speedWeight = 0f;
                step = 0f;
            }
            distance += step;
            var speed = step / SimulationTime.deltaTime;
            // Eases the weight toward speed over 1.5, clamped to 0..1, so 1.5 units per second or
            // faster means full gait; with deltaTime 0.02 the factor 1 - e^-0.1 moves it about
            // 9.5% of the way each frame.
            speedWeight = Mathf.Lerp(
                speedWeight,
                Mathf.Clamp01(speed / 1.5f),
                1f - Mathf.Exp(-5f * SimulationTime.deltaTime));
            ApplyPose(SimulationTime.time, distance, speedWeight);
        }

        public void ApplyPose(float time, float travelledDistance, float movingWeight)
        {
            // Lets ApplyPose run before any LateUpdate, provided the bone fields are set.
            if (bones == null)
            {
                CacheRestPose();
            }
            var breath = Mathf.Sin(time * 1.65f);
            // Gait follows distance, not time, so a stopped carriage has no gait sway and only
            // breathing and slow idle motion remain.
            var gait = Mathf.Sin(travelledDistance * 5.7f) * Mathf.Clamp01(movingWeight);
            // Euler values are degrees, applied about the carriage's axes by Rotate.
            Rotate(0, new Vector3(.85f * breath + gait * 1.3f, .35f * Mathf.Sin(time * .73f), gait * .75f));
            Rotate(1, new Vector3(1.3f * Mathf.Sin(time * .87f) - gait * .7f,
                5.5f * Mathf.Sin(time * .31f) + 1.2f * Mathf.Sin(time * .91f),
                1.1f * Mathf.Sin(time * .57f)));
            Rotate(2, new Vector3(0f, 1.1f * Mathf.Sin(time * .8f), 0f));
            Rotate(3, new Vector3(.8f * Mathf.Sin(time * .8f + .5f),
                2f * Mathf.Sin(time * .8f + .8f), 0f));
            for (var i = 0; i < hands.Length; i++)
            {
                // Hands return to their cached anchors after the chest turns, so they hold still
                // relative to this transform instead of swinging with the chest.
                hands[i].position = transform.TransformPoint(handAnchors[i]);
            }
        }

        private void Rotate(int index, Vector3 euler)
        {
            var bone = bones[index];
            // The carriage rotation seen from the bone's parent lets the euler offset act about
            // carriage axes before it is layered on the bone's rest rotation.
            var carriageLocalRotation = Quaternion.Inverse(bone.parent.rotation) * carriageRoot.rotation;
            bone.localRotation = carriageLocalRotation * Quaternion.Euler(euler)
                                 * Quaternion.Inverse(carriageLocalRotation) * restRotations[index];
        }

        private void OnDisable()
        {
            if (bones == null)
            {
                return;
            }
            // Restores bones and hands to the cached rest pose so a disabled king is not left
            // mid-sway.
            for (var i = 0; i < bones.Length; i++)
            {
                if (bones[i] != null)
                {
                    bones[i].localRotation = restRotations[i];
                }
            }
            for (var i = 0; i < hands.Length; i++)
            {
                if (hands[i] != null)
                {
                    hands[i].position = transform.TransformPoint(handAnchors[i]);
                }
            }
        }
    }
}

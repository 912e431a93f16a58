/*
 * Builds a skinned first-person hand and poses it each frame. The constructor turns the catalog
 * joint definitions into a bone hierarchy, binds it to the renderer, and caches the vertices
 * weighted mostly off bone 0 together with their blend-shape deltas. Pose eases the tool and carry
 * weights, derives a hold rotation that aligns the wrist to the tool, and sets finger bones and
 * grip blend shapes from the handle radius. TryGetCarrySurfaceBounds skins the cached vertices on
 * the CPU to measure them in a chosen space. SetForearmOnly swaps in a lazily built trimmed mesh
 * copy, and Dispose destroys that copy and the bones.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CallaDex.Player
{
    internal sealed class FirstPersonHandRig
    {
        readonly FirstPersonHandCatalog.Joint[] definitions;
        /// <summary>
        /// Indexed like definitions: 0 is the root, 1 the wrist, and 2 and up are what Pose bends.
        /// </summary>
        readonly Transform[] bones;
        readonly SkinnedMeshRenderer renderer;
        readonly Vector3 baseGrip;
        readonly Vector2 radiusRange;
        readonly int thinShape;
        readonly int thickShape;
        readonly int carryShape;
        readonly int gripNormalMidShape;
        /// <summary>
        /// A round hand ignores handle radius in ToolGrip.
        /// </summary>
        readonly bool roundHand;
        /// <summary>
        /// Both weights run from 0 to 1 and are eased only by Pose.
        /// </summary>
        float toolWeight;
        float carryWeight;
        /// <summary>
        /// Starts at the minimum radius and changes only while a tool is held.
        /// </summary>
        float handleRadius;
        Quaternion idleWristMotion = Quaternion.identity;
        Mesh forearmMesh;
        /// <summary>
        /// Rest position plus frame-0 deltas of the three grip shapes, so the current shape can be
        /// rebuilt without reading the skinned mesh.
        /// </summary>
        struct SurfaceVertex { public Vector3 Position, Thin, Thick, Carry; public BoneWeight Weights; }
        readonly SurfaceVertex[] carrySurface;
        readonly Matrix4x4[] bindposes;
        readonly Matrix4x4[] surfaceMatrices;

        public Mesh Mesh { get; }
        public Transform Wrist => bones[1];
        /// <summary>
        /// Example: baseGrip (0, 0.1, 0.02) with handleRadius 0.03 gives (0, 0.1, 0.05), pushing
        /// the grip out by the handle radius.
        /// </summary>
        public Vector3 ToolGrip => roundHand ? baseGrip : new Vector3(baseGrip.x, baseGrip.y, handleRadius + baseGrip.z);
        public float ToolWeight => toolWeight;
        /// <summary>
        /// Uses the wrist's rest pose, not its current rotation.
        /// </summary>
        public Vector3 NeutralGripPosition => definitions[1].Position + Quaternion.Euler(definitions[1].Euler) * ToolGrip;
        public Quaternion WristMotion { get; private set; } = Quaternion.identity;
        public Quaternion HoldRotation { get; private set; } = Quaternion.identity;

        public FirstPersonHandRig(Transform parent, SkinnedMeshRenderer renderer, FirstPersonHandCatalog.Entry entry)
        {
            Mesh = entry.HandMesh;
            this.renderer = renderer;
            baseGrip = entry.ToolGrip;
            radiusRange = entry.GripRadiusRange;
            handleRadius = radiusRange.x;
            thinShape = Mesh.GetBlendShapeIndex("GripThin");
            thickShape = Mesh.GetBlendShapeIndex("GripThick");
            carryShape = Mesh.GetBlendShapeIndex("Carry");
            gripNormalMidShape = Mesh.GetBlendShapeIndex("GripNormalMid");
            definitions = entry.Joints;
            roundHand = definitions.Length == 2 && Mesh.blendShapeCount == 0;
            bones = new Transform[definitions.Length];
            for (var i = 0; i < bones.Length; i++)
            {
                var def = definitions[i];
                bones[i] = new GameObject(def.Name).transform;
                // A joint's Parent must index an earlier joint, because that bone has to exist
                // already.
                bones[i].SetParent(def.Parent < 0 ? parent : bones[def.Parent], false);
                bones[i].SetLocalPositionAndRotation(def.Position, Quaternion.Euler(def.Euler));
            }
            renderer.sharedMesh = Mesh;
            renderer.bones = bones;
            renderer.rootBone = bones[0];
            // Bounds.Expand grows the size by 0.4, so 0.2 on each side.
            var bounds = Mesh.bounds; bounds.Expand(0.4f); renderer.localBounds = bounds;
            renderer.updateWhenOffscreen = true;
            carrySurface = ReadCarrySurface();
            // An unreadable mesh leaves this empty, and then TryGetCarrySurfaceBounds returns
            // false on the length check.
            bindposes = Mesh.isReadable ? Mesh.bindposes : Array.Empty<Matrix4x4>();
            surfaceMatrices = new Matrix4x4[bones.Length];
        }

        public bool TryGetCarrySurfaceBounds(Transform space, out Bounds bounds)
        {
            bounds = default;
            if (space == null || renderer == null || carrySurface.Length == 0 || bindposes.Length != bones.Length) return false;
            var toSpace = space.worldToLocalMatrix;
            // Bindpose to bone space, bone to world, then world to the target space: standard
            // linear blend skinning per bone.
            for (var i = 0; i < bones.Length; i++) surfaceMatrices[i] = toSpace * bones[i].localToWorldMatrix * bindposes[i];
            // Renderer weights are 0 to 100 and are scaled to 0 to 1 to match the stored deltas.
            float thinWeight = thinShape >= 0 ? renderer.GetBlendShapeWeight(thinShape) * .01f : 0f;
            float thickWeight = thickShape >= 0 ? renderer.GetBlendShapeWeight(thickShape) * .01f : 0f;
            float carryWeightValue = carryShape >= 0 ? renderer.GetBlendShapeWeight(carryShape) * .01f : 0f;
            var found = false;
            foreach (var vertex in carrySurface)
            {
                // Blend shapes are added before skinning, in the order the renderer applies them.
                var point = vertex.Position + vertex.Thin * thinWeight + vertex.Thick * thickWeight + vertex.Carry * carryWeightValue;
                var weights = vertex.Weights;
                var animated = SkinPoint(point, weights.boneIndex0, weights.weight0) + SkinPoint(point, weights.boneIndex1, weights.weight1) + SkinPoint(point, weights.boneIndex2, weights.weight2) + SkinPoint(point, weights.boneIndex3, weights.weight3);
                if (!found) { bounds = new Bounds(animated, Vector3.zero); found = true; }
                else bounds.Encapsulate(animated);
            }
            return found;
        }

        /// <summary>
        /// Returns one bone's weighted share, or zero for an unused or out-of-range slot, so the
        /// four shares can simply be summed.
        /// </summary>
        Vector3 SkinPoint(Vector3 point, int bone, float weight) =>
            weight <= 0f || bone < 0 || bone >= surfaceMatrices.Length ? Vector3.zero : surfaceMatrices[bone].MultiplyPoint3x4(point) * weight;

        SurfaceVertex[] ReadCarrySurface()
        {
            if (!Mesh.isReadable) return Array.Empty<SurfaceVertex>();
            var vertices = Mesh.vertices;
            var weights = Mesh.boneWeights;
            var thin = ShapeDelta(thinShape);
            var thick = ShapeDelta(thickShape);
            var carry = ShapeDelta(carryShape);
            var result = new List<SurfaceVertex>();
            for (var i = 0; i < vertices.Length && i < weights.Length; i++)
            {
                var weight = weights[i];
                // Sums the weight on every bone except 0. For example, 0.6 on bone 0 and 0.4 on
                // bone 2 gives 0.4, and the vertex is skipped.
                float coveredByFingers = (weight.boneIndex0 > 0 ? weight.weight0 : 0f) + (weight.boneIndex1 > 0 ? weight.weight1 : 0f) + (weight.boneIndex2 > 0 ? weight.weight2 : 0f) + (weight.boneIndex3 > 0 ? weight.weight3 : 0f);
                if (coveredByFingers < .5f) continue;
                result.Add(new SurfaceVertex { Position = vertices[i], Weights = weight, Thin = thin[i], Thick = thick[i], Carry = carry[i] });
            }
            return result.ToArray();
        }

        /// <summary>
        /// A missing shape yields all-zero deltas, so callers can add them unconditionally. Only
        /// frame 0 is read.
        /// </summary>
        Vector3[] ShapeDelta(int shape)
        {
            var deltas = new Vector3[Mesh.vertexCount];
            if (shape >= 0) Mesh.GetBlendShapeFrameVertices(shape, 0, deltas, null, null);
            return deltas;
        }

        public void Dispose()
        {
            if (forearmMesh != null)
            {
                // The original mesh is restored first, so the renderer is not left pointing at the
                // destroyed copy.
                if (renderer != null) renderer.sharedMesh = Mesh;
                if (Application.isPlaying) UnityEngine.Object.Destroy(forearmMesh);
                else UnityEngine.Object.DestroyImmediate(forearmMesh);
                forearmMesh = null;
            }
            // Destroying the root takes every child bone with it, because each bone hangs under
            // bones[0] or another bone.
            if (bones[0] != null) { if (Application.isPlaying) UnityEngine.Object.Destroy(bones[0].gameObject); else UnityEngine.Object.DestroyImmediate(bones[0].gameObject); }
        }

        public void SetForearmOnly(bool value)
        {
            // The trimmed copy is built once and reused on later calls.
            if (value && forearmMesh == null)
            {
                var vertices = Mesh.vertices;
                forearmMesh = UnityEngine.Object.Instantiate(Mesh);
                forearmMesh.name = Mesh.name + "_SwordForearm";
                for (var subMesh = 0; subMesh < Mesh.subMeshCount; subMesh++)
                {
                    var triangles = Mesh.GetTriangles(subMesh);
                    var kept = new List<int>(triangles.Length);
                    // A triangle is kept only if all three of its vertices have y at or above 0 in
                    // mesh space.
                    for (var i = 0; i < triangles.Length; i += 3)
                        if (vertices[triangles[i]].y >= 0f && vertices[triangles[i + 1]].y >= 0f && vertices[triangles[i + 2]].y >= 0f)
                        { kept.Add(triangles[i]); kept.Add(triangles[i + 1]); kept.Add(triangles[i + 2]); }
                    forearmMesh.SetTriangles(kept, subMesh);
                }
                // Example: a wrist at y 0.12 gives 0.06. The length never drops below 0.03.
                var scaleLength = Mathf.Max(.03f, definitions[1].Position.y * .5f);
                for (var i = 0; i < vertices.Length; i++)
                {
                    // Maps y from [0, scaleLength) onto [-0.65, scaleLength). With scaleLength
                    // 0.06, y 0.03 becomes -0.295 and y 0 becomes -0.65, stretching the cut edge
                    // downward.
                    if (vertices[i].y >= 0f && vertices[i].y < scaleLength)
                        vertices[i].y = Mathf.Lerp(-.65f, scaleLength, vertices[i].y / scaleLength);
                }
                forearmMesh.vertices = vertices;
                // Keeps the runtime copy out of saved scenes and assets.
                forearmMesh.hideFlags = HideFlags.DontSave;
            }
            var mesh = value ? forearmMesh : Mesh;
            if (renderer.sharedMesh != mesh) renderer.sharedMesh = mesh;
        }

        /// <summary>
        /// Layers an action on top of the idle sway stored by the last Pose. Pose resets it with
        /// identity, so an action must be applied after Pose each frame to stay visible.
        /// </summary>
        public void ApplyActionRotation(Quaternion rotation)
        {
            WristMotion = rotation * idleWristMotion;
            Wrist.localRotation = WristMotion * Quaternion.Euler(definitions[1].Euler);
        }

        public void Pose(float deltaTime, bool tool, bool carry, Quaternion toolRotation,
            Vector2 wristSway, float breathing, float gripRadius)
        {
            // Smoothing that does not depend on frame rate: at dt 1/60 the weight is 1 - e^-0.3,
            // about 0.26 of the remaining gap per frame.
            var weight = 1f - Mathf.Exp(-deltaTime * 18f);
            toolWeight = Mathf.Lerp(toolWeight, tool ? 1 : 0, weight);
            // Holding a tool forces the carry target to 0, so the tool wins.
            carryWeight = Mathf.Lerp(carryWeight, tool || !carry ? 0 : 1, weight);
            if (tool) handleRadius = Mathf.Lerp(handleRadius, Mathf.Clamp(gripRadius, radiusRange.x, radiusRange.y), weight);

            var wristClosing = Quaternion.Euler(definitions[1].Euler);
            var toolFront = -(toolRotation * Vector3.up);
            var wristNormal = wristClosing * Vector3.up;
            // This is the wrist normal made perpendicular to the tool axis. When the two are
            // nearly parallel, normalized returns zero and the wrist forward axis is used instead.
            var side = Vector3.ProjectOnPlane(wristNormal, toolFront).normalized;
            if (side.sqrMagnitude < .1f) side = Vector3.ProjectOnPlane(wristClosing * Vector3.forward, toolFront).normalized;
            var alignedHand = Quaternion.LookRotation(Vector3.Cross(toolFront, side), side);
            // This is the rotation from the rest wrist pose to the tool-aligned pose, faded in by
            // toolWeight, so it is identity with no tool.
            HoldRotation = Quaternion.Slerp(Quaternion.identity, alignedHand * Quaternion.Inverse(wristClosing), toolWeight);
            // The sway values are in degrees, and breathing adds 0.6 degrees of pitch per unit.
            idleWristMotion = Quaternion.Euler(wristSway.y + breathing * .6f, wristSway.x, 0f);
            ApplyActionRotation(Quaternion.identity);
            // Grip is 0 at the minimum radius and 1 at the maximum.
            var grip = Mathf.InverseLerp(radiusRange.x, radiusRange.y, handleRadius);
            for (var i = 2; i < bones.Length; i++)
            {
                var def = definitions[i];
                var fit = Quaternion.Slerp(def.GripThinRotation, def.GripThickRotation, grip);
                var fist = Quaternion.Slerp(Quaternion.identity, fit, toolWeight);
                // The carry pose blends over the tool fist, and it only has an effect once
                // carryWeight is above 0.
                if (carryWeight > 0) fist = Quaternion.Slerp(fist, def.CarryRotation, carryWeight);
                bones[i].localRotation = Quaternion.Euler(def.Euler) * fist;
                bones[i].localPosition = def.Position + Vector3.Lerp(def.GripThinOffset, def.GripThickOffset, grip) * toolWeight + def.CarryOffset * carryWeight;
            }
            // Thin and thick cross-fade, so together they always total toolWeight × 100.
            if (thinShape >= 0) renderer.SetBlendShapeWeight(thinShape, toolWeight * (1f - grip) * 100f);
            if (thickShape >= 0) renderer.SetBlendShapeWeight(thickShape, toolWeight * grip * 100f);
            if (carryShape >= 0) renderer.SetBlendShapeWeight(carryShape, carryWeight * 100f);
            // 4g(1-g) peaks in the middle: with toolWeight 1, grip 0.5 gives 100, grip 0.25 gives
            // 75, and either end gives 0.
            if (gripNormalMidShape >= 0) renderer.SetBlendShapeWeight(gripNormalMidShape, toolWeight * 4f * grip * (1f - grip) * 100f);
        }
    }
}

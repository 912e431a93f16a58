/*
 * Poses a held bow's skinned model by sampling its idle, draw and release clips from a
 * BowPoseState, and exposes the sampled nock anchor. Sample covers the plain cases: the draw clip
 * by charge while drawing, the release clip scaled per bone to the drawn amount after a shot, the
 * draw clip running back after a non-shot return, and idle otherwise. SampleThirdPerson first
 * narrows the draw to the largest fraction whose nock path and arrow stay clear of the tool-work
 * animation, then shrinks bone offsets further if still needed. The rest positions and rotations
 * captured in the constructor are the reference for every offset.
 */
using CallaDex.Player;
using UnityEngine;

namespace CallaDex.Combat
{
    public sealed class BowStringSampler
    {
        readonly GameObject model;
        readonly BowPresentationAssets assets;
        readonly Transform[] bones;
        readonly Vector3[] restPositions;
        readonly Quaternion[] restRotations;
        readonly float[] releaseWeights;
        readonly Vector3[] drawnOffsets, sampleOffsets;
        readonly float arrowLength;
        readonly Transform heldBow;
        public Transform Nock { get; }
        /// <summary>
        /// Cache key for releaseWeights. The weights are recomputed only when the return time or
        /// the clamped charge differs from these.
        /// </summary>
        double sampledReleaseAt = double.NegativeInfinity;
        float sampledReleaseCharge = -1;

        public BowStringSampler(Transform heldBow, BowPresentationAssets data)
        {
            this.heldBow = heldBow;
            assets = data;
            // The model is the bow's child named "Bow"; bones holds the model itself and every
            // descendant, inactive ones included.
            model = heldBow.Find("Bow").gameObject;
            bones = model.GetComponentsInChildren<Transform>(true);
            Nock = System.Array.Find(bones, t => t.name == "NockAnchor");
            var tip = assets.arrow != null ? assets.arrow.transform.Find("Tip") : null;
            // Arrow length is the z of the arrow prefab's Tip child, or 0.75 when there is none.
            arrowLength = tip != null ? tip.localPosition.z : 0.75f;
            foreach (var renderer in model.GetComponentsInChildren<SkinnedMeshRenderer>(true))
            {
                // Bones are moved by clip sampling, so bounds and skinning matrices are kept
                // updating on every render.
                renderer.updateWhenOffscreen = true;
                renderer.forceMatrixRecalculationPerRender = true;
            }
            // The rest pose is read right after sampling idle at time 0.
            assets.idle.SampleAnimation(model, 0);
            restPositions = new Vector3[bones.Length];
            restRotations = new Quaternion[bones.Length];
            releaseWeights = new float[bones.Length];
            drawnOffsets = new Vector3[bones.Length];
            sampleOffsets = new Vector3[bones.Length];
            for (int i = 0; i < bones.Length; i++)
            {
                restPositions[i] = bones[i].localPosition;
                restRotations[i] = bones[i].localRotation;
            }
        }
        public void Idle() => assets.idle.SampleAnimation(model, 0);
        public void SampleThirdPerson(BowPoseState pose, double now, PlayerToolWorkAnimation work)
        {
            // Use the idle skinned mesh, not the shot-start mesh, as a stable
            // discrete barrier in the presentation's retained frame.
            assets.idle.SampleAnimation(model, 0);
            // The nock in bow space before drawing, kept as the fixed reference for the bounding
            // below.
            var idleNock = heldBow.InverseTransformPoint(Nock.position);
            var idleNockWorld = Nock.position;
            assets.draw.SampleAnimation(model, assets.draw.length);
            var max = 1f;
            float low, high;
            // This bisects the draw fraction. Each of the 12 steps halves the interval, leaving
            // low within 1/4096 of the boundary. low is always a fraction tested clear, or 0 if
            // none was.
            if (!IsThirdPersonSampleClear(idleNockWorld, work))
            {
                low = 0;
                high = 1;
                for (int i = 0; i < 12; i++)
                {
                    var middle = (low + high) * 0.5f;
                    assets.draw.SampleAnimation(model, middle * assets.draw.length);
                    if (IsThirdPersonSampleClear(idleNockWorld, work))
                        low = middle;
                    else
                        high = middle;
                }
                max = low;
            }
            Sample(pose, now, max);
            // When an AnimationClip samples a skinned model, Bow's transform can
            // remain its rest transform. Its model-local NockAnchor therefore
            // still reports the rest point, though the mesh has been sampled.
            var boundedNockWorld = heldBow.TransformPoint(idleNock);
            // If the clamped pose is already clear, the bone positions stay as sampled.
            if (IsThirdPersonSampleClear(boundedNockWorld, work)) return;
            for (int i = 0; i < bones.Length; i++)
                sampleOffsets[i] = bones[i].localPosition - restPositions[i];
            low = 0;
            high = 1;
            for (int i = 0; i < 12; i++)
            {
                var middle = (low + high) * 0.5f;
                for (int j = 0; j < bones.Length; j++)
                    bones[j].localPosition = restPositions[j] + sampleOffsets[j] * middle;
                if (IsThirdPersonSampleClear(boundedNockWorld, work))
                    low = middle;
                else
                    high = middle;
            }
            for (int i = 0; i < bones.Length; i++)
                bones[i].localPosition = restPositions[i] + sampleOffsets[i] * low;
        }
        bool IsThirdPersonSampleClear(Vector3 idleNock, PlayerToolWorkAnimation work)
        {
            // Two checks must pass: the path from the reference nock to the current nock, and the
            // arrow from nock to tip.
            if (!work.IsBowNockPathClear(idleNock, Nock.position)) return false;
            var nockInBow = heldBow.InverseTransformPoint(Nock.position);
            // The tip is placed along ArrowAxis in bow space, as the nocked arrow is, then moved
            // to world space.
            var tip = heldBow.TransformPoint(BowPresentationRules.ArrowTip(nockInBow, arrowLength));
            return work.IsBowNockPathClear(Nock.position, tip);
        }
        public void Sample(BowPoseState pose, double now, float maxCharge = 1)
        {
            // maxCharge caps how far the draw clip runs.
            if (pose.Drawing) { assets.draw.SampleAnimation(model, Mathf.Min(pose.Charge(now), maxCharge) * assets.draw.length); return; }
            // The release clip plays only after a shot, and only for the clip's length after
            // ReturnedAt.
            if (pose.Shot && now - pose.ReturnedAt < assets.release.length)
            {
                var charge = Mathf.Min(pose.ReleasedCharge, maxCharge);
                if (sampledReleaseAt != pose.ReturnedAt || sampledReleaseCharge != charge)
                {
                    sampledReleaseAt = pose.ReturnedAt;
                    sampledReleaseCharge = charge;
                    assets.draw.SampleAnimation(model, charge * assets.draw.length);
                    for (int i = 0; i < bones.Length; i++) drawnOffsets[i] = bones[i].localPosition - restPositions[i];
                    // AnimationClip.SampleAnimation is an absolute pose, so
                    // subtracting a separately sampled rest clip would inject
                    // hundreds of degrees of unrelated root/shoulder motion.
                    assets.release.SampleAnimation(model, 0);
                    for (int i = 0; i < bones.Length; i++)
                    {
                        var releaseOffset = bones[i].localPosition - restPositions[i];
                        // The weight projects the drawn offset onto the release clip's first-frame
                        // offset, so the release starts at the drawn amount. Drawn (0,0,0.1) and
                        // release (0,0,0.2) give 0.5; near-zero release offsets use weight 1.
                        releaseWeights[i] = releaseOffset.sqrMagnitude > 1e-10f
                            ? Vector3.Dot(drawnOffsets[i], releaseOffset) / releaseOffset.sqrMagnitude : 1;
                    }
                }
                // Elapsed time since the return is kept non-negative when sampling the release
                // clip.
                assets.release.SampleAnimation(model, Mathf.Max(0, (float)(now - pose.ReturnedAt)));
                for (int i = 0; i < bones.Length; i++)
                {
                    // Unclamped interpolation lets weights above 1 or below 0 extend or reverse
                    // the clip's motion from rest.
                    bones[i].localPosition = Vector3.LerpUnclamped(restPositions[i], bones[i].localPosition, releaseWeights[i]);
                    bones[i].localRotation = Quaternion.SlerpUnclamped(restRotations[i], bones[i].localRotation, releaseWeights[i]);
                }
            }
            else if (!pose.Shot && now - pose.ReturnedAt < BowPresentationRules.ReturnSeconds)
            {
                // A non-shot return runs the draw clip back from the released charge along the
                // ReturnRemaining fade, reaching rest after ReturnSeconds.
                assets.draw.SampleAnimation(model, Mathf.Min(maxCharge, pose.ReleasedCharge) * BowPresentationRules.ReturnRemaining((float)(now - pose.ReturnedAt)) * assets.draw.length);
            }
            else Idle();
        }
    }
}

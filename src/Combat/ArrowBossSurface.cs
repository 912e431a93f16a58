/*
 * Caches sample points from a body's skinned mesh once, then finds the point on the currently
 * posed surface that lies nearest a given endpoint. Prepare builds one instance per GameObject and
 * stores it in a weak table, and TryGet fetches it later. Contact skins the cached bind-pose
 * samples with the live bone matrices on every call. If Build stops early, samples stays null and
 * Contact always returns false. The matrices and usableBones arrays are scratch space that each
 * Contact call refills.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Unity.Collections;
using UnityEngine;
using UnityEngine.Rendering;

namespace CallaDex.Combat
{
    internal sealed class ArrowBossSurface
    {
        /// <summary>
        /// Meshes with more vertices than this are thinned to evenly spaced vertices rather than
        /// cut off at the end.
        /// </summary>
        internal const int MaxSamples = 4096;
        /// <summary>
        /// Holds a bind-space vertex and its slice of weights, from WeightStart for WeightCount
        /// entries; Anchor is the bone with the largest kept weight, or -1 when no weight was kept.
        /// </summary>
        struct Sample
        {
            internal Vector3 Position;
            internal int WeightStart;
            internal int WeightCount;
            internal int Anchor;
        }
        SkinnedMeshRenderer skin;
        Mesh mesh;
        Transform[] bones;
        // 기본 본 필드는 본 이름으로 찾지 않고 가장 넓은 가시 본체 메시의 공유 뼈대를 쓴다.
        bool[] usableBones;
        Matrix4x4[] bindposes;
        Matrix4x4[] matrices;
        Sample[] samples;
        BoneWeight1[] weights;
        /// <summary>
        /// Entries live only as long as their GameObject key, so destroyed bodies drop out without
        /// explicit removal.
        /// </summary>
        static ConditionalWeakTable<GameObject, ArrowBossSurface> bodies = new ConditionalWeakTable<GameObject, ArrowBossSurface>();

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void ResetStatics()
        {
            // Clears surfaces left from an earlier play session when domain reload is skipped.
            bodies = new ConditionalWeakTable<GameObject, ArrowBossSurface>();
        }

        internal static void Prepare(GameObject body)
        {
            // A body that is already prepared is not rebuilt, even if its renderers have since
            // changed.
            if (bodies.TryGetValue(body, out _)) return;
            var surface = new ArrowBossSurface();
            surface.Build(body);
            bodies.Add(body, surface);
        }

        internal static bool TryGet(GameObject body, out ArrowBossSurface proxy)
        {
            return bodies.TryGetValue(body, out proxy);
        }

        /// <summary>
        /// Skins the cached samples with the current bone pose and returns the one nearest the
        /// endpoint, with its anchor bone. A body without samples has no contact.
        /// </summary>
        internal bool Contact(Vector3 endpoint, out Vector3 point, out Transform bone)
        {
            point = endpoint; bone = null;
            if (samples == null) return false;
            // The flags are recomputed on every call because bones can be destroyed between calls.
            for (var index = 0; index < bones.Length; ++index)
            {
                usableBones[index] = bones[index] != null && index < bindposes.Length;
                // A bone's world matrix times its bindpose maps a bind-space vertex to its current
                // world position.
                if (usableBones[index]) matrices[index] = bones[index].localToWorldMatrix * bindposes[index];
            }
            var best = float.PositiveInfinity;
            var anchor = -1;
            foreach (var sample in samples)
            {
                // Skipping samples whose anchor is unusable ensures the returned bone is never a
                // destroyed transform.
                if (sample.Anchor < 0 || !usableBones[sample.Anchor]) continue;
                var skinned = Vector3.zero;
                var total = 0f;
                for (var influence = 0; influence < sample.WeightCount; ++influence)
                {
                    var weight = weights[sample.WeightStart + influence];
                    if (!usableBones[weight.boneIndex]) continue;
                    skinned += matrices[weight.boneIndex].MultiplyPoint3x4(sample.Position) * weight.weight;
                    total += weight.weight;
                }
                // Kept weights need not add up to 1, so the skinned position is normalised.
                if (total <= 0f) continue;
                // For example, with weights of 0.6 and 0.4 where the 0.4 bone is gone, total is
                // 0.6 and dividing by it restores full scale.
                skinned /= total;
                var distance = (skinned - endpoint).sqrMagnitude;
                // Squared distance keeps the same ordering; on ties the earlier sample wins.
                if (distance >= best) continue;
                best = distance;
                point = skinned;
                anchor = sample.Anchor;
            }
            if (anchor < 0) return false;
            bone = bones[anchor];
            return true;
        }

        void Build(GameObject body)
        {
            foreach (var renderer in body.GetComponentsInChildren<SkinnedMeshRenderer>())
            {
                var source = renderer.sharedMesh;
                if (!ArrowPresentationSurface.Visible(renderer) || !ArrowPresentationSurface.BodyPart(renderer) || source == null) continue;
                // 모델의 여러 노출 메시 중 기본 본체는 이름이 아니라
                // 정점 개수가 가장 큰 가시 메시로 고른다.
                if (mesh == null || source.vertexCount > mesh.vertexCount)
                {
                    skin = renderer;
                    mesh = source;
                }
            }
            // Only bone skinning is replayed, so blend-shaped meshes are rejected, and unreadable
            // meshes cannot supply vertices.
            if (mesh == null || mesh.vertexCount == 0 || !mesh.isReadable || mesh.blendShapeCount != 0) return;
            bones = skin.bones;
            bindposes = mesh.bindposes;
            matrices = new Matrix4x4[bones.Length];
            usableBones = new bool[bones.Length];
            // Weights are stored flat, so vertex i's weights start at the sum of the counts of
            // every vertex before it.
            var counts = mesh.GetBonesPerVertex();
            var allWeights = mesh.GetAllBoneWeights();
            if (counts.Length != mesh.vertexCount || allWeights.Length == 0) return;
            var count = Mathf.Min(MaxSamples, mesh.vertexCount);
            samples = new Sample[count];
            var collected = new List<BoneWeight1>(count * 4);
            using (var meshData = Mesh.AcquireReadOnlyMeshData(mesh))
            using (var vertices = new NativeArray<Vector3>(mesh.vertexCount, Allocator.Temp, NativeArrayOptions.UninitializedMemory))
            {
                meshData[0].GetVertices(vertices);
                var firstVertex = 0;
                var firstWeight = 0;
                for (var index = 0; index < count; ++index)
                {
                    // With 10000 vertices and 4096 samples, index 1 maps to 9999/4095 = 2 and
                    // index 4095 maps to 9999; the long product avoids int overflow.
                    var vertex = count == 1 ? 0 : (int)((long)index * (mesh.vertexCount - 1) / (count - 1));
                    // Vertex indices never decrease, so this prefix sum only ever walks forward.
                    while (firstVertex < vertex) { firstWeight += counts[firstVertex++]; }
                    var sample = new Sample { Position = vertices[vertex], WeightStart = collected.Count, Anchor = -1 };
                    var largest = 0f;
                    for (var influence = 0; influence < counts[vertex]; ++influence)
                    {
                        var weight = allWeights[firstWeight + influence];
                        // Out-of-range, missing or zero weights are dropped here, so Contact can
                        // index bones and matrices without bounds checks.
                        if (weight.boneIndex >= 0 && weight.boneIndex < bones.Length && weight.boneIndex < bindposes.Length &&
                            bones[weight.boneIndex] != null && weight.weight > 0f)
                        {
                            collected.Add(weight);
                            ++sample.WeightCount;
                            if (weight.weight > largest)
                            {
                                largest = weight.weight;
                                sample.Anchor = weight.boneIndex;
                            }
                        }
                    }
                    samples[index] = sample;
                }
            }
            // WeightStart offsets were taken from collected, so they index this array directly.
            weights = collected.ToArray();
        }
    }
}

/*
 * WorldVertices validates the renderer's mesh and bones, builds one skinning matrix per bone, and
 * passes every vertex through SkinVertex, which blends up to four weighted bone transforms.
 */
using UnityEngine;

namespace CallaDex.Combat
{
    // 스킨드 메시의 정점을 현재 본 자세에 맞춰 월드 좌표로 변환한다.
    public static class BowMeshGeometry
    {
        public static Vector3[] WorldVertices(SkinnedMeshRenderer skin)
        {
            var mesh = skin.sharedMesh;
            if (mesh == null || !mesh.isReadable) throw new System.InvalidOperationException(skin.name + ": 읽을 수 있는 메시가 필요하다.");
            if (mesh.blendShapeCount != 0) throw new System.InvalidOperationException(skin.name + ": 활 자세 측정은 blend shape 없는 메시를 사용한다.");
            var vertices = mesh.vertices; var weights = mesh.boneWeights;
            var binds = mesh.bindposes; var bones = skin.bones;
            // Each vertex needs a weight entry and each bone a bindpose. Any mismatch, missing
            // bone, unreadable mesh or blend shape throws InvalidOperationException.
            if (weights.Length != vertices.Length || binds.Length != bones.Length) throw new System.InvalidOperationException(skin.name + ": 정점·본 무게·bindpose 연결이 다르다.");
            var matrices = new Matrix4x4[bones.Length];
            for (var i = 0; i < bones.Length; i++)
            {
                if (bones[i] == null) throw new System.InvalidOperationException(skin.name + ": 사라진 본 " + i);
                // The bindpose takes the vertex into the bone's space and localToWorldMatrix takes
                // it out to the world, so the result is already in world space.
                matrices[i] = bones[i].localToWorldMatrix * binds[i];
            }
            for (var i = 0; i < vertices.Length; i++) vertices[i] = SkinVertex(vertices[i], weights[i], matrices);
            return vertices;
        }
        public static Vector3 SkinVertex(Vector3 vertex, BoneWeight weight, Matrix4x4[] matrices)
        {
            // Zero-weight slots add nothing, and their bone index is not used.
            Vector3 Point(int index, float influence) { return influence > 0 ? matrices[index].MultiplyPoint3x4(vertex) * influence : Vector3.zero; }
            return Point(weight.boneIndex0, weight.weight0) + Point(weight.boneIndex1, weight.weight1)
                 + Point(weight.boneIndex2, weight.weight2) + Point(weight.boneIndex3, weight.weight3);
        }
    }
}

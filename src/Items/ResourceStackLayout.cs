/*
 * Pure placement math for visible resource pieces. Held stacks are laid out as two-column layers
 * sized from the piece mesh, and ground pieces get an offset and yaw chosen by resource type and
 * piece index.
 */
using CallaDex.Core;
using UnityEngine;

namespace CallaDex.Items
{
// 플레이어, 서버 등록 자원, 길바닥 조각이 발이 아니라 같은 면을 사용한다.
public static class ResourceStackLayout
{
    public static float HeldWidth(bool sand) => sand ? 0.30f : 0.26f;

    /// <summary>
    /// Scales the mesh so its wider horizontal side matches the held width; the 0.001 floor avoids
    /// dividing by a flat mesh.
    /// </summary>
    public static float HeldScale(Mesh mesh, bool sand) =>
        HeldWidth(sand) / Mathf.Max(0.001f,
            Mathf.Max(mesh.bounds.size.x, mesh.bounds.size.z));

    public static Vector3 HeldBottom(int index, int amount, Vector3 size)
    {
        // Each layer holds two pieces; a layer with only one remaining piece is centred. Example
        // with amount 4, index 2: layer 1, two columns, x = -0.36 × size.x, y = 0.02 + 0.85 ×
        // size.y, and odd layers shift back by 6% of depth.
        var layer = index / 2;
        var columns = Mathf.Clamp(amount - layer * 2, 1, 2);
        return new Vector3((index % 2 - (columns - 1) * 0.5f) * size.x * 0.72f,
            0.02f + layer * size.y * 0.85f,
            layer % 2 == 0 ? 0f : -size.z * 0.06f);
    }

    /// <summary>
    /// The first piece is unrotated; odd indices turn 12 degrees and later even ones -8,
    /// alternating the stack.
    /// </summary>
    public static Quaternion Rotation(int index) =>
        Quaternion.Euler(0f, index == 0 ? 0f :
                                 index % 2 == 1 ? 12f :
                                                  -8f, 0f);

    // 솔로튜토리얼패스 2.3 — 자원 조각 배치는 필드마다 따로 정의한다.
    //
    // 나무는 조금만 돌리고, 모래/자갈은 서로 겹치는 느낌으로 더 많이 회전시킨다.
    public static Vector3 GroundOffset(ResourceType type, int index,
        Vector3 size)
    {
        // The first piece sits at the origin; index 1 goes beside it, and every index from 2 up
        // shares one offset, behind for sand and in front for other types.
        if (index <= 0) return Vector3.zero;
        var sandLike = type == ResourceType.Sand;
        return Vector3.Scale(sandLike
            ? index == 1 ? new Vector3(1f, 0f, 0.08f) : new Vector3(0.48f, 0f, -0.86f)
            : index == 1 ? new Vector3(1f, 0f, 0.12f) : new Vector3(0.5f, 0f, 0.95f),
            size);
    }

    public static Quaternion GroundRotation(ResourceType type, int index)
    {
        if (index <= 0) return Quaternion.identity;
        // Wood yaws by 15/-20 degrees; sand and every other non-wood type by 35/-50.
        var yaw = type == ResourceType.Wood
            ? index % 2 == 1 ? 15f : -20f
            : index % 2 == 1 ? 35f : -50f;
        return Quaternion.Euler(0f, yaw, 0f);
    }
}
}

/*
 * Treats the king carriage and enabled cart followers as yaw-rotated rectangles on the ground
 * plane, sized from a JSON resource that is read once and cached. Point tests rescan the scene
 * through Parts on each call. TryExit moves a point found under a vehicle to a spot beside it,
 * trying the direction back toward where the mover came from first, then each side. Candidates
 * must be clear of every vehicle and pass the obstruction map.
 */
using System.Collections.Generic;
using CallaDex.Cart;
using CallaDex.Stage;
using UnityEngine;

namespace CallaDex.Items
{
// 마차·왕수레의 차체 판정.
public static class VehicleFootprint
{
    public const float ModelMargin = 0.5f;
    public const float SideGap = 0.3f;

    [System.Serializable]
    sealed class Sizes
    {
        public float kingHalfWidth = 1.2f;
        public float cartHalfWidth = 0.9f;
        public float vehicleHalfLength = 1.1f;
    }

    static Sizes sizes;
    static Sizes Current
    {
        get
        {
            if (sizes != null) return sizes;
            var asset = Resources.Load<TextAsset>("StageData/solo-bot");
            // A missing asset yields default sizes, which stay cached for all later calls.
            sizes = asset != null ? JsonUtility.FromJson<Sizes>(asset.text) : new Sizes();
            return sizes;
        }
    }

    public static List<Transform> Parts()
    {
        var parts = new List<Transform>();
        var king = Object.FindAnyObjectByType<KingCarriage>();
        // Only the single KingCarriage returned by the search is considered, and disabled
        // components are skipped.
        if (king != null && king.enabled) parts.Add(king.transform);
        foreach (var follower in Object.FindObjectsByType<CartTrainFollower>(
                     FindObjectsSortMode.None))
            if (follower.enabled) parts.Add(follower.transform);
        return parts;
    }

    /// <summary>
    /// Also matches TrainCart parents, which Parts does not collect.
    /// </summary>
    public static bool IsVehicle(Collider collider) =>
        collider.GetComponentInParent<CartTrainFollower>() != null ||
        collider.GetComponentInParent<TrainCart>() != null ||
        collider.GetComponentInParent<KingCarriage>() != null;

    public static bool Covers(Vector3 point) => Under(Parts(), point) != null;

    // 차량 아래에 놓인 지점에서 차량 옆 빈 자리로 빠질 곳을 고른다.
    public static bool TryExit(Vector3 point, Vector3 from, out Vector3 exit)
    {
        exit = point;
        var parts = Parts();
        var vehicle = Under(parts, point);
        if (vehicle == null) return false;

        // Only yaw is used, so local x runs across the vehicle's width and local z along its
        // length, and any tilt is ignored.
        var rotation = Quaternion.Euler(0f, vehicle.eulerAngles.y, 0f);
        var local = Quaternion.Inverse(rotation) * (point - vehicle.position);
        var map = Object.FindAnyObjectByType<StageObstructionMap>();

        // 몸이 머물렀던 쪽으로 먼저 빠져 본다.
        var towardFrom = new Vector3(from.x - point.x, 0f, from.z - point.z);
        if (towardFrom.sqrMagnitude > 1e-8f)
        {
            towardFrom.Normalize();
            var heading = Quaternion.Inverse(rotation) * towardFrom;
            // Edge gives the distance along the heading to leave the padded rectangle, and the
            // smaller axis value is the first edge crossed. Example: local x 0.2, heading x 1,
            // cart half-width 0.9 + 0.5 give 1.2; a zero z heading gives infinity; the step is 1.2
            // + 0.3.
            var beside = Mathf.Min(Edge(local.x, heading.x, HalfWidth(vehicle) + ModelMargin),
                                   Edge(local.z, heading.z, Current.vehicleHalfLength + ModelMargin));
            var candidate = point + towardFrom * (beside + SideGap);
            if (Under(parts, candidate) == null && Safe(map, candidate))
            {
                exit = candidate;
                return true;
            }
        }

        // The fallback keeps the same position along the length and tries the nearer side first.
        var halfWidth = HalfWidth(vehicle) + ModelMargin + SideGap;
        var side = local.x >= 0f ? 1f : -1f;
        foreach (var candidateSide in new[] {side, -side})
        {
            var candidate = vehicle.position + rotation * new Vector3(
                candidateSide * halfWidth, 0f, local.z);
            candidate.y = point.y;
            if (Under(parts, candidate) == null && Safe(map, candidate))
            {
                exit = candidate;
                return true;
            }
        }
        // When neither side is clear, the nearer side is still returned as success without the
        // free-spot checks.
        exit = vehicle.position + rotation * new Vector3(side * halfWidth, 0f, local.z);
        exit.y = point.y;
        return true;
    }

    static float Edge(float position, float speed, float half)
    {
        // A negative heading measures to the opposite edge, and a near-zero one never reaches that
        // edge.
        if (speed > 1e-6f) return (half - position) / speed;
        return speed < -1e-6f ? (-half - position) / speed : float.PositiveInfinity;
    }

    static Transform Under(List<Transform> parts, Vector3 point)
    {
        foreach (var part in parts)
        {
            // Inactive or destroyed parts are skipped, and the first rectangle containing the
            // point wins.
            if (part == null || !part.gameObject.activeInHierarchy) continue;
            var local = Quaternion.Inverse(
                Quaternion.Euler(0f, part.eulerAngles.y, 0f)) * (point - part.position);
            // Strict comparisons leave points exactly on the padded edge outside.
            if (Mathf.Abs(local.x) < HalfWidth(part) + ModelMargin &&
                Mathf.Abs(local.z) < Current.vehicleHalfLength + ModelMargin)
                return part;
        }
        return null;
    }

    static float HalfWidth(Transform part) =>
        part.GetComponent<KingCarriage>() != null ? Current.kingHalfWidth : Current.cartHalfWidth;

    // 강물·산·서 있는 노드가 없는 칸만 인정한다.
    static bool Safe(StageObstructionMap map, Vector3 point)
    {
        // Without a map or with an empty grid, any point is accepted.
        if (map == null || map.GridSize.x <= 0 || map.GridSize.y <= 0) return true;
        var cell = RoadGrid.WorldToCell(point);
        // Cells off the grid are rejected before the map is queried.
        return cell.x >= 0 && cell.y >= 0 && cell.x < map.GridSize.x &&
               cell.y < map.GridSize.y && !map.IsRiver(cell) && !map.IsMountain(cell) &&
               !map.HasStandingNode(cell);
    }
}
}

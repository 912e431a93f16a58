/*
 * Chooses the spawn point index for a player. The human count comes from the room roster when a
 * room session is active, otherwise from the player session manager, and is zero if that cannot be
 * resolved. With exactly one human, the Tool markers in the first point's scene are averaged and
 * the point nearest that centre on the ground plane wins; in every other case the seat number is
 * returned unchanged.
 */
using System.Collections.Generic;
using CallaDex.Core;
using CallaDex.Network;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace CallaDex.Stage
{
    /// <summary>
    /// 솔로 단계에서는 도구 칸들의 중심에 가장 가까운 출발점을 고른다.
    /// 그 밖의 경우에는 자리 번호를 그대로 쓴다.
    /// </summary>
    public static class SoloPlayerSpawn
    {
        public static int ResolveIndex(List<Transform> points, int seat)
        {
            var humans = RoomSession.Current.IsActive
                ? RoomSession.Current.Roster.Count
                : (PlayerSessionManager.Resolve()?.Players.Count ?? 0);
            // The first point must exist because its scene decides which markers count.
            if (humans != 1 || points.Count == 0 || points[0] == null)
            {
                return seat;
            }
            var scene = points[0].gameObject.scene;
            var tools = new List<Vector3>();
            foreach (var marker in Object.FindObjectsByType<StageSpawnMarker>(FindObjectsSortMode.None))
            {
                if (marker.gameObject.scene == scene
                    && marker.Kind == StageSpawnMarker.MarkerKind.Tool)
                {
                    tools.Add(marker.transform.position);
                }
            }
            var players = new List<Vector3>();
            foreach (var point in points)
            {
                // A missing point gets an infinite position so its distance never beats the
                // running minimum, while the other indices stay aligned with points.
                players.Add(point != null
                    ? point.position
                    : new Vector3(float.PositiveInfinity, 0f, 0f));
            }
            return SelectIndex(players, tools, humans, seat);
        }

        public static int SelectIndex(
            System.Collections.Generic.IReadOnlyList<Vector3> players,
            System.Collections.Generic.IReadOnlyList<Vector3> tools,
            int humans,
            int seat)
        {
            if (humans != 1 || players.Count == 0 || tools.Count == 0)
            {
                return seat;
            }
            var centre = Vector3.zero;
            foreach (var tool in tools)
            {
                centre += tool;
            }
            // Mean of the tool positions: tools at (0,0,0) and (4,0,2) give (2,0,1).
            centre /= tools.Count;
            var chosen = seat;
            var nearest = float.PositiveInfinity;
            for (var i = 0; i < players.Count; i++)
            {
                var offset = players[i] - centre;
                // Height is ignored, so only distance on the ground plane counts.
                offset.y = 0f;
                // Strict comparison keeps the lower index on ties; if no point is finite, the seat
                // is returned.
                if (offset.sqrMagnitude < nearest)
                {
                    nearest = offset.sqrMagnitude;
                    chosen = i;
                }
            }
            return chosen;
        }
    }
}

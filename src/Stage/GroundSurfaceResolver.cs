using UnityEngine;

namespace CallaDex.Stage
{
    /// <summary>
    /// 월드 지점의 지반을 셀 점유 상태에서 읽는다. 다리가 놓였는지와 도로 타일이 깔렸는지만 본다.
    /// </summary>
    public sealed class GroundSurfaceResolver
    {
        // 추적 실패한 채(씬에 아직 없는 상태) 프레임마다 FindAnyObjectByType을 부르지 않도록 낮춘다.
        private const float RefindInterval = 1f;

        /// <summary>
        /// Either manager may stay null; Resolve then treats its flag as false, so a missing road
        /// manager reads every point as soil.
        /// </summary>
        private RoadManager roads;
        private BridgeManager bridges;
        private float nextRefindTime;

        public GroundSurfaceResolver(RoadManager roadManager = null, BridgeManager bridgeManager = null)
        {
            roads = roadManager;
            bridges = bridgeManager;
        }

        /// <summary>두 표지에서 표제를 고른다.</summary>
        public static GroundSurface FromFlags(bool isBridged, bool hasRoad)
        {
            // A bridge wins over a road, so a cell with both reports Bridge.
            if (isBridged) return GroundSurface.Bridge;
            if (!hasRoad) return GroundSurface.Soil;
            return GroundSurface.Road;
        }

        /// <summary>
        /// 월드 지점이 놓인 셀의 표면을 돌려준다. 캐시는 만들지 않는다.
        /// </summary>
        public GroundSurface Resolve(Vector3 worldPosition)
        {
            EnsureManagers();

            var cell = RoadGrid.WorldToCell(worldPosition);
            bool isBridged = bridges != null && bridges.IsBridged(cell);
            bool hasRoad = roads != null && roads.TryGetPiece(cell, out _);
            return FromFlags(isBridged, hasRoad);
        }

        private void EnsureManagers()
        {
            bool needRoads = roads == null;
            bool needBridges = bridges == null;
            if (!needRoads && !needBridges)
            {
                return;
            }

            // Unscaled time keeps the retry interval working while the game is paused or
            // time-scaled.
            if (Time.unscaledTime < nextRefindTime)
            {
                return;
            }

            // The next attempt is scheduled before searching, so a failed search waits a full
            // second before retrying.
            nextRefindTime = Time.unscaledTime + RefindInterval;

            if (needRoads)
            {
                roads = Object.FindAnyObjectByType<RoadManager>();
            }

            if (needBridges)
            {
                bridges = Object.FindAnyObjectByType<BridgeManager>();
            }
        }
    }
}

/*
 * Records every road cell the procession head passes through. While simulation time advances, each
 * frame marks the cells sampled along the straight line from the last position to the current one.
 * A move longer than teleportDistance counts as a teleport: no path is marked, tracking restarts
 * at the new spot and only that cell is marked. OnEnable seeds the start position, and OnDisable
 * forgets it, so re-enabling starts fresh.
 */
using CallaDex.Core;
using UnityEngine;

namespace CallaDex.Stage
{
    // 길드마차가 실제로 밟고 간 자리를 도로 정본(RoadManager)에 기록한다.
    public class ProcessionPassTracker : MonoBehaviour
    {
        const float SampleStep = 0.5f;
        const int MaxSamplesPerStep = 256;

        [Header("References")]
        [Tooltip("통과 기록을 새길 도로 정본. 비우면 씬에서 찾는다.")]
        [SerializeField] private RoadManager roadManager;
        [Tooltip("행렬 선두. 비우면 이 오브젝트를 쓴다.")]
        [SerializeField] private Transform processionHead;

        [Header("Tuning")]
        [Tooltip("한 프레임에 이만큼 넘게 움직였으면 걸어간 것이 아니라 순간이동한 것으로 본다.\n마차 속도로는 한 프레임에 절대 닿을 수 없는 거리여야 하고(기본 속도로 한 칸에 5초), 스테이지 재시작으로 출발점에 돌아가는 거리보다는 짧아야 한다.")]
        [SerializeField, Min(0f)] private float teleportDistance = 4f;

        private Vector3 lastPosition;
        private bool hasLastPosition;

        private Transform Head => processionHead != null ? processionHead : transform;

        private RoadManager Roads
        {
            get
            {
                if (roadManager == null)
                {
                    // The found manager is cached. If none exists, the search repeats on every
                    // access and all marks are silently skipped.
                    roadManager = SceneObjects<RoadManager>.FindAny();
                }

                return roadManager;
            }
        }

        private void OnEnable()
        {
            ResetTo(Head.position);
        }

        private void OnDisable()
        {
            hasLastPosition = false;
        }

        private void Update()
        {
            // While time is frozen, nothing is marked and lastPosition stays put, so the next
            // advancing frame covers the whole gap.
            if (!SimulationTime.Advancing)
            {
                return;
            }

            var position = Head.position;
            if (hasLastPosition && !IsTeleport(lastPosition, position))
            {
                MarkPath(lastPosition, position);
                lastPosition = position;
                return;
            }

            ResetTo(position);
        }

        public void MarkAt(Vector3 worldPosition)
        {
            var roads = Roads;
            if (roads == null)
            {
                return;
            }

            roads.MarkProcessionPassed(RoadGrid.WorldToCell(worldPosition));
        }

        public void MarkPath(Vector3 from, Vector3 to)
        {
            var roads = Roads;
            if (roads == null)
            {
                return;
            }

            // Example: a 1.2-unit move gives 1.2 / 0.5 = 2.4, rounded up to 3 segments, so cells
            // are sampled at t = 0, 1/3, 2/3 and 1. The minimum of 1 avoids dividing by zero when
            // nothing moved. Both endpoints are always sampled.
            var segments = Mathf.Clamp(Mathf.CeilToInt(Vector3.Distance(from, to) / SampleStep), 1, MaxSamplesPerStep);
            for (var index = 0; index <= segments; index++)
            {
                var sample = Vector3.Lerp(from, to, (float)index / segments);
                roads.MarkProcessionPassed(RoadGrid.WorldToCell(sample));
            }
        }

        public void ResetTo(Vector3 worldPosition)
        {
            lastPosition = worldPosition;
            hasLastPosition = true;
            MarkAt(worldPosition);
        }

        private bool IsTeleport(Vector3 from, Vector3 to)
        {
            // Comparing squared lengths avoids a square root. The default of 4 compares against
            // 16.
            return (to - from).sqrMagnitude > teleportDistance * teleportDistance;
        }
    }
}

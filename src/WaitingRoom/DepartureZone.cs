/*
 * On the authority, periodically scans a box for networked players and sets each roster entry's
 * ready flag to whether that player's original owner is inside. Trigger enter and exit only reset
 * the timer so that the next Update rescans at once; who is inside is decided by an overlap query,
 * not by tracking events. A static counter of enabled zones lets other code ask whether any zone
 * is active.
 */
using System.Collections.Generic;
using CallaDex.Network;
using CallaDex.Player;
using UnityEngine;

namespace CallaDex.WaitingRoom
{
    /// <summary>
    /// 출발 구역 감지 상자. 상자 안에 플레이어가 있는지 주기적으로 다시 훑는다.
    /// 서버 판정: 상자 안 플레이어의 "OriginalOwnerClientId"와 같은 로스터.ClientId 는 Ready 로,
    /// 상자 밖에 있는 로스터 참가자는 준비 해제로 만든다.
    /// </summary>
    [RequireComponent(typeof(BoxCollider))]
    [RequireComponent(typeof(Rigidbody))]
    public sealed class DepartureZone : MonoBehaviour
    {
        /// <summary>
        /// Shared by every zone instance; it rises in OnEnable and falls in OnDisable, clamped at
        /// zero.
        /// </summary>
        private static int activeCount;

        [Tooltip("상자 안을 다시 훑는 간격(초).")]
        [SerializeField]
        [Min(0.05f)]
        private float reverifyInterval = 0.25f;

        [Tooltip("한 번에 검사할 콜라이더 최대 개수. 4인 방이라 넉넉하다.")]
        [SerializeField]
        [Min(4)]
        private int maxColliders = 24;

        private readonly List<ulong> insideNow = new List<ulong>();
        private readonly List<PlayerLobbyState> rosterSnapshot = new List<PlayerLobbyState>();

        private BoxCollider box;
        private Collider[] buffer;
        private LobbyRoster roster;
        private float nextCheck;

        /// <summary>출발 구역을 담당하는 DepartureZone이 씬에 활성화돼 있는지.</summary>
        public static bool AnyActive
        {
            get { return activeCount > 0; }
        }

        private void Awake()
        {
            box = GetComponent<BoxCollider>();
            box.isTrigger = true;
            // Trigger callbacks need a Rigidbody on at least one side, so the zone carries its own
            // body and keeps it from moving or falling.
            Rigidbody body = GetComponent<Rigidbody>();
            // isKinematic + trigger.
            body.isKinematic = true;
            body.useGravity = false;
            // The buffer is sized once here, so later changes to maxColliders have no effect, and
            // overlaps beyond its length are not returned by the non-alloc query.
            buffer = new Collider[Mathf.Max(4, maxColliders)];
        }

        private void OnEnable()
        {
            activeCount++;
        }

        private void OnDisable()
        {
            activeCount = Mathf.Max(0, activeCount - 1);
        }

        private void OnTriggerEnter(Collider other)
        {
            // 진입을 바로 다음 판정에 반영한다.
            nextCheck = 0.0f;
        }

        private void OnTriggerExit(Collider other)
        {
            // 퇴장도 바로 다음 판정에 반영한다.
            nextCheck = 0.0f;
        }

        private void Update()
        {
            // 호스트(또는 비 네트워크 경로)만 서버 로스터를 만진다.
            if (NetworkAuthority.IsSessionActive && !NetworkAuthority.IsAuthority) return;
            // nextCheck starts at zero, so the first authoritative Update rescans immediately.
            if (Time.time < nextCheck) return;
            nextCheck = Time.time + reverifyInterval;
            Reverify();
        }

        private void Reverify()
        {
            if (roster == null)
            {
                roster = Object.FindAnyObjectByType<LobbyRoster>();
                // Without a LobbyRoster nothing changes, and the search repeats at every check
                // until one appears.
                if (roster == null) return;
            }

            CollectInside();

            // 열거 중 상태가 바뀌지 않도록(SetReadyServer가 로스터를 Notify) 스냅샷을 만든다.
            rosterSnapshot.Clear();
            foreach (PlayerLobbyState state in roster.Entries())
            {
                rosterSnapshot.Add(state);
            }

            for (int i = 0; i < rosterSnapshot.Count; i++)
            {
                ulong clientId = rosterSnapshot[i].ClientId;
                // Every roster entry is written on every pass, so a player who leaves the box, or
                // has no player object inside it, is marked not ready within one interval.
                roster.SetReadyServer(clientId, insideNow.Contains(clientId));
            }
        }

        private void CollectInside()
        {
            insideNow.Clear();
            // The query box matches the collider in world space: the center is transformed, the
            // half-size is scaled by lossyScale, and the rotation is passed separately.
            Vector3 center = transform.TransformPoint(box.center);
            Vector3 extents = Vector3.Scale(box.size * 0.5f, transform.lossyScale);

            int count = Physics.OverlapBoxNonAlloc(
                center,
                extents,
                buffer,
                transform.rotation,
                ~0,
                QueryTriggerInteraction.Ignore);

            for (int i = 0; i < count; i++)
            {
                Collider c = buffer[i];
                if (c == null) continue;
                NetworkPlayer player = c.GetComponentInParent<NetworkPlayer>();
                if (player == null) continue;
                ulong owner = player.OriginalOwnerClientId;
                // Several colliders belonging to one player map to a single id, which is stored
                // only once.
                if (!insideNow.Contains(owner)) insideNow.Add(owner);
            }
        }

        // 에디터용 시각화.
        private void OnDrawGizmosSelected()
        {
            BoxCollider b = box != null ? box : GetComponent<BoxCollider>();
            if (b == null) return;
            Gizmos.color = new Color(0.91f, 0.67f, 0.17f, 0.35f);
            // The gizmo matrix includes lossyScale so the cube drawn in local space lines up with
            // the scaled query box.
            Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, transform.lossyScale);
            Gizmos.DrawCube(b.center, b.size);
        }
    }
}

/*
 * Keeps a static set of enabled nudge components and, for a standing player, sums the directions
 * of nearby players whose intent points at them. A locally moved player's intent comes from
 * PlayerMovement.PushIntent. Any other player uses the last ApplyRemote value, which expires after
 * 0.3 s of unscaled time. PlayerMovement.Tick calls FromPlayers and scales the result by Speed.
 */
using System.Collections.Generic;
using CallaDex.Core;
using UnityEngine;

namespace CallaDex.Player
{
    /// <summary>다른 플레이어가 밀고 들어오는 방향으로, 가만히 선 플레이어를 조금 밀어낸다.
    /// 원격 플레이어의 의도는 네트워크로 받는다.</summary>
    public sealed class PlayerNudge : MonoBehaviour
    {
        /// <summary>밀려나는 속도이자, 접촉으로 보는 최대 높이 차.</summary>
        public const float Speed = 0.6f;

        /// <summary>
        /// Static, so it is shared by every player and cleared on subsystem registration.
        /// </summary>
        private static readonly HashSet<PlayerNudge> Active = new HashSet<PlayerNudge>();

        private PlayerMovement movement;
        private CharacterController controller;
        private PlayerExecutionState life;
        private Vector2 remoteIntent;
        /// <summary>
        /// Negative infinity means no remote intent has arrived yet, so Intent stays zero.
        /// </summary>
        private float receivedAt = float.NegativeInfinity;

        // 리로드 시 이전 씬 참조가 새 씬 어딘가에서 살아 있으면 목록도 같이 이어진다.
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetRegistry() => Active.Clear();

        private void Awake()
        {
            movement = GetComponent<PlayerMovement>();
            controller = GetComponent<CharacterController>();
            life = GetComponent<PlayerExecutionState>();
        }

        private void OnEnable() => Active.Add(this);
        private void OnDisable() { Active.Remove(this); remoteIntent = Vector2.zero; }

        public void ApplyRemote(Vector2 intent)
        {
            // Non-finite values become zero and larger vectors are clamped to length 1.
            remoteIntent = float.IsNaN(intent.x) || float.IsNaN(intent.y)
                || float.IsInfinity(intent.x) || float.IsInfinity(intent.y)
                ? Vector2.zero
                : Vector2.ClampMagnitude(intent, 1f);
            receivedAt = SimulationTime.unscaledTime;
        }

        public Vector2 Intent
        {
            get
            {
                if (life != null && life.IsExecuted) return Vector2.zero;
                // The local PlayerMovement takes priority when it is active. Executed players push
                // nothing.
                return movement != null && movement.isActiveAndEnabled
                    ? movement.PushIntent
                    : SimulationTime.unscaledTime - receivedAt <= 0.3f
                        ? remoteIntent : Vector2.zero;
            }
        }

        public static Vector3 Feet(Transform actor, CharacterController capsule)
        {
            // Without a capsule, the feet are placed one unit below the pivot.
            if (capsule == null) return actor.position - Vector3.up;
            return actor.TransformPoint(capsule.center - Vector3.up * capsule.height * 0.5f);
        }

        public static Vector3 ContactDirection(Vector3 target, Vector3 source,
            Vector2 intent, float reach)
        {
            // Players more than 0.6 apart in height, or with intent under 0.1 in length, do not
            // push.
            if (Mathf.Abs(target.y - source.y) > Speed || intent.sqrMagnitude < 0.01f)
                return Vector3.zero;
            var toward = target - source; toward.y = 0f;
            float distance = toward.magnitude;
            // Sources closer than 0.05 are ignored because the direction there is unreliable.
            if (distance < 0.05f || distance > reach) return Vector3.zero;
            var push = new Vector3(intent.x, 0f, intent.y).normalized;
            // A dot of at least 0.5 means the push points within 60° of the line toward the
            // target.
            return Vector3.Dot(push, toward / distance) >= 0.5f ? push : Vector3.zero;
        }

        public static Vector3 FromPlayers(Vector3 target, float radius,
            GameObject excluded = null)
        {
            var total = Vector3.zero;
            foreach (var other in Active)
            {
                if (other == null || other.gameObject == excluded
                    || !other.gameObject.activeInHierarchy) continue;
                // The reach is both radii plus 0.12. Without a controller the other radius is 0.3.
                float otherRadius = other.controller != null
                    ? other.controller.radius * Mathf.Max(other.transform.lossyScale.x,
                        other.transform.lossyScale.z)
                    : 0.3f;
                total += ContactDirection(target, Feet(other.transform, other.controller),
                    other.Intent, radius + otherRadius + 0.12f);
            }
            // Several pushers add up, but the total is clamped to length 1.
            return Vector3.ClampMagnitude(total, 1f);
        }
    }
}

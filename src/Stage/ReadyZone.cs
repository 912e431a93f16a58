/*
 * Trigger zone that marks players ready while any of their colliders is inside it. The occupants
 * map holds each player id and the set of that player's colliders currently inside. Enter and stay
 * add colliders, exit removes them, and an empty set unreadies the player. FixedUpdate sweeps out
 * colliders that were disabled or destroyed without sending an exit. Changes are made only during
 * Prepare, outside scene transitions, and by the authority. Disabling the zone or switching
 * sessions unreadies everyone tracked.
 */
using System.Collections.Generic;
using CallaDex.Core;
using CallaDex.Network;
using CallaDex.Player;
using UnityEngine;

namespace CallaDex.Stage
{
    [RequireComponent(typeof(Collider))]
    [RequireComponent(typeof(Rigidbody))]
    public class ReadyZone : MonoBehaviour
    {
        [SerializeField] private PlayerSessionManager playerSessionManager;
        private StageManager stageManager;

        private readonly Dictionary<int, HashSet<Collider>> occupants = new Dictionary<int, HashSet<Collider>>();
        private readonly List<int> occupantIds = new List<int>();

        private void Awake()
        {
            // A kinematic, gravity-free body lets the trigger receive physics events without the
            // zone ever moving.
            GetComponent<Collider>().isTrigger = true;
            var body = GetComponent<Rigidbody>();
            body.isKinematic = true;
            body.useGravity = false;

            // The first StageManager in the zone's own scene is used. If there is none,
            // CanUpdateReady behaves as if the stage were always in Prepare.
            foreach (var candidate in Object.FindObjectsByType<StageManager>(FindObjectsSortMode.None))
            {
                if (candidate.gameObject.scene != gameObject.scene)
                {
                    continue;
                }
                stageManager = candidate;
                break;
            }
        }

        public void BindPlayerSession(PlayerSessionManager session)
        {
            // Clearing happens before the swap, so the old session unreadies its own players.
            if (playerSessionManager != session)
            {
                ClearReadyState();
            }

            playerSessionManager = session;
        }

        private void OnEnable()
        {
            if (stageManager != null)
            {
                // Awake has already found stageManager, so subscribing here works. OnDisable
                // removes the same handler.
                stageManager.OnStageStateChanged += HandleStageChanged;
            }
        }

        private void OnDisable()
        {
            if (stageManager != null)
            {
                stageManager.OnStageStateChanged -= HandleStageChanged;
            }

            ClearReadyState();
        }

        private void HandleStageChanged(StageStateType state)
        {
            if (state != StageStateType.Prepare)
            {
                // Leaving the Prepare state drops occupants without unreadying them.
                occupants.Clear();
            }
        }

        private bool CanUpdateReady()
        {
            // Changes readiness only in the Prepare stage, outside a scene transition, and on the
            // authority when a session is active.
            return isActiveAndEnabled
                && (stageManager == null || stageManager.CurrentState == StageStateType.Prepare)
                && GameManager.Instance?.SceneFlow is not { IsTransitioning: true }
                && (!NetworkAuthority.IsSessionActive || NetworkAuthority.IsAuthority);
        }

        private static bool IsInactiveCollider(Collider collider)
        {
            return collider == null || !collider.enabled || !collider.gameObject.activeInHierarchy;
        }

        private void FixedUpdate()
        {
            if (!SimulationTime.Advancing)
            {
                return;
            }

            if (!CanUpdateReady())
            {
                return;
            }

            occupantIds.Clear();
            // Keys are copied first because removal and UpdateReady can change the dictionary
            // during the loop.
            occupantIds.AddRange(occupants.Keys);
            foreach (var playerId in occupantIds)
            {
                // Checked again each iteration so the sweep stops as soon as readiness may no
                // longer be changed.
                if (!CanUpdateReady())
                {
                    return;
                }

                if (!occupants.TryGetValue(playerId, out var colliders))
                {
                    continue;
                }

                colliders.RemoveWhere(IsInactiveCollider);
                if (colliders.Count > 0)
                {
                    continue;
                }

                occupants.Remove(playerId);
                UpdateReady(playerId, false);
            }
        }

        private void ClearReadyState()
        {
            // Only the authority sends unready updates, but local tracking is dropped either way.
            if (NetworkAuthority.IsAuthority && playerSessionManager != null)
            {
                foreach (var playerId in new List<int>(occupants.Keys))
                {
                    UpdateReady(playerId, false);
                }
            }

            occupants.Clear();
        }

        private void OnTriggerEnter(Collider other)
        {
            SetReady(other, true);
        }

        /// <summary>
        /// Stay re-adds colliders every physics step. A player still standing inside after
        /// occupants were cleared is therefore picked up again once changes are allowed.
        /// </summary>
        private void OnTriggerStay(Collider other)
        {
            SetReady(other, true);
        }

        private void OnTriggerExit(Collider other)
        {
            SetReady(other, false);
        }

        private void SetReady(Collider other, bool isReady)
        {
            if (!CanUpdateReady())
            {
                return;
            }

            // Searching parents lets any child collider of a player count. Each collider is
            // tracked on its own, so removing one of several keeps the player ready.
            var carry = other.GetComponentInParent<PlayerCarry>();
            if (carry == null)
            {
                return;
            }

            playerSessionManager ??= PlayerSessionManager.Resolve();

            if (!occupants.TryGetValue(carry.PlayerId, out var colliders))
            {
                // An exit for a player who is not tracked is ignored rather than creating an empty
                // entry.
                if (!isReady)
                {
                    return;
                }

                colliders = new HashSet<Collider>();
                occupants.Add(carry.PlayerId, colliders);
            }

            if (isReady)
            {
                colliders.Add(other);
            }
            else
            {
                colliders.Remove(other);
            }

            // Stale colliders are pruned before counting, so an inactive leftover cannot keep a
            // player ready.
            colliders.RemoveWhere(IsInactiveCollider);
            var anyInside = colliders.Count > 0;
            if (!anyInside)
            {
                occupants.Remove(carry.PlayerId);
            }

            UpdateReady(carry.PlayerId, anyInside);
        }

        private void UpdateReady(int playerId, bool ready)
        {
            // SetReady is called only when the seat exists and its state actually differs, which
            // avoids redundant updates from repeated stay events.
            var playerInfo = playerSessionManager?.FindBySeat(playerId);
            if (playerInfo != null && playerInfo.IsReady != ready)
            {
                playerSessionManager.SetReady(playerId, ready);
            }
        }

    }
}

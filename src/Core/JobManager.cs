/*
 * Assigns jobs to players listed by the serialized PlayerSessionManager and raises OnJobAssigned
 * after each change. A job other than None that another player already holds is refused. It also
 * maps jobs to gather speed multipliers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CallaDex.Core
{
    public class JobManager : MonoBehaviour, IInitializable
    {
        /// <summary>
        /// Any job missing from this table gets 1 from GetGatherSpeedMultiplier.
        /// </summary>
        private static readonly Dictionary<JobType, float> GatherSpeedMultiplier = new Dictionary<JobType, float>
        {
            { JobType.None, 1f },
            { JobType.Miner, 0.875f },
            { JobType.Digger, 0.875f },
            { JobType.Woodcutter, 0.87f },
            { JobType.Bard, 1f }
        };

        public event Action<int, JobType> OnJobAssigned;

        [SerializeField]
        private PlayerSessionManager playerSessionManager;

        public IEnumerator Initialize()
        {
            yield break;
        }

        public bool TryAssignJob(int playerId, JobType job)
        {
            if (playerSessionManager == null)
            {
                return false;
            }

            // If player 1 is Miner, player 2 asking for Miner fails, while player 1 asking again,
            // or anyone asking for None, passes.
            if (job != JobType.None)
            {
                foreach (var member in playerSessionManager.Players)
                {
                    if (member.PlayerId != playerId && member.Job == job)
                    {
                        return false;
                    }
                }
            }

            foreach (var member in playerSessionManager.Players)
            {
                if (member.PlayerId != playerId)
                {
                    continue;
                }

                member.Job = job;
                OnJobAssigned?.Invoke(playerId, job);
                return true;
            }

            // No player has this id, so nothing changes and no event fires.
            return false;
        }

        public float GetGatherSpeedMultiplier(JobType job)
            => GatherSpeedMultiplier.TryGetValue(job, out var multiplier) ? multiplier : 1f;
    }
}

/*
 * Scores challenge mode as the furthest forward distance, in whole centimetres, that the king
 * carriage has moved along Z since the current attempt began. ChallengeScoreHost samples the
 * carriage on each frame where simulation time advances, but only on the authority of an active
 * challenge run. It also advances chunk generation from the carriage's road row. It rebaselines
 * when the session's run or attempt id changes or the king resets, then broadcasts the best
 * distance on reset and on each new whole metre.
 */
using System;
using CallaDex.Core;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using UnityEngine;

namespace CallaDex.Stage
{
    public static class ChallengeScore
    {
        public static uint ForwardCm(float startZ, float z)
        {
            // The subtraction is done in double before scaling, and Floor drops partial
            // centimetres: startZ 10 and z 12.345 give 234.
            double cm = Math.Floor(((double)z - startZ) * 100d);
            // Standing still, moving backwards and NaN positions all score 0.
            if (double.IsNaN(cm) || cm <= 0d)
                return 0u;
            // Saturates at uint.MaxValue instead of letting the cast overflow.
            return cm >= uint.MaxValue ? uint.MaxValue : (uint)cm;
        }
    }

    public sealed class ChallengeScoreHost : MonoBehaviour
    {
        /// <summary>
        /// Found lazily in Update and cleared in OnDisable, so re-enabling looks them up and
        /// subscribes to the king's reset event again.
        /// </summary>
        private KingCarriageMover mover;
        private KingManager king;
        private float startZ;
        private uint bestCm;
        /// <summary>
        /// Last-seen session ids; any mismatch with the session triggers a rebaseline.
        /// </summary>
        private uint runId;
        private uint attemptId;
        /// <summary>
        /// Set by ResetScore and consumed in Update, where the carriage's current Z is available as
        /// the new baseline.
        /// </summary>
        private bool resetPending;

        public uint BestForwardCm => bestCm;

        private void OnDisable()
        {
            if (king != null)
                king.OnKingReset -= ResetScore;
            king = null;
            mover = null;
            // Zeroing runId makes the next active frame rebaseline, provided the session's RunId
            // is not zero.
            runId = 0u;
        }

        private void Update()
        {
            if (!SimulationTime.Advancing)
                return;
            var link = AdvanceLink.Ngo;
            // Any state other than an active authoritative challenge run clears runId, so
            // returning to one starts from a fresh baseline.
            if (link == null || !link.IsActive || !link.IsAuthority
                || link.Session.Run?.Mode != RunMode.Challenge || !link.Session.IsRunActive)
            {
                runId = 0u;
                return;
            }
            if (mover == null)
                mover = FindAnyObjectByType<KingCarriageMover>();
            if (king == null)
            {
                king = GetComponent<StageContext>()?.King;
                if (king != null)
                    king.OnKingReset += ResetScore;
            }
            if (mover == null)
                return;
            // Integer division maps each non-negative row to the index of the chunk containing it;
            // rows behind the road start skip generation.
            int row = RoadGrid.WorldToCell(mover.transform.position).y;
            if (row >= 0)
            {
                try
                {
                    link.Authority?.AdvanceChallenge((uint)(row / ChallengeChunkContract.ChunkLength));
                }
                catch (Exception e)
                {
                    // A generation error ends the endless run as a failure and skips scoring for
                    // this frame.
                    Debug.LogWarning("[Challenge] Chunk generation failed: " + e.Message);
                    GameManager.Instance?.FinishEndlessFailure();
                    return;
                }
            }
            if (runId != link.Session.RunId || attemptId != link.Session.AttemptId)
            {
                runId = link.Session.RunId;
                attemptId = link.Session.AttemptId;
                // The reset request is handled by the block just below in this same frame.
                ResetScore();
            }
            if (resetPending)
            {
                resetPending = false;
                startZ = mover.transform.position.z;
                bestCm = 0u;
                // Broadcasting the zeroed score right away lets receivers drop the previous
                // attempt's value.
                Broadcast(link);
            }
            uint forward = ChallengeScore.ForwardCm(startZ, mover.transform.position.z);
            // The score only rises; moving back never lowers it.
            if (forward <= bestCm)
                return;
            // Broadcasts only when the whole-metre count changes: a best going from 199 to 250
            // crosses from 1 to 2 and sends, while 250 to 290 does not.
            uint previousMetres = bestCm / 100u;
            bestCm = forward;
            if (bestCm / 100u != previousMetres)
                Broadcast(link);
        }

        private void ResetScore() => resetPending = true;

        private void Broadcast(NgoAdvanceLink link) =>
            link.Broadcast(new Envelope
            {
                ChallengeProgress = new ChallengeProgress
                {
                    BestForwardCm = bestCm,
                    Context = link.Session.Context
                }
            });
    }
}

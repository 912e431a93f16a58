/*
 * Routes the enemy schedule's random draws to the run's seeded random source. Each schedule stream
 * maps to its own run stream, so drawing roles does not shift the sequence of interval, success,
 * count or placement draws.
 */
using System;
using CallaDex.BattleRules.Runtime;
using CallaDex.Network.Advance;

namespace CallaDex.Enemy
{
    /// <summary>Draws enemy schedule scalars from fixed run streams.</summary>
    public sealed class EnemySpawnRandom : IEnemySpawnRandom
    {
        public EnemySpawnRandom(RunRandom random)
        {
            Random = random ?? throw new ArgumentNullException(nameof(random));
        }

        public EnemySpawnRandom(ulong runSeed, int segment)
            : this(new RunRandom(runSeed, unchecked((uint)segment))) { }

        public RunRandom Random { get; }

        public uint Draw(EnemySpawnRandomStream stream, uint exclusiveMax)
        {
            RunStream run = stream switch
            {
                EnemySpawnRandomStream.Interval => RunStream.EnemyInterval,
                EnemySpawnRandomStream.Success => RunStream.EnemySuccess,
                EnemySpawnRandomStream.Count => RunStream.EnemyCount,
                EnemySpawnRandomStream.Placement => RunStream.EnemyPlacement,
                EnemySpawnRandomStream.Role => RunStream.EnemyRole,
                _ => throw new ArgumentOutOfRangeException(nameof(stream)),
            };
            // Callers pass 10000 for the success and role rolls, giving values on the same scale
            // as EnemyRoleRules.ProbabilityScale.
            return Random.Stream(run).Below(exclusiveMax);
        }
    }
}

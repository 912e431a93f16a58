/*
 * Immutable value records describe the players, bosses, bandits and resource nodes a bomb blast
 * can affect, and BlastOutcome collects what one blast did. Entities carry ulong ids, while nodes
 * carry an int id and a grid cell.
 */
using System.Collections.Generic;
using CallaDex.Enemy;
using UnityEngine;

/// <summary>Bomb-blast adapter between authority snapshots and on-screen state.</summary>
namespace CallaDex.Cart
{
    public readonly struct BlastPlayer
    {
        public readonly ulong Id;
        public readonly Vector2 Position;
        public readonly bool Alive;
        public readonly float Hp;
        public BlastPlayer(ulong id, Vector2 position, bool alive, float hp)
        { Id = id; Position = position; Alive = alive; Hp = hp; }
    }

    public readonly struct BlastBoss
    {
        public readonly ulong Id;
        public readonly Vector2 Position;
        public readonly float Radius;
        public BlastBoss(ulong id, Vector2 position, float radius) { Id = id; Position = position; Radius = radius; }
    }

    public readonly struct BlastBandit
    {
        public readonly ulong Id;
        public readonly Vector2 Position;
        public readonly float Hp;
        public BlastBandit(ulong id, Vector2 position, float hp) { Id = id; Position = position; Hp = hp; }
    }

    /// <summary>
    /// Unlike the other records, a node is placed by an integer grid cell rather than a world
    /// position, and its id is an int.
    /// </summary>
    public readonly struct BlastNode
    {
        public readonly int Id;
        public readonly Vector2Int Cell;
        public readonly bool Depleted;
        public BlastNode(int id, Vector2Int cell, bool depleted) { Id = id; Cell = cell; Depleted = depleted; }
    }

    public readonly struct BanditHit
    {
        public readonly ulong Id;
        public readonly float Damage;
        public readonly float HpAfter;
        public readonly bool Killed;
        public BanditHit(ulong id, float damage, float hpAfter, bool killed) { Id = id; Damage = damage; HpAfter = hpAfter; Killed = killed; }
    }

    /// <summary>
    /// The lists are readonly fields created with the object, so callers add to them rather than
    /// replace them; a new outcome starts with empty lists and KingHit false.
    /// </summary>
    public sealed class BlastOutcome
    {
        public Vector2Int Center;
        public readonly List<ulong> Killed = new List<ulong>();
        public readonly List<BanditHit> Bandits = new List<BanditHit>();
        public readonly List<int> Nodes = new List<int>();
        public bool KingHit;
    }
}

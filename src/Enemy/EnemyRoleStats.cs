/*
 * Holds an enemy role's maximum hit points and move speed; IsValid requires both to be finite and
 * positive.
 */
using System;

namespace CallaDex.Enemy
{
    [Serializable]
    public sealed class EnemyRoleStats
    {
        public float maxHp;
        public float moveSpeed;

        public EnemyRoleStats(float hp, float speed)
        {
            maxHp = hp;
            moveSpeed = speed;
        }

        public bool IsValid => float.IsFinite(maxHp) && maxHp > 0f && float.IsFinite(moveSpeed) && moveSpeed > 0f;
    }
}

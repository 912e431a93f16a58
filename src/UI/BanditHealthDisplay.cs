/*
 * Holds one bandit's latest state and derives what its health bar needs: a fill fraction, a trail
 * that eases from the old fraction to the new one over TrailSeconds, and whether the bar should
 * appear. Observe must be called with each new row; Trail and ShouldShow only read the stored
 * state for a given time.
 */
using CallaDex.Network.Proto;
using UnityEngine;

namespace CallaDex.UI
{
public sealed class BanditHealthDisplay
{
    public const float VisibleDistance = 20;
    public const double DamageVisibleSeconds = 3, TrailSeconds = .2;
    private float trailFrom;
    private double changedAt;

    public float Hp { get; private set; }
    public float MaxHp { get; private set; }
    public BanditBehavior Behavior { get; private set; }
    public BanditRole Role { get; private set; }
    public string Activity { get; private set; }
    public bool HasState { get; private set; }
    public float Fraction => MaxHp <= 0 ? 0 : Mathf.Clamp01(Hp / MaxHp);
    public double LastDamageAt { get; private set; } = double.NegativeInfinity;

    public void Observe(BanditState row, double now, bool moving = false)
    {
        // Damage is detected before Hp is overwritten, and the first row never counts as damage.
        if (HasState && row.Hp < Hp) MarkDamage(now);
        var oldTrail = Trail(now);
        var oldFraction = Fraction;
        var changedValues = !HasState || row.Hp != Hp || row.MaxHp != MaxHp;
        Hp = row.Hp; MaxHp = row.MaxHp; Behavior = row.Behavior;
        Role = row.Role; Activity = EnemyRoleDisplay.Activity(row, moving);
        if (changedValues)
        {
            // On a drop, the trail starts from whichever is higher, its current animated position
            // or the old fraction, so a second hit never pulls it backwards. Example: 0.8 to 0.5
            // slides from 0.8 to 0.5 over 0.2 s. A rise or the first row snaps the trail to the
            // new fraction.
            trailFrom = HasState && Fraction < oldFraction ? Mathf.Max(oldTrail, oldFraction) : Fraction;
            changedAt = now;
        }
        HasState = true;
    }

    public void MarkDamage(double now) => LastDamageAt = now;
    /// <summary>
    /// Once TrailSeconds have passed since the change, the result equals Fraction.
    /// </summary>
    public float Trail(double now) => Mathf.Lerp(trailFrom, Fraction,
        Mathf.Clamp01((float)((now - changedAt) / TrailSeconds)));
    public bool ShouldShow(double now, float distance, bool unobstructed)
    {
        if (!HasState || Hp <= 0 || !float.IsFinite(distance) || distance > VisibleDistance || !unobstructed) return false;
        switch (Behavior)
        {
            case BanditBehavior.Patrol:
            case BanditBehavior.Withdrawn:
            case BanditBehavior.Defeated: return false;
        }
        // True for 3 s after the last hit; a time earlier than LastDamageAt does not count.
        var damaged = now >= LastDamageAt && now - LastDamageAt < DamageVisibleSeconds;
        // Non-Legacy roles show whenever the checks above pass. Legacy bandits show only while
        // chasing or blocked, or when recently damaged.
        return Role != BanditRole.Legacy || Behavior is BanditBehavior.Chase or BanditBehavior.Blocked || damaged;
    }
}
}

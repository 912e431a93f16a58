/*
 * Integer-backed enums for the mammoth boss: its life phase, what woke it, the attack pattern, the
 * attack stage and why a charge ended.
 */
namespace CallaDex.Boss
{
    public enum MammothPhase : int { Asleep = 0, Waking = 1, Awake = 2, Dead = 3 }
    public enum MammothWakeCause : int { None = 0, Entered = 1, Damaged = 2 }
    public enum MammothPattern : int { None = 0, Stab = 1, Slam = 2, Charge = 3 }
    public enum MammothAttackPhase : int { None = 0, Telegraph = 1, Charging = 2, Recovery = 3 }
    public enum MammothChargeEnd : int { None = 0, MaxDistance = 1, Blocked = 2 }
}

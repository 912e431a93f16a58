/*
 * Protobuf enum types used by network payloads, covering arrows, attacks, bandits, bombs, the
 * boss, carts, chat, combat, disconnects, effects, item holders and origins, and join intent. Each
 * member's number is its wire value, and its OriginalName attribute holds the schema-side name
 * that Google.Protobuf reflection reports. Every enum but BanditRole gives 0 to Unspecified or
 * None, which is what an unset proto3 enum field decodes as. Renumbering a member changes how
 * already-encoded messages decode, while renaming only the C# member does not change the wire
 * format.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace CallaDex.Network.Proto {

  #region Enums
  /// <summary>
  /// Endings run 1 to 5 with no gaps; a decoded 0 means the field was absent, not one of the five
  /// endings.
  /// </summary>
  public enum ArrowEndReason {
    [pbr::OriginalName("ARROW_END_REASON_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("ARROW_END_REASON_HIT")] Hit = 1,
    [pbr::OriginalName("ARROW_END_REASON_BLOCKED")] Blocked = 2,
    [pbr::OriginalName("ARROW_END_REASON_GROUND")] Ground = 3,
    [pbr::OriginalName("ARROW_END_REASON_EXPIRED")] Expired = 4,
    [pbr::OriginalName("ARROW_END_REASON_CANCELLED")] Cancelled = 5,
  }

  /// <summary>
  /// The three bow members, 4 to 6, follow the three non-bow kinds, so bow steps occupy the
  /// contiguous range 4 through 6.
  /// </summary>
  public enum AttackKind {
    [pbr::OriginalName("ATTACK_KIND_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("ATTACK_KIND_GATHER")] Gather = 1,
    [pbr::OriginalName("ATTACK_KIND_COMBAT")] Combat = 2,
    [pbr::OriginalName("ATTACK_KIND_AIR")] Air = 3,
    [pbr::OriginalName("ATTACK_KIND_BOW_DRAW")] BowDraw = 4,
    [pbr::OriginalName("ATTACK_KIND_BOW_RELEASE")] BowRelease = 5,
    [pbr::OriginalName("ATTACK_KIND_BOW_CANCEL")] BowCancel = 6,
  }

  /// <summary>
  /// Numbers 1 through 11 are contiguous; a number above 11 is kept by Google.Protobuf as an
  /// unnamed BanditBehavior value rather than rejected.
  /// </summary>
  public enum BanditBehavior {
    [pbr::OriginalName("BANDIT_BEHAVIOR_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("BANDIT_BEHAVIOR_APPROACH")] Approach = 1,
    [pbr::OriginalName("BANDIT_BEHAVIOR_CHASE")] Chase = 2,
    [pbr::OriginalName("BANDIT_BEHAVIOR_STEAL")] Steal = 3,
    [pbr::OriginalName("BANDIT_BEHAVIOR_FLEE")] Flee = 4,
    [pbr::OriginalName("BANDIT_BEHAVIOR_BLOCKED")] Blocked = 5,
    [pbr::OriginalName("BANDIT_BEHAVIOR_DEFEATED")] Defeated = 6,
    [pbr::OriginalName("BANDIT_BEHAVIOR_ESCAPED")] Escaped = 7,
    [pbr::OriginalName("BANDIT_BEHAVIOR_WITHDRAWN")] Withdrawn = 8,
    [pbr::OriginalName("BANDIT_BEHAVIOR_PATROL")] Patrol = 9,
    [pbr::OriginalName("BANDIT_BEHAVIOR_DEATH_WINDUP")] DeathWindup = 10,
    [pbr::OriginalName("BANDIT_BEHAVIOR_COLLAPSING")] Collapsing = 11,
  }

  /// <summary>
  /// KingApproachStarted (6) and KingApproachEnded (7) share no number with EffectKind.KingApproach
  /// (1), so the two enums are not interchangeable by cast.
  /// </summary>
  public enum BanditNoticeKind {
    [pbr::OriginalName("BANDIT_NOTICE_KIND_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("BANDIT_NOTICE_KIND_STOLEN")] Stolen = 1,
    [pbr::OriginalName("BANDIT_NOTICE_KIND_RECOVERED")] Recovered = 2,
    [pbr::OriginalName("BANDIT_NOTICE_KIND_ESCAPED")] Escaped = 3,
    [pbr::OriginalName("BANDIT_NOTICE_KIND_NO_PATH_RETURNED")] NoPathReturned = 4,
    [pbr::OriginalName("BANDIT_NOTICE_KIND_SEGMENT_LOST")] SegmentLost = 5,
    [pbr::OriginalName("BANDIT_NOTICE_KIND_KING_APPROACH_STARTED")] KingApproachStarted = 6,
    [pbr::OriginalName("BANDIT_NOTICE_KIND_KING_APPROACH_ENDED")] KingApproachEnded = 7,
  }

  /// <summary>
  /// Legacy, Aggressor, Thief and Bomber are 0 to 3, the same names and implicit numbers as
  /// CallaDex.Enemy.EnemyRole, so a cast between the two maps each role to its namesake; because 0
  /// is Legacy, a message that omits the role decodes as Legacy.
  /// </summary>
  public enum BanditRole {
    [pbr::OriginalName("BANDIT_ROLE_LEGACY")] Legacy = 0,
    [pbr::OriginalName("BANDIT_ROLE_AGGRESSOR")] Aggressor = 1,
    [pbr::OriginalName("BANDIT_ROLE_THIEF")] Thief = 2,
    [pbr::OriginalName("BANDIT_ROLE_BOMBER")] Bomber = 3,
  }

  /// <summary>
  /// TakeOutput is 1 here but 3 in CartAction, so the same name carries different numbers in the
  /// two enums.
  /// </summary>
  public enum BombAction {
    [pbr::OriginalName("BOMB_ACTION_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("BOMB_ACTION_TAKE_OUTPUT")] TakeOutput = 1,
    [pbr::OriginalName("BOMB_ACTION_PICKUP")] Pickup = 2,
    [pbr::OriginalName("BOMB_ACTION_DROP")] Drop = 3,
    [pbr::OriginalName("BOMB_ACTION_THROW")] Throw = 4,
    [pbr::OriginalName("BOMB_ACTION_IMPACT")] Impact = 5,
  }

  /// <summary>
  /// BossAttack and BossAttackPhase use None rather than Unspecified at 0, so an unset field of
  /// either decodes as None.
  /// </summary>
  public enum BossAttack {
    [pbr::OriginalName("BOSS_ATTACK_NONE")] None = 0,
    [pbr::OriginalName("BOSS_ATTACK_STAB")] Stab = 1,
    [pbr::OriginalName("BOSS_ATTACK_SLAM")] Slam = 2,
    [pbr::OriginalName("BOSS_ATTACK_CHARGE")] Charge = 3,
  }

  public enum BossAttackPhase {
    [pbr::OriginalName("BOSS_ATTACK_PHASE_NONE")] None = 0,
    [pbr::OriginalName("BOSS_ATTACK_PHASE_TELEGRAPH")] Telegraph = 1,
    [pbr::OriginalName("BOSS_ATTACK_PHASE_CHARGING")] Charging = 2,
    [pbr::OriginalName("BOSS_ATTACK_PHASE_RECOVERY")] Recovery = 3,
  }

  /// <summary>
  /// Mammoth (1) is the only named boss, so any other nonzero value decodes as an unnamed BossKind.
  /// </summary>
  public enum BossKind {
    [pbr::OriginalName("BOSS_KIND_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("BOSS_KIND_MAMMOTH")] Mammoth = 1,
  }

  /// <summary>
  /// Asleep, Waking, Awake and Dead are 1 to 4; a message that omits the phase decodes as
  /// Unspecified, not Asleep.
  /// </summary>
  public enum BossPhase {
    [pbr::OriginalName("BOSS_PHASE_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("BOSS_PHASE_ASLEEP")] Asleep = 1,
    [pbr::OriginalName("BOSS_PHASE_WAKING")] Waking = 2,
    [pbr::OriginalName("BOSS_PHASE_AWAKE")] Awake = 3,
    [pbr::OriginalName("BOSS_PHASE_DEAD")] Dead = 4,
  }

  /// <summary>
  /// Start, Cancel and TakeOutput are 1 to 3; an omitted action decodes as Unspecified (0), which
  /// names none of them.
  /// </summary>
  public enum CartAction {
    [pbr::OriginalName("CART_ACTION_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("CART_ACTION_START")] Start = 1,
    [pbr::OriginalName("CART_ACTION_CANCEL")] Cancel = 2,
    [pbr::OriginalName("CART_ACTION_TAKE_OUTPUT")] TakeOutput = 3,
  }

  /// <summary>
  /// Cancelled is 3 here but 2 in CartAction, so outcome and action numbers do not line up even
  /// where names match.
  /// </summary>
  public enum CartActionOutcome {
    [pbr::OriginalName("CART_ACTION_OUTCOME_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("CART_ACTION_OUTCOME_STARTED")] Started = 1,
    [pbr::OriginalName("CART_ACTION_OUTCOME_REJECTED")] Rejected = 2,
    [pbr::OriginalName("CART_ACTION_OUTCOME_CANCELLED")] Cancelled = 3,
    [pbr::OriginalName("CART_ACTION_OUTCOME_COMPLETED")] Completed = 4,
    [pbr::OriginalName("CART_ACTION_OUTCOME_TAKEN")] Taken = 5,
  }

  /// <summary>
  /// Reasons run 1 to 17 without gaps, so every named reason falls in 1 to 17; a higher number
  /// decodes as an unnamed value.
  /// </summary>
  public enum CartActionReason {
    [pbr::OriginalName("CART_ACTION_REASON_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("CART_ACTION_REASON_NOT_IN_PROGRESS")] NotInProgress = 1,
    [pbr::OriginalName("CART_ACTION_REASON_NOT_EQUIPPED")] NotEquipped = 2,
    [pbr::OriginalName("CART_ACTION_REASON_BUSY")] Busy = 3,
    [pbr::OriginalName("CART_ACTION_REASON_OUTPUT_OCCUPIED")] OutputOccupied = 4,
    [pbr::OriginalName("CART_ACTION_REASON_HANDS_FULL")] HandsFull = 5,
    [pbr::OriginalName("CART_ACTION_REASON_DEAD")] Dead = 6,
    [pbr::OriginalName("CART_ACTION_REASON_TOO_FAR")] TooFar = 7,
    [pbr::OriginalName("CART_ACTION_REASON_NOT_USER")] NotUser = 8,
    [pbr::OriginalName("CART_ACTION_REASON_UNSUPPORTED")] Unsupported = 9,
    [pbr::OriginalName("CART_ACTION_REASON_SELF_CANCEL")] SelfCancel = 10,
    [pbr::OriginalName("CART_ACTION_REASON_MOVED")] Moved = 11,
    [pbr::OriginalName("CART_ACTION_REASON_USER_DIED")] UserDied = 12,
    [pbr::OriginalName("CART_ACTION_REASON_USER_LEFT")] UserLeft = 13,
    [pbr::OriginalName("CART_ACTION_REASON_STAGE_ENDED")] StageEnded = 14,
    [pbr::OriginalName("CART_ACTION_REASON_NOTHING_TO_TAKE")] NothingToTake = 15,
    [pbr::OriginalName("CART_ACTION_REASON_USES_EXHAUSTED")] UsesExhausted = 16,
    [pbr::OriginalName("CART_ACTION_REASON_RECHARGING")] Recharging = 17,
  }

  /// <summary>
  /// Numbers 4 and 5 are unused: FriendlyFireOn and FriendlyFireOff are 6 and 7 here but 4 and 5 in
  /// CallaDex.Network.RoomNotice, so casting RoomNotice.FriendlyFireOn gives 4, which no ChatNotice
  /// names, while Joined, Left and Kicked line up at 1 to 3.
  /// </summary>
  public enum ChatNotice {
    [pbr::OriginalName("CHAT_NOTICE_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("CHAT_NOTICE_JOINED")] Joined = 1,
    [pbr::OriginalName("CHAT_NOTICE_LEFT")] Left = 2,
    [pbr::OriginalName("CHAT_NOTICE_KICKED")] Kicked = 3,
    [pbr::OriginalName("CHAT_NOTICE_FRIENDLY_FIRE_ON")] FriendlyFireOn = 6,
    [pbr::OriginalName("CHAT_NOTICE_FRIENDLY_FIRE_OFF")] FriendlyFireOff = 7,
  }

  /// <summary>
  /// An omitted outcome decodes as Unspecified (0), which is distinct from Miss (3).
  /// </summary>
  public enum CombatOutcome {
    [pbr::OriginalName("COMBAT_OUTCOME_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("COMBAT_OUTCOME_HIT")] Hit = 1,
    [pbr::OriginalName("COMBAT_OUTCOME_GUARDED")] Guarded = 2,
    [pbr::OriginalName("COMBAT_OUTCOME_MISS")] Miss = 3,
    [pbr::OriginalName("COMBAT_OUTCOME_KILLED")] Killed = 4,
    [pbr::OriginalName("COMBAT_OUTCOME_REJECTED")] Rejected = 5,
  }

  /// <summary>
  /// Bandit is 2 here but 3 in HolderKind, so kinds do not convert between the two by number.
  /// </summary>
  public enum CombatantKind {
    [pbr::OriginalName("COMBATANT_KIND_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("COMBATANT_KIND_PLAYER")] Player = 1,
    [pbr::OriginalName("COMBATANT_KIND_BANDIT")] Bandit = 2,
    [pbr::OriginalName("COMBATANT_KIND_BOMB")] Bomb = 3,
    [pbr::OriginalName("COMBATANT_KIND_BOSS")] Boss = 4,
  }

  /// <summary>
  /// ToMenu (6) and AppQuit (7) are 1 and 2 in CallaDex.Network.RoomLeaveReason, so an integer cast
  /// from a leave reason gives ClientQuit (1) for ToMenu and ServerShutdown (2) for AppQuit, and
  /// Unspecified (0) for Quit.
  /// </summary>
  public enum DisconnectReason {
    [pbr::OriginalName("DISCONNECT_REASON_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("DISCONNECT_REASON_CLIENT_QUIT")] ClientQuit = 1,
    [pbr::OriginalName("DISCONNECT_REASON_SERVER_SHUTDOWN")] ServerShutdown = 2,
    [pbr::OriginalName("DISCONNECT_REASON_TIMEOUT")] Timeout = 3,
    [pbr::OriginalName("DISCONNECT_REASON_PROTOCOL_ERROR")] ProtocolError = 4,
    [pbr::OriginalName("DISCONNECT_REASON_KICKED")] Kicked = 5,
    [pbr::OriginalName("DISCONNECT_REASON_TO_MENU")] ToMenu = 6,
    [pbr::OriginalName("DISCONNECT_REASON_APP_QUIT")] AppQuit = 7,
  }

  /// <summary>
  /// Effects run 1 to 8 with no gaps; Stun (5) and Slow (6) are members of this enum only and share
  /// no numbering with RunStream.CombatStun (9).
  /// </summary>
  public enum EffectKind {
    [pbr::OriginalName("EFFECT_KIND_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("EFFECT_KIND_KING_APPROACH")] KingApproach = 1,
    [pbr::OriginalName("EFFECT_KIND_SLOT_SPEED")] SlotSpeed = 2,
    [pbr::OriginalName("EFFECT_KIND_TRIBUTE_SPEED")] TributeSpeed = 3,
    [pbr::OriginalName("EFFECT_KIND_CARRIAGE_STOP")] CarriageStop = 4,
    [pbr::OriginalName("EFFECT_KIND_STUN")] Stun = 5,
    [pbr::OriginalName("EFFECT_KIND_SLOW")] Slow = 6,
    [pbr::OriginalName("EFFECT_KIND_KING_EXPLOSION")] KingExplosion = 7,
    [pbr::OriginalName("EFFECT_KIND_DANGER")] Danger = 8,
  }

  /// <summary>
  /// An item message without a holder decodes as Unspecified (0), which is none of Ground, Player,
  /// Bandit or CartOutput.
  /// </summary>
  public enum HolderKind {
    [pbr::OriginalName("HOLDER_KIND_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("HOLDER_KIND_GROUND")] Ground = 1,
    [pbr::OriginalName("HOLDER_KIND_PLAYER")] Player = 2,
    [pbr::OriginalName("HOLDER_KIND_BANDIT")] Bandit = 3,
    [pbr::OriginalName("HOLDER_KIND_CART_OUTPUT")] CartOutput = 4,
  }

  /// <summary>
  /// Origins 1 to 7 are contiguous; an item message without an origin decodes as Unspecified (0)
  /// rather than StartSupply (1).
  /// </summary>
  public enum ItemOrigin {
    [pbr::OriginalName("ITEM_ORIGIN_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("ITEM_ORIGIN_START_SUPPLY")] StartSupply = 1,
    [pbr::OriginalName("ITEM_ORIGIN_GATHERED")] Gathered = 2,
    [pbr::OriginalName("ITEM_ORIGIN_CHEST")] Chest = 3,
    [pbr::OriginalName("ITEM_ORIGIN_CRAFTED")] Crafted = 4,
    [pbr::OriginalName("ITEM_ORIGIN_SLOT")] Slot = 5,
    [pbr::OriginalName("ITEM_ORIGIN_RETURNED")] Returned = 6,
    [pbr::OriginalName("ITEM_ORIGIN_DROPPED")] Dropped = 7,
  }

  /// <summary>
  /// Create (1) and Join (2) both differ from the unset 0, so a request that omits its intent is
  /// told apart from either.
  /// </summary>
  public enum JoinIntent {
    [pbr::OriginalName("JOIN_INTENT_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("JOIN_INTENT_CREATE")] Create = 1,
    [pbr::OriginalName("JOIN_INTENT_JOIN")] Join = 2,
  }
  #endregion

}

#endregion Designer generated code

/*
 * Defines the enums that control messages carry between peers, covering pardon and room refusals,
 * room phase, run mode, slot rewards, spawn and slot status, team upgrades, trades, tribute buff
 * tiers and voice signalling. Each member's number is its protobuf wire value, and its
 * OriginalName attribute keeps the schema spelling. Renumbering a member therefore changes how
 * peers that still use the old number decode it. Every enum except TributeBuffTier reserves 0 as
 * Unspecified, which is what a proto3 field reads as when the sender never set it.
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
  /// Wire numbers here run from NotDead = 1 to ChallengeRun = 10. CallaDex.Stage.PardonReject
  /// starts NotDead at 0 and puts ChallengeRun at 9, so an integer cast between the two shifts
  /// every shared member by one. NoSafePosition, RunClosed and StaleRequest have no counterpart
  /// there.
  /// </summary>
  public enum PardonReject {
    [pbr::OriginalName("PARDON_REJECT_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("PARDON_REJECT_NOT_DEAD")] NotDead = 1,
    [pbr::OriginalName("PARDON_REJECT_TOO_FEW_PLAYERS")] TooFewPlayers = 2,
    [pbr::OriginalName("PARDON_REJECT_NO_SURVIVOR")] NoSurvivor = 3,
    [pbr::OriginalName("PARDON_REJECT_CARRIED")] Carried = 4,
    [pbr::OriginalName("PARDON_REJECT_REVIVING")] Reviving = 5,
    [pbr::OriginalName("PARDON_REJECT_WAITING")] Waiting = 6,
    [pbr::OriginalName("PARDON_REJECT_NO_SAFE_POSITION")] NoSafePosition = 7,
    [pbr::OriginalName("PARDON_REJECT_RUN_CLOSED")] RunClosed = 8,
    [pbr::OriginalName("PARDON_REJECT_STALE_REQUEST")] StaleRequest = 9,
    [pbr::OriginalName("PARDON_REJECT_CHALLENGE_RUN")] ChallengeRun = 10,
  }

  /// <summary>
  /// Refusals of a room request. Protocol and data version mismatches are separate numbers, so a
  /// receiver can tell which kind of version disagreed.
  /// </summary>
  public enum RejectReason {
    [pbr::OriginalName("REJECT_REASON_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("REJECT_REASON_ROOM_NOT_FOUND")] RoomNotFound = 1,
    [pbr::OriginalName("REJECT_REASON_ROOM_FULL")] RoomFull = 2,
    [pbr::OriginalName("REJECT_REASON_GAME_IN_PROGRESS")] GameInProgress = 3,
    [pbr::OriginalName("REJECT_REASON_PROTOCOL_VERSION_MISMATCH")] ProtocolVersionMismatch = 4,
    [pbr::OriginalName("REJECT_REASON_DATA_VERSION_MISMATCH")] DataVersionMismatch = 5,
  }

  public enum RoomPhase {
    [pbr::OriginalName("ROOM_PHASE_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("ROOM_PHASE_WAITING")] Waiting = 1,
    [pbr::OriginalName("ROOM_PHASE_DEPARTING")] Departing = 2,
    [pbr::OriginalName("ROOM_PHASE_IN_GAME")] InGame = 3,
  }

  public enum RunMode {
    [pbr::OriginalName("RUN_MODE_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("RUN_MODE_CAMPAIGN")] Campaign = 1,
    [pbr::OriginalName("RUN_MODE_ENDLESS")] Endless = 2,
    [pbr::OriginalName("RUN_MODE_CHALLENGE")] Challenge = 3,
  }

  /// <summary>
  /// Tribute is 4 here but 8 in TeamUpgradeKind, so the two enums cannot be exchanged by value.
  /// </summary>
  public enum SlotRewardKind {
    [pbr::OriginalName("SLOT_REWARD_KIND_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("SLOT_REWARD_KIND_MOVE_BUFF")] MoveBuff = 1,
    [pbr::OriginalName("SLOT_REWARD_KIND_ROAD_TILES")] RoadTiles = 2,
    [pbr::OriginalName("SLOT_REWARD_KIND_ACORNS")] Acorns = 3,
    [pbr::OriginalName("SLOT_REWARD_KIND_TRIBUTE")] Tribute = 4,
  }

  public enum SpawnCancelReason {
    [pbr::OriginalName("SPAWN_CANCEL_REASON_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("SPAWN_CANCEL_REASON_RECHECK_FAILED")] RecheckFailed = 1,
    [pbr::OriginalName("SPAWN_CANCEL_REASON_CAP_REDUCED")] CapReduced = 2,
    [pbr::OriginalName("SPAWN_CANCEL_REASON_SEGMENT_ENDED")] SegmentEnded = 3,
  }

  public enum SpawnSlotStatus {
    [pbr::OriginalName("SPAWN_SLOT_STATUS_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("SPAWN_SLOT_STATUS_PENDING")] Pending = 1,
    [pbr::OriginalName("SPAWN_SLOT_STATUS_SPAWNED")] Spawned = 2,
    [pbr::OriginalName("SPAWN_SLOT_STATUS_CANCELLED")] Cancelled = 3,
  }

  public enum SpawnStatus {
    [pbr::OriginalName("SPAWN_STATUS_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("SPAWN_STATUS_WARNING")] Warning = 1,
    [pbr::OriginalName("SPAWN_STATUS_RESOLVED")] Resolved = 2,
    [pbr::OriginalName("SPAWN_STATUS_CANCELLED")] Cancelled = 3,
  }

  /// <summary>
  /// Tool upgrades are numbered Sword 1, Pickaxe 2, Shovel 3, Axe 4 and Bow 9.
  /// CallaDex.Resource.ToolType orders its members Pickaxe 1, Shovel 2, Axe 3, Sword 4 and Bow 5,
  /// so a cast between the two lands on the wrong tool.
  /// </summary>
  public enum TeamUpgradeKind {
    [pbr::OriginalName("TEAM_UPGRADE_KIND_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("TEAM_UPGRADE_KIND_SWORD")] Sword = 1,
    [pbr::OriginalName("TEAM_UPGRADE_KIND_PICKAXE")] Pickaxe = 2,
    [pbr::OriginalName("TEAM_UPGRADE_KIND_SHOVEL")] Shovel = 3,
    [pbr::OriginalName("TEAM_UPGRADE_KIND_AXE")] Axe = 4,
    [pbr::OriginalName("TEAM_UPGRADE_KIND_CARRY")] Carry = 5,
    [pbr::OriginalName("TEAM_UPGRADE_KIND_THROW")] Throw = 6,
    [pbr::OriginalName("TEAM_UPGRADE_KIND_SPRINT")] Sprint = 7,
    [pbr::OriginalName("TEAM_UPGRADE_KIND_TRIBUTE")] Tribute = 8,
    [pbr::OriginalName("TEAM_UPGRADE_KIND_BOW")] Bow = 9,
  }

  public enum TradeAction {
    [pbr::OriginalName("TRADE_ACTION_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("TRADE_ACTION_PURCHASE")] Purchase = 1,
    [pbr::OriginalName("TRADE_ACTION_REFUND")] Refund = 2,
    [pbr::OriginalName("TRADE_ACTION_UNLOCK")] Unlock = 3,
  }

  public enum TradeOutcome {
    [pbr::OriginalName("TRADE_OUTCOME_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("TRADE_OUTCOME_APPROVED")] Approved = 1,
    [pbr::OriginalName("TRADE_OUTCOME_DUPLICATE")] Duplicate = 2,
    [pbr::OriginalName("TRADE_OUTCOME_REJECTED")] Rejected = 3,
  }

  public enum TradeRejectReason {
    [pbr::OriginalName("TRADE_REJECT_REASON_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("TRADE_REJECT_REASON_STALE_VERSION")] StaleVersion = 1,
    [pbr::OriginalName("TRADE_REJECT_REASON_STAGE_MISMATCH")] StageMismatch = 2,
    [pbr::OriginalName("TRADE_REJECT_REASON_INSUFFICIENT_FUNDS")] InsufficientFunds = 3,
    [pbr::OriginalName("TRADE_REJECT_REASON_IN_DEBT")] InDebt = 4,
    [pbr::OriginalName("TRADE_REJECT_REASON_LOCKED")] Locked = 5,
    [pbr::OriginalName("TRADE_REJECT_REASON_MAX_STAGE")] MaxStage = 6,
    [pbr::OriginalName("TRADE_REJECT_REASON_PREREQUISITE")] Prerequisite = 7,
    [pbr::OriginalName("TRADE_REJECT_REASON_NOT_REFUNDABLE")] NotRefundable = 8,
    [pbr::OriginalName("TRADE_REJECT_REASON_NOT_UNLOCKED")] NotUnlocked = 9,
    [pbr::OriginalName("TRADE_REJECT_REASON_STALE_ATTEMPT")] StaleAttempt = 10,
  }

  /// <summary>
  /// Here 0 is None rather than Unspecified, so an unset field reads as no tier. Five and Ten
  /// travel as 1 and 2, not as 5 and 10.
  /// </summary>
  public enum TributeBuffTier {
    [pbr::OriginalName("TRIBUTE_BUFF_TIER_NONE")] None = 0,
    [pbr::OriginalName("TRIBUTE_BUFF_TIER_FIVE")] Five = 1,
    [pbr::OriginalName("TRIBUTE_BUFF_TIER_TEN")] Ten = 2,
  }

  /// <summary>
  /// Offer and Answer carry the two sides of a WebRTC session negotiation, IceCandidate carries
  /// connectivity candidates, and HangUp ends the link.
  /// </summary>
  public enum VoiceSignalKind {
    [pbr::OriginalName("VOICE_SIGNAL_KIND_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("VOICE_SIGNAL_KIND_OFFER")] Offer = 1,
    [pbr::OriginalName("VOICE_SIGNAL_KIND_ANSWER")] Answer = 2,
    [pbr::OriginalName("VOICE_SIGNAL_KIND_ICE_CANDIDATE")] IceCandidate = 3,
    [pbr::OriginalName("VOICE_SIGNAL_KIND_HANG_UP")] HangUp = 4,
  }

  #endregion

}

#endregion Designer generated code

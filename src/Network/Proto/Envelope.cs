#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace CallaDex.Network.Proto {

  #region Messages
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class Envelope : pb::IMessage<Envelope>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Holds fields read from the wire whose numbers this type does not declare, so they are not
    /// lost when the message is passed on. It has no initializer, so it is null until something
    /// stores fields in it. The copy constructor clones it, so a copied envelope keeps the same
    /// unknown fields.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    /// <summary>Field number for the "seq" field.</summary>
    public const int SeqFieldNumber = 1;
    /// <summary>
    /// Backing store for Seq, field 1. As an unsigned 32-bit value it ranges from 0 to 4294967295
    /// and starts at 0. If a caller increments it past 4294967295 in an unchecked context, it wraps
    /// to 0.
    /// </summary>
    private uint seq_;

    /// <summary>Field number for the "reliable" field.</summary>
    public const int ReliableFieldNumber = 2;
    /// <summary>
    /// Backing store for Reliable, field 2; it starts as false. Nothing in this type acts on the
    /// flag; it is only stored, copied and exposed.
    /// </summary>
    private bool reliable_;

    /// <summary>Field number for the "qa_clock_epoch" field.</summary>
    public const int QaClockEpochFieldNumber = 3;
    /// <summary>
    /// Backing store for QaClockEpoch, field 3, an unsigned 64-bit value that starts at 0. The copy
    /// constructor copies it by value together with seq_ and reliable_.
    /// </summary>
    private ulong qaClockEpoch_;

    /// <summary>Field number for the "client_hello" field.</summary>
    public const int ClientHelloFieldNumber = 10;

    /// <summary>Field number for the "server_welcome" field.</summary>
    public const int ServerWelcomeFieldNumber = 11;

    /// <summary>Field number for the "reject" field.</summary>
    public const int RejectFieldNumber = 12;

    /// <summary>Field number for the "disconnect" field.</summary>
    public const int DisconnectFieldNumber = 13;

    /// <summary>Field number for the "ping" field.</summary>
    public const int PingFieldNumber = 14;

    /// <summary>Field number for the "pong" field.</summary>
    public const int PongFieldNumber = 15;

    /// <summary>Field number for the "room_snapshot" field.</summary>
    public const int RoomSnapshotFieldNumber = 20;

    /// <summary>Field number for the "set_ready" field.</summary>
    public const int SetReadyFieldNumber = 21;

    /// <summary>Field number for the "set_character" field.</summary>
    public const int SetCharacterFieldNumber = 22;

    /// <summary>Field number for the "step_character" field.</summary>
    public const int StepCharacterFieldNumber = 23;

    /// <summary>Field number for the "start_parade" field.</summary>
    public const int StartParadeFieldNumber = 24;

    /// <summary>Field number for the "departure_state" field.</summary>
    public const int DepartureStateFieldNumber = 25;

    /// <summary>Field number for the "set_display_name" field.</summary>
    public const int SetDisplayNameFieldNumber = 26;

    /// <summary>Field number for the "set_microphone" field.</summary>
    public const int SetMicrophoneFieldNumber = 27;

    /// <summary>Field number for the "shop_request" field.</summary>
    public const int ShopRequestFieldNumber = 28;

    /// <summary>Field number for the "shop_state" field.</summary>
    public const int ShopStateFieldNumber = 29;

    /// <summary>Field number for the "shop_result" field.</summary>
    public const int ShopResultFieldNumber = 30;

    /// <summary>Field number for the "chat_request" field.</summary>
    public const int ChatRequestFieldNumber = 31;

    /// <summary>Field number for the "chat_message" field.</summary>
    public const int ChatMessageFieldNumber = 32;

    /// <summary>Field number for the "team_signal_request" field.</summary>
    public const int TeamSignalRequestFieldNumber = 33;

    /// <summary>Field number for the "team_signal_message" field.</summary>
    public const int TeamSignalMessageFieldNumber = 34;

    /// <summary>Field number for the "kick_member" field.</summary>
    public const int KickMemberFieldNumber = 36;

    /// <summary>Field number for the "load_scene" field.</summary>
    public const int LoadSceneFieldNumber = 40;

    /// <summary>Field number for the "scene_ready" field.</summary>
    public const int SceneReadyFieldNumber = 41;

    /// <summary>Field number for the "scene_failed" field.</summary>
    public const int SceneFailedFieldNumber = 42;

    /// <summary>Field number for the "player_transform" field.</summary>
    public const int PlayerTransformFieldNumber = 43;

    /// <summary>Field number for the "player_transforms" field.</summary>
    public const int PlayerTransformsFieldNumber = 44;

    /// <summary>Field number for the "place_road" field.</summary>
    public const int PlaceRoadFieldNumber = 45;

    /// <summary>Field number for the "remove_road" field.</summary>
    public const int RemoveRoadFieldNumber = 46;

    /// <summary>Field number for the "build_bridge" field.</summary>
    public const int BuildBridgeFieldNumber = 47;

    /// <summary>Field number for the "road_cells" field.</summary>
    public const int RoadCellsFieldNumber = 48;

    /// <summary>Field number for the "gather_hit" field.</summary>
    public const int GatherHitFieldNumber = 49;

    /// <summary>Field number for the "resource_nodes" field.</summary>
    public const int ResourceNodesFieldNumber = 50;

    /// <summary>Field number for the "pickup_item" field.</summary>
    public const int PickupItemFieldNumber = 51;

    /// <summary>Field number for the "drop_item" field.</summary>
    public const int DropItemFieldNumber = 52;

    /// <summary>Field number for the "entities" field.</summary>
    public const int EntitiesFieldNumber = 53;

    /// <summary>Field number for the "open_chest" field.</summary>
    public const int OpenChestFieldNumber = 54;

    /// <summary>Field number for the "donate_tribute" field.</summary>
    public const int DonateTributeFieldNumber = 55;

    /// <summary>Field number for the "player_states" field.</summary>
    public const int PlayerStatesFieldNumber = 56;

    /// <summary>Field number for the "throw_item" field.</summary>
    public const int ThrowItemFieldNumber = 57;

    /// <summary>Field number for the "item_impact" field.</summary>
    public const int ItemImpactFieldNumber = 58;

    /// <summary>Field number for the "functional_cart_request" field.</summary>
    public const int FunctionalCartRequestFieldNumber = 73;

    /// <summary>Field number for the "deposit_cart" field.</summary>
    public const int DepositCartFieldNumber = 70;

    /// <summary>Field number for the "take_output" field.</summary>
    public const int TakeOutputFieldNumber = 71;

    /// <summary>Field number for the "carts_state" field.</summary>
    public const int CartsStateFieldNumber = 72;

    /// <summary>Field number for the "stage_ready" field.</summary>
    public const int StageReadyFieldNumber = 60;

    /// <summary>Field number for the "stage_state" field.</summary>
    public const int StageStateFieldNumber = 61;

    /// <summary>Field number for the "retry_stage" field.</summary>
    public const int RetryStageFieldNumber = 62;

    /// <summary>Field number for the "carriage_pose" field.</summary>
    public const int CarriagePoseFieldNumber = 63;

    /// <summary>Field number for the "execution_played" field.</summary>
    public const int ExecutionPlayedFieldNumber = 64;

    /// <summary>Field number for the "revival_state" field.</summary>
    public const int RevivalStateFieldNumber = 65;

    /// <summary>Field number for the "corpse_carry" field.</summary>
    public const int CorpseCarryFieldNumber = 66;

    /// <summary>Field number for the "place_body" field.</summary>
    public const int PlaceBodyFieldNumber = 67;

    /// <summary>Field number for the "remove_body" field.</summary>
    public const int RemoveBodyFieldNumber = 68;

    /// <summary>Field number for the "purchase_upgrade" field.</summary>
    public const int PurchaseUpgradeFieldNumber = 80;

    /// <summary>Field number for the "refund_upgrade" field.</summary>
    public const int RefundUpgradeFieldNumber = 81;

    /// <summary>Field number for the "upgrades_state" field.</summary>
    public const int UpgradesStateFieldNumber = 82;

    /// <summary>Field number for the "maintenance_state" field.</summary>
    public const int MaintenanceStateFieldNumber = 83;

    /// <summary>Field number for the "maintenance_ready" field.</summary>
    public const int MaintenanceReadyFieldNumber = 84;

    /// <summary>Field number for the "return_to_room" field.</summary>
    public const int ReturnToRoomFieldNumber = 85;

    /// <summary>Field number for the "run_stats" field.</summary>
    public const int RunStatsFieldNumber = 86;

    /// <summary>Field number for the "solo_bot_state" field.</summary>
    public const int SoloBotStateFieldNumber = 91;

    /// <summary>Field number for the "voice_signal_request" field.</summary>
    public const int VoiceSignalRequestFieldNumber = 92;

    /// <summary>Field number for the "voice_signal_message" field.</summary>
    public const int VoiceSignalMessageFieldNumber = 93;

    /// <summary>Field number for the "run_state" field.</summary>
    public const int RunStateFieldNumber = 100;

    /// <summary>Field number for the "set_room_settings" field.</summary>
    public const int SetRoomSettingsFieldNumber = 101;

    /// <summary>Field number for the "combat_state" field.</summary>
    public const int CombatStateFieldNumber = 102;

    /// <summary>Field number for the "attack_request" field.</summary>
    public const int AttackRequestFieldNumber = 103;

    /// <summary>Field number for the "combat_event" field.</summary>
    public const int CombatEventFieldNumber = 104;

    /// <summary>Field number for the "bandit_spawn" field.</summary>
    public const int BanditSpawnFieldNumber = 105;

    /// <summary>Field number for the "effects_state" field.</summary>
    public const int EffectsStateFieldNumber = 106;

    /// <summary>Field number for the "team_upgrades_state" field.</summary>
    public const int TeamUpgradesStateFieldNumber = 107;

    /// <summary>Field number for the "team_upgrade_request" field.</summary>
    public const int TeamUpgradeRequestFieldNumber = 108;

    /// <summary>Field number for the "trade_result" field.</summary>
    public const int TradeResultFieldNumber = 109;

    /// <summary>Field number for the "tribute_resolved" field.</summary>
    public const int TributeResolvedFieldNumber = 110;

    /// <summary>Field number for the "chest_payout" field.</summary>
    public const int ChestPayoutFieldNumber = 111;

    /// <summary>Field number for the "bombs_state" field.</summary>
    public const int BombsStateFieldNumber = 112;

    /// <summary>Field number for the "cart_action_result" field.</summary>
    public const int CartActionResultFieldNumber = 113;

    /// <summary>Field number for the "cart_action_request" field.</summary>
    public const int CartActionRequestFieldNumber = 114;

    /// <summary>Field number for the "pardon_request" field.</summary>
    public const int PardonRequestFieldNumber = 115;

    /// <summary>Field number for the "pardon_state" field.</summary>
    public const int PardonStateFieldNumber = 116;

    /// <summary>Field number for the "pardon_result" field.</summary>
    public const int PardonResultFieldNumber = 120;

    /// <summary>Field number for the "bomb_exploded" field.</summary>
    public const int BombExplodedFieldNumber = 119;

    /// <summary>Field number for the "bandit_notice" field.</summary>
    public const int BanditNoticeFieldNumber = 121;

    /// <summary>Field number for the "bomb_action_request" field.</summary>
    public const int BombActionRequestFieldNumber = 122;

    /// <summary>Field number for the "challenge_chunk_ready" field.</summary>
    public const int ChallengeChunkReadyFieldNumber = 123;

    /// <summary>Field number for the "challenge_progress" field.</summary>
    public const int ChallengeProgressFieldNumber = 124;

    /// <summary>Field number for the "arrow_fired" field.</summary>
    public const int ArrowFiredFieldNumber = 125;

    /// <summary>Field number for the "arrow_ended" field.</summary>
    public const int ArrowEndedFieldNumber = 126;

    /// <summary>Field number for the "instant_harvest" field.</summary>
    public const int InstantHarvestFieldNumber = 127;

    /// <summary>Field number for the "sprint_charge_state" field.</summary>
    public const int SprintChargeStateFieldNumber = 128;

    /// <summary>Field number for the "sprint_charge_report" field.</summary>
    public const int SprintChargeReportFieldNumber = 129;

    /// <summary>Field number for the "king_mood_effects" field.</summary>
    public const int KingMoodEffectsFieldNumber = 130;

    /// <summary>Field number for the "player_position_correction" field.</summary>
    public const int PlayerPositionCorrectionFieldNumber = 131;

    /// <summary>Field number for the "voice_ice_config" field.</summary>
    public const int VoiceIceConfigFieldNumber = 132;

    /// <summary>Field number for the "qa_capabilities_request" field.</summary>
    public const int QaCapabilitiesRequestFieldNumber = 133;

    /// <summary>Field number for the "qa_capabilities" field.</summary>
    public const int QaCapabilitiesFieldNumber = 134;

    /// <summary>Field number for the "qa_departure_plan" field.</summary>
    public const int QaDeparturePlanFieldNumber = 135;

    /// <summary>Field number for the "qa_command" field.</summary>
    public const int QaCommandFieldNumber = 136;

    /// <summary>Field number for the "qa_result" field.</summary>
    public const int QaResultFieldNumber = 137;

    /// <summary>Field number for the "qa_join_request" field.</summary>
    public const int QaJoinRequestFieldNumber = 138;

    /// <summary>Field number for the "qa_session_state" field.</summary>
    public const int QaSessionStateFieldNumber = 139;

    /// <summary>Field number for the "qa_ready" field.</summary>
    public const int QaReadyFieldNumber = 140;

    /// <summary>Field number for the "qa_clock_frame" field.</summary>
    public const int QaClockFrameFieldNumber = 141;

    /// <summary>
    /// The one slot shared by every payload member, typed as object so that any payload kind fits.
    /// Every getter shown casts it only after matching payloadCase_, and every setter shown writes
    /// both fields in one step. As long as that pairing holds, the cast never sees an object of the
    /// wrong type.
    /// </summary>
    private object payload_;
    /// <summary>
    /// The tag naming which payload member payload_ holds. It starts at None, and the copy
    /// constructor relies on that when the source has no payload. Under the setters shown, it is
    /// None exactly when payload_ is null.
    /// </summary>
    private PayloadOneofCase payloadCase_ = PayloadOneofCase.None;

    /// <summary>
    /// Static parsing entry point: callers read Envelopes through Envelope.Parser rather than
    /// building their own parser, and every access returns the same static instance.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<Envelope> Parser { get { return _parser; } }

    /// <summary>
    /// Reflection metadata for this message. Index 0 selects the first message type listed in the
    /// file descriptor held by DravivanReflection, so this index must match the position of
    /// Envelope in that list.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      // Explicit interface implementation that forwards to the static Descriptor, so code holding
      // only an IMessage reference reaches the same descriptor object.
      get { return Descriptor; }
    }

    /// <summary>
    /// Leaves every field at its default: Seq 0, Reliable false, QaClockEpoch 0, no payload (tag
    /// None) and null unknown fields. The copy constructor chains to it through this().
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Envelope() {
    }

    /// <summary>
    /// The other argument must not be null, because reading other.seq_ on the first line
    /// dereferences it and throws NullReferenceException. The constructor copies the header values,
    /// then the active payload, then the unknown fields.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Envelope(Envelope other) : this() {
      // These three fields are value types, so plain assignment gives the new envelope its own
      // values. Setting Seq on either envelope afterwards leaves the other unchanged.
      seq_ = other.seq_;
      reliable_ = other.reliable_;
      qaClockEpoch_ = other.qaClockEpoch_;
      // At most one case runs. There is no default branch, so a source with no payload matches
      // nothing, and the new envelope keeps the None tag set by its field initializer. Each case
      // assigns through the public property, not payload_ directly, so the setter also sets
      // payloadCase_.
      switch (other.PayloadCase) {
        case PayloadOneofCase.ClientHello:
          // Trace: the source holds a ClientHello, so this case is chosen. other.ClientHello
          // returns that object, because the tag matches and payload_ is non-null under the setter
          // pairing, so Clone is never called on null. The setter then stores the returned object
          // and sets the tag to ClientHello.
          ClientHello = other.ClientHello.Clone();
          break;
        case PayloadOneofCase.ServerWelcome:
          ServerWelcome = other.ServerWelcome.Clone();
          break;
        case PayloadOneofCase.Reject:
          Reject = other.Reject.Clone();
          break;
        case PayloadOneofCase.Disconnect:
          Disconnect = other.Disconnect.Clone();
          break;
        case PayloadOneofCase.Ping:
          Ping = other.Ping.Clone();
          break;
        case PayloadOneofCase.Pong:
          Pong = other.Pong.Clone();
          break;
        case PayloadOneofCase.RoomSnapshot:
          RoomSnapshot = other.RoomSnapshot.Clone();
          break;
        case PayloadOneofCase.SetReady:
          SetReady = other.SetReady.Clone();
          break;
        case PayloadOneofCase.SetCharacter:
          SetCharacter = other.SetCharacter.Clone();
          break;
        case PayloadOneofCase.StepCharacter:
          StepCharacter = other.StepCharacter.Clone();
          break;
        case PayloadOneofCase.StartParade:
          StartParade = other.StartParade.Clone();
          break;
        case PayloadOneofCase.DepartureState:
          DepartureState = other.DepartureState.Clone();
          break;
        case PayloadOneofCase.SetDisplayName:
          SetDisplayName = other.SetDisplayName.Clone();
          break;
        case PayloadOneofCase.SetMicrophone:
          SetMicrophone = other.SetMicrophone.Clone();
          break;
        case PayloadOneofCase.ShopRequest:
          ShopRequest = other.ShopRequest.Clone();
          break;
        case PayloadOneofCase.ShopState:
          ShopState = other.ShopState.Clone();
          break;
        case PayloadOneofCase.ShopResult:
          ShopResult = other.ShopResult.Clone();
          break;
        case PayloadOneofCase.ChatRequest:
          ChatRequest = other.ChatRequest.Clone();
          break;
        case PayloadOneofCase.ChatMessage:
          ChatMessage = other.ChatMessage.Clone();
          break;
        case PayloadOneofCase.TeamSignalRequest:
          TeamSignalRequest = other.TeamSignalRequest.Clone();
          break;
        case PayloadOneofCase.TeamSignalMessage:
          TeamSignalMessage = other.TeamSignalMessage.Clone();
          break;
        case PayloadOneofCase.KickMember:
          KickMember = other.KickMember.Clone();
          break;
        case PayloadOneofCase.LoadScene:
          LoadScene = other.LoadScene.Clone();
          break;
        case PayloadOneofCase.SceneReady:
          SceneReady = other.SceneReady.Clone();
          break;
        case PayloadOneofCase.SceneFailed:
          SceneFailed = other.SceneFailed.Clone();
          break;
        case PayloadOneofCase.PlayerTransform:
          PlayerTransform = other.PlayerTransform.Clone();
          break;
        case PayloadOneofCase.PlayerTransforms:
          PlayerTransforms = other.PlayerTransforms.Clone();
          break;
        case PayloadOneofCase.PlaceRoad:
          PlaceRoad = other.PlaceRoad.Clone();
          break;
        case PayloadOneofCase.RemoveRoad:
          RemoveRoad = other.RemoveRoad.Clone();
          break;
        case PayloadOneofCase.BuildBridge:
          BuildBridge = other.BuildBridge.Clone();
          break;
        case PayloadOneofCase.RoadCells:
          RoadCells = other.RoadCells.Clone();
          break;
        case PayloadOneofCase.GatherHit:
          GatherHit = other.GatherHit.Clone();
          break;
        case PayloadOneofCase.ResourceNodes:
          ResourceNodes = other.ResourceNodes.Clone();
          break;
        case PayloadOneofCase.PickupItem:
          PickupItem = other.PickupItem.Clone();
          break;
        case PayloadOneofCase.DropItem:
          DropItem = other.DropItem.Clone();
          break;
        case PayloadOneofCase.Entities:
          Entities = other.Entities.Clone();
          break;
        case PayloadOneofCase.OpenChest:
          OpenChest = other.OpenChest.Clone();
          break;
        case PayloadOneofCase.DonateTribute:
          DonateTribute = other.DonateTribute.Clone();
          break;
        case PayloadOneofCase.PlayerStates:
          PlayerStates = other.PlayerStates.Clone();
          break;
        case PayloadOneofCase.ThrowItem:
          ThrowItem = other.ThrowItem.Clone();
          break;
        case PayloadOneofCase.ItemImpact:
          ItemImpact = other.ItemImpact.Clone();
          break;
        // Case order follows the declaration list, where FunctionalCartRequest (field 73) comes
        // before DepositCart (field 70). The order has no effect, because the labels are distinct
        // and only the matching one runs.
        case PayloadOneofCase.FunctionalCartRequest:
          FunctionalCartRequest = other.FunctionalCartRequest.Clone();
          break;
        case PayloadOneofCase.DepositCart:
          DepositCart = other.DepositCart.Clone();
          break;
        case PayloadOneofCase.TakeOutput:
          TakeOutput = other.TakeOutput.Clone();
          break;
        case PayloadOneofCase.CartsState:
          CartsState = other.CartsState.Clone();
          break;
        case PayloadOneofCase.StageReady:
          StageReady = other.StageReady.Clone();
          break;
        case PayloadOneofCase.StageState:
          StageState = other.StageState.Clone();
          break;
        case PayloadOneofCase.RetryStage:
          RetryStage = other.RetryStage.Clone();
          break;
        case PayloadOneofCase.CarriagePose:
          CarriagePose = other.CarriagePose.Clone();
          break;
        case PayloadOneofCase.ExecutionPlayed:
          ExecutionPlayed = other.ExecutionPlayed.Clone();
          break;
        case PayloadOneofCase.RevivalState:
          RevivalState = other.RevivalState.Clone();
          break;
        case PayloadOneofCase.CorpseCarry:
          CorpseCarry = other.CorpseCarry.Clone();
          break;
        case PayloadOneofCase.PlaceBody:
          PlaceBody = other.PlaceBody.Clone();
          break;
        case PayloadOneofCase.RemoveBody:
          RemoveBody = other.RemoveBody.Clone();
          break;
        case PayloadOneofCase.PurchaseUpgrade:
          PurchaseUpgrade = other.PurchaseUpgrade.Clone();
          break;
        case PayloadOneofCase.RefundUpgrade:
          RefundUpgrade = other.RefundUpgrade.Clone();
          break;
        case PayloadOneofCase.UpgradesState:
          UpgradesState = other.UpgradesState.Clone();
          break;
        case PayloadOneofCase.MaintenanceState:
          MaintenanceState = other.MaintenanceState.Clone();
          break;
        case PayloadOneofCase.MaintenanceReady:
          MaintenanceReady = other.MaintenanceReady.Clone();
          break;
        case PayloadOneofCase.ReturnToRoom:
          ReturnToRoom = other.ReturnToRoom.Clone();
          break;
        case PayloadOneofCase.RunStats:
          RunStats = other.RunStats.Clone();
          break;
        case PayloadOneofCase.SoloBotState:
          SoloBotState = other.SoloBotState.Clone();
          break;
        case PayloadOneofCase.VoiceSignalRequest:
          VoiceSignalRequest = other.VoiceSignalRequest.Clone();
          break;
        case PayloadOneofCase.VoiceSignalMessage:
          VoiceSignalMessage = other.VoiceSignalMessage.Clone();
          break;
        case PayloadOneofCase.RunState:
          RunState = other.RunState.Clone();
          break;
        case PayloadOneofCase.SetRoomSettings:
          SetRoomSettings = other.SetRoomSettings.Clone();
          break;
        case PayloadOneofCase.CombatState:
          CombatState = other.CombatState.Clone();
          break;
        case PayloadOneofCase.AttackRequest:
          AttackRequest = other.AttackRequest.Clone();
          break;
        case PayloadOneofCase.CombatEvent:
          CombatEvent = other.CombatEvent.Clone();
          break;
        case PayloadOneofCase.BanditSpawn:
          BanditSpawn = other.BanditSpawn.Clone();
          break;
        case PayloadOneofCase.EffectsState:
          EffectsState = other.EffectsState.Clone();
          break;
        case PayloadOneofCase.TeamUpgradesState:
          TeamUpgradesState = other.TeamUpgradesState.Clone();
          break;
        case PayloadOneofCase.TeamUpgradeRequest:
          TeamUpgradeRequest = other.TeamUpgradeRequest.Clone();
          break;
        case PayloadOneofCase.TradeResult:
          TradeResult = other.TradeResult.Clone();
          break;
        case PayloadOneofCase.TributeResolved:
          TributeResolved = other.TributeResolved.Clone();
          break;
        case PayloadOneofCase.ChestPayout:
          ChestPayout = other.ChestPayout.Clone();
          break;
        case PayloadOneofCase.BombsState:
          BombsState = other.BombsState.Clone();
          break;
        case PayloadOneofCase.CartActionResult:
          CartActionResult = other.CartActionResult.Clone();
          break;
        case PayloadOneofCase.CartActionRequest:
          CartActionRequest = other.CartActionRequest.Clone();
          break;
        case PayloadOneofCase.PardonRequest:
          PardonRequest = other.PardonRequest.Clone();
          break;
        case PayloadOneofCase.PardonState:
          PardonState = other.PardonState.Clone();
          break;
        case PayloadOneofCase.PardonResult:
          // PardonResult (field 120) appears ahead of BombExploded (field 119). As with the other
          // cases, only the matching label runs, so the order carries no meaning.
          PardonResult = other.PardonResult.Clone();
          break;
        case PayloadOneofCase.BombExploded:
          BombExploded = other.BombExploded.Clone();
          break;
        case PayloadOneofCase.BanditNotice:
          BanditNotice = other.BanditNotice.Clone();
          break;
        case PayloadOneofCase.BombActionRequest:
          BombActionRequest = other.BombActionRequest.Clone();
          break;
        case PayloadOneofCase.ChallengeChunkReady:
          ChallengeChunkReady = other.ChallengeChunkReady.Clone();
          break;
        case PayloadOneofCase.ChallengeProgress:
          ChallengeProgress = other.ChallengeProgress.Clone();
          break;
        case PayloadOneofCase.ArrowFired:
          ArrowFired = other.ArrowFired.Clone();
          break;
        case PayloadOneofCase.ArrowEnded:
          ArrowEnded = other.ArrowEnded.Clone();
          break;
        case PayloadOneofCase.InstantHarvest:
          InstantHarvest = other.InstantHarvest.Clone();
          break;
        case PayloadOneofCase.SprintChargeState:
          SprintChargeState = other.SprintChargeState.Clone();
          break;
        case PayloadOneofCase.SprintChargeReport:
          SprintChargeReport = other.SprintChargeReport.Clone();
          break;
        case PayloadOneofCase.KingMoodEffects:
          KingMoodEffects = other.KingMoodEffects.Clone();
          break;
        case PayloadOneofCase.PlayerPositionCorrection:
          PlayerPositionCorrection = other.PlayerPositionCorrection.Clone();
          break;
        case PayloadOneofCase.VoiceIceConfig:
          VoiceIceConfig = other.VoiceIceConfig.Clone();
          break;
        case PayloadOneofCase.QaCapabilitiesRequest:
          QaCapabilitiesRequest = other.QaCapabilitiesRequest.Clone();
          break;
        case PayloadOneofCase.QaCapabilities:
          QaCapabilities = other.QaCapabilities.Clone();
          break;
        case PayloadOneofCase.QaDeparturePlan:
          QaDeparturePlan = other.QaDeparturePlan.Clone();
          break;
        case PayloadOneofCase.QaCommand:
          QaCommand = other.QaCommand.Clone();
          break;
        case PayloadOneofCase.QaResult:
          QaResult = other.QaResult.Clone();
          break;
        case PayloadOneofCase.QaJoinRequest:
          QaJoinRequest = other.QaJoinRequest.Clone();
          break;
        case PayloadOneofCase.QaSessionState:
          QaSessionState = other.QaSessionState.Clone();
          break;
        case PayloadOneofCase.QaReady:
          QaReady = other.QaReady.Clone();
          break;
        case PayloadOneofCase.QaClockFrame:
          // Last payload case. A payload kind added to the type also needs a case in this switch.
          // Without one, copying an envelope that holds that payload matches no label and yields
          // an envelope with no payload.
          QaClockFrame = other.QaClockFrame.Clone();
          break;
      }

      // UnknownFieldSet.Clone from Google.Protobuf returns null for a null input, so a source
      // without unknown fields gives a copy whose _unknownFields is also null.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Envelope Clone() {
      // Delegates to the copy constructor. Example: an envelope with Seq 7 and a Ping payload
      // clones to one with Seq 7, PayloadCase Ping, and a Ping object returned by the original's
      // Ping.Clone(). Setting the clone's Seq to 8 then leaves the original at 7.
      return new Envelope(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint Seq {
      // The setter accepts any uint without checking it. No separate flag records whether Seq was
      // ever set, so an explicit 0 and an untouched envelope look the same to anyone reading this
      // property.
      get { return seq_; }
      set {
        seq_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Reliable {
      // Like Seq, a plain store with no presence flag: an explicit false cannot be told apart from
      // the default.
      get { return reliable_; }
      set {
        reliable_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong QaClockEpoch {
      // A plain store with no checks across the full ulong range, from 0 to 18446744073709551615.
      // A value of 0 looks the same as an envelope where it was never set.
      get { return qaClockEpoch_; }
      set {
        qaClockEpoch_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.ClientHello ClientHello {
      // Returns the payload only when the tag says ClientHello, and null otherwise. A null result
      // therefore means either that no payload is set or that a different kind is active; it does
      // not say which.
      get { return payloadCase_ == PayloadOneofCase.ClientHello ? (global::CallaDex.Network.Proto.ClientHello) payload_ : null; }
      set {
        // The slot is written first and the tag is then derived from the same value, so after the
        // set both describe the new value. Example: an envelope holding a Ping is given
        // ClientHello = x. Now payload_ is x, the tag is ClientHello, Ping returns null, and the
        // envelope no longer refers to the old Ping.
        payload_ = value;
        // Assigning null through any payload property clears whatever payload is active, not only
        // this kind. Example: with Ping active, ClientHello = null sets payload_ to null and the
        // tag to None, so the Ping is gone as well.
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.ClientHello;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.ServerWelcome ServerWelcome {
      // When another kind is active, the conditional returns null without trying the cast. No
      // InvalidCastException arises even though payload_ holds an object of a different type.
      get { return payloadCase_ == PayloadOneofCase.ServerWelcome ? (global::CallaDex.Network.Proto.ServerWelcome) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.ServerWelcome;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.Reject Reject {
      get { return payloadCase_ == PayloadOneofCase.Reject ? (global::CallaDex.Network.Proto.Reject) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.Reject;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.Disconnect Disconnect {
      // The getter does not create an empty instance when this kind is not active. Code that reads
      // Disconnect's members must check for null first, or it throws NullReferenceException
      // whenever another payload is set.
      get { return payloadCase_ == PayloadOneofCase.Disconnect ? (global::CallaDex.Network.Proto.Disconnect) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.Disconnect;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.Ping Ping {
      get { return payloadCase_ == PayloadOneofCase.Ping ? (global::CallaDex.Network.Proto.Ping) payload_ : null; }
      set {
        // The setter stores the caller's reference as is. Later changes the caller makes to that
        // Ping object are therefore visible through this envelope, and through any envelope that
        // shares the same reference.
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.Ping;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.Pong Pong {
      get { return payloadCase_ == PayloadOneofCase.Pong ? (global::CallaDex.Network.Proto.Pong) payload_ : null; }
      set {
        payload_ = value;
        // Setting a non-null Pong while Ping is active replaces the Ping. An envelope can never
        // carry both at once, because the two share payload_ and one tag.
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.Pong;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.RoomSnapshot RoomSnapshot {
      get { return payloadCase_ == PayloadOneofCase.RoomSnapshot ? (global::CallaDex.Network.Proto.RoomSnapshot) payload_ : null; }
      set {
        payload_ = value;
        // Same pairing as the other setters. Code that dispatches on incoming envelopes can branch
        // on the tag once, instead of testing each payload property for null in turn.
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.RoomSnapshot;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.SetReady SetReady {
      get { return payloadCase_ == PayloadOneofCase.SetReady ? (global::CallaDex.Network.Proto.SetReady) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.SetReady;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.SetCharacter SetCharacter {
      get { return payloadCase_ == PayloadOneofCase.SetCharacter ? (global::CallaDex.Network.Proto.SetCharacter) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.SetCharacter;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.StepCharacter StepCharacter {
      get { return payloadCase_ == PayloadOneofCase.StepCharacter ? (global::CallaDex.Network.Proto.StepCharacter) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.StepCharacter;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.StartParade StartParade {
      get { return payloadCase_ == PayloadOneofCase.StartParade ? (global::CallaDex.Network.Proto.StartParade) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.StartParade;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.DepartureState DepartureState {
      // Reads the tag and the slot as two separate fields with no lock. The result is consistent
      // only when no other code is setting a payload on the same envelope at the same time.
      get { return payloadCase_ == PayloadOneofCase.DepartureState ? (global::CallaDex.Network.Proto.DepartureState) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.DepartureState;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.SetDisplayName SetDisplayName {
      get { return payloadCase_ == PayloadOneofCase.SetDisplayName ? (global::CallaDex.Network.Proto.SetDisplayName) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.SetDisplayName;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.SetMicrophone SetMicrophone {
      get { return payloadCase_ == PayloadOneofCase.SetMicrophone ? (global::CallaDex.Network.Proto.SetMicrophone) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.SetMicrophone;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.ShopRequest ShopRequest {
      // Like every payload getter, this one reads the tag before the slot. Reading payload_
      // directly without that check would return whatever kind happens to be stored.
      get { return payloadCase_ == PayloadOneofCase.ShopRequest ? (global::CallaDex.Network.Proto.ShopRequest) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.ShopRequest;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.ShopState ShopState {
      get { return payloadCase_ == PayloadOneofCase.ShopState ? (global::CallaDex.Network.Proto.ShopState) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.ShopState;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.ShopResult ShopResult {
      get { return payloadCase_ == PayloadOneofCase.ShopResult ? (global::CallaDex.Network.Proto.ShopResult) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.ShopResult;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.ChatRequest ChatRequest {
      // Last payload getter in this part of the class, following the same rule: the value comes
      // back only when the tag is ChatRequest, and null in every other state, including None.
      get { return payloadCase_ == PayloadOneofCase.ChatRequest ? (global::CallaDex.Network.Proto.ChatRequest) payload_ : null; }
      set {
        payload_ = value;
        // Setting ChatRequest to a non-null value makes it the active payload and discards the
        // previous one. Setting it to null leaves the envelope with no payload, whatever kind was
        // active before.
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.ChatRequest;
      }
    }
  }
  #endregion
}

#endregion Designer generated code

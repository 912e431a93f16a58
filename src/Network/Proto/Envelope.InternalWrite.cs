/*
 * Serializes an Envelope into protobuf wire format through a WriteContext. Three scalar header
 * fields are written first, and each is skipped when it holds its default. Next comes at most one
 * payload submessage, chosen by payloadCase_, and then any unknown fields kept from parsing. Each
 * field written is a varint tag that packs the field number with the wire type, followed by the
 * value; WriteMessage adds a length prefix to each submessage. Fields go out in ascending
 * field-number order, which is the order the branches below appear in.
 */
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
#pragma warning disable 1591, 0612, 3021, 8981
namespace CallaDex.Network.Proto {
#region Messages
public sealed partial class Envelope : pb::IBufferMessage {

  /// <summary>
  /// The debugger treats this method as non-user code, so stepping through a serialization call
  /// steps over it rather than into each branch.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
    // In proto3, zero is the default for a uint32 and is not written. A reader that finds no field
    // 1 yields Seq 0 anyway, so leaving it out keeps the meaning and shortens the envelope.
    if (Seq != 0) {
      // Tag 8 is (1 << 3) | 0, meaning field 1 with wire type 0 (varint). WriteUInt32 then emits
      // Seq as a varint, so Seq 300 becomes the two bytes 172, 2: the low seven bits 44 with the
      // continuation bit set, then 300 >> 7 = 2.
      output.WriteRawTag(8);
      output.WriteUInt32(Seq);
    }
    // The comparison with false is just a test for true. A false Reliable is the proto3 default
    // and is left out, exactly like a zero Seq.
    if (Reliable != false) {
      // Tag 16 is (2 << 3) | 0, field 2 as a varint. A bool is written as the single varint byte 1
      // here, because false never reaches this line.
      output.WriteRawTag(16);
      output.WriteBool(Reliable);
    }
    if (QaClockEpoch != 0UL) {
      // Tag 24 is (3 << 3) | 0, field 3. A uint64 varint takes from one to ten bytes depending on
      // the size of the value, and a zero epoch is omitted entirely.
      output.WriteRawTag(24);
      output.WriteUInt64(QaClockEpoch);
    }
    // payloadCase_ holds a single oneof case, so at most one of the payload branches below writes
    // anything; the others are only comparisons. When no case is set, the envelope carries just
    // its header fields and unknown fields. A set case is written even if its submessage has
    // all-default content, because presence in a oneof comes from the case, not from the content.
    if (payloadCase_ == PayloadOneofCase.ClientHello) {
      // Tag 82 is (10 << 3) | 2, field 10 with wire type 2 (length-delimited). Field numbers 10
      // through 15 fit in a one-byte tag because (15 << 3) | 2 = 122 is still below 128.
      output.WriteRawTag(82);
      // WriteMessage writes the submessage's size as a varint and then its bytes. The length
      // prefix is what lets a reader find where the nested message ends, or skip it if the field
      // is unknown to that reader.
      output.WriteMessage(ClientHello);
    }
    if (payloadCase_ == PayloadOneofCase.ServerWelcome) {
      output.WriteRawTag(90);
      output.WriteMessage(ServerWelcome);
    }
    if (payloadCase_ == PayloadOneofCase.Reject) {
      output.WriteRawTag(98);
      output.WriteMessage(Reject);
    }
    if (payloadCase_ == PayloadOneofCase.Disconnect) {
      output.WriteRawTag(106);
      output.WriteMessage(Disconnect);
    }
    if (payloadCase_ == PayloadOneofCase.Ping) {
      output.WriteRawTag(114);
      output.WriteMessage(Ping);
    }
    if (payloadCase_ == PayloadOneofCase.Pong) {
      output.WriteRawTag(122);
      output.WriteMessage(Pong);
    }
    if (payloadCase_ == PayloadOneofCase.RoomSnapshot) {
      // From field 16 onward the tag needs two varint bytes. Here 162, 1 decodes as (162 - 128) +
      // 1 * 128 = 162; then 162 >> 3 = 20 and 162 & 7 = 2, giving field 20, length-delimited. No
      // payload case in this message uses numbers 16 to 19.
      output.WriteRawTag(162, 1);
      output.WriteMessage(RoomSnapshot);
    }
    if (payloadCase_ == PayloadOneofCase.SetReady) {
      output.WriteRawTag(170, 1);
      output.WriteMessage(SetReady);
    }
    if (payloadCase_ == PayloadOneofCase.SetCharacter) {
      output.WriteRawTag(178, 1);
      output.WriteMessage(SetCharacter);
    }
    if (payloadCase_ == PayloadOneofCase.StepCharacter) {
      output.WriteRawTag(186, 1);
      output.WriteMessage(StepCharacter);
    }
    if (payloadCase_ == PayloadOneofCase.StartParade) {
      output.WriteRawTag(194, 1);
      output.WriteMessage(StartParade);
    }
    if (payloadCase_ == PayloadOneofCase.DepartureState) {
      output.WriteRawTag(202, 1);
      output.WriteMessage(DepartureState);
    }
    if (payloadCase_ == PayloadOneofCase.SetDisplayName) {
      output.WriteRawTag(210, 1);
      output.WriteMessage(SetDisplayName);
    }
    if (payloadCase_ == PayloadOneofCase.SetMicrophone) {
      output.WriteRawTag(218, 1);
      output.WriteMessage(SetMicrophone);
    }
    if (payloadCase_ == PayloadOneofCase.ShopRequest) {
      output.WriteRawTag(226, 1);
      output.WriteMessage(ShopRequest);
    }
    if (payloadCase_ == PayloadOneofCase.ShopState) {
      output.WriteRawTag(234, 1);
      output.WriteMessage(ShopState);
    }
    if (payloadCase_ == PayloadOneofCase.ShopResult) {
      output.WriteRawTag(242, 1);
      output.WriteMessage(ShopResult);
    }
    if (payloadCase_ == PayloadOneofCase.ChatRequest) {
      output.WriteRawTag(250, 1);
      output.WriteMessage(ChatRequest);
    }
    if (payloadCase_ == PayloadOneofCase.ChatMessage) {
      // 130, 2 decodes as 2 + 2 * 128 = 258, which is field 32, wire type 2. The second tag byte
      // goes up by one for every 16 field numbers, and the first byte restarts at 130.
      output.WriteRawTag(130, 2);
      output.WriteMessage(ChatMessage);
    }
    if (payloadCase_ == PayloadOneofCase.TeamSignalRequest) {
      output.WriteRawTag(138, 2);
      output.WriteMessage(TeamSignalRequest);
    }
    if (payloadCase_ == PayloadOneofCase.TeamSignalMessage) {
      output.WriteRawTag(146, 2);
      output.WriteMessage(TeamSignalMessage);
    }
    if (payloadCase_ == PayloadOneofCase.KickMember) {
      output.WriteRawTag(162, 2);
      output.WriteMessage(KickMember);
    }
    if (payloadCase_ == PayloadOneofCase.LoadScene) {
      // 194, 2 decodes as 66 + 256 = 322, which is field 40. The previous case, KickMember at 162,
      // 2, is field 36, so numbers 37 to 39 are unused here. Tags that jump by more than 8 in the
      // first byte mark such gaps.
      output.WriteRawTag(194, 2);
      output.WriteMessage(LoadScene);
    }
    if (payloadCase_ == PayloadOneofCase.SceneReady) {
      output.WriteRawTag(202, 2);
      output.WriteMessage(SceneReady);
    }
    if (payloadCase_ == PayloadOneofCase.SceneFailed) {
      output.WriteRawTag(210, 2);
      output.WriteMessage(SceneFailed);
    }
    if (payloadCase_ == PayloadOneofCase.PlayerTransform) {
      output.WriteRawTag(218, 2);
      output.WriteMessage(PlayerTransform);
    }
    if (payloadCase_ == PayloadOneofCase.PlayerTransforms) {
      output.WriteRawTag(226, 2);
      output.WriteMessage(PlayerTransforms);
    }
    if (payloadCase_ == PayloadOneofCase.PlaceRoad) {
      output.WriteRawTag(234, 2);
      output.WriteMessage(PlaceRoad);
    }
    if (payloadCase_ == PayloadOneofCase.RemoveRoad) {
      output.WriteRawTag(242, 2);
      output.WriteMessage(RemoveRoad);
    }
    if (payloadCase_ == PayloadOneofCase.BuildBridge) {
      output.WriteRawTag(250, 2);
      output.WriteMessage(BuildBridge);
    }
    if (payloadCase_ == PayloadOneofCase.RoadCells) {
      output.WriteRawTag(130, 3);
      output.WriteMessage(RoadCells);
    }
    if (payloadCase_ == PayloadOneofCase.GatherHit) {
      output.WriteRawTag(138, 3);
      output.WriteMessage(GatherHit);
    }
    if (payloadCase_ == PayloadOneofCase.ResourceNodes) {
      output.WriteRawTag(146, 3);
      output.WriteMessage(ResourceNodes);
    }
    if (payloadCase_ == PayloadOneofCase.PickupItem) {
      output.WriteRawTag(154, 3);
      output.WriteMessage(PickupItem);
    }
    if (payloadCase_ == PayloadOneofCase.DropItem) {
      output.WriteRawTag(162, 3);
      output.WriteMessage(DropItem);
    }
    if (payloadCase_ == PayloadOneofCase.Entities) {
      output.WriteRawTag(170, 3);
      output.WriteMessage(Entities);
    }
    if (payloadCase_ == PayloadOneofCase.OpenChest) {
      output.WriteRawTag(178, 3);
      output.WriteMessage(OpenChest);
    }
    if (payloadCase_ == PayloadOneofCase.DonateTribute) {
      output.WriteRawTag(186, 3);
      output.WriteMessage(DonateTribute);
    }
    if (payloadCase_ == PayloadOneofCase.PlayerStates) {
      output.WriteRawTag(194, 3);
      output.WriteMessage(PlayerStates);
    }
    if (payloadCase_ == PayloadOneofCase.ThrowItem) {
      output.WriteRawTag(202, 3);
      output.WriteMessage(ThrowItem);
    }
    if (payloadCase_ == PayloadOneofCase.ItemImpact) {
      output.WriteRawTag(210, 3);
      output.WriteMessage(ItemImpact);
    }
    if (payloadCase_ == PayloadOneofCase.StageReady) {
      // 226, 3 decodes as 98 + 384 = 482, which is field 60. ItemImpact just above is field 58, so
      // field 59 has no case in this method.
      output.WriteRawTag(226, 3);
      output.WriteMessage(StageReady);
    }
    if (payloadCase_ == PayloadOneofCase.StageState) {
      output.WriteRawTag(234, 3);
      output.WriteMessage(StageState);
    }
    if (payloadCase_ == PayloadOneofCase.RetryStage) {
      output.WriteRawTag(242, 3);
      output.WriteMessage(RetryStage);
    }
    if (payloadCase_ == PayloadOneofCase.CarriagePose) {
      output.WriteRawTag(250, 3);
      output.WriteMessage(CarriagePose);
    }
    if (payloadCase_ == PayloadOneofCase.ExecutionPlayed) {
      output.WriteRawTag(130, 4);
      output.WriteMessage(ExecutionPlayed);
    }
    if (payloadCase_ == PayloadOneofCase.RevivalState) {
      output.WriteRawTag(138, 4);
      output.WriteMessage(RevivalState);
    }
    if (payloadCase_ == PayloadOneofCase.CorpseCarry) {
      output.WriteRawTag(146, 4);
      output.WriteMessage(CorpseCarry);
    }
    if (payloadCase_ == PayloadOneofCase.PlaceBody) {
      output.WriteRawTag(154, 4);
      output.WriteMessage(PlaceBody);
    }
    if (payloadCase_ == PayloadOneofCase.RemoveBody) {
      output.WriteRawTag(162, 4);
      output.WriteMessage(RemoveBody);
    }
    if (payloadCase_ == PayloadOneofCase.DepositCart) {
      output.WriteRawTag(178, 4);
      output.WriteMessage(DepositCart);
    }
    if (payloadCase_ == PayloadOneofCase.TakeOutput) {
      output.WriteRawTag(186, 4);
      output.WriteMessage(TakeOutput);
    }
    if (payloadCase_ == PayloadOneofCase.CartsState) {
      output.WriteRawTag(194, 4);
      output.WriteMessage(CartsState);
    }
    if (payloadCase_ == PayloadOneofCase.FunctionalCartRequest) {
      output.WriteRawTag(202, 4);
      output.WriteMessage(FunctionalCartRequest);
    }
    if (payloadCase_ == PayloadOneofCase.PurchaseUpgrade) {
      // 130, 5 decodes as 2 + 640 = 642, which is field 80. FunctionalCartRequest above is field
      // 73, which leaves 74 to 79 unused.
      output.WriteRawTag(130, 5);
      output.WriteMessage(PurchaseUpgrade);
    }
    if (payloadCase_ == PayloadOneofCase.RefundUpgrade) {
      output.WriteRawTag(138, 5);
      output.WriteMessage(RefundUpgrade);
    }
    if (payloadCase_ == PayloadOneofCase.UpgradesState) {
      output.WriteRawTag(146, 5);
      output.WriteMessage(UpgradesState);
    }
    if (payloadCase_ == PayloadOneofCase.MaintenanceState) {
      output.WriteRawTag(154, 5);
      output.WriteMessage(MaintenanceState);
    }
    if (payloadCase_ == PayloadOneofCase.MaintenanceReady) {
      output.WriteRawTag(162, 5);
      output.WriteMessage(MaintenanceReady);
    }
    if (payloadCase_ == PayloadOneofCase.ReturnToRoom) {
      output.WriteRawTag(170, 5);
      output.WriteMessage(ReturnToRoom);
    }
    if (payloadCase_ == PayloadOneofCase.RunStats) {
      output.WriteRawTag(178, 5);
      output.WriteMessage(RunStats);
    }
    if (payloadCase_ == PayloadOneofCase.SoloBotState) {
      output.WriteRawTag(218, 5);
      output.WriteMessage(SoloBotState);
    }
    if (payloadCase_ == PayloadOneofCase.VoiceSignalRequest) {
      output.WriteRawTag(226, 5);
      output.WriteMessage(VoiceSignalRequest);
    }
    if (payloadCase_ == PayloadOneofCase.VoiceSignalMessage) {
      output.WriteRawTag(234, 5);
      output.WriteMessage(VoiceSignalMessage);
    }
    if (payloadCase_ == PayloadOneofCase.RunState) {
      // 162, 6 decodes as 34 + 768 = 802, which is field 100. VoiceSignalMessage above is field
      // 93.
      output.WriteRawTag(162, 6);
      output.WriteMessage(RunState);
    }
    if (payloadCase_ == PayloadOneofCase.SetRoomSettings) {
      output.WriteRawTag(170, 6);
      output.WriteMessage(SetRoomSettings);
    }
    if (payloadCase_ == PayloadOneofCase.CombatState) {
      output.WriteRawTag(178, 6);
      output.WriteMessage(CombatState);
    }
    if (payloadCase_ == PayloadOneofCase.AttackRequest) {
      output.WriteRawTag(186, 6);
      output.WriteMessage(AttackRequest);
    }
    if (payloadCase_ == PayloadOneofCase.CombatEvent) {
      output.WriteRawTag(194, 6);
      output.WriteMessage(CombatEvent);
    }
    if (payloadCase_ == PayloadOneofCase.BanditSpawn) {
      output.WriteRawTag(202, 6);
      output.WriteMessage(BanditSpawn);
    }
    if (payloadCase_ == PayloadOneofCase.EffectsState) {
      output.WriteRawTag(210, 6);
      output.WriteMessage(EffectsState);
    }
    if (payloadCase_ == PayloadOneofCase.TeamUpgradesState) {
      output.WriteRawTag(218, 6);
      output.WriteMessage(TeamUpgradesState);
    }
    if (payloadCase_ == PayloadOneofCase.TeamUpgradeRequest) {
      output.WriteRawTag(226, 6);
      output.WriteMessage(TeamUpgradeRequest);
    }
    if (payloadCase_ == PayloadOneofCase.TradeResult) {
      output.WriteRawTag(234, 6);
      output.WriteMessage(TradeResult);
    }
    if (payloadCase_ == PayloadOneofCase.TributeResolved) {
      output.WriteRawTag(242, 6);
      output.WriteMessage(TributeResolved);
    }
    if (payloadCase_ == PayloadOneofCase.ChestPayout) {
      output.WriteRawTag(250, 6);
      output.WriteMessage(ChestPayout);
    }
    if (payloadCase_ == PayloadOneofCase.BombsState) {
      output.WriteRawTag(130, 7);
      output.WriteMessage(BombsState);
    }
    if (payloadCase_ == PayloadOneofCase.CartActionResult) {
      output.WriteRawTag(138, 7);
      output.WriteMessage(CartActionResult);
    }
    if (payloadCase_ == PayloadOneofCase.CartActionRequest) {
      output.WriteRawTag(146, 7);
      output.WriteMessage(CartActionRequest);
    }
    if (payloadCase_ == PayloadOneofCase.PardonRequest) {
      output.WriteRawTag(154, 7);
      output.WriteMessage(PardonRequest);
    }
    if (payloadCase_ == PayloadOneofCase.PardonState) {
      output.WriteRawTag(162, 7);
      output.WriteMessage(PardonState);
    }
    if (payloadCase_ == PayloadOneofCase.BombExploded) {
      output.WriteRawTag(186, 7);
      output.WriteMessage(BombExploded);
    }
    if (payloadCase_ == PayloadOneofCase.PardonResult) {
      output.WriteRawTag(194, 7);
      output.WriteMessage(PardonResult);
    }
    if (payloadCase_ == PayloadOneofCase.BanditNotice) {
      output.WriteRawTag(202, 7);
      output.WriteMessage(BanditNotice);
    }
    if (payloadCase_ == PayloadOneofCase.BombActionRequest) {
      output.WriteRawTag(210, 7);
      output.WriteMessage(BombActionRequest);
    }
    if (payloadCase_ == PayloadOneofCase.ChallengeChunkReady) {
      output.WriteRawTag(218, 7);
      output.WriteMessage(ChallengeChunkReady);
    }
    if (payloadCase_ == PayloadOneofCase.ChallengeProgress) {
      output.WriteRawTag(226, 7);
      output.WriteMessage(ChallengeProgress);
    }
    if (payloadCase_ == PayloadOneofCase.ArrowFired) {
      output.WriteRawTag(234, 7);
      output.WriteMessage(ArrowFired);
    }
    if (payloadCase_ == PayloadOneofCase.ArrowEnded) {
      output.WriteRawTag(242, 7);
      output.WriteMessage(ArrowEnded);
    }
    if (payloadCase_ == PayloadOneofCase.InstantHarvest) {
      output.WriteRawTag(250, 7);
      output.WriteMessage(InstantHarvest);
    }
    if (payloadCase_ == PayloadOneofCase.SprintChargeState) {
      // 130, 8 decodes as 2 + 1024 = 1026, which is field 128. Two-byte tags cover every field
      // number up to 2047, since (2047 << 3) | 2 = 16378 is still below 16384.
      output.WriteRawTag(130, 8);
      output.WriteMessage(SprintChargeState);
    }
    if (payloadCase_ == PayloadOneofCase.SprintChargeReport) {
      output.WriteRawTag(138, 8);
      output.WriteMessage(SprintChargeReport);
    }
    if (payloadCase_ == PayloadOneofCase.KingMoodEffects) {
      output.WriteRawTag(146, 8);
      output.WriteMessage(KingMoodEffects);
    }
    if (payloadCase_ == PayloadOneofCase.PlayerPositionCorrection) {
      output.WriteRawTag(154, 8);
      output.WriteMessage(PlayerPositionCorrection);
    }
    if (payloadCase_ == PayloadOneofCase.VoiceIceConfig) {
      output.WriteRawTag(162, 8);
      output.WriteMessage(VoiceIceConfig);
    }
    if (payloadCase_ == PayloadOneofCase.QaCapabilitiesRequest) {
      output.WriteRawTag(170, 8);
      output.WriteMessage(QaCapabilitiesRequest);
    }
    if (payloadCase_ == PayloadOneofCase.QaCapabilities) {
      output.WriteRawTag(178, 8);
      output.WriteMessage(QaCapabilities);
    }
    if (payloadCase_ == PayloadOneofCase.QaDeparturePlan) {
      output.WriteRawTag(186, 8);
      output.WriteMessage(QaDeparturePlan);
    }
    if (payloadCase_ == PayloadOneofCase.QaCommand) {
      output.WriteRawTag(194, 8);
      output.WriteMessage(QaCommand);
    }
    if (payloadCase_ == PayloadOneofCase.QaResult) {
      output.WriteRawTag(202, 8);
      output.WriteMessage(QaResult);
    }
    if (payloadCase_ == PayloadOneofCase.QaJoinRequest) {
      output.WriteRawTag(210, 8);
      output.WriteMessage(QaJoinRequest);
    }
    if (payloadCase_ == PayloadOneofCase.QaSessionState) {
      output.WriteRawTag(218, 8);
      output.WriteMessage(QaSessionState);
    }
    if (payloadCase_ == PayloadOneofCase.QaReady) {
      output.WriteRawTag(226, 8);
      output.WriteMessage(QaReady);
    }
    if (payloadCase_ == PayloadOneofCase.QaClockFrame) {
      // 234, 8 decodes as 106 + 1024 = 1130, which is field 141, the highest field number this
      // method writes.
      output.WriteRawTag(234, 8);
      output.WriteMessage(QaClockFrame);
    }
    // _unknownFields stays null unless parsing met field numbers that this message type does not
    // define, so an Envelope built in code normally skips this step.
    if (_unknownFields != null) {
      // Unknown fields are written back after the known ones, so data this type cannot interpret
      // survives a parse-and-reserialize round trip. Protobuf readers accept fields in any order,
      // so appending them last does not change how a reader decodes the envelope.
      _unknownFields.WriteTo(ref output);
    }
  }
}
#endregion
}

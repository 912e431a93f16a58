/*
 * Computes the exact number of bytes this Envelope occupies in Protocol Buffers wire format. The
 * library uses it to size a buffer before writing, and an enclosing message uses it to write this
 * envelope's length prefix. The three scalar header fields are added only when they differ from
 * their zero defaults. Then the one payload chosen by payloadCase_ is added, then any unknown
 * fields kept from parsing. Each payload branch has the same shape: a tag cost plus
 * ComputeMessageSize of the sub-message. The sum reflects the message's current state, so it holds
 * only until a field is changed.
 */
#pragma warning disable 1591, 0612, 3021, 8081
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace CallaDex.Network.Proto {

  public sealed partial class Envelope : pb::IMessage<Envelope>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Protobuf's serialization helpers call this before writing, and call it again when this
    /// envelope is nested inside another message. DebuggerNonUserCode makes the debugger step over
    /// it. This method recomputes the result on every call and caches nothing itself.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // Running total in bytes. An Envelope with every header field at its default, no payload
      // case selected and no unknown fields yields 0, which is a valid empty encoding.
      int size = 0;
      // Proto3 omits a scalar equal to its default, so a Seq of 0 contributes nothing. The write
      // path must skip the same value, or the length prefix would disagree with the bytes actually
      // emitted.
      if (Seq != 0) {
        // The 1 is the tag byte, which fits in one byte because this field number is at most 15.
        // ComputeUInt32Size gives the varint length of the value: Seq 300 takes 2 bytes, so the
        // field costs 3. Values of 2^28 and above take 5 bytes, so the field then costs 6.
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(Seq);
      }
      // Reliable counts only when true, because false is the proto3 default and is not encoded.
      if (Reliable != false) {
        // One tag byte plus one byte for the bool. A true bool is the single varint byte 1, so the
        // field always costs exactly 2 when present.
        size += 1 + 1;
      }
      // Same default-skip rule, but for an unsigned 64-bit varint, which takes 1 to 10 bytes. An
      // epoch of 1 costs 2 bytes in total. Any value at or above 2^63 needs 10 value bytes, so the
      // field costs 11.
      if (QaClockEpoch != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(QaClockEpoch);
      }
      // payloadCase_ holds a single PayloadOneofCase value, so at most one of these branches adds
      // anything. When it matches none of the listed cases, no payload bytes are counted.
      if (payloadCase_ == PayloadOneofCase.ClientHello) {
        // A selected payload counts even if the sub-message is empty. ComputeMessageSize adds a
        // varint length prefix to the sub-message's own CalculateSize, so an empty ClientHello
        // costs 1 tag byte + 1 length byte + 0 = 2 bytes.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ClientHello);
      }
      // The order of these checks does not affect the result: only one case can match, and
      // addition is order-independent.
      if (payloadCase_ == PayloadOneofCase.ServerWelcome) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ServerWelcome);
      }
      if (payloadCase_ == PayloadOneofCase.Reject) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Reject);
      }
      if (payloadCase_ == PayloadOneofCase.Disconnect) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Disconnect);
      }
      if (payloadCase_ == PayloadOneofCase.Ping) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Ping);
      }
      // Pong is the last payload here with a one-byte tag. Every case below uses a two-byte tag.
      if (payloadCase_ == PayloadOneofCase.Pong) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Pong);
      }
      // From here on, each payload adds 2 for its tag. The tag varint is the field number shifted
      // left three bits plus wire type 2. Field 16 gives (16 << 3) | 2 = 130, which exceeds seven
      // bits and so takes two bytes. Two bytes cover field numbers up to 2047.
      if (payloadCase_ == PayloadOneofCase.RoomSnapshot) {
        // Worked example: a RoomSnapshot whose own size is 200 bytes needs a 2-byte length prefix,
        // because 200 ≥ 128. This adds 2 + 2 + 200 = 204.
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(RoomSnapshot);
      }
      if (payloadCase_ == PayloadOneofCase.SetReady) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(SetReady);
      }
      if (payloadCase_ == PayloadOneofCase.SetCharacter) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(SetCharacter);
      }
      if (payloadCase_ == PayloadOneofCase.StepCharacter) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(StepCharacter);
      }
      if (payloadCase_ == PayloadOneofCase.StartParade) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(StartParade);
      }
      // Each branch sizes only its own property. The sub-message's CalculateSize runs recursively
      // inside ComputeMessageSize, so the cost grows with the depth and breadth of the nested
      // payload.
      if (payloadCase_ == PayloadOneofCase.DepartureState) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(DepartureState);
      }
      if (payloadCase_ == PayloadOneofCase.SetDisplayName) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(SetDisplayName);
      }
      if (payloadCase_ == PayloadOneofCase.SetMicrophone) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(SetMicrophone);
      }
      if (payloadCase_ == PayloadOneofCase.ShopRequest) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(ShopRequest);
      }
      if (payloadCase_ == PayloadOneofCase.ShopState) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(ShopState);
      }
      if (payloadCase_ == PayloadOneofCase.ShopResult) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(ShopResult);
      }
      if (payloadCase_ == PayloadOneofCase.ChatRequest) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(ChatRequest);
      }
      if (payloadCase_ == PayloadOneofCase.ChatMessage) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(ChatMessage);
      }
      if (payloadCase_ == PayloadOneofCase.TeamSignalRequest) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(TeamSignalRequest);
      }
      if (payloadCase_ == PayloadOneofCase.TeamSignalMessage) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(TeamSignalMessage);
      }
      if (payloadCase_ == PayloadOneofCase.KickMember) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(KickMember);
      }
      if (payloadCase_ == PayloadOneofCase.LoadScene) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(LoadScene);
      }
      if (payloadCase_ == PayloadOneofCase.SceneReady) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(SceneReady);
      }
      if (payloadCase_ == PayloadOneofCase.SceneFailed) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(SceneFailed);
      }
      if (payloadCase_ == PayloadOneofCase.PlayerTransform) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(PlayerTransform);
      }
      if (payloadCase_ == PayloadOneofCase.PlayerTransforms) {
        // The length prefix grows with the body. Bodies under 128 bytes take a 1-byte length,
        // under 16,384 take 2 bytes, and under 2,097,152 take 3 bytes. For example, a 20,000-byte
        // PlayerTransforms body costs 2 + 3 + 20,000 = 20,005.
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(PlayerTransforms);
      }
      if (payloadCase_ == PayloadOneofCase.PlaceRoad) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(PlaceRoad);
      }
      if (payloadCase_ == PayloadOneofCase.RemoveRoad) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(RemoveRoad);
      }
      if (payloadCase_ == PayloadOneofCase.BuildBridge) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(BuildBridge);
      }
      if (payloadCase_ == PayloadOneofCase.RoadCells) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(RoadCells);
      }
      if (payloadCase_ == PayloadOneofCase.GatherHit) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(GatherHit);
      }
      if (payloadCase_ == PayloadOneofCase.ResourceNodes) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(ResourceNodes);
      }
      if (payloadCase_ == PayloadOneofCase.PickupItem) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(PickupItem);
      }
      if (payloadCase_ == PayloadOneofCase.DropItem) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(DropItem);
      }
      if (payloadCase_ == PayloadOneofCase.Entities) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(Entities);
      }
      if (payloadCase_ == PayloadOneofCase.OpenChest) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(OpenChest);
      }
      // The tag width depends only on the field number, not on the payload type. Two payloads with
      // bodies of equal size cost the same here.
      if (payloadCase_ == PayloadOneofCase.DonateTribute) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(DonateTribute);
      }
      if (payloadCase_ == PayloadOneofCase.PlayerStates) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(PlayerStates);
      }
      if (payloadCase_ == PayloadOneofCase.ThrowItem) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(ThrowItem);
      }
      if (payloadCase_ == PayloadOneofCase.ItemImpact) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(ItemImpact);
      }
      if (payloadCase_ == PayloadOneofCase.FunctionalCartRequest) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(FunctionalCartRequest);
      }
      if (payloadCase_ == PayloadOneofCase.DepositCart) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(DepositCart);
      }
      if (payloadCase_ == PayloadOneofCase.TakeOutput) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(TakeOutput);
      }
      if (payloadCase_ == PayloadOneofCase.CartsState) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(CartsState);
      }
      if (payloadCase_ == PayloadOneofCase.StageReady) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(StageReady);
      }
      if (payloadCase_ == PayloadOneofCase.StageState) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(StageState);
      }
      if (payloadCase_ == PayloadOneofCase.RetryStage) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(RetryStage);
      }
      if (payloadCase_ == PayloadOneofCase.CarriagePose) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(CarriagePose);
      }
      if (payloadCase_ == PayloadOneofCase.ExecutionPlayed) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(ExecutionPlayed);
      }
      if (payloadCase_ == PayloadOneofCase.RevivalState) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(RevivalState);
      }
      if (payloadCase_ == PayloadOneofCase.CorpseCarry) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(CorpseCarry);
      }
      if (payloadCase_ == PayloadOneofCase.PlaceBody) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(PlaceBody);
      }
      if (payloadCase_ == PayloadOneofCase.RemoveBody) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(RemoveBody);
      }
      if (payloadCase_ == PayloadOneofCase.PurchaseUpgrade) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(PurchaseUpgrade);
      }
      if (payloadCase_ == PayloadOneofCase.RefundUpgrade) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(RefundUpgrade);
      }
      if (payloadCase_ == PayloadOneofCase.UpgradesState) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(UpgradesState);
      }
      if (payloadCase_ == PayloadOneofCase.MaintenanceState) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(MaintenanceState);
      }
      if (payloadCase_ == PayloadOneofCase.MaintenanceReady) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(MaintenanceReady);
      }
      if (payloadCase_ == PayloadOneofCase.ReturnToRoom) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(ReturnToRoom);
      }
      if (payloadCase_ == PayloadOneofCase.RunStats) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(RunStats);
      }
      if (payloadCase_ == PayloadOneofCase.SoloBotState) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(SoloBotState);
      }
      if (payloadCase_ == PayloadOneofCase.VoiceSignalRequest) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(VoiceSignalRequest);
      }
      if (payloadCase_ == PayloadOneofCase.VoiceSignalMessage) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(VoiceSignalMessage);
      }
      if (payloadCase_ == PayloadOneofCase.RunState) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(RunState);
      }
      if (payloadCase_ == PayloadOneofCase.SetRoomSettings) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(SetRoomSettings);
      }
      if (payloadCase_ == PayloadOneofCase.CombatState) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(CombatState);
      }
      if (payloadCase_ == PayloadOneofCase.AttackRequest) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AttackRequest);
      }
      if (payloadCase_ == PayloadOneofCase.CombatEvent) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(CombatEvent);
      }
      if (payloadCase_ == PayloadOneofCase.BanditSpawn) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(BanditSpawn);
      }
      if (payloadCase_ == PayloadOneofCase.EffectsState) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(EffectsState);
      }
      if (payloadCase_ == PayloadOneofCase.TeamUpgradesState) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(TeamUpgradesState);
      }
      if (payloadCase_ == PayloadOneofCase.TeamUpgradeRequest) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(TeamUpgradeRequest);
      }
      if (payloadCase_ == PayloadOneofCase.TradeResult) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(TradeResult);
      }
      if (payloadCase_ == PayloadOneofCase.TributeResolved) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(TributeResolved);
      }
      if (payloadCase_ == PayloadOneofCase.ChestPayout) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(ChestPayout);
      }
      if (payloadCase_ == PayloadOneofCase.BombsState) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(BombsState);
      }
      if (payloadCase_ == PayloadOneofCase.CartActionResult) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(CartActionResult);
      }
      if (payloadCase_ == PayloadOneofCase.CartActionRequest) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(CartActionRequest);
      }
      if (payloadCase_ == PayloadOneofCase.PardonRequest) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(PardonRequest);
      }
      if (payloadCase_ == PayloadOneofCase.PardonState) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(PardonState);
      }
      if (payloadCase_ == PayloadOneofCase.PardonResult) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(PardonResult);
      }
      if (payloadCase_ == PayloadOneofCase.BombExploded) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(BombExploded);
      }
      if (payloadCase_ == PayloadOneofCase.BanditNotice) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(BanditNotice);
      }
      if (payloadCase_ == PayloadOneofCase.BombActionRequest) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(BombActionRequest);
      }
      if (payloadCase_ == PayloadOneofCase.ChallengeChunkReady) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(ChallengeChunkReady);
      }
      if (payloadCase_ == PayloadOneofCase.ChallengeProgress) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(ChallengeProgress);
      }
      if (payloadCase_ == PayloadOneofCase.ArrowFired) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(ArrowFired);
      }
      if (payloadCase_ == PayloadOneofCase.ArrowEnded) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(ArrowEnded);
      }
      if (payloadCase_ == PayloadOneofCase.InstantHarvest) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(InstantHarvest);
      }
      if (payloadCase_ == PayloadOneofCase.SprintChargeState) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(SprintChargeState);
      }
      if (payloadCase_ == PayloadOneofCase.SprintChargeReport) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(SprintChargeReport);
      }
      if (payloadCase_ == PayloadOneofCase.KingMoodEffects) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(KingMoodEffects);
      }
      if (payloadCase_ == PayloadOneofCase.PlayerPositionCorrection) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(PlayerPositionCorrection);
      }
      if (payloadCase_ == PayloadOneofCase.VoiceIceConfig) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(VoiceIceConfig);
      }
      if (payloadCase_ == PayloadOneofCase.QaCapabilitiesRequest) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(QaCapabilitiesRequest);
      }
      if (payloadCase_ == PayloadOneofCase.QaCapabilities) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(QaCapabilities);
      }
      if (payloadCase_ == PayloadOneofCase.QaDeparturePlan) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(QaDeparturePlan);
      }
      if (payloadCase_ == PayloadOneofCase.QaCommand) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(QaCommand);
      }
      if (payloadCase_ == PayloadOneofCase.QaResult) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(QaResult);
      }
      if (payloadCase_ == PayloadOneofCase.QaJoinRequest) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(QaJoinRequest);
      }
      if (payloadCase_ == PayloadOneofCase.QaSessionState) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(QaSessionState);
      }
      if (payloadCase_ == PayloadOneofCase.QaReady) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(QaReady);
      }
      // This is the last oneof case. A new payload case needs its own branch with the tag width
      // that matches its field number, or its bytes would be missing from the total.
      if (payloadCase_ == PayloadOneofCase.QaClockFrame) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(QaClockFrame);
      }
      // _unknownFields holds fields read during parsing that this message type does not define. It
      // may be null, so it is checked first. Counting it keeps a parse-then-reserialize round trip
      // from losing those bytes.
      if (_unknownFields != null) {
        // UnknownFieldSet.CalculateSize already includes each unknown field's own tag and any
        // length prefix, so no tag cost is added here.
        size += _unknownFields.CalculateSize();
      }
      // The total must equal the bytes written for the same state. If it does not, a nested
      // envelope gets a wrong length prefix, and a reader consumes too few or too many bytes for
      // it.
      return size;
    }
  }

}

#endregion Designer generated code

/*
 * Supplies hashing, text display and binary writing for the Envelope protobuf message through
 * Google.Protobuf. Envelope carries three scalar header fields (Seq, Reliable and QaClockEpoch)
 * plus one payload chosen by payloadCase_. GetHashCode folds the non-default header fields, the
 * active payload, the case number and any kept unknown fields into one int with XOR. ToString
 * hands the message to the library's JSON diagnostic formatter. WriteTo passes the message to the
 * output stream's raw-message writer, which relies on the IBufferMessage interface declared on the
 * class.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace CallaDex.Network.Proto {

  #region Messages
  public sealed partial class Envelope : pb::IMessage<Envelope>
  , pb::IBufferMessage {

    /// <summary>
    /// The debugger attribute makes debuggers step over this method, and the GeneratedCode
    /// attribute marks it as protoc output, so edits to the class are best made in its schema and
    /// regenerated.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // The hash starts at 1 and each part is folded in with XOR, so the order of the steps does
      // not change the result. For example, Seq 5 with Reliable true gives 1 ^ 5 = 4, then 4 ^ 1 =
      // 5, because a true bool hashes to 1.
      int hash = 1;
      // A field at its default value is skipped, so it leaves the hash unchanged. A message with
      // Seq 0 hashes the same as one where Seq was never assigned.
      if (Seq != 0) hash ^= Seq.GetHashCode();
      // Reliable is folded in only when it is true. A false value adds nothing, in the same way as
      // a zero Seq.
      if (Reliable != false) hash ^= Reliable.GetHashCode();
      // QaClockEpoch is an unsigned 64-bit value compared against 0UL. It contributes only when it
      // is non-zero, and its own GetHashCode reduces the 64 bits to an int.
      if (QaClockEpoch != 0UL) hash ^= QaClockEpoch.GetHashCode();
      // Only the branch whose case equals payloadCase_ runs, so exactly one payload at most
      // reaches the hash. A payload set earlier and then replaced by another case adds nothing.
      // Any new oneof member needs its own line here, or envelopes that differ only in that
      // payload would hash the same.
      if (payloadCase_ == PayloadOneofCase.ClientHello) hash ^= ClientHello.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.ServerWelcome) hash ^= ServerWelcome.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.Reject) hash ^= Reject.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.Disconnect) hash ^= Disconnect.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.Ping) hash ^= Ping.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.Pong) hash ^= Pong.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.RoomSnapshot) hash ^= RoomSnapshot.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.SetReady) hash ^= SetReady.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.SetCharacter) hash ^= SetCharacter.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.StepCharacter) hash ^= StepCharacter.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.StartParade) hash ^= StartParade.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.DepartureState) hash ^= DepartureState.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.SetDisplayName) hash ^= SetDisplayName.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.SetMicrophone) hash ^= SetMicrophone.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.ShopRequest) hash ^= ShopRequest.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.ShopState) hash ^= ShopState.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.ShopResult) hash ^= ShopResult.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.ChatRequest) hash ^= ChatRequest.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.ChatMessage) hash ^= ChatMessage.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.TeamSignalRequest) hash ^= TeamSignalRequest.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.TeamSignalMessage) hash ^= TeamSignalMessage.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.KickMember) hash ^= KickMember.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.LoadScene) hash ^= LoadScene.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.SceneReady) hash ^= SceneReady.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.SceneFailed) hash ^= SceneFailed.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.PlayerTransform) hash ^= PlayerTransform.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.PlayerTransforms) hash ^= PlayerTransforms.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.PlaceRoad) hash ^= PlaceRoad.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.RemoveRoad) hash ^= RemoveRoad.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.BuildBridge) hash ^= BuildBridge.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.RoadCells) hash ^= RoadCells.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.GatherHit) hash ^= GatherHit.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.ResourceNodes) hash ^= ResourceNodes.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.PickupItem) hash ^= PickupItem.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.DropItem) hash ^= DropItem.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.Entities) hash ^= Entities.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.OpenChest) hash ^= OpenChest.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.DonateTribute) hash ^= DonateTribute.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.PlayerStates) hash ^= PlayerStates.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.ThrowItem) hash ^= ThrowItem.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.ItemImpact) hash ^= ItemImpact.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.FunctionalCartRequest) hash ^= FunctionalCartRequest.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.DepositCart) hash ^= DepositCart.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.TakeOutput) hash ^= TakeOutput.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.CartsState) hash ^= CartsState.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.StageReady) hash ^= StageReady.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.StageState) hash ^= StageState.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.RetryStage) hash ^= RetryStage.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.CarriagePose) hash ^= CarriagePose.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.ExecutionPlayed) hash ^= ExecutionPlayed.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.RevivalState) hash ^= RevivalState.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.CorpseCarry) hash ^= CorpseCarry.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.PlaceBody) hash ^= PlaceBody.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.RemoveBody) hash ^= RemoveBody.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.PurchaseUpgrade) hash ^= PurchaseUpgrade.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.RefundUpgrade) hash ^= RefundUpgrade.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.UpgradesState) hash ^= UpgradesState.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.MaintenanceState) hash ^= MaintenanceState.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.MaintenanceReady) hash ^= MaintenanceReady.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.ReturnToRoom) hash ^= ReturnToRoom.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.RunStats) hash ^= RunStats.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.SoloBotState) hash ^= SoloBotState.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.VoiceSignalRequest) hash ^= VoiceSignalRequest.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.VoiceSignalMessage) hash ^= VoiceSignalMessage.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.RunState) hash ^= RunState.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.SetRoomSettings) hash ^= SetRoomSettings.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.CombatState) hash ^= CombatState.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.AttackRequest) hash ^= AttackRequest.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.CombatEvent) hash ^= CombatEvent.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.BanditSpawn) hash ^= BanditSpawn.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.EffectsState) hash ^= EffectsState.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.TeamUpgradesState) hash ^= TeamUpgradesState.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.TeamUpgradeRequest) hash ^= TeamUpgradeRequest.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.TradeResult) hash ^= TradeResult.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.TributeResolved) hash ^= TributeResolved.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.ChestPayout) hash ^= ChestPayout.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.BombsState) hash ^= BombsState.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.CartActionResult) hash ^= CartActionResult.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.CartActionRequest) hash ^= CartActionRequest.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.PardonRequest) hash ^= PardonRequest.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.PardonState) hash ^= PardonState.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.PardonResult) hash ^= PardonResult.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.BombExploded) hash ^= BombExploded.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.BanditNotice) hash ^= BanditNotice.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.BombActionRequest) hash ^= BombActionRequest.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.ChallengeChunkReady) hash ^= ChallengeChunkReady.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.ChallengeProgress) hash ^= ChallengeProgress.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.ArrowFired) hash ^= ArrowFired.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.ArrowEnded) hash ^= ArrowEnded.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.InstantHarvest) hash ^= InstantHarvest.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.SprintChargeState) hash ^= SprintChargeState.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.SprintChargeReport) hash ^= SprintChargeReport.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.KingMoodEffects) hash ^= KingMoodEffects.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.PlayerPositionCorrection) hash ^= PlayerPositionCorrection.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.VoiceIceConfig) hash ^= VoiceIceConfig.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.QaCapabilitiesRequest) hash ^= QaCapabilitiesRequest.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.QaCapabilities) hash ^= QaCapabilities.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.QaDeparturePlan) hash ^= QaDeparturePlan.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.QaCommand) hash ^= QaCommand.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.QaResult) hash ^= QaResult.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.QaJoinRequest) hash ^= QaJoinRequest.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.QaSessionState) hash ^= QaSessionState.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.QaReady) hash ^= QaReady.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.QaClockFrame) hash ^= QaClockFrame.GetHashCode();
      // Folding in the case number keeps two envelopes apart when their payloads hash equally but
      // sit in different cases, such as two empty messages of different types. With no payload
      // set, only this number is added.
      hash ^= (int) payloadCase_;
      // _unknownFields holds fields that were read but are not in the schema. The field is null
      // when none were kept, and in that case it is skipped so the hash is unchanged.
      if (_unknownFields != null) {
        // Unknown fields are part of the hash, so two envelopes with equal known fields but
        // different unknown data can hash differently.
        hash ^= _unknownFields.GetHashCode();
      }
      // Two envelopes that hash equally are not necessarily equal, because XOR can cancel. For
      // example, Seq 1 with Reliable true gives 1 ^ 1 ^ 1 = 1, which equals the starting value of
      // an empty header.
      return hash;
    }

    /// <summary>
    /// The same debugger and generator attributes apply, so the debugger steps over this formatting
    /// call.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      // ToDiagnosticString renders the message as JSON text for logs and debugging. It uses
      // whichever oneof member is set, so the text shows one payload at most next to the header
      // fields.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    /// <summary>
    /// Serialises the envelope into a caller-owned CodedOutputStream. The caller creates the
    /// stream, flushes it and disposes of it, because this method only writes into it.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // WriteRawMessage writes the message's fields without a length prefix in front. A reader
      // must therefore know where the envelope ends, for example by framing it itself. Writing
      // goes through the IBufferMessage path the class declares.
      output.WriteRawMessage(this);
    }
  }

  #endregion

}

#endregion Designer generated code

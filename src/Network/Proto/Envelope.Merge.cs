/*
 * Merges one Envelope message into another in place, and parses one from an encoded stream, using
 * the Google.Protobuf runtime. The object-based MergeFrom copies the three header scalars only
 * when the source holds a non-default value. It then checks which payload variant the source
 * carries and merges that sub-message into the matching one on the receiver, creating it first if
 * the receiver has none. After that, unknown fields from the source are combined with the
 * receiver's. The stream-based MergeFrom hands the whole parse to CodedInputStream.ReadRawMessage,
 * which fills this same instance. Both overloads change the receiver and return nothing, so a
 * caller that needs the old state must copy it first.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;

namespace CallaDex.Network.Proto {

  public sealed partial class Envelope : pb::IMessage<Envelope> {
    /// <summary>
    /// Lays other over this instance. A scalar is taken from other only where other differs from
    /// the default. The one payload variant other carries is merged into this one, not swapped in,
    /// so values already on the receiver survive unless the source overrides them.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(Envelope other) {
      // A null source counts as an empty message. The method returns before touching anything, so
      // this keeps every field, its payload and its unknown fields unchanged.
      if (other == null) {
        return;
      }
      // In proto3, zero is the default and cannot be told apart from "not set", so it never
      // overwrites. Example: this.Seq is 7; merging a source with Seq 0 leaves 7, and a source
      // with Seq 9 makes it 9. A merge can never reset Seq to zero; only a direct assignment can.
      if (other.Seq != 0) {
        Seq = other.Seq;
      }
      // The same default rule means a merge can only turn Reliable on. If this is false and other
      // is true, the result is true. If this is true and other is false, it stays true.
      if (other.Reliable != false) {
        Reliable = other.Reliable;
      }
      // This unsigned 64-bit field follows the same rule: 0UL in the source is skipped, and any
      // other value replaces the receiver's value whole, with no maximum or sum taken. Example:
      // merging 500 over 1200 gives 500, not 1200 or 1700.
      if (other.QaClockEpoch != 0UL) {
        QaClockEpoch = other.QaClockEpoch;
      }
      // Only the source's active case is checked. When other carries no payload, its case matches
      // none of the labels below, and with no default branch this keeps whatever payload it
      // already had. When other carries a different variant than this, the matching branch writes
      // the new variant through its property.
      switch (other.PayloadCase) {
        case PayloadOneofCase.ClientHello:
          // A null here means the receiver has no instance of this variant to merge into. A fresh,
          // empty ClientHello is assigned so the merge below has a target. With protoc's generated
          // accessors, this also happens when the receiver currently holds a different variant.
          if (ClientHello == null) {
            ClientHello = new global::CallaDex.Network.Proto.ClientHello();
          }
          // Merging instead of assigning keeps any ClientHello fields on the receiver that other
          // leaves at their defaults. A plain assignment of other.ClientHello would share the
          // source's instance between both envelopes and drop those receiver values.
          ClientHello.MergeFrom(other.ClientHello);
          // Each branch ends in a break, so exactly one variant is touched per call. This matches
          // a payload that holds at most one value at a time.
          break;
        case PayloadOneofCase.ServerWelcome:
          if (ServerWelcome == null) {
            ServerWelcome = new global::CallaDex.Network.Proto.ServerWelcome();
          }
          ServerWelcome.MergeFrom(other.ServerWelcome);
          break;
        // The receiver's existing variant object is changed in place, not replaced. Any other
        // holder of a reference to that same Reject object sees the merged values too.
        case PayloadOneofCase.Reject:
          if (Reject == null) {
            Reject = new global::CallaDex.Network.Proto.Reject();
          }
          Reject.MergeFrom(other.Reject);
          break;
        case PayloadOneofCase.Disconnect:
          if (Disconnect == null) {
            Disconnect = new global::CallaDex.Network.Proto.Disconnect();
          }
          Disconnect.MergeFrom(other.Disconnect);
          break;
        // Example of switching variants: this holds a Disconnect and other holds a Ping. Only this
        // branch runs. The receiver's Ping reads null, so a new Ping is created and filled from
        // other's Ping, and the receiver ends up carrying the Ping.
        case PayloadOneofCase.Ping:
          if (Ping == null) {
            Ping = new global::CallaDex.Network.Proto.Ping();
          }
          Ping.MergeFrom(other.Ping);
          break;
        case PayloadOneofCase.Pong:
          if (Pong == null) {
            Pong = new global::CallaDex.Network.Proto.Pong();
          }
          Pong.MergeFrom(other.Pong);
          break;
        // Nested message fields inside the variant are merged by that type's own MergeFrom under
        // the same rules, one level down. If a variant type has repeated fields, the protobuf
        // merge appends other's elements to the receiver's list instead of replacing it. Merging
        // the same snapshot twice can therefore duplicate list entries.
        case PayloadOneofCase.RoomSnapshot:
          if (RoomSnapshot == null) {
            RoomSnapshot = new global::CallaDex.Network.Proto.RoomSnapshot();
          }
          RoomSnapshot.MergeFrom(other.RoomSnapshot);
          break;
        case PayloadOneofCase.SetReady:
          if (SetReady == null) {
            SetReady = new global::CallaDex.Network.Proto.SetReady();
          }
          SetReady.MergeFrom(other.SetReady);
          break;
        case PayloadOneofCase.SetCharacter:
          if (SetCharacter == null) {
            SetCharacter = new global::CallaDex.Network.Proto.SetCharacter();
          }
          SetCharacter.MergeFrom(other.SetCharacter);
          break;
        case PayloadOneofCase.StepCharacter:
          if (StepCharacter == null) {
            StepCharacter = new global::CallaDex.Network.Proto.StepCharacter();
          }
          StepCharacter.MergeFrom(other.StepCharacter);
          break;
        case PayloadOneofCase.StartParade:
          if (StartParade == null) {
            StartParade = new global::CallaDex.Network.Proto.StartParade();
          }
          StartParade.MergeFrom(other.StartParade);
          break;
        case PayloadOneofCase.DepartureState:
          if (DepartureState == null) {
            DepartureState = new global::CallaDex.Network.Proto.DepartureState();
          }
          DepartureState.MergeFrom(other.DepartureState);
          break;
        case PayloadOneofCase.SetDisplayName:
          if (SetDisplayName == null) {
            SetDisplayName = new global::CallaDex.Network.Proto.SetDisplayName();
          }
          SetDisplayName.MergeFrom(other.SetDisplayName);
          break;
        case PayloadOneofCase.SetMicrophone:
          if (SetMicrophone == null) {
            SetMicrophone = new global::CallaDex.Network.Proto.SetMicrophone();
          }
          SetMicrophone.MergeFrom(other.SetMicrophone);
          break;
        // The order of merges decides who wins. Calling MergeFrom(a) and then MergeFrom(b) lets
        // b's non-default scalars override a's. Reversing the two calls reverses the winner for
        // any scalar set in both.
        case PayloadOneofCase.ShopRequest:
          if (ShopRequest == null) {
            ShopRequest = new global::CallaDex.Network.Proto.ShopRequest();
          }
          ShopRequest.MergeFrom(other.ShopRequest);
          break;
        case PayloadOneofCase.ShopState:
          if (ShopState == null) {
            ShopState = new global::CallaDex.Network.Proto.ShopState();
          }
          ShopState.MergeFrom(other.ShopState);
          break;
        case PayloadOneofCase.ShopResult:
          if (ShopResult == null) {
            ShopResult = new global::CallaDex.Network.Proto.ShopResult();
          }
          ShopResult.MergeFrom(other.ShopResult);
          break;
        case PayloadOneofCase.ChatRequest:
          if (ChatRequest == null) {
            ChatRequest = new global::CallaDex.Network.Proto.ChatRequest();
          }
          ChatRequest.MergeFrom(other.ChatRequest);
          break;
        case PayloadOneofCase.ChatMessage:
          if (ChatMessage == null) {
            ChatMessage = new global::CallaDex.Network.Proto.ChatMessage();
          }
          ChatMessage.MergeFrom(other.ChatMessage);
          break;
        case PayloadOneofCase.TeamSignalRequest:
          if (TeamSignalRequest == null) {
            TeamSignalRequest = new global::CallaDex.Network.Proto.TeamSignalRequest();
          }
          TeamSignalRequest.MergeFrom(other.TeamSignalRequest);
          break;
        case PayloadOneofCase.TeamSignalMessage:
          if (TeamSignalMessage == null) {
            TeamSignalMessage = new global::CallaDex.Network.Proto.TeamSignalMessage();
          }
          TeamSignalMessage.MergeFrom(other.TeamSignalMessage);
          break;
        case PayloadOneofCase.KickMember:
          if (KickMember == null) {
            KickMember = new global::CallaDex.Network.Proto.KickMember();
          }
          KickMember.MergeFrom(other.KickMember);
          break;
        case PayloadOneofCase.LoadScene:
          if (LoadScene == null) {
            LoadScene = new global::CallaDex.Network.Proto.LoadScene();
          }
          LoadScene.MergeFrom(other.LoadScene);
          break;
        case PayloadOneofCase.SceneReady:
          if (SceneReady == null) {
            SceneReady = new global::CallaDex.Network.Proto.SceneReady();
          }
          SceneReady.MergeFrom(other.SceneReady);
          break;
        case PayloadOneofCase.SceneFailed:
          if (SceneFailed == null) {
            SceneFailed = new global::CallaDex.Network.Proto.SceneFailed();
          }
          SceneFailed.MergeFrom(other.SceneFailed);
          break;
        // PlayerTransform and the PlayerTransforms case below are separate variants with separate
        // message types. A source holding one of them only ever reaches its own branch and never
        // merges into the other.
        case PayloadOneofCase.PlayerTransform:
          if (PlayerTransform == null) {
            PlayerTransform = new global::CallaDex.Network.Proto.PlayerTransform();
          }
          PlayerTransform.MergeFrom(other.PlayerTransform);
          break;
        case PayloadOneofCase.PlayerTransforms:
          if (PlayerTransforms == null) {
            PlayerTransforms = new global::CallaDex.Network.Proto.PlayerTransforms();
          }
          PlayerTransforms.MergeFrom(other.PlayerTransforms);
          break;
        case PayloadOneofCase.PlaceRoad:
          if (PlaceRoad == null) {
            PlaceRoad = new global::CallaDex.Network.Proto.PlaceRoad();
          }
          PlaceRoad.MergeFrom(other.PlaceRoad);
          break;
        case PayloadOneofCase.RemoveRoad:
          if (RemoveRoad == null) {
            RemoveRoad = new global::CallaDex.Network.Proto.RemoveRoad();
          }
          RemoveRoad.MergeFrom(other.RemoveRoad);
          break;
        case PayloadOneofCase.BuildBridge:
          if (BuildBridge == null) {
            BuildBridge = new global::CallaDex.Network.Proto.BuildBridge();
          }
          BuildBridge.MergeFrom(other.BuildBridge);
          break;
        case PayloadOneofCase.RoadCells:
          if (RoadCells == null) {
            RoadCells = new global::CallaDex.Network.Proto.RoadCells();
          }
          RoadCells.MergeFrom(other.RoadCells);
          break;
        case PayloadOneofCase.GatherHit:
          if (GatherHit == null) {
            GatherHit = new global::CallaDex.Network.Proto.GatherHit();
          }
          GatherHit.MergeFrom(other.GatherHit);
          break;
        case PayloadOneofCase.ResourceNodes:
          if (ResourceNodes == null) {
            ResourceNodes = new global::CallaDex.Network.Proto.ResourceNodes();
          }
          ResourceNodes.MergeFrom(other.ResourceNodes);
          break;
        case PayloadOneofCase.PickupItem:
          if (PickupItem == null) {
            PickupItem = new global::CallaDex.Network.Proto.PickupItem();
          }
          PickupItem.MergeFrom(other.PickupItem);
          break;
        case PayloadOneofCase.DropItem:
          if (DropItem == null) {
            DropItem = new global::CallaDex.Network.Proto.DropItem();
          }
          DropItem.MergeFrom(other.DropItem);
          break;
        case PayloadOneofCase.Entities:
          if (Entities == null) {
            Entities = new global::CallaDex.Network.Proto.Entities();
          }
          Entities.MergeFrom(other.Entities);
          break;
        case PayloadOneofCase.OpenChest:
          if (OpenChest == null) {
            OpenChest = new global::CallaDex.Network.Proto.OpenChest();
          }
          OpenChest.MergeFrom(other.OpenChest);
          break;
        case PayloadOneofCase.DonateTribute:
          if (DonateTribute == null) {
            DonateTribute = new global::CallaDex.Network.Proto.DonateTribute();
          }
          DonateTribute.MergeFrom(other.DonateTribute);
          break;
        case PayloadOneofCase.PlayerStates:
          if (PlayerStates == null) {
            PlayerStates = new global::CallaDex.Network.Proto.PlayerStates();
          }
          PlayerStates.MergeFrom(other.PlayerStates);
          break;
        case PayloadOneofCase.ThrowItem:
          if (ThrowItem == null) {
            ThrowItem = new global::CallaDex.Network.Proto.ThrowItem();
          }
          ThrowItem.MergeFrom(other.ThrowItem);
          break;
        case PayloadOneofCase.ItemImpact:
          if (ItemImpact == null) {
            ItemImpact = new global::CallaDex.Network.Proto.ItemImpact();
          }
          ItemImpact.MergeFrom(other.ItemImpact);
          break;
        case PayloadOneofCase.FunctionalCartRequest:
          if (FunctionalCartRequest == null) {
            FunctionalCartRequest = new global::CallaDex.Network.Proto.FunctionalCartRequest();
          }
          FunctionalCartRequest.MergeFrom(other.FunctionalCartRequest);
          break;
        case PayloadOneofCase.DepositCart:
          if (DepositCart == null) {
            DepositCart = new global::CallaDex.Network.Proto.DepositCart();
          }
          DepositCart.MergeFrom(other.DepositCart);
          break;
        case PayloadOneofCase.TakeOutput:
          if (TakeOutput == null) {
            TakeOutput = new global::CallaDex.Network.Proto.TakeOutput();
          }
          TakeOutput.MergeFrom(other.TakeOutput);
          break;
        case PayloadOneofCase.CartsState:
          if (CartsState == null) {
            CartsState = new global::CallaDex.Network.Proto.CartsState();
          }
          CartsState.MergeFrom(other.CartsState);
          break;
        case PayloadOneofCase.StageReady:
          if (StageReady == null) {
            StageReady = new global::CallaDex.Network.Proto.StageReady();
          }
          StageReady.MergeFrom(other.StageReady);
          break;
        case PayloadOneofCase.StageState:
          if (StageState == null) {
            StageState = new global::CallaDex.Network.Proto.StageState();
          }
          StageState.MergeFrom(other.StageState);
          break;
        case PayloadOneofCase.RetryStage:
          if (RetryStage == null) {
            RetryStage = new global::CallaDex.Network.Proto.RetryStage();
          }
          RetryStage.MergeFrom(other.RetryStage);
          break;
        case PayloadOneofCase.CarriagePose:
          if (CarriagePose == null) {
            CarriagePose = new global::CallaDex.Network.Proto.CarriagePose();
          }
          CarriagePose.MergeFrom(other.CarriagePose);
          break;
        case PayloadOneofCase.ExecutionPlayed:
          if (ExecutionPlayed == null) {
            ExecutionPlayed = new global::CallaDex.Network.Proto.ExecutionPlayed();
          }
          ExecutionPlayed.MergeFrom(other.ExecutionPlayed);
          break;
        case PayloadOneofCase.RevivalState:
          if (RevivalState == null) {
            RevivalState = new global::CallaDex.Network.Proto.RevivalState();
          }
          RevivalState.MergeFrom(other.RevivalState);
          break;
        case PayloadOneofCase.CorpseCarry:
          if (CorpseCarry == null) {
            CorpseCarry = new global::CallaDex.Network.Proto.CorpseCarry();
          }
          CorpseCarry.MergeFrom(other.CorpseCarry);
          break;
        case PayloadOneofCase.PlaceBody:
          if (PlaceBody == null) {
            PlaceBody = new global::CallaDex.Network.Proto.PlaceBody();
          }
          PlaceBody.MergeFrom(other.PlaceBody);
          break;
        case PayloadOneofCase.RemoveBody:
          if (RemoveBody == null) {
            RemoveBody = new global::CallaDex.Network.Proto.RemoveBody();
          }
          RemoveBody.MergeFrom(other.RemoveBody);
          break;
        case PayloadOneofCase.PurchaseUpgrade:
          if (PurchaseUpgrade == null) {
            PurchaseUpgrade = new global::CallaDex.Network.Proto.PurchaseUpgrade();
          }
          PurchaseUpgrade.MergeFrom(other.PurchaseUpgrade);
          break;
        case PayloadOneofCase.RefundUpgrade:
          if (RefundUpgrade == null) {
            RefundUpgrade = new global::CallaDex.Network.Proto.RefundUpgrade();
          }
          RefundUpgrade.MergeFrom(other.RefundUpgrade);
          break;
        case PayloadOneofCase.UpgradesState:
          if (UpgradesState == null) {
            UpgradesState = new global::CallaDex.Network.Proto.UpgradesState();
          }
          UpgradesState.MergeFrom(other.UpgradesState);
          break;
        case PayloadOneofCase.MaintenanceState:
          if (MaintenanceState == null) {
            MaintenanceState = new global::CallaDex.Network.Proto.MaintenanceState();
          }
          MaintenanceState.MergeFrom(other.MaintenanceState);
          break;
        case PayloadOneofCase.MaintenanceReady:
          if (MaintenanceReady == null) {
            MaintenanceReady = new global::CallaDex.Network.Proto.MaintenanceReady();
          }
          MaintenanceReady.MergeFrom(other.MaintenanceReady);
          break;
        case PayloadOneofCase.ReturnToRoom:
          if (ReturnToRoom == null) {
            ReturnToRoom = new global::CallaDex.Network.Proto.ReturnToRoom();
          }
          ReturnToRoom.MergeFrom(other.ReturnToRoom);
          break;
        case PayloadOneofCase.RunStats:
          if (RunStats == null) {
            RunStats = new global::CallaDex.Network.Proto.RunStats();
          }
          RunStats.MergeFrom(other.RunStats);
          break;
        case PayloadOneofCase.SoloBotState:
          if (SoloBotState == null) {
            SoloBotState = new global::CallaDex.Network.Proto.SoloBotState();
          }
          SoloBotState.MergeFrom(other.SoloBotState);
          break;
        case PayloadOneofCase.VoiceSignalRequest:
          if (VoiceSignalRequest == null) {
            VoiceSignalRequest = new global::CallaDex.Network.Proto.VoiceSignalRequest();
          }
          VoiceSignalRequest.MergeFrom(other.VoiceSignalRequest);
          break;
        case PayloadOneofCase.VoiceSignalMessage:
          if (VoiceSignalMessage == null) {
            VoiceSignalMessage = new global::CallaDex.Network.Proto.VoiceSignalMessage();
          }
          VoiceSignalMessage.MergeFrom(other.VoiceSignalMessage);
          break;
        // Worked example over several merges. Start from an empty Envelope, merge A (Seq 3,
        // RunState payload), then merge B (Seq 0, RunState payload). Seq stays 3 because B's zero
        // is skipped, while the RunState now combines A's and B's fields, with B's non-default
        // scalars on top.
        case PayloadOneofCase.RunState:
          if (RunState == null) {
            RunState = new global::CallaDex.Network.Proto.RunState();
          }
          RunState.MergeFrom(other.RunState);
          break;
        case PayloadOneofCase.SetRoomSettings:
          if (SetRoomSettings == null) {
            SetRoomSettings = new global::CallaDex.Network.Proto.SetRoomSettings();
          }
          SetRoomSettings.MergeFrom(other.SetRoomSettings);
          break;
        case PayloadOneofCase.CombatState:
          if (CombatState == null) {
            CombatState = new global::CallaDex.Network.Proto.CombatState();
          }
          CombatState.MergeFrom(other.CombatState);
          break;
        case PayloadOneofCase.AttackRequest:
          if (AttackRequest == null) {
            AttackRequest = new global::CallaDex.Network.Proto.AttackRequest();
          }
          AttackRequest.MergeFrom(other.AttackRequest);
          break;
        case PayloadOneofCase.CombatEvent:
          if (CombatEvent == null) {
            CombatEvent = new global::CallaDex.Network.Proto.CombatEvent();
          }
          CombatEvent.MergeFrom(other.CombatEvent);
          break;
        case PayloadOneofCase.BanditSpawn:
          if (BanditSpawn == null) {
            BanditSpawn = new global::CallaDex.Network.Proto.BanditSpawn();
          }
          BanditSpawn.MergeFrom(other.BanditSpawn);
          break;
        // The EffectsState type also backs the KingMoodEffects case further down. Each case keeps
        // its own slot, so the two never merge into each other.
        case PayloadOneofCase.EffectsState:
          if (EffectsState == null) {
            EffectsState = new global::CallaDex.Network.Proto.EffectsState();
          }
          EffectsState.MergeFrom(other.EffectsState);
          break;
        case PayloadOneofCase.TeamUpgradesState:
          if (TeamUpgradesState == null) {
            TeamUpgradesState = new global::CallaDex.Network.Proto.TeamUpgradesState();
          }
          TeamUpgradesState.MergeFrom(other.TeamUpgradesState);
          break;
        case PayloadOneofCase.TeamUpgradeRequest:
          if (TeamUpgradeRequest == null) {
            TeamUpgradeRequest = new global::CallaDex.Network.Proto.TeamUpgradeRequest();
          }
          TeamUpgradeRequest.MergeFrom(other.TeamUpgradeRequest);
          break;
        case PayloadOneofCase.TradeResult:
          if (TradeResult == null) {
            TradeResult = new global::CallaDex.Network.Proto.TradeResult();
          }
          TradeResult.MergeFrom(other.TradeResult);
          break;
        case PayloadOneofCase.TributeResolved:
          if (TributeResolved == null) {
            TributeResolved = new global::CallaDex.Network.Proto.TributeResolved();
          }
          TributeResolved.MergeFrom(other.TributeResolved);
          break;
        case PayloadOneofCase.ChestPayout:
          if (ChestPayout == null) {
            ChestPayout = new global::CallaDex.Network.Proto.ChestPayout();
          }
          ChestPayout.MergeFrom(other.ChestPayout);
          break;
        case PayloadOneofCase.BombsState:
          if (BombsState == null) {
            BombsState = new global::CallaDex.Network.Proto.BombsState();
          }
          BombsState.MergeFrom(other.BombsState);
          break;
        case PayloadOneofCase.CartActionResult:
          if (CartActionResult == null) {
            CartActionResult = new global::CallaDex.Network.Proto.CartActionResult();
          }
          CartActionResult.MergeFrom(other.CartActionResult);
          break;
        case PayloadOneofCase.CartActionRequest:
          if (CartActionRequest == null) {
            CartActionRequest = new global::CallaDex.Network.Proto.CartActionRequest();
          }
          CartActionRequest.MergeFrom(other.CartActionRequest);
          break;
        case PayloadOneofCase.PardonRequest:
          if (PardonRequest == null) {
            PardonRequest = new global::CallaDex.Network.Proto.PardonRequest();
          }
          PardonRequest.MergeFrom(other.PardonRequest);
          break;
        // A source variant that is set but empty still selects its branch. The receiver then gets
        // an empty instance of that variant, and its active payload switches even though no field
        // value changes.
        case PayloadOneofCase.PardonState:
          if (PardonState == null) {
            PardonState = new global::CallaDex.Network.Proto.PardonState();
          }
          PardonState.MergeFrom(other.PardonState);
          break;
        case PayloadOneofCase.PardonResult:
          if (PardonResult == null) {
            PardonResult = new global::CallaDex.Network.Proto.PardonResult();
          }
          PardonResult.MergeFrom(other.PardonResult);
          break;
        case PayloadOneofCase.BombExploded:
          if (BombExploded == null) {
            BombExploded = new global::CallaDex.Network.Proto.BombExploded();
          }
          BombExploded.MergeFrom(other.BombExploded);
          break;
        case PayloadOneofCase.BanditNotice:
          if (BanditNotice == null) {
            BanditNotice = new global::CallaDex.Network.Proto.BanditNotice();
          }
          BanditNotice.MergeFrom(other.BanditNotice);
          break;
        case PayloadOneofCase.BombActionRequest:
          if (BombActionRequest == null) {
            BombActionRequest = new global::CallaDex.Network.Proto.BombActionRequest();
          }
          BombActionRequest.MergeFrom(other.BombActionRequest);
          break;
        case PayloadOneofCase.ChallengeChunkReady:
          if (ChallengeChunkReady == null) {
            ChallengeChunkReady = new global::CallaDex.Network.Proto.ChallengeChunkReady();
          }
          ChallengeChunkReady.MergeFrom(other.ChallengeChunkReady);
          break;
        case PayloadOneofCase.ChallengeProgress:
          if (ChallengeProgress == null) {
            ChallengeProgress = new global::CallaDex.Network.Proto.ChallengeProgress();
          }
          ChallengeProgress.MergeFrom(other.ChallengeProgress);
          break;
        case PayloadOneofCase.ArrowFired:
          if (ArrowFired == null) {
            ArrowFired = new global::CallaDex.Network.Proto.ArrowFired();
          }
          ArrowFired.MergeFrom(other.ArrowFired);
          break;
        case PayloadOneofCase.ArrowEnded:
          if (ArrowEnded == null) {
            ArrowEnded = new global::CallaDex.Network.Proto.ArrowEnded();
          }
          ArrowEnded.MergeFrom(other.ArrowEnded);
          break;
        case PayloadOneofCase.InstantHarvest:
          if (InstantHarvest == null) {
            InstantHarvest = new global::CallaDex.Network.Proto.InstantHarvest();
          }
          InstantHarvest.MergeFrom(other.InstantHarvest);
          break;
        case PayloadOneofCase.SprintChargeState:
          if (SprintChargeState == null) {
            SprintChargeState = new global::CallaDex.Network.Proto.SprintChargeState();
          }
          SprintChargeState.MergeFrom(other.SprintChargeState);
          break;
        case PayloadOneofCase.SprintChargeReport:
          if (SprintChargeReport == null) {
            SprintChargeReport = new global::CallaDex.Network.Proto.SprintChargeReport();
          }
          SprintChargeReport.MergeFrom(other.SprintChargeReport);
          break;
        case PayloadOneofCase.KingMoodEffects:
          if (KingMoodEffects == null) {
            // This variant is created as an EffectsState, the same message type the EffectsState
            // case uses. The case value, not the runtime type, decides which property is filled. A
            // source whose case is EffectsState never lands here, even though the object type is
            // the same.
            KingMoodEffects = new global::CallaDex.Network.Proto.EffectsState();
          }
          KingMoodEffects.MergeFrom(other.KingMoodEffects);
          break;
        case PayloadOneofCase.PlayerPositionCorrection:
          if (PlayerPositionCorrection == null) {
            PlayerPositionCorrection = new global::CallaDex.Network.Proto.PlayerPositionCorrection();
          }
          PlayerPositionCorrection.MergeFrom(other.PlayerPositionCorrection);
          break;
        case PayloadOneofCase.VoiceIceConfig:
          if (VoiceIceConfig == null) {
            VoiceIceConfig = new global::CallaDex.Network.Proto.VoiceIceConfig();
          }
          VoiceIceConfig.MergeFrom(other.VoiceIceConfig);
          break;
        case PayloadOneofCase.QaCapabilitiesRequest:
          if (QaCapabilitiesRequest == null) {
            QaCapabilitiesRequest = new global::CallaDex.Network.Proto.QaCapabilitiesRequest();
          }
          QaCapabilitiesRequest.MergeFrom(other.QaCapabilitiesRequest);
          break;
        case PayloadOneofCase.QaCapabilities:
          if (QaCapabilities == null) {
            QaCapabilities = new global::CallaDex.Network.Proto.QaCapabilities();
          }
          QaCapabilities.MergeFrom(other.QaCapabilities);
          break;
        case PayloadOneofCase.QaDeparturePlan:
          if (QaDeparturePlan == null) {
            QaDeparturePlan = new global::CallaDex.Network.Proto.QaDeparturePlan();
          }
          QaDeparturePlan.MergeFrom(other.QaDeparturePlan);
          break;
        case PayloadOneofCase.QaCommand:
          if (QaCommand == null) {
            QaCommand = new global::CallaDex.Network.Proto.QaCommand();
          }
          QaCommand.MergeFrom(other.QaCommand);
          break;
        case PayloadOneofCase.QaResult:
          if (QaResult == null) {
            QaResult = new global::CallaDex.Network.Proto.QaResult();
          }
          QaResult.MergeFrom(other.QaResult);
          break;
        case PayloadOneofCase.QaJoinRequest:
          if (QaJoinRequest == null) {
            QaJoinRequest = new global::CallaDex.Network.Proto.QaJoinRequest();
          }
          QaJoinRequest.MergeFrom(other.QaJoinRequest);
          break;
        case PayloadOneofCase.QaSessionState:
          if (QaSessionState == null) {
            QaSessionState = new global::CallaDex.Network.Proto.QaSessionState();
          }
          QaSessionState.MergeFrom(other.QaSessionState);
          break;
        case PayloadOneofCase.QaReady:
          if (QaReady == null) {
            QaReady = new global::CallaDex.Network.Proto.QaReady();
          }
          QaReady.MergeFrom(other.QaReady);
          break;
        // This is the last branch. Because the switch has no default, any payload variant without
        // its own branch here would be skipped and silently lost by the merge. A new variant
        // therefore needs its own create-and-merge branch.
        case PayloadOneofCase.QaClockFrame:
          if (QaClockFrame == null) {
            QaClockFrame = new global::CallaDex.Network.Proto.QaClockFrame();
          }
          QaClockFrame.MergeFrom(other.QaClockFrame);
          break;
      }

      // This runs after the switch, whatever the payload, so fields the schema does not know about
      // carry over from other. UnknownFieldSet.MergeFrom takes the receiver's set, which may still
      // be null, and returns the combined set. That is why the result is assigned back; without
      // the assignment, the source's unknown fields would be lost.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Reads encoded fields from input directly into this instance. Existing values are not cleared
    /// first. Following protobuf parse rules, scalars read from the stream replace the receiver's,
    /// embedded messages merge, and repeated fields append. Call it on a fresh Envelope to get only
    /// what the stream holds.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // Handing the parse to ReadRawMessage lets the runtime drive the read, including its nesting
      // and size limits. Malformed or truncated input is reported as an exception from this call,
      // and fields read before the failure may already have been written into this instance.
      input.ReadRawMessage(this);
    }
  }

}

#endregion Designer generated code

/*
 * Decodes an Envelope from protobuf wire bytes. It reads one tag at a time from a shared parse
 * context until the reader returns 0, which marks the end of the current message. Three scalar
 * header fields sit beside a single oneof payload. Each payload tag builds a fresh sub-message and
 * folds in the existing one when that same payload kind is already set. The reader then fills it
 * from the length-delimited bytes, and the result is stored as the current payload. Tags the
 * switch does not list are kept in the unknown-field set instead of being dropped.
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
    , pb::IBufferMessage
{
  /// <summary>
  /// The library's buffer-based parse path reaches this explicit IBufferMessage implementation. It
  /// merges into this instance without clearing it first. Scalars already set change only when
  /// their tag appears again, and a payload of the same kind is combined with the incoming one.
  /// Parse errors such as truncated input surface as exceptions from the reader calls. Any fields
  /// assigned before the throw stay assigned, so the message is left partly merged.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
    // Holds the whole decoded tag: the field number shifted left three bits, OR'd with the wire
    // type. For example, 8 is field 1 with wire type 0 (varint), and 82 is field 10 with wire type
    // 2 (length-delimited), since 10 << 3 = 80 and 80 | 2 = 82.
    uint tag;
    // ReadTag returns 0 at the end of the input, or at the byte limit pushed for an enclosing
    // length-delimited message, and that is the only way this loop ends. Tags of 128 and above
    // take two varint bytes on the wire, but ReadTag hands back the decoded number, so the cases
    // compare plain values.
    while ((tag = input.ReadTag()) != 0) {
    // The switch matches the full tag, not just the field number, so a known field arriving with
    // another wire type matches no case. For instance, tag 10 (field 1, wire type 2) goes to
    // default and is not read as Seq.
    switch(tag) {
        default:
          // MergeFieldFrom reads the field according to its wire type, creates the set when
          // _unknownFields is null, and returns the set. Assigning the result back is needed
          // because a new set may have been created. This is where the gaps between case numbers
          // land, such as tag 282 (field 35), along with any other unlisted tag.
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
          break;
        // Field 1, varint (8 = 1 << 3 | 0). A repeated occurrence overwrites the earlier value, so
        // the last Seq on the wire wins.
        case 8: {
          Seq = input.ReadUInt32();
          break;
        }
        // Field 2, varint (16 = 2 << 3 | 0). ReadBool treats any nonzero varint as true, and the
        // last occurrence wins as with Seq.
        case 16: {
          Reliable = input.ReadBool();
          break;
        }
        // Field 3, varint (24 = 3 << 3 | 0), read as unsigned 64-bit with no zigzag decoding.
        // There is no case for fields 4 through 9, so tags such as 34 or 74 fall to default.
        case 24: {
          QaClockEpoch = input.ReadUInt64();
          break;
        }
        // First payload member, field 10 as a length-delimited sub-message (82 = 10 << 3 | 2).
        // Every payload case below repeats the same four steps: build, conditionally merge, read,
        // assign.
        case 82: {
          // A new instance is built even when this payload is already present. The stored payload
          // is therefore replaced by this object, and the previous ClientHello object is only read
          // from, not written to.
          global::CallaDex.Network.Proto.ClientHello subBuilder = new global::CallaDex.Network.Proto.ClientHello();
          // The merge happens only when the oneof currently holds this same kind. If another kind
          // is set, such as Ping, that data is discarded and the new ClientHello starts empty.
          // This follows the protobuf rule for oneofs: of several members in one input the last
          // one wins, while repeated occurrences of the same member merge.
          if (payloadCase_ == PayloadOneofCase.ClientHello) {
            subBuilder.MergeFrom(ClientHello);
          }
          // ReadMessage reads the length prefix, limits the reader to that many bytes and parses
          // them into subBuilder. It throws on a length running past the input, or on nesting
          // deeper than the context's recursion limit. Because the throw comes before the
          // assignment below, the earlier payload stays in place in that case.
          input.ReadMessage(subBuilder);
          // Assigning through the oneof property is what makes this the active payload, so the
          // payloadCase_ test in a later case sees ClientHello.
          ClientHello = subBuilder;
          break;
        }
        // Field 11. Tags 90, 98, 106, 114 and 122 go up in steps of 8, one field number each,
        // covering fields 11 through 15, all length-delimited.
        case 90: {
          global::CallaDex.Network.Proto.ServerWelcome subBuilder = new global::CallaDex.Network.Proto.ServerWelcome();
          if (payloadCase_ == PayloadOneofCase.ServerWelcome) {
            subBuilder.MergeFrom(ServerWelcome);
          }
          input.ReadMessage(subBuilder);
          ServerWelcome = subBuilder;
          break;
        }
        case 98: {
          global::CallaDex.Network.Proto.Reject subBuilder = new global::CallaDex.Network.Proto.Reject();
          if (payloadCase_ == PayloadOneofCase.Reject) {
            subBuilder.MergeFrom(Reject);
          }
          input.ReadMessage(subBuilder);
          Reject = subBuilder;
          break;
        }
        case 106: {
          global::CallaDex.Network.Proto.Disconnect subBuilder = new global::CallaDex.Network.Proto.Disconnect();
          if (payloadCase_ == PayloadOneofCase.Disconnect) {
            subBuilder.MergeFrom(Disconnect);
          }
          input.ReadMessage(subBuilder);
          Disconnect = subBuilder;
          break;
        }
        // Trace: tag 114 (Ping) followed by tag 122 (Pong) first stores a Ping. At 122 the case
        // check finds Ping rather than Pong, so the Pong starts empty and replaces it. Two tag-114
        // entries would instead end with one Ping merged from both.
        case 114: {
          global::CallaDex.Network.Proto.Ping subBuilder = new global::CallaDex.Network.Proto.Ping();
          if (payloadCase_ == PayloadOneofCase.Ping) {
            subBuilder.MergeFrom(Ping);
          }
          input.ReadMessage(subBuilder);
          Ping = subBuilder;
          break;
        }
        case 122: {
          global::CallaDex.Network.Proto.Pong subBuilder = new global::CallaDex.Network.Proto.Pong();
          if (payloadCase_ == PayloadOneofCase.Pong) {
            subBuilder.MergeFrom(Pong);
          }
          input.ReadMessage(subBuilder);
          Pong = subBuilder;
          break;
        }
        // Field 20 (162 = 20 << 3 | 2). Fields 16 through 19 have no case, so tags 130, 138, 146
        // and 154 are kept as unknown fields. From here the cases run without gaps through field
        // 34 at tag 274.
        case 162: {
          global::CallaDex.Network.Proto.RoomSnapshot subBuilder = new global::CallaDex.Network.Proto.RoomSnapshot();
          if (payloadCase_ == PayloadOneofCase.RoomSnapshot) {
            subBuilder.MergeFrom(RoomSnapshot);
          }
          input.ReadMessage(subBuilder);
          RoomSnapshot = subBuilder;
          break;
        }
        case 170: {
          global::CallaDex.Network.Proto.SetReady subBuilder = new global::CallaDex.Network.Proto.SetReady();
          if (payloadCase_ == PayloadOneofCase.SetReady) {
            subBuilder.MergeFrom(SetReady);
          }
          input.ReadMessage(subBuilder);
          SetReady = subBuilder;
          break;
        }
        case 178: {
          global::CallaDex.Network.Proto.SetCharacter subBuilder = new global::CallaDex.Network.Proto.SetCharacter();
          if (payloadCase_ == PayloadOneofCase.SetCharacter) {
            subBuilder.MergeFrom(SetCharacter);
          }
          input.ReadMessage(subBuilder);
          SetCharacter = subBuilder;
          break;
        }
        case 186: {
          global::CallaDex.Network.Proto.StepCharacter subBuilder = new global::CallaDex.Network.Proto.StepCharacter();
          if (payloadCase_ == PayloadOneofCase.StepCharacter) {
            subBuilder.MergeFrom(StepCharacter);
          }
          input.ReadMessage(subBuilder);
          StepCharacter = subBuilder;
          break;
        }
        case 194: {
          global::CallaDex.Network.Proto.StartParade subBuilder = new global::CallaDex.Network.Proto.StartParade();
          if (payloadCase_ == PayloadOneofCase.StartParade) {
            subBuilder.MergeFrom(StartParade);
          }
          input.ReadMessage(subBuilder);
          StartParade = subBuilder;
          break;
        }
        case 202: {
          global::CallaDex.Network.Proto.DepartureState subBuilder = new global::CallaDex.Network.Proto.DepartureState();
          if (payloadCase_ == PayloadOneofCase.DepartureState) {
            subBuilder.MergeFrom(DepartureState);
          }
          input.ReadMessage(subBuilder);
          DepartureState = subBuilder;
          break;
        }
        case 210: {
          global::CallaDex.Network.Proto.SetDisplayName subBuilder = new global::CallaDex.Network.Proto.SetDisplayName();
          if (payloadCase_ == PayloadOneofCase.SetDisplayName) {
            subBuilder.MergeFrom(SetDisplayName);
          }
          input.ReadMessage(subBuilder);
          SetDisplayName = subBuilder;
          break;
        }
        case 218: {
          global::CallaDex.Network.Proto.SetMicrophone subBuilder = new global::CallaDex.Network.Proto.SetMicrophone();
          if (payloadCase_ == PayloadOneofCase.SetMicrophone) {
            subBuilder.MergeFrom(SetMicrophone);
          }
          input.ReadMessage(subBuilder);
          SetMicrophone = subBuilder;
          break;
        }
        case 226: {
          global::CallaDex.Network.Proto.ShopRequest subBuilder = new global::CallaDex.Network.Proto.ShopRequest();
          if (payloadCase_ == PayloadOneofCase.ShopRequest) {
            subBuilder.MergeFrom(ShopRequest);
          }
          input.ReadMessage(subBuilder);
          ShopRequest = subBuilder;
          break;
        }
        case 234: {
          global::CallaDex.Network.Proto.ShopState subBuilder = new global::CallaDex.Network.Proto.ShopState();
          if (payloadCase_ == PayloadOneofCase.ShopState) {
            subBuilder.MergeFrom(ShopState);
          }
          input.ReadMessage(subBuilder);
          ShopState = subBuilder;
          break;
        }
        case 242: {
          global::CallaDex.Network.Proto.ShopResult subBuilder = new global::CallaDex.Network.Proto.ShopResult();
          if (payloadCase_ == PayloadOneofCase.ShopResult) {
            subBuilder.MergeFrom(ShopResult);
          }
          input.ReadMessage(subBuilder);
          ShopResult = subBuilder;
          break;
        }
        case 250: {
          global::CallaDex.Network.Proto.ChatRequest subBuilder = new global::CallaDex.Network.Proto.ChatRequest();
          if (payloadCase_ == PayloadOneofCase.ChatRequest) {
            subBuilder.MergeFrom(ChatRequest);
          }
          input.ReadMessage(subBuilder);
          ChatRequest = subBuilder;
          break;
        }
        case 258: {
          global::CallaDex.Network.Proto.ChatMessage subBuilder = new global::CallaDex.Network.Proto.ChatMessage();
          if (payloadCase_ == PayloadOneofCase.ChatMessage) {
            subBuilder.MergeFrom(ChatMessage);
          }
          input.ReadMessage(subBuilder);
          ChatMessage = subBuilder;
          break;
        }
        case 266: {
          global::CallaDex.Network.Proto.TeamSignalRequest subBuilder = new global::CallaDex.Network.Proto.TeamSignalRequest();
          if (payloadCase_ == PayloadOneofCase.TeamSignalRequest) {
            subBuilder.MergeFrom(TeamSignalRequest);
          }
          input.ReadMessage(subBuilder);
          TeamSignalRequest = subBuilder;
          break;
        }
        case 274: {
          global::CallaDex.Network.Proto.TeamSignalMessage subBuilder = new global::CallaDex.Network.Proto.TeamSignalMessage();
          if (payloadCase_ == PayloadOneofCase.TeamSignalMessage) {
            subBuilder.MergeFrom(TeamSignalMessage);
          }
          input.ReadMessage(subBuilder);
          TeamSignalMessage = subBuilder;
          break;
        }
        // Field 36 (290 = 36 << 3 | 2). Field 35, tag 282, comes between TeamSignalMessage and
        // this case and has no case of its own.
        case 290: {
          global::CallaDex.Network.Proto.KickMember subBuilder = new global::CallaDex.Network.Proto.KickMember();
          if (payloadCase_ == PayloadOneofCase.KickMember) {
            subBuilder.MergeFrom(KickMember);
          }
          input.ReadMessage(subBuilder);
          KickMember = subBuilder;
          break;
        }
        // Field 40 (322 = 40 << 3 | 2), after a gap of fields 37 through 39 (tags 298, 306, 314).
        // The cases then run without gaps through field 58 at tag 466.
        case 322: {
          global::CallaDex.Network.Proto.LoadScene subBuilder = new global::CallaDex.Network.Proto.LoadScene();
          if (payloadCase_ == PayloadOneofCase.LoadScene) {
            subBuilder.MergeFrom(LoadScene);
          }
          input.ReadMessage(subBuilder);
          LoadScene = subBuilder;
          break;
        }
        case 330: {
          global::CallaDex.Network.Proto.SceneReady subBuilder = new global::CallaDex.Network.Proto.SceneReady();
          if (payloadCase_ == PayloadOneofCase.SceneReady) {
            subBuilder.MergeFrom(SceneReady);
          }
          input.ReadMessage(subBuilder);
          SceneReady = subBuilder;
          break;
        }
        case 338: {
          global::CallaDex.Network.Proto.SceneFailed subBuilder = new global::CallaDex.Network.Proto.SceneFailed();
          if (payloadCase_ == PayloadOneofCase.SceneFailed) {
            subBuilder.MergeFrom(SceneFailed);
          }
          input.ReadMessage(subBuilder);
          SceneFailed = subBuilder;
          break;
        }
        case 346: {
          // PlayerTransform (field 43, tag 346) and PlayerTransforms (field 44, tag 354) are
          // separate oneof members with separate types. Receiving one discards the other, just as
          // any two different payload kinds replace each other.
          global::CallaDex.Network.Proto.PlayerTransform subBuilder = new global::CallaDex.Network.Proto.PlayerTransform();
          if (payloadCase_ == PayloadOneofCase.PlayerTransform) {
            subBuilder.MergeFrom(PlayerTransform);
          }
          input.ReadMessage(subBuilder);
          PlayerTransform = subBuilder;
          break;
        }
        case 354: {
          global::CallaDex.Network.Proto.PlayerTransforms subBuilder = new global::CallaDex.Network.Proto.PlayerTransforms();
          if (payloadCase_ == PayloadOneofCase.PlayerTransforms) {
            subBuilder.MergeFrom(PlayerTransforms);
          }
          input.ReadMessage(subBuilder);
          PlayerTransforms = subBuilder;
          break;
        }
        case 362: {
          global::CallaDex.Network.Proto.PlaceRoad subBuilder = new global::CallaDex.Network.Proto.PlaceRoad();
          if (payloadCase_ == PayloadOneofCase.PlaceRoad) {
            subBuilder.MergeFrom(PlaceRoad);
          }
          input.ReadMessage(subBuilder);
          PlaceRoad = subBuilder;
          break;
        }
        case 370: {
          global::CallaDex.Network.Proto.RemoveRoad subBuilder = new global::CallaDex.Network.Proto.RemoveRoad();
          if (payloadCase_ == PayloadOneofCase.RemoveRoad) {
            subBuilder.MergeFrom(RemoveRoad);
          }
          input.ReadMessage(subBuilder);
          RemoveRoad = subBuilder;
          break;
        }
        case 378: {
          global::CallaDex.Network.Proto.BuildBridge subBuilder = new global::CallaDex.Network.Proto.BuildBridge();
          if (payloadCase_ == PayloadOneofCase.BuildBridge) {
            subBuilder.MergeFrom(BuildBridge);
          }
          input.ReadMessage(subBuilder);
          BuildBridge = subBuilder;
          break;
        }
        case 386: {
          global::CallaDex.Network.Proto.RoadCells subBuilder = new global::CallaDex.Network.Proto.RoadCells();
          if (payloadCase_ == PayloadOneofCase.RoadCells) {
            subBuilder.MergeFrom(RoadCells);
          }
          input.ReadMessage(subBuilder);
          RoadCells = subBuilder;
          break;
        }
        case 394: {
          global::CallaDex.Network.Proto.GatherHit subBuilder = new global::CallaDex.Network.Proto.GatherHit();
          if (payloadCase_ == PayloadOneofCase.GatherHit) {
            subBuilder.MergeFrom(GatherHit);
          }
          input.ReadMessage(subBuilder);
          GatherHit = subBuilder;
          break;
        }
        case 402: {
          global::CallaDex.Network.Proto.ResourceNodes subBuilder = new global::CallaDex.Network.Proto.ResourceNodes();
          if (payloadCase_ == PayloadOneofCase.ResourceNodes) {
            subBuilder.MergeFrom(ResourceNodes);
          }
          input.ReadMessage(subBuilder);
          ResourceNodes = subBuilder;
          break;
        }
        case 410: {
          global::CallaDex.Network.Proto.PickupItem subBuilder = new global::CallaDex.Network.Proto.PickupItem();
          if (payloadCase_ == PayloadOneofCase.PickupItem) {
            subBuilder.MergeFrom(PickupItem);
          }
          input.ReadMessage(subBuilder);
          PickupItem = subBuilder;
          break;
        }
        case 418: {
          global::CallaDex.Network.Proto.DropItem subBuilder = new global::CallaDex.Network.Proto.DropItem();
          if (payloadCase_ == PayloadOneofCase.DropItem) {
            subBuilder.MergeFrom(DropItem);
          }
          input.ReadMessage(subBuilder);
          DropItem = subBuilder;
          break;
        }
        case 426: {
          global::CallaDex.Network.Proto.Entities subBuilder = new global::CallaDex.Network.Proto.Entities();
          if (payloadCase_ == PayloadOneofCase.Entities) {
            subBuilder.MergeFrom(Entities);
          }
          input.ReadMessage(subBuilder);
          Entities = subBuilder;
          break;
        }
        case 434: {
          global::CallaDex.Network.Proto.OpenChest subBuilder = new global::CallaDex.Network.Proto.OpenChest();
          if (payloadCase_ == PayloadOneofCase.OpenChest) {
            subBuilder.MergeFrom(OpenChest);
          }
          input.ReadMessage(subBuilder);
          OpenChest = subBuilder;
          break;
        }
        case 442: {
          global::CallaDex.Network.Proto.DonateTribute subBuilder = new global::CallaDex.Network.Proto.DonateTribute();
          if (payloadCase_ == PayloadOneofCase.DonateTribute) {
            subBuilder.MergeFrom(DonateTribute);
          }
          input.ReadMessage(subBuilder);
          DonateTribute = subBuilder;
          break;
        }
        case 450: {
          global::CallaDex.Network.Proto.PlayerStates subBuilder = new global::CallaDex.Network.Proto.PlayerStates();
          if (payloadCase_ == PayloadOneofCase.PlayerStates) {
            subBuilder.MergeFrom(PlayerStates);
          }
          input.ReadMessage(subBuilder);
          PlayerStates = subBuilder;
          break;
        }
        case 458: {
          global::CallaDex.Network.Proto.ThrowItem subBuilder = new global::CallaDex.Network.Proto.ThrowItem();
          if (payloadCase_ == PayloadOneofCase.ThrowItem) {
            subBuilder.MergeFrom(ThrowItem);
          }
          input.ReadMessage(subBuilder);
          ThrowItem = subBuilder;
          break;
        }
        case 466: {
          global::CallaDex.Network.Proto.ItemImpact subBuilder = new global::CallaDex.Network.Proto.ItemImpact();
          if (payloadCase_ == PayloadOneofCase.ItemImpact) {
            subBuilder.MergeFrom(ItemImpact);
          }
          input.ReadMessage(subBuilder);
          ItemImpact = subBuilder;
          break;
        }
        // Field 60 (482 = 60 << 3 | 2). The case before is field 58 (466), so field 59's tag 474
        // falls to default. Fields 60 through 68 follow without gaps.
        case 482: {
          global::CallaDex.Network.Proto.StageReady subBuilder = new global::CallaDex.Network.Proto.StageReady();
          if (payloadCase_ == PayloadOneofCase.StageReady) {
            subBuilder.MergeFrom(StageReady);
          }
          input.ReadMessage(subBuilder);
          StageReady = subBuilder;
          break;
        }
        case 490: {
          global::CallaDex.Network.Proto.StageState subBuilder = new global::CallaDex.Network.Proto.StageState();
          if (payloadCase_ == PayloadOneofCase.StageState) {
            subBuilder.MergeFrom(StageState);
          }
          input.ReadMessage(subBuilder);
          StageState = subBuilder;
          break;
        }
        case 498: {
          global::CallaDex.Network.Proto.RetryStage subBuilder = new global::CallaDex.Network.Proto.RetryStage();
          if (payloadCase_ == PayloadOneofCase.RetryStage) {
            subBuilder.MergeFrom(RetryStage);
          }
          input.ReadMessage(subBuilder);
          RetryStage = subBuilder;
          break;
        }
        case 506: {
          global::CallaDex.Network.Proto.CarriagePose subBuilder = new global::CallaDex.Network.Proto.CarriagePose();
          if (payloadCase_ == PayloadOneofCase.CarriagePose) {
            subBuilder.MergeFrom(CarriagePose);
          }
          input.ReadMessage(subBuilder);
          CarriagePose = subBuilder;
          break;
        }
        case 514: {
          global::CallaDex.Network.Proto.ExecutionPlayed subBuilder = new global::CallaDex.Network.Proto.ExecutionPlayed();
          if (payloadCase_ == PayloadOneofCase.ExecutionPlayed) {
            subBuilder.MergeFrom(ExecutionPlayed);
          }
          input.ReadMessage(subBuilder);
          ExecutionPlayed = subBuilder;
          break;
        }
        case 522: {
          global::CallaDex.Network.Proto.RevivalState subBuilder = new global::CallaDex.Network.Proto.RevivalState();
          if (payloadCase_ == PayloadOneofCase.RevivalState) {
            subBuilder.MergeFrom(RevivalState);
          }
          input.ReadMessage(subBuilder);
          RevivalState = subBuilder;
          break;
        }
        case 530: {
          global::CallaDex.Network.Proto.CorpseCarry subBuilder = new global::CallaDex.Network.Proto.CorpseCarry();
          if (payloadCase_ == PayloadOneofCase.CorpseCarry) {
            subBuilder.MergeFrom(CorpseCarry);
          }
          input.ReadMessage(subBuilder);
          CorpseCarry = subBuilder;
          break;
        }
        case 538: {
          global::CallaDex.Network.Proto.PlaceBody subBuilder = new global::CallaDex.Network.Proto.PlaceBody();
          if (payloadCase_ == PayloadOneofCase.PlaceBody) {
            subBuilder.MergeFrom(PlaceBody);
          }
          input.ReadMessage(subBuilder);
          PlaceBody = subBuilder;
          break;
        }
        case 546: {
          global::CallaDex.Network.Proto.RemoveBody subBuilder = new global::CallaDex.Network.Proto.RemoveBody();
          if (payloadCase_ == PayloadOneofCase.RemoveBody) {
            subBuilder.MergeFrom(RemoveBody);
          }
          input.ReadMessage(subBuilder);
          RemoveBody = subBuilder;
          break;
        }
        // Field 70 (562 = 70 << 3 | 2). Field 69, tag 554, matches nothing. Fields 70 through 73
        // follow without gaps, ending at FunctionalCartRequest (586).
        case 562: {
          global::CallaDex.Network.Proto.DepositCart subBuilder = new global::CallaDex.Network.Proto.DepositCart();
          if (payloadCase_ == PayloadOneofCase.DepositCart) {
            subBuilder.MergeFrom(DepositCart);
          }
          input.ReadMessage(subBuilder);
          DepositCart = subBuilder;
          break;
        }
        case 570: {
          global::CallaDex.Network.Proto.TakeOutput subBuilder = new global::CallaDex.Network.Proto.TakeOutput();
          if (payloadCase_ == PayloadOneofCase.TakeOutput) {
            subBuilder.MergeFrom(TakeOutput);
          }
          input.ReadMessage(subBuilder);
          TakeOutput = subBuilder;
          break;
        }
        case 578: {
          global::CallaDex.Network.Proto.CartsState subBuilder = new global::CallaDex.Network.Proto.CartsState();
          if (payloadCase_ == PayloadOneofCase.CartsState) {
            subBuilder.MergeFrom(CartsState);
          }
          input.ReadMessage(subBuilder);
          CartsState = subBuilder;
          break;
        }
        case 586: {
          global::CallaDex.Network.Proto.FunctionalCartRequest subBuilder = new global::CallaDex.Network.Proto.FunctionalCartRequest();
          if (payloadCase_ == PayloadOneofCase.FunctionalCartRequest) {
            subBuilder.MergeFrom(FunctionalCartRequest);
          }
          input.ReadMessage(subBuilder);
          FunctionalCartRequest = subBuilder;
          break;
        }
        // Field 80 (642 = 80 << 3 | 2). Fields 74 through 79, tags 594 to 634, have no case.
        // Fields 80 through 86 follow without gaps, ending at RunStats (690).
        case 642: {
          global::CallaDex.Network.Proto.PurchaseUpgrade subBuilder = new global::CallaDex.Network.Proto.PurchaseUpgrade();
          if (payloadCase_ == PayloadOneofCase.PurchaseUpgrade) {
            subBuilder.MergeFrom(PurchaseUpgrade);
          }
          input.ReadMessage(subBuilder);
          PurchaseUpgrade = subBuilder;
          break;
        }
        case 650: {
          global::CallaDex.Network.Proto.RefundUpgrade subBuilder = new global::CallaDex.Network.Proto.RefundUpgrade();
          if (payloadCase_ == PayloadOneofCase.RefundUpgrade) {
            subBuilder.MergeFrom(RefundUpgrade);
          }
          input.ReadMessage(subBuilder);
          RefundUpgrade = subBuilder;
          break;
        }
        case 658: {
          global::CallaDex.Network.Proto.UpgradesState subBuilder = new global::CallaDex.Network.Proto.UpgradesState();
          if (payloadCase_ == PayloadOneofCase.UpgradesState) {
            subBuilder.MergeFrom(UpgradesState);
          }
          input.ReadMessage(subBuilder);
          UpgradesState = subBuilder;
          break;
        }
        case 666: {
          global::CallaDex.Network.Proto.MaintenanceState subBuilder = new global::CallaDex.Network.Proto.MaintenanceState();
          if (payloadCase_ == PayloadOneofCase.MaintenanceState) {
            subBuilder.MergeFrom(MaintenanceState);
          }
          input.ReadMessage(subBuilder);
          MaintenanceState = subBuilder;
          break;
        }
        case 674: {
          global::CallaDex.Network.Proto.MaintenanceReady subBuilder = new global::CallaDex.Network.Proto.MaintenanceReady();
          if (payloadCase_ == PayloadOneofCase.MaintenanceReady) {
            subBuilder.MergeFrom(MaintenanceReady);
          }
          input.ReadMessage(subBuilder);
          MaintenanceReady = subBuilder;
          break;
        }
        case 682: {
          global::CallaDex.Network.Proto.ReturnToRoom subBuilder = new global::CallaDex.Network.Proto.ReturnToRoom();
          if (payloadCase_ == PayloadOneofCase.ReturnToRoom) {
            subBuilder.MergeFrom(ReturnToRoom);
          }
          input.ReadMessage(subBuilder);
          ReturnToRoom = subBuilder;
          break;
        }
        case 690: {
          global::CallaDex.Network.Proto.RunStats subBuilder = new global::CallaDex.Network.Proto.RunStats();
          if (payloadCase_ == PayloadOneofCase.RunStats) {
            subBuilder.MergeFrom(RunStats);
          }
          input.ReadMessage(subBuilder);
          RunStats = subBuilder;
          break;
        }
        // Field 91 (730 = 91 << 3 | 2), after RunStats at field 86. Fields 87 through 90 (tags 698
        // to 722) go to default. Fields 91 through 93 follow, ending at VoiceSignalMessage (746).
        case 730: {
          global::CallaDex.Network.Proto.SoloBotState subBuilder = new global::CallaDex.Network.Proto.SoloBotState();
          if (payloadCase_ == PayloadOneofCase.SoloBotState) {
            subBuilder.MergeFrom(SoloBotState);
          }
          input.ReadMessage(subBuilder);
          SoloBotState = subBuilder;
          break;
        }
        case 738: {
          global::CallaDex.Network.Proto.VoiceSignalRequest subBuilder = new global::CallaDex.Network.Proto.VoiceSignalRequest();
          if (payloadCase_ == PayloadOneofCase.VoiceSignalRequest) {
            subBuilder.MergeFrom(VoiceSignalRequest);
          }
          input.ReadMessage(subBuilder);
          VoiceSignalRequest = subBuilder;
          break;
        }
        case 746: {
          global::CallaDex.Network.Proto.VoiceSignalMessage subBuilder = new global::CallaDex.Network.Proto.VoiceSignalMessage();
          if (payloadCase_ == PayloadOneofCase.VoiceSignalMessage) {
            subBuilder.MergeFrom(VoiceSignalMessage);
          }
          input.ReadMessage(subBuilder);
          VoiceSignalMessage = subBuilder;
          break;
        }
        // Field 100 (802 = 100 << 3 | 2), after fields 94 through 99 with no case. From here the
        // cases run without gaps through field 116 (PardonState, 930).
        case 802: {
          global::CallaDex.Network.Proto.RunState subBuilder = new global::CallaDex.Network.Proto.RunState();
          if (payloadCase_ == PayloadOneofCase.RunState) {
            subBuilder.MergeFrom(RunState);
          }
          input.ReadMessage(subBuilder);
          RunState = subBuilder;
          break;
        }
        case 810: {
          global::CallaDex.Network.Proto.SetRoomSettings subBuilder = new global::CallaDex.Network.Proto.SetRoomSettings();
          if (payloadCase_ == PayloadOneofCase.SetRoomSettings) {
            subBuilder.MergeFrom(SetRoomSettings);
          }
          input.ReadMessage(subBuilder);
          SetRoomSettings = subBuilder;
          break;
        }
        case 818: {
          global::CallaDex.Network.Proto.CombatState subBuilder = new global::CallaDex.Network.Proto.CombatState();
          if (payloadCase_ == PayloadOneofCase.CombatState) {
            subBuilder.MergeFrom(CombatState);
          }
          input.ReadMessage(subBuilder);
          CombatState = subBuilder;
          break;
        }
        case 826: {
          global::CallaDex.Network.Proto.AttackRequest subBuilder = new global::CallaDex.Network.Proto.AttackRequest();
          if (payloadCase_ == PayloadOneofCase.AttackRequest) {
            subBuilder.MergeFrom(AttackRequest);
          }
          input.ReadMessage(subBuilder);
          AttackRequest = subBuilder;
          break;
        }
        case 834: {
          global::CallaDex.Network.Proto.CombatEvent subBuilder = new global::CallaDex.Network.Proto.CombatEvent();
          if (payloadCase_ == PayloadOneofCase.CombatEvent) {
            subBuilder.MergeFrom(CombatEvent);
          }
          input.ReadMessage(subBuilder);
          CombatEvent = subBuilder;
          break;
        }
        case 842: {
          global::CallaDex.Network.Proto.BanditSpawn subBuilder = new global::CallaDex.Network.Proto.BanditSpawn();
          if (payloadCase_ == PayloadOneofCase.BanditSpawn) {
            subBuilder.MergeFrom(BanditSpawn);
          }
          input.ReadMessage(subBuilder);
          BanditSpawn = subBuilder;
          break;
        }
        // Field 106 (850 = 106 << 3 | 2). The EffectsState type is used again by field 130 at tag
        // 1042. The check here tests only the EffectsState case, so a KingMoodEffects payload is
        // not merged into this one.
        case 850: {
          global::CallaDex.Network.Proto.EffectsState subBuilder = new global::CallaDex.Network.Proto.EffectsState();
          if (payloadCase_ == PayloadOneofCase.EffectsState) {
            subBuilder.MergeFrom(EffectsState);
          }
          input.ReadMessage(subBuilder);
          EffectsState = subBuilder;
          break;
        }
        case 858: {
          global::CallaDex.Network.Proto.TeamUpgradesState subBuilder = new global::CallaDex.Network.Proto.TeamUpgradesState();
          if (payloadCase_ == PayloadOneofCase.TeamUpgradesState) {
            subBuilder.MergeFrom(TeamUpgradesState);
          }
          input.ReadMessage(subBuilder);
          TeamUpgradesState = subBuilder;
          break;
        }
        case 866: {
          global::CallaDex.Network.Proto.TeamUpgradeRequest subBuilder = new global::CallaDex.Network.Proto.TeamUpgradeRequest();
          if (payloadCase_ == PayloadOneofCase.TeamUpgradeRequest) {
            subBuilder.MergeFrom(TeamUpgradeRequest);
          }
          input.ReadMessage(subBuilder);
          TeamUpgradeRequest = subBuilder;
          break;
        }
        case 874: {
          global::CallaDex.Network.Proto.TradeResult subBuilder = new global::CallaDex.Network.Proto.TradeResult();
          if (payloadCase_ == PayloadOneofCase.TradeResult) {
            subBuilder.MergeFrom(TradeResult);
          }
          input.ReadMessage(subBuilder);
          TradeResult = subBuilder;
          break;
        }
        case 882: {
          global::CallaDex.Network.Proto.TributeResolved subBuilder = new global::CallaDex.Network.Proto.TributeResolved();
          if (payloadCase_ == PayloadOneofCase.TributeResolved) {
            subBuilder.MergeFrom(TributeResolved);
          }
          input.ReadMessage(subBuilder);
          TributeResolved = subBuilder;
          break;
        }
        case 890: {
          global::CallaDex.Network.Proto.ChestPayout subBuilder = new global::CallaDex.Network.Proto.ChestPayout();
          if (payloadCase_ == PayloadOneofCase.ChestPayout) {
            subBuilder.MergeFrom(ChestPayout);
          }
          input.ReadMessage(subBuilder);
          ChestPayout = subBuilder;
          break;
        }
        case 898: {
          global::CallaDex.Network.Proto.BombsState subBuilder = new global::CallaDex.Network.Proto.BombsState();
          if (payloadCase_ == PayloadOneofCase.BombsState) {
            subBuilder.MergeFrom(BombsState);
          }
          input.ReadMessage(subBuilder);
          BombsState = subBuilder;
          break;
        }
        case 906: {
          global::CallaDex.Network.Proto.CartActionResult subBuilder = new global::CallaDex.Network.Proto.CartActionResult();
          if (payloadCase_ == PayloadOneofCase.CartActionResult) {
            subBuilder.MergeFrom(CartActionResult);
          }
          input.ReadMessage(subBuilder);
          CartActionResult = subBuilder;
          break;
        }
        case 914: {
          global::CallaDex.Network.Proto.CartActionRequest subBuilder = new global::CallaDex.Network.Proto.CartActionRequest();
          if (payloadCase_ == PayloadOneofCase.CartActionRequest) {
            subBuilder.MergeFrom(CartActionRequest);
          }
          input.ReadMessage(subBuilder);
          CartActionRequest = subBuilder;
          break;
        }
        case 922: {
          global::CallaDex.Network.Proto.PardonRequest subBuilder = new global::CallaDex.Network.Proto.PardonRequest();
          if (payloadCase_ == PayloadOneofCase.PardonRequest) {
            subBuilder.MergeFrom(PardonRequest);
          }
          input.ReadMessage(subBuilder);
          PardonRequest = subBuilder;
          break;
        }
        case 930: {
          global::CallaDex.Network.Proto.PardonState subBuilder = new global::CallaDex.Network.Proto.PardonState();
          if (payloadCase_ == PayloadOneofCase.PardonState) {
            subBuilder.MergeFrom(PardonState);
          }
          input.ReadMessage(subBuilder);
          PardonState = subBuilder;
          break;
        }
        // Field 119 (954 = 119 << 3 | 2). PardonState at 930 is field 116, so fields 117 and 118
        // (tags 938 and 946) are not matched. From here the cases run without gaps through field
        // 141.
        case 954: {
          global::CallaDex.Network.Proto.BombExploded subBuilder = new global::CallaDex.Network.Proto.BombExploded();
          if (payloadCase_ == PayloadOneofCase.BombExploded) {
            subBuilder.MergeFrom(BombExploded);
          }
          input.ReadMessage(subBuilder);
          BombExploded = subBuilder;
          break;
        }
        case 962: {
          global::CallaDex.Network.Proto.PardonResult subBuilder = new global::CallaDex.Network.Proto.PardonResult();
          if (payloadCase_ == PayloadOneofCase.PardonResult) {
            subBuilder.MergeFrom(PardonResult);
          }
          input.ReadMessage(subBuilder);
          PardonResult = subBuilder;
          break;
        }
        case 970: {
          global::CallaDex.Network.Proto.BanditNotice subBuilder = new global::CallaDex.Network.Proto.BanditNotice();
          if (payloadCase_ == PayloadOneofCase.BanditNotice) {
            subBuilder.MergeFrom(BanditNotice);
          }
          input.ReadMessage(subBuilder);
          BanditNotice = subBuilder;
          break;
        }
        case 978: {
          global::CallaDex.Network.Proto.BombActionRequest subBuilder = new global::CallaDex.Network.Proto.BombActionRequest();
          if (payloadCase_ == PayloadOneofCase.BombActionRequest) {
            subBuilder.MergeFrom(BombActionRequest);
          }
          input.ReadMessage(subBuilder);
          BombActionRequest = subBuilder;
          break;
        }
        case 986: {
          global::CallaDex.Network.Proto.ChallengeChunkReady subBuilder = new global::CallaDex.Network.Proto.ChallengeChunkReady();
          if (payloadCase_ == PayloadOneofCase.ChallengeChunkReady) {
            subBuilder.MergeFrom(ChallengeChunkReady);
          }
          input.ReadMessage(subBuilder);
          ChallengeChunkReady = subBuilder;
          break;
        }
        case 994: {
          global::CallaDex.Network.Proto.ChallengeProgress subBuilder = new global::CallaDex.Network.Proto.ChallengeProgress();
          if (payloadCase_ == PayloadOneofCase.ChallengeProgress) {
            subBuilder.MergeFrom(ChallengeProgress);
          }
          input.ReadMessage(subBuilder);
          ChallengeProgress = subBuilder;
          break;
        }
        case 1002: {
          global::CallaDex.Network.Proto.ArrowFired subBuilder = new global::CallaDex.Network.Proto.ArrowFired();
          if (payloadCase_ == PayloadOneofCase.ArrowFired) {
            subBuilder.MergeFrom(ArrowFired);
          }
          input.ReadMessage(subBuilder);
          ArrowFired = subBuilder;
          break;
        }
        case 1010: {
          global::CallaDex.Network.Proto.ArrowEnded subBuilder = new global::CallaDex.Network.Proto.ArrowEnded();
          if (payloadCase_ == PayloadOneofCase.ArrowEnded) {
            subBuilder.MergeFrom(ArrowEnded);
          }
          input.ReadMessage(subBuilder);
          ArrowEnded = subBuilder;
          break;
        }
        case 1018: {
          global::CallaDex.Network.Proto.InstantHarvest subBuilder = new global::CallaDex.Network.Proto.InstantHarvest();
          if (payloadCase_ == PayloadOneofCase.InstantHarvest) {
            subBuilder.MergeFrom(InstantHarvest);
          }
          input.ReadMessage(subBuilder);
          InstantHarvest = subBuilder;
          break;
        }
        case 1026: {
          global::CallaDex.Network.Proto.SprintChargeState subBuilder = new global::CallaDex.Network.Proto.SprintChargeState();
          if (payloadCase_ == PayloadOneofCase.SprintChargeState) {
            subBuilder.MergeFrom(SprintChargeState);
          }
          input.ReadMessage(subBuilder);
          SprintChargeState = subBuilder;
          break;
        }
        case 1034: {
          global::CallaDex.Network.Proto.SprintChargeReport subBuilder = new global::CallaDex.Network.Proto.SprintChargeReport();
          if (payloadCase_ == PayloadOneofCase.SprintChargeReport) {
            subBuilder.MergeFrom(SprintChargeReport);
          }
          input.ReadMessage(subBuilder);
          SprintChargeReport = subBuilder;
          break;
        }
        // Field 130 (1042 = 130 << 3 | 2) reuses the EffectsState type but is its own oneof
        // member. The merge test uses the KingMoodEffects case, so an EffectsState payload stored
        // by tag 850 is discarded rather than carried over, and the two replace each other like
        // any two payload kinds.
        case 1042: {
          // The builder type is the same as at tag 850. Only the tag matched here decides that the
          // result goes to KingMoodEffects and not to EffectsState.
          global::CallaDex.Network.Proto.EffectsState subBuilder = new global::CallaDex.Network.Proto.EffectsState();
          if (payloadCase_ == PayloadOneofCase.KingMoodEffects) {
            subBuilder.MergeFrom(KingMoodEffects);
          }
          input.ReadMessage(subBuilder);
          KingMoodEffects = subBuilder;
          break;
        }
        case 1050: {
          global::CallaDex.Network.Proto.PlayerPositionCorrection subBuilder = new global::CallaDex.Network.Proto.PlayerPositionCorrection();
          if (payloadCase_ == PayloadOneofCase.PlayerPositionCorrection) {
            subBuilder.MergeFrom(PlayerPositionCorrection);
          }
          input.ReadMessage(subBuilder);
          PlayerPositionCorrection = subBuilder;
          break;
        }
        // Field 132 (1058 = 132 << 3 | 2). Like every payload case, a second VoiceIceConfig in the
        // same input merges into the first one rather than replacing it.
        case 1058: {
          global::CallaDex.Network.Proto.VoiceIceConfig subBuilder = new global::CallaDex.Network.Proto.VoiceIceConfig();
          if (payloadCase_ == PayloadOneofCase.VoiceIceConfig) {
            subBuilder.MergeFrom(VoiceIceConfig);
          }
          input.ReadMessage(subBuilder);
          VoiceIceConfig = subBuilder;
          break;
        }
        case 1066: {
          global::CallaDex.Network.Proto.QaCapabilitiesRequest subBuilder = new global::CallaDex.Network.Proto.QaCapabilitiesRequest();
          if (payloadCase_ == PayloadOneofCase.QaCapabilitiesRequest) {
            subBuilder.MergeFrom(QaCapabilitiesRequest);
          }
          input.ReadMessage(subBuilder);
          QaCapabilitiesRequest = subBuilder;
          break;
        }
        case 1074: {
          global::CallaDex.Network.Proto.QaCapabilities subBuilder = new global::CallaDex.Network.Proto.QaCapabilities();
          if (payloadCase_ == PayloadOneofCase.QaCapabilities) {
            subBuilder.MergeFrom(QaCapabilities);
          }
          input.ReadMessage(subBuilder);
          QaCapabilities = subBuilder;
          break;
        }
        case 1082: {
          global::CallaDex.Network.Proto.QaDeparturePlan subBuilder = new global::CallaDex.Network.Proto.QaDeparturePlan();
          if (payloadCase_ == PayloadOneofCase.QaDeparturePlan) {
            subBuilder.MergeFrom(QaDeparturePlan);
          }
          input.ReadMessage(subBuilder);
          QaDeparturePlan = subBuilder;
          break;
        }
        case 1090: {
          global::CallaDex.Network.Proto.QaCommand subBuilder = new global::CallaDex.Network.Proto.QaCommand();
          if (payloadCase_ == PayloadOneofCase.QaCommand) {
            subBuilder.MergeFrom(QaCommand);
          }
          input.ReadMessage(subBuilder);
          QaCommand = subBuilder;
          break;
        }
        case 1098: {
          global::CallaDex.Network.Proto.QaResult subBuilder = new global::CallaDex.Network.Proto.QaResult();
          if (payloadCase_ == PayloadOneofCase.QaResult) {
            subBuilder.MergeFrom(QaResult);
          }
          input.ReadMessage(subBuilder);
          QaResult = subBuilder;
          break;
        }
        case 1106: {
          global::CallaDex.Network.Proto.QaJoinRequest subBuilder = new global::CallaDex.Network.Proto.QaJoinRequest();
          if (payloadCase_ == PayloadOneofCase.QaJoinRequest) {
            subBuilder.MergeFrom(QaJoinRequest);
          }
          input.ReadMessage(subBuilder);
          QaJoinRequest = subBuilder;
          break;
        }
        case 1114: {
          global::CallaDex.Network.Proto.QaSessionState subBuilder = new global::CallaDex.Network.Proto.QaSessionState();
          if (payloadCase_ == PayloadOneofCase.QaSessionState) {
            subBuilder.MergeFrom(QaSessionState);
          }
          input.ReadMessage(subBuilder);
          QaSessionState = subBuilder;
          break;
        }
        case 1122: {
          global::CallaDex.Network.Proto.QaReady subBuilder = new global::CallaDex.Network.Proto.QaReady();
          if (payloadCase_ == PayloadOneofCase.QaReady) {
            subBuilder.MergeFrom(QaReady);
          }
          input.ReadMessage(subBuilder);
          QaReady = subBuilder;
          break;
        }
        // Last listed case, field 141 (1130 = 141 << 3 | 2). Any higher tag goes to default. When
        // the loop ends, the header fields hold their last values and the active payload is the
        // last kind seen on the wire, merged from all its occurrences.
        case 1130: {
          global::CallaDex.Network.Proto.QaClockFrame subBuilder = new global::CallaDex.Network.Proto.QaClockFrame();
          if (payloadCase_ == PayloadOneofCase.QaClockFrame) {
            subBuilder.MergeFrom(QaClockFrame);
          }
          input.ReadMessage(subBuilder);
          QaClockFrame = subBuilder;
          break;
        }
      }
    }
  }
}
#endregion

}

#endregion Designer generated code

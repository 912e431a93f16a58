/*
 * Holds one payload inside an Envelope as a protobuf oneof: the payload object sits in payload_
 * and its kind sits in payloadCase_, and PayloadOneofCase names each kind by its field number.
 * Each typed property below reads the object back only when payloadCase_ names its own kind, and
 * gives null otherwise. Setting a property replaces whatever payload was stored before. All the
 * properties share those two fields, so an envelope carries at most one payload and the last
 * assignment wins. The static parser supplies a fresh Envelope for each message it decodes.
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
  {
    /// <summary>
    /// The factory lambda hands the parser a new, empty Envelope for each message, so two decoded
    /// envelopes never share a payload_ field. Because the field is static and readonly, one parser
    /// instance serves the whole type.
    /// </summary>
    private static readonly pb::MessageParser<Envelope> _parser = new pb::MessageParser<Envelope>(() => new Envelope());

    /// <summary>
    /// ChatMessage sets the pattern that every payload property below repeats, changing only the
    /// type and the case. DebuggerNonUserCode lets the debugger step over these accessors. Anyone
    /// who edits an accessor must keep its case name and its cast type matched, because the getter
    /// relies on that match when it casts.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.ChatMessage ChatMessage {
      // The getter tests the case before it casts, so the cast only ever meets an object that this
      // property's setter stored. Example: after TeamSignalRequest is assigned, payloadCase_ is
      // TeamSignalRequest, the test here is false, and ChatMessage reads null instead of throwing
      // an invalid cast.
      get { return payloadCase_ == PayloadOneofCase.ChatMessage ? (global::CallaDex.Network.Proto.ChatMessage) payload_ : null; }
      // Assigning a value here overwrites both shared fields at once. Any payload of another kind
      // that the envelope held before is dropped, not kept alongside the new one.
      set {
        // The setter stores the reference it is given, not a copy. If the ChatMessage object is
        // changed after assignment, the envelope sees the change.
        payload_ = value;
        // A null value clears the whole oneof, not only this member. Example: the envelope holds a
        // LoadScene and ChatMessage is set to null. payload_ becomes null and payloadCase_ becomes
        // None, so LoadScene now reads null too. Code that means to keep another payload must not
        // assign null through this property.
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.ChatMessage;
      }
    }

    /// <summary>
    /// TeamSignalRequest pairs with its own case exactly as ChatMessage does. On an envelope that
    /// carries ChatMessage it reads null, so a non-null result is enough to tell which of the two
    /// payloads is present.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.TeamSignalRequest TeamSignalRequest {
      get { return payloadCase_ == PayloadOneofCase.TeamSignalRequest ? (global::CallaDex.Network.Proto.TeamSignalRequest) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.TeamSignalRequest;
      }
    }

    /// <summary>
    /// TeamSignalMessage has a case separate from TeamSignalRequest. Setting one after the other
    /// replaces the first rather than sending both.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.TeamSignalMessage TeamSignalMessage {
      get { return payloadCase_ == PayloadOneofCase.TeamSignalMessage ? (global::CallaDex.Network.Proto.TeamSignalMessage) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.TeamSignalMessage;
      }
    }

    /// <summary>
    /// KickMember follows the same rule: a non-null read means the stored case is KickMember.
    /// Assigning it drops any chat or signal payload set earlier on the same envelope.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.KickMember KickMember {
      get { return payloadCase_ == PayloadOneofCase.KickMember ? (global::CallaDex.Network.Proto.KickMember) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.KickMember;
      }
    }

    /// <summary>
    /// The accessor checks nothing inside the LoadScene object it stores. It only pairs that object
    /// with the LoadScene case, and any test of the scene number it carries is left to the code
    /// that reads it.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.LoadScene LoadScene {
      get { return payloadCase_ == PayloadOneofCase.LoadScene ? (global::CallaDex.Network.Proto.LoadScene) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.LoadScene;
      }
    }

    /// <summary>
    /// SceneReady and SceneFailed have separate cases, so one envelope holds only one of the two
    /// outcomes. Setting SceneFailed after SceneReady replaces SceneReady rather than adding to it.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.SceneReady SceneReady {
      get { return payloadCase_ == PayloadOneofCase.SceneReady ? (global::CallaDex.Network.Proto.SceneReady) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.SceneReady;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.SceneFailed SceneFailed {
      get { return payloadCase_ == PayloadOneofCase.SceneFailed ? (global::CallaDex.Network.Proto.SceneFailed) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.SceneFailed;
      }
    }

    /// <summary>
    /// PlayerTransform and PlayerTransforms differ by one letter but have distinct cases, 43 and
    /// 44. Reading the singular on an envelope that holds the plural gives null, so a one-letter
    /// slip at a call site fails quietly as null.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.PlayerTransform PlayerTransform {
      get { return payloadCase_ == PayloadOneofCase.PlayerTransform ? (global::CallaDex.Network.Proto.PlayerTransform) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.PlayerTransform;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.PlayerTransforms PlayerTransforms {
      get { return payloadCase_ == PayloadOneofCase.PlayerTransforms ? (global::CallaDex.Network.Proto.PlayerTransforms) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.PlayerTransforms;
      }
    }

    /// <summary>
    /// PlaceRoad and RemoveRoad are distinct cases. An envelope asks for one road action, and a
    /// second assignment overwrites the first.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.PlaceRoad PlaceRoad {
      get { return payloadCase_ == PayloadOneofCase.PlaceRoad ? (global::CallaDex.Network.Proto.PlaceRoad) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.PlaceRoad;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.RemoveRoad RemoveRoad {
      get { return payloadCase_ == PayloadOneofCase.RemoveRoad ? (global::CallaDex.Network.Proto.RemoveRoad) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.RemoveRoad;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.BuildBridge BuildBridge {
      get { return payloadCase_ == PayloadOneofCase.BuildBridge ? (global::CallaDex.Network.Proto.BuildBridge) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.BuildBridge;
      }
    }

    /// <summary>
    /// RoadCells stores the object as given, like every setter here. Later changes made to that
    /// RoadCells object before the envelope is read will show up in the envelope.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.RoadCells RoadCells {
      get { return payloadCase_ == PayloadOneofCase.RoadCells ? (global::CallaDex.Network.Proto.RoadCells) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.RoadCells;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.GatherHit GatherHit {
      get { return payloadCase_ == PayloadOneofCase.GatherHit ? (global::CallaDex.Network.Proto.GatherHit) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.GatherHit;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.ResourceNodes ResourceNodes {
      get { return payloadCase_ == PayloadOneofCase.ResourceNodes ? (global::CallaDex.Network.Proto.ResourceNodes) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.ResourceNodes;
      }
    }

    /// <summary>
    /// PickupItem and DropItem each have their own case. Reading one while the other is stored
    /// returns null, not the other object.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.PickupItem PickupItem {
      get { return payloadCase_ == PayloadOneofCase.PickupItem ? (global::CallaDex.Network.Proto.PickupItem) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.PickupItem;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.DropItem DropItem {
      get { return payloadCase_ == PayloadOneofCase.DropItem ? (global::CallaDex.Network.Proto.DropItem) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.DropItem;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.Entities Entities {
      get { return payloadCase_ == PayloadOneofCase.Entities ? (global::CallaDex.Network.Proto.Entities) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.Entities;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.OpenChest OpenChest {
      get { return payloadCase_ == PayloadOneofCase.OpenChest ? (global::CallaDex.Network.Proto.OpenChest) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.OpenChest;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.DonateTribute DonateTribute {
      get { return payloadCase_ == PayloadOneofCase.DonateTribute ? (global::CallaDex.Network.Proto.DonateTribute) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.DonateTribute;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.PlayerStates PlayerStates {
      get { return payloadCase_ == PayloadOneofCase.PlayerStates ? (global::CallaDex.Network.Proto.PlayerStates) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.PlayerStates;
      }
    }

    /// <summary>
    /// ThrowItem (57) and ItemImpact (58) are separate cases, so an envelope holding one reads null
    /// for the other.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.ThrowItem ThrowItem {
      get { return payloadCase_ == PayloadOneofCase.ThrowItem ? (global::CallaDex.Network.Proto.ThrowItem) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.ThrowItem;
      }
    }

    /// <summary>
    /// DedicatedItemFlight fills an ItemImpact with the entity id, the flight revision, the time,
    /// the stop point, the landed flag and the hit normal, then passes it to its reportImpact
    /// callback. Whatever object is assigned here is kept by reference, so any later change to it
    /// shows in the envelope.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.ItemImpact ItemImpact {
      get { return payloadCase_ == PayloadOneofCase.ItemImpact ? (global::CallaDex.Network.Proto.ItemImpact) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.ItemImpact;
      }
    }

    /// <summary>
    /// This property's case number, 73, is higher than the numbers of DepositCart, TakeOutput and
    /// CartsState, which come after it. The accessors do not depend on the order in which they are
    /// declared.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.FunctionalCartRequest FunctionalCartRequest {
      get { return payloadCase_ == PayloadOneofCase.FunctionalCartRequest ? (global::CallaDex.Network.Proto.FunctionalCartRequest) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.FunctionalCartRequest;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.DepositCart DepositCart {
      get { return payloadCase_ == PayloadOneofCase.DepositCart ? (global::CallaDex.Network.Proto.DepositCart) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.DepositCart;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.TakeOutput TakeOutput {
      get { return payloadCase_ == PayloadOneofCase.TakeOutput ? (global::CallaDex.Network.Proto.TakeOutput) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.TakeOutput;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.CartsState CartsState {
      get { return payloadCase_ == PayloadOneofCase.CartsState ? (global::CallaDex.Network.Proto.CartsState) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.CartsState;
      }
    }

    /// <summary>
    /// StageReady, StageState and RetryStage share the same two fields. The case alone tells a
    /// reader which of the three the envelope carries.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.StageReady StageReady {
      get { return payloadCase_ == PayloadOneofCase.StageReady ? (global::CallaDex.Network.Proto.StageReady) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.StageReady;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.StageState StageState {
      get { return payloadCase_ == PayloadOneofCase.StageState ? (global::CallaDex.Network.Proto.StageState) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.StageState;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.RetryStage RetryStage {
      get { return payloadCase_ == PayloadOneofCase.RetryStage ? (global::CallaDex.Network.Proto.RetryStage) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.RetryStage;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.CarriagePose CarriagePose {
      get { return payloadCase_ == PayloadOneofCase.CarriagePose ? (global::CallaDex.Network.Proto.CarriagePose) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.CarriagePose;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.ExecutionPlayed ExecutionPlayed {
      get { return payloadCase_ == PayloadOneofCase.ExecutionPlayed ? (global::CallaDex.Network.Proto.ExecutionPlayed) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.ExecutionPlayed;
      }
    }

    /// <summary>
    /// RevivalState follows the same read rule. A null result means the envelope is carrying some
    /// other payload or none.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.RevivalState RevivalState {
      get { return payloadCase_ == PayloadOneofCase.RevivalState ? (global::CallaDex.Network.Proto.RevivalState) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.RevivalState;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.CorpseCarry CorpseCarry {
      get { return payloadCase_ == PayloadOneofCase.CorpseCarry ? (global::CallaDex.Network.Proto.CorpseCarry) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.CorpseCarry;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.PlaceBody PlaceBody {
      get { return payloadCase_ == PayloadOneofCase.PlaceBody ? (global::CallaDex.Network.Proto.PlaceBody) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.PlaceBody;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.RemoveBody RemoveBody {
      get { return payloadCase_ == PayloadOneofCase.RemoveBody ? (global::CallaDex.Network.Proto.RemoveBody) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.RemoveBody;
      }
    }

    /// <summary>
    /// PurchaseUpgrade and RefundUpgrade are separate cases, so an envelope carries one kind of
    /// upgrade request at a time.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.PurchaseUpgrade PurchaseUpgrade {
      get { return payloadCase_ == PayloadOneofCase.PurchaseUpgrade ? (global::CallaDex.Network.Proto.PurchaseUpgrade) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.PurchaseUpgrade;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.RefundUpgrade RefundUpgrade {
      get { return payloadCase_ == PayloadOneofCase.RefundUpgrade ? (global::CallaDex.Network.Proto.RefundUpgrade) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.RefundUpgrade;
      }
    }

    /// <summary>
    /// UpgradesState and TeamUpgradesState have different case numbers, 82 and 107. Reading one on
    /// an envelope that holds the other yields null even though the names overlap.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.UpgradesState UpgradesState {
      get { return payloadCase_ == PayloadOneofCase.UpgradesState ? (global::CallaDex.Network.Proto.UpgradesState) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.UpgradesState;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.MaintenanceState MaintenanceState {
      get { return payloadCase_ == PayloadOneofCase.MaintenanceState ? (global::CallaDex.Network.Proto.MaintenanceState) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.MaintenanceState;
      }
    }

    /// <summary>
    /// MaintenanceState (83) and MaintenanceReady (84) are neighbouring but separate cases. An
    /// envelope holding one reads null for the other.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.MaintenanceReady MaintenanceReady {
      get { return payloadCase_ == PayloadOneofCase.MaintenanceReady ? (global::CallaDex.Network.Proto.MaintenanceReady) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.MaintenanceReady;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.ReturnToRoom ReturnToRoom {
      get { return payloadCase_ == PayloadOneofCase.ReturnToRoom ? (global::CallaDex.Network.Proto.ReturnToRoom) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.ReturnToRoom;
      }
    }

    /// <summary>
    /// RunStats and RunState, at 86 and 100, are also distinct cases that differ by only a few
    /// letters. A mixed-up read returns null rather than the other message.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.RunStats RunStats {
      get { return payloadCase_ == PayloadOneofCase.RunStats ? (global::CallaDex.Network.Proto.RunStats) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.RunStats;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.SoloBotState SoloBotState {
      get { return payloadCase_ == PayloadOneofCase.SoloBotState ? (global::CallaDex.Network.Proto.SoloBotState) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.SoloBotState;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.VoiceSignalRequest VoiceSignalRequest {
      get { return payloadCase_ == PayloadOneofCase.VoiceSignalRequest ? (global::CallaDex.Network.Proto.VoiceSignalRequest) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.VoiceSignalRequest;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.VoiceSignalMessage VoiceSignalMessage {
      get { return payloadCase_ == PayloadOneofCase.VoiceSignalMessage ? (global::CallaDex.Network.Proto.VoiceSignalMessage) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.VoiceSignalMessage;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.RunState RunState {
      get { return payloadCase_ == PayloadOneofCase.RunState ? (global::CallaDex.Network.Proto.RunState) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.RunState;
      }
    }

    /// <summary>
    /// SetRoomSettings, like every setter, clears the oneof when it is given null. The envelope is
    /// then left with no payload, whichever kind it held before.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.SetRoomSettings SetRoomSettings {
      get { return payloadCase_ == PayloadOneofCase.SetRoomSettings ? (global::CallaDex.Network.Proto.SetRoomSettings) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.SetRoomSettings;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.CombatState CombatState {
      get { return payloadCase_ == PayloadOneofCase.CombatState ? (global::CallaDex.Network.Proto.CombatState) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.CombatState;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.AttackRequest AttackRequest {
      get { return payloadCase_ == PayloadOneofCase.AttackRequest ? (global::CallaDex.Network.Proto.AttackRequest) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.AttackRequest;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.CombatEvent CombatEvent {
      get { return payloadCase_ == PayloadOneofCase.CombatEvent ? (global::CallaDex.Network.Proto.CombatEvent) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.CombatEvent;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.BanditSpawn BanditSpawn {
      get { return payloadCase_ == PayloadOneofCase.BanditSpawn ? (global::CallaDex.Network.Proto.BanditSpawn) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.BanditSpawn;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.EffectsState EffectsState {
      get { return payloadCase_ == PayloadOneofCase.EffectsState ? (global::CallaDex.Network.Proto.EffectsState) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.EffectsState;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.TeamUpgradesState TeamUpgradesState {
      get { return payloadCase_ == PayloadOneofCase.TeamUpgradesState ? (global::CallaDex.Network.Proto.TeamUpgradesState) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.TeamUpgradesState;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.TeamUpgradeRequest TeamUpgradeRequest {
      get { return payloadCase_ == PayloadOneofCase.TeamUpgradeRequest ? (global::CallaDex.Network.Proto.TeamUpgradeRequest) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.TeamUpgradeRequest;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.TradeResult TradeResult {
      get { return payloadCase_ == PayloadOneofCase.TradeResult ? (global::CallaDex.Network.Proto.TradeResult) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.TradeResult;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.TributeResolved TributeResolved {
      get { return payloadCase_ == PayloadOneofCase.TributeResolved ? (global::CallaDex.Network.Proto.TributeResolved) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.TributeResolved;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.ChestPayout ChestPayout {
      get { return payloadCase_ == PayloadOneofCase.ChestPayout ? (global::CallaDex.Network.Proto.ChestPayout) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.ChestPayout;
      }
    }

    /// <summary>
    /// BombsState is the last accessor in this list. Every accessor above writes the value first
    /// and the case second, and each getter reads the case first.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.BombsState BombsState {
      get { return payloadCase_ == PayloadOneofCase.BombsState ? (global::CallaDex.Network.Proto.BombsState) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.BombsState;
      }
    }

    /// <summary>Enum of possible cases for the "payload" oneof.</summary>
    public enum PayloadOneofCase {
      /// <summary>
      /// None is zero, the enum's default value, and means no payload. Each setter above falls back
      /// to it when given null, and each getter then returns null.
      /// </summary>
      None = 0,
      /// <summary>
      /// Each value equals the field number of its member inside the oneof, which is the number
      /// written on the wire. Renaming a member leaves encoded messages readable. Renumbering one
      /// makes peers disagree about which payload a message holds.
      /// </summary>
      ClientHello = 10,
      ServerWelcome = 11,
      Reject = 12,
      Disconnect = 13,
      Ping = 14,
      Pong = 15,
      RoomSnapshot = 20,
      SetReady = 21,
      SetCharacter = 22,
      StepCharacter = 23,
      StartParade = 24,
      DepartureState = 25,
      SetDisplayName = 26,
      SetMicrophone = 27,
      ShopRequest = 28,
      ShopState = 29,
      ShopResult = 30,
      ChatRequest = 31,
      ChatMessage = 32,
      TeamSignalRequest = 33,
      TeamSignalMessage = 34,
      /// <summary>
      /// The values are not contiguous. Thirty-five has no name here, so a cast from 35 gives a
      /// PayloadOneofCase value that matches no named member.
      /// </summary>
      KickMember = 36,
      LoadScene = 40,
      SceneReady = 41,
      SceneFailed = 42,
      PlayerTransform = 43,
      PlayerTransforms = 44,
      PlaceRoad = 45,
      RemoveRoad = 46,
      BuildBridge = 47,
      RoadCells = 48,
      GatherHit = 49,
      ResourceNodes = 50,
      PickupItem = 51,
      DropItem = 52,
      Entities = 53,
      OpenChest = 54,
      DonateTribute = 55,
      PlayerStates = 56,
      ThrowItem = 57,
      ItemImpact = 58,
      /// <summary>
      /// FunctionalCartRequest is declared before DepositCart, yet its value, 73, is larger than
      /// theirs. Switches and comparisons on this enum use the numbers alone, never the declaration
      /// order.
      /// </summary>
      FunctionalCartRequest = 73,
      DepositCart = 70,
      TakeOutput = 71,
      CartsState = 72,
      /// <summary>
      /// StageReady's 60 follows the 70s above it in the declaration. Sorting or iterating by
      /// declaration order would therefore not give ascending field numbers.
      /// </summary>
      StageReady = 60,
      StageState = 61,
      RetryStage = 62,
      CarriagePose = 63,
      ExecutionPlayed = 64,
      RevivalState = 65,
      CorpseCarry = 66,
      PlaceBody = 67,
      RemoveBody = 68,
      PurchaseUpgrade = 80,
      RefundUpgrade = 81,
      UpgradesState = 82,
      MaintenanceState = 83,
      MaintenanceReady = 84,
      ReturnToRoom = 85,
      RunStats = 86,
      SoloBotState = 91,
      VoiceSignalRequest = 92,
      VoiceSignalMessage = 93,
      /// <summary>
      /// From RunState onward the values run upward from 100. Each one is still a single field
      /// number inside the same oneof, not a separate message group.
      /// </summary>
      RunState = 100,
      SetRoomSettings = 101,
      CombatState = 102,
      AttackRequest = 103,
      CombatEvent = 104,
      BanditSpawn = 105,
      EffectsState = 106,
      TeamUpgradesState = 107,
      TeamUpgradeRequest = 108,
      TradeResult = 109,
      TributeResolved = 110,
      ChestPayout = 111,
      BombsState = 112,
      CartActionResult = 113,
      CartActionRequest = 114,
      PardonRequest = 115,
      PardonState = 116,
      /// <summary>
      /// PardonResult, at 120, is declared before BombExploded, at 119. This is a second place
      /// where the declaration order and the numbers disagree.
      /// </summary>
      PardonResult = 120,
      BombExploded = 119,
      BanditNotice = 121,
      BombActionRequest = 122,
      ChallengeChunkReady = 123,
      ChallengeProgress = 124,
      ArrowFired = 125,
      ArrowEnded = 126,
      InstantHarvest = 127,
      SprintChargeState = 128,
      SprintChargeReport = 129,
      KingMoodEffects = 130,
      PlayerPositionCorrection = 131,
      VoiceIceConfig = 132,
      QaCapabilitiesRequest = 133,
      QaCapabilities = 134,
      QaDeparturePlan = 135,
      QaCommand = 136,
      QaResult = 137,
      QaJoinRequest = 138,
      QaSessionState = 139,
      QaReady = 140,
      /// <summary>
      /// QaClockFrame holds 141, the highest value in the enum. A new member needs a number that no
      /// member here uses, so that its field number stays unique within the oneof.
      /// </summary>
      QaClockFrame = 141,
    }
  }

  #endregion

}

#endregion Designer generated code

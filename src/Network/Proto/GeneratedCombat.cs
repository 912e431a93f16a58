#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace CallaDex.Network.Proto {

  #region Messages
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class Holding : pb::IMessage<Holding>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<Holding> _parser = new pb::MessageParser<Holding>(() => new Holding());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<Holding> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[98]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Holding() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Holding(Holding other) : this() {
      instanceId_ = other.instanceId_;
      category_ = other.category_;
      resource_ = other.resource_;
      tool_ = other.tool_;
      itemIndex_ = other.itemIndex_;
      amount_ = other.amount_;
      origin_ = other.origin_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Holding Clone() {
      return new Holding(this);
    }

    /// <summary>Field number for the "instance_id" field.</summary>
    public const int InstanceIdFieldNumber = 1;
    private ulong instanceId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong InstanceId {
      get { return instanceId_; }
      set {
        instanceId_ = value;
      }
    }

    /// <summary>Field number for the "category" field.</summary>
    public const int CategoryFieldNumber = 2;
    private int category_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int Category {
      get { return category_; }
      set {
        category_ = value;
      }
    }

    /// <summary>Field number for the "resource" field.</summary>
    public const int ResourceFieldNumber = 3;
    private int resource_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int Resource {
      get { return resource_; }
      set {
        resource_ = value;
      }
    }

    /// <summary>Field number for the "tool" field.</summary>
    public const int ToolFieldNumber = 4;
    private int tool_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int Tool {
      get { return tool_; }
      set {
        tool_ = value;
      }
    }

    /// <summary>Field number for the "item_index" field.</summary>
    public const int ItemIndexFieldNumber = 5;
    private int itemIndex_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int ItemIndex {
      get { return itemIndex_; }
      set {
        itemIndex_ = value;
      }
    }

    /// <summary>Field number for the "amount" field.</summary>
    public const int AmountFieldNumber = 6;
    private int amount_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int Amount {
      get { return amount_; }
      set {
        amount_ = value;
      }
    }

    /// <summary>Field number for the "origin" field.</summary>
    public const int OriginFieldNumber = 7;
    private global::CallaDex.Network.Proto.ItemOrigin origin_ = global::CallaDex.Network.Proto.ItemOrigin.Unspecified;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.ItemOrigin Origin {
      get { return origin_; }
      set {
        origin_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as Holding);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(Holding other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (InstanceId != other.InstanceId) return false;
      if (Category != other.Category) return false;
      if (Resource != other.Resource) return false;
      if (Tool != other.Tool) return false;
      if (ItemIndex != other.ItemIndex) return false;
      if (Amount != other.Amount) return false;
      if (Origin != other.Origin) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (InstanceId != 0UL) hash ^= InstanceId.GetHashCode();
      if (Category != 0) hash ^= Category.GetHashCode();
      if (Resource != 0) hash ^= Resource.GetHashCode();
      if (Tool != 0) hash ^= Tool.GetHashCode();
      if (ItemIndex != 0) hash ^= ItemIndex.GetHashCode();
      if (Amount != 0) hash ^= Amount.GetHashCode();
      if (Origin != global::CallaDex.Network.Proto.ItemOrigin.Unspecified) hash ^= Origin.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      output.WriteRawMessage(this);
    #else
      if (InstanceId != 0UL) {
        output.WriteRawTag(8);
        output.WriteUInt64(InstanceId);
      }
      if (Category != 0) {
        output.WriteRawTag(16);
        output.WriteInt32(Category);
      }
      if (Resource != 0) {
        output.WriteRawTag(24);
        output.WriteInt32(Resource);
      }
      if (Tool != 0) {
        output.WriteRawTag(32);
        output.WriteInt32(Tool);
      }
      if (ItemIndex != 0) {
        output.WriteRawTag(40);
        output.WriteInt32(ItemIndex);
      }
      if (Amount != 0) {
        output.WriteRawTag(48);
        output.WriteInt32(Amount);
      }
      if (Origin != global::CallaDex.Network.Proto.ItemOrigin.Unspecified) {
        output.WriteRawTag(56);
        output.WriteEnum((int) Origin);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (InstanceId != 0UL) {
        output.WriteRawTag(8);
        output.WriteUInt64(InstanceId);
      }
      if (Category != 0) {
        output.WriteRawTag(16);
        output.WriteInt32(Category);
      }
      if (Resource != 0) {
        output.WriteRawTag(24);
        output.WriteInt32(Resource);
      }
      if (Tool != 0) {
        output.WriteRawTag(32);
        output.WriteInt32(Tool);
      }
      if (ItemIndex != 0) {
        output.WriteRawTag(40);
        output.WriteInt32(ItemIndex);
      }
      if (Amount != 0) {
        output.WriteRawTag(48);
        output.WriteInt32(Amount);
      }
      if (Origin != global::CallaDex.Network.Proto.ItemOrigin.Unspecified) {
        output.WriteRawTag(56);
        output.WriteEnum((int) Origin);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }
    #endif

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (InstanceId != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(InstanceId);
      }
      if (Category != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Category);
      }
      if (Resource != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Resource);
      }
      if (Tool != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Tool);
      }
      if (ItemIndex != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(ItemIndex);
      }
      if (Amount != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Amount);
      }
      if (Origin != global::CallaDex.Network.Proto.ItemOrigin.Unspecified) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Origin);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(Holding other) {
      if (other == null) {
        return;
      }
      if (other.InstanceId != 0UL) {
        InstanceId = other.InstanceId;
      }
      if (other.Category != 0) {
        Category = other.Category;
      }
      if (other.Resource != 0) {
        Resource = other.Resource;
      }
      if (other.Tool != 0) {
        Tool = other.Tool;
      }
      if (other.ItemIndex != 0) {
        ItemIndex = other.ItemIndex;
      }
      if (other.Amount != 0) {
        Amount = other.Amount;
      }
      if (other.Origin != global::CallaDex.Network.Proto.ItemOrigin.Unspecified) {
        Origin = other.Origin;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      input.ReadRawMessage(this);
    #else
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            InstanceId = input.ReadUInt64();
            break;
          }
          case 16: {
            Category = input.ReadInt32();
            break;
          }
          case 24: {
            Resource = input.ReadInt32();
            break;
          }
          case 32: {
            Tool = input.ReadInt32();
            break;
          }
          case 40: {
            ItemIndex = input.ReadInt32();
            break;
          }
          case 48: {
            Amount = input.ReadInt32();
            break;
          }
          case 56: {
            Origin = (global::CallaDex.Network.Proto.ItemOrigin) input.ReadEnum();
            break;
          }
        }
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            InstanceId = input.ReadUInt64();
            break;
          }
          case 16: {
            Category = input.ReadInt32();
            break;
          }
          case 24: {
            Resource = input.ReadInt32();
            break;
          }
          case 32: {
            Tool = input.ReadInt32();
            break;
          }
          case 40: {
            ItemIndex = input.ReadInt32();
            break;
          }
          case 48: {
            Amount = input.ReadInt32();
            break;
          }
          case 56: {
            Origin = (global::CallaDex.Network.Proto.ItemOrigin) input.ReadEnum();
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class CombatantRef : pb::IMessage<CombatantRef>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<CombatantRef> _parser = new pb::MessageParser<CombatantRef>(() => new CombatantRef());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<CombatantRef> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[99]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CombatantRef() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CombatantRef(CombatantRef other) : this() {
      kind_ = other.kind_;
      id_ = other.id_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CombatantRef Clone() {
      return new CombatantRef(this);
    }

    /// <summary>Field number for the "kind" field.</summary>
    public const int KindFieldNumber = 1;
    private global::CallaDex.Network.Proto.CombatantKind kind_ = global::CallaDex.Network.Proto.CombatantKind.Unspecified;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.CombatantKind Kind {
      get { return kind_; }
      set {
        kind_ = value;
      }
    }

    /// <summary>Field number for the "id" field.</summary>
    public const int IdFieldNumber = 2;
    private ulong id_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong Id {
      get { return id_; }
      set {
        id_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as CombatantRef);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(CombatantRef other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Kind != other.Kind) return false;
      if (Id != other.Id) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (Kind != global::CallaDex.Network.Proto.CombatantKind.Unspecified) hash ^= Kind.GetHashCode();
      if (Id != 0UL) hash ^= Id.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      output.WriteRawMessage(this);
    #else
      if (Kind != global::CallaDex.Network.Proto.CombatantKind.Unspecified) {
        output.WriteRawTag(8);
        output.WriteEnum((int) Kind);
      }
      if (Id != 0UL) {
        output.WriteRawTag(16);
        output.WriteUInt64(Id);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (Kind != global::CallaDex.Network.Proto.CombatantKind.Unspecified) {
        output.WriteRawTag(8);
        output.WriteEnum((int) Kind);
      }
      if (Id != 0UL) {
        output.WriteRawTag(16);
        output.WriteUInt64(Id);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }
    #endif

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (Kind != global::CallaDex.Network.Proto.CombatantKind.Unspecified) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Kind);
      }
      if (Id != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(Id);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(CombatantRef other) {
      if (other == null) {
        return;
      }
      if (other.Kind != global::CallaDex.Network.Proto.CombatantKind.Unspecified) {
        Kind = other.Kind;
      }
      if (other.Id != 0UL) {
        Id = other.Id;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      input.ReadRawMessage(this);
    #else
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            Kind = (global::CallaDex.Network.Proto.CombatantKind) input.ReadEnum();
            break;
          }
          case 16: {
            Id = input.ReadUInt64();
            break;
          }
        }
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            Kind = (global::CallaDex.Network.Proto.CombatantKind) input.ReadEnum();
            break;
          }
          case 16: {
            Id = input.ReadUInt64();
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class PlayerCombat : pb::IMessage<PlayerCombat>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<PlayerCombat> _parser = new pb::MessageParser<PlayerCombat>(() => new PlayerCombat());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<PlayerCombat> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[100]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public PlayerCombat() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public PlayerCombat(PlayerCombat other) : this() {
      clientId_ = other.clientId_;
      hp_ = other.hp_;
      maxHp_ = other.maxHp_;
      nextAttackAt_ = other.nextAttackAt_;
      protectedUntil_ = other.protectedUntil_;
      lastCombatEndAt_ = other.lastCombatEndAt_;
      lastDamagedAt_ = other.lastDamagedAt_;
      pursuers_ = other.pursuers_.Clone();
      pardonsUsed_ = other.pardonsUsed_;
      bowDrawnAt_ = other.bowDrawnAt_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public PlayerCombat Clone() {
      return new PlayerCombat(this);
    }

    /// <summary>Field number for the "client_id" field.</summary>
    public const int ClientIdFieldNumber = 1;
    private ulong clientId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong ClientId {
      get { return clientId_; }
      set {
        clientId_ = value;
      }
    }

    /// <summary>Field number for the "hp" field.</summary>
    public const int HpFieldNumber = 2;
    private float hp_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float Hp {
      get { return hp_; }
      set {
        hp_ = value;
      }
    }

    /// <summary>Field number for the "max_hp" field.</summary>
    public const int MaxHpFieldNumber = 3;
    private float maxHp_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float MaxHp {
      get { return maxHp_; }
      set {
        maxHp_ = value;
      }
    }

    /// <summary>Field number for the "next_attack_at" field.</summary>
    public const int NextAttackAtFieldNumber = 4;
    private double nextAttackAt_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double NextAttackAt {
      get { return nextAttackAt_; }
      set {
        nextAttackAt_ = value;
      }
    }

    /// <summary>Field number for the "protected_until" field.</summary>
    public const int ProtectedUntilFieldNumber = 5;
    private double protectedUntil_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double ProtectedUntil {
      get { return protectedUntil_; }
      set {
        protectedUntil_ = value;
      }
    }

    /// <summary>Field number for the "last_combat_end_at" field.</summary>
    public const int LastCombatEndAtFieldNumber = 6;
    private double lastCombatEndAt_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double LastCombatEndAt {
      get { return lastCombatEndAt_; }
      set {
        lastCombatEndAt_ = value;
      }
    }

    /// <summary>Field number for the "last_damaged_at" field.</summary>
    public const int LastDamagedAtFieldNumber = 7;
    private double lastDamagedAt_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double LastDamagedAt {
      get { return lastDamagedAt_; }
      set {
        lastDamagedAt_ = value;
      }
    }

    /// <summary>Field number for the "pursuers" field.</summary>
    public const int PursuersFieldNumber = 8;
    private static readonly pb::FieldCodec<ulong> _repeated_pursuers_codec
        = pb::FieldCodec.ForUInt64(66);
    private readonly pbc::RepeatedField<ulong> pursuers_ = new pbc::RepeatedField<ulong>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<ulong> Pursuers {
      get { return pursuers_; }
    }

    /// <summary>Field number for the "pardons_used" field.</summary>
    public const int PardonsUsedFieldNumber = 9;
    private uint pardonsUsed_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint PardonsUsed {
      get { return pardonsUsed_; }
      set {
        pardonsUsed_ = value;
      }
    }

    /// <summary>Field number for the "bow_drawn_at" field.</summary>
    public const int BowDrawnAtFieldNumber = 10;
    private double bowDrawnAt_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double BowDrawnAt {
      get { return bowDrawnAt_; }
      set {
        bowDrawnAt_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as PlayerCombat);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(PlayerCombat other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (ClientId != other.ClientId) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(Hp, other.Hp)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(MaxHp, other.MaxHp)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(NextAttackAt, other.NextAttackAt)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(ProtectedUntil, other.ProtectedUntil)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(LastCombatEndAt, other.LastCombatEndAt)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(LastDamagedAt, other.LastDamagedAt)) return false;
      if(!pursuers_.Equals(other.pursuers_)) return false;
      if (PardonsUsed != other.PardonsUsed) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(BowDrawnAt, other.BowDrawnAt)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (ClientId != 0UL) hash ^= ClientId.GetHashCode();
      if (Hp != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(Hp);
      if (MaxHp != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(MaxHp);
      if (NextAttackAt != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(NextAttackAt);
      if (ProtectedUntil != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(ProtectedUntil);
      if (LastCombatEndAt != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(LastCombatEndAt);
      if (LastDamagedAt != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(LastDamagedAt);
      hash ^= pursuers_.GetHashCode();
      if (PardonsUsed != 0) hash ^= PardonsUsed.GetHashCode();
      if (BowDrawnAt != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(BowDrawnAt);
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      output.WriteRawMessage(this);
    #else
      if (ClientId != 0UL) {
        output.WriteRawTag(8);
        output.WriteUInt64(ClientId);
      }
      if (Hp != 0F) {
        output.WriteRawTag(21);
        output.WriteFloat(Hp);
      }
      if (MaxHp != 0F) {
        output.WriteRawTag(29);
        output.WriteFloat(MaxHp);
      }
      if (NextAttackAt != 0D) {
        output.WriteRawTag(33);
        output.WriteDouble(NextAttackAt);
      }
      if (ProtectedUntil != 0D) {
        output.WriteRawTag(41);
        output.WriteDouble(ProtectedUntil);
      }
      if (LastCombatEndAt != 0D) {
        output.WriteRawTag(49);
        output.WriteDouble(LastCombatEndAt);
      }
      if (LastDamagedAt != 0D) {
        output.WriteRawTag(57);
        output.WriteDouble(LastDamagedAt);
      }
      pursuers_.WriteTo(output, _repeated_pursuers_codec);
      if (PardonsUsed != 0) {
        output.WriteRawTag(72);
        output.WriteUInt32(PardonsUsed);
      }
      if (BowDrawnAt != 0D) {
        output.WriteRawTag(81);
        output.WriteDouble(BowDrawnAt);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (ClientId != 0UL) {
        output.WriteRawTag(8);
        output.WriteUInt64(ClientId);
      }
      if (Hp != 0F) {
        output.WriteRawTag(21);
        output.WriteFloat(Hp);
      }
      if (MaxHp != 0F) {
        output.WriteRawTag(29);
        output.WriteFloat(MaxHp);
      }
      if (NextAttackAt != 0D) {
        output.WriteRawTag(33);
        output.WriteDouble(NextAttackAt);
      }
      if (ProtectedUntil != 0D) {
        output.WriteRawTag(41);
        output.WriteDouble(ProtectedUntil);
      }
      if (LastCombatEndAt != 0D) {
        output.WriteRawTag(49);
        output.WriteDouble(LastCombatEndAt);
      }
      if (LastDamagedAt != 0D) {
        output.WriteRawTag(57);
        output.WriteDouble(LastDamagedAt);
      }
      pursuers_.WriteTo(ref output, _repeated_pursuers_codec);
      if (PardonsUsed != 0) {
        output.WriteRawTag(72);
        output.WriteUInt32(PardonsUsed);
      }
      if (BowDrawnAt != 0D) {
        output.WriteRawTag(81);
        output.WriteDouble(BowDrawnAt);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }
    #endif

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (ClientId != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(ClientId);
      }
      if (Hp != 0F) {
        size += 1 + 4;
      }
      if (MaxHp != 0F) {
        size += 1 + 4;
      }
      if (NextAttackAt != 0D) {
        size += 1 + 8;
      }
      if (ProtectedUntil != 0D) {
        size += 1 + 8;
      }
      if (LastCombatEndAt != 0D) {
        size += 1 + 8;
      }
      if (LastDamagedAt != 0D) {
        size += 1 + 8;
      }
      size += pursuers_.CalculateSize(_repeated_pursuers_codec);
      if (PardonsUsed != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(PardonsUsed);
      }
      if (BowDrawnAt != 0D) {
        size += 1 + 8;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(PlayerCombat other) {
      if (other == null) {
        return;
      }
      if (other.ClientId != 0UL) {
        ClientId = other.ClientId;
      }
      if (other.Hp != 0F) {
        Hp = other.Hp;
      }
      if (other.MaxHp != 0F) {
        MaxHp = other.MaxHp;
      }
      if (other.NextAttackAt != 0D) {
        NextAttackAt = other.NextAttackAt;
      }
      if (other.ProtectedUntil != 0D) {
        ProtectedUntil = other.ProtectedUntil;
      }
      if (other.LastCombatEndAt != 0D) {
        LastCombatEndAt = other.LastCombatEndAt;
      }
      if (other.LastDamagedAt != 0D) {
        LastDamagedAt = other.LastDamagedAt;
      }
      pursuers_.Add(other.pursuers_);
      if (other.PardonsUsed != 0) {
        PardonsUsed = other.PardonsUsed;
      }
      if (other.BowDrawnAt != 0D) {
        BowDrawnAt = other.BowDrawnAt;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      input.ReadRawMessage(this);
    #else
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            ClientId = input.ReadUInt64();
            break;
          }
          case 21: {
            Hp = input.ReadFloat();
            break;
          }
          case 29: {
            MaxHp = input.ReadFloat();
            break;
          }
          case 33: {
            NextAttackAt = input.ReadDouble();
            break;
          }
          case 41: {
            ProtectedUntil = input.ReadDouble();
            break;
          }
          case 49: {
            LastCombatEndAt = input.ReadDouble();
            break;
          }
          case 57: {
            LastDamagedAt = input.ReadDouble();
            break;
          }
          case 66:
          case 64: {
            pursuers_.AddEntriesFrom(input, _repeated_pursuers_codec);
            break;
          }
          case 72: {
            PardonsUsed = input.ReadUInt32();
            break;
          }
          case 81: {
            BowDrawnAt = input.ReadDouble();
            break;
          }
        }
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            ClientId = input.ReadUInt64();
            break;
          }
          case 21: {
            Hp = input.ReadFloat();
            break;
          }
          case 29: {
            MaxHp = input.ReadFloat();
            break;
          }
          case 33: {
            NextAttackAt = input.ReadDouble();
            break;
          }
          case 41: {
            ProtectedUntil = input.ReadDouble();
            break;
          }
          case 49: {
            LastCombatEndAt = input.ReadDouble();
            break;
          }
          case 57: {
            LastDamagedAt = input.ReadDouble();
            break;
          }
          case 66:
          case 64: {
            pursuers_.AddEntriesFrom(ref input, _repeated_pursuers_codec);
            break;
          }
          case 72: {
            PardonsUsed = input.ReadUInt32();
            break;
          }
          case 81: {
            BowDrawnAt = input.ReadDouble();
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class BanditState : pb::IMessage<BanditState>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<BanditState> _parser = new pb::MessageParser<BanditState>(() => new BanditState());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<BanditState> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[101]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public BanditState() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public BanditState(BanditState other) : this() {
      instanceId_ = other.instanceId_;
      behavior_ = other.behavior_;
      hp_ = other.hp_;
      maxHp_ = other.maxHp_;
      targetClientId_ = other.targetClientId_;
      nextAttackAt_ = other.nextAttackAt_;
      x_ = other.x_;
      z_ = other.z_;
      yaw_ = other.yaw_;
      stolen_ = other.stolen_ != null ? other.stolen_.Clone() : null;
      kingApproachFired_ = other.kingApproachFired_;
      spawnEventId_ = other.spawnEventId_;
      theftCompleteAt_ = other.theftCompleteAt_;
      attackPending_ = other.attackPending_;
      attackStruck_ = other.attackStruck_;
      attackSequence_ = other.attackSequence_;
      role_ = other.role_;
      moveSpeed_ = other.moveSpeed_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public BanditState Clone() {
      return new BanditState(this);
    }

    /// <summary>Field number for the "instance_id" field.</summary>
    public const int InstanceIdFieldNumber = 1;
    private ulong instanceId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong InstanceId {
      get { return instanceId_; }
      set {
        instanceId_ = value;
      }
    }

    /// <summary>Field number for the "behavior" field.</summary>
    public const int BehaviorFieldNumber = 2;
    private global::CallaDex.Network.Proto.BanditBehavior behavior_ = global::CallaDex.Network.Proto.BanditBehavior.Unspecified;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.BanditBehavior Behavior {
      get { return behavior_; }
      set {
        behavior_ = value;
      }
    }

    /// <summary>Field number for the "hp" field.</summary>
    public const int HpFieldNumber = 3;
    private float hp_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float Hp {
      get { return hp_; }
      set {
        hp_ = value;
      }
    }

    /// <summary>Field number for the "max_hp" field.</summary>
    public const int MaxHpFieldNumber = 4;
    private float maxHp_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float MaxHp {
      get { return maxHp_; }
      set {
        maxHp_ = value;
      }
    }

    /// <summary>Field number for the "target_client_id" field.</summary>
    public const int TargetClientIdFieldNumber = 5;
    private ulong targetClientId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong TargetClientId {
      get { return targetClientId_; }
      set {
        targetClientId_ = value;
      }
    }

    /// <summary>Field number for the "next_attack_at" field.</summary>
    public const int NextAttackAtFieldNumber = 6;
    private double nextAttackAt_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double NextAttackAt {
      get { return nextAttackAt_; }
      set {
        nextAttackAt_ = value;
      }
    }

    /// <summary>Field number for the "x" field.</summary>
    public const int XFieldNumber = 7;
    private float x_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float X {
      get { return x_; }
      set {
        x_ = value;
      }
    }

    /// <summary>Field number for the "z" field.</summary>
    public const int ZFieldNumber = 8;
    private float z_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float Z {
      get { return z_; }
      set {
        z_ = value;
      }
    }

    /// <summary>Field number for the "yaw" field.</summary>
    public const int YawFieldNumber = 9;
    private float yaw_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float Yaw {
      get { return yaw_; }
      set {
        yaw_ = value;
      }
    }

    /// <summary>Field number for the "stolen" field.</summary>
    public const int StolenFieldNumber = 10;
    private global::CallaDex.Network.Proto.Holding stolen_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.Holding Stolen {
      get { return stolen_; }
      set {
        stolen_ = value;
      }
    }

    /// <summary>Field number for the "king_approach_fired" field.</summary>
    public const int KingApproachFiredFieldNumber = 11;
    private bool kingApproachFired_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool KingApproachFired {
      get { return kingApproachFired_; }
      set {
        kingApproachFired_ = value;
      }
    }

    /// <summary>Field number for the "spawn_event_id" field.</summary>
    public const int SpawnEventIdFieldNumber = 12;
    private ulong spawnEventId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong SpawnEventId {
      get { return spawnEventId_; }
      set {
        spawnEventId_ = value;
      }
    }

    /// <summary>Field number for the "theft_complete_at" field.</summary>
    public const int TheftCompleteAtFieldNumber = 13;
    private double theftCompleteAt_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double TheftCompleteAt {
      get { return theftCompleteAt_; }
      set {
        theftCompleteAt_ = value;
      }
    }

    /// <summary>Field number for the "attack_pending" field.</summary>
    public const int AttackPendingFieldNumber = 14;
    private bool attackPending_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool AttackPending {
      get { return attackPending_; }
      set {
        attackPending_ = value;
      }
    }

    /// <summary>Field number for the "attack_struck" field.</summary>
    public const int AttackStruckFieldNumber = 15;
    private bool attackStruck_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool AttackStruck {
      get { return attackStruck_; }
      set {
        attackStruck_ = value;
      }
    }

    /// <summary>Field number for the "attack_sequence" field.</summary>
    public const int AttackSequenceFieldNumber = 16;
    private uint attackSequence_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint AttackSequence {
      get { return attackSequence_; }
      set {
        attackSequence_ = value;
      }
    }

    /// <summary>Field number for the "role" field.</summary>
    public const int RoleFieldNumber = 17;
    private global::CallaDex.Network.Proto.BanditRole role_ = global::CallaDex.Network.Proto.BanditRole.Legacy;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.BanditRole Role {
      get { return role_; }
      set {
        role_ = value;
      }
    }

    /// <summary>Field number for the "move_speed" field.</summary>
    public const int MoveSpeedFieldNumber = 18;
    private float moveSpeed_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float MoveSpeed {
      get { return moveSpeed_; }
      set {
        moveSpeed_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as BanditState);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(BanditState other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (InstanceId != other.InstanceId) return false;
      if (Behavior != other.Behavior) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(Hp, other.Hp)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(MaxHp, other.MaxHp)) return false;
      if (TargetClientId != other.TargetClientId) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(NextAttackAt, other.NextAttackAt)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(X, other.X)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(Z, other.Z)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(Yaw, other.Yaw)) return false;
      if (!object.Equals(Stolen, other.Stolen)) return false;
      if (KingApproachFired != other.KingApproachFired) return false;
      if (SpawnEventId != other.SpawnEventId) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(TheftCompleteAt, other.TheftCompleteAt)) return false;
      if (AttackPending != other.AttackPending) return false;
      if (AttackStruck != other.AttackStruck) return false;
      if (AttackSequence != other.AttackSequence) return false;
      if (Role != other.Role) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(MoveSpeed, other.MoveSpeed)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (InstanceId != 0UL) hash ^= InstanceId.GetHashCode();
      if (Behavior != global::CallaDex.Network.Proto.BanditBehavior.Unspecified) hash ^= Behavior.GetHashCode();
      if (Hp != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(Hp);
      if (MaxHp != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(MaxHp);
      if (TargetClientId != 0UL) hash ^= TargetClientId.GetHashCode();
      if (NextAttackAt != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(NextAttackAt);
      if (X != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(X);
      if (Z != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(Z);
      if (Yaw != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(Yaw);
      if (stolen_ != null) hash ^= Stolen.GetHashCode();
      if (KingApproachFired != false) hash ^= KingApproachFired.GetHashCode();
      if (SpawnEventId != 0UL) hash ^= SpawnEventId.GetHashCode();
      if (TheftCompleteAt != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(TheftCompleteAt);
      if (AttackPending != false) hash ^= AttackPending.GetHashCode();
      if (AttackStruck != false) hash ^= AttackStruck.GetHashCode();
      if (AttackSequence != 0) hash ^= AttackSequence.GetHashCode();
      if (Role != global::CallaDex.Network.Proto.BanditRole.Legacy) hash ^= Role.GetHashCode();
      if (MoveSpeed != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(MoveSpeed);
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      output.WriteRawMessage(this);
    #else
      if (InstanceId != 0UL) {
        output.WriteRawTag(8);
        output.WriteUInt64(InstanceId);
      }
      if (Behavior != global::CallaDex.Network.Proto.BanditBehavior.Unspecified) {
        output.WriteRawTag(16);
        output.WriteEnum((int) Behavior);
      }
      if (Hp != 0F) {
        output.WriteRawTag(29);
        output.WriteFloat(Hp);
      }
      if (MaxHp != 0F) {
        output.WriteRawTag(37);
        output.WriteFloat(MaxHp);
      }
      if (TargetClientId != 0UL) {
        output.WriteRawTag(40);
        output.WriteUInt64(TargetClientId);
      }
      if (NextAttackAt != 0D) {
        output.WriteRawTag(49);
        output.WriteDouble(NextAttackAt);
      }
      if (X != 0F) {
        output.WriteRawTag(61);
        output.WriteFloat(X);
      }
      if (Z != 0F) {
        output.WriteRawTag(69);
        output.WriteFloat(Z);
      }
      if (Yaw != 0F) {
        output.WriteRawTag(77);
        output.WriteFloat(Yaw);
      }
      if (stolen_ != null) {
        output.WriteRawTag(82);
        output.WriteMessage(Stolen);
      }
      if (KingApproachFired != false) {
        output.WriteRawTag(88);
        output.WriteBool(KingApproachFired);
      }
      if (SpawnEventId != 0UL) {
        output.WriteRawTag(96);
        output.WriteUInt64(SpawnEventId);
      }
      if (TheftCompleteAt != 0D) {
        output.WriteRawTag(105);
        output.WriteDouble(TheftCompleteAt);
      }
      if (AttackPending != false) {
        output.WriteRawTag(112);
        output.WriteBool(AttackPending);
      }
      if (AttackStruck != false) {
        output.WriteRawTag(120);
        output.WriteBool(AttackStruck);
      }
      if (AttackSequence != 0) {
        output.WriteRawTag(128, 1);
        output.WriteUInt32(AttackSequence);
      }
      if (Role != global::CallaDex.Network.Proto.BanditRole.Legacy) {
        output.WriteRawTag(136, 1);
        output.WriteEnum((int) Role);
      }
      if (MoveSpeed != 0F) {
        output.WriteRawTag(149, 1);
        output.WriteFloat(MoveSpeed);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (InstanceId != 0UL) {
        output.WriteRawTag(8);
        output.WriteUInt64(InstanceId);
      }
      if (Behavior != global::CallaDex.Network.Proto.BanditBehavior.Unspecified) {
        output.WriteRawTag(16);
        output.WriteEnum((int) Behavior);
      }
      if (Hp != 0F) {
        output.WriteRawTag(29);
        output.WriteFloat(Hp);
      }
      if (MaxHp != 0F) {
        output.WriteRawTag(37);
        output.WriteFloat(MaxHp);
      }
      if (TargetClientId != 0UL) {
        output.WriteRawTag(40);
        output.WriteUInt64(TargetClientId);
      }
      if (NextAttackAt != 0D) {
        output.WriteRawTag(49);
        output.WriteDouble(NextAttackAt);
      }
      if (X != 0F) {
        output.WriteRawTag(61);
        output.WriteFloat(X);
      }
      if (Z != 0F) {
        output.WriteRawTag(69);
        output.WriteFloat(Z);
      }
      if (Yaw != 0F) {
        output.WriteRawTag(77);
        output.WriteFloat(Yaw);
      }
      if (stolen_ != null) {
        output.WriteRawTag(82);
        output.WriteMessage(Stolen);
      }
      if (KingApproachFired != false) {
        output.WriteRawTag(88);
        output.WriteBool(KingApproachFired);
      }
      if (SpawnEventId != 0UL) {
        output.WriteRawTag(96);
        output.WriteUInt64(SpawnEventId);
      }
      if (TheftCompleteAt != 0D) {
        output.WriteRawTag(105);
        output.WriteDouble(TheftCompleteAt);
      }
      if (AttackPending != false) {
        output.WriteRawTag(112);
        output.WriteBool(AttackPending);
      }
      if (AttackStruck != false) {
        output.WriteRawTag(120);
        output.WriteBool(AttackStruck);
      }
      if (AttackSequence != 0) {
        output.WriteRawTag(128, 1);
        output.WriteUInt32(AttackSequence);
      }
      if (Role != global::CallaDex.Network.Proto.BanditRole.Legacy) {
        output.WriteRawTag(136, 1);
        output.WriteEnum((int) Role);
      }
      if (MoveSpeed != 0F) {
        output.WriteRawTag(149, 1);
        output.WriteFloat(MoveSpeed);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }
    #endif

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (InstanceId != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(InstanceId);
      }
      if (Behavior != global::CallaDex.Network.Proto.BanditBehavior.Unspecified) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Behavior);
      }
      if (Hp != 0F) {
        size += 1 + 4;
      }
      if (MaxHp != 0F) {
        size += 1 + 4;
      }
      if (TargetClientId != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(TargetClientId);
      }
      if (NextAttackAt != 0D) {
        size += 1 + 8;
      }
      if (X != 0F) {
        size += 1 + 4;
      }
      if (Z != 0F) {
        size += 1 + 4;
      }
      if (Yaw != 0F) {
        size += 1 + 4;
      }
      if (stolen_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Stolen);
      }
      if (KingApproachFired != false) {
        size += 1 + 1;
      }
      if (SpawnEventId != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(SpawnEventId);
      }
      if (TheftCompleteAt != 0D) {
        size += 1 + 8;
      }
      if (AttackPending != false) {
        size += 1 + 1;
      }
      if (AttackStruck != false) {
        size += 1 + 1;
      }
      if (AttackSequence != 0) {
        size += 2 + pb::CodedOutputStream.ComputeUInt32Size(AttackSequence);
      }
      if (Role != global::CallaDex.Network.Proto.BanditRole.Legacy) {
        size += 2 + pb::CodedOutputStream.ComputeEnumSize((int) Role);
      }
      if (MoveSpeed != 0F) {
        size += 2 + 4;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(BanditState other) {
      if (other == null) {
        return;
      }
      if (other.InstanceId != 0UL) {
        InstanceId = other.InstanceId;
      }
      if (other.Behavior != global::CallaDex.Network.Proto.BanditBehavior.Unspecified) {
        Behavior = other.Behavior;
      }
      if (other.Hp != 0F) {
        Hp = other.Hp;
      }
      if (other.MaxHp != 0F) {
        MaxHp = other.MaxHp;
      }
      if (other.TargetClientId != 0UL) {
        TargetClientId = other.TargetClientId;
      }
      if (other.NextAttackAt != 0D) {
        NextAttackAt = other.NextAttackAt;
      }
      if (other.X != 0F) {
        X = other.X;
      }
      if (other.Z != 0F) {
        Z = other.Z;
      }
      if (other.Yaw != 0F) {
        Yaw = other.Yaw;
      }
      if (other.stolen_ != null) {
        if (stolen_ == null) {
          Stolen = new global::CallaDex.Network.Proto.Holding();
        }
        Stolen.MergeFrom(other.Stolen);
      }
      if (other.KingApproachFired != false) {
        KingApproachFired = other.KingApproachFired;
      }
      if (other.SpawnEventId != 0UL) {
        SpawnEventId = other.SpawnEventId;
      }
      if (other.TheftCompleteAt != 0D) {
        TheftCompleteAt = other.TheftCompleteAt;
      }
      if (other.AttackPending != false) {
        AttackPending = other.AttackPending;
      }
      if (other.AttackStruck != false) {
        AttackStruck = other.AttackStruck;
      }
      if (other.AttackSequence != 0) {
        AttackSequence = other.AttackSequence;
      }
      if (other.Role != global::CallaDex.Network.Proto.BanditRole.Legacy) {
        Role = other.Role;
      }
      if (other.MoveSpeed != 0F) {
        MoveSpeed = other.MoveSpeed;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      input.ReadRawMessage(this);
    #else
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            InstanceId = input.ReadUInt64();
            break;
          }
          case 16: {
            Behavior = (global::CallaDex.Network.Proto.BanditBehavior) input.ReadEnum();
            break;
          }
          case 29: {
            Hp = input.ReadFloat();
            break;
          }
          case 37: {
            MaxHp = input.ReadFloat();
            break;
          }
          case 40: {
            TargetClientId = input.ReadUInt64();
            break;
          }
          case 49: {
            NextAttackAt = input.ReadDouble();
            break;
          }
          case 61: {
            X = input.ReadFloat();
            break;
          }
          case 69: {
            Z = input.ReadFloat();
            break;
          }
          case 77: {
            Yaw = input.ReadFloat();
            break;
          }
          case 82: {
            if (stolen_ == null) {
              Stolen = new global::CallaDex.Network.Proto.Holding();
            }
            input.ReadMessage(Stolen);
            break;
          }
          case 88: {
            KingApproachFired = input.ReadBool();
            break;
          }
          case 96: {
            SpawnEventId = input.ReadUInt64();
            break;
          }
          case 105: {
            TheftCompleteAt = input.ReadDouble();
            break;
          }
          case 112: {
            AttackPending = input.ReadBool();
            break;
          }
          case 120: {
            AttackStruck = input.ReadBool();
            break;
          }
          case 128: {
            AttackSequence = input.ReadUInt32();
            break;
          }
          case 136: {
            Role = (global::CallaDex.Network.Proto.BanditRole) input.ReadEnum();
            break;
          }
          case 149: {
            MoveSpeed = input.ReadFloat();
            break;
          }
        }
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            InstanceId = input.ReadUInt64();
            break;
          }
          case 16: {
            Behavior = (global::CallaDex.Network.Proto.BanditBehavior) input.ReadEnum();
            break;
          }
          case 29: {
            Hp = input.ReadFloat();
            break;
          }
          case 37: {
            MaxHp = input.ReadFloat();
            break;
          }
          case 40: {
            TargetClientId = input.ReadUInt64();
            break;
          }
          case 49: {
            NextAttackAt = input.ReadDouble();
            break;
          }
          case 61: {
            X = input.ReadFloat();
            break;
          }
          case 69: {
            Z = input.ReadFloat();
            break;
          }
          case 77: {
            Yaw = input.ReadFloat();
            break;
          }
          case 82: {
            if (stolen_ == null) {
              Stolen = new global::CallaDex.Network.Proto.Holding();
            }
            input.ReadMessage(Stolen);
            break;
          }
          case 88: {
            KingApproachFired = input.ReadBool();
            break;
          }
          case 96: {
            SpawnEventId = input.ReadUInt64();
            break;
          }
          case 105: {
            TheftCompleteAt = input.ReadDouble();
            break;
          }
          case 112: {
            AttackPending = input.ReadBool();
            break;
          }
          case 120: {
            AttackStruck = input.ReadBool();
            break;
          }
          case 128: {
            AttackSequence = input.ReadUInt32();
            break;
          }
          case 136: {
            Role = (global::CallaDex.Network.Proto.BanditRole) input.ReadEnum();
            break;
          }
          case 149: {
            MoveSpeed = input.ReadFloat();
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class BanditDebris : pb::IMessage<BanditDebris>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<BanditDebris> _parser = new pb::MessageParser<BanditDebris>(() => new BanditDebris());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<BanditDebris> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[102]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public BanditDebris() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public BanditDebris(BanditDebris other) : this() {
      instanceId_ = other.instanceId_;
      x_ = other.x_;
      z_ = other.z_;
      droppedAt_ = other.droppedAt_;
      expiresAt_ = other.expiresAt_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public BanditDebris Clone() {
      return new BanditDebris(this);
    }

    /// <summary>Field number for the "instance_id" field.</summary>
    public const int InstanceIdFieldNumber = 1;
    private ulong instanceId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong InstanceId {
      get { return instanceId_; }
      set {
        instanceId_ = value;
      }
    }

    /// <summary>Field number for the "x" field.</summary>
    public const int XFieldNumber = 2;
    private float x_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float X {
      get { return x_; }
      set {
        x_ = value;
      }
    }

    /// <summary>Field number for the "z" field.</summary>
    public const int ZFieldNumber = 3;
    private float z_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float Z {
      get { return z_; }
      set {
        z_ = value;
      }
    }

    /// <summary>Field number for the "dropped_at" field.</summary>
    public const int DroppedAtFieldNumber = 4;
    private double droppedAt_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double DroppedAt {
      get { return droppedAt_; }
      set {
        droppedAt_ = value;
      }
    }

    /// <summary>Field number for the "expires_at" field.</summary>
    public const int ExpiresAtFieldNumber = 5;
    private double expiresAt_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double ExpiresAt {
      get { return expiresAt_; }
      set {
        expiresAt_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as BanditDebris);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(BanditDebris other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (InstanceId != other.InstanceId) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(X, other.X)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(Z, other.Z)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(DroppedAt, other.DroppedAt)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(ExpiresAt, other.ExpiresAt)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (InstanceId != 0UL) hash ^= InstanceId.GetHashCode();
      if (X != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(X);
      if (Z != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(Z);
      if (DroppedAt != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(DroppedAt);
      if (ExpiresAt != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(ExpiresAt);
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      output.WriteRawMessage(this);
    #else
      if (InstanceId != 0UL) {
        output.WriteRawTag(8);
        output.WriteUInt64(InstanceId);
      }
      if (X != 0F) {
        output.WriteRawTag(21);
        output.WriteFloat(X);
      }
      if (Z != 0F) {
        output.WriteRawTag(29);
        output.WriteFloat(Z);
      }
      if (DroppedAt != 0D) {
        output.WriteRawTag(33);
        output.WriteDouble(DroppedAt);
      }
      if (ExpiresAt != 0D) {
        output.WriteRawTag(41);
        output.WriteDouble(ExpiresAt);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (InstanceId != 0UL) {
        output.WriteRawTag(8);
        output.WriteUInt64(InstanceId);
      }
      if (X != 0F) {
        output.WriteRawTag(21);
        output.WriteFloat(X);
      }
      if (Z != 0F) {
        output.WriteRawTag(29);
        output.WriteFloat(Z);
      }
      if (DroppedAt != 0D) {
        output.WriteRawTag(33);
        output.WriteDouble(DroppedAt);
      }
      if (ExpiresAt != 0D) {
        output.WriteRawTag(41);
        output.WriteDouble(ExpiresAt);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }
    #endif

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (InstanceId != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(InstanceId);
      }
      if (X != 0F) {
        size += 1 + 4;
      }
      if (Z != 0F) {
        size += 1 + 4;
      }
      if (DroppedAt != 0D) {
        size += 1 + 8;
      }
      if (ExpiresAt != 0D) {
        size += 1 + 8;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(BanditDebris other) {
      if (other == null) {
        return;
      }
      if (other.InstanceId != 0UL) {
        InstanceId = other.InstanceId;
      }
      if (other.X != 0F) {
        X = other.X;
      }
      if (other.Z != 0F) {
        Z = other.Z;
      }
      if (other.DroppedAt != 0D) {
        DroppedAt = other.DroppedAt;
      }
      if (other.ExpiresAt != 0D) {
        ExpiresAt = other.ExpiresAt;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      input.ReadRawMessage(this);
    #else
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            InstanceId = input.ReadUInt64();
            break;
          }
          case 21: {
            X = input.ReadFloat();
            break;
          }
          case 29: {
            Z = input.ReadFloat();
            break;
          }
          case 33: {
            DroppedAt = input.ReadDouble();
            break;
          }
          case 41: {
            ExpiresAt = input.ReadDouble();
            break;
          }
        }
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            InstanceId = input.ReadUInt64();
            break;
          }
          case 21: {
            X = input.ReadFloat();
            break;
          }
          case 29: {
            Z = input.ReadFloat();
            break;
          }
          case 33: {
            DroppedAt = input.ReadDouble();
            break;
          }
          case 41: {
            ExpiresAt = input.ReadDouble();
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class CombatState : pb::IMessage<CombatState>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<CombatState> _parser = new pb::MessageParser<CombatState>(() => new CombatState());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<CombatState> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[104]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CombatState() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CombatState(CombatState other) : this() {
      version_ = other.version_;
      context_ = other.context_ != null ? other.context_.Clone() : null;
      players_ = other.players_.Clone();
      bandits_ = other.bandits_.Clone();
      banditDebris_ = other.banditDebris_.Clone();
      bosses_ = other.bosses_.Clone();
      bossGatherBuff_ = other.bossGatherBuff_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CombatState Clone() {
      return new CombatState(this);
    }

    /// <summary>Field number for the "version" field.</summary>
    public const int VersionFieldNumber = 1;
    private uint version_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint Version {
      get { return version_; }
      set {
        version_ = value;
      }
    }

    /// <summary>Field number for the "context" field.</summary>
    public const int ContextFieldNumber = 2;
    private global::CallaDex.Network.Proto.AdvanceContext context_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.AdvanceContext Context {
      get { return context_; }
      set {
        context_ = value;
      }
    }

    /// <summary>Field number for the "players" field.</summary>
    public const int PlayersFieldNumber = 3;
    private static readonly pb::FieldCodec<global::CallaDex.Network.Proto.PlayerCombat> _repeated_players_codec
        = pb::FieldCodec.ForMessage(26, global::CallaDex.Network.Proto.PlayerCombat.Parser);
    private readonly pbc::RepeatedField<global::CallaDex.Network.Proto.PlayerCombat> players_ = new pbc::RepeatedField<global::CallaDex.Network.Proto.PlayerCombat>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<global::CallaDex.Network.Proto.PlayerCombat> Players {
      get { return players_; }
    }

    /// <summary>Field number for the "bandits" field.</summary>
    public const int BanditsFieldNumber = 4;
    private static readonly pb::FieldCodec<global::CallaDex.Network.Proto.BanditState> _repeated_bandits_codec
        = pb::FieldCodec.ForMessage(34, global::CallaDex.Network.Proto.BanditState.Parser);
    private readonly pbc::RepeatedField<global::CallaDex.Network.Proto.BanditState> bandits_ = new pbc::RepeatedField<global::CallaDex.Network.Proto.BanditState>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<global::CallaDex.Network.Proto.BanditState> Bandits {
      get { return bandits_; }
    }

    /// <summary>Field number for the "bandit_debris" field.</summary>
    public const int BanditDebrisFieldNumber = 5;
    private static readonly pb::FieldCodec<global::CallaDex.Network.Proto.BanditDebris> _repeated_banditDebris_codec
        = pb::FieldCodec.ForMessage(42, global::CallaDex.Network.Proto.BanditDebris.Parser);
    private readonly pbc::RepeatedField<global::CallaDex.Network.Proto.BanditDebris> banditDebris_ = new pbc::RepeatedField<global::CallaDex.Network.Proto.BanditDebris>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<global::CallaDex.Network.Proto.BanditDebris> BanditDebris {
      get { return banditDebris_; }
    }

    /// <summary>Field number for the "bosses" field.</summary>
    public const int BossesFieldNumber = 6;
    private static readonly pb::FieldCodec<global::CallaDex.Network.Proto.BossState> _repeated_bosses_codec
        = pb::FieldCodec.ForMessage(50, global::CallaDex.Network.Proto.BossState.Parser);
    private readonly pbc::RepeatedField<global::CallaDex.Network.Proto.BossState> bosses_ = new pbc::RepeatedField<global::CallaDex.Network.Proto.BossState>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<global::CallaDex.Network.Proto.BossState> Bosses {
      get { return bosses_; }
    }

    /// <summary>Field number for the "boss_gather_buff" field.</summary>
    public const int BossGatherBuffFieldNumber = 7;
    private bool bossGatherBuff_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool BossGatherBuff {
      get { return bossGatherBuff_; }
      set {
        bossGatherBuff_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as CombatState);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(CombatState other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Version != other.Version) return false;
      if (!object.Equals(Context, other.Context)) return false;
      if(!players_.Equals(other.players_)) return false;
      if(!bandits_.Equals(other.bandits_)) return false;
      if(!banditDebris_.Equals(other.banditDebris_)) return false;
      if(!bosses_.Equals(other.bosses_)) return false;
      if (BossGatherBuff != other.BossGatherBuff) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (Version != 0) hash ^= Version.GetHashCode();
      if (context_ != null) hash ^= Context.GetHashCode();
      hash ^= players_.GetHashCode();
      hash ^= bandits_.GetHashCode();
      hash ^= banditDebris_.GetHashCode();
      hash ^= bosses_.GetHashCode();
      if (BossGatherBuff != false) hash ^= BossGatherBuff.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      output.WriteRawMessage(this);
    #else
      if (Version != 0) {
        output.WriteRawTag(8);
        output.WriteUInt32(Version);
      }
      if (context_ != null) {
        output.WriteRawTag(18);
        output.WriteMessage(Context);
      }
      players_.WriteTo(output, _repeated_players_codec);
      bandits_.WriteTo(output, _repeated_bandits_codec);
      banditDebris_.WriteTo(output, _repeated_banditDebris_codec);
      bosses_.WriteTo(output, _repeated_bosses_codec);
      if (BossGatherBuff != false) {
        output.WriteRawTag(56);
        output.WriteBool(BossGatherBuff);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (Version != 0) {
        output.WriteRawTag(8);
        output.WriteUInt32(Version);
      }
      if (context_ != null) {
        output.WriteRawTag(18);
        output.WriteMessage(Context);
      }
      players_.WriteTo(ref output, _repeated_players_codec);
      bandits_.WriteTo(ref output, _repeated_bandits_codec);
      banditDebris_.WriteTo(ref output, _repeated_banditDebris_codec);
      bosses_.WriteTo(ref output, _repeated_bosses_codec);
      if (BossGatherBuff != false) {
        output.WriteRawTag(56);
        output.WriteBool(BossGatherBuff);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }
    #endif

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (Version != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(Version);
      }
      if (context_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Context);
      }
      size += players_.CalculateSize(_repeated_players_codec);
      size += bandits_.CalculateSize(_repeated_bandits_codec);
      size += banditDebris_.CalculateSize(_repeated_banditDebris_codec);
      size += bosses_.CalculateSize(_repeated_bosses_codec);
      if (BossGatherBuff != false) {
        size += 1 + 1;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(CombatState other) {
      if (other == null) {
        return;
      }
      if (other.Version != 0) {
        Version = other.Version;
      }
      if (other.context_ != null) {
        if (context_ == null) {
          Context = new global::CallaDex.Network.Proto.AdvanceContext();
        }
        Context.MergeFrom(other.Context);
      }
      players_.Add(other.players_);
      bandits_.Add(other.bandits_);
      banditDebris_.Add(other.banditDebris_);
      bosses_.Add(other.bosses_);
      if (other.BossGatherBuff != false) {
        BossGatherBuff = other.BossGatherBuff;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      input.ReadRawMessage(this);
    #else
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            Version = input.ReadUInt32();
            break;
          }
          case 18: {
            if (context_ == null) {
              Context = new global::CallaDex.Network.Proto.AdvanceContext();
            }
            input.ReadMessage(Context);
            break;
          }
          case 26: {
            players_.AddEntriesFrom(input, _repeated_players_codec);
            break;
          }
          case 34: {
            bandits_.AddEntriesFrom(input, _repeated_bandits_codec);
            break;
          }
          case 42: {
            banditDebris_.AddEntriesFrom(input, _repeated_banditDebris_codec);
            break;
          }
          case 50: {
            bosses_.AddEntriesFrom(input, _repeated_bosses_codec);
            break;
          }
          case 56: {
            BossGatherBuff = input.ReadBool();
            break;
          }
        }
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            Version = input.ReadUInt32();
            break;
          }
          case 18: {
            if (context_ == null) {
              Context = new global::CallaDex.Network.Proto.AdvanceContext();
            }
            input.ReadMessage(Context);
            break;
          }
          case 26: {
            players_.AddEntriesFrom(ref input, _repeated_players_codec);
            break;
          }
          case 34: {
            bandits_.AddEntriesFrom(ref input, _repeated_bandits_codec);
            break;
          }
          case 42: {
            banditDebris_.AddEntriesFrom(ref input, _repeated_banditDebris_codec);
            break;
          }
          case 50: {
            bosses_.AddEntriesFrom(ref input, _repeated_bosses_codec);
            break;
          }
          case 56: {
            BossGatherBuff = input.ReadBool();
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class AttackRequest : pb::IMessage<AttackRequest>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<AttackRequest> _parser = new pb::MessageParser<AttackRequest>(() => new AttackRequest());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<AttackRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[105]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public AttackRequest() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public AttackRequest(AttackRequest other) : this() {
      context_ = other.context_ != null ? other.context_.Clone() : null;
      requestId_ = other.requestId_;
      kind_ = other.kind_;
      aimYaw_ = other.aimYaw_;
      aimPitch_ = other.aimPitch_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public AttackRequest Clone() {
      return new AttackRequest(this);
    }

    /// <summary>Field number for the "context" field.</summary>
    public const int ContextFieldNumber = 1;
    private global::CallaDex.Network.Proto.AdvanceContext context_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.AdvanceContext Context {
      get { return context_; }
      set {
        context_ = value;
      }
    }

    /// <summary>Field number for the "request_id" field.</summary>
    public const int RequestIdFieldNumber = 2;
    private uint requestId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint RequestId {
      get { return requestId_; }
      set {
        requestId_ = value;
      }
    }

    /// <summary>Field number for the "kind" field.</summary>
    public const int KindFieldNumber = 3;
    private global::CallaDex.Network.Proto.AttackKind kind_ = global::CallaDex.Network.Proto.AttackKind.Unspecified;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.AttackKind Kind {
      get { return kind_; }
      set {
        kind_ = value;
      }
    }

    /// <summary>Field number for the "aim_yaw" field.</summary>
    public const int AimYawFieldNumber = 4;
    private float aimYaw_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float AimYaw {
      get { return aimYaw_; }
      set {
        aimYaw_ = value;
      }
    }

    /// <summary>Field number for the "aim_pitch" field.</summary>
    public const int AimPitchFieldNumber = 5;
    private float aimPitch_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float AimPitch {
      get { return aimPitch_; }
      set {
        aimPitch_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as AttackRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(AttackRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (!object.Equals(Context, other.Context)) return false;
      if (RequestId != other.RequestId) return false;
      if (Kind != other.Kind) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(AimYaw, other.AimYaw)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(AimPitch, other.AimPitch)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (context_ != null) hash ^= Context.GetHashCode();
      if (RequestId != 0) hash ^= RequestId.GetHashCode();
      if (Kind != global::CallaDex.Network.Proto.AttackKind.Unspecified) hash ^= Kind.GetHashCode();
      if (AimYaw != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(AimYaw);
      if (AimPitch != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(AimPitch);
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      output.WriteRawMessage(this);
    #else
      if (context_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(Context);
      }
      if (RequestId != 0) {
        output.WriteRawTag(16);
        output.WriteUInt32(RequestId);
      }
      if (Kind != global::CallaDex.Network.Proto.AttackKind.Unspecified) {
        output.WriteRawTag(24);
        output.WriteEnum((int) Kind);
      }
      if (AimYaw != 0F) {
        output.WriteRawTag(37);
        output.WriteFloat(AimYaw);
      }
      if (AimPitch != 0F) {
        output.WriteRawTag(45);
        output.WriteFloat(AimPitch);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (context_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(Context);
      }
      if (RequestId != 0) {
        output.WriteRawTag(16);
        output.WriteUInt32(RequestId);
      }
      if (Kind != global::CallaDex.Network.Proto.AttackKind.Unspecified) {
        output.WriteRawTag(24);
        output.WriteEnum((int) Kind);
      }
      if (AimYaw != 0F) {
        output.WriteRawTag(37);
        output.WriteFloat(AimYaw);
      }
      if (AimPitch != 0F) {
        output.WriteRawTag(45);
        output.WriteFloat(AimPitch);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }
    #endif

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (context_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Context);
      }
      if (RequestId != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(RequestId);
      }
      if (Kind != global::CallaDex.Network.Proto.AttackKind.Unspecified) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Kind);
      }
      if (AimYaw != 0F) {
        size += 1 + 4;
      }
      if (AimPitch != 0F) {
        size += 1 + 4;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(AttackRequest other) {
      if (other == null) {
        return;
      }
      if (other.context_ != null) {
        if (context_ == null) {
          Context = new global::CallaDex.Network.Proto.AdvanceContext();
        }
        Context.MergeFrom(other.Context);
      }
      if (other.RequestId != 0) {
        RequestId = other.RequestId;
      }
      if (other.Kind != global::CallaDex.Network.Proto.AttackKind.Unspecified) {
        Kind = other.Kind;
      }
      if (other.AimYaw != 0F) {
        AimYaw = other.AimYaw;
      }
      if (other.AimPitch != 0F) {
        AimPitch = other.AimPitch;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      input.ReadRawMessage(this);
    #else
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            if (context_ == null) {
              Context = new global::CallaDex.Network.Proto.AdvanceContext();
            }
            input.ReadMessage(Context);
            break;
          }
          case 16: {
            RequestId = input.ReadUInt32();
            break;
          }
          case 24: {
            Kind = (global::CallaDex.Network.Proto.AttackKind) input.ReadEnum();
            break;
          }
          case 37: {
            AimYaw = input.ReadFloat();
            break;
          }
          case 45: {
            AimPitch = input.ReadFloat();
            break;
          }
        }
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            if (context_ == null) {
              Context = new global::CallaDex.Network.Proto.AdvanceContext();
            }
            input.ReadMessage(Context);
            break;
          }
          case 16: {
            RequestId = input.ReadUInt32();
            break;
          }
          case 24: {
            Kind = (global::CallaDex.Network.Proto.AttackKind) input.ReadEnum();
            break;
          }
          case 37: {
            AimYaw = input.ReadFloat();
            break;
          }
          case 45: {
            AimPitch = input.ReadFloat();
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class ArrowFired : pb::IMessage<ArrowFired>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<ArrowFired> _parser = new pb::MessageParser<ArrowFired>(() => new ArrowFired());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<ArrowFired> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[106]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ArrowFired() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ArrowFired(ArrowFired other) : this() {
      context_ = other.context_ != null ? other.context_.Clone() : null;
      arrowId_ = other.arrowId_;
      shooterId_ = other.shooterId_;
      requestId_ = other.requestId_;
      originX_ = other.originX_;
      originY_ = other.originY_;
      originZ_ = other.originZ_;
      velocityX_ = other.velocityX_;
      velocityY_ = other.velocityY_;
      velocityZ_ = other.velocityZ_;
      firedAt_ = other.firedAt_;
      charge_ = other.charge_;
      damage_ = other.damage_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ArrowFired Clone() {
      return new ArrowFired(this);
    }

    /// <summary>Field number for the "context" field.</summary>
    public const int ContextFieldNumber = 1;
    private global::CallaDex.Network.Proto.AdvanceContext context_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.AdvanceContext Context {
      get { return context_; }
      set {
        context_ = value;
      }
    }

    /// <summary>Field number for the "arrow_id" field.</summary>
    public const int ArrowIdFieldNumber = 2;
    private ulong arrowId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong ArrowId {
      get { return arrowId_; }
      set {
        arrowId_ = value;
      }
    }

    /// <summary>Field number for the "shooter_id" field.</summary>
    public const int ShooterIdFieldNumber = 3;
    private ulong shooterId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong ShooterId {
      get { return shooterId_; }
      set {
        shooterId_ = value;
      }
    }

    /// <summary>Field number for the "request_id" field.</summary>
    public const int RequestIdFieldNumber = 4;
    private uint requestId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint RequestId {
      get { return requestId_; }
      set {
        requestId_ = value;
      }
    }

    /// <summary>Field number for the "origin_x" field.</summary>
    public const int OriginXFieldNumber = 5;
    private float originX_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float OriginX {
      get { return originX_; }
      set {
        originX_ = value;
      }
    }

    /// <summary>Field number for the "origin_y" field.</summary>
    public const int OriginYFieldNumber = 6;
    private float originY_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float OriginY {
      get { return originY_; }
      set {
        originY_ = value;
      }
    }

    /// <summary>Field number for the "origin_z" field.</summary>
    public const int OriginZFieldNumber = 7;
    private float originZ_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float OriginZ {
      get { return originZ_; }
      set {
        originZ_ = value;
      }
    }

    /// <summary>Field number for the "velocity_x" field.</summary>
    public const int VelocityXFieldNumber = 8;
    private float velocityX_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float VelocityX {
      get { return velocityX_; }
      set {
        velocityX_ = value;
      }
    }

    /// <summary>Field number for the "velocity_y" field.</summary>
    public const int VelocityYFieldNumber = 9;
    private float velocityY_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float VelocityY {
      get { return velocityY_; }
      set {
        velocityY_ = value;
      }
    }

    /// <summary>Field number for the "velocity_z" field.</summary>
    public const int VelocityZFieldNumber = 10;
    private float velocityZ_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float VelocityZ {
      get { return velocityZ_; }
      set {
        velocityZ_ = value;
      }
    }

    /// <summary>Field number for the "fired_at" field.</summary>
    public const int FiredAtFieldNumber = 11;
    private double firedAt_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double FiredAt {
      get { return firedAt_; }
      set {
        firedAt_ = value;
      }
    }

    /// <summary>Field number for the "charge" field.</summary>
    public const int ChargeFieldNumber = 12;
    private float charge_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float Charge {
      get { return charge_; }
      set {
        charge_ = value;
      }
    }

    /// <summary>Field number for the "damage" field.</summary>
    public const int DamageFieldNumber = 13;
    private float damage_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float Damage {
      get { return damage_; }
      set {
        damage_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as ArrowFired);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(ArrowFired other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (!object.Equals(Context, other.Context)) return false;
      if (ArrowId != other.ArrowId) return false;
      if (ShooterId != other.ShooterId) return false;
      if (RequestId != other.RequestId) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(OriginX, other.OriginX)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(OriginY, other.OriginY)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(OriginZ, other.OriginZ)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(VelocityX, other.VelocityX)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(VelocityY, other.VelocityY)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(VelocityZ, other.VelocityZ)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(FiredAt, other.FiredAt)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(Charge, other.Charge)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(Damage, other.Damage)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (context_ != null) hash ^= Context.GetHashCode();
      if (ArrowId != 0UL) hash ^= ArrowId.GetHashCode();
      if (ShooterId != 0UL) hash ^= ShooterId.GetHashCode();
      if (RequestId != 0) hash ^= RequestId.GetHashCode();
      if (OriginX != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(OriginX);
      if (OriginY != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(OriginY);
      if (OriginZ != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(OriginZ);
      if (VelocityX != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(VelocityX);
      if (VelocityY != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(VelocityY);
      if (VelocityZ != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(VelocityZ);
      if (FiredAt != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(FiredAt);
      if (Charge != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(Charge);
      if (Damage != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(Damage);
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      output.WriteRawMessage(this);
    #else
      if (context_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(Context);
      }
      if (ArrowId != 0UL) {
        output.WriteRawTag(16);
        output.WriteUInt64(ArrowId);
      }
      if (ShooterId != 0UL) {
        output.WriteRawTag(24);
        output.WriteUInt64(ShooterId);
      }
      if (RequestId != 0) {
        output.WriteRawTag(32);
        output.WriteUInt32(RequestId);
      }
      if (OriginX != 0F) {
        output.WriteRawTag(45);
        output.WriteFloat(OriginX);
      }
      if (OriginY != 0F) {
        output.WriteRawTag(53);
        output.WriteFloat(OriginY);
      }
      if (OriginZ != 0F) {
        output.WriteRawTag(61);
        output.WriteFloat(OriginZ);
      }
      if (VelocityX != 0F) {
        output.WriteRawTag(69);
        output.WriteFloat(VelocityX);
      }
      if (VelocityY != 0F) {
        output.WriteRawTag(77);
        output.WriteFloat(VelocityY);
      }
      if (VelocityZ != 0F) {
        output.WriteRawTag(85);
        output.WriteFloat(VelocityZ);
      }
      if (FiredAt != 0D) {
        output.WriteRawTag(89);
        output.WriteDouble(FiredAt);
      }
      if (Charge != 0F) {
        output.WriteRawTag(101);
        output.WriteFloat(Charge);
      }
      if (Damage != 0F) {
        output.WriteRawTag(109);
        output.WriteFloat(Damage);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (context_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(Context);
      }
      if (ArrowId != 0UL) {
        output.WriteRawTag(16);
        output.WriteUInt64(ArrowId);
      }
      if (ShooterId != 0UL) {
        output.WriteRawTag(24);
        output.WriteUInt64(ShooterId);
      }
      if (RequestId != 0) {
        output.WriteRawTag(32);
        output.WriteUInt32(RequestId);
      }
      if (OriginX != 0F) {
        output.WriteRawTag(45);
        output.WriteFloat(OriginX);
      }
      if (OriginY != 0F) {
        output.WriteRawTag(53);
        output.WriteFloat(OriginY);
      }
      if (OriginZ != 0F) {
        output.WriteRawTag(61);
        output.WriteFloat(OriginZ);
      }
      if (VelocityX != 0F) {
        output.WriteRawTag(69);
        output.WriteFloat(VelocityX);
      }
      if (VelocityY != 0F) {
        output.WriteRawTag(77);
        output.WriteFloat(VelocityY);
      }
      if (VelocityZ != 0F) {
        output.WriteRawTag(85);
        output.WriteFloat(VelocityZ);
      }
      if (FiredAt != 0D) {
        output.WriteRawTag(89);
        output.WriteDouble(FiredAt);
      }
      if (Charge != 0F) {
        output.WriteRawTag(101);
        output.WriteFloat(Charge);
      }
      if (Damage != 0F) {
        output.WriteRawTag(109);
        output.WriteFloat(Damage);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }
    #endif

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (context_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Context);
      }
      if (ArrowId != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(ArrowId);
      }
      if (ShooterId != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(ShooterId);
      }
      if (RequestId != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(RequestId);
      }
      if (OriginX != 0F) {
        size += 1 + 4;
      }
      if (OriginY != 0F) {
        size += 1 + 4;
      }
      if (OriginZ != 0F) {
        size += 1 + 4;
      }
      if (VelocityX != 0F) {
        size += 1 + 4;
      }
      if (VelocityY != 0F) {
        size += 1 + 4;
      }
      if (VelocityZ != 0F) {
        size += 1 + 4;
      }
      if (FiredAt != 0D) {
        size += 1 + 8;
      }
      if (Charge != 0F) {
        size += 1 + 4;
      }
      if (Damage != 0F) {
        size += 1 + 4;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(ArrowFired other) {
      if (other == null) {
        return;
      }
      if (other.context_ != null) {
        if (context_ == null) {
          Context = new global::CallaDex.Network.Proto.AdvanceContext();
        }
        Context.MergeFrom(other.Context);
      }
      if (other.ArrowId != 0UL) {
        ArrowId = other.ArrowId;
      }
      if (other.ShooterId != 0UL) {
        ShooterId = other.ShooterId;
      }
      if (other.RequestId != 0) {
        RequestId = other.RequestId;
      }
      if (other.OriginX != 0F) {
        OriginX = other.OriginX;
      }
      if (other.OriginY != 0F) {
        OriginY = other.OriginY;
      }
      if (other.OriginZ != 0F) {
        OriginZ = other.OriginZ;
      }
      if (other.VelocityX != 0F) {
        VelocityX = other.VelocityX;
      }
      if (other.VelocityY != 0F) {
        VelocityY = other.VelocityY;
      }
      if (other.VelocityZ != 0F) {
        VelocityZ = other.VelocityZ;
      }
      if (other.FiredAt != 0D) {
        FiredAt = other.FiredAt;
      }
      if (other.Charge != 0F) {
        Charge = other.Charge;
      }
      if (other.Damage != 0F) {
        Damage = other.Damage;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      input.ReadRawMessage(this);
    #else
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            if (context_ == null) {
              Context = new global::CallaDex.Network.Proto.AdvanceContext();
            }
            input.ReadMessage(Context);
            break;
          }
          case 16: {
            ArrowId = input.ReadUInt64();
            break;
          }
          case 24: {
            ShooterId = input.ReadUInt64();
            break;
          }
          case 32: {
            RequestId = input.ReadUInt32();
            break;
          }
          case 45: {
            OriginX = input.ReadFloat();
            break;
          }
          case 53: {
            OriginY = input.ReadFloat();
            break;
          }
          case 61: {
            OriginZ = input.ReadFloat();
            break;
          }
          case 69: {
            VelocityX = input.ReadFloat();
            break;
          }
          case 77: {
            VelocityY = input.ReadFloat();
            break;
          }
          case 85: {
            VelocityZ = input.ReadFloat();
            break;
          }
          case 89: {
            FiredAt = input.ReadDouble();
            break;
          }
          case 101: {
            Charge = input.ReadFloat();
            break;
          }
          case 109: {
            Damage = input.ReadFloat();
            break;
          }
        }
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            if (context_ == null) {
              Context = new global::CallaDex.Network.Proto.AdvanceContext();
            }
            input.ReadMessage(Context);
            break;
          }
          case 16: {
            ArrowId = input.ReadUInt64();
            break;
          }
          case 24: {
            ShooterId = input.ReadUInt64();
            break;
          }
          case 32: {
            RequestId = input.ReadUInt32();
            break;
          }
          case 45: {
            OriginX = input.ReadFloat();
            break;
          }
          case 53: {
            OriginY = input.ReadFloat();
            break;
          }
          case 61: {
            OriginZ = input.ReadFloat();
            break;
          }
          case 69: {
            VelocityX = input.ReadFloat();
            break;
          }
          case 77: {
            VelocityY = input.ReadFloat();
            break;
          }
          case 85: {
            VelocityZ = input.ReadFloat();
            break;
          }
          case 89: {
            FiredAt = input.ReadDouble();
            break;
          }
          case 101: {
            Charge = input.ReadFloat();
            break;
          }
          case 109: {
            Damage = input.ReadFloat();
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class ArrowEnded : pb::IMessage<ArrowEnded>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<ArrowEnded> _parser = new pb::MessageParser<ArrowEnded>(() => new ArrowEnded());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<ArrowEnded> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[107]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ArrowEnded() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ArrowEnded(ArrowEnded other) : this() {
      context_ = other.context_ != null ? other.context_.Clone() : null;
      arrowId_ = other.arrowId_;
      reason_ = other.reason_;
      endedAt_ = other.endedAt_;
      x_ = other.x_;
      y_ = other.y_;
      z_ = other.z_;
      target_ = other.target_ != null ? other.target_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ArrowEnded Clone() {
      return new ArrowEnded(this);
    }

    /// <summary>Field number for the "context" field.</summary>
    public const int ContextFieldNumber = 1;
    private global::CallaDex.Network.Proto.AdvanceContext context_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.AdvanceContext Context {
      get { return context_; }
      set {
        context_ = value;
      }
    }

    /// <summary>Field number for the "arrow_id" field.</summary>
    public const int ArrowIdFieldNumber = 2;
    private ulong arrowId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong ArrowId {
      get { return arrowId_; }
      set {
        arrowId_ = value;
      }
    }

    /// <summary>Field number for the "reason" field.</summary>
    public const int ReasonFieldNumber = 3;
    private global::CallaDex.Network.Proto.ArrowEndReason reason_ = global::CallaDex.Network.Proto.ArrowEndReason.Unspecified;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.ArrowEndReason Reason {
      get { return reason_; }
      set {
        reason_ = value;
      }
    }

    /// <summary>Field number for the "ended_at" field.</summary>
    public const int EndedAtFieldNumber = 4;
    private double endedAt_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double EndedAt {
      get { return endedAt_; }
      set {
        endedAt_ = value;
      }
    }

    /// <summary>Field number for the "x" field.</summary>
    public const int XFieldNumber = 5;
    private float x_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float X {
      get { return x_; }
      set {
        x_ = value;
      }
    }

    /// <summary>Field number for the "y" field.</summary>
    public const int YFieldNumber = 6;
    private float y_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float Y {
      get { return y_; }
      set {
        y_ = value;
      }
    }

    /// <summary>Field number for the "z" field.</summary>
    public const int ZFieldNumber = 7;
    private float z_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float Z {
      get { return z_; }
      set {
        z_ = value;
      }
    }

    /// <summary>Field number for the "target" field.</summary>
    public const int TargetFieldNumber = 8;
    private global::CallaDex.Network.Proto.CombatantRef target_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.CombatantRef Target {
      get { return target_; }
      set {
        target_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as ArrowEnded);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(ArrowEnded other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (!object.Equals(Context, other.Context)) return false;
      if (ArrowId != other.ArrowId) return false;
      if (Reason != other.Reason) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(EndedAt, other.EndedAt)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(X, other.X)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(Y, other.Y)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(Z, other.Z)) return false;
      if (!object.Equals(Target, other.Target)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (context_ != null) hash ^= Context.GetHashCode();
      if (ArrowId != 0UL) hash ^= ArrowId.GetHashCode();
      if (Reason != global::CallaDex.Network.Proto.ArrowEndReason.Unspecified) hash ^= Reason.GetHashCode();
      if (EndedAt != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(EndedAt);
      if (X != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(X);
      if (Y != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(Y);
      if (Z != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(Z);
      if (target_ != null) hash ^= Target.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      output.WriteRawMessage(this);
    #else
      if (context_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(Context);
      }
      if (ArrowId != 0UL) {
        output.WriteRawTag(16);
        output.WriteUInt64(ArrowId);
      }
      if (Reason != global::CallaDex.Network.Proto.ArrowEndReason.Unspecified) {
        output.WriteRawTag(24);
        output.WriteEnum((int) Reason);
      }
      if (EndedAt != 0D) {
        output.WriteRawTag(33);
        output.WriteDouble(EndedAt);
      }
      if (X != 0F) {
        output.WriteRawTag(45);
        output.WriteFloat(X);
      }
      if (Y != 0F) {
        output.WriteRawTag(53);
        output.WriteFloat(Y);
      }
      if (Z != 0F) {
        output.WriteRawTag(61);
        output.WriteFloat(Z);
      }
      if (target_ != null) {
        output.WriteRawTag(66);
        output.WriteMessage(Target);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (context_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(Context);
      }
      if (ArrowId != 0UL) {
        output.WriteRawTag(16);
        output.WriteUInt64(ArrowId);
      }
      if (Reason != global::CallaDex.Network.Proto.ArrowEndReason.Unspecified) {
        output.WriteRawTag(24);
        output.WriteEnum((int) Reason);
      }
      if (EndedAt != 0D) {
        output.WriteRawTag(33);
        output.WriteDouble(EndedAt);
      }
      if (X != 0F) {
        output.WriteRawTag(45);
        output.WriteFloat(X);
      }
      if (Y != 0F) {
        output.WriteRawTag(53);
        output.WriteFloat(Y);
      }
      if (Z != 0F) {
        output.WriteRawTag(61);
        output.WriteFloat(Z);
      }
      if (target_ != null) {
        output.WriteRawTag(66);
        output.WriteMessage(Target);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }
    #endif

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (context_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Context);
      }
      if (ArrowId != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(ArrowId);
      }
      if (Reason != global::CallaDex.Network.Proto.ArrowEndReason.Unspecified) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Reason);
      }
      if (EndedAt != 0D) {
        size += 1 + 8;
      }
      if (X != 0F) {
        size += 1 + 4;
      }
      if (Y != 0F) {
        size += 1 + 4;
      }
      if (Z != 0F) {
        size += 1 + 4;
      }
      if (target_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Target);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(ArrowEnded other) {
      if (other == null) {
        return;
      }
      if (other.context_ != null) {
        if (context_ == null) {
          Context = new global::CallaDex.Network.Proto.AdvanceContext();
        }
        Context.MergeFrom(other.Context);
      }
      if (other.ArrowId != 0UL) {
        ArrowId = other.ArrowId;
      }
      if (other.Reason != global::CallaDex.Network.Proto.ArrowEndReason.Unspecified) {
        Reason = other.Reason;
      }
      if (other.EndedAt != 0D) {
        EndedAt = other.EndedAt;
      }
      if (other.X != 0F) {
        X = other.X;
      }
      if (other.Y != 0F) {
        Y = other.Y;
      }
      if (other.Z != 0F) {
        Z = other.Z;
      }
      if (other.target_ != null) {
        if (target_ == null) {
          Target = new global::CallaDex.Network.Proto.CombatantRef();
        }
        Target.MergeFrom(other.Target);
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      input.ReadRawMessage(this);
    #else
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            if (context_ == null) {
              Context = new global::CallaDex.Network.Proto.AdvanceContext();
            }
            input.ReadMessage(Context);
            break;
          }
          case 16: {
            ArrowId = input.ReadUInt64();
            break;
          }
          case 24: {
            Reason = (global::CallaDex.Network.Proto.ArrowEndReason) input.ReadEnum();
            break;
          }
          case 33: {
            EndedAt = input.ReadDouble();
            break;
          }
          case 45: {
            X = input.ReadFloat();
            break;
          }
          case 53: {
            Y = input.ReadFloat();
            break;
          }
          case 61: {
            Z = input.ReadFloat();
            break;
          }
          case 66: {
            if (target_ == null) {
              Target = new global::CallaDex.Network.Proto.CombatantRef();
            }
            input.ReadMessage(Target);
            break;
          }
        }
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            if (context_ == null) {
              Context = new global::CallaDex.Network.Proto.AdvanceContext();
            }
            input.ReadMessage(Context);
            break;
          }
          case 16: {
            ArrowId = input.ReadUInt64();
            break;
          }
          case 24: {
            Reason = (global::CallaDex.Network.Proto.ArrowEndReason) input.ReadEnum();
            break;
          }
          case 33: {
            EndedAt = input.ReadDouble();
            break;
          }
          case 45: {
            X = input.ReadFloat();
            break;
          }
          case 53: {
            Y = input.ReadFloat();
            break;
          }
          case 61: {
            Z = input.ReadFloat();
            break;
          }
          case 66: {
            if (target_ == null) {
              Target = new global::CallaDex.Network.Proto.CombatantRef();
            }
            input.ReadMessage(Target);
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class CombatEvent : pb::IMessage<CombatEvent>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<CombatEvent> _parser = new pb::MessageParser<CombatEvent>(() => new CombatEvent());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<CombatEvent> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[108]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CombatEvent() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CombatEvent(CombatEvent other) : this() {
      context_ = other.context_ != null ? other.context_.Clone() : null;
      eventId_ = other.eventId_;
      attacker_ = other.attacker_ != null ? other.attacker_.Clone() : null;
      target_ = other.target_ != null ? other.target_.Clone() : null;
      requestId_ = other.requestId_;
      outcome_ = other.outcome_;
      damage_ = other.damage_;
      targetHpAfter_ = other.targetHpAfter_;
      hitAt_ = other.hitAt_;
      weapon_ = other.weapon_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CombatEvent Clone() {
      return new CombatEvent(this);
    }

    /// <summary>Field number for the "context" field.</summary>
    public const int ContextFieldNumber = 1;
    private global::CallaDex.Network.Proto.AdvanceContext context_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.AdvanceContext Context {
      get { return context_; }
      set {
        context_ = value;
      }
    }

    /// <summary>Field number for the "event_id" field.</summary>
    public const int EventIdFieldNumber = 2;
    private ulong eventId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong EventId {
      get { return eventId_; }
      set {
        eventId_ = value;
      }
    }

    /// <summary>Field number for the "attacker" field.</summary>
    public const int AttackerFieldNumber = 3;
    private global::CallaDex.Network.Proto.CombatantRef attacker_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.CombatantRef Attacker {
      get { return attacker_; }
      set {
        attacker_ = value;
      }
    }

    /// <summary>Field number for the "target" field.</summary>
    public const int TargetFieldNumber = 4;
    private global::CallaDex.Network.Proto.CombatantRef target_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.CombatantRef Target {
      get { return target_; }
      set {
        target_ = value;
      }
    }

    /// <summary>Field number for the "request_id" field.</summary>
    public const int RequestIdFieldNumber = 5;
    private uint requestId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint RequestId {
      get { return requestId_; }
      set {
        requestId_ = value;
      }
    }

    /// <summary>Field number for the "outcome" field.</summary>
    public const int OutcomeFieldNumber = 6;
    private global::CallaDex.Network.Proto.CombatOutcome outcome_ = global::CallaDex.Network.Proto.CombatOutcome.Unspecified;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.CombatOutcome Outcome {
      get { return outcome_; }
      set {
        outcome_ = value;
      }
    }

    /// <summary>Field number for the "damage" field.</summary>
    public const int DamageFieldNumber = 7;
    private float damage_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float Damage {
      get { return damage_; }
      set {
        damage_ = value;
      }
    }

    /// <summary>Field number for the "target_hp_after" field.</summary>
    public const int TargetHpAfterFieldNumber = 8;
    private float targetHpAfter_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float TargetHpAfter {
      get { return targetHpAfter_; }
      set {
        targetHpAfter_ = value;
      }
    }

    /// <summary>Field number for the "hit_at" field.</summary>
    public const int HitAtFieldNumber = 9;
    private double hitAt_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double HitAt {
      get { return hitAt_; }
      set {
        hitAt_ = value;
      }
    }

    /// <summary>Field number for the "weapon" field.</summary>
    public const int WeaponFieldNumber = 10;
    private int weapon_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int Weapon {
      get { return weapon_; }
      set {
        weapon_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as CombatEvent);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(CombatEvent other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (!object.Equals(Context, other.Context)) return false;
      if (EventId != other.EventId) return false;
      if (!object.Equals(Attacker, other.Attacker)) return false;
      if (!object.Equals(Target, other.Target)) return false;
      if (RequestId != other.RequestId) return false;
      if (Outcome != other.Outcome) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(Damage, other.Damage)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(TargetHpAfter, other.TargetHpAfter)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(HitAt, other.HitAt)) return false;
      if (Weapon != other.Weapon) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (context_ != null) hash ^= Context.GetHashCode();
      if (EventId != 0UL) hash ^= EventId.GetHashCode();
      if (attacker_ != null) hash ^= Attacker.GetHashCode();
      if (target_ != null) hash ^= Target.GetHashCode();
      if (RequestId != 0) hash ^= RequestId.GetHashCode();
      if (Outcome != global::CallaDex.Network.Proto.CombatOutcome.Unspecified) hash ^= Outcome.GetHashCode();
      if (Damage != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(Damage);
      if (TargetHpAfter != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(TargetHpAfter);
      if (HitAt != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(HitAt);
      if (Weapon != 0) hash ^= Weapon.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      output.WriteRawMessage(this);
    #else
      if (context_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(Context);
      }
      if (EventId != 0UL) {
        output.WriteRawTag(16);
        output.WriteUInt64(EventId);
      }
      if (attacker_ != null) {
        output.WriteRawTag(26);
        output.WriteMessage(Attacker);
      }
      if (target_ != null) {
        output.WriteRawTag(34);
        output.WriteMessage(Target);
      }
      if (RequestId != 0) {
        output.WriteRawTag(40);
        output.WriteUInt32(RequestId);
      }
      if (Outcome != global::CallaDex.Network.Proto.CombatOutcome.Unspecified) {
        output.WriteRawTag(48);
        output.WriteEnum((int) Outcome);
      }
      if (Damage != 0F) {
        output.WriteRawTag(61);
        output.WriteFloat(Damage);
      }
      if (TargetHpAfter != 0F) {
        output.WriteRawTag(69);
        output.WriteFloat(TargetHpAfter);
      }
      if (HitAt != 0D) {
        output.WriteRawTag(73);
        output.WriteDouble(HitAt);
      }
      if (Weapon != 0) {
        output.WriteRawTag(80);
        output.WriteInt32(Weapon);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (context_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(Context);
      }
      if (EventId != 0UL) {
        output.WriteRawTag(16);
        output.WriteUInt64(EventId);
      }
      if (attacker_ != null) {
        output.WriteRawTag(26);
        output.WriteMessage(Attacker);
      }
      if (target_ != null) {
        output.WriteRawTag(34);
        output.WriteMessage(Target);
      }
      if (RequestId != 0) {
        output.WriteRawTag(40);
        output.WriteUInt32(RequestId);
      }
      if (Outcome != global::CallaDex.Network.Proto.CombatOutcome.Unspecified) {
        output.WriteRawTag(48);
        output.WriteEnum((int) Outcome);
      }
      if (Damage != 0F) {
        output.WriteRawTag(61);
        output.WriteFloat(Damage);
      }
      if (TargetHpAfter != 0F) {
        output.WriteRawTag(69);
        output.WriteFloat(TargetHpAfter);
      }
      if (HitAt != 0D) {
        output.WriteRawTag(73);
        output.WriteDouble(HitAt);
      }
      if (Weapon != 0) {
        output.WriteRawTag(80);
        output.WriteInt32(Weapon);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }
    #endif

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (context_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Context);
      }
      if (EventId != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(EventId);
      }
      if (attacker_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Attacker);
      }
      if (target_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Target);
      }
      if (RequestId != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(RequestId);
      }
      if (Outcome != global::CallaDex.Network.Proto.CombatOutcome.Unspecified) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Outcome);
      }
      if (Damage != 0F) {
        size += 1 + 4;
      }
      if (TargetHpAfter != 0F) {
        size += 1 + 4;
      }
      if (HitAt != 0D) {
        size += 1 + 8;
      }
      if (Weapon != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Weapon);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(CombatEvent other) {
      if (other == null) {
        return;
      }
      if (other.context_ != null) {
        if (context_ == null) {
          Context = new global::CallaDex.Network.Proto.AdvanceContext();
        }
        Context.MergeFrom(other.Context);
      }
      if (other.EventId != 0UL) {
        EventId = other.EventId;
      }
      if (other.attacker_ != null) {
        if (attacker_ == null) {
          Attacker = new global::CallaDex.Network.Proto.CombatantRef();
        }
        Attacker.MergeFrom(other.Attacker);
      }
      if (other.target_ != null) {
        if (target_ == null) {
          Target = new global::CallaDex.Network.Proto.CombatantRef();
        }
        Target.MergeFrom(other.Target);
      }
      if (other.RequestId != 0) {
        RequestId = other.RequestId;
      }
      if (other.Outcome != global::CallaDex.Network.Proto.CombatOutcome.Unspecified) {
        Outcome = other.Outcome;
      }
      if (other.Damage != 0F) {
        Damage = other.Damage;
      }
      if (other.TargetHpAfter != 0F) {
        TargetHpAfter = other.TargetHpAfter;
      }
      if (other.HitAt != 0D) {
        HitAt = other.HitAt;
      }
      if (other.Weapon != 0) {
        Weapon = other.Weapon;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      input.ReadRawMessage(this);
    #else
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            if (context_ == null) {
              Context = new global::CallaDex.Network.Proto.AdvanceContext();
            }
            input.ReadMessage(Context);
            break;
          }
          case 16: {
            EventId = input.ReadUInt64();
            break;
          }
          case 26: {
            if (attacker_ == null) {
              Attacker = new global::CallaDex.Network.Proto.CombatantRef();
            }
            input.ReadMessage(Attacker);
            break;
          }
          case 34: {
            if (target_ == null) {
              Target = new global::CallaDex.Network.Proto.CombatantRef();
            }
            input.ReadMessage(Target);
            break;
          }
          case 40: {
            RequestId = input.ReadUInt32();
            break;
          }
          case 48: {
            Outcome = (global::CallaDex.Network.Proto.CombatOutcome) input.ReadEnum();
            break;
          }
          case 61: {
            Damage = input.ReadFloat();
            break;
          }
          case 69: {
            TargetHpAfter = input.ReadFloat();
            break;
          }
          case 73: {
            HitAt = input.ReadDouble();
            break;
          }
          case 80: {
            Weapon = input.ReadInt32();
            break;
          }
        }
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            if (context_ == null) {
              Context = new global::CallaDex.Network.Proto.AdvanceContext();
            }
            input.ReadMessage(Context);
            break;
          }
          case 16: {
            EventId = input.ReadUInt64();
            break;
          }
          case 26: {
            if (attacker_ == null) {
              Attacker = new global::CallaDex.Network.Proto.CombatantRef();
            }
            input.ReadMessage(Attacker);
            break;
          }
          case 34: {
            if (target_ == null) {
              Target = new global::CallaDex.Network.Proto.CombatantRef();
            }
            input.ReadMessage(Target);
            break;
          }
          case 40: {
            RequestId = input.ReadUInt32();
            break;
          }
          case 48: {
            Outcome = (global::CallaDex.Network.Proto.CombatOutcome) input.ReadEnum();
            break;
          }
          case 61: {
            Damage = input.ReadFloat();
            break;
          }
          case 69: {
            TargetHpAfter = input.ReadFloat();
            break;
          }
          case 73: {
            HitAt = input.ReadDouble();
            break;
          }
          case 80: {
            Weapon = input.ReadInt32();
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class SpawnSlot : pb::IMessage<SpawnSlot>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<SpawnSlot> _parser = new pb::MessageParser<SpawnSlot>(() => new SpawnSlot());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<SpawnSlot> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[109]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public SpawnSlot() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public SpawnSlot(SpawnSlot other) : this() {
      order_ = other.order_;
      x_ = other.x_;
      z_ = other.z_;
      quadrant_ = other.quadrant_;
      warnUntil_ = other.warnUntil_;
      status_ = other.status_;
      instanceId_ = other.instanceId_;
      cancelReason_ = other.cancelReason_;
      role_ = other.role_;
      maxHp_ = other.maxHp_;
      moveSpeed_ = other.moveSpeed_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public SpawnSlot Clone() {
      return new SpawnSlot(this);
    }

    /// <summary>Field number for the "order" field.</summary>
    public const int OrderFieldNumber = 1;
    private uint order_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint Order {
      get { return order_; }
      set {
        order_ = value;
      }
    }

    /// <summary>Field number for the "x" field.</summary>
    public const int XFieldNumber = 2;
    private float x_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float X {
      get { return x_; }
      set {
        x_ = value;
      }
    }

    /// <summary>Field number for the "z" field.</summary>
    public const int ZFieldNumber = 3;
    private float z_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float Z {
      get { return z_; }
      set {
        z_ = value;
      }
    }

    /// <summary>Field number for the "quadrant" field.</summary>
    public const int QuadrantFieldNumber = 4;
    private int quadrant_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int Quadrant {
      get { return quadrant_; }
      set {
        quadrant_ = value;
      }
    }

    /// <summary>Field number for the "warn_until" field.</summary>
    public const int WarnUntilFieldNumber = 5;
    private double warnUntil_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double WarnUntil {
      get { return warnUntil_; }
      set {
        warnUntil_ = value;
      }
    }

    /// <summary>Field number for the "status" field.</summary>
    public const int StatusFieldNumber = 6;
    private global::CallaDex.Network.Proto.SpawnSlotStatus status_ = global::CallaDex.Network.Proto.SpawnSlotStatus.Unspecified;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.SpawnSlotStatus Status {
      get { return status_; }
      set {
        status_ = value;
      }
    }

    /// <summary>Field number for the "instance_id" field.</summary>
    public const int InstanceIdFieldNumber = 7;
    private ulong instanceId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong InstanceId {
      get { return instanceId_; }
      set {
        instanceId_ = value;
      }
    }

    /// <summary>Field number for the "cancel_reason" field.</summary>
    public const int CancelReasonFieldNumber = 8;
    private global::CallaDex.Network.Proto.SpawnCancelReason cancelReason_ = global::CallaDex.Network.Proto.SpawnCancelReason.Unspecified;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.SpawnCancelReason CancelReason {
      get { return cancelReason_; }
      set {
        cancelReason_ = value;
      }
    }

    /// <summary>Field number for the "role" field.</summary>
    public const int RoleFieldNumber = 9;
    private global::CallaDex.Network.Proto.BanditRole role_ = global::CallaDex.Network.Proto.BanditRole.Legacy;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.BanditRole Role {
      get { return role_; }
      set {
        role_ = value;
      }
    }

    /// <summary>Field number for the "max_hp" field.</summary>
    public const int MaxHpFieldNumber = 10;
    private float maxHp_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float MaxHp {
      get { return maxHp_; }
      set {
        maxHp_ = value;
      }
    }

    /// <summary>Field number for the "move_speed" field.</summary>
    public const int MoveSpeedFieldNumber = 11;
    private float moveSpeed_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float MoveSpeed {
      get { return moveSpeed_; }
      set {
        moveSpeed_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as SpawnSlot);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(SpawnSlot other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Order != other.Order) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(X, other.X)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(Z, other.Z)) return false;
      if (Quadrant != other.Quadrant) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(WarnUntil, other.WarnUntil)) return false;
      if (Status != other.Status) return false;
      if (InstanceId != other.InstanceId) return false;
      if (CancelReason != other.CancelReason) return false;
      if (Role != other.Role) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(MaxHp, other.MaxHp)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(MoveSpeed, other.MoveSpeed)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (Order != 0) hash ^= Order.GetHashCode();
      if (X != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(X);
      if (Z != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(Z);
      if (Quadrant != 0) hash ^= Quadrant.GetHashCode();
      if (WarnUntil != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(WarnUntil);
      if (Status != global::CallaDex.Network.Proto.SpawnSlotStatus.Unspecified) hash ^= Status.GetHashCode();
      if (InstanceId != 0UL) hash ^= InstanceId.GetHashCode();
      if (CancelReason != global::CallaDex.Network.Proto.SpawnCancelReason.Unspecified) hash ^= CancelReason.GetHashCode();
      if (Role != global::CallaDex.Network.Proto.BanditRole.Legacy) hash ^= Role.GetHashCode();
      if (MaxHp != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(MaxHp);
      if (MoveSpeed != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(MoveSpeed);
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      output.WriteRawMessage(this);
    #else
      if (Order != 0) {
        output.WriteRawTag(8);
        output.WriteUInt32(Order);
      }
      if (X != 0F) {
        output.WriteRawTag(21);
        output.WriteFloat(X);
      }
      if (Z != 0F) {
        output.WriteRawTag(29);
        output.WriteFloat(Z);
      }
      if (Quadrant != 0) {
        output.WriteRawTag(32);
        output.WriteInt32(Quadrant);
      }
      if (WarnUntil != 0D) {
        output.WriteRawTag(41);
        output.WriteDouble(WarnUntil);
      }
      if (Status != global::CallaDex.Network.Proto.SpawnSlotStatus.Unspecified) {
        output.WriteRawTag(48);
        output.WriteEnum((int) Status);
      }
      if (InstanceId != 0UL) {
        output.WriteRawTag(56);
        output.WriteUInt64(InstanceId);
      }
      if (CancelReason != global::CallaDex.Network.Proto.SpawnCancelReason.Unspecified) {
        output.WriteRawTag(64);
        output.WriteEnum((int) CancelReason);
      }
      if (Role != global::CallaDex.Network.Proto.BanditRole.Legacy) {
        output.WriteRawTag(72);
        output.WriteEnum((int) Role);
      }
      if (MaxHp != 0F) {
        output.WriteRawTag(85);
        output.WriteFloat(MaxHp);
      }
      if (MoveSpeed != 0F) {
        output.WriteRawTag(93);
        output.WriteFloat(MoveSpeed);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (Order != 0) {
        output.WriteRawTag(8);
        output.WriteUInt32(Order);
      }
      if (X != 0F) {
        output.WriteRawTag(21);
        output.WriteFloat(X);
      }
      if (Z != 0F) {
        output.WriteRawTag(29);
        output.WriteFloat(Z);
      }
      if (Quadrant != 0) {
        output.WriteRawTag(32);
        output.WriteInt32(Quadrant);
      }
      if (WarnUntil != 0D) {
        output.WriteRawTag(41);
        output.WriteDouble(WarnUntil);
      }
      if (Status != global::CallaDex.Network.Proto.SpawnSlotStatus.Unspecified) {
        output.WriteRawTag(48);
        output.WriteEnum((int) Status);
      }
      if (InstanceId != 0UL) {
        output.WriteRawTag(56);
        output.WriteUInt64(InstanceId);
      }
      if (CancelReason != global::CallaDex.Network.Proto.SpawnCancelReason.Unspecified) {
        output.WriteRawTag(64);
        output.WriteEnum((int) CancelReason);
      }
      if (Role != global::CallaDex.Network.Proto.BanditRole.Legacy) {
        output.WriteRawTag(72);
        output.WriteEnum((int) Role);
      }
      if (MaxHp != 0F) {
        output.WriteRawTag(85);
        output.WriteFloat(MaxHp);
      }
      if (MoveSpeed != 0F) {
        output.WriteRawTag(93);
        output.WriteFloat(MoveSpeed);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }
    #endif

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (Order != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(Order);
      }
      if (X != 0F) {
        size += 1 + 4;
      }
      if (Z != 0F) {
        size += 1 + 4;
      }
      if (Quadrant != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Quadrant);
      }
      if (WarnUntil != 0D) {
        size += 1 + 8;
      }
      if (Status != global::CallaDex.Network.Proto.SpawnSlotStatus.Unspecified) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Status);
      }
      if (InstanceId != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(InstanceId);
      }
      if (CancelReason != global::CallaDex.Network.Proto.SpawnCancelReason.Unspecified) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) CancelReason);
      }
      if (Role != global::CallaDex.Network.Proto.BanditRole.Legacy) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Role);
      }
      if (MaxHp != 0F) {
        size += 1 + 4;
      }
      if (MoveSpeed != 0F) {
        size += 1 + 4;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(SpawnSlot other) {
      if (other == null) {
        return;
      }
      if (other.Order != 0) {
        Order = other.Order;
      }
      if (other.X != 0F) {
        X = other.X;
      }
      if (other.Z != 0F) {
        Z = other.Z;
      }
      if (other.Quadrant != 0) {
        Quadrant = other.Quadrant;
      }
      if (other.WarnUntil != 0D) {
        WarnUntil = other.WarnUntil;
      }
      if (other.Status != global::CallaDex.Network.Proto.SpawnSlotStatus.Unspecified) {
        Status = other.Status;
      }
      if (other.InstanceId != 0UL) {
        InstanceId = other.InstanceId;
      }
      if (other.CancelReason != global::CallaDex.Network.Proto.SpawnCancelReason.Unspecified) {
        CancelReason = other.CancelReason;
      }
      if (other.Role != global::CallaDex.Network.Proto.BanditRole.Legacy) {
        Role = other.Role;
      }
      if (other.MaxHp != 0F) {
        MaxHp = other.MaxHp;
      }
      if (other.MoveSpeed != 0F) {
        MoveSpeed = other.MoveSpeed;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      input.ReadRawMessage(this);
    #else
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            Order = input.ReadUInt32();
            break;
          }
          case 21: {
            X = input.ReadFloat();
            break;
          }
          case 29: {
            Z = input.ReadFloat();
            break;
          }
          case 32: {
            Quadrant = input.ReadInt32();
            break;
          }
          case 41: {
            WarnUntil = input.ReadDouble();
            break;
          }
          case 48: {
            Status = (global::CallaDex.Network.Proto.SpawnSlotStatus) input.ReadEnum();
            break;
          }
          case 56: {
            InstanceId = input.ReadUInt64();
            break;
          }
          case 64: {
            CancelReason = (global::CallaDex.Network.Proto.SpawnCancelReason) input.ReadEnum();
            break;
          }
          case 72: {
            Role = (global::CallaDex.Network.Proto.BanditRole) input.ReadEnum();
            break;
          }
          case 85: {
            MaxHp = input.ReadFloat();
            break;
          }
          case 93: {
            MoveSpeed = input.ReadFloat();
            break;
          }
        }
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            Order = input.ReadUInt32();
            break;
          }
          case 21: {
            X = input.ReadFloat();
            break;
          }
          case 29: {
            Z = input.ReadFloat();
            break;
          }
          case 32: {
            Quadrant = input.ReadInt32();
            break;
          }
          case 41: {
            WarnUntil = input.ReadDouble();
            break;
          }
          case 48: {
            Status = (global::CallaDex.Network.Proto.SpawnSlotStatus) input.ReadEnum();
            break;
          }
          case 56: {
            InstanceId = input.ReadUInt64();
            break;
          }
          case 64: {
            CancelReason = (global::CallaDex.Network.Proto.SpawnCancelReason) input.ReadEnum();
            break;
          }
          case 72: {
            Role = (global::CallaDex.Network.Proto.BanditRole) input.ReadEnum();
            break;
          }
          case 85: {
            MaxHp = input.ReadFloat();
            break;
          }
          case 93: {
            MoveSpeed = input.ReadFloat();
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class BanditSpawn : pb::IMessage<BanditSpawn>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<BanditSpawn> _parser = new pb::MessageParser<BanditSpawn>(() => new BanditSpawn());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<BanditSpawn> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[110]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public BanditSpawn() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public BanditSpawn(BanditSpawn other) : this() {
      context_ = other.context_ != null ? other.context_.Clone() : null;
      eventId_ = other.eventId_;
      status_ = other.status_;
      slots_ = other.slots_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public BanditSpawn Clone() {
      return new BanditSpawn(this);
    }

    /// <summary>Field number for the "context" field.</summary>
    public const int ContextFieldNumber = 1;
    private global::CallaDex.Network.Proto.AdvanceContext context_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.AdvanceContext Context {
      get { return context_; }
      set {
        context_ = value;
      }
    }

    /// <summary>Field number for the "event_id" field.</summary>
    public const int EventIdFieldNumber = 2;
    private ulong eventId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong EventId {
      get { return eventId_; }
      set {
        eventId_ = value;
      }
    }

    /// <summary>Field number for the "status" field.</summary>
    public const int StatusFieldNumber = 3;
    private global::CallaDex.Network.Proto.SpawnStatus status_ = global::CallaDex.Network.Proto.SpawnStatus.Unspecified;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.SpawnStatus Status {
      get { return status_; }
      set {
        status_ = value;
      }
    }

    /// <summary>Field number for the "slots" field.</summary>
    public const int SlotsFieldNumber = 4;
    private static readonly pb::FieldCodec<global::CallaDex.Network.Proto.SpawnSlot> _repeated_slots_codec
        = pb::FieldCodec.ForMessage(34, global::CallaDex.Network.Proto.SpawnSlot.Parser);
    private readonly pbc::RepeatedField<global::CallaDex.Network.Proto.SpawnSlot> slots_ = new pbc::RepeatedField<global::CallaDex.Network.Proto.SpawnSlot>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<global::CallaDex.Network.Proto.SpawnSlot> Slots {
      get { return slots_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as BanditSpawn);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(BanditSpawn other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (!object.Equals(Context, other.Context)) return false;
      if (EventId != other.EventId) return false;
      if (Status != other.Status) return false;
      if(!slots_.Equals(other.slots_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (context_ != null) hash ^= Context.GetHashCode();
      if (EventId != 0UL) hash ^= EventId.GetHashCode();
      if (Status != global::CallaDex.Network.Proto.SpawnStatus.Unspecified) hash ^= Status.GetHashCode();
      hash ^= slots_.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      output.WriteRawMessage(this);
    #else
      if (context_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(Context);
      }
      if (EventId != 0UL) {
        output.WriteRawTag(16);
        output.WriteUInt64(EventId);
      }
      if (Status != global::CallaDex.Network.Proto.SpawnStatus.Unspecified) {
        output.WriteRawTag(24);
        output.WriteEnum((int) Status);
      }
      slots_.WriteTo(output, _repeated_slots_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (context_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(Context);
      }
      if (EventId != 0UL) {
        output.WriteRawTag(16);
        output.WriteUInt64(EventId);
      }
      if (Status != global::CallaDex.Network.Proto.SpawnStatus.Unspecified) {
        output.WriteRawTag(24);
        output.WriteEnum((int) Status);
      }
      slots_.WriteTo(ref output, _repeated_slots_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }
    #endif

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (context_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Context);
      }
      if (EventId != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(EventId);
      }
      if (Status != global::CallaDex.Network.Proto.SpawnStatus.Unspecified) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Status);
      }
      size += slots_.CalculateSize(_repeated_slots_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(BanditSpawn other) {
      if (other == null) {
        return;
      }
      if (other.context_ != null) {
        if (context_ == null) {
          Context = new global::CallaDex.Network.Proto.AdvanceContext();
        }
        Context.MergeFrom(other.Context);
      }
      if (other.EventId != 0UL) {
        EventId = other.EventId;
      }
      if (other.Status != global::CallaDex.Network.Proto.SpawnStatus.Unspecified) {
        Status = other.Status;
      }
      slots_.Add(other.slots_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      input.ReadRawMessage(this);
    #else
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            if (context_ == null) {
              Context = new global::CallaDex.Network.Proto.AdvanceContext();
            }
            input.ReadMessage(Context);
            break;
          }
          case 16: {
            EventId = input.ReadUInt64();
            break;
          }
          case 24: {
            Status = (global::CallaDex.Network.Proto.SpawnStatus) input.ReadEnum();
            break;
          }
          case 34: {
            slots_.AddEntriesFrom(input, _repeated_slots_codec);
            break;
          }
        }
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            if (context_ == null) {
              Context = new global::CallaDex.Network.Proto.AdvanceContext();
            }
            input.ReadMessage(Context);
            break;
          }
          case 16: {
            EventId = input.ReadUInt64();
            break;
          }
          case 24: {
            Status = (global::CallaDex.Network.Proto.SpawnStatus) input.ReadEnum();
            break;
          }
          case 34: {
            slots_.AddEntriesFrom(ref input, _repeated_slots_codec);
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class BanditNotice : pb::IMessage<BanditNotice>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<BanditNotice> _parser = new pb::MessageParser<BanditNotice>(() => new BanditNotice());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<BanditNotice> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[111]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public BanditNotice() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public BanditNotice(BanditNotice other) : this() {
      context_ = other.context_ != null ? other.context_.Clone() : null;
      eventId_ = other.eventId_;
      instanceId_ = other.instanceId_;
      kind_ = other.kind_;
      holding_ = other.holding_ != null ? other.holding_.Clone() : null;
      at_ = other.at_;
      effectStartedAt_ = other.effectStartedAt_;
      appliedMoodLoss_ = other.appliedMoodLoss_;
      reason_ = other.reason_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public BanditNotice Clone() {
      return new BanditNotice(this);
    }

    /// <summary>Field number for the "context" field.</summary>
    public const int ContextFieldNumber = 1;
    private global::CallaDex.Network.Proto.AdvanceContext context_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.AdvanceContext Context {
      get { return context_; }
      set {
        context_ = value;
      }
    }

    /// <summary>Field number for the "event_id" field.</summary>
    public const int EventIdFieldNumber = 2;
    private ulong eventId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong EventId {
      get { return eventId_; }
      set {
        eventId_ = value;
      }
    }

    /// <summary>Field number for the "instance_id" field.</summary>
    public const int InstanceIdFieldNumber = 3;
    private ulong instanceId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong InstanceId {
      get { return instanceId_; }
      set {
        instanceId_ = value;
      }
    }

    /// <summary>Field number for the "kind" field.</summary>
    public const int KindFieldNumber = 4;
    private global::CallaDex.Network.Proto.BanditNoticeKind kind_ = global::CallaDex.Network.Proto.BanditNoticeKind.Unspecified;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.BanditNoticeKind Kind {
      get { return kind_; }
      set {
        kind_ = value;
      }
    }

    /// <summary>Field number for the "holding" field.</summary>
    public const int HoldingFieldNumber = 5;
    private global::CallaDex.Network.Proto.Holding holding_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.Holding Holding {
      get { return holding_; }
      set {
        holding_ = value;
      }
    }

    /// <summary>Field number for the "at" field.</summary>
    public const int AtFieldNumber = 6;
    private double at_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double At {
      get { return at_; }
      set {
        at_ = value;
      }
    }

    /// <summary>Field number for the "effect_started_at" field.</summary>
    public const int EffectStartedAtFieldNumber = 7;
    private double effectStartedAt_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double EffectStartedAt {
      get { return effectStartedAt_; }
      set {
        effectStartedAt_ = value;
      }
    }

    /// <summary>Field number for the "applied_mood_loss" field.</summary>
    public const int AppliedMoodLossFieldNumber = 8;
    private float appliedMoodLoss_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float AppliedMoodLoss {
      get { return appliedMoodLoss_; }
      set {
        appliedMoodLoss_ = value;
      }
    }

    /// <summary>Field number for the "reason" field.</summary>
    public const int ReasonFieldNumber = 9;
    private string reason_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Reason {
      get { return reason_; }
      set {
        reason_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as BanditNotice);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(BanditNotice other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (!object.Equals(Context, other.Context)) return false;
      if (EventId != other.EventId) return false;
      if (InstanceId != other.InstanceId) return false;
      if (Kind != other.Kind) return false;
      if (!object.Equals(Holding, other.Holding)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(At, other.At)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(EffectStartedAt, other.EffectStartedAt)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(AppliedMoodLoss, other.AppliedMoodLoss)) return false;
      if (Reason != other.Reason) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (context_ != null) hash ^= Context.GetHashCode();
      if (EventId != 0UL) hash ^= EventId.GetHashCode();
      if (InstanceId != 0UL) hash ^= InstanceId.GetHashCode();
      if (Kind != global::CallaDex.Network.Proto.BanditNoticeKind.Unspecified) hash ^= Kind.GetHashCode();
      if (holding_ != null) hash ^= Holding.GetHashCode();
      if (At != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(At);
      if (EffectStartedAt != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(EffectStartedAt);
      if (AppliedMoodLoss != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(AppliedMoodLoss);
      if (Reason.Length != 0) hash ^= Reason.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      output.WriteRawMessage(this);
    #else
      if (context_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(Context);
      }
      if (EventId != 0UL) {
        output.WriteRawTag(16);
        output.WriteUInt64(EventId);
      }
      if (InstanceId != 0UL) {
        output.WriteRawTag(24);
        output.WriteUInt64(InstanceId);
      }
      if (Kind != global::CallaDex.Network.Proto.BanditNoticeKind.Unspecified) {
        output.WriteRawTag(32);
        output.WriteEnum((int) Kind);
      }
      if (holding_ != null) {
        output.WriteRawTag(42);
        output.WriteMessage(Holding);
      }
      if (At != 0D) {
        output.WriteRawTag(49);
        output.WriteDouble(At);
      }
      if (EffectStartedAt != 0D) {
        output.WriteRawTag(57);
        output.WriteDouble(EffectStartedAt);
      }
      if (AppliedMoodLoss != 0F) {
        output.WriteRawTag(69);
        output.WriteFloat(AppliedMoodLoss);
      }
      if (Reason.Length != 0) {
        output.WriteRawTag(74);
        output.WriteString(Reason);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (context_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(Context);
      }
      if (EventId != 0UL) {
        output.WriteRawTag(16);
        output.WriteUInt64(EventId);
      }
      if (InstanceId != 0UL) {
        output.WriteRawTag(24);
        output.WriteUInt64(InstanceId);
      }
      if (Kind != global::CallaDex.Network.Proto.BanditNoticeKind.Unspecified) {
        output.WriteRawTag(32);
        output.WriteEnum((int) Kind);
      }
      if (holding_ != null) {
        output.WriteRawTag(42);
        output.WriteMessage(Holding);
      }
      if (At != 0D) {
        output.WriteRawTag(49);
        output.WriteDouble(At);
      }
      if (EffectStartedAt != 0D) {
        output.WriteRawTag(57);
        output.WriteDouble(EffectStartedAt);
      }
      if (AppliedMoodLoss != 0F) {
        output.WriteRawTag(69);
        output.WriteFloat(AppliedMoodLoss);
      }
      if (Reason.Length != 0) {
        output.WriteRawTag(74);
        output.WriteString(Reason);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }
    #endif

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (context_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Context);
      }
      if (EventId != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(EventId);
      }
      if (InstanceId != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(InstanceId);
      }
      if (Kind != global::CallaDex.Network.Proto.BanditNoticeKind.Unspecified) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Kind);
      }
      if (holding_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Holding);
      }
      if (At != 0D) {
        size += 1 + 8;
      }
      if (EffectStartedAt != 0D) {
        size += 1 + 8;
      }
      if (AppliedMoodLoss != 0F) {
        size += 1 + 4;
      }
      if (Reason.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Reason);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(BanditNotice other) {
      if (other == null) {
        return;
      }
      if (other.context_ != null) {
        if (context_ == null) {
          Context = new global::CallaDex.Network.Proto.AdvanceContext();
        }
        Context.MergeFrom(other.Context);
      }
      if (other.EventId != 0UL) {
        EventId = other.EventId;
      }
      if (other.InstanceId != 0UL) {
        InstanceId = other.InstanceId;
      }
      if (other.Kind != global::CallaDex.Network.Proto.BanditNoticeKind.Unspecified) {
        Kind = other.Kind;
      }
      if (other.holding_ != null) {
        if (holding_ == null) {
          Holding = new global::CallaDex.Network.Proto.Holding();
        }
        Holding.MergeFrom(other.Holding);
      }
      if (other.At != 0D) {
        At = other.At;
      }
      if (other.EffectStartedAt != 0D) {
        EffectStartedAt = other.EffectStartedAt;
      }
      if (other.AppliedMoodLoss != 0F) {
        AppliedMoodLoss = other.AppliedMoodLoss;
      }
      if (other.Reason.Length != 0) {
        Reason = other.Reason;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      input.ReadRawMessage(this);
    #else
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            if (context_ == null) {
              Context = new global::CallaDex.Network.Proto.AdvanceContext();
            }
            input.ReadMessage(Context);
            break;
          }
          case 16: {
            EventId = input.ReadUInt64();
            break;
          }
          case 24: {
            InstanceId = input.ReadUInt64();
            break;
          }
          case 32: {
            Kind = (global::CallaDex.Network.Proto.BanditNoticeKind) input.ReadEnum();
            break;
          }
          case 42: {
            if (holding_ == null) {
              Holding = new global::CallaDex.Network.Proto.Holding();
            }
            input.ReadMessage(Holding);
            break;
          }
          case 49: {
            At = input.ReadDouble();
            break;
          }
          case 57: {
            EffectStartedAt = input.ReadDouble();
            break;
          }
          case 69: {
            AppliedMoodLoss = input.ReadFloat();
            break;
          }
          case 74: {
            Reason = input.ReadString();
            break;
          }
        }
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            if (context_ == null) {
              Context = new global::CallaDex.Network.Proto.AdvanceContext();
            }
            input.ReadMessage(Context);
            break;
          }
          case 16: {
            EventId = input.ReadUInt64();
            break;
          }
          case 24: {
            InstanceId = input.ReadUInt64();
            break;
          }
          case 32: {
            Kind = (global::CallaDex.Network.Proto.BanditNoticeKind) input.ReadEnum();
            break;
          }
          case 42: {
            if (holding_ == null) {
              Holding = new global::CallaDex.Network.Proto.Holding();
            }
            input.ReadMessage(Holding);
            break;
          }
          case 49: {
            At = input.ReadDouble();
            break;
          }
          case 57: {
            EffectStartedAt = input.ReadDouble();
            break;
          }
          case 69: {
            AppliedMoodLoss = input.ReadFloat();
            break;
          }
          case 74: {
            Reason = input.ReadString();
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class TimedEffect : pb::IMessage<TimedEffect>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<TimedEffect> _parser = new pb::MessageParser<TimedEffect>(() => new TimedEffect());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<TimedEffect> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[112]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public TimedEffect() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public TimedEffect(TimedEffect other) : this() {
      effectId_ = other.effectId_;
      kind_ = other.kind_;
      causeId_ = other.causeId_;
      targetClientId_ = other.targetClientId_;
      startedAt_ = other.startedAt_;
      expiresAt_ = other.expiresAt_;
      magnitude_ = other.magnitude_;
      applied_ = other.applied_;
      tier_ = other.tier_;
      subject_ = other.subject_ != null ? other.subject_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public TimedEffect Clone() {
      return new TimedEffect(this);
    }

    /// <summary>Field number for the "effect_id" field.</summary>
    public const int EffectIdFieldNumber = 1;
    private ulong effectId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong EffectId {
      get { return effectId_; }
      set {
        effectId_ = value;
      }
    }

    /// <summary>Field number for the "kind" field.</summary>
    public const int KindFieldNumber = 2;
    private global::CallaDex.Network.Proto.EffectKind kind_ = global::CallaDex.Network.Proto.EffectKind.Unspecified;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.EffectKind Kind {
      get { return kind_; }
      set {
        kind_ = value;
      }
    }

    /// <summary>Field number for the "cause_id" field.</summary>
    public const int CauseIdFieldNumber = 3;
    private ulong causeId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong CauseId {
      get { return causeId_; }
      set {
        causeId_ = value;
      }
    }

    /// <summary>Field number for the "target_client_id" field.</summary>
    public const int TargetClientIdFieldNumber = 4;
    private ulong targetClientId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong TargetClientId {
      get { return targetClientId_; }
      set {
        targetClientId_ = value;
      }
    }

    /// <summary>Field number for the "started_at" field.</summary>
    public const int StartedAtFieldNumber = 5;
    private double startedAt_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double StartedAt {
      get { return startedAt_; }
      set {
        startedAt_ = value;
      }
    }

    /// <summary>Field number for the "expires_at" field.</summary>
    public const int ExpiresAtFieldNumber = 6;
    private double expiresAt_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double ExpiresAt {
      get { return expiresAt_; }
      set {
        expiresAt_ = value;
      }
    }

    /// <summary>Field number for the "magnitude" field.</summary>
    public const int MagnitudeFieldNumber = 7;
    private float magnitude_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float Magnitude {
      get { return magnitude_; }
      set {
        magnitude_ = value;
      }
    }

    /// <summary>Field number for the "applied" field.</summary>
    public const int AppliedFieldNumber = 8;
    private float applied_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float Applied {
      get { return applied_; }
      set {
        applied_ = value;
      }
    }

    /// <summary>Field number for the "tier" field.</summary>
    public const int TierFieldNumber = 9;
    private uint tier_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint Tier {
      get { return tier_; }
      set {
        tier_ = value;
      }
    }

    /// <summary>Field number for the "subject" field.</summary>
    public const int SubjectFieldNumber = 10;
    private global::CallaDex.Network.Proto.CombatantRef subject_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.CombatantRef Subject {
      get { return subject_; }
      set {
        subject_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as TimedEffect);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(TimedEffect other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (EffectId != other.EffectId) return false;
      if (Kind != other.Kind) return false;
      if (CauseId != other.CauseId) return false;
      if (TargetClientId != other.TargetClientId) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(StartedAt, other.StartedAt)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(ExpiresAt, other.ExpiresAt)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(Magnitude, other.Magnitude)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(Applied, other.Applied)) return false;
      if (Tier != other.Tier) return false;
      if (!object.Equals(Subject, other.Subject)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (EffectId != 0UL) hash ^= EffectId.GetHashCode();
      if (Kind != global::CallaDex.Network.Proto.EffectKind.Unspecified) hash ^= Kind.GetHashCode();
      if (CauseId != 0UL) hash ^= CauseId.GetHashCode();
      if (TargetClientId != 0UL) hash ^= TargetClientId.GetHashCode();
      if (StartedAt != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(StartedAt);
      if (ExpiresAt != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(ExpiresAt);
      if (Magnitude != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(Magnitude);
      if (Applied != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(Applied);
      if (Tier != 0) hash ^= Tier.GetHashCode();
      if (subject_ != null) hash ^= Subject.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      output.WriteRawMessage(this);
    #else
      if (EffectId != 0UL) {
        output.WriteRawTag(8);
        output.WriteUInt64(EffectId);
      }
      if (Kind != global::CallaDex.Network.Proto.EffectKind.Unspecified) {
        output.WriteRawTag(16);
        output.WriteEnum((int) Kind);
      }
      if (CauseId != 0UL) {
        output.WriteRawTag(24);
        output.WriteUInt64(CauseId);
      }
      if (TargetClientId != 0UL) {
        output.WriteRawTag(32);
        output.WriteUInt64(TargetClientId);
      }
      if (StartedAt != 0D) {
        output.WriteRawTag(41);
        output.WriteDouble(StartedAt);
      }
      if (ExpiresAt != 0D) {
        output.WriteRawTag(49);
        output.WriteDouble(ExpiresAt);
      }
      if (Magnitude != 0F) {
        output.WriteRawTag(61);
        output.WriteFloat(Magnitude);
      }
      if (Applied != 0F) {
        output.WriteRawTag(69);
        output.WriteFloat(Applied);
      }
      if (Tier != 0) {
        output.WriteRawTag(72);
        output.WriteUInt32(Tier);
      }
      if (subject_ != null) {
        output.WriteRawTag(82);
        output.WriteMessage(Subject);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (EffectId != 0UL) {
        output.WriteRawTag(8);
        output.WriteUInt64(EffectId);
      }
      if (Kind != global::CallaDex.Network.Proto.EffectKind.Unspecified) {
        output.WriteRawTag(16);
        output.WriteEnum((int) Kind);
      }
      if (CauseId != 0UL) {
        output.WriteRawTag(24);
        output.WriteUInt64(CauseId);
      }
      if (TargetClientId != 0UL) {
        output.WriteRawTag(32);
        output.WriteUInt64(TargetClientId);
      }
      if (StartedAt != 0D) {
        output.WriteRawTag(41);
        output.WriteDouble(StartedAt);
      }
      if (ExpiresAt != 0D) {
        output.WriteRawTag(49);
        output.WriteDouble(ExpiresAt);
      }
      if (Magnitude != 0F) {
        output.WriteRawTag(61);
        output.WriteFloat(Magnitude);
      }
      if (Applied != 0F) {
        output.WriteRawTag(69);
        output.WriteFloat(Applied);
      }
      if (Tier != 0) {
        output.WriteRawTag(72);
        output.WriteUInt32(Tier);
      }
      if (subject_ != null) {
        output.WriteRawTag(82);
        output.WriteMessage(Subject);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }
    #endif

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (EffectId != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(EffectId);
      }
      if (Kind != global::CallaDex.Network.Proto.EffectKind.Unspecified) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Kind);
      }
      if (CauseId != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(CauseId);
      }
      if (TargetClientId != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(TargetClientId);
      }
      if (StartedAt != 0D) {
        size += 1 + 8;
      }
      if (ExpiresAt != 0D) {
        size += 1 + 8;
      }
      if (Magnitude != 0F) {
        size += 1 + 4;
      }
      if (Applied != 0F) {
        size += 1 + 4;
      }
      if (Tier != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(Tier);
      }
      if (subject_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Subject);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(TimedEffect other) {
      if (other == null) {
        return;
      }
      if (other.EffectId != 0UL) {
        EffectId = other.EffectId;
      }
      if (other.Kind != global::CallaDex.Network.Proto.EffectKind.Unspecified) {
        Kind = other.Kind;
      }
      if (other.CauseId != 0UL) {
        CauseId = other.CauseId;
      }
      if (other.TargetClientId != 0UL) {
        TargetClientId = other.TargetClientId;
      }
      if (other.StartedAt != 0D) {
        StartedAt = other.StartedAt;
      }
      if (other.ExpiresAt != 0D) {
        ExpiresAt = other.ExpiresAt;
      }
      if (other.Magnitude != 0F) {
        Magnitude = other.Magnitude;
      }
      if (other.Applied != 0F) {
        Applied = other.Applied;
      }
      if (other.Tier != 0) {
        Tier = other.Tier;
      }
      if (other.subject_ != null) {
        if (subject_ == null) {
          Subject = new global::CallaDex.Network.Proto.CombatantRef();
        }
        Subject.MergeFrom(other.Subject);
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      input.ReadRawMessage(this);
    #else
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            EffectId = input.ReadUInt64();
            break;
          }
          case 16: {
            Kind = (global::CallaDex.Network.Proto.EffectKind) input.ReadEnum();
            break;
          }
          case 24: {
            CauseId = input.ReadUInt64();
            break;
          }
          case 32: {
            TargetClientId = input.ReadUInt64();
            break;
          }
          case 41: {
            StartedAt = input.ReadDouble();
            break;
          }
          case 49: {
            ExpiresAt = input.ReadDouble();
            break;
          }
          case 61: {
            Magnitude = input.ReadFloat();
            break;
          }
          case 69: {
            Applied = input.ReadFloat();
            break;
          }
          case 72: {
            Tier = input.ReadUInt32();
            break;
          }
          case 82: {
            if (subject_ == null) {
              Subject = new global::CallaDex.Network.Proto.CombatantRef();
            }
            input.ReadMessage(Subject);
            break;
          }
        }
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            EffectId = input.ReadUInt64();
            break;
          }
          case 16: {
            Kind = (global::CallaDex.Network.Proto.EffectKind) input.ReadEnum();
            break;
          }
          case 24: {
            CauseId = input.ReadUInt64();
            break;
          }
          case 32: {
            TargetClientId = input.ReadUInt64();
            break;
          }
          case 41: {
            StartedAt = input.ReadDouble();
            break;
          }
          case 49: {
            ExpiresAt = input.ReadDouble();
            break;
          }
          case 61: {
            Magnitude = input.ReadFloat();
            break;
          }
          case 69: {
            Applied = input.ReadFloat();
            break;
          }
          case 72: {
            Tier = input.ReadUInt32();
            break;
          }
          case 82: {
            if (subject_ == null) {
              Subject = new global::CallaDex.Network.Proto.CombatantRef();
            }
            input.ReadMessage(Subject);
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class EffectsState : pb::IMessage<EffectsState>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<EffectsState> _parser = new pb::MessageParser<EffectsState>(() => new EffectsState());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<EffectsState> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[113]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public EffectsState() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public EffectsState(EffectsState other) : this() {
      version_ = other.version_;
      context_ = other.context_ != null ? other.context_.Clone() : null;
      effects_ = other.effects_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public EffectsState Clone() {
      return new EffectsState(this);
    }

    /// <summary>Field number for the "version" field.</summary>
    public const int VersionFieldNumber = 1;
    private uint version_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint Version {
      get { return version_; }
      set {
        version_ = value;
      }
    }

    /// <summary>Field number for the "context" field.</summary>
    public const int ContextFieldNumber = 2;
    private global::CallaDex.Network.Proto.AdvanceContext context_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.AdvanceContext Context {
      get { return context_; }
      set {
        context_ = value;
      }
    }

    /// <summary>Field number for the "effects" field.</summary>
    public const int EffectsFieldNumber = 3;
    private static readonly pb::FieldCodec<global::CallaDex.Network.Proto.TimedEffect> _repeated_effects_codec
        = pb::FieldCodec.ForMessage(26, global::CallaDex.Network.Proto.TimedEffect.Parser);
    private readonly pbc::RepeatedField<global::CallaDex.Network.Proto.TimedEffect> effects_ = new pbc::RepeatedField<global::CallaDex.Network.Proto.TimedEffect>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<global::CallaDex.Network.Proto.TimedEffect> Effects {
      get { return effects_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as EffectsState);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(EffectsState other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Version != other.Version) return false;
      if (!object.Equals(Context, other.Context)) return false;
      if(!effects_.Equals(other.effects_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (Version != 0) hash ^= Version.GetHashCode();
      if (context_ != null) hash ^= Context.GetHashCode();
      hash ^= effects_.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      output.WriteRawMessage(this);
    #else
      if (Version != 0) {
        output.WriteRawTag(8);
        output.WriteUInt32(Version);
      }
      if (context_ != null) {
        output.WriteRawTag(18);
        output.WriteMessage(Context);
      }
      effects_.WriteTo(output, _repeated_effects_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (Version != 0) {
        output.WriteRawTag(8);
        output.WriteUInt32(Version);
      }
      if (context_ != null) {
        output.WriteRawTag(18);
        output.WriteMessage(Context);
      }
      effects_.WriteTo(ref output, _repeated_effects_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }
    #endif

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (Version != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(Version);
      }
      if (context_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Context);
      }
      size += effects_.CalculateSize(_repeated_effects_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(EffectsState other) {
      if (other == null) {
        return;
      }
      if (other.Version != 0) {
        Version = other.Version;
      }
      if (other.context_ != null) {
        if (context_ == null) {
          Context = new global::CallaDex.Network.Proto.AdvanceContext();
        }
        Context.MergeFrom(other.Context);
      }
      effects_.Add(other.effects_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      input.ReadRawMessage(this);
    #else
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            Version = input.ReadUInt32();
            break;
          }
          case 18: {
            if (context_ == null) {
              Context = new global::CallaDex.Network.Proto.AdvanceContext();
            }
            input.ReadMessage(Context);
            break;
          }
          case 26: {
            effects_.AddEntriesFrom(input, _repeated_effects_codec);
            break;
          }
        }
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            Version = input.ReadUInt32();
            break;
          }
          case 18: {
            if (context_ == null) {
              Context = new global::CallaDex.Network.Proto.AdvanceContext();
            }
            input.ReadMessage(Context);
            break;
          }
          case 26: {
            effects_.AddEntriesFrom(ref input, _repeated_effects_codec);
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class TeamUpgradeStage : pb::IMessage<TeamUpgradeStage>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<TeamUpgradeStage> _parser = new pb::MessageParser<TeamUpgradeStage>(() => new TeamUpgradeStage());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<TeamUpgradeStage> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[114]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public TeamUpgradeStage() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public TeamUpgradeStage(TeamUpgradeStage other) : this() {
      kind_ = other.kind_;
      confirmed_ = other.confirmed_;
      pending_ = other.pending_;
      confirmedLocked_ = other.confirmedLocked_;
      pendingLocked_ = other.pendingLocked_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public TeamUpgradeStage Clone() {
      return new TeamUpgradeStage(this);
    }

    /// <summary>Field number for the "kind" field.</summary>
    public const int KindFieldNumber = 1;
    private global::CallaDex.Network.Proto.TeamUpgradeKind kind_ = global::CallaDex.Network.Proto.TeamUpgradeKind.Unspecified;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.TeamUpgradeKind Kind {
      get { return kind_; }
      set {
        kind_ = value;
      }
    }

    /// <summary>Field number for the "confirmed" field.</summary>
    public const int ConfirmedFieldNumber = 2;
    private uint confirmed_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint Confirmed {
      get { return confirmed_; }
      set {
        confirmed_ = value;
      }
    }

    /// <summary>Field number for the "pending" field.</summary>
    public const int PendingFieldNumber = 3;
    private uint pending_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint Pending {
      get { return pending_; }
      set {
        pending_ = value;
      }
    }

    /// <summary>Field number for the "confirmed_locked" field.</summary>
    public const int ConfirmedLockedFieldNumber = 4;
    private bool confirmedLocked_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool ConfirmedLocked {
      get { return confirmedLocked_; }
      set {
        confirmedLocked_ = value;
      }
    }

    /// <summary>Field number for the "pending_locked" field.</summary>
    public const int PendingLockedFieldNumber = 5;
    private bool pendingLocked_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool PendingLocked {
      get { return pendingLocked_; }
      set {
        pendingLocked_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as TeamUpgradeStage);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(TeamUpgradeStage other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Kind != other.Kind) return false;
      if (Confirmed != other.Confirmed) return false;
      if (Pending != other.Pending) return false;
      if (ConfirmedLocked != other.ConfirmedLocked) return false;
      if (PendingLocked != other.PendingLocked) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (Kind != global::CallaDex.Network.Proto.TeamUpgradeKind.Unspecified) hash ^= Kind.GetHashCode();
      if (Confirmed != 0) hash ^= Confirmed.GetHashCode();
      if (Pending != 0) hash ^= Pending.GetHashCode();
      if (ConfirmedLocked != false) hash ^= ConfirmedLocked.GetHashCode();
      if (PendingLocked != false) hash ^= PendingLocked.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      output.WriteRawMessage(this);
    #else
      if (Kind != global::CallaDex.Network.Proto.TeamUpgradeKind.Unspecified) {
        output.WriteRawTag(8);
        output.WriteEnum((int) Kind);
      }
      if (Confirmed != 0) {
        output.WriteRawTag(16);
        output.WriteUInt32(Confirmed);
      }
      if (Pending != 0) {
        output.WriteRawTag(24);
        output.WriteUInt32(Pending);
      }
      if (ConfirmedLocked != false) {
        output.WriteRawTag(32);
        output.WriteBool(ConfirmedLocked);
      }
      if (PendingLocked != false) {
        output.WriteRawTag(40);
        output.WriteBool(PendingLocked);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (Kind != global::CallaDex.Network.Proto.TeamUpgradeKind.Unspecified) {
        output.WriteRawTag(8);
        output.WriteEnum((int) Kind);
      }
      if (Confirmed != 0) {
        output.WriteRawTag(16);
        output.WriteUInt32(Confirmed);
      }
      if (Pending != 0) {
        output.WriteRawTag(24);
        output.WriteUInt32(Pending);
      }
      if (ConfirmedLocked != false) {
        output.WriteRawTag(32);
        output.WriteBool(ConfirmedLocked);
      }
      if (PendingLocked != false) {
        output.WriteRawTag(40);
        output.WriteBool(PendingLocked);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }
    #endif

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (Kind != global::CallaDex.Network.Proto.TeamUpgradeKind.Unspecified) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Kind);
      }
      if (Confirmed != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(Confirmed);
      }
      if (Pending != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(Pending);
      }
      if (ConfirmedLocked != false) {
        size += 1 + 1;
      }
      if (PendingLocked != false) {
        size += 1 + 1;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(TeamUpgradeStage other) {
      if (other == null) {
        return;
      }
      if (other.Kind != global::CallaDex.Network.Proto.TeamUpgradeKind.Unspecified) {
        Kind = other.Kind;
      }
      if (other.Confirmed != 0) {
        Confirmed = other.Confirmed;
      }
      if (other.Pending != 0) {
        Pending = other.Pending;
      }
      if (other.ConfirmedLocked != false) {
        ConfirmedLocked = other.ConfirmedLocked;
      }
      if (other.PendingLocked != false) {
        PendingLocked = other.PendingLocked;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      input.ReadRawMessage(this);
    #else
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            Kind = (global::CallaDex.Network.Proto.TeamUpgradeKind) input.ReadEnum();
            break;
          }
          case 16: {
            Confirmed = input.ReadUInt32();
            break;
          }
          case 24: {
            Pending = input.ReadUInt32();
            break;
          }
          case 32: {
            ConfirmedLocked = input.ReadBool();
            break;
          }
          case 40: {
            PendingLocked = input.ReadBool();
            break;
          }
        }
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            Kind = (global::CallaDex.Network.Proto.TeamUpgradeKind) input.ReadEnum();
            break;
          }
          case 16: {
            Confirmed = input.ReadUInt32();
            break;
          }
          case 24: {
            Pending = input.ReadUInt32();
            break;
          }
          case 32: {
            ConfirmedLocked = input.ReadBool();
            break;
          }
          case 40: {
            PendingLocked = input.ReadBool();
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class TeamUpgradesState : pb::IMessage<TeamUpgradesState>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<TeamUpgradesState> _parser = new pb::MessageParser<TeamUpgradesState>(() => new TeamUpgradesState());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<TeamUpgradesState> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[115]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public TeamUpgradesState() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public TeamUpgradesState(TeamUpgradesState other) : this() {
      version_ = other.version_;
      teamVersion_ = other.teamVersion_;
      stages_ = other.stages_.Clone();
      context_ = other.context_ != null ? other.context_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public TeamUpgradesState Clone() {
      return new TeamUpgradesState(this);
    }

    /// <summary>Field number for the "version" field.</summary>
    public const int VersionFieldNumber = 1;
    private uint version_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint Version {
      get { return version_; }
      set {
        version_ = value;
      }
    }

    /// <summary>Field number for the "team_version" field.</summary>
    public const int TeamVersionFieldNumber = 2;
    private uint teamVersion_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint TeamVersion {
      get { return teamVersion_; }
      set {
        teamVersion_ = value;
      }
    }

    /// <summary>Field number for the "stages" field.</summary>
    public const int StagesFieldNumber = 3;
    private static readonly pb::FieldCodec<global::CallaDex.Network.Proto.TeamUpgradeStage> _repeated_stages_codec
        = pb::FieldCodec.ForMessage(26, global::CallaDex.Network.Proto.TeamUpgradeStage.Parser);
    private readonly pbc::RepeatedField<global::CallaDex.Network.Proto.TeamUpgradeStage> stages_ = new pbc::RepeatedField<global::CallaDex.Network.Proto.TeamUpgradeStage>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<global::CallaDex.Network.Proto.TeamUpgradeStage> Stages {
      get { return stages_; }
    }

    /// <summary>Field number for the "context" field.</summary>
    public const int ContextFieldNumber = 4;
    private global::CallaDex.Network.Proto.AdvanceContext context_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.AdvanceContext Context {
      get { return context_; }
      set {
        context_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as TeamUpgradesState);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(TeamUpgradesState other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Version != other.Version) return false;
      if (TeamVersion != other.TeamVersion) return false;
      if(!stages_.Equals(other.stages_)) return false;
      if (!object.Equals(Context, other.Context)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (Version != 0) hash ^= Version.GetHashCode();
      if (TeamVersion != 0) hash ^= TeamVersion.GetHashCode();
      hash ^= stages_.GetHashCode();
      if (context_ != null) hash ^= Context.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      output.WriteRawMessage(this);
    #else
      if (Version != 0) {
        output.WriteRawTag(8);
        output.WriteUInt32(Version);
      }
      if (TeamVersion != 0) {
        output.WriteRawTag(16);
        output.WriteUInt32(TeamVersion);
      }
      stages_.WriteTo(output, _repeated_stages_codec);
      if (context_ != null) {
        output.WriteRawTag(34);
        output.WriteMessage(Context);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (Version != 0) {
        output.WriteRawTag(8);
        output.WriteUInt32(Version);
      }
      if (TeamVersion != 0) {
        output.WriteRawTag(16);
        output.WriteUInt32(TeamVersion);
      }
      stages_.WriteTo(ref output, _repeated_stages_codec);
      if (context_ != null) {
        output.WriteRawTag(34);
        output.WriteMessage(Context);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }
    #endif

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (Version != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(Version);
      }
      if (TeamVersion != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(TeamVersion);
      }
      size += stages_.CalculateSize(_repeated_stages_codec);
      if (context_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Context);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(TeamUpgradesState other) {
      if (other == null) {
        return;
      }
      if (other.Version != 0) {
        Version = other.Version;
      }
      if (other.TeamVersion != 0) {
        TeamVersion = other.TeamVersion;
      }
      stages_.Add(other.stages_);
      if (other.context_ != null) {
        if (context_ == null) {
          Context = new global::CallaDex.Network.Proto.AdvanceContext();
        }
        Context.MergeFrom(other.Context);
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      input.ReadRawMessage(this);
    #else
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            Version = input.ReadUInt32();
            break;
          }
          case 16: {
            TeamVersion = input.ReadUInt32();
            break;
          }
          case 26: {
            stages_.AddEntriesFrom(input, _repeated_stages_codec);
            break;
          }
          case 34: {
            if (context_ == null) {
              Context = new global::CallaDex.Network.Proto.AdvanceContext();
            }
            input.ReadMessage(Context);
            break;
          }
        }
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            Version = input.ReadUInt32();
            break;
          }
          case 16: {
            TeamVersion = input.ReadUInt32();
            break;
          }
          case 26: {
            stages_.AddEntriesFrom(ref input, _repeated_stages_codec);
            break;
          }
          case 34: {
            if (context_ == null) {
              Context = new global::CallaDex.Network.Proto.AdvanceContext();
            }
            input.ReadMessage(Context);
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class TeamUpgradeRequest : pb::IMessage<TeamUpgradeRequest>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<TeamUpgradeRequest> _parser = new pb::MessageParser<TeamUpgradeRequest>(() => new TeamUpgradeRequest());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<TeamUpgradeRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[116]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public TeamUpgradeRequest() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public TeamUpgradeRequest(TeamUpgradeRequest other) : this() {
      requestId_ = other.requestId_;
      kind_ = other.kind_;
      action_ = other.action_;
      expectedStage_ = other.expectedStage_;
      targetStage_ = other.targetStage_;
      teamVersion_ = other.teamVersion_;
      context_ = other.context_ != null ? other.context_.Clone() : null;
      expectedLocked_ = other.expectedLocked_;
      targetLocked_ = other.targetLocked_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public TeamUpgradeRequest Clone() {
      return new TeamUpgradeRequest(this);
    }

    /// <summary>Field number for the "request_id" field.</summary>
    public const int RequestIdFieldNumber = 1;
    private uint requestId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint RequestId {
      get { return requestId_; }
      set {
        requestId_ = value;
      }
    }

    /// <summary>Field number for the "kind" field.</summary>
    public const int KindFieldNumber = 2;
    private global::CallaDex.Network.Proto.TeamUpgradeKind kind_ = global::CallaDex.Network.Proto.TeamUpgradeKind.Unspecified;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.TeamUpgradeKind Kind {
      get { return kind_; }
      set {
        kind_ = value;
      }
    }

    /// <summary>Field number for the "action" field.</summary>
    public const int ActionFieldNumber = 3;
    private global::CallaDex.Network.Proto.TradeAction action_ = global::CallaDex.Network.Proto.TradeAction.Unspecified;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.TradeAction Action {
      get { return action_; }
      set {
        action_ = value;
      }
    }

    /// <summary>Field number for the "expected_stage" field.</summary>
    public const int ExpectedStageFieldNumber = 4;
    private uint expectedStage_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint ExpectedStage {
      get { return expectedStage_; }
      set {
        expectedStage_ = value;
      }
    }

    /// <summary>Field number for the "target_stage" field.</summary>
    public const int TargetStageFieldNumber = 5;
    private uint targetStage_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint TargetStage {
      get { return targetStage_; }
      set {
        targetStage_ = value;
      }
    }

    /// <summary>Field number for the "team_version" field.</summary>
    public const int TeamVersionFieldNumber = 6;
    private uint teamVersion_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint TeamVersion {
      get { return teamVersion_; }
      set {
        teamVersion_ = value;
      }
    }

    /// <summary>Field number for the "context" field.</summary>
    public const int ContextFieldNumber = 7;
    private global::CallaDex.Network.Proto.AdvanceContext context_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.AdvanceContext Context {
      get { return context_; }
      set {
        context_ = value;
      }
    }

    /// <summary>Field number for the "expected_locked" field.</summary>
    public const int ExpectedLockedFieldNumber = 8;
    private bool expectedLocked_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool ExpectedLocked {
      get { return expectedLocked_; }
      set {
        expectedLocked_ = value;
      }
    }

    /// <summary>Field number for the "target_locked" field.</summary>
    public const int TargetLockedFieldNumber = 9;
    private bool targetLocked_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool TargetLocked {
      get { return targetLocked_; }
      set {
        targetLocked_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as TeamUpgradeRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(TeamUpgradeRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (RequestId != other.RequestId) return false;
      if (Kind != other.Kind) return false;
      if (Action != other.Action) return false;
      if (ExpectedStage != other.ExpectedStage) return false;
      if (TargetStage != other.TargetStage) return false;
      if (TeamVersion != other.TeamVersion) return false;
      if (!object.Equals(Context, other.Context)) return false;
      if (ExpectedLocked != other.ExpectedLocked) return false;
      if (TargetLocked != other.TargetLocked) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (RequestId != 0) hash ^= RequestId.GetHashCode();
      if (Kind != global::CallaDex.Network.Proto.TeamUpgradeKind.Unspecified) hash ^= Kind.GetHashCode();
      if (Action != global::CallaDex.Network.Proto.TradeAction.Unspecified) hash ^= Action.GetHashCode();
      if (ExpectedStage != 0) hash ^= ExpectedStage.GetHashCode();
      if (TargetStage != 0) hash ^= TargetStage.GetHashCode();
      if (TeamVersion != 0) hash ^= TeamVersion.GetHashCode();
      if (context_ != null) hash ^= Context.GetHashCode();
      if (ExpectedLocked != false) hash ^= ExpectedLocked.GetHashCode();
      if (TargetLocked != false) hash ^= TargetLocked.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      output.WriteRawMessage(this);
    #else
      if (RequestId != 0) {
        output.WriteRawTag(8);
        output.WriteUInt32(RequestId);
      }
      if (Kind != global::CallaDex.Network.Proto.TeamUpgradeKind.Unspecified) {
        output.WriteRawTag(16);
        output.WriteEnum((int) Kind);
      }
      if (Action != global::CallaDex.Network.Proto.TradeAction.Unspecified) {
        output.WriteRawTag(24);
        output.WriteEnum((int) Action);
      }
      if (ExpectedStage != 0) {
        output.WriteRawTag(32);
        output.WriteUInt32(ExpectedStage);
      }
      if (TargetStage != 0) {
        output.WriteRawTag(40);
        output.WriteUInt32(TargetStage);
      }
      if (TeamVersion != 0) {
        output.WriteRawTag(48);
        output.WriteUInt32(TeamVersion);
      }
      if (context_ != null) {
        output.WriteRawTag(58);
        output.WriteMessage(Context);
      }
      if (ExpectedLocked != false) {
        output.WriteRawTag(64);
        output.WriteBool(ExpectedLocked);
      }
      if (TargetLocked != false) {
        output.WriteRawTag(72);
        output.WriteBool(TargetLocked);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (RequestId != 0) {
        output.WriteRawTag(8);
        output.WriteUInt32(RequestId);
      }
      if (Kind != global::CallaDex.Network.Proto.TeamUpgradeKind.Unspecified) {
        output.WriteRawTag(16);
        output.WriteEnum((int) Kind);
      }
      if (Action != global::CallaDex.Network.Proto.TradeAction.Unspecified) {
        output.WriteRawTag(24);
        output.WriteEnum((int) Action);
      }
      if (ExpectedStage != 0) {
        output.WriteRawTag(32);
        output.WriteUInt32(ExpectedStage);
      }
      if (TargetStage != 0) {
        output.WriteRawTag(40);
        output.WriteUInt32(TargetStage);
      }
      if (TeamVersion != 0) {
        output.WriteRawTag(48);
        output.WriteUInt32(TeamVersion);
      }
      if (context_ != null) {
        output.WriteRawTag(58);
        output.WriteMessage(Context);
      }
      if (ExpectedLocked != false) {
        output.WriteRawTag(64);
        output.WriteBool(ExpectedLocked);
      }
      if (TargetLocked != false) {
        output.WriteRawTag(72);
        output.WriteBool(TargetLocked);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }
    #endif

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (RequestId != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(RequestId);
      }
      if (Kind != global::CallaDex.Network.Proto.TeamUpgradeKind.Unspecified) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Kind);
      }
      if (Action != global::CallaDex.Network.Proto.TradeAction.Unspecified) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Action);
      }
      if (ExpectedStage != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(ExpectedStage);
      }
      if (TargetStage != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(TargetStage);
      }
      if (TeamVersion != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(TeamVersion);
      }
      if (context_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Context);
      }
      if (ExpectedLocked != false) {
        size += 1 + 1;
      }
      if (TargetLocked != false) {
        size += 1 + 1;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(TeamUpgradeRequest other) {
      if (other == null) {
        return;
      }
      if (other.RequestId != 0) {
        RequestId = other.RequestId;
      }
      if (other.Kind != global::CallaDex.Network.Proto.TeamUpgradeKind.Unspecified) {
        Kind = other.Kind;
      }
      if (other.Action != global::CallaDex.Network.Proto.TradeAction.Unspecified) {
        Action = other.Action;
      }
      if (other.ExpectedStage != 0) {
        ExpectedStage = other.ExpectedStage;
      }
      if (other.TargetStage != 0) {
        TargetStage = other.TargetStage;
      }
      if (other.TeamVersion != 0) {
        TeamVersion = other.TeamVersion;
      }
      if (other.context_ != null) {
        if (context_ == null) {
          Context = new global::CallaDex.Network.Proto.AdvanceContext();
        }
        Context.MergeFrom(other.Context);
      }
      if (other.ExpectedLocked != false) {
        ExpectedLocked = other.ExpectedLocked;
      }
      if (other.TargetLocked != false) {
        TargetLocked = other.TargetLocked;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      input.ReadRawMessage(this);
    #else
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            RequestId = input.ReadUInt32();
            break;
          }
          case 16: {
            Kind = (global::CallaDex.Network.Proto.TeamUpgradeKind) input.ReadEnum();
            break;
          }
          case 24: {
            Action = (global::CallaDex.Network.Proto.TradeAction) input.ReadEnum();
            break;
          }
          case 32: {
            ExpectedStage = input.ReadUInt32();
            break;
          }
          case 40: {
            TargetStage = input.ReadUInt32();
            break;
          }
          case 48: {
            TeamVersion = input.ReadUInt32();
            break;
          }
          case 58: {
            if (context_ == null) {
              Context = new global::CallaDex.Network.Proto.AdvanceContext();
            }
            input.ReadMessage(Context);
            break;
          }
          case 64: {
            ExpectedLocked = input.ReadBool();
            break;
          }
          case 72: {
            TargetLocked = input.ReadBool();
            break;
          }
        }
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            RequestId = input.ReadUInt32();
            break;
          }
          case 16: {
            Kind = (global::CallaDex.Network.Proto.TeamUpgradeKind) input.ReadEnum();
            break;
          }
          case 24: {
            Action = (global::CallaDex.Network.Proto.TradeAction) input.ReadEnum();
            break;
          }
          case 32: {
            ExpectedStage = input.ReadUInt32();
            break;
          }
          case 40: {
            TargetStage = input.ReadUInt32();
            break;
          }
          case 48: {
            TeamVersion = input.ReadUInt32();
            break;
          }
          case 58: {
            if (context_ == null) {
              Context = new global::CallaDex.Network.Proto.AdvanceContext();
            }
            input.ReadMessage(Context);
            break;
          }
          case 64: {
            ExpectedLocked = input.ReadBool();
            break;
          }
          case 72: {
            TargetLocked = input.ReadBool();
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class TradeResult : pb::IMessage<TradeResult>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<TradeResult> _parser = new pb::MessageParser<TradeResult>(() => new TradeResult());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<TradeResult> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[117]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public TradeResult() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public TradeResult(TradeResult other) : this() {
      requestId_ = other.requestId_;
      eventId_ = other.eventId_;
      outcome_ = other.outcome_;
      reason_ = other.reason_;
      cost_ = other.cost_;
      balanceAfter_ = other.balanceAfter_;
      teamVersion_ = other.teamVersion_;
      context_ = other.context_ != null ? other.context_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public TradeResult Clone() {
      return new TradeResult(this);
    }

    /// <summary>Field number for the "request_id" field.</summary>
    public const int RequestIdFieldNumber = 1;
    private uint requestId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint RequestId {
      get { return requestId_; }
      set {
        requestId_ = value;
      }
    }

    /// <summary>Field number for the "event_id" field.</summary>
    public const int EventIdFieldNumber = 2;
    private ulong eventId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong EventId {
      get { return eventId_; }
      set {
        eventId_ = value;
      }
    }

    /// <summary>Field number for the "outcome" field.</summary>
    public const int OutcomeFieldNumber = 3;
    private global::CallaDex.Network.Proto.TradeOutcome outcome_ = global::CallaDex.Network.Proto.TradeOutcome.Unspecified;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.TradeOutcome Outcome {
      get { return outcome_; }
      set {
        outcome_ = value;
      }
    }

    /// <summary>Field number for the "reason" field.</summary>
    public const int ReasonFieldNumber = 4;
    private global::CallaDex.Network.Proto.TradeRejectReason reason_ = global::CallaDex.Network.Proto.TradeRejectReason.Unspecified;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.TradeRejectReason Reason {
      get { return reason_; }
      set {
        reason_ = value;
      }
    }

    /// <summary>Field number for the "cost" field.</summary>
    public const int CostFieldNumber = 5;
    private int cost_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int Cost {
      get { return cost_; }
      set {
        cost_ = value;
      }
    }

    /// <summary>Field number for the "balance_after" field.</summary>
    public const int BalanceAfterFieldNumber = 6;
    private int balanceAfter_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int BalanceAfter {
      get { return balanceAfter_; }
      set {
        balanceAfter_ = value;
      }
    }

    /// <summary>Field number for the "team_version" field.</summary>
    public const int TeamVersionFieldNumber = 7;
    private uint teamVersion_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint TeamVersion {
      get { return teamVersion_; }
      set {
        teamVersion_ = value;
      }
    }

    /// <summary>Field number for the "context" field.</summary>
    public const int ContextFieldNumber = 8;
    private global::CallaDex.Network.Proto.AdvanceContext context_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.AdvanceContext Context {
      get { return context_; }
      set {
        context_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as TradeResult);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(TradeResult other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (RequestId != other.RequestId) return false;
      if (EventId != other.EventId) return false;
      if (Outcome != other.Outcome) return false;
      if (Reason != other.Reason) return false;
      if (Cost != other.Cost) return false;
      if (BalanceAfter != other.BalanceAfter) return false;
      if (TeamVersion != other.TeamVersion) return false;
      if (!object.Equals(Context, other.Context)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (RequestId != 0) hash ^= RequestId.GetHashCode();
      if (EventId != 0UL) hash ^= EventId.GetHashCode();
      if (Outcome != global::CallaDex.Network.Proto.TradeOutcome.Unspecified) hash ^= Outcome.GetHashCode();
      if (Reason != global::CallaDex.Network.Proto.TradeRejectReason.Unspecified) hash ^= Reason.GetHashCode();
      if (Cost != 0) hash ^= Cost.GetHashCode();
      if (BalanceAfter != 0) hash ^= BalanceAfter.GetHashCode();
      if (TeamVersion != 0) hash ^= TeamVersion.GetHashCode();
      if (context_ != null) hash ^= Context.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      output.WriteRawMessage(this);
    #else
      if (RequestId != 0) {
        output.WriteRawTag(8);
        output.WriteUInt32(RequestId);
      }
      if (EventId != 0UL) {
        output.WriteRawTag(16);
        output.WriteUInt64(EventId);
      }
      if (Outcome != global::CallaDex.Network.Proto.TradeOutcome.Unspecified) {
        output.WriteRawTag(24);
        output.WriteEnum((int) Outcome);
      }
      if (Reason != global::CallaDex.Network.Proto.TradeRejectReason.Unspecified) {
        output.WriteRawTag(32);
        output.WriteEnum((int) Reason);
      }
      if (Cost != 0) {
        output.WriteRawTag(40);
        output.WriteInt32(Cost);
      }
      if (BalanceAfter != 0) {
        output.WriteRawTag(48);
        output.WriteInt32(BalanceAfter);
      }
      if (TeamVersion != 0) {
        output.WriteRawTag(56);
        output.WriteUInt32(TeamVersion);
      }
      if (context_ != null) {
        output.WriteRawTag(66);
        output.WriteMessage(Context);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (RequestId != 0) {
        output.WriteRawTag(8);
        output.WriteUInt32(RequestId);
      }
      if (EventId != 0UL) {
        output.WriteRawTag(16);
        output.WriteUInt64(EventId);
      }
      if (Outcome != global::CallaDex.Network.Proto.TradeOutcome.Unspecified) {
        output.WriteRawTag(24);
        output.WriteEnum((int) Outcome);
      }
      if (Reason != global::CallaDex.Network.Proto.TradeRejectReason.Unspecified) {
        output.WriteRawTag(32);
        output.WriteEnum((int) Reason);
      }
      if (Cost != 0) {
        output.WriteRawTag(40);
        output.WriteInt32(Cost);
      }
      if (BalanceAfter != 0) {
        output.WriteRawTag(48);
        output.WriteInt32(BalanceAfter);
      }
      if (TeamVersion != 0) {
        output.WriteRawTag(56);
        output.WriteUInt32(TeamVersion);
      }
      if (context_ != null) {
        output.WriteRawTag(66);
        output.WriteMessage(Context);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }
    #endif

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (RequestId != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(RequestId);
      }
      if (EventId != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(EventId);
      }
      if (Outcome != global::CallaDex.Network.Proto.TradeOutcome.Unspecified) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Outcome);
      }
      if (Reason != global::CallaDex.Network.Proto.TradeRejectReason.Unspecified) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Reason);
      }
      if (Cost != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Cost);
      }
      if (BalanceAfter != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(BalanceAfter);
      }
      if (TeamVersion != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(TeamVersion);
      }
      if (context_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Context);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(TradeResult other) {
      if (other == null) {
        return;
      }
      if (other.RequestId != 0) {
        RequestId = other.RequestId;
      }
      if (other.EventId != 0UL) {
        EventId = other.EventId;
      }
      if (other.Outcome != global::CallaDex.Network.Proto.TradeOutcome.Unspecified) {
        Outcome = other.Outcome;
      }
      if (other.Reason != global::CallaDex.Network.Proto.TradeRejectReason.Unspecified) {
        Reason = other.Reason;
      }
      if (other.Cost != 0) {
        Cost = other.Cost;
      }
      if (other.BalanceAfter != 0) {
        BalanceAfter = other.BalanceAfter;
      }
      if (other.TeamVersion != 0) {
        TeamVersion = other.TeamVersion;
      }
      if (other.context_ != null) {
        if (context_ == null) {
          Context = new global::CallaDex.Network.Proto.AdvanceContext();
        }
        Context.MergeFrom(other.Context);
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      input.ReadRawMessage(this);
    #else
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            RequestId = input.ReadUInt32();
            break;
          }
          case 16: {
            EventId = input.ReadUInt64();
            break;
          }
          case 24: {
            Outcome = (global::CallaDex.Network.Proto.TradeOutcome) input.ReadEnum();
            break;
          }
          case 32: {
            Reason = (global::CallaDex.Network.Proto.TradeRejectReason) input.ReadEnum();
            break;
          }
          case 40: {
            Cost = input.ReadInt32();
            break;
          }
          case 48: {
            BalanceAfter = input.ReadInt32();
            break;
          }
          case 56: {
            TeamVersion = input.ReadUInt32();
            break;
          }
          case 66: {
            if (context_ == null) {
              Context = new global::CallaDex.Network.Proto.AdvanceContext();
            }
            input.ReadMessage(Context);
            break;
          }
        }
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            RequestId = input.ReadUInt32();
            break;
          }
          case 16: {
            EventId = input.ReadUInt64();
            break;
          }
          case 24: {
            Outcome = (global::CallaDex.Network.Proto.TradeOutcome) input.ReadEnum();
            break;
          }
          case 32: {
            Reason = (global::CallaDex.Network.Proto.TradeRejectReason) input.ReadEnum();
            break;
          }
          case 40: {
            Cost = input.ReadInt32();
            break;
          }
          case 48: {
            BalanceAfter = input.ReadInt32();
            break;
          }
          case 56: {
            TeamVersion = input.ReadUInt32();
            break;
          }
          case 66: {
            if (context_ == null) {
              Context = new global::CallaDex.Network.Proto.AdvanceContext();
            }
            input.ReadMessage(Context);
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class InstantHarvest : pb::IMessage<InstantHarvest>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<InstantHarvest> _parser = new pb::MessageParser<InstantHarvest>(() => new InstantHarvest());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<InstantHarvest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[118]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public InstantHarvest() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public InstantHarvest(InstantHarvest other) : this() {
      context_ = other.context_ != null ? other.context_.Clone() : null;
      eventId_ = other.eventId_;
      clientId_ = other.clientId_;
      nodeId_ = other.nodeId_;
      skippedHits_ = other.skippedHits_;
      depleted_ = other.depleted_;
      yield_ = other.yield_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public InstantHarvest Clone() {
      return new InstantHarvest(this);
    }

    /// <summary>Field number for the "context" field.</summary>
    public const int ContextFieldNumber = 1;
    private global::CallaDex.Network.Proto.AdvanceContext context_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.AdvanceContext Context {
      get { return context_; }
      set {
        context_ = value;
      }
    }

    /// <summary>Field number for the "event_id" field.</summary>
    public const int EventIdFieldNumber = 2;
    private ulong eventId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong EventId {
      get { return eventId_; }
      set {
        eventId_ = value;
      }
    }

    /// <summary>Field number for the "client_id" field.</summary>
    public const int ClientIdFieldNumber = 3;
    private ulong clientId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong ClientId {
      get { return clientId_; }
      set {
        clientId_ = value;
      }
    }

    /// <summary>Field number for the "node_id" field.</summary>
    public const int NodeIdFieldNumber = 4;
    private int nodeId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int NodeId {
      get { return nodeId_; }
      set {
        nodeId_ = value;
      }
    }

    /// <summary>Field number for the "skipped_hits" field.</summary>
    public const int SkippedHitsFieldNumber = 5;
    private uint skippedHits_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint SkippedHits {
      get { return skippedHits_; }
      set {
        skippedHits_ = value;
      }
    }

    /// <summary>Field number for the "depleted" field.</summary>
    public const int DepletedFieldNumber = 6;
    private bool depleted_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Depleted {
      get { return depleted_; }
      set {
        depleted_ = value;
      }
    }

    /// <summary>Field number for the "yield" field.</summary>
    public const int YieldFieldNumber = 7;
    private uint yield_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint Yield {
      get { return yield_; }
      set {
        yield_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as InstantHarvest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(InstantHarvest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (!object.Equals(Context, other.Context)) return false;
      if (EventId != other.EventId) return false;
      if (ClientId != other.ClientId) return false;
      if (NodeId != other.NodeId) return false;
      if (SkippedHits != other.SkippedHits) return false;
      if (Depleted != other.Depleted) return false;
      if (Yield != other.Yield) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (context_ != null) hash ^= Context.GetHashCode();
      if (EventId != 0UL) hash ^= EventId.GetHashCode();
      if (ClientId != 0UL) hash ^= ClientId.GetHashCode();
      if (NodeId != 0) hash ^= NodeId.GetHashCode();
      if (SkippedHits != 0) hash ^= SkippedHits.GetHashCode();
      if (Depleted != false) hash ^= Depleted.GetHashCode();
      if (Yield != 0) hash ^= Yield.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      output.WriteRawMessage(this);
    #else
      if (context_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(Context);
      }
      if (EventId != 0UL) {
        output.WriteRawTag(16);
        output.WriteUInt64(EventId);
      }
      if (ClientId != 0UL) {
        output.WriteRawTag(24);
        output.WriteUInt64(ClientId);
      }
      if (NodeId != 0) {
        output.WriteRawTag(32);
        output.WriteInt32(NodeId);
      }
      if (SkippedHits != 0) {
        output.WriteRawTag(40);
        output.WriteUInt32(SkippedHits);
      }
      if (Depleted != false) {
        output.WriteRawTag(48);
        output.WriteBool(Depleted);
      }
      if (Yield != 0) {
        output.WriteRawTag(56);
        output.WriteUInt32(Yield);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (context_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(Context);
      }
      if (EventId != 0UL) {
        output.WriteRawTag(16);
        output.WriteUInt64(EventId);
      }
      if (ClientId != 0UL) {
        output.WriteRawTag(24);
        output.WriteUInt64(ClientId);
      }
      if (NodeId != 0) {
        output.WriteRawTag(32);
        output.WriteInt32(NodeId);
      }
      if (SkippedHits != 0) {
        output.WriteRawTag(40);
        output.WriteUInt32(SkippedHits);
      }
      if (Depleted != false) {
        output.WriteRawTag(48);
        output.WriteBool(Depleted);
      }
      if (Yield != 0) {
        output.WriteRawTag(56);
        output.WriteUInt32(Yield);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }
    #endif

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (context_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Context);
      }
      if (EventId != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(EventId);
      }
      if (ClientId != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(ClientId);
      }
      if (NodeId != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(NodeId);
      }
      if (SkippedHits != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(SkippedHits);
      }
      if (Depleted != false) {
        size += 1 + 1;
      }
      if (Yield != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(Yield);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(InstantHarvest other) {
      if (other == null) {
        return;
      }
      if (other.context_ != null) {
        if (context_ == null) {
          Context = new global::CallaDex.Network.Proto.AdvanceContext();
        }
        Context.MergeFrom(other.Context);
      }
      if (other.EventId != 0UL) {
        EventId = other.EventId;
      }
      if (other.ClientId != 0UL) {
        ClientId = other.ClientId;
      }
      if (other.NodeId != 0) {
        NodeId = other.NodeId;
      }
      if (other.SkippedHits != 0) {
        SkippedHits = other.SkippedHits;
      }
      if (other.Depleted != false) {
        Depleted = other.Depleted;
      }
      if (other.Yield != 0) {
        Yield = other.Yield;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      input.ReadRawMessage(this);
    #else
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            if (context_ == null) {
              Context = new global::CallaDex.Network.Proto.AdvanceContext();
            }
            input.ReadMessage(Context);
            break;
          }
          case 16: {
            EventId = input.ReadUInt64();
            break;
          }
          case 24: {
            ClientId = input.ReadUInt64();
            break;
          }
          case 32: {
            NodeId = input.ReadInt32();
            break;
          }
          case 40: {
            SkippedHits = input.ReadUInt32();
            break;
          }
          case 48: {
            Depleted = input.ReadBool();
            break;
          }
          case 56: {
            Yield = input.ReadUInt32();
            break;
          }
        }
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            if (context_ == null) {
              Context = new global::CallaDex.Network.Proto.AdvanceContext();
            }
            input.ReadMessage(Context);
            break;
          }
          case 16: {
            EventId = input.ReadUInt64();
            break;
          }
          case 24: {
            ClientId = input.ReadUInt64();
            break;
          }
          case 32: {
            NodeId = input.ReadInt32();
            break;
          }
          case 40: {
            SkippedHits = input.ReadUInt32();
            break;
          }
          case 48: {
            Depleted = input.ReadBool();
            break;
          }
          case 56: {
            Yield = input.ReadUInt32();
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class SprintCharge : pb::IMessage<SprintCharge>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<SprintCharge> _parser = new pb::MessageParser<SprintCharge>(() => new SprintCharge());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<SprintCharge> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[119]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public SprintCharge() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public SprintCharge(SprintCharge other) : this() {
      clientId_ = other.clientId_;
      life_ = other.life_;
      available_ = other.available_;
      eventId_ = other.eventId_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public SprintCharge Clone() {
      return new SprintCharge(this);
    }

    /// <summary>Field number for the "client_id" field.</summary>
    public const int ClientIdFieldNumber = 1;
    private ulong clientId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong ClientId {
      get { return clientId_; }
      set {
        clientId_ = value;
      }
    }

    /// <summary>Field number for the "life" field.</summary>
    public const int LifeFieldNumber = 2;
    private uint life_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint Life {
      get { return life_; }
      set {
        life_ = value;
      }
    }

    /// <summary>Field number for the "available" field.</summary>
    public const int AvailableFieldNumber = 3;
    private bool available_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Available {
      get { return available_; }
      set {
        available_ = value;
      }
    }

    /// <summary>Field number for the "event_id" field.</summary>
    public const int EventIdFieldNumber = 4;
    private ulong eventId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong EventId {
      get { return eventId_; }
      set {
        eventId_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as SprintCharge);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(SprintCharge other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (ClientId != other.ClientId) return false;
      if (Life != other.Life) return false;
      if (Available != other.Available) return false;
      if (EventId != other.EventId) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (ClientId != 0UL) hash ^= ClientId.GetHashCode();
      if (Life != 0) hash ^= Life.GetHashCode();
      if (Available != false) hash ^= Available.GetHashCode();
      if (EventId != 0UL) hash ^= EventId.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      output.WriteRawMessage(this);
    #else
      if (ClientId != 0UL) {
        output.WriteRawTag(8);
        output.WriteUInt64(ClientId);
      }
      if (Life != 0) {
        output.WriteRawTag(16);
        output.WriteUInt32(Life);
      }
      if (Available != false) {
        output.WriteRawTag(24);
        output.WriteBool(Available);
      }
      if (EventId != 0UL) {
        output.WriteRawTag(32);
        output.WriteUInt64(EventId);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (ClientId != 0UL) {
        output.WriteRawTag(8);
        output.WriteUInt64(ClientId);
      }
      if (Life != 0) {
        output.WriteRawTag(16);
        output.WriteUInt32(Life);
      }
      if (Available != false) {
        output.WriteRawTag(24);
        output.WriteBool(Available);
      }
      if (EventId != 0UL) {
        output.WriteRawTag(32);
        output.WriteUInt64(EventId);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }
    #endif

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (ClientId != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(ClientId);
      }
      if (Life != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(Life);
      }
      if (Available != false) {
        size += 1 + 1;
      }
      if (EventId != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(EventId);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(SprintCharge other) {
      if (other == null) {
        return;
      }
      if (other.ClientId != 0UL) {
        ClientId = other.ClientId;
      }
      if (other.Life != 0) {
        Life = other.Life;
      }
      if (other.Available != false) {
        Available = other.Available;
      }
      if (other.EventId != 0UL) {
        EventId = other.EventId;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      input.ReadRawMessage(this);
    #else
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            ClientId = input.ReadUInt64();
            break;
          }
          case 16: {
            Life = input.ReadUInt32();
            break;
          }
          case 24: {
            Available = input.ReadBool();
            break;
          }
          case 32: {
            EventId = input.ReadUInt64();
            break;
          }
        }
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            ClientId = input.ReadUInt64();
            break;
          }
          case 16: {
            Life = input.ReadUInt32();
            break;
          }
          case 24: {
            Available = input.ReadBool();
            break;
          }
          case 32: {
            EventId = input.ReadUInt64();
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class SprintChargeState : pb::IMessage<SprintChargeState>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<SprintChargeState> _parser = new pb::MessageParser<SprintChargeState>(() => new SprintChargeState());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<SprintChargeState> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[120]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public SprintChargeState() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public SprintChargeState(SprintChargeState other) : this() {
      context_ = other.context_ != null ? other.context_.Clone() : null;
      version_ = other.version_;
      charges_ = other.charges_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public SprintChargeState Clone() {
      return new SprintChargeState(this);
    }

    /// <summary>Field number for the "context" field.</summary>
    public const int ContextFieldNumber = 1;
    private global::CallaDex.Network.Proto.AdvanceContext context_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.AdvanceContext Context {
      get { return context_; }
      set {
        context_ = value;
      }
    }

    /// <summary>Field number for the "version" field.</summary>
    public const int VersionFieldNumber = 2;
    private uint version_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint Version {
      get { return version_; }
      set {
        version_ = value;
      }
    }

    /// <summary>Field number for the "charges" field.</summary>
    public const int ChargesFieldNumber = 3;
    private static readonly pb::FieldCodec<global::CallaDex.Network.Proto.SprintCharge> _repeated_charges_codec
        = pb::FieldCodec.ForMessage(26, global::CallaDex.Network.Proto.SprintCharge.Parser);
    private readonly pbc::RepeatedField<global::CallaDex.Network.Proto.SprintCharge> charges_ = new pbc::RepeatedField<global::CallaDex.Network.Proto.SprintCharge>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<global::CallaDex.Network.Proto.SprintCharge> Charges {
      get { return charges_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as SprintChargeState);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(SprintChargeState other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (!object.Equals(Context, other.Context)) return false;
      if (Version != other.Version) return false;
      if(!charges_.Equals(other.charges_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (context_ != null) hash ^= Context.GetHashCode();
      if (Version != 0) hash ^= Version.GetHashCode();
      hash ^= charges_.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      output.WriteRawMessage(this);
    #else
      if (context_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(Context);
      }
      if (Version != 0) {
        output.WriteRawTag(16);
        output.WriteUInt32(Version);
      }
      charges_.WriteTo(output, _repeated_charges_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (context_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(Context);
      }
      if (Version != 0) {
        output.WriteRawTag(16);
        output.WriteUInt32(Version);
      }
      charges_.WriteTo(ref output, _repeated_charges_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }
    #endif

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (context_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Context);
      }
      if (Version != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(Version);
      }
      size += charges_.CalculateSize(_repeated_charges_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(SprintChargeState other) {
      if (other == null) {
        return;
      }
      if (other.context_ != null) {
        if (context_ == null) {
          Context = new global::CallaDex.Network.Proto.AdvanceContext();
        }
        Context.MergeFrom(other.Context);
      }
      if (other.Version != 0) {
        Version = other.Version;
      }
      charges_.Add(other.charges_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      input.ReadRawMessage(this);
    #else
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            if (context_ == null) {
              Context = new global::CallaDex.Network.Proto.AdvanceContext();
            }
            input.ReadMessage(Context);
            break;
          }
          case 16: {
            Version = input.ReadUInt32();
            break;
          }
          case 26: {
            charges_.AddEntriesFrom(input, _repeated_charges_codec);
            break;
          }
        }
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            if (context_ == null) {
              Context = new global::CallaDex.Network.Proto.AdvanceContext();
            }
            input.ReadMessage(Context);
            break;
          }
          case 16: {
            Version = input.ReadUInt32();
            break;
          }
          case 26: {
            charges_.AddEntriesFrom(ref input, _repeated_charges_codec);
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class SprintChargeReport : pb::IMessage<SprintChargeReport>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<SprintChargeReport> _parser = new pb::MessageParser<SprintChargeReport>(() => new SprintChargeReport());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<SprintChargeReport> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[121]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public SprintChargeReport() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public SprintChargeReport(SprintChargeReport other) : this() {
      requestId_ = other.requestId_;
      context_ = other.context_ != null ? other.context_.Clone() : null;
      life_ = other.life_;
      available_ = other.available_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public SprintChargeReport Clone() {
      return new SprintChargeReport(this);
    }

    /// <summary>Field number for the "request_id" field.</summary>
    public const int RequestIdFieldNumber = 1;
    private uint requestId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint RequestId {
      get { return requestId_; }
      set {
        requestId_ = value;
      }
    }

    /// <summary>Field number for the "context" field.</summary>
    public const int ContextFieldNumber = 2;
    private global::CallaDex.Network.Proto.AdvanceContext context_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.AdvanceContext Context {
      get { return context_; }
      set {
        context_ = value;
      }
    }

    /// <summary>Field number for the "life" field.</summary>
    public const int LifeFieldNumber = 3;
    private uint life_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint Life {
      get { return life_; }
      set {
        life_ = value;
      }
    }

    /// <summary>Field number for the "available" field.</summary>
    public const int AvailableFieldNumber = 4;
    private bool available_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Available {
      get { return available_; }
      set {
        available_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as SprintChargeReport);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(SprintChargeReport other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (RequestId != other.RequestId) return false;
      if (!object.Equals(Context, other.Context)) return false;
      if (Life != other.Life) return false;
      if (Available != other.Available) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (RequestId != 0) hash ^= RequestId.GetHashCode();
      if (context_ != null) hash ^= Context.GetHashCode();
      if (Life != 0) hash ^= Life.GetHashCode();
      if (Available != false) hash ^= Available.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      output.WriteRawMessage(this);
    #else
      if (RequestId != 0) {
        output.WriteRawTag(8);
        output.WriteUInt32(RequestId);
      }
      if (context_ != null) {
        output.WriteRawTag(18);
        output.WriteMessage(Context);
      }
      if (Life != 0) {
        output.WriteRawTag(24);
        output.WriteUInt32(Life);
      }
      if (Available != false) {
        output.WriteRawTag(32);
        output.WriteBool(Available);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (RequestId != 0) {
        output.WriteRawTag(8);
        output.WriteUInt32(RequestId);
      }
      if (context_ != null) {
        output.WriteRawTag(18);
        output.WriteMessage(Context);
      }
      if (Life != 0) {
        output.WriteRawTag(24);
        output.WriteUInt32(Life);
      }
      if (Available != false) {
        output.WriteRawTag(32);
        output.WriteBool(Available);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }
    #endif

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (RequestId != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(RequestId);
      }
      if (context_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Context);
      }
      if (Life != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(Life);
      }
      if (Available != false) {
        size += 1 + 1;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(SprintChargeReport other) {
      if (other == null) {
        return;
      }
      if (other.RequestId != 0) {
        RequestId = other.RequestId;
      }
      if (other.context_ != null) {
        if (context_ == null) {
          Context = new global::CallaDex.Network.Proto.AdvanceContext();
        }
        Context.MergeFrom(other.Context);
      }
      if (other.Life != 0) {
        Life = other.Life;
      }
      if (other.Available != false) {
        Available = other.Available;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      input.ReadRawMessage(this);
    #else
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            RequestId = input.ReadUInt32();
            break;
          }
          case 18: {
            if (context_ == null) {
              Context = new global::CallaDex.Network.Proto.AdvanceContext();
            }
            input.ReadMessage(Context);
            break;
          }
          case 24: {
            Life = input.ReadUInt32();
            break;
          }
          case 32: {
            Available = input.ReadBool();
            break;
          }
        }
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            RequestId = input.ReadUInt32();
            break;
          }
          case 18: {
            if (context_ == null) {
              Context = new global::CallaDex.Network.Proto.AdvanceContext();
            }
            input.ReadMessage(Context);
            break;
          }
          case 24: {
            Life = input.ReadUInt32();
            break;
          }
          case 32: {
            Available = input.ReadBool();
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class TributeResolved : pb::IMessage<TributeResolved>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<TributeResolved> _parser = new pb::MessageParser<TributeResolved>(() => new TributeResolved());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<TributeResolved> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[122]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public TributeResolved() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public TributeResolved(TributeResolved other) : this() {
      context_ = other.context_ != null ? other.context_.Clone() : null;
      eventId_ = other.eventId_;
      clientId_ = other.clientId_;
      itemInstanceId_ = other.itemInstanceId_;
      itemIndex_ = other.itemIndex_;
      moodBefore_ = other.moodBefore_;
      recovery_ = other.recovery_;
      total_ = other.total_;
      moodAfter_ = other.moodAfter_;
      tier_ = other.tier_;
      buffExpiresAt_ = other.buffExpiresAt_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public TributeResolved Clone() {
      return new TributeResolved(this);
    }

    /// <summary>Field number for the "context" field.</summary>
    public const int ContextFieldNumber = 1;
    private global::CallaDex.Network.Proto.AdvanceContext context_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.AdvanceContext Context {
      get { return context_; }
      set {
        context_ = value;
      }
    }

    /// <summary>Field number for the "event_id" field.</summary>
    public const int EventIdFieldNumber = 2;
    private ulong eventId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong EventId {
      get { return eventId_; }
      set {
        eventId_ = value;
      }
    }

    /// <summary>Field number for the "client_id" field.</summary>
    public const int ClientIdFieldNumber = 3;
    private ulong clientId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong ClientId {
      get { return clientId_; }
      set {
        clientId_ = value;
      }
    }

    /// <summary>Field number for the "item_instance_id" field.</summary>
    public const int ItemInstanceIdFieldNumber = 4;
    private ulong itemInstanceId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong ItemInstanceId {
      get { return itemInstanceId_; }
      set {
        itemInstanceId_ = value;
      }
    }

    /// <summary>Field number for the "item_index" field.</summary>
    public const int ItemIndexFieldNumber = 5;
    private int itemIndex_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int ItemIndex {
      get { return itemIndex_; }
      set {
        itemIndex_ = value;
      }
    }

    /// <summary>Field number for the "mood_before" field.</summary>
    public const int MoodBeforeFieldNumber = 6;
    private float moodBefore_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float MoodBefore {
      get { return moodBefore_; }
      set {
        moodBefore_ = value;
      }
    }

    /// <summary>Field number for the "recovery" field.</summary>
    public const int RecoveryFieldNumber = 7;
    private float recovery_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float Recovery {
      get { return recovery_; }
      set {
        recovery_ = value;
      }
    }

    /// <summary>Field number for the "total" field.</summary>
    public const int TotalFieldNumber = 8;
    private float total_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float Total {
      get { return total_; }
      set {
        total_ = value;
      }
    }

    /// <summary>Field number for the "mood_after" field.</summary>
    public const int MoodAfterFieldNumber = 9;
    private float moodAfter_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float MoodAfter {
      get { return moodAfter_; }
      set {
        moodAfter_ = value;
      }
    }

    /// <summary>Field number for the "tier" field.</summary>
    public const int TierFieldNumber = 10;
    private global::CallaDex.Network.Proto.TributeBuffTier tier_ = global::CallaDex.Network.Proto.TributeBuffTier.None;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.TributeBuffTier Tier {
      get { return tier_; }
      set {
        tier_ = value;
      }
    }

    /// <summary>Field number for the "buff_expires_at" field.</summary>
    public const int BuffExpiresAtFieldNumber = 11;
    private double buffExpiresAt_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double BuffExpiresAt {
      get { return buffExpiresAt_; }
      set {
        buffExpiresAt_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as TributeResolved);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(TributeResolved other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (!object.Equals(Context, other.Context)) return false;
      if (EventId != other.EventId) return false;
      if (ClientId != other.ClientId) return false;
      if (ItemInstanceId != other.ItemInstanceId) return false;
      if (ItemIndex != other.ItemIndex) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(MoodBefore, other.MoodBefore)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(Recovery, other.Recovery)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(Total, other.Total)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(MoodAfter, other.MoodAfter)) return false;
      if (Tier != other.Tier) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(BuffExpiresAt, other.BuffExpiresAt)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (context_ != null) hash ^= Context.GetHashCode();
      if (EventId != 0UL) hash ^= EventId.GetHashCode();
      if (ClientId != 0UL) hash ^= ClientId.GetHashCode();
      if (ItemInstanceId != 0UL) hash ^= ItemInstanceId.GetHashCode();
      if (ItemIndex != 0) hash ^= ItemIndex.GetHashCode();
      if (MoodBefore != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(MoodBefore);
      if (Recovery != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(Recovery);
      if (Total != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(Total);
      if (MoodAfter != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(MoodAfter);
      if (Tier != global::CallaDex.Network.Proto.TributeBuffTier.None) hash ^= Tier.GetHashCode();
      if (BuffExpiresAt != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(BuffExpiresAt);
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      output.WriteRawMessage(this);
    #else
      if (context_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(Context);
      }
      if (EventId != 0UL) {
        output.WriteRawTag(16);
        output.WriteUInt64(EventId);
      }
      if (ClientId != 0UL) {
        output.WriteRawTag(24);
        output.WriteUInt64(ClientId);
      }
      if (ItemInstanceId != 0UL) {
        output.WriteRawTag(32);
        output.WriteUInt64(ItemInstanceId);
      }
      if (ItemIndex != 0) {
        output.WriteRawTag(40);
        output.WriteInt32(ItemIndex);
      }
      if (MoodBefore != 0F) {
        output.WriteRawTag(53);
        output.WriteFloat(MoodBefore);
      }
      if (Recovery != 0F) {
        output.WriteRawTag(61);
        output.WriteFloat(Recovery);
      }
      if (Total != 0F) {
        output.WriteRawTag(69);
        output.WriteFloat(Total);
      }
      if (MoodAfter != 0F) {
        output.WriteRawTag(77);
        output.WriteFloat(MoodAfter);
      }
      if (Tier != global::CallaDex.Network.Proto.TributeBuffTier.None) {
        output.WriteRawTag(80);
        output.WriteEnum((int) Tier);
      }
      if (BuffExpiresAt != 0D) {
        output.WriteRawTag(89);
        output.WriteDouble(BuffExpiresAt);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (context_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(Context);
      }
      if (EventId != 0UL) {
        output.WriteRawTag(16);
        output.WriteUInt64(EventId);
      }
      if (ClientId != 0UL) {
        output.WriteRawTag(24);
        output.WriteUInt64(ClientId);
      }
      if (ItemInstanceId != 0UL) {
        output.WriteRawTag(32);
        output.WriteUInt64(ItemInstanceId);
      }
      if (ItemIndex != 0) {
        output.WriteRawTag(40);
        output.WriteInt32(ItemIndex);
      }
      if (MoodBefore != 0F) {
        output.WriteRawTag(53);
        output.WriteFloat(MoodBefore);
      }
      if (Recovery != 0F) {
        output.WriteRawTag(61);
        output.WriteFloat(Recovery);
      }
      if (Total != 0F) {
        output.WriteRawTag(69);
        output.WriteFloat(Total);
      }
      if (MoodAfter != 0F) {
        output.WriteRawTag(77);
        output.WriteFloat(MoodAfter);
      }
      if (Tier != global::CallaDex.Network.Proto.TributeBuffTier.None) {
        output.WriteRawTag(80);
        output.WriteEnum((int) Tier);
      }
      if (BuffExpiresAt != 0D) {
        output.WriteRawTag(89);
        output.WriteDouble(BuffExpiresAt);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }
    #endif

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (context_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Context);
      }
      if (EventId != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(EventId);
      }
      if (ClientId != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(ClientId);
      }
      if (ItemInstanceId != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(ItemInstanceId);
      }
      if (ItemIndex != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(ItemIndex);
      }
      if (MoodBefore != 0F) {
        size += 1 + 4;
      }
      if (Recovery != 0F) {
        size += 1 + 4;
      }
      if (Total != 0F) {
        size += 1 + 4;
      }
      if (MoodAfter != 0F) {
        size += 1 + 4;
      }
      if (Tier != global::CallaDex.Network.Proto.TributeBuffTier.None) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Tier);
      }
      if (BuffExpiresAt != 0D) {
        size += 1 + 8;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(TributeResolved other) {
      if (other == null) {
        return;
      }
      if (other.context_ != null) {
        if (context_ == null) {
          Context = new global::CallaDex.Network.Proto.AdvanceContext();
        }
        Context.MergeFrom(other.Context);
      }
      if (other.EventId != 0UL) {
        EventId = other.EventId;
      }
      if (other.ClientId != 0UL) {
        ClientId = other.ClientId;
      }
      if (other.ItemInstanceId != 0UL) {
        ItemInstanceId = other.ItemInstanceId;
      }
      if (other.ItemIndex != 0) {
        ItemIndex = other.ItemIndex;
      }
      if (other.MoodBefore != 0F) {
        MoodBefore = other.MoodBefore;
      }
      if (other.Recovery != 0F) {
        Recovery = other.Recovery;
      }
      if (other.Total != 0F) {
        Total = other.Total;
      }
      if (other.MoodAfter != 0F) {
        MoodAfter = other.MoodAfter;
      }
      if (other.Tier != global::CallaDex.Network.Proto.TributeBuffTier.None) {
        Tier = other.Tier;
      }
      if (other.BuffExpiresAt != 0D) {
        BuffExpiresAt = other.BuffExpiresAt;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      input.ReadRawMessage(this);
    #else
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            if (context_ == null) {
              Context = new global::CallaDex.Network.Proto.AdvanceContext();
            }
            input.ReadMessage(Context);
            break;
          }
          case 16: {
            EventId = input.ReadUInt64();
            break;
          }
          case 24: {
            ClientId = input.ReadUInt64();
            break;
          }
          case 32: {
            ItemInstanceId = input.ReadUInt64();
            break;
          }
          case 40: {
            ItemIndex = input.ReadInt32();
            break;
          }
          case 53: {
            MoodBefore = input.ReadFloat();
            break;
          }
          case 61: {
            Recovery = input.ReadFloat();
            break;
          }
          case 69: {
            Total = input.ReadFloat();
            break;
          }
          case 77: {
            MoodAfter = input.ReadFloat();
            break;
          }
          case 80: {
            Tier = (global::CallaDex.Network.Proto.TributeBuffTier) input.ReadEnum();
            break;
          }
          case 89: {
            BuffExpiresAt = input.ReadDouble();
            break;
          }
        }
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            if (context_ == null) {
              Context = new global::CallaDex.Network.Proto.AdvanceContext();
            }
            input.ReadMessage(Context);
            break;
          }
          case 16: {
            EventId = input.ReadUInt64();
            break;
          }
          case 24: {
            ClientId = input.ReadUInt64();
            break;
          }
          case 32: {
            ItemInstanceId = input.ReadUInt64();
            break;
          }
          case 40: {
            ItemIndex = input.ReadInt32();
            break;
          }
          case 53: {
            MoodBefore = input.ReadFloat();
            break;
          }
          case 61: {
            Recovery = input.ReadFloat();
            break;
          }
          case 69: {
            Total = input.ReadFloat();
            break;
          }
          case 77: {
            MoodAfter = input.ReadFloat();
            break;
          }
          case 80: {
            Tier = (global::CallaDex.Network.Proto.TributeBuffTier) input.ReadEnum();
            break;
          }
          case 89: {
            BuffExpiresAt = input.ReadDouble();
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class ChestPayout : pb::IMessage<ChestPayout>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<ChestPayout> _parser = new pb::MessageParser<ChestPayout>(() => new ChestPayout());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<ChestPayout> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[123]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ChestPayout() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ChestPayout(ChestPayout other) : this() {
      context_ = other.context_ != null ? other.context_.Clone() : null;
      eventId_ = other.eventId_;
      chestId_ = other.chestId_;
      tributeItemIndex_ = other.tributeItemIndex_;
      tributeInstanceId_ = other.tributeInstanceId_;
      acorns_ = other.acorns_;
      completedAt_ = other.completedAt_;
      directAcorns_ = other.directAcorns_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ChestPayout Clone() {
      return new ChestPayout(this);
    }

    /// <summary>Field number for the "context" field.</summary>
    public const int ContextFieldNumber = 1;
    private global::CallaDex.Network.Proto.AdvanceContext context_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.AdvanceContext Context {
      get { return context_; }
      set {
        context_ = value;
      }
    }

    /// <summary>Field number for the "event_id" field.</summary>
    public const int EventIdFieldNumber = 2;
    private ulong eventId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong EventId {
      get { return eventId_; }
      set {
        eventId_ = value;
      }
    }

    /// <summary>Field number for the "chest_id" field.</summary>
    public const int ChestIdFieldNumber = 3;
    private int chestId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int ChestId {
      get { return chestId_; }
      set {
        chestId_ = value;
      }
    }

    /// <summary>Field number for the "tribute_item_index" field.</summary>
    public const int TributeItemIndexFieldNumber = 4;
    private int tributeItemIndex_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int TributeItemIndex {
      get { return tributeItemIndex_; }
      set {
        tributeItemIndex_ = value;
      }
    }

    /// <summary>Field number for the "tribute_instance_id" field.</summary>
    public const int TributeInstanceIdFieldNumber = 5;
    private ulong tributeInstanceId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong TributeInstanceId {
      get { return tributeInstanceId_; }
      set {
        tributeInstanceId_ = value;
      }
    }

    /// <summary>Field number for the "acorns" field.</summary>
    public const int AcornsFieldNumber = 6;
    private int acorns_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int Acorns {
      get { return acorns_; }
      set {
        acorns_ = value;
      }
    }

    /// <summary>Field number for the "completed_at" field.</summary>
    public const int CompletedAtFieldNumber = 7;
    private double completedAt_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double CompletedAt {
      get { return completedAt_; }
      set {
        completedAt_ = value;
      }
    }

    /// <summary>Field number for the "direct_acorns" field.</summary>
    public const int DirectAcornsFieldNumber = 8;
    private int directAcorns_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int DirectAcorns {
      get { return directAcorns_; }
      set {
        directAcorns_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as ChestPayout);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(ChestPayout other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (!object.Equals(Context, other.Context)) return false;
      if (EventId != other.EventId) return false;
      if (ChestId != other.ChestId) return false;
      if (TributeItemIndex != other.TributeItemIndex) return false;
      if (TributeInstanceId != other.TributeInstanceId) return false;
      if (Acorns != other.Acorns) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(CompletedAt, other.CompletedAt)) return false;
      if (DirectAcorns != other.DirectAcorns) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (context_ != null) hash ^= Context.GetHashCode();
      if (EventId != 0UL) hash ^= EventId.GetHashCode();
      if (ChestId != 0) hash ^= ChestId.GetHashCode();
      if (TributeItemIndex != 0) hash ^= TributeItemIndex.GetHashCode();
      if (TributeInstanceId != 0UL) hash ^= TributeInstanceId.GetHashCode();
      if (Acorns != 0) hash ^= Acorns.GetHashCode();
      if (CompletedAt != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(CompletedAt);
      if (DirectAcorns != 0) hash ^= DirectAcorns.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      output.WriteRawMessage(this);
    #else
      if (context_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(Context);
      }
      if (EventId != 0UL) {
        output.WriteRawTag(16);
        output.WriteUInt64(EventId);
      }
      if (ChestId != 0) {
        output.WriteRawTag(24);
        output.WriteInt32(ChestId);
      }
      if (TributeItemIndex != 0) {
        output.WriteRawTag(32);
        output.WriteInt32(TributeItemIndex);
      }
      if (TributeInstanceId != 0UL) {
        output.WriteRawTag(40);
        output.WriteUInt64(TributeInstanceId);
      }
      if (Acorns != 0) {
        output.WriteRawTag(48);
        output.WriteInt32(Acorns);
      }
      if (CompletedAt != 0D) {
        output.WriteRawTag(57);
        output.WriteDouble(CompletedAt);
      }
      if (DirectAcorns != 0) {
        output.WriteRawTag(64);
        output.WriteInt32(DirectAcorns);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (context_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(Context);
      }
      if (EventId != 0UL) {
        output.WriteRawTag(16);
        output.WriteUInt64(EventId);
      }
      if (ChestId != 0) {
        output.WriteRawTag(24);
        output.WriteInt32(ChestId);
      }
      if (TributeItemIndex != 0) {
        output.WriteRawTag(32);
        output.WriteInt32(TributeItemIndex);
      }
      if (TributeInstanceId != 0UL) {
        output.WriteRawTag(40);
        output.WriteUInt64(TributeInstanceId);
      }
      if (Acorns != 0) {
        output.WriteRawTag(48);
        output.WriteInt32(Acorns);
      }
      if (CompletedAt != 0D) {
        output.WriteRawTag(57);
        output.WriteDouble(CompletedAt);
      }
      if (DirectAcorns != 0) {
        output.WriteRawTag(64);
        output.WriteInt32(DirectAcorns);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }
    #endif

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (context_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Context);
      }
      if (EventId != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(EventId);
      }
      if (ChestId != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(ChestId);
      }
      if (TributeItemIndex != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(TributeItemIndex);
      }
      if (TributeInstanceId != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(TributeInstanceId);
      }
      if (Acorns != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Acorns);
      }
      if (CompletedAt != 0D) {
        size += 1 + 8;
      }
      if (DirectAcorns != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(DirectAcorns);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(ChestPayout other) {
      if (other == null) {
        return;
      }
      if (other.context_ != null) {
        if (context_ == null) {
          Context = new global::CallaDex.Network.Proto.AdvanceContext();
        }
        Context.MergeFrom(other.Context);
      }
      if (other.EventId != 0UL) {
        EventId = other.EventId;
      }
      if (other.ChestId != 0) {
        ChestId = other.ChestId;
      }
      if (other.TributeItemIndex != 0) {
        TributeItemIndex = other.TributeItemIndex;
      }
      if (other.TributeInstanceId != 0UL) {
        TributeInstanceId = other.TributeInstanceId;
      }
      if (other.Acorns != 0) {
        Acorns = other.Acorns;
      }
      if (other.CompletedAt != 0D) {
        CompletedAt = other.CompletedAt;
      }
      if (other.DirectAcorns != 0) {
        DirectAcorns = other.DirectAcorns;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      input.ReadRawMessage(this);
    #else
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            if (context_ == null) {
              Context = new global::CallaDex.Network.Proto.AdvanceContext();
            }
            input.ReadMessage(Context);
            break;
          }
          case 16: {
            EventId = input.ReadUInt64();
            break;
          }
          case 24: {
            ChestId = input.ReadInt32();
            break;
          }
          case 32: {
            TributeItemIndex = input.ReadInt32();
            break;
          }
          case 40: {
            TributeInstanceId = input.ReadUInt64();
            break;
          }
          case 48: {
            Acorns = input.ReadInt32();
            break;
          }
          case 57: {
            CompletedAt = input.ReadDouble();
            break;
          }
          case 64: {
            DirectAcorns = input.ReadInt32();
            break;
          }
        }
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            if (context_ == null) {
              Context = new global::CallaDex.Network.Proto.AdvanceContext();
            }
            input.ReadMessage(Context);
            break;
          }
          case 16: {
            EventId = input.ReadUInt64();
            break;
          }
          case 24: {
            ChestId = input.ReadInt32();
            break;
          }
          case 32: {
            TributeItemIndex = input.ReadInt32();
            break;
          }
          case 40: {
            TributeInstanceId = input.ReadUInt64();
            break;
          }
          case 48: {
            Acorns = input.ReadInt32();
            break;
          }
          case 57: {
            CompletedAt = input.ReadDouble();
            break;
          }
          case 64: {
            DirectAcorns = input.ReadInt32();
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class BombState : pb::IMessage<BombState>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<BombState> _parser = new pb::MessageParser<BombState>(() => new BombState());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<BombState> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[124]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public BombState() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public BombState(BombState other) : this() {
      instanceId_ = other.instanceId_;
      holderKind_ = other.holderKind_;
      holderId_ = other.holderId_;
      litAt_ = other.litAt_;
      explodeAt_ = other.explodeAt_;
      x_ = other.x_;
      y_ = other.y_;
      z_ = other.z_;
      radiusCells_ = other.radiusCells_;
      flight_ = other.flight_ != null ? other.flight_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public BombState Clone() {
      return new BombState(this);
    }

    /// <summary>Field number for the "instance_id" field.</summary>
    public const int InstanceIdFieldNumber = 1;
    private ulong instanceId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong InstanceId {
      get { return instanceId_; }
      set {
        instanceId_ = value;
      }
    }

    /// <summary>Field number for the "holder_kind" field.</summary>
    public const int HolderKindFieldNumber = 2;
    private global::CallaDex.Network.Proto.HolderKind holderKind_ = global::CallaDex.Network.Proto.HolderKind.Unspecified;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.HolderKind HolderKind {
      get { return holderKind_; }
      set {
        holderKind_ = value;
      }
    }

    /// <summary>Field number for the "holder_id" field.</summary>
    public const int HolderIdFieldNumber = 3;
    private ulong holderId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong HolderId {
      get { return holderId_; }
      set {
        holderId_ = value;
      }
    }

    /// <summary>Field number for the "lit_at" field.</summary>
    public const int LitAtFieldNumber = 4;
    private double litAt_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double LitAt {
      get { return litAt_; }
      set {
        litAt_ = value;
      }
    }

    /// <summary>Field number for the "explode_at" field.</summary>
    public const int ExplodeAtFieldNumber = 5;
    private double explodeAt_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double ExplodeAt {
      get { return explodeAt_; }
      set {
        explodeAt_ = value;
      }
    }

    /// <summary>Field number for the "x" field.</summary>
    public const int XFieldNumber = 6;
    private float x_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float X {
      get { return x_; }
      set {
        x_ = value;
      }
    }

    /// <summary>Field number for the "y" field.</summary>
    public const int YFieldNumber = 7;
    private float y_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float Y {
      get { return y_; }
      set {
        y_ = value;
      }
    }

    /// <summary>Field number for the "z" field.</summary>
    public const int ZFieldNumber = 8;
    private float z_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float Z {
      get { return z_; }
      set {
        z_ = value;
      }
    }

    /// <summary>Field number for the "radius_cells" field.</summary>
    public const int RadiusCellsFieldNumber = 9;
    private uint radiusCells_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint RadiusCells {
      get { return radiusCells_; }
      set {
        radiusCells_ = value;
      }
    }

    /// <summary>Field number for the "flight" field.</summary>
    public const int FlightFieldNumber = 10;
    private global::CallaDex.Network.Proto.ItemFlight flight_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.ItemFlight Flight {
      get { return flight_; }
      set {
        flight_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as BombState);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(BombState other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (InstanceId != other.InstanceId) return false;
      if (HolderKind != other.HolderKind) return false;
      if (HolderId != other.HolderId) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(LitAt, other.LitAt)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(ExplodeAt, other.ExplodeAt)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(X, other.X)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(Y, other.Y)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(Z, other.Z)) return false;
      if (RadiusCells != other.RadiusCells) return false;
      if (!object.Equals(Flight, other.Flight)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (InstanceId != 0UL) hash ^= InstanceId.GetHashCode();
      if (HolderKind != global::CallaDex.Network.Proto.HolderKind.Unspecified) hash ^= HolderKind.GetHashCode();
      if (HolderId != 0UL) hash ^= HolderId.GetHashCode();
      if (LitAt != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(LitAt);
      if (ExplodeAt != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(ExplodeAt);
      if (X != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(X);
      if (Y != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(Y);
      if (Z != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(Z);
      if (RadiusCells != 0) hash ^= RadiusCells.GetHashCode();
      if (flight_ != null) hash ^= Flight.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      output.WriteRawMessage(this);
    #else
      if (InstanceId != 0UL) {
        output.WriteRawTag(8);
        output.WriteUInt64(InstanceId);
      }
      if (HolderKind != global::CallaDex.Network.Proto.HolderKind.Unspecified) {
        output.WriteRawTag(16);
        output.WriteEnum((int) HolderKind);
      }
      if (HolderId != 0UL) {
        output.WriteRawTag(24);
        output.WriteUInt64(HolderId);
      }
      if (LitAt != 0D) {
        output.WriteRawTag(33);
        output.WriteDouble(LitAt);
      }
      if (ExplodeAt != 0D) {
        output.WriteRawTag(41);
        output.WriteDouble(ExplodeAt);
      }
      if (X != 0F) {
        output.WriteRawTag(53);
        output.WriteFloat(X);
      }
      if (Y != 0F) {
        output.WriteRawTag(61);
        output.WriteFloat(Y);
      }
      if (Z != 0F) {
        output.WriteRawTag(69);
        output.WriteFloat(Z);
      }
      if (RadiusCells != 0) {
        output.WriteRawTag(72);
        output.WriteUInt32(RadiusCells);
      }
      if (flight_ != null) {
        output.WriteRawTag(82);
        output.WriteMessage(Flight);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (InstanceId != 0UL) {
        output.WriteRawTag(8);
        output.WriteUInt64(InstanceId);
      }
      if (HolderKind != global::CallaDex.Network.Proto.HolderKind.Unspecified) {
        output.WriteRawTag(16);
        output.WriteEnum((int) HolderKind);
      }
      if (HolderId != 0UL) {
        output.WriteRawTag(24);
        output.WriteUInt64(HolderId);
      }
      if (LitAt != 0D) {
        output.WriteRawTag(33);
        output.WriteDouble(LitAt);
      }
      if (ExplodeAt != 0D) {
        output.WriteRawTag(41);
        output.WriteDouble(ExplodeAt);
      }
      if (X != 0F) {
        output.WriteRawTag(53);
        output.WriteFloat(X);
      }
      if (Y != 0F) {
        output.WriteRawTag(61);
        output.WriteFloat(Y);
      }
      if (Z != 0F) {
        output.WriteRawTag(69);
        output.WriteFloat(Z);
      }
      if (RadiusCells != 0) {
        output.WriteRawTag(72);
        output.WriteUInt32(RadiusCells);
      }
      if (flight_ != null) {
        output.WriteRawTag(82);
        output.WriteMessage(Flight);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }
    #endif

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (InstanceId != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(InstanceId);
      }
      if (HolderKind != global::CallaDex.Network.Proto.HolderKind.Unspecified) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) HolderKind);
      }
      if (HolderId != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(HolderId);
      }
      if (LitAt != 0D) {
        size += 1 + 8;
      }
      if (ExplodeAt != 0D) {
        size += 1 + 8;
      }
      if (X != 0F) {
        size += 1 + 4;
      }
      if (Y != 0F) {
        size += 1 + 4;
      }
      if (Z != 0F) {
        size += 1 + 4;
      }
      if (RadiusCells != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(RadiusCells);
      }
      if (flight_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Flight);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(BombState other) {
      if (other == null) {
        return;
      }
      if (other.InstanceId != 0UL) {
        InstanceId = other.InstanceId;
      }
      if (other.HolderKind != global::CallaDex.Network.Proto.HolderKind.Unspecified) {
        HolderKind = other.HolderKind;
      }
      if (other.HolderId != 0UL) {
        HolderId = other.HolderId;
      }
      if (other.LitAt != 0D) {
        LitAt = other.LitAt;
      }
      if (other.ExplodeAt != 0D) {
        ExplodeAt = other.ExplodeAt;
      }
      if (other.X != 0F) {
        X = other.X;
      }
      if (other.Y != 0F) {
        Y = other.Y;
      }
      if (other.Z != 0F) {
        Z = other.Z;
      }
      if (other.RadiusCells != 0) {
        RadiusCells = other.RadiusCells;
      }
      if (other.flight_ != null) {
        if (flight_ == null) {
          Flight = new global::CallaDex.Network.Proto.ItemFlight();
        }
        Flight.MergeFrom(other.Flight);
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      input.ReadRawMessage(this);
    #else
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            InstanceId = input.ReadUInt64();
            break;
          }
          case 16: {
            HolderKind = (global::CallaDex.Network.Proto.HolderKind) input.ReadEnum();
            break;
          }
          case 24: {
            HolderId = input.ReadUInt64();
            break;
          }
          case 33: {
            LitAt = input.ReadDouble();
            break;
          }
          case 41: {
            ExplodeAt = input.ReadDouble();
            break;
          }
          case 53: {
            X = input.ReadFloat();
            break;
          }
          case 61: {
            Y = input.ReadFloat();
            break;
          }
          case 69: {
            Z = input.ReadFloat();
            break;
          }
          case 72: {
            RadiusCells = input.ReadUInt32();
            break;
          }
          case 82: {
            if (flight_ == null) {
              Flight = new global::CallaDex.Network.Proto.ItemFlight();
            }
            input.ReadMessage(Flight);
            break;
          }
        }
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            InstanceId = input.ReadUInt64();
            break;
          }
          case 16: {
            HolderKind = (global::CallaDex.Network.Proto.HolderKind) input.ReadEnum();
            break;
          }
          case 24: {
            HolderId = input.ReadUInt64();
            break;
          }
          case 33: {
            LitAt = input.ReadDouble();
            break;
          }
          case 41: {
            ExplodeAt = input.ReadDouble();
            break;
          }
          case 53: {
            X = input.ReadFloat();
            break;
          }
          case 61: {
            Y = input.ReadFloat();
            break;
          }
          case 69: {
            Z = input.ReadFloat();
            break;
          }
          case 72: {
            RadiusCells = input.ReadUInt32();
            break;
          }
          case 82: {
            if (flight_ == null) {
              Flight = new global::CallaDex.Network.Proto.ItemFlight();
            }
            input.ReadMessage(Flight);
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class BombActionRequest : pb::IMessage<BombActionRequest>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<BombActionRequest> _parser = new pb::MessageParser<BombActionRequest>(() => new BombActionRequest());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<BombActionRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[125]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public BombActionRequest() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public BombActionRequest(BombActionRequest other) : this() {
      context_ = other.context_ != null ? other.context_.Clone() : null;
      requestId_ = other.requestId_;
      instanceId_ = other.instanceId_;
      action_ = other.action_;
      throwItem_ = other.throwItem_ != null ? other.throwItem_.Clone() : null;
      impact_ = other.impact_ != null ? other.impact_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public BombActionRequest Clone() {
      return new BombActionRequest(this);
    }

    /// <summary>Field number for the "context" field.</summary>
    public const int ContextFieldNumber = 1;
    private global::CallaDex.Network.Proto.AdvanceContext context_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.AdvanceContext Context {
      get { return context_; }
      set {
        context_ = value;
      }
    }

    /// <summary>Field number for the "request_id" field.</summary>
    public const int RequestIdFieldNumber = 2;
    private uint requestId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint RequestId {
      get { return requestId_; }
      set {
        requestId_ = value;
      }
    }

    /// <summary>Field number for the "instance_id" field.</summary>
    public const int InstanceIdFieldNumber = 3;
    private ulong instanceId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong InstanceId {
      get { return instanceId_; }
      set {
        instanceId_ = value;
      }
    }

    /// <summary>Field number for the "action" field.</summary>
    public const int ActionFieldNumber = 4;
    private global::CallaDex.Network.Proto.BombAction action_ = global::CallaDex.Network.Proto.BombAction.Unspecified;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.BombAction Action {
      get { return action_; }
      set {
        action_ = value;
      }
    }

    /// <summary>Field number for the "throw_item" field.</summary>
    public const int ThrowItemFieldNumber = 5;
    private global::CallaDex.Network.Proto.ThrowItem throwItem_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.ThrowItem ThrowItem {
      get { return throwItem_; }
      set {
        throwItem_ = value;
      }
    }

    /// <summary>Field number for the "impact" field.</summary>
    public const int ImpactFieldNumber = 6;
    private global::CallaDex.Network.Proto.ItemImpact impact_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.ItemImpact Impact {
      get { return impact_; }
      set {
        impact_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as BombActionRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(BombActionRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (!object.Equals(Context, other.Context)) return false;
      if (RequestId != other.RequestId) return false;
      if (InstanceId != other.InstanceId) return false;
      if (Action != other.Action) return false;
      if (!object.Equals(ThrowItem, other.ThrowItem)) return false;
      if (!object.Equals(Impact, other.Impact)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (context_ != null) hash ^= Context.GetHashCode();
      if (RequestId != 0) hash ^= RequestId.GetHashCode();
      if (InstanceId != 0UL) hash ^= InstanceId.GetHashCode();
      if (Action != global::CallaDex.Network.Proto.BombAction.Unspecified) hash ^= Action.GetHashCode();
      if (throwItem_ != null) hash ^= ThrowItem.GetHashCode();
      if (impact_ != null) hash ^= Impact.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      output.WriteRawMessage(this);
    #else
      if (context_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(Context);
      }
      if (RequestId != 0) {
        output.WriteRawTag(16);
        output.WriteUInt32(RequestId);
      }
      if (InstanceId != 0UL) {
        output.WriteRawTag(24);
        output.WriteUInt64(InstanceId);
      }
      if (Action != global::CallaDex.Network.Proto.BombAction.Unspecified) {
        output.WriteRawTag(32);
        output.WriteEnum((int) Action);
      }
      if (throwItem_ != null) {
        output.WriteRawTag(42);
        output.WriteMessage(ThrowItem);
      }
      if (impact_ != null) {
        output.WriteRawTag(50);
        output.WriteMessage(Impact);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (context_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(Context);
      }
      if (RequestId != 0) {
        output.WriteRawTag(16);
        output.WriteUInt32(RequestId);
      }
      if (InstanceId != 0UL) {
        output.WriteRawTag(24);
        output.WriteUInt64(InstanceId);
      }
      if (Action != global::CallaDex.Network.Proto.BombAction.Unspecified) {
        output.WriteRawTag(32);
        output.WriteEnum((int) Action);
      }
      if (throwItem_ != null) {
        output.WriteRawTag(42);
        output.WriteMessage(ThrowItem);
      }
      if (impact_ != null) {
        output.WriteRawTag(50);
        output.WriteMessage(Impact);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }
    #endif

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (context_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Context);
      }
      if (RequestId != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(RequestId);
      }
      if (InstanceId != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(InstanceId);
      }
      if (Action != global::CallaDex.Network.Proto.BombAction.Unspecified) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Action);
      }
      if (throwItem_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ThrowItem);
      }
      if (impact_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Impact);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(BombActionRequest other) {
      if (other == null) {
        return;
      }
      if (other.context_ != null) {
        if (context_ == null) {
          Context = new global::CallaDex.Network.Proto.AdvanceContext();
        }
        Context.MergeFrom(other.Context);
      }
      if (other.RequestId != 0) {
        RequestId = other.RequestId;
      }
      if (other.InstanceId != 0UL) {
        InstanceId = other.InstanceId;
      }
      if (other.Action != global::CallaDex.Network.Proto.BombAction.Unspecified) {
        Action = other.Action;
      }
      if (other.throwItem_ != null) {
        if (throwItem_ == null) {
          ThrowItem = new global::CallaDex.Network.Proto.ThrowItem();
        }
        ThrowItem.MergeFrom(other.ThrowItem);
      }
      if (other.impact_ != null) {
        if (impact_ == null) {
          Impact = new global::CallaDex.Network.Proto.ItemImpact();
        }
        Impact.MergeFrom(other.Impact);
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      input.ReadRawMessage(this);
    #else
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            if (context_ == null) {
              Context = new global::CallaDex.Network.Proto.AdvanceContext();
            }
            input.ReadMessage(Context);
            break;
          }
          case 16: {
            RequestId = input.ReadUInt32();
            break;
          }
          case 24: {
            InstanceId = input.ReadUInt64();
            break;
          }
          case 32: {
            Action = (global::CallaDex.Network.Proto.BombAction) input.ReadEnum();
            break;
          }
          case 42: {
            if (throwItem_ == null) {
              ThrowItem = new global::CallaDex.Network.Proto.ThrowItem();
            }
            input.ReadMessage(ThrowItem);
            break;
          }
          case 50: {
            if (impact_ == null) {
              Impact = new global::CallaDex.Network.Proto.ItemImpact();
            }
            input.ReadMessage(Impact);
            break;
          }
        }
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            if (context_ == null) {
              Context = new global::CallaDex.Network.Proto.AdvanceContext();
            }
            input.ReadMessage(Context);
            break;
          }
          case 16: {
            RequestId = input.ReadUInt32();
            break;
          }
          case 24: {
            InstanceId = input.ReadUInt64();
            break;
          }
          case 32: {
            Action = (global::CallaDex.Network.Proto.BombAction) input.ReadEnum();
            break;
          }
          case 42: {
            if (throwItem_ == null) {
              ThrowItem = new global::CallaDex.Network.Proto.ThrowItem();
            }
            input.ReadMessage(ThrowItem);
            break;
          }
          case 50: {
            if (impact_ == null) {
              Impact = new global::CallaDex.Network.Proto.ItemImpact();
            }
            input.ReadMessage(Impact);
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class BombsState : pb::IMessage<BombsState>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<BombsState> _parser = new pb::MessageParser<BombsState>(() => new BombsState());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<BombsState> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[126]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public BombsState() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public BombsState(BombsState other) : this() {
      version_ = other.version_;
      context_ = other.context_ != null ? other.context_.Clone() : null;
      bombs_ = other.bombs_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public BombsState Clone() {
      return new BombsState(this);
    }

    /// <summary>Field number for the "version" field.</summary>
    public const int VersionFieldNumber = 1;
    private uint version_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint Version {
      get { return version_; }
      set {
        version_ = value;
      }
    }

    /// <summary>Field number for the "context" field.</summary>
    public const int ContextFieldNumber = 2;
    private global::CallaDex.Network.Proto.AdvanceContext context_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.AdvanceContext Context {
      get { return context_; }
      set {
        context_ = value;
      }
    }

    /// <summary>Field number for the "bombs" field.</summary>
    public const int BombsFieldNumber = 3;
    private static readonly pb::FieldCodec<global::CallaDex.Network.Proto.BombState> _repeated_bombs_codec
        = pb::FieldCodec.ForMessage(26, global::CallaDex.Network.Proto.BombState.Parser);
    private readonly pbc::RepeatedField<global::CallaDex.Network.Proto.BombState> bombs_ = new pbc::RepeatedField<global::CallaDex.Network.Proto.BombState>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<global::CallaDex.Network.Proto.BombState> Bombs {
      get { return bombs_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as BombsState);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(BombsState other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Version != other.Version) return false;
      if (!object.Equals(Context, other.Context)) return false;
      if(!bombs_.Equals(other.bombs_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (Version != 0) hash ^= Version.GetHashCode();
      if (context_ != null) hash ^= Context.GetHashCode();
      hash ^= bombs_.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      output.WriteRawMessage(this);
    #else
      if (Version != 0) {
        output.WriteRawTag(8);
        output.WriteUInt32(Version);
      }
      if (context_ != null) {
        output.WriteRawTag(18);
        output.WriteMessage(Context);
      }
      bombs_.WriteTo(output, _repeated_bombs_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (Version != 0) {
        output.WriteRawTag(8);
        output.WriteUInt32(Version);
      }
      if (context_ != null) {
        output.WriteRawTag(18);
        output.WriteMessage(Context);
      }
      bombs_.WriteTo(ref output, _repeated_bombs_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }
    #endif

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (Version != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(Version);
      }
      if (context_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Context);
      }
      size += bombs_.CalculateSize(_repeated_bombs_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(BombsState other) {
      if (other == null) {
        return;
      }
      if (other.Version != 0) {
        Version = other.Version;
      }
      if (other.context_ != null) {
        if (context_ == null) {
          Context = new global::CallaDex.Network.Proto.AdvanceContext();
        }
        Context.MergeFrom(other.Context);
      }
      bombs_.Add(other.bombs_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      input.ReadRawMessage(this);
    #else
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            Version = input.ReadUInt32();
            break;
          }
          case 18: {
            if (context_ == null) {
              Context = new global::CallaDex.Network.Proto.AdvanceContext();
            }
            input.ReadMessage(Context);
            break;
          }
          case 26: {
            bombs_.AddEntriesFrom(input, _repeated_bombs_codec);
            break;
          }
        }
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            Version = input.ReadUInt32();
            break;
          }
          case 18: {
            if (context_ == null) {
              Context = new global::CallaDex.Network.Proto.AdvanceContext();
            }
            input.ReadMessage(Context);
            break;
          }
          case 26: {
            bombs_.AddEntriesFrom(ref input, _repeated_bombs_codec);
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class BombExploded : pb::IMessage<BombExploded>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<BombExploded> _parser = new pb::MessageParser<BombExploded>(() => new BombExploded());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<BombExploded> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[127]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public BombExploded() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public BombExploded(BombExploded other) : this() {
      context_ = other.context_ != null ? other.context_.Clone() : null;
      eventId_ = other.eventId_;
      instanceId_ = other.instanceId_;
      explodedAt_ = other.explodedAt_;
      x_ = other.x_;
      z_ = other.z_;
      cellX_ = other.cellX_;
      cellY_ = other.cellY_;
      radiusCells_ = other.radiusCells_;
      killedPlayers_ = other.killedPlayers_.Clone();
      hitBandits_ = other.hitBandits_.Clone();
      kingHit_ = other.kingHit_;
      destroyedNodes_ = other.destroyedNodes_.Clone();
      bomberInstanceId_ = other.bomberInstanceId_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public BombExploded Clone() {
      return new BombExploded(this);
    }

    /// <summary>Field number for the "context" field.</summary>
    public const int ContextFieldNumber = 1;
    private global::CallaDex.Network.Proto.AdvanceContext context_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.AdvanceContext Context {
      get { return context_; }
      set {
        context_ = value;
      }
    }

    /// <summary>Field number for the "event_id" field.</summary>
    public const int EventIdFieldNumber = 2;
    private ulong eventId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong EventId {
      get { return eventId_; }
      set {
        eventId_ = value;
      }
    }

    /// <summary>Field number for the "instance_id" field.</summary>
    public const int InstanceIdFieldNumber = 3;
    private ulong instanceId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong InstanceId {
      get { return instanceId_; }
      set {
        instanceId_ = value;
      }
    }

    /// <summary>Field number for the "exploded_at" field.</summary>
    public const int ExplodedAtFieldNumber = 4;
    private double explodedAt_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double ExplodedAt {
      get { return explodedAt_; }
      set {
        explodedAt_ = value;
      }
    }

    /// <summary>Field number for the "x" field.</summary>
    public const int XFieldNumber = 5;
    private float x_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float X {
      get { return x_; }
      set {
        x_ = value;
      }
    }

    /// <summary>Field number for the "z" field.</summary>
    public const int ZFieldNumber = 6;
    private float z_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float Z {
      get { return z_; }
      set {
        z_ = value;
      }
    }

    /// <summary>Field number for the "cell_x" field.</summary>
    public const int CellXFieldNumber = 7;
    private int cellX_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CellX {
      get { return cellX_; }
      set {
        cellX_ = value;
      }
    }

    /// <summary>Field number for the "cell_y" field.</summary>
    public const int CellYFieldNumber = 8;
    private int cellY_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CellY {
      get { return cellY_; }
      set {
        cellY_ = value;
      }
    }

    /// <summary>Field number for the "radius_cells" field.</summary>
    public const int RadiusCellsFieldNumber = 9;
    private uint radiusCells_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint RadiusCells {
      get { return radiusCells_; }
      set {
        radiusCells_ = value;
      }
    }

    /// <summary>Field number for the "killed_players" field.</summary>
    public const int KilledPlayersFieldNumber = 10;
    private static readonly pb::FieldCodec<ulong> _repeated_killedPlayers_codec
        = pb::FieldCodec.ForUInt64(82);
    private readonly pbc::RepeatedField<ulong> killedPlayers_ = new pbc::RepeatedField<ulong>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<ulong> KilledPlayers {
      get { return killedPlayers_; }
    }

    /// <summary>Field number for the "hit_bandits" field.</summary>
    public const int HitBanditsFieldNumber = 11;
    private static readonly pb::FieldCodec<ulong> _repeated_hitBandits_codec
        = pb::FieldCodec.ForUInt64(90);
    private readonly pbc::RepeatedField<ulong> hitBandits_ = new pbc::RepeatedField<ulong>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<ulong> HitBandits {
      get { return hitBandits_; }
    }

    /// <summary>Field number for the "king_hit" field.</summary>
    public const int KingHitFieldNumber = 12;
    private bool kingHit_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool KingHit {
      get { return kingHit_; }
      set {
        kingHit_ = value;
      }
    }

    /// <summary>Field number for the "destroyed_nodes" field.</summary>
    public const int DestroyedNodesFieldNumber = 13;
    private static readonly pb::FieldCodec<int> _repeated_destroyedNodes_codec
        = pb::FieldCodec.ForInt32(106);
    private readonly pbc::RepeatedField<int> destroyedNodes_ = new pbc::RepeatedField<int>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<int> DestroyedNodes {
      get { return destroyedNodes_; }
    }

    /// <summary>Field number for the "bomber_instance_id" field.</summary>
    public const int BomberInstanceIdFieldNumber = 14;
    private ulong bomberInstanceId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong BomberInstanceId {
      get { return bomberInstanceId_; }
      set {
        bomberInstanceId_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as BombExploded);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(BombExploded other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (!object.Equals(Context, other.Context)) return false;
      if (EventId != other.EventId) return false;
      if (InstanceId != other.InstanceId) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(ExplodedAt, other.ExplodedAt)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(X, other.X)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(Z, other.Z)) return false;
      if (CellX != other.CellX) return false;
      if (CellY != other.CellY) return false;
      if (RadiusCells != other.RadiusCells) return false;
      if(!killedPlayers_.Equals(other.killedPlayers_)) return false;
      if(!hitBandits_.Equals(other.hitBandits_)) return false;
      if (KingHit != other.KingHit) return false;
      if(!destroyedNodes_.Equals(other.destroyedNodes_)) return false;
      if (BomberInstanceId != other.BomberInstanceId) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (context_ != null) hash ^= Context.GetHashCode();
      if (EventId != 0UL) hash ^= EventId.GetHashCode();
      if (InstanceId != 0UL) hash ^= InstanceId.GetHashCode();
      if (ExplodedAt != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(ExplodedAt);
      if (X != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(X);
      if (Z != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(Z);
      if (CellX != 0) hash ^= CellX.GetHashCode();
      if (CellY != 0) hash ^= CellY.GetHashCode();
      if (RadiusCells != 0) hash ^= RadiusCells.GetHashCode();
      hash ^= killedPlayers_.GetHashCode();
      hash ^= hitBandits_.GetHashCode();
      if (KingHit != false) hash ^= KingHit.GetHashCode();
      hash ^= destroyedNodes_.GetHashCode();
      if (BomberInstanceId != 0UL) hash ^= BomberInstanceId.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      output.WriteRawMessage(this);
    #else
      if (context_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(Context);
      }
      if (EventId != 0UL) {
        output.WriteRawTag(16);
        output.WriteUInt64(EventId);
      }
      if (InstanceId != 0UL) {
        output.WriteRawTag(24);
        output.WriteUInt64(InstanceId);
      }
      if (ExplodedAt != 0D) {
        output.WriteRawTag(33);
        output.WriteDouble(ExplodedAt);
      }
      if (X != 0F) {
        output.WriteRawTag(45);
        output.WriteFloat(X);
      }
      if (Z != 0F) {
        output.WriteRawTag(53);
        output.WriteFloat(Z);
      }
      if (CellX != 0) {
        output.WriteRawTag(56);
        output.WriteInt32(CellX);
      }
      if (CellY != 0) {
        output.WriteRawTag(64);
        output.WriteInt32(CellY);
      }
      if (RadiusCells != 0) {
        output.WriteRawTag(72);
        output.WriteUInt32(RadiusCells);
      }
      killedPlayers_.WriteTo(output, _repeated_killedPlayers_codec);
      hitBandits_.WriteTo(output, _repeated_hitBandits_codec);
      if (KingHit != false) {
        output.WriteRawTag(96);
        output.WriteBool(KingHit);
      }
      destroyedNodes_.WriteTo(output, _repeated_destroyedNodes_codec);
      if (BomberInstanceId != 0UL) {
        output.WriteRawTag(112);
        output.WriteUInt64(BomberInstanceId);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (context_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(Context);
      }
      if (EventId != 0UL) {
        output.WriteRawTag(16);
        output.WriteUInt64(EventId);
      }
      if (InstanceId != 0UL) {
        output.WriteRawTag(24);
        output.WriteUInt64(InstanceId);
      }
      if (ExplodedAt != 0D) {
        output.WriteRawTag(33);
        output.WriteDouble(ExplodedAt);
      }
      if (X != 0F) {
        output.WriteRawTag(45);
        output.WriteFloat(X);
      }
      if (Z != 0F) {
        output.WriteRawTag(53);
        output.WriteFloat(Z);
      }
      if (CellX != 0) {
        output.WriteRawTag(56);
        output.WriteInt32(CellX);
      }
      if (CellY != 0) {
        output.WriteRawTag(64);
        output.WriteInt32(CellY);
      }
      if (RadiusCells != 0) {
        output.WriteRawTag(72);
        output.WriteUInt32(RadiusCells);
      }
      killedPlayers_.WriteTo(ref output, _repeated_killedPlayers_codec);
      hitBandits_.WriteTo(ref output, _repeated_hitBandits_codec);
      if (KingHit != false) {
        output.WriteRawTag(96);
        output.WriteBool(KingHit);
      }
      destroyedNodes_.WriteTo(ref output, _repeated_destroyedNodes_codec);
      if (BomberInstanceId != 0UL) {
        output.WriteRawTag(112);
        output.WriteUInt64(BomberInstanceId);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }
    #endif

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (context_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Context);
      }
      if (EventId != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(EventId);
      }
      if (InstanceId != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(InstanceId);
      }
      if (ExplodedAt != 0D) {
        size += 1 + 8;
      }
      if (X != 0F) {
        size += 1 + 4;
      }
      if (Z != 0F) {
        size += 1 + 4;
      }
      if (CellX != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(CellX);
      }
      if (CellY != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(CellY);
      }
      if (RadiusCells != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(RadiusCells);
      }
      size += killedPlayers_.CalculateSize(_repeated_killedPlayers_codec);
      size += hitBandits_.CalculateSize(_repeated_hitBandits_codec);
      if (KingHit != false) {
        size += 1 + 1;
      }
      size += destroyedNodes_.CalculateSize(_repeated_destroyedNodes_codec);
      if (BomberInstanceId != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(BomberInstanceId);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(BombExploded other) {
      if (other == null) {
        return;
      }
      if (other.context_ != null) {
        if (context_ == null) {
          Context = new global::CallaDex.Network.Proto.AdvanceContext();
        }
        Context.MergeFrom(other.Context);
      }
      if (other.EventId != 0UL) {
        EventId = other.EventId;
      }
      if (other.InstanceId != 0UL) {
        InstanceId = other.InstanceId;
      }
      if (other.ExplodedAt != 0D) {
        ExplodedAt = other.ExplodedAt;
      }
      if (other.X != 0F) {
        X = other.X;
      }
      if (other.Z != 0F) {
        Z = other.Z;
      }
      if (other.CellX != 0) {
        CellX = other.CellX;
      }
      if (other.CellY != 0) {
        CellY = other.CellY;
      }
      if (other.RadiusCells != 0) {
        RadiusCells = other.RadiusCells;
      }
      killedPlayers_.Add(other.killedPlayers_);
      hitBandits_.Add(other.hitBandits_);
      if (other.KingHit != false) {
        KingHit = other.KingHit;
      }
      destroyedNodes_.Add(other.destroyedNodes_);
      if (other.BomberInstanceId != 0UL) {
        BomberInstanceId = other.BomberInstanceId;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      input.ReadRawMessage(this);
    #else
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            if (context_ == null) {
              Context = new global::CallaDex.Network.Proto.AdvanceContext();
            }
            input.ReadMessage(Context);
            break;
          }
          case 16: {
            EventId = input.ReadUInt64();
            break;
          }
          case 24: {
            InstanceId = input.ReadUInt64();
            break;
          }
          case 33: {
            ExplodedAt = input.ReadDouble();
            break;
          }
          case 45: {
            X = input.ReadFloat();
            break;
          }
          case 53: {
            Z = input.ReadFloat();
            break;
          }
          case 56: {
            CellX = input.ReadInt32();
            break;
          }
          case 64: {
            CellY = input.ReadInt32();
            break;
          }
          case 72: {
            RadiusCells = input.ReadUInt32();
            break;
          }
          case 82:
          case 80: {
            killedPlayers_.AddEntriesFrom(input, _repeated_killedPlayers_codec);
            break;
          }
          case 90:
          case 88: {
            hitBandits_.AddEntriesFrom(input, _repeated_hitBandits_codec);
            break;
          }
          case 96: {
            KingHit = input.ReadBool();
            break;
          }
          case 106:
          case 104: {
            destroyedNodes_.AddEntriesFrom(input, _repeated_destroyedNodes_codec);
            break;
          }
          case 112: {
            BomberInstanceId = input.ReadUInt64();
            break;
          }
        }
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            if (context_ == null) {
              Context = new global::CallaDex.Network.Proto.AdvanceContext();
            }
            input.ReadMessage(Context);
            break;
          }
          case 16: {
            EventId = input.ReadUInt64();
            break;
          }
          case 24: {
            InstanceId = input.ReadUInt64();
            break;
          }
          case 33: {
            ExplodedAt = input.ReadDouble();
            break;
          }
          case 45: {
            X = input.ReadFloat();
            break;
          }
          case 53: {
            Z = input.ReadFloat();
            break;
          }
          case 56: {
            CellX = input.ReadInt32();
            break;
          }
          case 64: {
            CellY = input.ReadInt32();
            break;
          }
          case 72: {
            RadiusCells = input.ReadUInt32();
            break;
          }
          case 82:
          case 80: {
            killedPlayers_.AddEntriesFrom(ref input, _repeated_killedPlayers_codec);
            break;
          }
          case 90:
          case 88: {
            hitBandits_.AddEntriesFrom(ref input, _repeated_hitBandits_codec);
            break;
          }
          case 96: {
            KingHit = input.ReadBool();
            break;
          }
          case 106:
          case 104: {
            destroyedNodes_.AddEntriesFrom(ref input, _repeated_destroyedNodes_codec);
            break;
          }
          case 112: {
            BomberInstanceId = input.ReadUInt64();
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class CartActionRequest : pb::IMessage<CartActionRequest>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<CartActionRequest> _parser = new pb::MessageParser<CartActionRequest>(() => new CartActionRequest());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<CartActionRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[128]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CartActionRequest() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CartActionRequest(CartActionRequest other) : this() {
      context_ = other.context_ != null ? other.context_.Clone() : null;
      requestId_ = other.requestId_;
      cartKind_ = other.cartKind_;
      action_ = other.action_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CartActionRequest Clone() {
      return new CartActionRequest(this);
    }

    /// <summary>Field number for the "context" field.</summary>
    public const int ContextFieldNumber = 1;
    private global::CallaDex.Network.Proto.AdvanceContext context_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.AdvanceContext Context {
      get { return context_; }
      set {
        context_ = value;
      }
    }

    /// <summary>Field number for the "request_id" field.</summary>
    public const int RequestIdFieldNumber = 2;
    private uint requestId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint RequestId {
      get { return requestId_; }
      set {
        requestId_ = value;
      }
    }

    /// <summary>Field number for the "cart_kind" field.</summary>
    public const int CartKindFieldNumber = 3;
    private int cartKind_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CartKind {
      get { return cartKind_; }
      set {
        cartKind_ = value;
      }
    }

    /// <summary>Field number for the "action" field.</summary>
    public const int ActionFieldNumber = 4;
    private global::CallaDex.Network.Proto.CartAction action_ = global::CallaDex.Network.Proto.CartAction.Unspecified;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.CartAction Action {
      get { return action_; }
      set {
        action_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as CartActionRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(CartActionRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (!object.Equals(Context, other.Context)) return false;
      if (RequestId != other.RequestId) return false;
      if (CartKind != other.CartKind) return false;
      if (Action != other.Action) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (context_ != null) hash ^= Context.GetHashCode();
      if (RequestId != 0) hash ^= RequestId.GetHashCode();
      if (CartKind != 0) hash ^= CartKind.GetHashCode();
      if (Action != global::CallaDex.Network.Proto.CartAction.Unspecified) hash ^= Action.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      output.WriteRawMessage(this);
    #else
      if (context_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(Context);
      }
      if (RequestId != 0) {
        output.WriteRawTag(16);
        output.WriteUInt32(RequestId);
      }
      if (CartKind != 0) {
        output.WriteRawTag(24);
        output.WriteInt32(CartKind);
      }
      if (Action != global::CallaDex.Network.Proto.CartAction.Unspecified) {
        output.WriteRawTag(32);
        output.WriteEnum((int) Action);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (context_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(Context);
      }
      if (RequestId != 0) {
        output.WriteRawTag(16);
        output.WriteUInt32(RequestId);
      }
      if (CartKind != 0) {
        output.WriteRawTag(24);
        output.WriteInt32(CartKind);
      }
      if (Action != global::CallaDex.Network.Proto.CartAction.Unspecified) {
        output.WriteRawTag(32);
        output.WriteEnum((int) Action);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }
    #endif

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (context_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Context);
      }
      if (RequestId != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(RequestId);
      }
      if (CartKind != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(CartKind);
      }
      if (Action != global::CallaDex.Network.Proto.CartAction.Unspecified) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Action);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(CartActionRequest other) {
      if (other == null) {
        return;
      }
      if (other.context_ != null) {
        if (context_ == null) {
          Context = new global::CallaDex.Network.Proto.AdvanceContext();
        }
        Context.MergeFrom(other.Context);
      }
      if (other.RequestId != 0) {
        RequestId = other.RequestId;
      }
      if (other.CartKind != 0) {
        CartKind = other.CartKind;
      }
      if (other.Action != global::CallaDex.Network.Proto.CartAction.Unspecified) {
        Action = other.Action;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      input.ReadRawMessage(this);
    #else
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            if (context_ == null) {
              Context = new global::CallaDex.Network.Proto.AdvanceContext();
            }
            input.ReadMessage(Context);
            break;
          }
          case 16: {
            RequestId = input.ReadUInt32();
            break;
          }
          case 24: {
            CartKind = input.ReadInt32();
            break;
          }
          case 32: {
            Action = (global::CallaDex.Network.Proto.CartAction) input.ReadEnum();
            break;
          }
        }
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            if (context_ == null) {
              Context = new global::CallaDex.Network.Proto.AdvanceContext();
            }
            input.ReadMessage(Context);
            break;
          }
          case 16: {
            RequestId = input.ReadUInt32();
            break;
          }
          case 24: {
            CartKind = input.ReadInt32();
            break;
          }
          case 32: {
            Action = (global::CallaDex.Network.Proto.CartAction) input.ReadEnum();
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class CartActionResult : pb::IMessage<CartActionResult>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<CartActionResult> _parser = new pb::MessageParser<CartActionResult>(() => new CartActionResult());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<CartActionResult> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[129]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CartActionResult() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CartActionResult(CartActionResult other) : this() {
      context_ = other.context_ != null ? other.context_.Clone() : null;
      eventId_ = other.eventId_;
      requestId_ = other.requestId_;
      clientId_ = other.clientId_;
      cartKind_ = other.cartKind_;
      outcome_ = other.outcome_;
      reason_ = other.reason_;
      moodCost_ = other.moodCost_;
      startedAt_ = other.startedAt_;
      endsAt_ = other.endsAt_;
      at_ = other.at_;
      success_ = other.success_;
      reward_ = other.reward_;
      rewardAmount_ = other.rewardAmount_;
      rewardItemIndex_ = other.rewardItemIndex_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CartActionResult Clone() {
      return new CartActionResult(this);
    }

    /// <summary>Field number for the "context" field.</summary>
    public const int ContextFieldNumber = 1;
    private global::CallaDex.Network.Proto.AdvanceContext context_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.AdvanceContext Context {
      get { return context_; }
      set {
        context_ = value;
      }
    }

    /// <summary>Field number for the "event_id" field.</summary>
    public const int EventIdFieldNumber = 2;
    private ulong eventId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong EventId {
      get { return eventId_; }
      set {
        eventId_ = value;
      }
    }

    /// <summary>Field number for the "request_id" field.</summary>
    public const int RequestIdFieldNumber = 3;
    private uint requestId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint RequestId {
      get { return requestId_; }
      set {
        requestId_ = value;
      }
    }

    /// <summary>Field number for the "client_id" field.</summary>
    public const int ClientIdFieldNumber = 4;
    private ulong clientId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong ClientId {
      get { return clientId_; }
      set {
        clientId_ = value;
      }
    }

    /// <summary>Field number for the "cart_kind" field.</summary>
    public const int CartKindFieldNumber = 5;
    private int cartKind_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CartKind {
      get { return cartKind_; }
      set {
        cartKind_ = value;
      }
    }

    /// <summary>Field number for the "outcome" field.</summary>
    public const int OutcomeFieldNumber = 6;
    private global::CallaDex.Network.Proto.CartActionOutcome outcome_ = global::CallaDex.Network.Proto.CartActionOutcome.Unspecified;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.CartActionOutcome Outcome {
      get { return outcome_; }
      set {
        outcome_ = value;
      }
    }

    /// <summary>Field number for the "reason" field.</summary>
    public const int ReasonFieldNumber = 7;
    private global::CallaDex.Network.Proto.CartActionReason reason_ = global::CallaDex.Network.Proto.CartActionReason.Unspecified;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.CartActionReason Reason {
      get { return reason_; }
      set {
        reason_ = value;
      }
    }

    /// <summary>Field number for the "mood_cost" field.</summary>
    public const int MoodCostFieldNumber = 8;
    private float moodCost_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float MoodCost {
      get { return moodCost_; }
      set {
        moodCost_ = value;
      }
    }

    /// <summary>Field number for the "started_at" field.</summary>
    public const int StartedAtFieldNumber = 9;
    private double startedAt_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double StartedAt {
      get { return startedAt_; }
      set {
        startedAt_ = value;
      }
    }

    /// <summary>Field number for the "ends_at" field.</summary>
    public const int EndsAtFieldNumber = 10;
    private double endsAt_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double EndsAt {
      get { return endsAt_; }
      set {
        endsAt_ = value;
      }
    }

    /// <summary>Field number for the "at" field.</summary>
    public const int AtFieldNumber = 11;
    private double at_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double At {
      get { return at_; }
      set {
        at_ = value;
      }
    }

    /// <summary>Field number for the "success" field.</summary>
    public const int SuccessFieldNumber = 12;
    private bool success_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Success {
      get { return success_; }
      set {
        success_ = value;
      }
    }

    /// <summary>Field number for the "reward" field.</summary>
    public const int RewardFieldNumber = 13;
    private global::CallaDex.Network.Proto.SlotRewardKind reward_ = global::CallaDex.Network.Proto.SlotRewardKind.Unspecified;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.SlotRewardKind Reward {
      get { return reward_; }
      set {
        reward_ = value;
      }
    }

    /// <summary>Field number for the "reward_amount" field.</summary>
    public const int RewardAmountFieldNumber = 14;
    private uint rewardAmount_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint RewardAmount {
      get { return rewardAmount_; }
      set {
        rewardAmount_ = value;
      }
    }

    /// <summary>Field number for the "reward_item_index" field.</summary>
    public const int RewardItemIndexFieldNumber = 15;
    private int rewardItemIndex_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int RewardItemIndex {
      get { return rewardItemIndex_; }
      set {
        rewardItemIndex_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as CartActionResult);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(CartActionResult other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (!object.Equals(Context, other.Context)) return false;
      if (EventId != other.EventId) return false;
      if (RequestId != other.RequestId) return false;
      if (ClientId != other.ClientId) return false;
      if (CartKind != other.CartKind) return false;
      if (Outcome != other.Outcome) return false;
      if (Reason != other.Reason) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(MoodCost, other.MoodCost)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(StartedAt, other.StartedAt)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(EndsAt, other.EndsAt)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(At, other.At)) return false;
      if (Success != other.Success) return false;
      if (Reward != other.Reward) return false;
      if (RewardAmount != other.RewardAmount) return false;
      if (RewardItemIndex != other.RewardItemIndex) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (context_ != null) hash ^= Context.GetHashCode();
      if (EventId != 0UL) hash ^= EventId.GetHashCode();
      if (RequestId != 0) hash ^= RequestId.GetHashCode();
      if (ClientId != 0UL) hash ^= ClientId.GetHashCode();
      if (CartKind != 0) hash ^= CartKind.GetHashCode();
      if (Outcome != global::CallaDex.Network.Proto.CartActionOutcome.Unspecified) hash ^= Outcome.GetHashCode();
      if (Reason != global::CallaDex.Network.Proto.CartActionReason.Unspecified) hash ^= Reason.GetHashCode();
      if (MoodCost != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(MoodCost);
      if (StartedAt != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(StartedAt);
      if (EndsAt != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(EndsAt);
      if (At != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(At);
      if (Success != false) hash ^= Success.GetHashCode();
      if (Reward != global::CallaDex.Network.Proto.SlotRewardKind.Unspecified) hash ^= Reward.GetHashCode();
      if (RewardAmount != 0) hash ^= RewardAmount.GetHashCode();
      if (RewardItemIndex != 0) hash ^= RewardItemIndex.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      output.WriteRawMessage(this);
    #else
      if (context_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(Context);
      }
      if (EventId != 0UL) {
        output.WriteRawTag(16);
        output.WriteUInt64(EventId);
      }
      if (RequestId != 0) {
        output.WriteRawTag(24);
        output.WriteUInt32(RequestId);
      }
      if (ClientId != 0UL) {
        output.WriteRawTag(32);
        output.WriteUInt64(ClientId);
      }
      if (CartKind != 0) {
        output.WriteRawTag(40);
        output.WriteInt32(CartKind);
      }
      if (Outcome != global::CallaDex.Network.Proto.CartActionOutcome.Unspecified) {
        output.WriteRawTag(48);
        output.WriteEnum((int) Outcome);
      }
      if (Reason != global::CallaDex.Network.Proto.CartActionReason.Unspecified) {
        output.WriteRawTag(56);
        output.WriteEnum((int) Reason);
      }
      if (MoodCost != 0F) {
        output.WriteRawTag(69);
        output.WriteFloat(MoodCost);
      }
      if (StartedAt != 0D) {
        output.WriteRawTag(73);
        output.WriteDouble(StartedAt);
      }
      if (EndsAt != 0D) {
        output.WriteRawTag(81);
        output.WriteDouble(EndsAt);
      }
      if (At != 0D) {
        output.WriteRawTag(89);
        output.WriteDouble(At);
      }
      if (Success != false) {
        output.WriteRawTag(96);
        output.WriteBool(Success);
      }
      if (Reward != global::CallaDex.Network.Proto.SlotRewardKind.Unspecified) {
        output.WriteRawTag(104);
        output.WriteEnum((int) Reward);
      }
      if (RewardAmount != 0) {
        output.WriteRawTag(112);
        output.WriteUInt32(RewardAmount);
      }
      if (RewardItemIndex != 0) {
        output.WriteRawTag(120);
        output.WriteInt32(RewardItemIndex);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (context_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(Context);
      }
      if (EventId != 0UL) {
        output.WriteRawTag(16);
        output.WriteUInt64(EventId);
      }
      if (RequestId != 0) {
        output.WriteRawTag(24);
        output.WriteUInt32(RequestId);
      }
      if (ClientId != 0UL) {
        output.WriteRawTag(32);
        output.WriteUInt64(ClientId);
      }
      if (CartKind != 0) {
        output.WriteRawTag(40);
        output.WriteInt32(CartKind);
      }
      if (Outcome != global::CallaDex.Network.Proto.CartActionOutcome.Unspecified) {
        output.WriteRawTag(48);
        output.WriteEnum((int) Outcome);
      }
      if (Reason != global::CallaDex.Network.Proto.CartActionReason.Unspecified) {
        output.WriteRawTag(56);
        output.WriteEnum((int) Reason);
      }
      if (MoodCost != 0F) {
        output.WriteRawTag(69);
        output.WriteFloat(MoodCost);
      }
      if (StartedAt != 0D) {
        output.WriteRawTag(73);
        output.WriteDouble(StartedAt);
      }
      if (EndsAt != 0D) {
        output.WriteRawTag(81);
        output.WriteDouble(EndsAt);
      }
      if (At != 0D) {
        output.WriteRawTag(89);
        output.WriteDouble(At);
      }
      if (Success != false) {
        output.WriteRawTag(96);
        output.WriteBool(Success);
      }
      if (Reward != global::CallaDex.Network.Proto.SlotRewardKind.Unspecified) {
        output.WriteRawTag(104);
        output.WriteEnum((int) Reward);
      }
      if (RewardAmount != 0) {
        output.WriteRawTag(112);
        output.WriteUInt32(RewardAmount);
      }
      if (RewardItemIndex != 0) {
        output.WriteRawTag(120);
        output.WriteInt32(RewardItemIndex);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }
    #endif

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (context_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Context);
      }
      if (EventId != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(EventId);
      }
      if (RequestId != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(RequestId);
      }
      if (ClientId != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(ClientId);
      }
      if (CartKind != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(CartKind);
      }
      if (Outcome != global::CallaDex.Network.Proto.CartActionOutcome.Unspecified) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Outcome);
      }
      if (Reason != global::CallaDex.Network.Proto.CartActionReason.Unspecified) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Reason);
      }
      if (MoodCost != 0F) {
        size += 1 + 4;
      }
      if (StartedAt != 0D) {
        size += 1 + 8;
      }
      if (EndsAt != 0D) {
        size += 1 + 8;
      }
      if (At != 0D) {
        size += 1 + 8;
      }
      if (Success != false) {
        size += 1 + 1;
      }
      if (Reward != global::CallaDex.Network.Proto.SlotRewardKind.Unspecified) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Reward);
      }
      if (RewardAmount != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(RewardAmount);
      }
      if (RewardItemIndex != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(RewardItemIndex);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(CartActionResult other) {
      if (other == null) {
        return;
      }
      if (other.context_ != null) {
        if (context_ == null) {
          Context = new global::CallaDex.Network.Proto.AdvanceContext();
        }
        Context.MergeFrom(other.Context);
      }
      if (other.EventId != 0UL) {
        EventId = other.EventId;
      }
      if (other.RequestId != 0) {
        RequestId = other.RequestId;
      }
      if (other.ClientId != 0UL) {
        ClientId = other.ClientId;
      }
      if (other.CartKind != 0) {
        CartKind = other.CartKind;
      }
      if (other.Outcome != global::CallaDex.Network.Proto.CartActionOutcome.Unspecified) {
        Outcome = other.Outcome;
      }
      if (other.Reason != global::CallaDex.Network.Proto.CartActionReason.Unspecified) {
        Reason = other.Reason;
      }
      if (other.MoodCost != 0F) {
        MoodCost = other.MoodCost;
      }
      if (other.StartedAt != 0D) {
        StartedAt = other.StartedAt;
      }
      if (other.EndsAt != 0D) {
        EndsAt = other.EndsAt;
      }
      if (other.At != 0D) {
        At = other.At;
      }
      if (other.Success != false) {
        Success = other.Success;
      }
      if (other.Reward != global::CallaDex.Network.Proto.SlotRewardKind.Unspecified) {
        Reward = other.Reward;
      }
      if (other.RewardAmount != 0) {
        RewardAmount = other.RewardAmount;
      }
      if (other.RewardItemIndex != 0) {
        RewardItemIndex = other.RewardItemIndex;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      input.ReadRawMessage(this);
    #else
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            if (context_ == null) {
              Context = new global::CallaDex.Network.Proto.AdvanceContext();
            }
            input.ReadMessage(Context);
            break;
          }
          case 16: {
            EventId = input.ReadUInt64();
            break;
          }
          case 24: {
            RequestId = input.ReadUInt32();
            break;
          }
          case 32: {
            ClientId = input.ReadUInt64();
            break;
          }
          case 40: {
            CartKind = input.ReadInt32();
            break;
          }
          case 48: {
            Outcome = (global::CallaDex.Network.Proto.CartActionOutcome) input.ReadEnum();
            break;
          }
          case 56: {
            Reason = (global::CallaDex.Network.Proto.CartActionReason) input.ReadEnum();
            break;
          }
          case 69: {
            MoodCost = input.ReadFloat();
            break;
          }
          case 73: {
            StartedAt = input.ReadDouble();
            break;
          }
          case 81: {
            EndsAt = input.ReadDouble();
            break;
          }
          case 89: {
            At = input.ReadDouble();
            break;
          }
          case 96: {
            Success = input.ReadBool();
            break;
          }
          case 104: {
            Reward = (global::CallaDex.Network.Proto.SlotRewardKind) input.ReadEnum();
            break;
          }
          case 112: {
            RewardAmount = input.ReadUInt32();
            break;
          }
          case 120: {
            RewardItemIndex = input.ReadInt32();
            break;
          }
        }
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            if (context_ == null) {
              Context = new global::CallaDex.Network.Proto.AdvanceContext();
            }
            input.ReadMessage(Context);
            break;
          }
          case 16: {
            EventId = input.ReadUInt64();
            break;
          }
          case 24: {
            RequestId = input.ReadUInt32();
            break;
          }
          case 32: {
            ClientId = input.ReadUInt64();
            break;
          }
          case 40: {
            CartKind = input.ReadInt32();
            break;
          }
          case 48: {
            Outcome = (global::CallaDex.Network.Proto.CartActionOutcome) input.ReadEnum();
            break;
          }
          case 56: {
            Reason = (global::CallaDex.Network.Proto.CartActionReason) input.ReadEnum();
            break;
          }
          case 69: {
            MoodCost = input.ReadFloat();
            break;
          }
          case 73: {
            StartedAt = input.ReadDouble();
            break;
          }
          case 81: {
            EndsAt = input.ReadDouble();
            break;
          }
          case 89: {
            At = input.ReadDouble();
            break;
          }
          case 96: {
            Success = input.ReadBool();
            break;
          }
          case 104: {
            Reward = (global::CallaDex.Network.Proto.SlotRewardKind) input.ReadEnum();
            break;
          }
          case 112: {
            RewardAmount = input.ReadUInt32();
            break;
          }
          case 120: {
            RewardItemIndex = input.ReadInt32();
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class PardonRequest : pb::IMessage<PardonRequest>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<PardonRequest> _parser = new pb::MessageParser<PardonRequest>(() => new PardonRequest());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<PardonRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[130]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public PardonRequest() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public PardonRequest(PardonRequest other) : this() {
      context_ = other.context_ != null ? other.context_.Clone() : null;
      requestId_ = other.requestId_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public PardonRequest Clone() {
      return new PardonRequest(this);
    }

    /// <summary>Field number for the "context" field.</summary>
    public const int ContextFieldNumber = 1;
    private global::CallaDex.Network.Proto.AdvanceContext context_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.AdvanceContext Context {
      get { return context_; }
      set {
        context_ = value;
      }
    }

    /// <summary>Field number for the "request_id" field.</summary>
    public const int RequestIdFieldNumber = 2;
    private uint requestId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint RequestId {
      get { return requestId_; }
      set {
        requestId_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as PardonRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(PardonRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (!object.Equals(Context, other.Context)) return false;
      if (RequestId != other.RequestId) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (context_ != null) hash ^= Context.GetHashCode();
      if (RequestId != 0) hash ^= RequestId.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      output.WriteRawMessage(this);
    #else
      if (context_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(Context);
      }
      if (RequestId != 0) {
        output.WriteRawTag(16);
        output.WriteUInt32(RequestId);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (context_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(Context);
      }
      if (RequestId != 0) {
        output.WriteRawTag(16);
        output.WriteUInt32(RequestId);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }
    #endif

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (context_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Context);
      }
      if (RequestId != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(RequestId);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(PardonRequest other) {
      if (other == null) {
        return;
      }
      if (other.context_ != null) {
        if (context_ == null) {
          Context = new global::CallaDex.Network.Proto.AdvanceContext();
        }
        Context.MergeFrom(other.Context);
      }
      if (other.RequestId != 0) {
        RequestId = other.RequestId;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      input.ReadRawMessage(this);
    #else
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            if (context_ == null) {
              Context = new global::CallaDex.Network.Proto.AdvanceContext();
            }
            input.ReadMessage(Context);
            break;
          }
          case 16: {
            RequestId = input.ReadUInt32();
            break;
          }
        }
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            if (context_ == null) {
              Context = new global::CallaDex.Network.Proto.AdvanceContext();
            }
            input.ReadMessage(Context);
            break;
          }
          case 16: {
            RequestId = input.ReadUInt32();
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class PardonPlayer : pb::IMessage<PardonPlayer>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<PardonPlayer> _parser = new pb::MessageParser<PardonPlayer>(() => new PardonPlayer());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<PardonPlayer> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[131]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public PardonPlayer() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public PardonPlayer(PardonPlayer other) : this() {
      clientId_ = other.clientId_;
      waitedSeconds_ = other.waitedSeconds_;
      paused_ = other.paused_;
      eligible_ = other.eligible_;
      reason_ = other.reason_;
      uses_ = other.uses_;
      nextCost_ = other.nextCost_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public PardonPlayer Clone() {
      return new PardonPlayer(this);
    }

    /// <summary>Field number for the "client_id" field.</summary>
    public const int ClientIdFieldNumber = 1;
    private ulong clientId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong ClientId {
      get { return clientId_; }
      set {
        clientId_ = value;
      }
    }

    /// <summary>Field number for the "waited_seconds" field.</summary>
    public const int WaitedSecondsFieldNumber = 2;
    private float waitedSeconds_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float WaitedSeconds {
      get { return waitedSeconds_; }
      set {
        waitedSeconds_ = value;
      }
    }

    /// <summary>Field number for the "paused" field.</summary>
    public const int PausedFieldNumber = 3;
    private bool paused_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Paused {
      get { return paused_; }
      set {
        paused_ = value;
      }
    }

    /// <summary>Field number for the "eligible" field.</summary>
    public const int EligibleFieldNumber = 4;
    private bool eligible_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Eligible {
      get { return eligible_; }
      set {
        eligible_ = value;
      }
    }

    /// <summary>Field number for the "reason" field.</summary>
    public const int ReasonFieldNumber = 5;
    private global::CallaDex.Network.Proto.PardonReject reason_ = global::CallaDex.Network.Proto.PardonReject.Unspecified;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.PardonReject Reason {
      get { return reason_; }
      set {
        reason_ = value;
      }
    }

    /// <summary>Field number for the "uses" field.</summary>
    public const int UsesFieldNumber = 6;
    private uint uses_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint Uses {
      get { return uses_; }
      set {
        uses_ = value;
      }
    }

    /// <summary>Field number for the "next_cost" field.</summary>
    public const int NextCostFieldNumber = 7;
    private uint nextCost_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint NextCost {
      get { return nextCost_; }
      set {
        nextCost_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as PardonPlayer);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(PardonPlayer other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (ClientId != other.ClientId) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(WaitedSeconds, other.WaitedSeconds)) return false;
      if (Paused != other.Paused) return false;
      if (Eligible != other.Eligible) return false;
      if (Reason != other.Reason) return false;
      if (Uses != other.Uses) return false;
      if (NextCost != other.NextCost) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (ClientId != 0UL) hash ^= ClientId.GetHashCode();
      if (WaitedSeconds != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(WaitedSeconds);
      if (Paused != false) hash ^= Paused.GetHashCode();
      if (Eligible != false) hash ^= Eligible.GetHashCode();
      if (Reason != global::CallaDex.Network.Proto.PardonReject.Unspecified) hash ^= Reason.GetHashCode();
      if (Uses != 0) hash ^= Uses.GetHashCode();
      if (NextCost != 0) hash ^= NextCost.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      output.WriteRawMessage(this);
    #else
      if (ClientId != 0UL) {
        output.WriteRawTag(8);
        output.WriteUInt64(ClientId);
      }
      if (WaitedSeconds != 0F) {
        output.WriteRawTag(21);
        output.WriteFloat(WaitedSeconds);
      }
      if (Paused != false) {
        output.WriteRawTag(24);
        output.WriteBool(Paused);
      }
      if (Eligible != false) {
        output.WriteRawTag(32);
        output.WriteBool(Eligible);
      }
      if (Reason != global::CallaDex.Network.Proto.PardonReject.Unspecified) {
        output.WriteRawTag(40);
        output.WriteEnum((int) Reason);
      }
      if (Uses != 0) {
        output.WriteRawTag(48);
        output.WriteUInt32(Uses);
      }
      if (NextCost != 0) {
        output.WriteRawTag(56);
        output.WriteUInt32(NextCost);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (ClientId != 0UL) {
        output.WriteRawTag(8);
        output.WriteUInt64(ClientId);
      }
      if (WaitedSeconds != 0F) {
        output.WriteRawTag(21);
        output.WriteFloat(WaitedSeconds);
      }
      if (Paused != false) {
        output.WriteRawTag(24);
        output.WriteBool(Paused);
      }
      if (Eligible != false) {
        output.WriteRawTag(32);
        output.WriteBool(Eligible);
      }
      if (Reason != global::CallaDex.Network.Proto.PardonReject.Unspecified) {
        output.WriteRawTag(40);
        output.WriteEnum((int) Reason);
      }
      if (Uses != 0) {
        output.WriteRawTag(48);
        output.WriteUInt32(Uses);
      }
      if (NextCost != 0) {
        output.WriteRawTag(56);
        output.WriteUInt32(NextCost);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }
    #endif

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (ClientId != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(ClientId);
      }
      if (WaitedSeconds != 0F) {
        size += 1 + 4;
      }
      if (Paused != false) {
        size += 1 + 1;
      }
      if (Eligible != false) {
        size += 1 + 1;
      }
      if (Reason != global::CallaDex.Network.Proto.PardonReject.Unspecified) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Reason);
      }
      if (Uses != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(Uses);
      }
      if (NextCost != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(NextCost);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(PardonPlayer other) {
      if (other == null) {
        return;
      }
      if (other.ClientId != 0UL) {
        ClientId = other.ClientId;
      }
      if (other.WaitedSeconds != 0F) {
        WaitedSeconds = other.WaitedSeconds;
      }
      if (other.Paused != false) {
        Paused = other.Paused;
      }
      if (other.Eligible != false) {
        Eligible = other.Eligible;
      }
      if (other.Reason != global::CallaDex.Network.Proto.PardonReject.Unspecified) {
        Reason = other.Reason;
      }
      if (other.Uses != 0) {
        Uses = other.Uses;
      }
      if (other.NextCost != 0) {
        NextCost = other.NextCost;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      input.ReadRawMessage(this);
    #else
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            ClientId = input.ReadUInt64();
            break;
          }
          case 21: {
            WaitedSeconds = input.ReadFloat();
            break;
          }
          case 24: {
            Paused = input.ReadBool();
            break;
          }
          case 32: {
            Eligible = input.ReadBool();
            break;
          }
          case 40: {
            Reason = (global::CallaDex.Network.Proto.PardonReject) input.ReadEnum();
            break;
          }
          case 48: {
            Uses = input.ReadUInt32();
            break;
          }
          case 56: {
            NextCost = input.ReadUInt32();
            break;
          }
        }
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            ClientId = input.ReadUInt64();
            break;
          }
          case 21: {
            WaitedSeconds = input.ReadFloat();
            break;
          }
          case 24: {
            Paused = input.ReadBool();
            break;
          }
          case 32: {
            Eligible = input.ReadBool();
            break;
          }
          case 40: {
            Reason = (global::CallaDex.Network.Proto.PardonReject) input.ReadEnum();
            break;
          }
          case 48: {
            Uses = input.ReadUInt32();
            break;
          }
          case 56: {
            NextCost = input.ReadUInt32();
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class PardonState : pb::IMessage<PardonState>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<PardonState> _parser = new pb::MessageParser<PardonState>(() => new PardonState());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<PardonState> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[132]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public PardonState() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public PardonState(PardonState other) : this() {
      version_ = other.version_;
      context_ = other.context_ != null ? other.context_.Clone() : null;
      players_ = other.players_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public PardonState Clone() {
      return new PardonState(this);
    }

    /// <summary>Field number for the "version" field.</summary>
    public const int VersionFieldNumber = 1;
    private uint version_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint Version {
      get { return version_; }
      set {
        version_ = value;
      }
    }

    /// <summary>Field number for the "context" field.</summary>
    public const int ContextFieldNumber = 2;
    private global::CallaDex.Network.Proto.AdvanceContext context_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.AdvanceContext Context {
      get { return context_; }
      set {
        context_ = value;
      }
    }

    /// <summary>Field number for the "players" field.</summary>
    public const int PlayersFieldNumber = 3;
    private static readonly pb::FieldCodec<global::CallaDex.Network.Proto.PardonPlayer> _repeated_players_codec
        = pb::FieldCodec.ForMessage(26, global::CallaDex.Network.Proto.PardonPlayer.Parser);
    private readonly pbc::RepeatedField<global::CallaDex.Network.Proto.PardonPlayer> players_ = new pbc::RepeatedField<global::CallaDex.Network.Proto.PardonPlayer>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<global::CallaDex.Network.Proto.PardonPlayer> Players {
      get { return players_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as PardonState);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(PardonState other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Version != other.Version) return false;
      if (!object.Equals(Context, other.Context)) return false;
      if(!players_.Equals(other.players_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (Version != 0) hash ^= Version.GetHashCode();
      if (context_ != null) hash ^= Context.GetHashCode();
      hash ^= players_.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      output.WriteRawMessage(this);
    #else
      if (Version != 0) {
        output.WriteRawTag(8);
        output.WriteUInt32(Version);
      }
      if (context_ != null) {
        output.WriteRawTag(18);
        output.WriteMessage(Context);
      }
      players_.WriteTo(output, _repeated_players_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (Version != 0) {
        output.WriteRawTag(8);
        output.WriteUInt32(Version);
      }
      if (context_ != null) {
        output.WriteRawTag(18);
        output.WriteMessage(Context);
      }
      players_.WriteTo(ref output, _repeated_players_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }
    #endif

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (Version != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(Version);
      }
      if (context_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Context);
      }
      size += players_.CalculateSize(_repeated_players_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(PardonState other) {
      if (other == null) {
        return;
      }
      if (other.Version != 0) {
        Version = other.Version;
      }
      if (other.context_ != null) {
        if (context_ == null) {
          Context = new global::CallaDex.Network.Proto.AdvanceContext();
        }
        Context.MergeFrom(other.Context);
      }
      players_.Add(other.players_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      input.ReadRawMessage(this);
    #else
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            Version = input.ReadUInt32();
            break;
          }
          case 18: {
            if (context_ == null) {
              Context = new global::CallaDex.Network.Proto.AdvanceContext();
            }
            input.ReadMessage(Context);
            break;
          }
          case 26: {
            players_.AddEntriesFrom(input, _repeated_players_codec);
            break;
          }
        }
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            Version = input.ReadUInt32();
            break;
          }
          case 18: {
            if (context_ == null) {
              Context = new global::CallaDex.Network.Proto.AdvanceContext();
            }
            input.ReadMessage(Context);
            break;
          }
          case 26: {
            players_.AddEntriesFrom(ref input, _repeated_players_codec);
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class PardonResult : pb::IMessage<PardonResult>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<PardonResult> _parser = new pb::MessageParser<PardonResult>(() => new PardonResult());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<PardonResult> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[133]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public PardonResult() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public PardonResult(PardonResult other) : this() {
      context_ = other.context_ != null ? other.context_.Clone() : null;
      requestId_ = other.requestId_;
      clientId_ = other.clientId_;
      eventId_ = other.eventId_;
      approved_ = other.approved_;
      reason_ = other.reason_;
      x_ = other.x_;
      y_ = other.y_;
      z_ = other.z_;
      cost_ = other.cost_;
      uses_ = other.uses_;
      seat_ = other.seat_;
      balance_ = other.balance_;
      completedAt_ = other.completedAt_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public PardonResult Clone() {
      return new PardonResult(this);
    }

    /// <summary>Field number for the "context" field.</summary>
    public const int ContextFieldNumber = 1;
    private global::CallaDex.Network.Proto.AdvanceContext context_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.AdvanceContext Context {
      get { return context_; }
      set {
        context_ = value;
      }
    }

    /// <summary>Field number for the "request_id" field.</summary>
    public const int RequestIdFieldNumber = 2;
    private uint requestId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint RequestId {
      get { return requestId_; }
      set {
        requestId_ = value;
      }
    }

    /// <summary>Field number for the "client_id" field.</summary>
    public const int ClientIdFieldNumber = 3;
    private ulong clientId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong ClientId {
      get { return clientId_; }
      set {
        clientId_ = value;
      }
    }

    /// <summary>Field number for the "event_id" field.</summary>
    public const int EventIdFieldNumber = 4;
    private ulong eventId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong EventId {
      get { return eventId_; }
      set {
        eventId_ = value;
      }
    }

    /// <summary>Field number for the "approved" field.</summary>
    public const int ApprovedFieldNumber = 5;
    private bool approved_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Approved {
      get { return approved_; }
      set {
        approved_ = value;
      }
    }

    /// <summary>Field number for the "reason" field.</summary>
    public const int ReasonFieldNumber = 6;
    private global::CallaDex.Network.Proto.PardonReject reason_ = global::CallaDex.Network.Proto.PardonReject.Unspecified;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.PardonReject Reason {
      get { return reason_; }
      set {
        reason_ = value;
      }
    }

    /// <summary>Field number for the "x" field.</summary>
    public const int XFieldNumber = 7;
    private float x_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float X {
      get { return x_; }
      set {
        x_ = value;
      }
    }

    /// <summary>Field number for the "y" field.</summary>
    public const int YFieldNumber = 8;
    private float y_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float Y {
      get { return y_; }
      set {
        y_ = value;
      }
    }

    /// <summary>Field number for the "z" field.</summary>
    public const int ZFieldNumber = 9;
    private float z_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float Z {
      get { return z_; }
      set {
        z_ = value;
      }
    }

    /// <summary>Field number for the "cost" field.</summary>
    public const int CostFieldNumber = 10;
    private uint cost_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint Cost {
      get { return cost_; }
      set {
        cost_ = value;
      }
    }

    /// <summary>Field number for the "uses" field.</summary>
    public const int UsesFieldNumber = 11;
    private uint uses_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint Uses {
      get { return uses_; }
      set {
        uses_ = value;
      }
    }

    /// <summary>Field number for the "seat" field.</summary>
    public const int SeatFieldNumber = 12;
    private int seat_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int Seat {
      get { return seat_; }
      set {
        seat_ = value;
      }
    }

    /// <summary>Field number for the "balance" field.</summary>
    public const int BalanceFieldNumber = 13;
    private int balance_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int Balance {
      get { return balance_; }
      set {
        balance_ = value;
      }
    }

    /// <summary>Field number for the "completed_at" field.</summary>
    public const int CompletedAtFieldNumber = 14;
    private double completedAt_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double CompletedAt {
      get { return completedAt_; }
      set {
        completedAt_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as PardonResult);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(PardonResult other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (!object.Equals(Context, other.Context)) return false;
      if (RequestId != other.RequestId) return false;
      if (ClientId != other.ClientId) return false;
      if (EventId != other.EventId) return false;
      if (Approved != other.Approved) return false;
      if (Reason != other.Reason) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(X, other.X)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(Y, other.Y)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(Z, other.Z)) return false;
      if (Cost != other.Cost) return false;
      if (Uses != other.Uses) return false;
      if (Seat != other.Seat) return false;
      if (Balance != other.Balance) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(CompletedAt, other.CompletedAt)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (context_ != null) hash ^= Context.GetHashCode();
      if (RequestId != 0) hash ^= RequestId.GetHashCode();
      if (ClientId != 0UL) hash ^= ClientId.GetHashCode();
      if (EventId != 0UL) hash ^= EventId.GetHashCode();
      if (Approved != false) hash ^= Approved.GetHashCode();
      if (Reason != global::CallaDex.Network.Proto.PardonReject.Unspecified) hash ^= Reason.GetHashCode();
      if (X != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(X);
      if (Y != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(Y);
      if (Z != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(Z);
      if (Cost != 0) hash ^= Cost.GetHashCode();
      if (Uses != 0) hash ^= Uses.GetHashCode();
      if (Seat != 0) hash ^= Seat.GetHashCode();
      if (Balance != 0) hash ^= Balance.GetHashCode();
      if (CompletedAt != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(CompletedAt);
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      output.WriteRawMessage(this);
    #else
      if (context_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(Context);
      }
      if (RequestId != 0) {
        output.WriteRawTag(16);
        output.WriteUInt32(RequestId);
      }
      if (ClientId != 0UL) {
        output.WriteRawTag(24);
        output.WriteUInt64(ClientId);
      }
      if (EventId != 0UL) {
        output.WriteRawTag(32);
        output.WriteUInt64(EventId);
      }
      if (Approved != false) {
        output.WriteRawTag(40);
        output.WriteBool(Approved);
      }
      if (Reason != global::CallaDex.Network.Proto.PardonReject.Unspecified) {
        output.WriteRawTag(48);
        output.WriteEnum((int) Reason);
      }
      if (X != 0F) {
        output.WriteRawTag(61);
        output.WriteFloat(X);
      }
      if (Y != 0F) {
        output.WriteRawTag(69);
        output.WriteFloat(Y);
      }
      if (Z != 0F) {
        output.WriteRawTag(77);
        output.WriteFloat(Z);
      }
      if (Cost != 0) {
        output.WriteRawTag(80);
        output.WriteUInt32(Cost);
      }
      if (Uses != 0) {
        output.WriteRawTag(88);
        output.WriteUInt32(Uses);
      }
      if (Seat != 0) {
        output.WriteRawTag(96);
        output.WriteInt32(Seat);
      }
      if (Balance != 0) {
        output.WriteRawTag(104);
        output.WriteInt32(Balance);
      }
      if (CompletedAt != 0D) {
        output.WriteRawTag(113);
        output.WriteDouble(CompletedAt);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (context_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(Context);
      }
      if (RequestId != 0) {
        output.WriteRawTag(16);
        output.WriteUInt32(RequestId);
      }
      if (ClientId != 0UL) {
        output.WriteRawTag(24);
        output.WriteUInt64(ClientId);
      }
      if (EventId != 0UL) {
        output.WriteRawTag(32);
        output.WriteUInt64(EventId);
      }
      if (Approved != false) {
        output.WriteRawTag(40);
        output.WriteBool(Approved);
      }
      if (Reason != global::CallaDex.Network.Proto.PardonReject.Unspecified) {
        output.WriteRawTag(48);
        output.WriteEnum((int) Reason);
      }
      if (X != 0F) {
        output.WriteRawTag(61);
        output.WriteFloat(X);
      }
      if (Y != 0F) {
        output.WriteRawTag(69);
        output.WriteFloat(Y);
      }
      if (Z != 0F) {
        output.WriteRawTag(77);
        output.WriteFloat(Z);
      }
      if (Cost != 0) {
        output.WriteRawTag(80);
        output.WriteUInt32(Cost);
      }
      if (Uses != 0) {
        output.WriteRawTag(88);
        output.WriteUInt32(Uses);
      }
      if (Seat != 0) {
        output.WriteRawTag(96);
        output.WriteInt32(Seat);
      }
      if (Balance != 0) {
        output.WriteRawTag(104);
        output.WriteInt32(Balance);
      }
      if (CompletedAt != 0D) {
        output.WriteRawTag(113);
        output.WriteDouble(CompletedAt);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }
    #endif

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (context_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Context);
      }
      if (RequestId != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(RequestId);
      }
      if (ClientId != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(ClientId);
      }
      if (EventId != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(EventId);
      }
      if (Approved != false) {
        size += 1 + 1;
      }
      if (Reason != global::CallaDex.Network.Proto.PardonReject.Unspecified) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Reason);
      }
      if (X != 0F) {
        size += 1 + 4;
      }
      if (Y != 0F) {
        size += 1 + 4;
      }
      if (Z != 0F) {
        size += 1 + 4;
      }
      if (Cost != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(Cost);
      }
      if (Uses != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(Uses);
      }
      if (Seat != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Seat);
      }
      if (Balance != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Balance);
      }
      if (CompletedAt != 0D) {
        size += 1 + 8;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(PardonResult other) {
      if (other == null) {
        return;
      }
      if (other.context_ != null) {
        if (context_ == null) {
          Context = new global::CallaDex.Network.Proto.AdvanceContext();
        }
        Context.MergeFrom(other.Context);
      }
      if (other.RequestId != 0) {
        RequestId = other.RequestId;
      }
      if (other.ClientId != 0UL) {
        ClientId = other.ClientId;
      }
      if (other.EventId != 0UL) {
        EventId = other.EventId;
      }
      if (other.Approved != false) {
        Approved = other.Approved;
      }
      if (other.Reason != global::CallaDex.Network.Proto.PardonReject.Unspecified) {
        Reason = other.Reason;
      }
      if (other.X != 0F) {
        X = other.X;
      }
      if (other.Y != 0F) {
        Y = other.Y;
      }
      if (other.Z != 0F) {
        Z = other.Z;
      }
      if (other.Cost != 0) {
        Cost = other.Cost;
      }
      if (other.Uses != 0) {
        Uses = other.Uses;
      }
      if (other.Seat != 0) {
        Seat = other.Seat;
      }
      if (other.Balance != 0) {
        Balance = other.Balance;
      }
      if (other.CompletedAt != 0D) {
        CompletedAt = other.CompletedAt;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      input.ReadRawMessage(this);
    #else
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            if (context_ == null) {
              Context = new global::CallaDex.Network.Proto.AdvanceContext();
            }
            input.ReadMessage(Context);
            break;
          }
          case 16: {
            RequestId = input.ReadUInt32();
            break;
          }
          case 24: {
            ClientId = input.ReadUInt64();
            break;
          }
          case 32: {
            EventId = input.ReadUInt64();
            break;
          }
          case 40: {
            Approved = input.ReadBool();
            break;
          }
          case 48: {
            Reason = (global::CallaDex.Network.Proto.PardonReject) input.ReadEnum();
            break;
          }
          case 61: {
            X = input.ReadFloat();
            break;
          }
          case 69: {
            Y = input.ReadFloat();
            break;
          }
          case 77: {
            Z = input.ReadFloat();
            break;
          }
          case 80: {
            Cost = input.ReadUInt32();
            break;
          }
          case 88: {
            Uses = input.ReadUInt32();
            break;
          }
          case 96: {
            Seat = input.ReadInt32();
            break;
          }
          case 104: {
            Balance = input.ReadInt32();
            break;
          }
          case 113: {
            CompletedAt = input.ReadDouble();
            break;
          }
        }
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            if (context_ == null) {
              Context = new global::CallaDex.Network.Proto.AdvanceContext();
            }
            input.ReadMessage(Context);
            break;
          }
          case 16: {
            RequestId = input.ReadUInt32();
            break;
          }
          case 24: {
            ClientId = input.ReadUInt64();
            break;
          }
          case 32: {
            EventId = input.ReadUInt64();
            break;
          }
          case 40: {
            Approved = input.ReadBool();
            break;
          }
          case 48: {
            Reason = (global::CallaDex.Network.Proto.PardonReject) input.ReadEnum();
            break;
          }
          case 61: {
            X = input.ReadFloat();
            break;
          }
          case 69: {
            Y = input.ReadFloat();
            break;
          }
          case 77: {
            Z = input.ReadFloat();
            break;
          }
          case 80: {
            Cost = input.ReadUInt32();
            break;
          }
          case 88: {
            Uses = input.ReadUInt32();
            break;
          }
          case 96: {
            Seat = input.ReadInt32();
            break;
          }
          case 104: {
            Balance = input.ReadInt32();
            break;
          }
          case 113: {
            CompletedAt = input.ReadDouble();
            break;
          }
        }
      }
    }
    #endif

  }

  #endregion

}

#endregion Designer generated code

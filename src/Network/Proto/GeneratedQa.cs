#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace CallaDex.Network.Proto {

  #region Messages
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class QaCapabilitiesRequest : pb::IMessage<QaCapabilitiesRequest>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<QaCapabilitiesRequest> _parser = new pb::MessageParser<QaCapabilitiesRequest>(() => new QaCapabilitiesRequest());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<QaCapabilitiesRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[134]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public QaCapabilitiesRequest() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public QaCapabilitiesRequest(QaCapabilitiesRequest other) : this() {
      schemaVersion_ = other.schemaVersion_;
      requestId_ = other.requestId_;
      contractFingerprint_ = other.contractFingerprint_;
      dataVersion_ = other.dataVersion_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public QaCapabilitiesRequest Clone() {
      return new QaCapabilitiesRequest(this);
    }

    /// <summary>Field number for the "schema_version" field.</summary>
    public const int SchemaVersionFieldNumber = 1;
    private uint schemaVersion_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint SchemaVersion {
      get { return schemaVersion_; }
      set {
        schemaVersion_ = value;
      }
    }

    /// <summary>Field number for the "request_id" field.</summary>
    public const int RequestIdFieldNumber = 2;
    private string requestId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string RequestId {
      get { return requestId_; }
      set {
        requestId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "contract_fingerprint" field.</summary>
    public const int ContractFingerprintFieldNumber = 3;
    private string contractFingerprint_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ContractFingerprint {
      get { return contractFingerprint_; }
      set {
        contractFingerprint_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "data_version" field.</summary>
    public const int DataVersionFieldNumber = 4;
    private string dataVersion_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string DataVersion {
      get { return dataVersion_; }
      set {
        dataVersion_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as QaCapabilitiesRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(QaCapabilitiesRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (SchemaVersion != other.SchemaVersion) return false;
      if (RequestId != other.RequestId) return false;
      if (ContractFingerprint != other.ContractFingerprint) return false;
      if (DataVersion != other.DataVersion) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (SchemaVersion != 0) hash ^= SchemaVersion.GetHashCode();
      if (RequestId.Length != 0) hash ^= RequestId.GetHashCode();
      if (ContractFingerprint.Length != 0) hash ^= ContractFingerprint.GetHashCode();
      if (DataVersion.Length != 0) hash ^= DataVersion.GetHashCode();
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
      if (SchemaVersion != 0) {
        output.WriteRawTag(8);
        output.WriteUInt32(SchemaVersion);
      }
      if (RequestId.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(RequestId);
      }
      if (ContractFingerprint.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(ContractFingerprint);
      }
      if (DataVersion.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(DataVersion);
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
      if (SchemaVersion != 0) {
        output.WriteRawTag(8);
        output.WriteUInt32(SchemaVersion);
      }
      if (RequestId.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(RequestId);
      }
      if (ContractFingerprint.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(ContractFingerprint);
      }
      if (DataVersion.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(DataVersion);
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
      if (SchemaVersion != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(SchemaVersion);
      }
      if (RequestId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(RequestId);
      }
      if (ContractFingerprint.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ContractFingerprint);
      }
      if (DataVersion.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(DataVersion);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(QaCapabilitiesRequest other) {
      if (other == null) {
        return;
      }
      if (other.SchemaVersion != 0) {
        SchemaVersion = other.SchemaVersion;
      }
      if (other.RequestId.Length != 0) {
        RequestId = other.RequestId;
      }
      if (other.ContractFingerprint.Length != 0) {
        ContractFingerprint = other.ContractFingerprint;
      }
      if (other.DataVersion.Length != 0) {
        DataVersion = other.DataVersion;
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
            SchemaVersion = input.ReadUInt32();
            break;
          }
          case 18: {
            RequestId = input.ReadString();
            break;
          }
          case 26: {
            ContractFingerprint = input.ReadString();
            break;
          }
          case 34: {
            DataVersion = input.ReadString();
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
            SchemaVersion = input.ReadUInt32();
            break;
          }
          case 18: {
            RequestId = input.ReadString();
            break;
          }
          case 26: {
            ContractFingerprint = input.ReadString();
            break;
          }
          case 34: {
            DataVersion = input.ReadString();
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class QaFeatureSupport : pb::IMessage<QaFeatureSupport>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<QaFeatureSupport> _parser = new pb::MessageParser<QaFeatureSupport>(() => new QaFeatureSupport());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<QaFeatureSupport> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[135]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public QaFeatureSupport() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public QaFeatureSupport(QaFeatureSupport other) : this() {
      feature_ = other.feature_;
      action_ = other.action_;
      version_ = other.version_;
      supportState_ = other.supportState_;
      reason_ = other.reason_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public QaFeatureSupport Clone() {
      return new QaFeatureSupport(this);
    }

    /// <summary>Field number for the "feature" field.</summary>
    public const int FeatureFieldNumber = 1;
    private string feature_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Feature {
      get { return feature_; }
      set {
        feature_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "action" field.</summary>
    public const int ActionFieldNumber = 2;
    private string action_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Action {
      get { return action_; }
      set {
        action_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "version" field.</summary>
    public const int VersionFieldNumber = 3;
    private uint version_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint Version {
      get { return version_; }
      set {
        version_ = value;
      }
    }

    /// <summary>Field number for the "support_state" field.</summary>
    public const int SupportStateFieldNumber = 4;
    private uint supportState_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint SupportState {
      get { return supportState_; }
      set {
        supportState_ = value;
      }
    }

    /// <summary>Field number for the "reason" field.</summary>
    public const int ReasonFieldNumber = 5;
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
      return Equals(other as QaFeatureSupport);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(QaFeatureSupport other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Feature != other.Feature) return false;
      if (Action != other.Action) return false;
      if (Version != other.Version) return false;
      if (SupportState != other.SupportState) return false;
      if (Reason != other.Reason) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (Feature.Length != 0) hash ^= Feature.GetHashCode();
      if (Action.Length != 0) hash ^= Action.GetHashCode();
      if (Version != 0) hash ^= Version.GetHashCode();
      if (SupportState != 0) hash ^= SupportState.GetHashCode();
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
      if (Feature.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(Feature);
      }
      if (Action.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(Action);
      }
      if (Version != 0) {
        output.WriteRawTag(24);
        output.WriteUInt32(Version);
      }
      if (SupportState != 0) {
        output.WriteRawTag(32);
        output.WriteUInt32(SupportState);
      }
      if (Reason.Length != 0) {
        output.WriteRawTag(42);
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
      if (Feature.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(Feature);
      }
      if (Action.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(Action);
      }
      if (Version != 0) {
        output.WriteRawTag(24);
        output.WriteUInt32(Version);
      }
      if (SupportState != 0) {
        output.WriteRawTag(32);
        output.WriteUInt32(SupportState);
      }
      if (Reason.Length != 0) {
        output.WriteRawTag(42);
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
      if (Feature.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Feature);
      }
      if (Action.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Action);
      }
      if (Version != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(Version);
      }
      if (SupportState != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(SupportState);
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
    public void MergeFrom(QaFeatureSupport other) {
      if (other == null) {
        return;
      }
      if (other.Feature.Length != 0) {
        Feature = other.Feature;
      }
      if (other.Action.Length != 0) {
        Action = other.Action;
      }
      if (other.Version != 0) {
        Version = other.Version;
      }
      if (other.SupportState != 0) {
        SupportState = other.SupportState;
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
            Feature = input.ReadString();
            break;
          }
          case 18: {
            Action = input.ReadString();
            break;
          }
          case 24: {
            Version = input.ReadUInt32();
            break;
          }
          case 32: {
            SupportState = input.ReadUInt32();
            break;
          }
          case 42: {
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
            Feature = input.ReadString();
            break;
          }
          case 18: {
            Action = input.ReadString();
            break;
          }
          case 24: {
            Version = input.ReadUInt32();
            break;
          }
          case 32: {
            SupportState = input.ReadUInt32();
            break;
          }
          case 42: {
            Reason = input.ReadString();
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class QaCapabilities : pb::IMessage<QaCapabilities>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<QaCapabilities> _parser = new pb::MessageParser<QaCapabilities>(() => new QaCapabilities());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<QaCapabilities> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[136]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public QaCapabilities() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public QaCapabilities(QaCapabilities other) : this() {
      schemaVersion_ = other.schemaVersion_;
      requestId_ = other.requestId_;
      enabled_ = other.enabled_;
      reason_ = other.reason_;
      contractFingerprint_ = other.contractFingerprint_;
      dataVersion_ = other.dataVersion_;
      actions_ = other.actions_.Clone();
      catalogsDocument_ = other.catalogsDocument_;
      modes_ = other.modes_.Clone();
      policies_ = other.policies_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public QaCapabilities Clone() {
      return new QaCapabilities(this);
    }

    /// <summary>Field number for the "schema_version" field.</summary>
    public const int SchemaVersionFieldNumber = 1;
    private uint schemaVersion_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint SchemaVersion {
      get { return schemaVersion_; }
      set {
        schemaVersion_ = value;
      }
    }

    /// <summary>Field number for the "request_id" field.</summary>
    public const int RequestIdFieldNumber = 2;
    private string requestId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string RequestId {
      get { return requestId_; }
      set {
        requestId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "enabled" field.</summary>
    public const int EnabledFieldNumber = 3;
    private bool enabled_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Enabled {
      get { return enabled_; }
      set {
        enabled_ = value;
      }
    }

    /// <summary>Field number for the "reason" field.</summary>
    public const int ReasonFieldNumber = 4;
    private string reason_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Reason {
      get { return reason_; }
      set {
        reason_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "contract_fingerprint" field.</summary>
    public const int ContractFingerprintFieldNumber = 5;
    private string contractFingerprint_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ContractFingerprint {
      get { return contractFingerprint_; }
      set {
        contractFingerprint_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "data_version" field.</summary>
    public const int DataVersionFieldNumber = 6;
    private string dataVersion_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string DataVersion {
      get { return dataVersion_; }
      set {
        dataVersion_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "actions" field.</summary>
    public const int ActionsFieldNumber = 7;
    private static readonly pb::FieldCodec<global::CallaDex.Network.Proto.QaFeatureSupport> _repeated_actions_codec
        = pb::FieldCodec.ForMessage(58, global::CallaDex.Network.Proto.QaFeatureSupport.Parser);
    private readonly pbc::RepeatedField<global::CallaDex.Network.Proto.QaFeatureSupport> actions_ = new pbc::RepeatedField<global::CallaDex.Network.Proto.QaFeatureSupport>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<global::CallaDex.Network.Proto.QaFeatureSupport> Actions {
      get { return actions_; }
    }

    /// <summary>Field number for the "catalogs_document" field.</summary>
    public const int CatalogsDocumentFieldNumber = 8;
    private pb::ByteString catalogsDocument_ = pb::ByteString.Empty;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pb::ByteString CatalogsDocument {
      get { return catalogsDocument_; }
      set {
        catalogsDocument_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "modes" field.</summary>
    public const int ModesFieldNumber = 9;
    private static readonly pb::FieldCodec<string> _repeated_modes_codec
        = pb::FieldCodec.ForString(74);
    private readonly pbc::RepeatedField<string> modes_ = new pbc::RepeatedField<string>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<string> Modes {
      get { return modes_; }
    }

    /// <summary>Field number for the "policies" field.</summary>
    public const int PoliciesFieldNumber = 10;
    private static readonly pb::FieldCodec<string> _repeated_policies_codec
        = pb::FieldCodec.ForString(82);
    private readonly pbc::RepeatedField<string> policies_ = new pbc::RepeatedField<string>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<string> Policies {
      get { return policies_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as QaCapabilities);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(QaCapabilities other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (SchemaVersion != other.SchemaVersion) return false;
      if (RequestId != other.RequestId) return false;
      if (Enabled != other.Enabled) return false;
      if (Reason != other.Reason) return false;
      if (ContractFingerprint != other.ContractFingerprint) return false;
      if (DataVersion != other.DataVersion) return false;
      if(!actions_.Equals(other.actions_)) return false;
      if (CatalogsDocument != other.CatalogsDocument) return false;
      if(!modes_.Equals(other.modes_)) return false;
      if(!policies_.Equals(other.policies_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (SchemaVersion != 0) hash ^= SchemaVersion.GetHashCode();
      if (RequestId.Length != 0) hash ^= RequestId.GetHashCode();
      if (Enabled != false) hash ^= Enabled.GetHashCode();
      if (Reason.Length != 0) hash ^= Reason.GetHashCode();
      if (ContractFingerprint.Length != 0) hash ^= ContractFingerprint.GetHashCode();
      if (DataVersion.Length != 0) hash ^= DataVersion.GetHashCode();
      hash ^= actions_.GetHashCode();
      if (CatalogsDocument.Length != 0) hash ^= CatalogsDocument.GetHashCode();
      hash ^= modes_.GetHashCode();
      hash ^= policies_.GetHashCode();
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
      if (SchemaVersion != 0) {
        output.WriteRawTag(8);
        output.WriteUInt32(SchemaVersion);
      }
      if (RequestId.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(RequestId);
      }
      if (Enabled != false) {
        output.WriteRawTag(24);
        output.WriteBool(Enabled);
      }
      if (Reason.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(Reason);
      }
      if (ContractFingerprint.Length != 0) {
        output.WriteRawTag(42);
        output.WriteString(ContractFingerprint);
      }
      if (DataVersion.Length != 0) {
        output.WriteRawTag(50);
        output.WriteString(DataVersion);
      }
      actions_.WriteTo(output, _repeated_actions_codec);
      if (CatalogsDocument.Length != 0) {
        output.WriteRawTag(66);
        output.WriteBytes(CatalogsDocument);
      }
      modes_.WriteTo(output, _repeated_modes_codec);
      policies_.WriteTo(output, _repeated_policies_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (SchemaVersion != 0) {
        output.WriteRawTag(8);
        output.WriteUInt32(SchemaVersion);
      }
      if (RequestId.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(RequestId);
      }
      if (Enabled != false) {
        output.WriteRawTag(24);
        output.WriteBool(Enabled);
      }
      if (Reason.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(Reason);
      }
      if (ContractFingerprint.Length != 0) {
        output.WriteRawTag(42);
        output.WriteString(ContractFingerprint);
      }
      if (DataVersion.Length != 0) {
        output.WriteRawTag(50);
        output.WriteString(DataVersion);
      }
      actions_.WriteTo(ref output, _repeated_actions_codec);
      if (CatalogsDocument.Length != 0) {
        output.WriteRawTag(66);
        output.WriteBytes(CatalogsDocument);
      }
      modes_.WriteTo(ref output, _repeated_modes_codec);
      policies_.WriteTo(ref output, _repeated_policies_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }
    #endif

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (SchemaVersion != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(SchemaVersion);
      }
      if (RequestId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(RequestId);
      }
      if (Enabled != false) {
        size += 1 + 1;
      }
      if (Reason.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Reason);
      }
      if (ContractFingerprint.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ContractFingerprint);
      }
      if (DataVersion.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(DataVersion);
      }
      size += actions_.CalculateSize(_repeated_actions_codec);
      if (CatalogsDocument.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeBytesSize(CatalogsDocument);
      }
      size += modes_.CalculateSize(_repeated_modes_codec);
      size += policies_.CalculateSize(_repeated_policies_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(QaCapabilities other) {
      if (other == null) {
        return;
      }
      if (other.SchemaVersion != 0) {
        SchemaVersion = other.SchemaVersion;
      }
      if (other.RequestId.Length != 0) {
        RequestId = other.RequestId;
      }
      if (other.Enabled != false) {
        Enabled = other.Enabled;
      }
      if (other.Reason.Length != 0) {
        Reason = other.Reason;
      }
      if (other.ContractFingerprint.Length != 0) {
        ContractFingerprint = other.ContractFingerprint;
      }
      if (other.DataVersion.Length != 0) {
        DataVersion = other.DataVersion;
      }
      actions_.Add(other.actions_);
      if (other.CatalogsDocument.Length != 0) {
        CatalogsDocument = other.CatalogsDocument;
      }
      modes_.Add(other.modes_);
      policies_.Add(other.policies_);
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
            SchemaVersion = input.ReadUInt32();
            break;
          }
          case 18: {
            RequestId = input.ReadString();
            break;
          }
          case 24: {
            Enabled = input.ReadBool();
            break;
          }
          case 34: {
            Reason = input.ReadString();
            break;
          }
          case 42: {
            ContractFingerprint = input.ReadString();
            break;
          }
          case 50: {
            DataVersion = input.ReadString();
            break;
          }
          case 58: {
            actions_.AddEntriesFrom(input, _repeated_actions_codec);
            break;
          }
          case 66: {
            CatalogsDocument = input.ReadBytes();
            break;
          }
          case 74: {
            modes_.AddEntriesFrom(input, _repeated_modes_codec);
            break;
          }
          case 82: {
            policies_.AddEntriesFrom(input, _repeated_policies_codec);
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
            SchemaVersion = input.ReadUInt32();
            break;
          }
          case 18: {
            RequestId = input.ReadString();
            break;
          }
          case 24: {
            Enabled = input.ReadBool();
            break;
          }
          case 34: {
            Reason = input.ReadString();
            break;
          }
          case 42: {
            ContractFingerprint = input.ReadString();
            break;
          }
          case 50: {
            DataVersion = input.ReadString();
            break;
          }
          case 58: {
            actions_.AddEntriesFrom(ref input, _repeated_actions_codec);
            break;
          }
          case 66: {
            CatalogsDocument = input.ReadBytes();
            break;
          }
          case 74: {
            modes_.AddEntriesFrom(ref input, _repeated_modes_codec);
            break;
          }
          case 82: {
            policies_.AddEntriesFrom(ref input, _repeated_policies_codec);
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class QaDeparturePlan : pb::IMessage<QaDeparturePlan>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<QaDeparturePlan> _parser = new pb::MessageParser<QaDeparturePlan>(() => new QaDeparturePlan());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<QaDeparturePlan> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[137]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public QaDeparturePlan() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public QaDeparturePlan(QaDeparturePlan other) : this() {
      schemaVersion_ = other.schemaVersion_;
      requestId_ = other.requestId_;
      executionId_ = other.executionId_;
      contractFingerprint_ = other.contractFingerprint_;
      dataVersion_ = other.dataVersion_;
      settingsVersion_ = other.settingsVersion_;
      document_ = other.document_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public QaDeparturePlan Clone() {
      return new QaDeparturePlan(this);
    }

    /// <summary>Field number for the "schema_version" field.</summary>
    public const int SchemaVersionFieldNumber = 1;
    private uint schemaVersion_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint SchemaVersion {
      get { return schemaVersion_; }
      set {
        schemaVersion_ = value;
      }
    }

    /// <summary>Field number for the "request_id" field.</summary>
    public const int RequestIdFieldNumber = 2;
    private string requestId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string RequestId {
      get { return requestId_; }
      set {
        requestId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "execution_id" field.</summary>
    public const int ExecutionIdFieldNumber = 3;
    private string executionId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ExecutionId {
      get { return executionId_; }
      set {
        executionId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "contract_fingerprint" field.</summary>
    public const int ContractFingerprintFieldNumber = 4;
    private string contractFingerprint_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ContractFingerprint {
      get { return contractFingerprint_; }
      set {
        contractFingerprint_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "data_version" field.</summary>
    public const int DataVersionFieldNumber = 5;
    private string dataVersion_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string DataVersion {
      get { return dataVersion_; }
      set {
        dataVersion_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "settings_version" field.</summary>
    public const int SettingsVersionFieldNumber = 6;
    private uint settingsVersion_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint SettingsVersion {
      get { return settingsVersion_; }
      set {
        settingsVersion_ = value;
      }
    }

    /// <summary>Field number for the "document" field.</summary>
    public const int DocumentFieldNumber = 7;
    private pb::ByteString document_ = pb::ByteString.Empty;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pb::ByteString Document {
      get { return document_; }
      set {
        document_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as QaDeparturePlan);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(QaDeparturePlan other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (SchemaVersion != other.SchemaVersion) return false;
      if (RequestId != other.RequestId) return false;
      if (ExecutionId != other.ExecutionId) return false;
      if (ContractFingerprint != other.ContractFingerprint) return false;
      if (DataVersion != other.DataVersion) return false;
      if (SettingsVersion != other.SettingsVersion) return false;
      if (Document != other.Document) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (SchemaVersion != 0) hash ^= SchemaVersion.GetHashCode();
      if (RequestId.Length != 0) hash ^= RequestId.GetHashCode();
      if (ExecutionId.Length != 0) hash ^= ExecutionId.GetHashCode();
      if (ContractFingerprint.Length != 0) hash ^= ContractFingerprint.GetHashCode();
      if (DataVersion.Length != 0) hash ^= DataVersion.GetHashCode();
      if (SettingsVersion != 0) hash ^= SettingsVersion.GetHashCode();
      if (Document.Length != 0) hash ^= Document.GetHashCode();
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
      if (SchemaVersion != 0) {
        output.WriteRawTag(8);
        output.WriteUInt32(SchemaVersion);
      }
      if (RequestId.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(RequestId);
      }
      if (ExecutionId.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(ExecutionId);
      }
      if (ContractFingerprint.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(ContractFingerprint);
      }
      if (DataVersion.Length != 0) {
        output.WriteRawTag(42);
        output.WriteString(DataVersion);
      }
      if (SettingsVersion != 0) {
        output.WriteRawTag(48);
        output.WriteUInt32(SettingsVersion);
      }
      if (Document.Length != 0) {
        output.WriteRawTag(58);
        output.WriteBytes(Document);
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
      if (SchemaVersion != 0) {
        output.WriteRawTag(8);
        output.WriteUInt32(SchemaVersion);
      }
      if (RequestId.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(RequestId);
      }
      if (ExecutionId.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(ExecutionId);
      }
      if (ContractFingerprint.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(ContractFingerprint);
      }
      if (DataVersion.Length != 0) {
        output.WriteRawTag(42);
        output.WriteString(DataVersion);
      }
      if (SettingsVersion != 0) {
        output.WriteRawTag(48);
        output.WriteUInt32(SettingsVersion);
      }
      if (Document.Length != 0) {
        output.WriteRawTag(58);
        output.WriteBytes(Document);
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
      if (SchemaVersion != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(SchemaVersion);
      }
      if (RequestId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(RequestId);
      }
      if (ExecutionId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ExecutionId);
      }
      if (ContractFingerprint.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ContractFingerprint);
      }
      if (DataVersion.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(DataVersion);
      }
      if (SettingsVersion != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(SettingsVersion);
      }
      if (Document.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeBytesSize(Document);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(QaDeparturePlan other) {
      if (other == null) {
        return;
      }
      if (other.SchemaVersion != 0) {
        SchemaVersion = other.SchemaVersion;
      }
      if (other.RequestId.Length != 0) {
        RequestId = other.RequestId;
      }
      if (other.ExecutionId.Length != 0) {
        ExecutionId = other.ExecutionId;
      }
      if (other.ContractFingerprint.Length != 0) {
        ContractFingerprint = other.ContractFingerprint;
      }
      if (other.DataVersion.Length != 0) {
        DataVersion = other.DataVersion;
      }
      if (other.SettingsVersion != 0) {
        SettingsVersion = other.SettingsVersion;
      }
      if (other.Document.Length != 0) {
        Document = other.Document;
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
            SchemaVersion = input.ReadUInt32();
            break;
          }
          case 18: {
            RequestId = input.ReadString();
            break;
          }
          case 26: {
            ExecutionId = input.ReadString();
            break;
          }
          case 34: {
            ContractFingerprint = input.ReadString();
            break;
          }
          case 42: {
            DataVersion = input.ReadString();
            break;
          }
          case 48: {
            SettingsVersion = input.ReadUInt32();
            break;
          }
          case 58: {
            Document = input.ReadBytes();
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
            SchemaVersion = input.ReadUInt32();
            break;
          }
          case 18: {
            RequestId = input.ReadString();
            break;
          }
          case 26: {
            ExecutionId = input.ReadString();
            break;
          }
          case 34: {
            ContractFingerprint = input.ReadString();
            break;
          }
          case 42: {
            DataVersion = input.ReadString();
            break;
          }
          case 48: {
            SettingsVersion = input.ReadUInt32();
            break;
          }
          case 58: {
            Document = input.ReadBytes();
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class QaCommand : pb::IMessage<QaCommand>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<QaCommand> _parser = new pb::MessageParser<QaCommand>(() => new QaCommand());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<QaCommand> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[138]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public QaCommand() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public QaCommand(QaCommand other) : this() {
      schemaVersion_ = other.schemaVersion_;
      requestId_ = other.requestId_;
      executionId_ = other.executionId_;
      context_ = other.context_ != null ? other.context_.Clone() : null;
      document_ = other.document_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public QaCommand Clone() {
      return new QaCommand(this);
    }

    /// <summary>Field number for the "schema_version" field.</summary>
    public const int SchemaVersionFieldNumber = 1;
    private uint schemaVersion_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint SchemaVersion {
      get { return schemaVersion_; }
      set {
        schemaVersion_ = value;
      }
    }

    /// <summary>Field number for the "request_id" field.</summary>
    public const int RequestIdFieldNumber = 2;
    private string requestId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string RequestId {
      get { return requestId_; }
      set {
        requestId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "execution_id" field.</summary>
    public const int ExecutionIdFieldNumber = 3;
    private string executionId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ExecutionId {
      get { return executionId_; }
      set {
        executionId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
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

    /// <summary>Field number for the "document" field.</summary>
    public const int DocumentFieldNumber = 5;
    private pb::ByteString document_ = pb::ByteString.Empty;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pb::ByteString Document {
      get { return document_; }
      set {
        document_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as QaCommand);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(QaCommand other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (SchemaVersion != other.SchemaVersion) return false;
      if (RequestId != other.RequestId) return false;
      if (ExecutionId != other.ExecutionId) return false;
      if (!object.Equals(Context, other.Context)) return false;
      if (Document != other.Document) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (SchemaVersion != 0) hash ^= SchemaVersion.GetHashCode();
      if (RequestId.Length != 0) hash ^= RequestId.GetHashCode();
      if (ExecutionId.Length != 0) hash ^= ExecutionId.GetHashCode();
      if (context_ != null) hash ^= Context.GetHashCode();
      if (Document.Length != 0) hash ^= Document.GetHashCode();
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
      if (SchemaVersion != 0) {
        output.WriteRawTag(8);
        output.WriteUInt32(SchemaVersion);
      }
      if (RequestId.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(RequestId);
      }
      if (ExecutionId.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(ExecutionId);
      }
      if (context_ != null) {
        output.WriteRawTag(34);
        output.WriteMessage(Context);
      }
      if (Document.Length != 0) {
        output.WriteRawTag(42);
        output.WriteBytes(Document);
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
      if (SchemaVersion != 0) {
        output.WriteRawTag(8);
        output.WriteUInt32(SchemaVersion);
      }
      if (RequestId.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(RequestId);
      }
      if (ExecutionId.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(ExecutionId);
      }
      if (context_ != null) {
        output.WriteRawTag(34);
        output.WriteMessage(Context);
      }
      if (Document.Length != 0) {
        output.WriteRawTag(42);
        output.WriteBytes(Document);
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
      if (SchemaVersion != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(SchemaVersion);
      }
      if (RequestId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(RequestId);
      }
      if (ExecutionId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ExecutionId);
      }
      if (context_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Context);
      }
      if (Document.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeBytesSize(Document);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(QaCommand other) {
      if (other == null) {
        return;
      }
      if (other.SchemaVersion != 0) {
        SchemaVersion = other.SchemaVersion;
      }
      if (other.RequestId.Length != 0) {
        RequestId = other.RequestId;
      }
      if (other.ExecutionId.Length != 0) {
        ExecutionId = other.ExecutionId;
      }
      if (other.context_ != null) {
        if (context_ == null) {
          Context = new global::CallaDex.Network.Proto.AdvanceContext();
        }
        Context.MergeFrom(other.Context);
      }
      if (other.Document.Length != 0) {
        Document = other.Document;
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
            SchemaVersion = input.ReadUInt32();
            break;
          }
          case 18: {
            RequestId = input.ReadString();
            break;
          }
          case 26: {
            ExecutionId = input.ReadString();
            break;
          }
          case 34: {
            if (context_ == null) {
              Context = new global::CallaDex.Network.Proto.AdvanceContext();
            }
            input.ReadMessage(Context);
            break;
          }
          case 42: {
            Document = input.ReadBytes();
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
            SchemaVersion = input.ReadUInt32();
            break;
          }
          case 18: {
            RequestId = input.ReadString();
            break;
          }
          case 26: {
            ExecutionId = input.ReadString();
            break;
          }
          case 34: {
            if (context_ == null) {
              Context = new global::CallaDex.Network.Proto.AdvanceContext();
            }
            input.ReadMessage(Context);
            break;
          }
          case 42: {
            Document = input.ReadBytes();
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class QaResult : pb::IMessage<QaResult>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<QaResult> _parser = new pb::MessageParser<QaResult>(() => new QaResult());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<QaResult> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[139]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public QaResult() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public QaResult(QaResult other) : this() {
      schemaVersion_ = other.schemaVersion_;
      requestId_ = other.requestId_;
      outcome_ = other.outcome_;
      reason_ = other.reason_;
      document_ = other.document_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public QaResult Clone() {
      return new QaResult(this);
    }

    /// <summary>Field number for the "schema_version" field.</summary>
    public const int SchemaVersionFieldNumber = 1;
    private uint schemaVersion_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint SchemaVersion {
      get { return schemaVersion_; }
      set {
        schemaVersion_ = value;
      }
    }

    /// <summary>Field number for the "request_id" field.</summary>
    public const int RequestIdFieldNumber = 2;
    private string requestId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string RequestId {
      get { return requestId_; }
      set {
        requestId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "outcome" field.</summary>
    public const int OutcomeFieldNumber = 3;
    private uint outcome_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint Outcome {
      get { return outcome_; }
      set {
        outcome_ = value;
      }
    }

    /// <summary>Field number for the "reason" field.</summary>
    public const int ReasonFieldNumber = 4;
    private string reason_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Reason {
      get { return reason_; }
      set {
        reason_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "document" field.</summary>
    public const int DocumentFieldNumber = 5;
    private pb::ByteString document_ = pb::ByteString.Empty;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pb::ByteString Document {
      get { return document_; }
      set {
        document_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as QaResult);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(QaResult other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (SchemaVersion != other.SchemaVersion) return false;
      if (RequestId != other.RequestId) return false;
      if (Outcome != other.Outcome) return false;
      if (Reason != other.Reason) return false;
      if (Document != other.Document) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (SchemaVersion != 0) hash ^= SchemaVersion.GetHashCode();
      if (RequestId.Length != 0) hash ^= RequestId.GetHashCode();
      if (Outcome != 0) hash ^= Outcome.GetHashCode();
      if (Reason.Length != 0) hash ^= Reason.GetHashCode();
      if (Document.Length != 0) hash ^= Document.GetHashCode();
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
      if (SchemaVersion != 0) {
        output.WriteRawTag(8);
        output.WriteUInt32(SchemaVersion);
      }
      if (RequestId.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(RequestId);
      }
      if (Outcome != 0) {
        output.WriteRawTag(24);
        output.WriteUInt32(Outcome);
      }
      if (Reason.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(Reason);
      }
      if (Document.Length != 0) {
        output.WriteRawTag(42);
        output.WriteBytes(Document);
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
      if (SchemaVersion != 0) {
        output.WriteRawTag(8);
        output.WriteUInt32(SchemaVersion);
      }
      if (RequestId.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(RequestId);
      }
      if (Outcome != 0) {
        output.WriteRawTag(24);
        output.WriteUInt32(Outcome);
      }
      if (Reason.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(Reason);
      }
      if (Document.Length != 0) {
        output.WriteRawTag(42);
        output.WriteBytes(Document);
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
      if (SchemaVersion != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(SchemaVersion);
      }
      if (RequestId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(RequestId);
      }
      if (Outcome != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(Outcome);
      }
      if (Reason.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Reason);
      }
      if (Document.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeBytesSize(Document);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(QaResult other) {
      if (other == null) {
        return;
      }
      if (other.SchemaVersion != 0) {
        SchemaVersion = other.SchemaVersion;
      }
      if (other.RequestId.Length != 0) {
        RequestId = other.RequestId;
      }
      if (other.Outcome != 0) {
        Outcome = other.Outcome;
      }
      if (other.Reason.Length != 0) {
        Reason = other.Reason;
      }
      if (other.Document.Length != 0) {
        Document = other.Document;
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
            SchemaVersion = input.ReadUInt32();
            break;
          }
          case 18: {
            RequestId = input.ReadString();
            break;
          }
          case 24: {
            Outcome = input.ReadUInt32();
            break;
          }
          case 34: {
            Reason = input.ReadString();
            break;
          }
          case 42: {
            Document = input.ReadBytes();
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
            SchemaVersion = input.ReadUInt32();
            break;
          }
          case 18: {
            RequestId = input.ReadString();
            break;
          }
          case 24: {
            Outcome = input.ReadUInt32();
            break;
          }
          case 34: {
            Reason = input.ReadString();
            break;
          }
          case 42: {
            Document = input.ReadBytes();
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class QaJoinRequest : pb::IMessage<QaJoinRequest>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<QaJoinRequest> _parser = new pb::MessageParser<QaJoinRequest>(() => new QaJoinRequest());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<QaJoinRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[140]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public QaJoinRequest() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public QaJoinRequest(QaJoinRequest other) : this() {
      schemaVersion_ = other.schemaVersion_;
      executionId_ = other.executionId_;
      contractFingerprint_ = other.contractFingerprint_;
      dataVersion_ = other.dataVersion_;
      contentPolicy_ = other.contentPolicy_;
      hello_ = other.hello_ != null ? other.hello_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public QaJoinRequest Clone() {
      return new QaJoinRequest(this);
    }

    /// <summary>Field number for the "schema_version" field.</summary>
    public const int SchemaVersionFieldNumber = 1;
    private uint schemaVersion_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint SchemaVersion {
      get { return schemaVersion_; }
      set {
        schemaVersion_ = value;
      }
    }

    /// <summary>Field number for the "execution_id" field.</summary>
    public const int ExecutionIdFieldNumber = 2;
    private string executionId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ExecutionId {
      get { return executionId_; }
      set {
        executionId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "contract_fingerprint" field.</summary>
    public const int ContractFingerprintFieldNumber = 3;
    private string contractFingerprint_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ContractFingerprint {
      get { return contractFingerprint_; }
      set {
        contractFingerprint_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "data_version" field.</summary>
    public const int DataVersionFieldNumber = 4;
    private string dataVersion_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string DataVersion {
      get { return dataVersion_; }
      set {
        dataVersion_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "content_policy" field.</summary>
    public const int ContentPolicyFieldNumber = 5;
    private uint contentPolicy_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint ContentPolicy {
      get { return contentPolicy_; }
      set {
        contentPolicy_ = value;
      }
    }

    /// <summary>Field number for the "hello" field.</summary>
    public const int HelloFieldNumber = 6;
    private global::CallaDex.Network.Proto.ClientHello hello_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.ClientHello Hello {
      get { return hello_; }
      set {
        hello_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as QaJoinRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(QaJoinRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (SchemaVersion != other.SchemaVersion) return false;
      if (ExecutionId != other.ExecutionId) return false;
      if (ContractFingerprint != other.ContractFingerprint) return false;
      if (DataVersion != other.DataVersion) return false;
      if (ContentPolicy != other.ContentPolicy) return false;
      if (!object.Equals(Hello, other.Hello)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (SchemaVersion != 0) hash ^= SchemaVersion.GetHashCode();
      if (ExecutionId.Length != 0) hash ^= ExecutionId.GetHashCode();
      if (ContractFingerprint.Length != 0) hash ^= ContractFingerprint.GetHashCode();
      if (DataVersion.Length != 0) hash ^= DataVersion.GetHashCode();
      if (ContentPolicy != 0) hash ^= ContentPolicy.GetHashCode();
      if (hello_ != null) hash ^= Hello.GetHashCode();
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
      if (SchemaVersion != 0) {
        output.WriteRawTag(8);
        output.WriteUInt32(SchemaVersion);
      }
      if (ExecutionId.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(ExecutionId);
      }
      if (ContractFingerprint.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(ContractFingerprint);
      }
      if (DataVersion.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(DataVersion);
      }
      if (ContentPolicy != 0) {
        output.WriteRawTag(40);
        output.WriteUInt32(ContentPolicy);
      }
      if (hello_ != null) {
        output.WriteRawTag(50);
        output.WriteMessage(Hello);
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
      if (SchemaVersion != 0) {
        output.WriteRawTag(8);
        output.WriteUInt32(SchemaVersion);
      }
      if (ExecutionId.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(ExecutionId);
      }
      if (ContractFingerprint.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(ContractFingerprint);
      }
      if (DataVersion.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(DataVersion);
      }
      if (ContentPolicy != 0) {
        output.WriteRawTag(40);
        output.WriteUInt32(ContentPolicy);
      }
      if (hello_ != null) {
        output.WriteRawTag(50);
        output.WriteMessage(Hello);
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
      if (SchemaVersion != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(SchemaVersion);
      }
      if (ExecutionId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ExecutionId);
      }
      if (ContractFingerprint.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ContractFingerprint);
      }
      if (DataVersion.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(DataVersion);
      }
      if (ContentPolicy != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(ContentPolicy);
      }
      if (hello_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Hello);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(QaJoinRequest other) {
      if (other == null) {
        return;
      }
      if (other.SchemaVersion != 0) {
        SchemaVersion = other.SchemaVersion;
      }
      if (other.ExecutionId.Length != 0) {
        ExecutionId = other.ExecutionId;
      }
      if (other.ContractFingerprint.Length != 0) {
        ContractFingerprint = other.ContractFingerprint;
      }
      if (other.DataVersion.Length != 0) {
        DataVersion = other.DataVersion;
      }
      if (other.ContentPolicy != 0) {
        ContentPolicy = other.ContentPolicy;
      }
      if (other.hello_ != null) {
        if (hello_ == null) {
          Hello = new global::CallaDex.Network.Proto.ClientHello();
        }
        Hello.MergeFrom(other.Hello);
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
            SchemaVersion = input.ReadUInt32();
            break;
          }
          case 18: {
            ExecutionId = input.ReadString();
            break;
          }
          case 26: {
            ContractFingerprint = input.ReadString();
            break;
          }
          case 34: {
            DataVersion = input.ReadString();
            break;
          }
          case 40: {
            ContentPolicy = input.ReadUInt32();
            break;
          }
          case 50: {
            if (hello_ == null) {
              Hello = new global::CallaDex.Network.Proto.ClientHello();
            }
            input.ReadMessage(Hello);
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
            SchemaVersion = input.ReadUInt32();
            break;
          }
          case 18: {
            ExecutionId = input.ReadString();
            break;
          }
          case 26: {
            ContractFingerprint = input.ReadString();
            break;
          }
          case 34: {
            DataVersion = input.ReadString();
            break;
          }
          case 40: {
            ContentPolicy = input.ReadUInt32();
            break;
          }
          case 50: {
            if (hello_ == null) {
              Hello = new global::CallaDex.Network.Proto.ClientHello();
            }
            input.ReadMessage(Hello);
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class QaSessionState : pb::IMessage<QaSessionState>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<QaSessionState> _parser = new pb::MessageParser<QaSessionState>(() => new QaSessionState());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<QaSessionState> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[141]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public QaSessionState() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public QaSessionState(QaSessionState other) : this() {
      schemaVersion_ = other.schemaVersion_;
      requestId_ = other.requestId_;
      executionId_ = other.executionId_;
      phase_ = other.phase_;
      planFingerprint_ = other.planFingerprint_;
      settingsVersion_ = other.settingsVersion_;
      members_ = other.members_.Clone();
      context_ = other.context_ != null ? other.context_.Clone() : null;
      sceneGeneration_ = other.sceneGeneration_;
      stateFingerprint_ = other.stateFingerprint_;
      failureReason_ = other.failureReason_;
      seed_ = other.seed_;
      mode_ = other.mode_;
      stage_ = other.stage_;
      document_ = other.document_;
      stateTags_ = other.stateTags_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public QaSessionState Clone() {
      return new QaSessionState(this);
    }

    /// <summary>Field number for the "schema_version" field.</summary>
    public const int SchemaVersionFieldNumber = 1;
    private uint schemaVersion_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint SchemaVersion {
      get { return schemaVersion_; }
      set {
        schemaVersion_ = value;
      }
    }

    /// <summary>Field number for the "request_id" field.</summary>
    public const int RequestIdFieldNumber = 2;
    private string requestId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string RequestId {
      get { return requestId_; }
      set {
        requestId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "execution_id" field.</summary>
    public const int ExecutionIdFieldNumber = 3;
    private string executionId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ExecutionId {
      get { return executionId_; }
      set {
        executionId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "phase" field.</summary>
    public const int PhaseFieldNumber = 4;
    private uint phase_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint Phase {
      get { return phase_; }
      set {
        phase_ = value;
      }
    }

    /// <summary>Field number for the "plan_fingerprint" field.</summary>
    public const int PlanFingerprintFieldNumber = 5;
    private string planFingerprint_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string PlanFingerprint {
      get { return planFingerprint_; }
      set {
        planFingerprint_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "settings_version" field.</summary>
    public const int SettingsVersionFieldNumber = 6;
    private uint settingsVersion_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint SettingsVersion {
      get { return settingsVersion_; }
      set {
        settingsVersion_ = value;
      }
    }

    /// <summary>Field number for the "members" field.</summary>
    public const int MembersFieldNumber = 7;
    private static readonly pb::FieldCodec<ulong> _repeated_members_codec
        = pb::FieldCodec.ForUInt64(58);
    private readonly pbc::RepeatedField<ulong> members_ = new pbc::RepeatedField<ulong>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<ulong> Members {
      get { return members_; }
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

    /// <summary>Field number for the "scene_generation" field.</summary>
    public const int SceneGenerationFieldNumber = 9;
    private uint sceneGeneration_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint SceneGeneration {
      get { return sceneGeneration_; }
      set {
        sceneGeneration_ = value;
      }
    }

    /// <summary>Field number for the "state_fingerprint" field.</summary>
    public const int StateFingerprintFieldNumber = 10;
    private string stateFingerprint_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string StateFingerprint {
      get { return stateFingerprint_; }
      set {
        stateFingerprint_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "failure_reason" field.</summary>
    public const int FailureReasonFieldNumber = 11;
    private string failureReason_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string FailureReason {
      get { return failureReason_; }
      set {
        failureReason_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "seed" field.</summary>
    public const int SeedFieldNumber = 12;
    private string seed_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Seed {
      get { return seed_; }
      set {
        seed_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "mode" field.</summary>
    public const int ModeFieldNumber = 13;
    private string mode_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Mode {
      get { return mode_; }
      set {
        mode_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "stage" field.</summary>
    public const int StageFieldNumber = 14;
    private string stage_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Stage {
      get { return stage_; }
      set {
        stage_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "document" field.</summary>
    public const int DocumentFieldNumber = 15;
    private pb::ByteString document_ = pb::ByteString.Empty;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pb::ByteString Document {
      get { return document_; }
      set {
        document_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "state_tags" field.</summary>
    public const int StateTagsFieldNumber = 16;
    private static readonly pb::FieldCodec<uint> _repeated_stateTags_codec
        = pb::FieldCodec.ForUInt32(130);
    private readonly pbc::RepeatedField<uint> stateTags_ = new pbc::RepeatedField<uint>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<uint> StateTags {
      get { return stateTags_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as QaSessionState);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(QaSessionState other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (SchemaVersion != other.SchemaVersion) return false;
      if (RequestId != other.RequestId) return false;
      if (ExecutionId != other.ExecutionId) return false;
      if (Phase != other.Phase) return false;
      if (PlanFingerprint != other.PlanFingerprint) return false;
      if (SettingsVersion != other.SettingsVersion) return false;
      if(!members_.Equals(other.members_)) return false;
      if (!object.Equals(Context, other.Context)) return false;
      if (SceneGeneration != other.SceneGeneration) return false;
      if (StateFingerprint != other.StateFingerprint) return false;
      if (FailureReason != other.FailureReason) return false;
      if (Seed != other.Seed) return false;
      if (Mode != other.Mode) return false;
      if (Stage != other.Stage) return false;
      if (Document != other.Document) return false;
      if(!stateTags_.Equals(other.stateTags_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (SchemaVersion != 0) hash ^= SchemaVersion.GetHashCode();
      if (RequestId.Length != 0) hash ^= RequestId.GetHashCode();
      if (ExecutionId.Length != 0) hash ^= ExecutionId.GetHashCode();
      if (Phase != 0) hash ^= Phase.GetHashCode();
      if (PlanFingerprint.Length != 0) hash ^= PlanFingerprint.GetHashCode();
      if (SettingsVersion != 0) hash ^= SettingsVersion.GetHashCode();
      hash ^= members_.GetHashCode();
      if (context_ != null) hash ^= Context.GetHashCode();
      if (SceneGeneration != 0) hash ^= SceneGeneration.GetHashCode();
      if (StateFingerprint.Length != 0) hash ^= StateFingerprint.GetHashCode();
      if (FailureReason.Length != 0) hash ^= FailureReason.GetHashCode();
      if (Seed.Length != 0) hash ^= Seed.GetHashCode();
      if (Mode.Length != 0) hash ^= Mode.GetHashCode();
      if (Stage.Length != 0) hash ^= Stage.GetHashCode();
      if (Document.Length != 0) hash ^= Document.GetHashCode();
      hash ^= stateTags_.GetHashCode();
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
      if (SchemaVersion != 0) {
        output.WriteRawTag(8);
        output.WriteUInt32(SchemaVersion);
      }
      if (RequestId.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(RequestId);
      }
      if (ExecutionId.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(ExecutionId);
      }
      if (Phase != 0) {
        output.WriteRawTag(32);
        output.WriteUInt32(Phase);
      }
      if (PlanFingerprint.Length != 0) {
        output.WriteRawTag(42);
        output.WriteString(PlanFingerprint);
      }
      if (SettingsVersion != 0) {
        output.WriteRawTag(48);
        output.WriteUInt32(SettingsVersion);
      }
      members_.WriteTo(output, _repeated_members_codec);
      if (context_ != null) {
        output.WriteRawTag(66);
        output.WriteMessage(Context);
      }
      if (SceneGeneration != 0) {
        output.WriteRawTag(72);
        output.WriteUInt32(SceneGeneration);
      }
      if (StateFingerprint.Length != 0) {
        output.WriteRawTag(82);
        output.WriteString(StateFingerprint);
      }
      if (FailureReason.Length != 0) {
        output.WriteRawTag(90);
        output.WriteString(FailureReason);
      }
      if (Seed.Length != 0) {
        output.WriteRawTag(98);
        output.WriteString(Seed);
      }
      if (Mode.Length != 0) {
        output.WriteRawTag(106);
        output.WriteString(Mode);
      }
      if (Stage.Length != 0) {
        output.WriteRawTag(114);
        output.WriteString(Stage);
      }
      if (Document.Length != 0) {
        output.WriteRawTag(122);
        output.WriteBytes(Document);
      }
      stateTags_.WriteTo(output, _repeated_stateTags_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (SchemaVersion != 0) {
        output.WriteRawTag(8);
        output.WriteUInt32(SchemaVersion);
      }
      if (RequestId.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(RequestId);
      }
      if (ExecutionId.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(ExecutionId);
      }
      if (Phase != 0) {
        output.WriteRawTag(32);
        output.WriteUInt32(Phase);
      }
      if (PlanFingerprint.Length != 0) {
        output.WriteRawTag(42);
        output.WriteString(PlanFingerprint);
      }
      if (SettingsVersion != 0) {
        output.WriteRawTag(48);
        output.WriteUInt32(SettingsVersion);
      }
      members_.WriteTo(ref output, _repeated_members_codec);
      if (context_ != null) {
        output.WriteRawTag(66);
        output.WriteMessage(Context);
      }
      if (SceneGeneration != 0) {
        output.WriteRawTag(72);
        output.WriteUInt32(SceneGeneration);
      }
      if (StateFingerprint.Length != 0) {
        output.WriteRawTag(82);
        output.WriteString(StateFingerprint);
      }
      if (FailureReason.Length != 0) {
        output.WriteRawTag(90);
        output.WriteString(FailureReason);
      }
      if (Seed.Length != 0) {
        output.WriteRawTag(98);
        output.WriteString(Seed);
      }
      if (Mode.Length != 0) {
        output.WriteRawTag(106);
        output.WriteString(Mode);
      }
      if (Stage.Length != 0) {
        output.WriteRawTag(114);
        output.WriteString(Stage);
      }
      if (Document.Length != 0) {
        output.WriteRawTag(122);
        output.WriteBytes(Document);
      }
      stateTags_.WriteTo(ref output, _repeated_stateTags_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }
    #endif

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (SchemaVersion != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(SchemaVersion);
      }
      if (RequestId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(RequestId);
      }
      if (ExecutionId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ExecutionId);
      }
      if (Phase != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(Phase);
      }
      if (PlanFingerprint.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(PlanFingerprint);
      }
      if (SettingsVersion != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(SettingsVersion);
      }
      size += members_.CalculateSize(_repeated_members_codec);
      if (context_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Context);
      }
      if (SceneGeneration != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(SceneGeneration);
      }
      if (StateFingerprint.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(StateFingerprint);
      }
      if (FailureReason.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(FailureReason);
      }
      if (Seed.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Seed);
      }
      if (Mode.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Mode);
      }
      if (Stage.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Stage);
      }
      if (Document.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeBytesSize(Document);
      }
      size += stateTags_.CalculateSize(_repeated_stateTags_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(QaSessionState other) {
      if (other == null) {
        return;
      }
      if (other.SchemaVersion != 0) {
        SchemaVersion = other.SchemaVersion;
      }
      if (other.RequestId.Length != 0) {
        RequestId = other.RequestId;
      }
      if (other.ExecutionId.Length != 0) {
        ExecutionId = other.ExecutionId;
      }
      if (other.Phase != 0) {
        Phase = other.Phase;
      }
      if (other.PlanFingerprint.Length != 0) {
        PlanFingerprint = other.PlanFingerprint;
      }
      if (other.SettingsVersion != 0) {
        SettingsVersion = other.SettingsVersion;
      }
      members_.Add(other.members_);
      if (other.context_ != null) {
        if (context_ == null) {
          Context = new global::CallaDex.Network.Proto.AdvanceContext();
        }
        Context.MergeFrom(other.Context);
      }
      if (other.SceneGeneration != 0) {
        SceneGeneration = other.SceneGeneration;
      }
      if (other.StateFingerprint.Length != 0) {
        StateFingerprint = other.StateFingerprint;
      }
      if (other.FailureReason.Length != 0) {
        FailureReason = other.FailureReason;
      }
      if (other.Seed.Length != 0) {
        Seed = other.Seed;
      }
      if (other.Mode.Length != 0) {
        Mode = other.Mode;
      }
      if (other.Stage.Length != 0) {
        Stage = other.Stage;
      }
      if (other.Document.Length != 0) {
        Document = other.Document;
      }
      stateTags_.Add(other.stateTags_);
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
            SchemaVersion = input.ReadUInt32();
            break;
          }
          case 18: {
            RequestId = input.ReadString();
            break;
          }
          case 26: {
            ExecutionId = input.ReadString();
            break;
          }
          case 32: {
            Phase = input.ReadUInt32();
            break;
          }
          case 42: {
            PlanFingerprint = input.ReadString();
            break;
          }
          case 48: {
            SettingsVersion = input.ReadUInt32();
            break;
          }
          case 58:
          case 56: {
            members_.AddEntriesFrom(input, _repeated_members_codec);
            break;
          }
          case 66: {
            if (context_ == null) {
              Context = new global::CallaDex.Network.Proto.AdvanceContext();
            }
            input.ReadMessage(Context);
            break;
          }
          case 72: {
            SceneGeneration = input.ReadUInt32();
            break;
          }
          case 82: {
            StateFingerprint = input.ReadString();
            break;
          }
          case 90: {
            FailureReason = input.ReadString();
            break;
          }
          case 98: {
            Seed = input.ReadString();
            break;
          }
          case 106: {
            Mode = input.ReadString();
            break;
          }
          case 114: {
            Stage = input.ReadString();
            break;
          }
          case 122: {
            Document = input.ReadBytes();
            break;
          }
          case 130:
          case 128: {
            stateTags_.AddEntriesFrom(input, _repeated_stateTags_codec);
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
            SchemaVersion = input.ReadUInt32();
            break;
          }
          case 18: {
            RequestId = input.ReadString();
            break;
          }
          case 26: {
            ExecutionId = input.ReadString();
            break;
          }
          case 32: {
            Phase = input.ReadUInt32();
            break;
          }
          case 42: {
            PlanFingerprint = input.ReadString();
            break;
          }
          case 48: {
            SettingsVersion = input.ReadUInt32();
            break;
          }
          case 58:
          case 56: {
            members_.AddEntriesFrom(ref input, _repeated_members_codec);
            break;
          }
          case 66: {
            if (context_ == null) {
              Context = new global::CallaDex.Network.Proto.AdvanceContext();
            }
            input.ReadMessage(Context);
            break;
          }
          case 72: {
            SceneGeneration = input.ReadUInt32();
            break;
          }
          case 82: {
            StateFingerprint = input.ReadString();
            break;
          }
          case 90: {
            FailureReason = input.ReadString();
            break;
          }
          case 98: {
            Seed = input.ReadString();
            break;
          }
          case 106: {
            Mode = input.ReadString();
            break;
          }
          case 114: {
            Stage = input.ReadString();
            break;
          }
          case 122: {
            Document = input.ReadBytes();
            break;
          }
          case 130:
          case 128: {
            stateTags_.AddEntriesFrom(ref input, _repeated_stateTags_codec);
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class QaReady : pb::IMessage<QaReady>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<QaReady> _parser = new pb::MessageParser<QaReady>(() => new QaReady());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<QaReady> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[142]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public QaReady() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public QaReady(QaReady other) : this() {
      observed_ = other.observed_ != null ? other.observed_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public QaReady Clone() {
      return new QaReady(this);
    }

    /// <summary>Field number for the "observed" field.</summary>
    public const int ObservedFieldNumber = 1;
    private global::CallaDex.Network.Proto.QaSessionState observed_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.QaSessionState Observed {
      get { return observed_; }
      set {
        observed_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as QaReady);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(QaReady other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (!object.Equals(Observed, other.Observed)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (observed_ != null) hash ^= Observed.GetHashCode();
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
      if (observed_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(Observed);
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
      if (observed_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(Observed);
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
      if (observed_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Observed);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(QaReady other) {
      if (other == null) {
        return;
      }
      if (other.observed_ != null) {
        if (observed_ == null) {
          Observed = new global::CallaDex.Network.Proto.QaSessionState();
        }
        Observed.MergeFrom(other.Observed);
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
            if (observed_ == null) {
              Observed = new global::CallaDex.Network.Proto.QaSessionState();
            }
            input.ReadMessage(Observed);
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
            if (observed_ == null) {
              Observed = new global::CallaDex.Network.Proto.QaSessionState();
            }
            input.ReadMessage(Observed);
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class QaClockFrame : pb::IMessage<QaClockFrame>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<QaClockFrame> _parser = new pb::MessageParser<QaClockFrame>(() => new QaClockFrame());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<QaClockFrame> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[143]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public QaClockFrame() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public QaClockFrame(QaClockFrame other) : this() {
      document_ = other.document_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public QaClockFrame Clone() {
      return new QaClockFrame(this);
    }

    /// <summary>Field number for the "document" field.</summary>
    public const int DocumentFieldNumber = 1;
    private pb::ByteString document_ = pb::ByteString.Empty;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pb::ByteString Document {
      get { return document_; }
      set {
        document_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as QaClockFrame);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(QaClockFrame other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Document != other.Document) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (Document.Length != 0) hash ^= Document.GetHashCode();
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
      if (Document.Length != 0) {
        output.WriteRawTag(10);
        output.WriteBytes(Document);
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
      if (Document.Length != 0) {
        output.WriteRawTag(10);
        output.WriteBytes(Document);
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
      if (Document.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeBytesSize(Document);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(QaClockFrame other) {
      if (other == null) {
        return;
      }
      if (other.Document.Length != 0) {
        Document = other.Document;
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
            Document = input.ReadBytes();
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
            Document = input.ReadBytes();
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

#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace CallaDex.Network.Proto {

#region Messages
/// <summary>
/// Voice 信令
/// </summary>
[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
[global::System.Runtime.CompilerServices.CompilerGenerated]
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
public sealed class VoiceSignalRequest : pb::IMessage<VoiceSignalRequest>
    , pb::IBufferMessage
{
  private static readonly pb::MessageParser<VoiceSignalRequest> _parser = new pb::MessageParser<VoiceSignalRequest>(() => new VoiceSignalRequest());
  private pb::UnknownFieldSet _unknownFields;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public static pb::MessageParser<VoiceSignalRequest> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public static pbr::MessageDescriptor Descriptor {
    get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[90]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public VoiceSignalRequest() {
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public VoiceSignalRequest(VoiceSignalRequest other) : this() {
    targetClientId_ = other.targetClientId_;
    kind_ = other.kind_;
    sdp_ = other.sdp_;
    candidate_ = other.candidate_;
    sdpMid_ = other.sdpMid_;
    sdpMlineIndex_ = other.sdpMlineIndex_;
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public VoiceSignalRequest Clone() {
    return new VoiceSignalRequest(this);
  }

  /// <summary>Field number for the "target_client_id" field.</summary>
  public const int TargetClientIdFieldNumber = 1;
  private ulong targetClientId_;
  /// <summary>
  /// 0 表示广播（去掉自己）
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public ulong TargetClientId {
    get { return targetClientId_; }
    set {
      targetClientId_ = value;
    }
  }

  /// <summary>Field number for the "kind" field.</summary>
  public const int KindFieldNumber = 2;
  private global::CallaDex.Network.Proto.VoiceSignalKind kind_ = 0;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public global::CallaDex.Network.Proto.VoiceSignalKind Kind {
    get { return kind_; }
    set {
      kind_ = value;
    }
  }

  /// <summary>Field number for the "sdp" field.</summary>
  public const int SdpFieldNumber = 3;
  private string sdp_ = "";
  /// <summary>
  /// Offer / Answer: SDP 文本
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public string Sdp {
    get { return sdp_; }
    set {
      sdp_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "candidate" field.</summary>
  public const int CandidateFieldNumber = 4;
  private string candidate_ = "";
  /// <summary>
  /// Candidate: ICE candidate 文本
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public string Candidate {
    get { return candidate_; }
    set {
      candidate_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "sdp_mid" field.</summary>
  public const int SdpMidFieldNumber = 5;
  private string sdpMid_ = "";
  /// <summary>
  /// Candidate: mid（媒体流标识）
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public string SdpMid {
    get { return sdpMid_; }
    set {
      sdpMid_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "sdp_mline_index" field.</summary>
  public const int SdpMlineIndexFieldNumber = 6;
  private int sdpMlineIndex_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public int SdpMlineIndex {
    get { return sdpMlineIndex_; }
    set {
      sdpMlineIndex_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public override bool Equals(object other) {
    return Equals(other as VoiceSignalRequest);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public bool Equals(VoiceSignalRequest other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    if (TargetClientId != other.TargetClientId) return false;
    if (Kind != other.Kind) return false;
    if (Sdp != other.Sdp) return false;
    if (Candidate != other.Candidate) return false;
    if (SdpMid != other.SdpMid) return false;
    if (SdpMlineIndex != other.SdpMlineIndex) return false;
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public override int GetHashCode() {
    int hash = 1;
    if (TargetClientId != 0UL) hash ^= TargetClientId.GetHashCode();
    if (Kind != 0) hash ^= Kind.GetHashCode();
    if (Sdp.Length != 0) hash ^= Sdp.GetHashCode();
    if (Candidate.Length != 0) hash ^= Candidate.GetHashCode();
    if (SdpMid.Length != 0) hash ^= SdpMid.GetHashCode();
    if (SdpMlineIndex != 0) hash ^= SdpMlineIndex.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public override string ToString() {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public void WriteTo(pb::CodedOutputStream output) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    output.WriteRawMessage(this);
  #else
    if (TargetClientId != 0UL) {
      output.WriteRawTag(8);
      output.WriteUInt64(TargetClientId);
    }
    if (Kind != 0) {
      output.WriteRawTag(16);
      output.WriteEnum((int) Kind);
    }
    if (Sdp.Length != 0) {
      output.WriteRawTag(26);
      output.WriteString(Sdp);
    }
    if (Candidate.Length != 0) {
      output.WriteRawTag(34);
      output.WriteString(Candidate);
    }
    if (SdpMid.Length != 0) {
      output.WriteRawTag(42);
      output.WriteString(SdpMid);
    }
    if (SdpMlineIndex != 0) {
      output.WriteRawTag(48);
      output.WriteInt32(SdpMlineIndex);
    }
    if (_unknownFields != null) {
      _unknownFields.WriteTo(output);
    }
  #endif
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  [global::System.Security.SecuritySafeCritical]
  void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
    if (TargetClientId != 0UL) {
      output.WriteRawTag(8);
      output.WriteUInt64(TargetClientId);
    }
    if (Kind != 0) {
      output.WriteRawTag(16);
      output.WriteEnum((int) Kind);
    }
    if (Sdp.Length != 0) {
      output.WriteRawTag(26);
      output.WriteString(Sdp);
    }
    if (Candidate.Length != 0) {
      output.WriteRawTag(34);
      output.WriteString(Candidate);
    }
    if (SdpMid.Length != 0) {
      output.WriteRawTag(42);
      output.WriteString(SdpMid);
    }
    if (SdpMlineIndex != 0) {
      output.WriteRawTag(48);
      output.WriteInt32(SdpMlineIndex);
    }
    if (_unknownFields != null) {
      _unknownFields.WriteTo(ref output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public int CalculateSize() {
    int size = 0;
    if (TargetClientId != 0UL) {
      size += 1 + pb::CodedOutputStream.ComputeUInt64Size(TargetClientId);
    }
    if (Kind != 0) {
      size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Kind);
    }
    if (Sdp.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(Sdp);
    }
    if (Candidate.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(Candidate);
    }
    if (SdpMid.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(SdpMid);
    }
    if (SdpMlineIndex != 0) {
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(SdpMlineIndex);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public void MergeFrom(VoiceSignalRequest other) {
    if (other == null) {
      return;
    }
    if (other.TargetClientId != 0UL) {
      TargetClientId = other.TargetClientId;
    }
    if (other.Kind != 0) {
      Kind = other.Kind;
    }
    if (other.Sdp.Length != 0) {
      Sdp = other.Sdp;
    }
    if (other.Candidate.Length != 0) {
      Candidate = other.Candidate;
    }
    if (other.SdpMid.Length != 0) {
      SdpMid = other.SdpMid;
    }
    if (other.SdpMlineIndex != 0) {
      SdpMlineIndex = other.SdpMlineIndex;
    }
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public void MergeFrom(pb::CodedInputStream input) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    input.ReadRawMessage(this);
  #else
    uint tag;
    while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            TargetClientId = input.ReadUInt64();
            break;
          }
          case 16: {
            Kind = (global::CallaDex.Network.Proto.VoiceSignalKind) input.ReadEnum();
            break;
          }
          case 26: {
            Sdp = input.ReadString();
            break;
          }
          case 34: {
            Candidate = input.ReadString();
            break;
          }
          case 42: {
            SdpMid = input.ReadString();
            break;
          }
          case 48: {
            SdpMlineIndex = input.ReadInt32();
            break;
          }
      }
    }
  #endif
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  [global::System.Security.SecuritySafeCritical]
  void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
    uint tag;
    while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            TargetClientId = input.ReadUInt64();
            break;
          }
          case 16: {
            Kind = (global::CallaDex.Network.Proto.VoiceSignalKind) input.ReadEnum();
            break;
          }
          case 26: {
            Sdp = input.ReadString();
            break;
          }
          case 34: {
            Candidate = input.ReadString();
            break;
          }
          case 42: {
            SdpMid = input.ReadString();
            break;
          }
          case 48: {
            SdpMlineIndex = input.ReadInt32();
            break;
          }
        }
    }
  }
}

/// <summary>
/// Voice 信令广播消息（服务器发往所有客户端）
/// </summary>
[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
[global::System.Runtime.CompilerServices.CompilerGenerated]
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
public sealed class VoiceSignalMessage : pb::IMessage<VoiceSignalMessage>
    , pb::IBufferMessage
{
  private static readonly pb::MessageParser<VoiceSignalMessage> _parser = new pb::MessageParser<VoiceSignalMessage>(() => new VoiceSignalMessage());
  private pb::UnknownFieldSet _unknownFields;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public static pb::MessageParser<VoiceSignalMessage> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public static pbr::MessageDescriptor Descriptor {
    get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[91]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public VoiceSignalMessage() {
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public VoiceSignalMessage(VoiceSignalMessage other) : this() {
    fromClientId_ = other.fromClientId_;
    kind_ = other.kind_;
    sdp_ = other.sdp_;
    candidate_ = other.candidate_;
    sdpMid_ = other.sdpMid_;
    sdpMlineIndex_ = other.sdpMlineIndex_;
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public VoiceSignalMessage Clone() {
    return new VoiceSignalMessage(this);
  }

  /// <summary>Field number for the "from_client_id" field.</summary>
  public const int FromClientIdFieldNumber = 1;
  private ulong fromClientId_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public ulong FromClientId {
    get { return fromClientId_; }
    set {
      fromClientId_ = value;
    }
  }

  /// <summary>Field number for the "kind" field.</summary>
  public const int KindFieldNumber = 2;
  private global::CallaDex.Network.Proto.VoiceSignalKind kind_ = 0;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public global::CallaDex.Network.Proto.VoiceSignalKind Kind {
    get { return kind_; }
    set {
      kind_ = value;
    }
  }

  /// <summary>Field number for the "sdp" field.</summary>
  public const int SdpFieldNumber = 3;
  private string sdp_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public string Sdp {
    get { return sdp_; }
    set {
      sdp_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "candidate" field.</summary>
  public const int CandidateFieldNumber = 4;
  private string candidate_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public string Candidate {
    get { return candidate_; }
    set {
      candidate_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "sdp_mid" field.</summary>
  public const int SdpMidFieldNumber = 5;
  private string sdpMid_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public string SdpMid {
    get { return sdpMid_; }
    set {
      sdpMid_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "sdp_mline_index" field.</summary>
  public const int SdpMlineIndexFieldNumber = 6;
  private int sdpMlineIndex_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public int SdpMlineIndex {
    get { return sdpMlineIndex_; }
    set {
      sdpMlineIndex_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public override bool Equals(object other) {
    return Equals(other as VoiceSignalMessage);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public bool Equals(VoiceSignalMessage other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    if (FromClientId != other.FromClientId) return false;
    if (Kind != other.Kind) return false;
    if (Sdp != other.Sdp) return false;
    if (Candidate != other.Candidate) return false;
    if (SdpMid != other.SdpMid) return false;
    if (SdpMlineIndex != other.SdpMlineIndex) return false;
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public override int GetHashCode() {
    int hash = 1;
    if (FromClientId != 0UL) hash ^= FromClientId.GetHashCode();
    if (Kind != 0) hash ^= Kind.GetHashCode();
    if (Sdp.Length != 0) hash ^= Sdp.GetHashCode();
    if (Candidate.Length != 0) hash ^= Candidate.GetHashCode();
    if (SdpMid.Length != 0) hash ^= SdpMid.GetHashCode();
    if (SdpMlineIndex != 0) hash ^= SdpMlineIndex.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public override string ToString() {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public void WriteTo(pb::CodedOutputStream output) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    output.WriteRawMessage(this);
  #else
    if (FromClientId != 0UL) {
      output.WriteRawTag(8);
      output.WriteUInt64(FromClientId);
    }
    if (Kind != 0) {
      output.WriteRawTag(16);
      output.WriteEnum((int) Kind);
    }
    if (Sdp.Length != 0) {
      output.WriteRawTag(26);
      output.WriteString(Sdp);
    }
    if (Candidate.Length != 0) {
      output.WriteRawTag(34);
      output.WriteString(Candidate);
    }
    if (SdpMid.Length != 0) {
      output.WriteRawTag(42);
      output.WriteString(SdpMid);
    }
    if (SdpMlineIndex != 0) {
      output.WriteRawTag(48);
      output.WriteInt32(SdpMlineIndex);
    }
    if (_unknownFields != null) {
      _unknownFields.WriteTo(output);
    }
  #endif
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  [global::System.Security.SecuritySafeCritical]
  void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
    if (FromClientId != 0UL) {
      output.WriteRawTag(8);
      output.WriteUInt64(FromClientId);
    }
    if (Kind != 0) {
      output.WriteRawTag(16);
      output.WriteEnum((int) Kind);
    }
    if (Sdp.Length != 0) {
      output.WriteRawTag(26);
      output.WriteString(Sdp);
    }
    if (Candidate.Length != 0) {
      output.WriteRawTag(34);
      output.WriteString(Candidate);
    }
    if (SdpMid.Length != 0) {
      output.WriteRawTag(42);
      output.WriteString(SdpMid);
    }
    if (SdpMlineIndex != 0) {
      output.WriteRawTag(48);
      output.WriteInt32(SdpMlineIndex);
    }
    if (_unknownFields != null) {
      _unknownFields.WriteTo(ref output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public int CalculateSize() {
    int size = 0;
    if (FromClientId != 0UL) {
      size += 1 + pb::CodedOutputStream.ComputeUInt64Size(FromClientId);
    }
    if (Kind != 0) {
      size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Kind);
    }
    if (Sdp.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(Sdp);
    }
    if (Candidate.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(Candidate);
    }
    if (SdpMid.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(SdpMid);
    }
    if (SdpMlineIndex != 0) {
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(SdpMlineIndex);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public void MergeFrom(VoiceSignalMessage other) {
    if (other == null) {
      return;
    }
    if (other.FromClientId != 0UL) {
      FromClientId = other.FromClientId;
    }
    if (other.Kind != 0) {
      Kind = other.Kind;
    }
    if (other.Sdp.Length != 0) {
      Sdp = other.Sdp;
    }
    if (other.Candidate.Length != 0) {
      Candidate = other.Candidate;
    }
    if (other.SdpMid.Length != 0) {
      SdpMid = other.SdpMid;
    }
    if (other.SdpMlineIndex != 0) {
      SdpMlineIndex = other.SdpMlineIndex;
    }
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public void MergeFrom(pb::CodedInputStream input) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    input.ReadRawMessage(this);
  #else
    uint tag;
    while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            FromClientId = input.ReadUInt64();
            break;
          }
          case 16: {
            Kind = (global::CallaDex.Network.Proto.VoiceSignalKind) input.ReadEnum();
            break;
          }
          case 26: {
            Sdp = input.ReadString();
            break;
          }
          case 34: {
            Candidate = input.ReadString();
            break;
          }
          case 42: {
            SdpMid = input.ReadString();
            break;
          }
          case 48: {
            SdpMlineIndex = input.ReadInt32();
            break;
          }
      }
    }
  #endif
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  [global::System.Security.SecuritySafeCritical]
  void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
    uint tag;
    while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            FromClientId = input.ReadUInt64();
            break;
          }
          case 16: {
            Kind = (global::CallaDex.Network.Proto.VoiceSignalKind) input.ReadEnum();
            break;
          }
          case 26: {
            Sdp = input.ReadString();
            break;
          }
          case 34: {
            Candidate = input.ReadString();
            break;
          }
          case 42: {
            SdpMid = input.ReadString();
            break;
          }
          case 48: {
            SdpMlineIndex = input.ReadInt32();
            break;
          }
        }
    }
  }
}

#endregion

}

#pragma warning restore 1591
#endregion

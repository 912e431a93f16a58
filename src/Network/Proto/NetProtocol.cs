/*
 * Defines four message types (ExecutionPlayed, RevivalState, CorpseCarry and PlaceBody) that
 * convert to and from the protobuf binary wire format through Google.Protobuf. Each type keeps its
 * scalar fields in private backing fields. InternalWriteTo writes only the fields that differ from
 * their default, CalculateSize counts bytes with the same rules, and InternalMergeFrom reads
 * fields back by switching on each wire tag. Tags a type does not recognise are kept in an
 * UnknownFieldSet, so they survive a parse-and-write round trip. The public WriteTo and
 * MergeFrom(CodedInputStream) hand off to the library, which calls back into the explicit
 * IBufferMessage methods.
 */
using System;
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
namespace CallaDex.Network.Proto {
  #region Messages
  /// <summary>
  /// Carries an int32 Seat as field 1 and a uint64 ClientId as field 2. A field left at 0 is not
  /// written, so on the wire a zero cannot be told apart from an absent field.
  /// </summary>
  public sealed class ExecutionPlayed : pb::IMessage<ExecutionPlayed>, pb::IBufferMessage {
    /// <summary>
    /// Shared by all callers of Parser. The factory lambda gives every parse a fresh instance, so
    /// parsed messages never share field state.
    /// </summary>
    private static readonly pb::MessageParser<ExecutionPlayed> _parser = new pb::MessageParser<ExecutionPlayed>(() => new ExecutionPlayed());
    /// <summary>
    /// Stays null until a field with an unrecognised tag is read. The code below checks for null
    /// before calling instance methods on it, or passes it to static helpers.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pb::MessageParser<ExecutionPlayed> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // The index must match this message's position in the DravivanReflection descriptor.
      // Inserting or removing an earlier message type shifts it, and then Descriptor, ToString and
      // JSON would describe the wrong type.
      get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[74]; }
    }

    /// <summary>
    /// The explicit interface property forwards to the static Descriptor, so code holding only an
    /// IMessage reference gets the same descriptor.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public ExecutionPlayed() {
    }

    /// <summary>
    /// The two value fields are copied directly. Unknown fields get their own copy through
    /// UnknownFieldSet.Clone, so changing the clone's unknown fields leaves the source untouched.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public ExecutionPlayed(ExecutionPlayed other) : this() {
      seat_ = other.seat_;
      clientId_ = other.clientId_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public ExecutionPlayed Clone() {
      return new ExecutionPlayed(this);
    }

    /// <summary>
    /// A field number sets its tag as (number &lt;&lt; 3) | wire type. For field 1 as a varint that
    /// is (1 &lt;&lt; 3) | 0 = 8, the value used by the writer and the parsing switch below.
    /// </summary>
    public const int SeatFieldNumber = 1;
    private int seat_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int Seat {
      get { return seat_; }
      set {
        seat_ = value;
      }
    }

    /// <summary>
    /// Field 2 as a varint gives tag (2 &lt;&lt; 3) | 0 = 16. Changing this number without changing
    /// both uses of 16 would break reading and writing.
    /// </summary>
    public const int ClientIdFieldNumber = 2;
    private ulong clientId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public ulong ClientId {
      get { return clientId_; }
      set {
        clientId_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override bool Equals(object other) {
      // The `as` cast turns any argument that is not an ExecutionPlayed into null, which the typed
      // overload reports as unequal.
      return Equals(other as ExecutionPlayed);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool Equals(ExecutionPlayed other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      // The same instance short-circuits to true before any field is compared.
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Seat != other.Seat) return false;
      if (ClientId != other.ClientId) return false;
      // The static object.Equals treats two null sets as equal. A message holding unknown fields
      // is never equal to one without them, even when Seat and ClientId match.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override int GetHashCode() {
      // The hash starts at 1 and XORs in each non-zero field, so a default instance hashes to 1.
      // For example, Seat = 3 and ClientId = 0 gives 1 ^ 3 = 2.
      int hash = 1;
      if (Seat != 0) hash ^= Seat.GetHashCode();
      if (ClientId != 0UL) hash ^= ClientId.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override string ToString() {
      // Produces JSON text for debugging by walking the descriptor, which is why the descriptor
      // index has to point at this type.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // The library wraps the stream in a WriteContext and calls InternalWriteTo below. The field
      // logic therefore lives in one place for both stream and buffer output.
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // A Seat of 0 is skipped. A reader that finds no field 1 leaves Seat at 0, so the value
      // still reads back the same.
      if (Seat != 0) {
        // Tag 8 fits in one byte and is written as 0x08, followed by the varint value.
        output.WriteRawTag(8);
        output.WriteInt32(Seat);
      }
      if (ClientId != 0UL) {
        output.WriteRawTag(16);
        output.WriteUInt64(ClientId);
      }
      // Unknown fields go after the known ones. Re-serializing a message parsed from input that
      // had extra fields keeps those fields.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int CalculateSize() {
      // Must mirror InternalWriteTo branch for branch. If a field is added to one and not the
      // other, the computed size no longer matches the bytes written.
      int size = 0;
      if (Seat != 0) {
        // The tag costs 1 byte, because any field number below 16 fits with its wire type in one
        // varint byte. Seat = 5 gives 1 + 1 = 2 bytes, Seat = 300 gives 1 + 2 = 3, and a negative
        // Seat is sign-extended to 10 varint bytes, giving 11.
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Seat);
      }
      if (ClientId != 0UL) {
        // ClientId uses 7 bits per varint byte. A value of 127 takes 1 byte and 128 takes 2, so
        // field 2 costs 2 or 3 bytes at those values.
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(ClientId);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(ExecutionPlayed other) {
      // A null source is ignored rather than raising an exception.
      if (other == null) {
        return;
      }
      // Only non-zero source values are copied, so a merge can never reset a field to 0. With
      // this.Seat = 4, merging other.Seat = 0 keeps 4, while other.Seat = 7 gives 7.
      if (other.Seat != 0) {
        Seat = other.Seat;
      }
      if (other.ClientId != 0UL) {
        ClientId = other.ClientId;
      }
      // Both unknown-field sets are combined into this message's set, so unknown data from either
      // side is kept.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // The library builds a ParseContext and calls InternalMergeFrom. Parsing into an existing
      // instance overwrites only the fields present in the input.
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input or at the current message's length limit, which
      // ends the loop.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            // Every tag not matched below lands here and is stored instead of rejected. That
            // includes a known field number sent with another wire type, such as tag 10 (field 1,
            // length-delimited).
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            // If a tag appears more than once, each read overwrites the last, so the final
            // occurrence wins.
            Seat = input.ReadInt32();
            break;
          }
          case 16: {
            ClientId = input.ReadUInt64();
            break;
          }
        }
      }
    }
  }

  /// <summary>
  /// Holds four fields: Seat (int32, field 1), ClientId (uint64, field 2), Phase (int32, field 3)
  /// and EndServerTime (double, field 4). The double uses the fixed 64-bit wire type instead of a
  /// varint.
  /// </summary>
  public sealed class RevivalState : pb::IMessage<RevivalState>, pb::IBufferMessage {
    private static readonly pb::MessageParser<RevivalState> _parser = new pb::MessageParser<RevivalState>(() => new RevivalState());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pb::MessageParser<RevivalState> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // The index must match this message's position in the DravivanReflection descriptor.
      get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[75]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public RevivalState() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public RevivalState(RevivalState other) : this() {
      seat_ = other.seat_;
      clientId_ = other.clientId_;
      phase_ = other.phase_;
      endServerTime_ = other.endServerTime_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public RevivalState Clone() {
      return new RevivalState(this);
    }

    public const int SeatFieldNumber = 1;
    private int seat_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int Seat {
      get { return seat_; }
      set {
        seat_ = value;
      }
    }

    public const int ClientIdFieldNumber = 2;
    private ulong clientId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public ulong ClientId {
      get { return clientId_; }
      set {
        clientId_ = value;
      }
    }

    /// <summary>
    /// Phase as a varint at field 3 gives tag (3 &lt;&lt; 3) | 0 = 24.
    /// </summary>
    public const int PhaseFieldNumber = 3;
    private int phase_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int Phase {
      get { return phase_; }
      set {
        phase_ = value;
      }
    }

    /// <summary>
    /// A double uses wire type 1 (fixed 64-bit), so its tag is (4 &lt;&lt; 3) | 1 = 33, and the
    /// value always takes 8 bytes whatever it is.
    /// </summary>
    public const int EndServerTimeFieldNumber = 4;
    private double endServerTime_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public double EndServerTime {
      get { return endServerTime_; }
      set {
        endServerTime_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as RevivalState);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool Equals(RevivalState other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Seat != other.Seat) return false;
      if (ClientId != other.ClientId) return false;
      if (Phase != other.Phase) return false;
      // The bitwise comparer counts NaN equal to a NaN with the same bits, and treats 0.0 and -0.0
      // as different even though == calls them equal.
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(EndServerTime, other.EndServerTime)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override int GetHashCode() {
      // Equal values in two fields cancel under XOR. Seat = 5 with Phase = 5 contributes 5 ^ 5 = 0
      // and hashes like both being zero, but Equals still tells them apart.
      int hash = 1;
      if (Seat != 0) hash ^= Seat.GetHashCode();
      if (ClientId != 0UL) hash ^= ClientId.GetHashCode();
      if (Phase != 0) hash ^= Phase.GetHashCode();
      // -0.0 compares equal to 0D, so it is skipped and hashes the same as 0.0, while Equals still
      // sees the two as different.
      if (EndServerTime != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(EndServerTime);
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (Seat != 0) {
        output.WriteRawTag(8);
        output.WriteInt32(Seat);
      }
      if (ClientId != 0UL) {
        output.WriteRawTag(16);
        output.WriteUInt64(ClientId);
      }
      if (Phase != 0) {
        output.WriteRawTag(24);
        output.WriteInt32(Phase);
      }
      // -0.0 also passes as equal to 0D and is not written, so a reader gets +0.0 back. NaN is not
      // equal to 0D and is written.
      if (EndServerTime != 0D) {
        // The one-byte tag 0x21 is followed by the double's 8 bytes in little-endian order.
        output.WriteRawTag(33);
        output.WriteDouble(EndServerTime);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (Seat != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Seat);
      }
      if (ClientId != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(ClientId);
      }
      if (Phase != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Phase);
      }
      if (EndServerTime != 0D) {
        // One tag byte plus a fixed 8 bytes, with no dependence on the value, unlike the varint
        // fields above.
        size += 1 + 8;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(RevivalState other) {
      if (other == null) {
        return;
      }
      if (other.Seat != 0) {
        Seat = other.Seat;
      }
      if (other.ClientId != 0UL) {
        ClientId = other.ClientId;
      }
      if (other.Phase != 0) {
        Phase = other.Phase;
      }
      // As with the integers, a zero in the source, including -0.0, leaves this message's
      // EndServerTime unchanged.
      if (other.EndServerTime != 0D) {
        EndServerTime = other.EndServerTime;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            Seat = input.ReadInt32();
            break;
          }
          case 16: {
            ClientId = input.ReadUInt64();
            break;
          }
          case 24: {
            Phase = input.ReadInt32();
            break;
          }
          // Only wire type 1 matches here. Field 4 arriving as any other wire type falls to
          // default and is kept as unknown, and EndServerTime stays as it was.
          case 33: {
            EndServerTime = input.ReadDouble();
            break;
          }
        }
      }
    }
  }

  /// <summary>
  /// Carries an int32 Seat (field 1) and a bool Carrying (field 2). The bool is sent as a one-byte
  /// varint under tag 16.
  /// </summary>
  public sealed class CorpseCarry : pb::IMessage<CorpseCarry>, pb::IBufferMessage {
    private static readonly pb::MessageParser<CorpseCarry> _parser = new pb::MessageParser<CorpseCarry>(() => new CorpseCarry());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pb::MessageParser<CorpseCarry> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // The index must match this message's position in the DravivanReflection descriptor.
      get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[76]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public CorpseCarry() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public CorpseCarry(CorpseCarry other) : this() {
      seat_ = other.seat_;
      carrying_ = other.carrying_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public CorpseCarry Clone() {
      return new CorpseCarry(this);
    }

    public const int SeatFieldNumber = 1;
    private int seat_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int Seat {
      get { return seat_; }
      set {
        seat_ = value;
      }
    }

    public const int CarryingFieldNumber = 2;
    private bool carrying_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool Carrying {
      get { return carrying_; }
      set {
        carrying_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as CorpseCarry);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool Equals(CorpseCarry other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Seat != other.Seat) return false;
      if (Carrying != other.Carrying) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (Seat != 0) hash ^= Seat.GetHashCode();
      // bool.GetHashCode gives 1 for true. Seat = 1 with Carrying = true therefore hashes to 1 ^ 1
      // ^ 1 = 1, the same as a default message.
      if (Carrying != false) hash ^= Carrying.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (Seat != 0) {
        output.WriteRawTag(8);
        output.WriteInt32(Seat);
      }
      // Only true is written. false is the default, so it is omitted and a reader infers it.
      if (Carrying != false) {
        output.WriteRawTag(16);
        output.WriteBool(Carrying);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (Seat != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Seat);
      }
      if (Carrying != false) {
        // One tag byte plus one byte for the bool, which is written as the varint 1.
        size += 1 + 1;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(CorpseCarry other) {
      if (other == null) {
        return;
      }
      if (other.Seat != 0) {
        Seat = other.Seat;
      }
      // A merge can set Carrying to true but never back to false. If this message holds true and
      // other holds false, the result stays true, so clearing it needs a direct assignment.
      if (other.Carrying != false) {
        Carrying = other.Carrying;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            Seat = input.ReadInt32();
            break;
          }
          case 16: {
            // ReadBool treats any non-zero varint as true, so a sender writing 2 for field 2 still
            // yields true.
            Carrying = input.ReadBool();
            break;
          }
        }
      }
    }
  }

  /// <summary>
  /// Carries a single int32 Seat (field 1). With Seat at 0 and no unknown fields, CalculateSize
  /// returns 0 and the serialized message is empty.
  /// </summary>
  public sealed class PlaceBody : pb::IMessage<PlaceBody>, pb::IBufferMessage {
    private static readonly pb::MessageParser<PlaceBody> _parser = new pb::MessageParser<PlaceBody>(() => new PlaceBody());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pb::MessageParser<PlaceBody> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // The index must match this message's position in the DravivanReflection descriptor.
      get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[77]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public PlaceBody() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public PlaceBody(PlaceBody other) : this() {
      // Only seat_ and the unknown fields exist to copy, and the unknown fields get their own
      // copy.
      seat_ = other.seat_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public PlaceBody Clone() {
      return new PlaceBody(this);
    }

    public const int SeatFieldNumber = 1;
    private int seat_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int Seat {
      get { return seat_; }
      set {
        seat_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as PlaceBody);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool Equals(PlaceBody other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // With one known field, equality depends on Seat and the unknown-field sets alone.
      if (Seat != other.Seat) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (Seat != 0) hash ^= Seat.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // When Seat is 0 and there are no unknown fields, nothing is written at all.
      if (Seat != 0) {
        output.WriteRawTag(8);
        output.WriteInt32(Seat);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int CalculateSize() {
      // Seat = 1 gives 1 tag byte + 1 varint byte = 2. That matches the two writes in
      // InternalWriteTo, which is what the library relies on when sizing output.
      int size = 0;
      if (Seat != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Seat);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(PlaceBody other) {
      if (other == null) {
        return;
      }
      // A source with Seat = 0 leaves this message's Seat as it was.
      if (other.Seat != 0) {
        Seat = other.Seat;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // Empty input makes ReadTag return 0 at once, so the loop body never runs and Seat stays at
      // its current value.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          // Tag 8 is field 1 as a varint. Any other encoding of field 1 goes to the unknown-field
          // set above.
          case 8: {
            Seat = input.ReadInt32();
            break;
          }
        }
      }
    }
  }

  #endregion
}

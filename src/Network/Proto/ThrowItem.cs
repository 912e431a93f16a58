/*
 * Holds one message of thirteen numbered fields (twelve floats and one bool) and moves it to and
 * from the Protocol Buffers binary wire format. Parsing goes through the static parser, which
 * builds an empty instance and fills it in InternalMergeFrom. Writing goes through WriteTo to
 * InternalWriteTo, and CalculateSize must count the same bytes that InternalWriteTo emits. Fields
 * left at zero or false are never written and never copied by a merge. Tags this type does not
 * recognize are kept in an unknown-field set, so they are written back out and compared in
 * equality.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace CallaDex.Network.Proto {

  #region Messages
  /// <summary>
  /// Sealed message type that takes part in the buffer-based read and write paths through
  /// IBufferMessage, so the stream entry points can hand off to the ref-context methods below.
  /// </summary>
  public sealed class ThrowItem : pb::IMessage<ThrowItem>, pb::IBufferMessage {
    /// <summary>
    /// Shared parser whose factory returns a fresh, all-default instance that parsing then fills,
    /// so each parse starts from zeros and false.
    /// </summary>
    private static readonly pb::MessageParser<ThrowItem> _parser = new pb::MessageParser<ThrowItem>(() => new ThrowItem());
    /// <summary>
    /// Stays null until a parse or merge meets an unrecognized tag; each method that reads it
    /// checks for null first or passes it to an UnknownFieldSet helper.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<ThrowItem> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Looks up entry 59 in the message list of the DravivanReflection file descriptor, so it
      // depends on the order of message types in that descriptor.
      get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[59]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ThrowItem() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ThrowItem(ThrowItem other) : this() {
      // Copies each of the thirteen scalar backing fields by value, so the new instance shares no
      // field state with the source.
      dirX_ = other.dirX_;
      dirY_ = other.dirY_;
      dirZ_ = other.dirZ_;
      offsetX_ = other.offsetX_;
      offsetY_ = other.offsetY_;
      offsetZ_ = other.offsetZ_;
      targetX_ = other.targetX_;
      targetY_ = other.targetY_;
      targetZ_ = other.targetZ_;
      bodyVx_ = other.bodyVx_;
      bodyVy_ = other.bodyVy_;
      bodyVz_ = other.bodyVz_;
      targeted_ = other.targeted_;
      // Clones the unknown-field set rather than sharing it, so a later merge into one instance
      // cannot change the other's preserved tags.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ThrowItem Clone() {
      // Produces an independent copy through the copy constructor, including any preserved unknown
      // fields.
      return new ThrowItem(this);
    }

    /// <summary>Field number for the "dirX" field.</summary>
    public const int DirXFieldNumber = 1;
    /// <summary>
    /// Like every float and bool field in this class, zero (or false) is the default: it is neither
    /// written nor merged, so a reader cannot tell "set to zero" from "never set".
    /// </summary>
    private float dirX_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public float DirX {
      get { return dirX_; }
      set {
        dirX_ = value;
      }
    }

    /// <summary>Field number for the "dirY" field.</summary>
    public const int DirYFieldNumber = 2;
    private float dirY_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public float DirY {
      get { return dirY_; }
      set {
        dirY_ = value;
      }
    }

    /// <summary>Field number for the "dirZ" field.</summary>
    public const int DirZFieldNumber = 3;
    private float dirZ_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public float DirZ {
      get { return dirZ_; }
      set {
        dirZ_ = value;
      }
    }

    /// <summary>Field number for the "offsetX" field.</summary>
    public const int OffsetXFieldNumber = 4;
    private float offsetX_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public float OffsetX {
      get { return offsetX_; }
      set {
        offsetX_ = value;
      }
    }

    /// <summary>Field number for the "offsetY" field.</summary>
    public const int OffsetYFieldNumber = 5;
    private float offsetY_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public float OffsetY {
      get { return offsetY_; }
      set {
        offsetY_ = value;
      }
    }

    /// <summary>Field number for the "offsetZ" field.</summary>
    public const int OffsetZFieldNumber = 6;
    private float offsetZ_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public float OffsetZ {
      get { return offsetZ_; }
      set {
        offsetZ_ = value;
      }
    }

    /// <summary>Field number for the "targetX" field.</summary>
    public const int TargetXFieldNumber = 7;
    private float targetX_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public float TargetX {
      get { return targetX_; }
      set {
        targetX_ = value;
      }
    }

    /// <summary>Field number for the "targetY" field.</summary>
    public const int TargetYFieldNumber = 8;
    private float targetY_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public float TargetY {
      get { return targetY_; }
      set {
        targetY_ = value;
      }
    }

    /// <summary>Field number for the "targetZ" field.</summary>
    public const int TargetZFieldNumber = 9;
    private float targetZ_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public float TargetZ {
      get { return targetZ_; }
      set {
        targetZ_ = value;
      }
    }

    /// <summary>Field number for the "bodyVx" field.</summary>
    public const int BodyVxFieldNumber = 10;
    private float bodyVx_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public float BodyVx {
      get { return bodyVx_; }
      set {
        bodyVx_ = value;
      }
    }

    /// <summary>Field number for the "bodyVy" field.</summary>
    public const int BodyVyFieldNumber = 11;
    private float bodyVy_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public float BodyVy {
      get { return bodyVy_; }
      set {
        bodyVy_ = value;
      }
    }

    /// <summary>Field number for the "bodyVz" field.</summary>
    public const int BodyVzFieldNumber = 12;
    private float bodyVz_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public float BodyVz {
      get { return bodyVz_; }
      set {
        bodyVz_ = value;
      }
    }

    /// <summary>Field number for the "targeted" field.</summary>
    public const int TargetedFieldNumber = 13;
    /// <summary>
    /// Sole non-float field, encoded as a varint; false is its default and is left off the wire.
    /// </summary>
    private bool targeted_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Targeted {
      get { return targeted_; }
      set {
        targeted_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as ThrowItem);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(ThrowItem other) {
      // A null argument, including a non-ThrowItem passed through Equals(object), is never equal.
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Floats are compared by bit pattern, so two NaNs with the same bits count as equal, while
      // 0f and -0f count as different.
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(DirX, other.DirX)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(DirY, other.DirY)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(DirZ, other.DirZ)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(OffsetX, other.OffsetX)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(OffsetY, other.OffsetY)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(OffsetZ, other.OffsetZ)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(TargetX, other.TargetX)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(TargetY, other.TargetY)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(TargetZ, other.TargetZ)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(BodyVx, other.BodyVx)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(BodyVy, other.BodyVy)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(BodyVz, other.BodyVz)) return false;
      // The bool is compared directly; the unknown-field sets are compared last, so two messages
      // with equal known fields still differ if their preserved tags differ.
      if (Targeted != other.Targeted) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      // Starts at 1 and XORs in each non-default field, so an all-default message with no unknown
      // fields hashes to 1.
      int hash = 1;
      // Skipping fields that equal 0F means 0f and -0f both add nothing here, so messages that
      // differ only in the sign of a zero field hash alike.
      if (DirX != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(DirX);
      if (DirY != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(DirY);
      if (DirZ != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(DirZ);
      if (OffsetX != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(OffsetX);
      if (OffsetY != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(OffsetY);
      if (OffsetZ != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(OffsetZ);
      if (TargetX != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(TargetX);
      if (TargetY != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(TargetY);
      if (TargetZ != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(TargetZ);
      if (BodyVx != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(BodyVx);
      if (BodyVy != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(BodyVy);
      if (BodyVz != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(BodyVz);
      // A true Targeted adds the hash of true; a false value adds nothing.
      if (Targeted != false) hash ^= Targeted.GetHashCode();
      // Unknown fields are mixed in only when the set exists, matching Equals, which also compares
      // them.
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      // Renders the message as JSON text through the library's diagnostic formatter, meant for
      // logs and debugging output.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      // Hands the stream to the buffer-based writer, which ends up calling InternalWriteTo below.
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Each field is written only when it is not zero, in ascending field-number order; a -0f
      // value also compares equal to 0F, so it is skipped and reads back as +0.
      if (DirX != 0F) {
        // Tag is field number shifted left by 3 with wire type 5 (fixed 32-bit): 1 * 8 + 5 = 13;
        // each later float tag adds 8, up to 12 * 8 + 5 = 101.
        output.WriteRawTag(13);
        output.WriteFloat(DirX);
      }
      if (DirY != 0F) {
        output.WriteRawTag(21);
        output.WriteFloat(DirY);
      }
      if (DirZ != 0F) {
        output.WriteRawTag(29);
        output.WriteFloat(DirZ);
      }
      if (OffsetX != 0F) {
        output.WriteRawTag(37);
        output.WriteFloat(OffsetX);
      }
      if (OffsetY != 0F) {
        output.WriteRawTag(45);
        output.WriteFloat(OffsetY);
      }
      if (OffsetZ != 0F) {
        output.WriteRawTag(53);
        output.WriteFloat(OffsetZ);
      }
      if (TargetX != 0F) {
        output.WriteRawTag(61);
        output.WriteFloat(TargetX);
      }
      if (TargetY != 0F) {
        output.WriteRawTag(69);
        output.WriteFloat(TargetY);
      }
      if (TargetZ != 0F) {
        output.WriteRawTag(77);
        output.WriteFloat(TargetZ);
      }
      if (BodyVx != 0F) {
        output.WriteRawTag(85);
        output.WriteFloat(BodyVx);
      }
      if (BodyVy != 0F) {
        output.WriteRawTag(93);
        output.WriteFloat(BodyVy);
      }
      if (BodyVz != 0F) {
        output.WriteRawTag(101);
        output.WriteFloat(BodyVz);
      }
      if (Targeted != false) {
        // Field 13 uses wire type 0 (varint): 13 * 8 + 0 = 104, which is still below 128 and so
        // fits in one tag byte.
        output.WriteRawTag(104);
        output.WriteBool(Targeted);
      }
      // Preserved unrecognized tags are written after the known fields, so a message passed
      // through unchanged keeps them.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      // Must add up exactly the bytes InternalWriteTo emits under the same non-default conditions,
      // or a length prefix taken from it would not match the body.
      int size = 0;
      if (DirX != 0F) {
        // One tag byte (every tag here is below 128) plus four bytes of fixed 32-bit float; a
        // message with all twelve floats set and Targeted true totals 12 * 5 + 2 = 62 bytes before
        // unknown fields.
        size += 1 + 4;
      }
      if (DirY != 0F) {
        size += 1 + 4;
      }
      if (DirZ != 0F) {
        size += 1 + 4;
      }
      if (OffsetX != 0F) {
        size += 1 + 4;
      }
      if (OffsetY != 0F) {
        size += 1 + 4;
      }
      if (OffsetZ != 0F) {
        size += 1 + 4;
      }
      if (TargetX != 0F) {
        size += 1 + 4;
      }
      if (TargetY != 0F) {
        size += 1 + 4;
      }
      if (TargetZ != 0F) {
        size += 1 + 4;
      }
      if (BodyVx != 0F) {
        size += 1 + 4;
      }
      if (BodyVy != 0F) {
        size += 1 + 4;
      }
      if (BodyVz != 0F) {
        size += 1 + 4;
      }
      if (Targeted != false) {
        // One tag byte plus one varint byte for true.
        size += 1 + 1;
      }
      // Adds the encoded length of preserved unrecognized fields, which InternalWriteTo writes
      // last.
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(ThrowItem other) {
      // Merging from null leaves this instance unchanged rather than throwing.
      if (other == null) {
        return;
      }
      // Only non-zero source values overwrite; a source field of 0 leaves this message's current
      // value in place, so a merge can never clear a field back to zero.
      if (other.DirX != 0F) {
        DirX = other.DirX;
      }
      if (other.DirY != 0F) {
        DirY = other.DirY;
      }
      if (other.DirZ != 0F) {
        DirZ = other.DirZ;
      }
      if (other.OffsetX != 0F) {
        OffsetX = other.OffsetX;
      }
      if (other.OffsetY != 0F) {
        OffsetY = other.OffsetY;
      }
      if (other.OffsetZ != 0F) {
        OffsetZ = other.OffsetZ;
      }
      if (other.TargetX != 0F) {
        TargetX = other.TargetX;
      }
      if (other.TargetY != 0F) {
        TargetY = other.TargetY;
      }
      if (other.TargetZ != 0F) {
        TargetZ = other.TargetZ;
      }
      if (other.BodyVx != 0F) {
        BodyVx = other.BodyVx;
      }
      if (other.BodyVy != 0F) {
        BodyVy = other.BodyVy;
      }
      if (other.BodyVz != 0F) {
        BodyVz = other.BodyVz;
      }
      if (other.Targeted != false) {
        Targeted = other.Targeted;
      }
      // Combines both unknown-field sets into this instance's set.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      // Hands the stream to the buffer-based reader, which calls InternalMergeFrom below and
      // merges into the current values instead of clearing them first.
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag gives 0 when the input or current length limit is used up, which ends the loop; a
      // field that appears more than once keeps its last value.
      while ((tag = input.ReadTag()) != 0) {
        switch (tag) {
          default:
            // Any tag not matched below, including a known field number sent with a different wire
            // type (such as field 1 as varint, tag 8), is stored whole in the unknown-field set
            // instead of failing.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          // Each case matches the exact tag that InternalWriteTo writes for the same field, so
          // these values must change together with that method and CalculateSize.
          case 13: {
            DirX = input.ReadFloat();
            break;
          }
          case 21: {
            DirY = input.ReadFloat();
            break;
          }
          case 29: {
            DirZ = input.ReadFloat();
            break;
          }
          case 37: {
            OffsetX = input.ReadFloat();
            break;
          }
          case 45: {
            OffsetY = input.ReadFloat();
            break;
          }
          case 53: {
            OffsetZ = input.ReadFloat();
            break;
          }
          case 61: {
            TargetX = input.ReadFloat();
            break;
          }
          case 69: {
            TargetY = input.ReadFloat();
            break;
          }
          case 77: {
            TargetZ = input.ReadFloat();
            break;
          }
          case 85: {
            BodyVx = input.ReadFloat();
            break;
          }
          case 93: {
            BodyVy = input.ReadFloat();
            break;
          }
          case 101: {
            BodyVz = input.ReadFloat();
            break;
          }
          case 104: {
            // Reads a varint as the bool; this case matches tag 104, the same tag that
            // InternalWriteTo writes for field 13.
            Targeted = input.ReadBool();
            break;
          }
        }
      }
    }

  }

  #endregion

}

#endregion Designer generated code

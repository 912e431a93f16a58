/*
 * Defines two protobuf message classes for room settings, RoomSettings and SetRoomSettings, which
 * carry the same four scalar fields: friendly fire, a version number, endless and a RunMode. Each
 * class writes only the fields that differ from their defaults, in ascending field-number order,
 * and CalculateSize predicts the exact byte count of that output. Parsing reads tag by tag and
 * keeps unrecognised fields so they are written back out. Equality, hashing and merging treat
 * defaults the same way as the write step. The public WriteTo and MergeFrom(CodedInputStream)
 * entry points hand off to the buffer-based InternalWriteTo and InternalMergeFrom.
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
  ///  текущие настройки комнаты
  /// </summary>
  public sealed class RoomSettings : pb::IMessage<RoomSettings>
      , pb::IBufferMessage {
    /// <summary>
    /// The factory lambda gives the parser a new empty RoomSettings for each parse, which
    /// InternalMergeFrom then fills.
    /// </summary>
    private static readonly pb::MessageParser<RoomSettings> _parser = new pb::MessageParser<RoomSettings>(() => new RoomSettings());
    /// <summary>
    /// Holds fields read from the wire whose tags this class does not recognise. It stays null
    /// until one arrives, and it is written back after the known fields so that such data survives
    /// a parse-and-write round trip.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pb::MessageParser<RoomSettings> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Index 96 selects this message from the message types of DravivanReflection.Descriptor. It
      // must stay in step with the order of messages in that descriptor, or reflection and JSON
      // formatting would describe the wrong type.
      get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[96]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public RoomSettings() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public RoomSettings(RoomSettings other) : this() {
      // Copies every field by value. The unknown fields are cloned rather than shared, so later
      // merges into the copy leave the source's set untouched.
      endless_ = other.endless_;
      mode_ = other.mode_;
      friendlyFire_ = other.friendlyFire_;
      settingsVersion_ = other.settingsVersion_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public RoomSettings Clone() {
      // Goes through the copy constructor, so the result is an independent message that compares
      // equal to this one under Equals.
      return new RoomSettings(this);
    }

    /// <summary>Field number for the "endless" field.</summary>
    public const int EndlessFieldNumber = 3;
    /// <summary>
    /// Field 3. Its default is false, so a false value is never written, and a false in a merge
    /// source never overwrites a true.
    /// </summary>
    private bool endless_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool Endless {
      get { return endless_; }
      set {
        endless_ = value;
      }
    }

    /// <summary>Field number for the "mode" field.</summary>
    public const int ModeFieldNumber = 4;
    /// <summary>
    /// Unspecified is the default. The write, size, merge and hash steps all treat it as absent, so
    /// they must change together if the default does.
    /// </summary>
    private global::CallaDex.Network.Proto.RunMode mode_ = global::CallaDex.Network.Proto.RunMode.Unspecified;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public global::CallaDex.Network.Proto.RunMode Mode {
      get { return mode_; }
      set {
        mode_ = value;
      }
    }

    /// <summary>Field number for the "friendly_fire" field.</summary>
    public const int FriendlyFireFieldNumber = 1;
    /// <summary>
    /// Field 1 is the lowest field number, so it is written first even though it is declared after
    /// endless and mode.
    /// </summary>
    private bool friendlyFire_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool FriendlyFire {
      get { return friendlyFire_; }
      set {
        friendlyFire_ = value;
      }
    }

    /// <summary>Field number for the "settings_version" field.</summary>
    public const int SettingsVersionFieldNumber = 2;
    /// <summary>
    /// Field 2, encoded as a varint. Values under 128 take one byte and larger values take more, up
    /// to five bytes for uint.MaxValue. Zero is the default and is omitted.
    /// </summary>
    private uint settingsVersion_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public uint SettingsVersion {
      get { return settingsVersion_; }
      set {
        settingsVersion_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override bool Equals(object other) {
      // A null, or an object of any other type, becomes null through the as cast and so compares
      // unequal.
      return Equals(other as RoomSettings);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool Equals(RoomSettings other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Compares the four known fields in turn and then the unknown fields, so two messages that
      // differ only in unrecognised wire data are not equal.
      if (Endless != other.Endless) return false;
      if (Mode != other.Mode) return false;
      if (FriendlyFire != other.FriendlyFire) return false;
      if (SettingsVersion != other.SettingsVersion) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override int GetHashCode() {
      // Starts from 1 and XORs in the hash of each non-default field. Default fields are skipped,
      // so an empty message hashes to 1, which is consistent with Equals.
      int hash = 1;
      if (Endless != false) hash ^= Endless.GetHashCode();
      if (Mode != global::CallaDex.Network.Proto.RunMode.Unspecified) hash ^= Mode.GetHashCode();
      if (FriendlyFire != false) hash ^= FriendlyFire.GetHashCode();
      if (SettingsVersion != 0) hash ^= SettingsVersion.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override string ToString() {
      // Renders the message as JSON text for logs and debugging. This is not the wire format.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // Hands the message to the output stream, which calls back into InternalWriteTo below with a
      // write context.
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Each tag byte is the field number shifted left three bits, combined with wire type 0
      // (varint). So field 1 gives 8, field 2 gives 16, field 3 gives 24 and field 4 gives 32.
      // Changing a field number means changing these tags, the cases in InternalMergeFrom and the
      // size sums together.
      if (FriendlyFire != false) {
        output.WriteRawTag(8);
        output.WriteBool(FriendlyFire);
      }
      if (SettingsVersion != 0) {
        output.WriteRawTag(16);
        output.WriteUInt32(SettingsVersion);
      }
      if (Endless != false) {
        output.WriteRawTag(24);
        output.WriteBool(Endless);
      }
      if (Mode != global::CallaDex.Network.Proto.RunMode.Unspecified) {
        output.WriteRawTag(32);
        // The enum is written as its int value, so a number cast in from unknown input during
        // parsing is written back unchanged.
        output.WriteEnum((int) Mode);
      }
      if (_unknownFields != null) {
        // Unknown fields follow the known ones, which keeps data this class cannot interpret
        // across a read-and-write.
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int CalculateSize() {
      // Must match InternalWriteTo byte for byte; the terms are added in a different order, but
      // the sum is the same. Each field costs one tag byte plus its value. For example,
      // FriendlyFire true and SettingsVersion 300 give (1 + 1) + (1 + 2) = 5, because 300 needs
      // two varint bytes.
      int size = 0;
      if (Endless != false) {
        // A bool is always a one-byte varint, hence the fixed 1 + 1.
        size += 1 + 1;
      }
      if (Mode != global::CallaDex.Network.Proto.RunMode.Unspecified) {
        // The enum is sized as an int varint, so a negative value would take ten bytes.
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Mode);
      }
      if (FriendlyFire != false) {
        size += 1 + 1;
      }
      if (SettingsVersion != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(SettingsVersion);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(RoomSettings other) {
      // A null source is ignored rather than rejected.
      if (other == null) {
        return;
      }
      // Only non-default values are copied. A false, zero or Unspecified in other leaves this
      // message's value as it was, so a merge can set fields but cannot clear them back to their
      // defaults.
      if (other.Endless != false) {
        Endless = other.Endless;
      }
      if (other.Mode != global::CallaDex.Network.Proto.RunMode.Unspecified) {
        Mode = other.Mode;
      }
      if (other.FriendlyFire != false) {
        FriendlyFire = other.FriendlyFire;
      }
      if (other.SettingsVersion != 0) {
        SettingsVersion = other.SettingsVersion;
      }
      // Unknown fields from both messages are combined rather than replaced.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // Reads from the stream by calling back into InternalMergeFrom. Values are merged into the
      // current fields, which are not reset first.
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop. A field that appears more
      // than once keeps its last value, since each case simply assigns.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Any tag not listed is stored here rather than dropped. This includes a known field
            // number sent with a different wire type, whose tag no longer matches its case.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            FriendlyFire = input.ReadBool();
            break;
          }
          case 16: {
            SettingsVersion = input.ReadUInt32();
            break;
          }
          case 24: {
            Endless = input.ReadBool();
            break;
          }
          case 32: {
            // The int read from the wire is cast without checking it against RunMode's defined
            // values, so any number lands in Mode and round-trips through InternalWriteTo.
            Mode = (global::CallaDex.Network.Proto.RunMode) input.ReadEnum();
            break;
          }
        }
      }
    }
  }

  /// <summary>
  ///  запрос на смену настроек комнаты
  /// </summary>
  public sealed class SetRoomSettings : pb::IMessage<SetRoomSettings>
      , pb::IBufferMessage {
    /// <summary>
    /// The factory lambda gives the parser a new empty SetRoomSettings for each parse.
    /// </summary>
    private static readonly pb::MessageParser<SetRoomSettings> _parser = new pb::MessageParser<SetRoomSettings>(() => new SetRoomSettings());
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pb::MessageParser<SetRoomSettings> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Index 97, the entry after RoomSettings in DravivanReflection.Descriptor's message list. It
      // must stay aligned with that list.
      get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[97]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public SetRoomSettings() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public SetRoomSettings(SetRoomSettings other) : this() {
      // Copies all four fields by value and clones the unknown-field set, so the copy and the
      // source can change independently.
      endless_ = other.endless_;
      mode_ = other.mode_;
      friendlyFire_ = other.friendlyFire_;
      expectedVersion_ = other.expectedVersion_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public SetRoomSettings Clone() {
      return new SetRoomSettings(this);
    }

    /// <summary>Field number for the "endless" field.</summary>
    public const int EndlessFieldNumber = 3;
    private bool endless_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool Endless {
      get { return endless_; }
      set {
        endless_ = value;
      }
    }

    /// <summary>Field number for the "mode" field.</summary>
    public const int ModeFieldNumber = 4;
    /// <summary>
    /// Unspecified is the default here as well. InternalWriteTo, CalculateSize, MergeFrom and
    /// GetHashCode each test against it.
    /// </summary>
    private global::CallaDex.Network.Proto.RunMode mode_ = global::CallaDex.Network.Proto.RunMode.Unspecified;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public global::CallaDex.Network.Proto.RunMode Mode {
      get { return mode_; }
      set {
        mode_ = value;
      }
    }

    /// <summary>Field number for the "friendly_fire" field.</summary>
    public const int FriendlyFireFieldNumber = 1;
    private bool friendlyFire_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool FriendlyFire {
      get { return friendlyFire_; }
      set {
        friendlyFire_ = value;
      }
    }

    /// <summary>Field number for the "expected_version" field.</summary>
    public const int ExpectedVersionFieldNumber = 2;
    /// <summary>
    /// Field 2, a uint varint, in the same slot and with the same type as
    /// RoomSettings.SettingsVersion. Because all four field numbers and types match, bytes written
    /// by one class parse into the other, with the value moving between SettingsVersion and
    /// ExpectedVersion.
    /// </summary>
    private uint expectedVersion_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public uint ExpectedVersion {
      get { return expectedVersion_; }
      set {
        expectedVersion_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as SetRoomSettings);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool Equals(SetRoomSettings other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Endless != other.Endless) return false;
      if (Mode != other.Mode) return false;
      if (FriendlyFire != other.FriendlyFire) return false;
      // Unknown fields are compared last, so otherwise identical requests that carry different
      // unrecognised data are not equal.
      if (ExpectedVersion != other.ExpectedVersion) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override int GetHashCode() {
      // Same scheme as RoomSettings: start at 1 and XOR in only the non-default fields, so an
      // empty request hashes to 1.
      int hash = 1;
      if (Endless != false) hash ^= Endless.GetHashCode();
      if (Mode != global::CallaDex.Network.Proto.RunMode.Unspecified) hash ^= Mode.GetHashCode();
      if (FriendlyFire != false) hash ^= FriendlyFire.GetHashCode();
      if (ExpectedVersion != 0) hash ^= ExpectedVersion.GetHashCode();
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
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Same layout as RoomSettings: tags 8, 16, 24 and 32 for fields 1 to 4, each written only
      // when the field is not at its default.
      if (FriendlyFire != false) {
        output.WriteRawTag(8);
        output.WriteBool(FriendlyFire);
      }
      if (ExpectedVersion != 0) {
        output.WriteRawTag(16);
        output.WriteUInt32(ExpectedVersion);
      }
      if (Endless != false) {
        output.WriteRawTag(24);
        output.WriteBool(Endless);
      }
      if (Mode != global::CallaDex.Network.Proto.RunMode.Unspecified) {
        output.WriteRawTag(32);
        output.WriteEnum((int) Mode);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int CalculateSize() {
      // For example, a Mode whose numeric value is 1 together with ExpectedVersion 5 gives (1 + 1)
      // + (1 + 1) = 4 bytes, which matches what InternalWriteTo emits for that pair.
      int size = 0;
      if (Endless != false) {
        size += 1 + 1;
      }
      if (Mode != global::CallaDex.Network.Proto.RunMode.Unspecified) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Mode);
      }
      if (FriendlyFire != false) {
        size += 1 + 1;
      }
      if (ExpectedVersion != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(ExpectedVersion);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(SetRoomSettings other) {
      if (other == null) {
        return;
      }
      // As in RoomSettings.MergeFrom, only non-default values in other overwrite. An
      // ExpectedVersion of 0 in other keeps the current value.
      if (other.Endless != false) {
        Endless = other.Endless;
      }
      if (other.Mode != global::CallaDex.Network.Proto.RunMode.Unspecified) {
        Mode = other.Mode;
      }
      if (other.FriendlyFire != false) {
        FriendlyFire = other.FriendlyFire;
      }
      if (other.ExpectedVersion != 0) {
        ExpectedVersion = other.ExpectedVersion;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // Loops until ReadTag returns 0. Unrecognised tags go to _unknownFields, and a repeated
      // field keeps its last value.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            FriendlyFire = input.ReadBool();
            break;
          }
          case 16: {
            ExpectedVersion = input.ReadUInt32();
            break;
          }
          case 24: {
            Endless = input.ReadBool();
            break;
          }
          case 32: {
            // The cast keeps numbers that are not defined in RunMode, so they survive a later
            // write.
            Mode = (global::CallaDex.Network.Proto.RunMode) input.ReadEnum();
            break;
          }
        }
      }
    }
  }

  #endregion

}

#endregion Designer generated code

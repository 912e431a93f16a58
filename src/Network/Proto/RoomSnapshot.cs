/*
 * Holds a room's state as a protobuf message (code, phase, host client id, player cap, a version
 * counter, a member list and optional settings) and converts it to and from the protobuf wire
 * format. Parsing goes through InternalMergeFrom, which dispatches on each tag and keeps
 * unrecognised tags in _unknownFields so they are written back out. Writing goes through
 * InternalWriteTo, and CalculateSize must count exactly the bytes it emits. Scalars at their
 * default (empty string, Unspecified, zero) are skipped by writing, sizing, hashing and merging,
 * so a default value and an absent field look the same.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace CallaDex.Network.Proto {
  #region Messages
  public sealed class RoomSnapshot : pb::IMessage<RoomSnapshot>
      , pb::IBufferMessage
  {
    private static readonly pb::MessageParser<RoomSnapshot> _parser = new pb::MessageParser<RoomSnapshot>(() => new RoomSnapshot());
    /// <summary>
    /// Stays null until a tag not handled in InternalMergeFrom is read, or until unknown fields are
    /// merged in from another snapshot; the null checks elsewhere rely on this.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    public static pb::MessageParser<RoomSnapshot> Parser { get { return _parser; } }

    public static pbr::MessageDescriptor Descriptor {
      // Looks up the descriptor by position 26 in the message type list, so it depends on the
      // order of messages in that list.
      get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[26]; }
    }

    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    public RoomSnapshot() {
    }

    /// <summary>
    /// Used by Clone. Scalars and the string are assigned directly, while Members, Settings and
    /// unknown fields are cloned, so edits to the copy do not reach other.
    /// </summary>
    public RoomSnapshot(RoomSnapshot other) : this() {
      roomCode_ = other.roomCode_;
      phase_ = other.phase_;
      hostClientId_ = other.hostClientId_;
      maxPlayers_ = other.maxPlayers_;
      version_ = other.version_;
      members_ = other.members_.Clone();
      settings_ = other.settings_ != null ? other.settings_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    public RoomSnapshot Clone() {
      return new RoomSnapshot(this);
    }

    public const int RoomCodeFieldNumber = 1;

    private string roomCode_ = "";
    public string RoomCode {
      get { return roomCode_; }
      set {
        // Null throws; an empty string is the unset value and is never written.
        roomCode_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    public const int PhaseFieldNumber = 2;

    private global::CallaDex.Network.Proto.RoomPhase phase_ = global::CallaDex.Network.Proto.RoomPhase.Unspecified;
    public global::CallaDex.Network.Proto.RoomPhase Phase {
      get { return phase_; }
      set {
        phase_ = value;
      }
    }

    public const int HostClientIdFieldNumber = 3;

    private ulong hostClientId_;
    public ulong HostClientId {
      get { return hostClientId_; }
      set {
        hostClientId_ = value;
      }
    }

    public const int MaxPlayersFieldNumber = 4;

    private uint maxPlayers_;
    public uint MaxPlayers {
      get { return maxPlayers_; }
      set {
        maxPlayers_ = value;
      }
    }

    public const int VersionFieldNumber = 5;

    private uint version_;
    public uint Version {
      get { return version_; }
      set {
        version_ = value;
      }
    }

    public const int MembersFieldNumber = 6;

    /// <summary>
    /// The tag is the field number times eight plus wire type 2 (length-delimited): 6*8+2 = 50.
    /// Each member is written as its own length-prefixed entry.
    /// </summary>
    private static readonly pb::FieldCodec<global::CallaDex.Network.Proto.RoomMember> _repeated_members_codec
        = pb::FieldCodec.ForMessage(50, global::CallaDex.Network.Proto.RoomMember.Parser);
    /// <summary>
    /// There is no setter, so callers change the list in place.
    /// </summary>
    private readonly pbc::RepeatedField<global::CallaDex.Network.Proto.RoomMember> members_ = new pbc::RepeatedField<global::CallaDex.Network.Proto.RoomMember>();
    public pbc::RepeatedField<global::CallaDex.Network.Proto.RoomMember> Members {
      get { return members_; }
    }

    public const int SettingsFieldNumber = 8;

    /// <summary>
    /// Null means absent. Unlike the scalars, an empty RoomSettings instance is still written.
    /// </summary>
    private global::CallaDex.Network.Proto.RoomSettings settings_;
    public global::CallaDex.Network.Proto.RoomSettings Settings {
      get { return settings_; }
      set {
        settings_ = value;
      }
    }

    public override bool Equals(object other) {
      return Equals(other as RoomSnapshot);
    }

    public bool Equals(RoomSnapshot other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (RoomCode != other.RoomCode) return false;
      if (Phase != other.Phase) return false;
      if (HostClientId != other.HostClientId) return false;
      if (MaxPlayers != other.MaxPlayers) return false;
      if (Version != other.Version) return false;
      // Compares the members element by element, in order.
      if(!members_.Equals(other.members_)) return false;
      if (!object.Equals(Settings, other.Settings)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Starts at 1 and XORs in the hash of each non-default field, so a default field adds nothing.
    /// </summary>
    public override int GetHashCode() {
      int hash = 1;
      if (RoomCode.Length != 0) hash ^= RoomCode.GetHashCode();
      if (Phase != global::CallaDex.Network.Proto.RoomPhase.Unspecified) hash ^= Phase.GetHashCode();
      if (HostClientId != 0UL) hash ^= HostClientId.GetHashCode();
      if (MaxPlayers != 0) hash ^= MaxPlayers.GetHashCode();
      if (Version != 0) hash ^= Version.GetHashCode();
      hash ^= members_.GetHashCode();
      if (settings_ != null) hash ^= Settings.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    /// <summary>
    /// Fields are written in field-number order with tags computed as number*8+wire type, for
    /// example RoomCode 1*8+2 = 10, Phase 2*8+0 = 16 and Settings 8*8+2 = 66.
    /// </summary>
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (RoomCode.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(RoomCode);
      }
      if (Phase != global::CallaDex.Network.Proto.RoomPhase.Unspecified) {
        output.WriteRawTag(16);
        output.WriteEnum((int) Phase);
      }
      if (HostClientId != 0UL) {
        output.WriteRawTag(24);
        output.WriteUInt64(HostClientId);
      }
      if (MaxPlayers != 0) {
        output.WriteRawTag(32);
        output.WriteUInt32(MaxPlayers);
      }
      if (Version != 0) {
        output.WriteRawTag(40);
        output.WriteUInt32(Version);
      }
      // Writes nothing when the list is empty.
      members_.WriteTo(ref output, _repeated_members_codec);
      if (settings_ != null) {
        output.WriteRawTag(66);
        output.WriteMessage(Settings);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    /// <summary>
    /// Each present scalar costs one tag byte plus its encoded value, because every tag here is
    /// below 128. For example, MaxPlayers = 4 adds 1 + 1 = 2 bytes.
    /// </summary>
    public int CalculateSize() {
      int size = 0;
      if (RoomCode.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(RoomCode);
      }
      if (Phase != global::CallaDex.Network.Proto.RoomPhase.Unspecified) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Phase);
      }
      if (HostClientId != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(HostClientId);
      }
      if (MaxPlayers != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(MaxPlayers);
      }
      if (Version != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(Version);
      }
      size += members_.CalculateSize(_repeated_members_codec);
      if (settings_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Settings);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    /// <summary>
    /// A null other is ignored. Non-default scalars overwrite, members are appended, settings merge
    /// field by field, and unknown fields are combined.
    /// </summary>
    public void MergeFrom(RoomSnapshot other) {
      if (other == null) {
        return;
      }
      if (other.RoomCode.Length != 0) {
        RoomCode = other.RoomCode;
      }
      if (other.Phase != global::CallaDex.Network.Proto.RoomPhase.Unspecified) {
        Phase = other.Phase;
      }
      if (other.HostClientId != 0UL) {
        HostClientId = other.HostClientId;
      }
      if (other.MaxPlayers != 0) {
        MaxPlayers = other.MaxPlayers;
      }
      if (other.Version != 0) {
        Version = other.Version;
      }
      // Appends instead of replacing, so merging the same snapshot twice doubles its members.
      members_.Add(other.members_);
      if (other.settings_ != null) {
        // Settings is only created when other has one, so merging a snapshot without settings
        // leaves this one null.
        if (settings_ == null) {
          Settings = new global::CallaDex.Network.Proto.RoomSettings();
        }
        Settings.MergeFrom(other.Settings);
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of input, which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          // Any tag without a case lands here, including a known field sent with another wire
          // type. For example, RoomCode as a varint would be tag 8 rather than 10, so it is kept
          // as an unknown field.
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            RoomCode = input.ReadString();
            break;
          }
          case 16: {
            // The raw integer is cast without a range check, so values outside the enum are stored
            // as they are.
            Phase = (global::CallaDex.Network.Proto.RoomPhase) input.ReadEnum();
            break;
          }
          case 24: {
            HostClientId = input.ReadUInt64();
            break;
          }
          case 32: {
            MaxPlayers = input.ReadUInt32();
            break;
          }
          case 40: {
            Version = input.ReadUInt32();
            break;
          }
          case 50: {
            // Each occurrence of tag 50 adds to the list, so members spread across the input
            // accumulate.
            members_.AddEntriesFrom(ref input, _repeated_members_codec);
            break;
          }
          case 66: {
            // A second occurrence of tag 66 merges into the existing Settings instead of replacing
            // it.
            if (settings_ == null) {
              Settings = new global::CallaDex.Network.Proto.RoomSettings();
            }
            input.ReadMessage(Settings);
            break;
          }
        }
      }
    }

  }

  #endregion
}

#endregion Designer generated code

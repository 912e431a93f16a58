/*
 * Holds the fields of a client's opening hello message and moves them to and from the protobuf
 * wire format. Bytes come in through the shared parser or MergeFrom(CodedInputStream), which hands
 * off to InternalMergeFrom to read tags until the input ends. They go out through WriteTo into
 * InternalWriteTo, and CalculateSize must apply the same skip rules to predict that output. A
 * field left at its default (0, "" or null) is never written, so on the wire it cannot be told
 * apart from a field that was never set. Unrecognised tags are kept in _unknownFields and written
 * back out, so they survive a parse-and-write round trip.
 */
using System;
using Google.Protobuf;
using CallaDex.Network;

namespace CallaDex.Network.Proto
{
    public sealed class ClientHello : Google.Protobuf.IMessage<ClientHello>, Google.Protobuf.IMessage, System.IEquatable<ClientHello>, Google.Protobuf.IDeepCloneable<ClientHello>, Google.Protobuf.IBufferMessage
    {
        /// <summary>
        /// One parser is shared by every caller, and its factory gives each parse a fresh empty
        /// instance to fill.
        /// </summary>
        private static readonly MessageParser<ClientHello> _parser = new MessageParser<ClientHello>(() => new ClientHello());
        /// <summary>
        /// Stays null until an unrecognised tag is read or merged in; Equals, GetHashCode,
        /// InternalWriteTo and CalculateSize all treat null as "no unknown fields".
        /// </summary>
        private Google.Protobuf.UnknownFieldSet _unknownFields;

        /// <summary>
        /// Each field number fixes its wire tag as (number &lt;&lt; 3) | wire type: field 1 is a
        /// varint, so (1 &lt;&lt; 3) | 0 = 8, while field 2 is length-delimited, so (2 &lt;&lt; 3)
        /// | 2 = 18.
        /// </summary>
        public const int ProtocolVersionFieldNumber = 1;
        private uint protocolVersion_;

        public const int DataVersionFieldNumber = 2;
        /// <summary>
        /// String fields start as "" rather than null, and their setters reject null, so the Length
        /// checks elsewhere never meet a null string.
        /// </summary>
        private string dataVersion_ = "";

        public const int DisplayNameFieldNumber = 3;
        private string displayName_ = "";

        public const int IntentFieldNumber = 4;
        /// <summary>
        /// The enum defaults to its zero value, which the size, write, hash and merge code treat as
        /// unset.
        /// </summary>
        private JoinIntent intent_;

        public const int RoomCodeFieldNumber = 5;
        private string roomCode_ = "";

        public const int ClientBuildFieldNumber = 6;
        private string clientBuild_ = "";

        public const int InstallIdFieldNumber = 7;
        private string installId_ = "";

        /// <summary>
        /// Number 8 is skipped, so any tag for field 8 falls to the default case of the read loop
        /// and lands in the unknown fields.
        /// </summary>
        public const int ResumeTokenFieldNumber = 9;
        private string resumeToken_ = "";

        public const int CampaignResumeFieldNumber = 10;
        /// <summary>
        /// Null here means the nested message is absent; no default instance is created until it is
        /// read, merged or assigned.
        /// </summary>
        private CampaignResume campaignResume_;

        public static MessageParser<ClientHello> Parser => _parser;

        /// <summary>
        /// Looks up entry 20 of the reflection class's message list; that index must match this
        /// message's position there, because reflection and the JSON text from ToString rely on it.
        /// </summary>
        public static Google.Protobuf.Reflection.MessageDescriptor Descriptor => DravivanReflection.Descriptor.MessageTypes[20];
        Google.Protobuf.Reflection.MessageDescriptor Google.Protobuf.IMessage.Descriptor => Descriptor;

        public ClientHello() { }

        /// <summary>
        /// Strings are immutable and are shared as they are, but the nested message and the unknown
        /// fields are cloned, so later edits to the copy do not reach the original.
        /// </summary>
        public ClientHello(ClientHello other) : this()
        {
            protocolVersion_ = other.protocolVersion_;
            dataVersion_ = other.dataVersion_;
            displayName_ = other.displayName_;
            intent_ = other.intent_;
            roomCode_ = other.roomCode_;
            clientBuild_ = other.clientBuild_;
            installId_ = other.installId_;
            resumeToken_ = other.resumeToken_;
            campaignResume_ = other.campaignResume_ != null ? other.campaignResume_.Clone() : null;
            _unknownFields = Google.Protobuf.UnknownFieldSet.Clone(other._unknownFields);
        }

        public ClientHello Clone() => new ClientHello(this);

        public uint ProtocolVersion
        {
            get => protocolVersion_;
            set => protocolVersion_ = value;
        }

        public string DataVersion
        {
            get => dataVersion_;
            // CheckNotNull throws on null, so a caller clears the field by assigning "" instead.
            set => dataVersion_ = Google.Protobuf.ProtoPreconditions.CheckNotNull(value, "value");
        }

        public string DisplayName
        {
            get => displayName_;
            set => displayName_ = Google.Protobuf.ProtoPreconditions.CheckNotNull(value, "value");
        }

        public JoinIntent Intent
        {
            get => intent_;
            set => intent_ = value;
        }

        public string RoomCode
        {
            get => roomCode_;
            set => roomCode_ = Google.Protobuf.ProtoPreconditions.CheckNotNull(value, "value");
        }

        public string ClientBuild
        {
            get => clientBuild_;
            set => clientBuild_ = Google.Protobuf.ProtoPreconditions.CheckNotNull(value, "value");
        }

        public string InstallId
        {
            get => installId_;
            set => installId_ = Google.Protobuf.ProtoPreconditions.CheckNotNull(value, "value");
        }

        public string ResumeToken
        {
            get => resumeToken_;
            set => resumeToken_ = Google.Protobuf.ProtoPreconditions.CheckNotNull(value, "value");
        }

        public CampaignResume CampaignResume
        {
            get => campaignResume_;
            // Null is accepted and marks the nested message absent; a non-null instance is stored
            // by reference, so the caller's later edits to it show up in this message.
            set => campaignResume_ = value;
        }

        public override bool Equals(object other) => Equals(other as ClientHello);
        /// <summary>
        /// Compares field by field in field-number order, with strings by ordinal value and the
        /// nested message through object.Equals, which also covers both sides being null. Unknown
        /// fields take part too, so two messages with identical known fields but different unknown
        /// data are not equal.
        /// </summary>
        public bool Equals(ClientHello other)
        {
            if (other == null) return false;
            if (ReferenceEquals(other, this)) return true;
            if (ProtocolVersion != other.ProtocolVersion) return false;
            if (DataVersion != other.DataVersion) return false;
            if (DisplayName != other.DisplayName) return false;
            if (Intent != other.Intent) return false;
            if (RoomCode != other.RoomCode) return false;
            if (ClientBuild != other.ClientBuild) return false;
            if (InstallId != other.InstallId) return false;
            if (ResumeToken != other.ResumeToken) return false;
            if (!object.Equals(CampaignResume, other.CampaignResume)) return false;
            return object.Equals(_unknownFields, other._unknownFields);
        }

        public override int GetHashCode()
        {
            // Starts at 1 and XORs in the hash of each non-default field. Because XOR ignores
            // order, swapping values between fields, such as DataVersion "a" with DisplayName "b",
            // gives the same hash, but Equals still tells those messages apart.
            int hash = 1;
            if (ProtocolVersion != 0) hash ^= ProtocolVersion.GetHashCode();
            if (DataVersion.Length != 0) hash ^= DataVersion.GetHashCode();
            if (DisplayName.Length != 0) hash ^= DisplayName.GetHashCode();
            if (Intent != 0) hash ^= Intent.GetHashCode();
            if (RoomCode.Length != 0) hash ^= RoomCode.GetHashCode();
            if (ClientBuild.Length != 0) hash ^= ClientBuild.GetHashCode();
            if (InstallId.Length != 0) hash ^= InstallId.GetHashCode();
            if (ResumeToken.Length != 0) hash ^= ResumeToken.GetHashCode();
            if (campaignResume_ != null) hash ^= CampaignResume.GetHashCode();
            if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
            return hash;
        }

        public override string ToString() => Google.Protobuf.JsonFormatter.ToDiagnosticString(this);
        public void WriteTo(Google.Protobuf.CodedOutputStream output)
        {
            // WriteRawMessage routes back into InternalWriteTo through the IBufferMessage
            // interface.
            output.WriteRawMessage(this);
        }
        void Google.Protobuf.IBufferMessage.InternalWriteTo(ref Google.Protobuf.WriteContext output)
        {
            // Fields are written in field-number order, each only when non-default. For example,
            // ProtocolVersion 3 becomes the two bytes 08 03: the tag, then the varint value.
            if (ProtocolVersion != 0)
            {
                output.WriteRawTag(8);
                output.WriteUInt32(ProtocolVersion);
            }
            if (DataVersion.Length != 0)
            {
                output.WriteRawTag(18);
                output.WriteString(DataVersion);
            }
            if (DisplayName.Length != 0)
            {
                output.WriteRawTag(26);
                output.WriteString(DisplayName);
            }
            if (Intent != 0)
            {
                output.WriteRawTag(32);
                output.WriteEnum((int)Intent);
            }
            if (RoomCode.Length != 0)
            {
                output.WriteRawTag(42);
                output.WriteString(RoomCode);
            }
            if (ClientBuild.Length != 0)
            {
                output.WriteRawTag(50);
                output.WriteString(ClientBuild);
            }
            if (InstallId.Length != 0)
            {
                output.WriteRawTag(58);
                output.WriteString(InstallId);
            }
            if (ResumeToken.Length != 0)
            {
                output.WriteRawTag(74);
                output.WriteString(ResumeToken);
            }
            if (campaignResume_ != null)
            {
                // Tag 82 is (10 << 3) | 2; WriteMessage writes the nested message's length before
                // its body.
                output.WriteRawTag(82);
                output.WriteMessage(CampaignResume);
            }
            if (_unknownFields != null)
            {
                // Unknown fields are always appended after the known ones, whatever their position
                // in the input was.
                _unknownFields.WriteTo(ref output);
            }
        }

        /// <summary>
        /// Must apply exactly the same conditions as InternalWriteTo, or the byte count will not
        /// match what gets written. The leading 1 per field is its tag, which fits in one byte
        /// because every field number here is below 16. For example, DataVersion "abc" adds 1 + (1
        /// length byte + 3) = 5.
        /// </summary>
        public int CalculateSize()
        {
            int size = 0;
            if (ProtocolVersion != 0)
            {
                size += 1 + Google.Protobuf.CodedOutputStream.ComputeUInt32Size(ProtocolVersion);
            }
            if (DataVersion.Length != 0)
            {
                size += 1 + Google.Protobuf.CodedOutputStream.ComputeStringSize(DataVersion);
            }
            if (DisplayName.Length != 0)
            {
                size += 1 + Google.Protobuf.CodedOutputStream.ComputeStringSize(DisplayName);
            }
            if (Intent != 0)
            {
                // The enum is sized as an int, so a negative value would take ten bytes, as
                // protobuf encodes negative ints.
                size += 1 + Google.Protobuf.CodedOutputStream.ComputeEnumSize((int)Intent);
            }
            if (RoomCode.Length != 0)
            {
                size += 1 + Google.Protobuf.CodedOutputStream.ComputeStringSize(RoomCode);
            }
            if (ClientBuild.Length != 0)
            {
                size += 1 + Google.Protobuf.CodedOutputStream.ComputeStringSize(ClientBuild);
            }
            if (InstallId.Length != 0)
            {
                size += 1 + Google.Protobuf.CodedOutputStream.ComputeStringSize(InstallId);
            }
            if (ResumeToken.Length != 0)
            {
                size += 1 + Google.Protobuf.CodedOutputStream.ComputeStringSize(ResumeToken);
            }
            if (campaignResume_ != null)
            {
                size += 1 + Google.Protobuf.CodedOutputStream.ComputeMessageSize(CampaignResume);
            }
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        /// <summary>
        /// A field of other replaces this one only when other's value is non-default, so a merge
        /// can never reset a field to 0 or "". A null other leaves this message unchanged.
        /// </summary>
        public void MergeFrom(ClientHello other)
        {
            if (other == null)
            {
                return;
            }
            if (other.ProtocolVersion != 0)
            {
                ProtocolVersion = other.ProtocolVersion;
            }
            if (other.DataVersion.Length != 0)
            {
                DataVersion = other.DataVersion;
            }
            if (other.DisplayName.Length != 0)
            {
                DisplayName = other.DisplayName;
            }
            if (other.Intent != 0)
            {
                Intent = other.Intent;
            }
            if (other.RoomCode.Length != 0)
            {
                RoomCode = other.RoomCode;
            }
            if (other.ClientBuild.Length != 0)
            {
                ClientBuild = other.ClientBuild;
            }
            if (other.InstallId.Length != 0)
            {
                InstallId = other.InstallId;
            }
            if (other.ResumeToken.Length != 0)
            {
                ResumeToken = other.ResumeToken;
            }
            if (other.campaignResume_ != null)
            {
                if (campaignResume_ == null)
                {
                    // An empty instance is created first and other's nested message is merged into
                    // it, so this message never shares other's nested instance.
                    CampaignResume = new CampaignResume();
                }
                CampaignResume.MergeFrom(other.CampaignResume);
            }
            // Combines both sets of unknown fields; the result stays null only if both are null.
            _unknownFields = Google.Protobuf.UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        public void MergeFrom(Google.Protobuf.CodedInputStream input)
        {
            input.ReadRawMessage(this);
        }
        void Google.Protobuf.IBufferMessage.InternalMergeFrom(ref Google.Protobuf.ParseContext input)
        {
            uint tag;
            // ReadTag returns 0 at the end of input, which ends the loop. When a scalar or string
            // field appears twice, the later value wins.
            while ((tag = input.ReadTag()) != 0)
            {
                switch (tag)
                {
                    default:
                        // Any tag not listed below lands here. That includes a known field number
                        // sent with a different wire type, such as field 1 as length-delimited
                        // (tag 10), which is kept as unknown data rather than read.
                        _unknownFields = Google.Protobuf.UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 8:
                    {
                        ProtocolVersion = input.ReadUInt32();
                        break;
                    }
                    case 18:
                    {
                        DataVersion = input.ReadString();
                        break;
                    }
                    case 26:
                    {
                        DisplayName = input.ReadString();
                        break;
                    }
                    case 32:
                    {
                        // The raw int is cast to the enum as it is, so a number with no named
                        // JoinIntent member is kept rather than rejected.
                        Intent = (JoinIntent)input.ReadEnum();
                        break;
                    }
                    case 42:
                    {
                        RoomCode = input.ReadString();
                        break;
                    }
                    case 50:
                    {
                        ClientBuild = input.ReadString();
                        break;
                    }
                    case 58:
                    {
                        InstallId = input.ReadString();
                        break;
                    }
                    case 74:
                    {
                        ResumeToken = input.ReadString();
                        break;
                    }
                    case 82:
                    {
                        // Reads into the existing nested message when there is one, so repeated
                        // occurrences of field 10 merge together instead of replacing each other.
                        if (campaignResume_ == null)
                        {
                            CampaignResume = new CampaignResume();
                        }
                        input.ReadMessage(CampaignResume);
                        break;
                    }
                }
            }
        }
    }
}

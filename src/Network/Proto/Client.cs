using System;
using Google.Protobuf;
using Google.Protobuf.Collections;

namespace CallaDex.Network.Proto
{
    public sealed class UpgradesState : IMessage<UpgradesState>, IDeepCloneable<UpgradesState>, IBufferMessage
    {
        #region Fields
        private UnknownFieldSet _unknownFields;

        public const int VersionFieldNumber = 1;
        private uint version_;

        public const int PointsFieldNumber = 2;
        private int points_;

        public const int UpgradesFieldNumber = 3;
        private static readonly FieldCodec<UpgradeState> _repeated_upgrades_codec
            = FieldCodec.ForMessage(26, UpgradeState.Parser);
        private readonly RepeatedField<UpgradeState> upgrades_ = new RepeatedField<UpgradeState>();
        #endregion

        #region Constructors
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public UpgradesState() { }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public UpgradesState(UpgradesState other) : this()
        {
            version_ = other.version_;
            points_ = other.points_;
            upgrades_ = other.upgrades_.Clone();
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public UpgradesState Clone()
        {
            return new UpgradesState(this);
        }
        #endregion

        #region Parsing
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Major Code Smell", "S2386:MutableCollection", Justification = "ProtoBuf", Scope = "member")]
        public static Google.Protobuf.MessageParser<UpgradesState> Parser { get { return _parser; } }
        private static readonly MessageParser<UpgradesState> _parser
            = new MessageParser<UpgradesState>(() => new UpgradesState());

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static Google.Protobuf.Reflection.MessageDescriptor Descriptor
        {
            get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[82]; }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        Google.Protobuf.Reflection.MessageDescriptor Google.Protobuf.IMessage.Descriptor
        {
            get { return Descriptor; }
        }
        #endregion

        #region Properties
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public uint Version
        {
            get { return version_; }
            set { version_ = value; }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public int Points
        {
            get { return points_; }
            set { points_ = value; }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Major Code Smell", "S2365:Properties should not make collection or array copies", Justification = "ProtoBuf", Scope = "member")]
        public RepeatedField<UpgradeState> Upgrades
        {
            get { return upgrades_; }
        }
        #endregion

        #region Equality
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as UpgradesState);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool Equals(UpgradesState other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(other, this))
            {
                return true;
            }
            if (Version != other.Version) return false;
            if (Points != other.Points) return false;
            if(!upgrades_.Equals(other.upgrades_)) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (Version != 0) hash ^= Version.GetHashCode();
            if (Points != 0) hash ^= Points.GetHashCode();
            hash ^= upgrades_.GetHashCode();
            if (_unknownFields != null)
            {
                hash ^= _unknownFields.GetHashCode();
            }
            return hash;
        }
        #endregion

        #region ToString
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override string ToString()
        {
            return Google.Protobuf.JsonFormatter.ToDiagnosticString(this);
        }
        #endregion


        #region Serialization

        [System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void Google.Protobuf.IBufferMessage.InternalWriteTo(ref Google.Protobuf.WriteContext output)
        {
            if (Version != 0)
            {
                output.WriteRawTag(8);
                output.WriteUInt32(Version);
            }
            if (Points != 0)
            {
                output.WriteRawTag(16);
                output.WriteInt32(Points);
            }
            upgrades_.WriteTo(ref output, _repeated_upgrades_codec);
            if (_unknownFields != null)
            {
                _unknownFields.WriteTo(ref output);
            }
        }

        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        [System.Diagnostics.DebuggerNonUserCode]
        public void WriteTo(Google.Protobuf.CodedOutputStream output)
        {
            output.WriteRawMessage(this);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            int size = 0;
            if (Version != 0)
            {
                size += 1 + CodedOutputStream.ComputeUInt32Size(Version);
            }
            if (Points != 0)
            {
                size += 1 + CodedOutputStream.ComputeInt32Size(Points);
            }
            size += upgrades_.CalculateSize(_repeated_upgrades_codec);
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(UpgradesState other)
        {
            if (ReferenceEquals(other, null))
            {
                return;
            }
            if (other.Version != 0)
            {
                Version = other.Version;
            }
            if (other.Points != 0)
            {
                Points = other.Points;
            }
            upgrades_.Add(other.upgrades_);
            _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(Google.Protobuf.CodedInputStream input)
        {
            input.ReadRawMessage(this);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void Google.Protobuf.IBufferMessage.InternalMergeFrom(ref Google.Protobuf.ParseContext input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                switch (tag)
                {
                    default:
                      _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                      break;

                    case 8: {
                        Version = input.ReadUInt32();
                        break;
                    }
                    case 16: {
                        Points = input.ReadInt32();
                        break;
                    }
                    case 26: {
                        upgrades_.AddEntriesFrom(ref input, _repeated_upgrades_codec);
                        break;
                    }
                }
            }
        }
        #endregion

    }

    public sealed class MaintenanceState : IMessage<MaintenanceState>, IDeepCloneable<MaintenanceState>, IBufferMessage
    {
        #region Fields
        private UnknownFieldSet _unknownFields;

        public const int InsideCountFieldNumber = 1;
        private int insideCount_;

        public const int TotalFieldNumber = 2;
        private int total_;

        public const int EndServerTimeFieldNumber = 3;
        private double endServerTime_;
        #endregion

        #region Constructors
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public MaintenanceState() { }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public MaintenanceState(MaintenanceState other) : this()
        {
            insideCount_ = other.insideCount_;
            total_ = other.total_;
            endServerTime_ = other.endServerTime_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public MaintenanceState Clone()
        {
            return new MaintenanceState(this);
        }
        #endregion

        #region Parsing
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Major Code Smell", "S2386:MutableCollection", Justification = "ProtoBuf", Scope = "member")]
        public static Google.Protobuf.MessageParser<MaintenanceState> Parser { get { return _parser; } }
        private static readonly MessageParser<MaintenanceState> _parser
            = new MessageParser<MaintenanceState>(() => new MaintenanceState());

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static Google.Protobuf.Reflection.MessageDescriptor Descriptor
        {
            get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[83]; }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        Google.Protobuf.Reflection.MessageDescriptor Google.Protobuf.IMessage.Descriptor
        {
            get { return Descriptor; }
        }
        #endregion

        #region Properties
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public int InsideCount
        {
            get { return insideCount_; }
            set { insideCount_ = value; }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public int Total
        {
            get { return total_; }
            set { total_ = value; }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public double EndServerTime
        {
            get { return endServerTime_; }
            set { endServerTime_ = value; }
        }
        #endregion

        #region Equality
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as MaintenanceState);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool Equals(MaintenanceState other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(other, this))
            {
                return true;
            }
            if (InsideCount != other.InsideCount) return false;
            if (Total != other.Total) return false;
            if (!Google.Protobuf.Collections.ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(EndServerTime, other.EndServerTime)) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (InsideCount != 0) hash ^= InsideCount.GetHashCode();
            if (Total != 0) hash ^= Total.GetHashCode();
            if (EndServerTime != 0D) hash ^= Google.Protobuf.Collections.ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(EndServerTime);
            if (_unknownFields != null)
            {
                hash ^= _unknownFields.GetHashCode();
            }
            return hash;
        }
        #endregion

        #region ToString
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override string ToString()
        {
            return Google.Protobuf.JsonFormatter.ToDiagnosticString(this);
        }
        #endregion


        #region Serialization

        [System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void Google.Protobuf.IBufferMessage.InternalWriteTo(ref Google.Protobuf.WriteContext output)
        {
            if (InsideCount != 0)
            {
                output.WriteRawTag(8);
                output.WriteInt32(InsideCount);
            }
            if (Total != 0)
            {
                output.WriteRawTag(16);
                output.WriteInt32(Total);
            }
            if (EndServerTime != 0D)
            {
                output.WriteRawTag(25);
                output.WriteDouble(EndServerTime);
            }
            if (_unknownFields != null)
            {
                _unknownFields.WriteTo(ref output);
            }
        }

        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        [System.Diagnostics.DebuggerNonUserCode]
        public void WriteTo(Google.Protobuf.CodedOutputStream output)
        {
            output.WriteRawMessage(this);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            int size = 0;
            if (InsideCount != 0)
            {
                size += 1 + CodedOutputStream.ComputeInt32Size(InsideCount);
            }
            if (Total != 0)
            {
                size += 1 + CodedOutputStream.ComputeInt32Size(Total);
            }
            if (EndServerTime != 0D)
            {
                size += 1 + 8;
            }
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(MaintenanceState other)
        {
            if (ReferenceEquals(other, null))
            {
                return;
            }
            if (other.InsideCount != 0)
            {
                InsideCount = other.InsideCount;
            }
            if (other.Total != 0)
            {
                Total = other.Total;
            }
            if (other.EndServerTime != 0D)
            {
                EndServerTime = other.EndServerTime;
            }
            _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(Google.Protobuf.CodedInputStream input)
        {
            input.ReadRawMessage(this);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void Google.Protobuf.IBufferMessage.InternalMergeFrom(ref Google.Protobuf.ParseContext input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                switch (tag)
                {
                    default:
                      _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                      break;

                    case 8: {
                        InsideCount = input.ReadInt32();
                        break;
                    }
                    case 16: {
                        Total = input.ReadInt32();
                        break;
                    }
                    case 25: {
                        EndServerTime = input.ReadDouble();
                        break;
                    }
                }
            }
        }
        #endregion

    }

    public sealed class MaintenanceReady : IMessage<MaintenanceReady>, IDeepCloneable<MaintenanceReady>, IBufferMessage
    {
        #region Fields
        private UnknownFieldSet _unknownFields;

        public const int InsideFieldNumber = 1;
        private bool inside_;
        #endregion

        #region Constructors
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public MaintenanceReady() { }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public MaintenanceReady(MaintenanceReady other) : this()
        {
            inside_ = other.inside_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public MaintenanceReady Clone()
        {
            return new MaintenanceReady(this);
        }
        #endregion

        #region Parsing
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Major Code Smell", "S2386:MutableCollection", Justification = "ProtoBuf", Scope = "member")]
        public static Google.Protobuf.MessageParser<MaintenanceReady> Parser { get { return _parser; } }
        private static readonly MessageParser<MaintenanceReady> _parser
            = new MessageParser<MaintenanceReady>(() => new MaintenanceReady());

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static Google.Protobuf.Reflection.MessageDescriptor Descriptor
        {
            get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[84]; }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        Google.Protobuf.Reflection.MessageDescriptor Google.Protobuf.IMessage.Descriptor
        {
            get { return Descriptor; }
        }
        #endregion

        #region Properties
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool Inside
        {
            get { return inside_; }
            set { inside_ = value; }
        }
        #endregion

        #region Equality
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as MaintenanceReady);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool Equals(MaintenanceReady other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(other, this))
            {
                return true;
            }
            if (Inside != other.Inside) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (Inside != false) hash ^= Inside.GetHashCode();
            if (_unknownFields != null)
            {
                hash ^= _unknownFields.GetHashCode();
            }
            return hash;
        }
        #endregion

        #region ToString
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override string ToString()
        {
            return Google.Protobuf.JsonFormatter.ToDiagnosticString(this);
        }
        #endregion


        #region Serialization

        [System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void Google.Protobuf.IBufferMessage.InternalWriteTo(ref Google.Protobuf.WriteContext output)
        {
            if (Inside != false)
            {
                output.WriteRawTag(8);
                output.WriteBool(Inside);
            }
            if (_unknownFields != null)
            {
                _unknownFields.WriteTo(ref output);
            }
        }

        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        [System.Diagnostics.DebuggerNonUserCode]
        public void WriteTo(Google.Protobuf.CodedOutputStream output)
        {
            output.WriteRawMessage(this);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            int size = 0;
            if (Inside != false)
            {
                size += 1 + 1;
            }
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(MaintenanceReady other)
        {
            if (ReferenceEquals(other, null))
            {
                return;
            }
            if (other.Inside != false)
            {
                Inside = other.Inside;
            }
            _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(Google.Protobuf.CodedInputStream input)
        {
            input.ReadRawMessage(this);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void Google.Protobuf.IBufferMessage.InternalMergeFrom(ref Google.Protobuf.ParseContext input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                switch (tag)
                {
                    default:
                      _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                      break;

                    case 8: {
                        Inside = input.ReadBool();
                        break;
                    }
                }
            }
        }
        #endregion

    }

    public sealed class ReturnToRoom : IMessage<ReturnToRoom>, IDeepCloneable<ReturnToRoom>, IBufferMessage
    {
        #region Fields
        private UnknownFieldSet _unknownFields;
        #endregion

        #region Constructors
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public ReturnToRoom() { }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public ReturnToRoom(ReturnToRoom other) : this()
        {
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public ReturnToRoom Clone()
        {
            return new ReturnToRoom(this);
        }
        #endregion

        #region Parsing
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Major Code Smell", "S2386:MutableCollection", Justification = "ProtoBuf", Scope = "member")]
        public static Google.Protobuf.MessageParser<ReturnToRoom> Parser { get { return _parser; } }
        private static readonly MessageParser<ReturnToRoom> _parser
            = new MessageParser<ReturnToRoom>(() => new ReturnToRoom());

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static Google.Protobuf.Reflection.MessageDescriptor Descriptor
        {
            get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[85]; }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        Google.Protobuf.Reflection.MessageDescriptor Google.Protobuf.IMessage.Descriptor
        {
            get { return Descriptor; }
        }
        #endregion

        #region Equality
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as ReturnToRoom);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool Equals(ReturnToRoom other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(other, this))
            {
                return true;
            }
            return Equals(_unknownFields, other._unknownFields);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (_unknownFields != null)
            {
                hash ^= _unknownFields.GetHashCode();
            }
            return hash;
        }
        #endregion

        #region ToString
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override string ToString()
        {
            return Google.Protobuf.JsonFormatter.ToDiagnosticString(this);
        }
        #endregion


        #region Serialization

        [System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void Google.Protobuf.IBufferMessage.InternalWriteTo(ref Google.Protobuf.WriteContext output)
        {
            if (_unknownFields != null)
            {
                _unknownFields.WriteTo(ref output);
            }
        }

        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        [System.Diagnostics.DebuggerNonUserCode]
        public void WriteTo(Google.Protobuf.CodedOutputStream output)
        {
            output.WriteRawMessage(this);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            int size = 0;
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(ReturnToRoom other)
        {
            if (ReferenceEquals(other, null))
            {
                return;
            }
            _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(Google.Protobuf.CodedInputStream input)
        {
            input.ReadRawMessage(this);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void Google.Protobuf.IBufferMessage.InternalMergeFrom(ref Google.Protobuf.ParseContext input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                switch (tag)
                {
                    default:
                      _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                      break;
                }
            }
        }
        #endregion

    }
}

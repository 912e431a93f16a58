using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using Google.Protobuf;
using Google.Protobuf.Reflection;

namespace CallaDex.Network.Proto
{
    public sealed class RunTeamEconomy : IMessage<RunTeamEconomy>, IMessage, IEquatable<RunTeamEconomy>, IDeepCloneable<RunTeamEconomy>, IBufferMessage
    {
        private static readonly MessageParser<RunTeamEconomy> _parser = new MessageParser<RunTeamEconomy>(() => new RunTeamEconomy());

        private UnknownFieldSet _unknownFields;

        public const int AcornsEarnedFieldNumber = 1;
        private int acornsEarned_;

        public const int AcornsSpentFieldNumber = 2;
        private int acornsSpent_;

        public const int AcornsRefundedFieldNumber = 3;
        private int acornsRefunded_;

        public const int FinalBalanceFieldNumber = 4;
        private int finalBalance_;

        public const int RetriesFieldNumber = 5;
        private int retries_;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<RunTeamEconomy> Parser => _parser;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor => DravivanReflection.Descriptor.MessageTypes[87];

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor => Descriptor;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public RunTeamEconomy()
        {
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public RunTeamEconomy(RunTeamEconomy other) : this()
        {
            acornsEarned_ = other.acornsEarned_;
            acornsSpent_ = other.acornsSpent_;
            acornsRefunded_ = other.acornsRefunded_;
            finalBalance_ = other.finalBalance_;
            retries_ = other.retries_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public RunTeamEconomy Clone()
        {
            return new RunTeamEconomy(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int AcornsEarned
        {
            get { return acornsEarned_; }
            set { acornsEarned_ = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int AcornsSpent
        {
            get { return acornsSpent_; }
            set { acornsSpent_ = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int AcornsRefunded
        {
            get { return acornsRefunded_; }
            set { acornsRefunded_ = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int FinalBalance
        {
            get { return finalBalance_; }
            set { finalBalance_ = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int Retries
        {
            get { return retries_; }
            set { retries_ = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as RunTeamEconomy);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(RunTeamEconomy other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(other, this)) return true;
            if (AcornsEarned != other.AcornsEarned) return false;
            if (AcornsSpent != other.AcornsSpent) return false;
            if (AcornsRefunded != other.AcornsRefunded) return false;
            if (FinalBalance != other.FinalBalance) return false;
            if (Retries != other.Retries) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (AcornsEarned != 0) hash ^= AcornsEarned.GetHashCode();
            if (AcornsSpent != 0) hash ^= AcornsSpent.GetHashCode();
            if (AcornsRefunded != 0) hash ^= AcornsRefunded.GetHashCode();
            if (FinalBalance != 0) hash ^= FinalBalance.GetHashCode();
            if (Retries != 0) hash ^= Retries.GetHashCode();
            if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
            return hash;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override string ToString()
        {
            return JsonFormatter.ToDiagnosticString(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void WriteTo(CodedOutputStream output)
        {
            output.WriteRawMessage(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        void IBufferMessage.InternalWriteTo(ref WriteContext output)
        {
            if (AcornsEarned != 0)
            {
                output.WriteRawTag(8);
                output.WriteInt32(AcornsEarned);
            }
            if (AcornsSpent != 0)
            {
                output.WriteRawTag(16);
                output.WriteInt32(AcornsSpent);
            }
            if (AcornsRefunded != 0)
            {
                output.WriteRawTag(24);
                output.WriteInt32(AcornsRefunded);
            }
            if (FinalBalance != 0)
            {
                output.WriteRawTag(32);
                output.WriteInt32(FinalBalance);
            }
            if (Retries != 0)
            {
                output.WriteRawTag(40);
                output.WriteInt32(Retries);
            }
            if (_unknownFields != null)
            {
                _unknownFields.WriteTo(ref output);
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            int size = 0;
            if (AcornsEarned != 0) size += 1 + CodedOutputStream.ComputeInt32Size(AcornsEarned);
            if (AcornsSpent != 0) size += 1 + CodedOutputStream.ComputeInt32Size(AcornsSpent);
            if (AcornsRefunded != 0) size += 1 + CodedOutputStream.ComputeInt32Size(AcornsRefunded);
            if (FinalBalance != 0) size += 1 + CodedOutputStream.ComputeInt32Size(FinalBalance);
            if (Retries != 0) size += 1 + CodedOutputStream.ComputeInt32Size(Retries);
            if (_unknownFields != null) size += _unknownFields.CalculateSize();
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(RunTeamEconomy other)
        {
            if (other == null) return;
            if (other.AcornsEarned != 0) AcornsEarned = other.AcornsEarned;
            if (other.AcornsSpent != 0) AcornsSpent = other.AcornsSpent;
            if (other.AcornsRefunded != 0) AcornsRefunded = other.AcornsRefunded;
            if (other.FinalBalance != 0) FinalBalance = other.FinalBalance;
            if (other.Retries != 0) Retries = other.Retries;
            _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(CodedInputStream input)
        {
            input.ReadRawMessage(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        void IBufferMessage.InternalMergeFrom(ref ParseContext input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                switch (tag)
                {
                    case 8:
                        AcornsEarned = input.ReadInt32();
                        break;
                    case 16:
                        AcornsSpent = input.ReadInt32();
                        break;
                    case 24:
                        AcornsRefunded = input.ReadInt32();
                        break;
                    case 32:
                        FinalBalance = input.ReadInt32();
                        break;
                    case 40:
                        Retries = input.ReadInt32();
                        break;
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                }
            }
        }
    }
}

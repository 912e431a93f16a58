/*
 * Defines two protobuf wire messages: one carries a single unsigned entity id, and the other
 * carries two direction components, two target coordinates and a flag. Both classes follow the
 * same pattern. Encoding goes from WriteTo through the library's raw-message writer into
 * InternalWriteTo. Decoding goes from MergeFrom(CodedInputStream) into InternalMergeFrom, which
 * loops over tags until the input ends. Fields holding their default value (zero or false) are
 * skipped on write, count as zero bytes in CalculateSize and add nothing to the hash, so those
 * three methods must stay in step; unrecognised tags are kept and written back out.
 */
using System;
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;

namespace CallaDex.Network.Proto
{
    /// <summary>
    /// Message with a single field, number 1; an id of 0 is the default and is never put on the
    /// wire.
    /// </summary>
    public sealed class PickupItem : IMessage<PickupItem>, IEquatable<PickupItem>, IDeepCloneable<PickupItem>, IBufferMessage
    {
        /// <summary>
        /// The shared parser builds a fresh instance for each parse, so parsed messages never share
        /// field state.
        /// </summary>
        private static readonly MessageParser<PickupItem> _parser = new MessageParser<PickupItem>(() => new PickupItem());
        /// <summary>
        /// Holds input fields whose tags this class does not handle; it stays null until one is
        /// seen, and every method that uses it checks for null first.
        /// </summary>
        private UnknownFieldSet _unknownFields;

        public const int EntityIdFieldNumber = 1;
        private uint entityId_;

        public static MessageParser<PickupItem> Parser
        {
            get { return _parser; }
        }

        public static MessageDescriptor Descriptor
        {
            // Returns entry 57 of the message types listed by DravivanReflection, so this class
            // and its descriptor are linked only by that position.
            get { return DravivanReflection.Descriptor.MessageTypes[57]; }
        }

        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        public PickupItem()
        {
        }

        /// <summary>
        /// Copy constructor behind Clone: the id is a plain value copied directly, while the
        /// unknown fields are cloned so the copy can change without touching the source.
        /// </summary>
        public PickupItem(PickupItem other) : this()
        {
            entityId_ = other.entityId_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        public PickupItem Clone()
        {
            return new PickupItem(this);
        }

        public uint EntityId
        {
            get { return entityId_; }
            set { entityId_ = value; }
        }

        public override bool Equals(object other)
        {
            return Equals(other as PickupItem);
        }

        public bool Equals(PickupItem other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(other, this))
            {
                return true;
            }
            if (EntityId != other.EntityId) return false;
            // Unknown fields take part in equality, so two messages with the same id but different
            // unrecognised data are not equal.
            return Equals(_unknownFields, other._unknownFields);
        }

        public override int GetHashCode()
        {
            // Starts at 1 and XORs in only non-default values, so a message with id 0 and no
            // unknown fields hashes to 1, in line with Equals for default instances.
            int hash = 1;
            if (EntityId != 0) hash ^= EntityId.GetHashCode();
            if (_unknownFields != null)
            {
                hash ^= _unknownFields.GetHashCode();
            }
            return hash;
        }

        public override string ToString()
        {
            return JsonFormatter.ToDiagnosticString(this);
        }

        public void WriteTo(CodedOutputStream output)
        {
            output.WriteRawMessage(this);
        }

        void IBufferMessage.InternalWriteTo(ref WriteContext output)
        {
            // Tag 8 is field number 1 shifted left three bits with wire type 0 (varint); the id
            // itself follows as a varint.
            if (EntityId != 0)
            {
                output.WriteRawTag(8);
                output.WriteUInt32(EntityId);
            }
            if (_unknownFields != null)
            {
                _unknownFields.WriteTo(ref output);
            }
        }

        public int CalculateSize()
        {
            int size = 0;
            if (EntityId != 0)
            {
                // One byte for tag 8 plus the varint length of the id; for example, id 300 takes
                // two varint bytes, giving 3 in all.
                size += 1 + CodedOutputStream.ComputeUInt32Size(EntityId);
            }
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        /// <summary>
        /// Copies the id only when it is non-zero, so a merge can never reset a set id back to 0;
        /// unknown fields from other are added to this message's set.
        /// </summary>
        public void MergeFrom(PickupItem other)
        {
            if (other == null)
            {
                return;
            }
            if (other.EntityId != 0)
            {
                EntityId = other.EntityId;
            }
            _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        public void MergeFrom(CodedInputStream input)
        {
            input.ReadRawMessage(this);
        }

        void IBufferMessage.InternalMergeFrom(ref ParseContext input)
        {
            uint tag;
            // ReadTag returns 0 at the end of the input, which ends the loop; if a field appears
            // twice in the input, the later value overwrites the earlier one.
            while ((tag = input.ReadTag()) != 0)
            {
                switch (tag)
                {
                    case 8:
                        EntityId = input.ReadUInt32();
                        break;
                    default:
                        // Any other tag, including field 1 sent with a different wire type, is
                        // stored rather than rejected, and WriteTo emits it again later.
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Message with four float fields (numbers 1 to 4) and a bool (number 5), all following the
    /// same default-skipping rules as PickupItem.
    /// </summary>
    public sealed class DropItem : IMessage<DropItem>, IEquatable<DropItem>, IDeepCloneable<DropItem>, IBufferMessage
    {
        private static readonly MessageParser<DropItem> _parser = new MessageParser<DropItem>(() => new DropItem());
        private UnknownFieldSet _unknownFields;

        public const int DirXFieldNumber = 1;
        private float dirX_;
        public const int DirZFieldNumber = 2;
        private float dirZ_;
        public const int TargetXFieldNumber = 3;
        private float targetX_;
        public const int TargetZFieldNumber = 4;
        private float targetZ_;
        public const int AimedFieldNumber = 5;
        private bool aimed_;

        public static MessageParser<DropItem> Parser
        {
            get { return _parser; }
        }

        public static MessageDescriptor Descriptor
        {
            // Entry 58 of the same DravivanReflection list, the position after PickupItem's.
            get { return DravivanReflection.Descriptor.MessageTypes[58]; }
        }

        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        public DropItem()
        {
        }

        public DropItem(DropItem other) : this()
        {
            dirX_ = other.dirX_;
            dirZ_ = other.dirZ_;
            targetX_ = other.targetX_;
            targetZ_ = other.targetZ_;
            aimed_ = other.aimed_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        public DropItem Clone()
        {
            return new DropItem(this);
        }

        public float DirX
        {
            get { return dirX_; }
            set { dirX_ = value; }
        }

        public float DirZ
        {
            get { return dirZ_; }
            set { dirZ_ = value; }
        }

        public float TargetX
        {
            get { return targetX_; }
            set { targetX_ = value; }
        }

        public float TargetZ
        {
            get { return targetZ_; }
            set { targetZ_ = value; }
        }

        public bool Aimed
        {
            get { return aimed_; }
            set { aimed_ = value; }
        }

        public override bool Equals(object other)
        {
            return Equals(other as DropItem);
        }

        public bool Equals(DropItem other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(other, this))
            {
                return true;
            }
            // Floats are compared by bit pattern: a NaN equals a NaN with the same bits, and -0.0
            // differs from 0.0, unlike with the == operator.
            var comparer = ProtobufEqualityComparers.BitwiseSingleEqualityComparer;
            if (!comparer.Equals(DirX, other.DirX)) return false;
            if (!comparer.Equals(DirZ, other.DirZ)) return false;
            if (!comparer.Equals(TargetX, other.TargetX)) return false;
            if (!comparer.Equals(TargetZ, other.TargetZ)) return false;
            if (Aimed != other.Aimed) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        public override int GetHashCode()
        {
            var comparer = ProtobufEqualityComparers.BitwiseSingleEqualityComparer;
            int hash = 1;
            // Follows the write path's test: a field equal to 0F, which includes -0.0, adds
            // nothing to the hash.
            if (DirX != 0F) hash ^= comparer.GetHashCode(DirX);
            if (DirZ != 0F) hash ^= comparer.GetHashCode(DirZ);
            if (TargetX != 0F) hash ^= comparer.GetHashCode(TargetX);
            if (TargetZ != 0F) hash ^= comparer.GetHashCode(TargetZ);
            if (Aimed) hash ^= Aimed.GetHashCode();
            if (_unknownFields != null)
            {
                hash ^= _unknownFields.GetHashCode();
            }
            return hash;
        }

        public override string ToString()
        {
            return JsonFormatter.ToDiagnosticString(this);
        }

        public void WriteTo(CodedOutputStream output)
        {
            output.WriteRawMessage(this);
        }

        void IBufferMessage.InternalWriteTo(ref WriteContext output)
        {
            // Floats are written as fixed 32-bit values with wire type 5, so each tag is the field
            // number times 8 plus 5: 13, 21, 29 and 37 for fields 1 to 4. A value of -0.0 compares
            // equal to 0F and is not written, so it decodes as 0.0.
            if (DirX != 0F)
            {
                output.WriteRawTag(13);
                output.WriteFloat(DirX);
            }
            if (DirZ != 0F)
            {
                output.WriteRawTag(21);
                output.WriteFloat(DirZ);
            }
            if (TargetX != 0F)
            {
                output.WriteRawTag(29);
                output.WriteFloat(TargetX);
            }
            if (TargetZ != 0F)
            {
                output.WriteRawTag(37);
                output.WriteFloat(TargetZ);
            }
            if (Aimed)
            {
                // Tag 40 is field 5 times 8 with wire type 0; false is the default and is left
                // out.
                output.WriteRawTag(40);
                output.WriteBool(Aimed);
            }
            if (_unknownFields != null)
            {
                _unknownFields.WriteTo(ref output);
            }
        }

        public int CalculateSize()
        {
            int size = 0;
            if (DirX != 0F)
            {
                // Each non-zero float costs one tag byte plus four fixed bytes, and a true bool
                // costs one tag byte plus one byte. A message with every field set and no unknown
                // fields is therefore 4 × 5 + 2 = 22 bytes.
                size += 1 + 4;
            }
            if (DirZ != 0F)
            {
                size += 1 + 4;
            }
            if (TargetX != 0F)
            {
                size += 1 + 4;
            }
            if (TargetZ != 0F)
            {
                size += 1 + 4;
            }
            if (Aimed)
            {
                size += 1 + 1;
            }
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        public void MergeFrom(DropItem other)
        {
            if (other == null)
            {
                return;
            }
            // As in PickupItem, only non-default values from other overwrite this message, so a
            // zero coordinate or a false Aimed in other leaves the current value in place.
            if (other.DirX != 0F)
            {
                DirX = other.DirX;
            }
            if (other.DirZ != 0F)
            {
                DirZ = other.DirZ;
            }
            if (other.TargetX != 0F)
            {
                TargetX = other.TargetX;
            }
            if (other.TargetZ != 0F)
            {
                TargetZ = other.TargetZ;
            }
            if (other.Aimed)
            {
                Aimed = other.Aimed;
            }
            _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        public void MergeFrom(CodedInputStream input)
        {
            input.ReadRawMessage(this);
        }

        void IBufferMessage.InternalMergeFrom(ref ParseContext input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                switch (tag)
                {
                    // Each case matches the exact tag that InternalWriteTo produces; a float field
                    // arriving with another wire type falls through to the unknown fields.
                    case 13:
                        DirX = input.ReadFloat();
                        break;
                    case 21:
                        DirZ = input.ReadFloat();
                        break;
                    case 29:
                        TargetX = input.ReadFloat();
                        break;
                    case 37:
                        TargetZ = input.ReadFloat();
                        break;
                    case 40:
                        Aimed = input.ReadBool();
                        break;
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                }
            }
        }
    }
}

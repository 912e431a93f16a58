/*
 * Defines two protobuf message types: CartState holds nine scalar fields for one cart, and
 * CartsState holds a version number plus ordered lists of CartState and FunctionalCartState
 * entries. Each type follows the same path: the static Parser builds an empty instance and fills
 * it through InternalMergeFrom, which dispatches on wire tags, while WriteTo goes through
 * InternalWriteTo to emit fields in field-number order. CalculateSize must predict exactly the
 * bytes InternalWriteTo produces. Following proto3 rules, a field holding its default value of
 * zero or false is neither written nor copied by MergeFrom. Fields with unrecognized tags are kept
 * in _unknownFields and written back out, so a round trip through this code preserves fields it
 * does not know.
 */
using System;
using System.Collections.Generic;
using Google.Protobuf;
using Google.Protobuf.Reflection;

namespace CallaDex.Network.Proto
{
    /// <summary>
    /// Mutable snapshot of one cart as proto3 scalar fields; nothing here locks, so instances
    /// shared between threads need outside coordination or a Clone per thread.
    /// </summary>
    public sealed class CartState : IMessage<CartState>, IEquatable<CartState>, IDeepCloneable<CartState>, IBufferMessage
    {
        /// <summary>
        /// One parser serves every parse; its factory lambda gives each parse a fresh empty
        /// CartState, which InternalMergeFrom then fills.
        /// </summary>
        private static readonly MessageParser<CartState> _parser = new MessageParser<CartState>(() => new CartState());
        /// <summary>
        /// Stays null until a field with an unrecognized tag is read, which is why each use either
        /// checks for null or passes it to UnknownFieldSet helpers that accept null.
        /// </summary>
        private UnknownFieldSet _unknownFields;

        public static MessageParser<CartState> Parser
        {
            get { return _parser; }
        }

        public static MessageDescriptor Descriptor
        {
            // Index into the message list of DravivanReflection.Descriptor. It must match this
            // type's position there, or reflection and JSON output describe the wrong message.
            get { return DravivanReflection.Descriptor.MessageTypes[70]; }
        }

        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        public CartState()
        {
        }

        /// <summary>
        /// Copies every scalar field by value and clones the unknown-field set, so later changes to
        /// the copy do not reach the original.
        /// </summary>
        public CartState(CartState other) : this()
        {
            cartIndex_ = other.cartIndex_;
            stone_ = other.stone_;
            sand_ = other.sand_;
            wood_ = other.wood_;
            upstream_ = other.upstream_;
            output_ = other.output_;
            processing_ = other.processing_;
            processStartedAt_ = other.processStartedAt_;
            processDuration_ = other.processDuration_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        public CartState Clone()
        {
            return new CartState(this);
        }

        /// <summary>Field number for the "cartIndex" field.</summary>
        public const int CartIndexFieldNumber = 1;
        private int cartIndex_;
        public int CartIndex
        {
            get { return cartIndex_; }
            set
            {
                cartIndex_ = value;
            }
        }

        /// <summary>Field number for the "stone" field.</summary>
        public const int StoneFieldNumber = 2;
        private int stone_;
        public int Stone
        {
            get { return stone_; }
            set
            {
                stone_ = value;
            }
        }

        /// <summary>Field number for the "sand" field.</summary>
        public const int SandFieldNumber = 3;
        private int sand_;
        public int Sand
        {
            get { return sand_; }
            set
            {
                sand_ = value;
            }
        }

        /// <summary>Field number for the "wood" field.</summary>
        public const int WoodFieldNumber = 4;
        private int wood_;
        public int Wood
        {
            get { return wood_; }
            set
            {
                wood_ = value;
            }
        }

        /// <summary>Field number for the "upstream" field.</summary>
        public const int UpstreamFieldNumber = 5;
        private int upstream_;
        public int Upstream
        {
            get { return upstream_; }
            set
            {
                upstream_ = value;
            }
        }

        /// <summary>Field number for the "output" field.</summary>
        public const int OutputFieldNumber = 6;
        private int output_;
        public int Output
        {
            get { return output_; }
            set
            {
                output_ = value;
            }
        }

        /// <summary>Field number for the "processing" field.</summary>
        public const int ProcessingFieldNumber = 7;
        private bool processing_;
        public bool Processing
        {
            get { return processing_; }
            set
            {
                processing_ = value;
            }
        }

        /// <summary>Field number for the "processStartedAt" field.</summary>
        public const int ProcessStartedAtFieldNumber = 8;
        /// <summary>
        /// Carried as a fixed 8-byte double on the wire and compared by bit pattern in Equals.
        /// </summary>
        private double processStartedAt_;
        public double ProcessStartedAt
        {
            get { return processStartedAt_; }
            set
            {
                processStartedAt_ = value;
            }
        }

        /// <summary>Field number for the "processDuration" field.</summary>
        public const int ProcessDurationFieldNumber = 9;
        /// <summary>
        /// Carried as a fixed 4-byte float on the wire and compared by bit pattern in Equals.
        /// </summary>
        private float processDuration_;
        public float ProcessDuration
        {
            get { return processDuration_; }
            set
            {
                processDuration_ = value;
            }
        }

        public override bool Equals(object other)
        {
            return Equals(other as CartState);
        }

        /// <summary>
        /// Compares field by field and then the unknown fields, so two messages that differ only in
        /// an unrecognized field are not equal.
        /// </summary>
        public bool Equals(CartState other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(other, this))
            {
                return true;
            }
            if (CartIndex != other.CartIndex) return false;
            if (Stone != other.Stone) return false;
            if (Sand != other.Sand) return false;
            if (Wood != other.Wood) return false;
            if (Upstream != other.Upstream) return false;
            if (Output != other.Output) return false;
            if (Processing != other.Processing) return false;
            // Floating fields compare by bit pattern: a NaN equals a NaN with the same bits, and
            // 0.0 and -0.0 are unequal.
            if (!Google.Protobuf.Collections.ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(ProcessStartedAt, other.ProcessStartedAt)) return false;
            if (!Google.Protobuf.Collections.ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(ProcessDuration, other.ProcessDuration)) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        /// <summary>
        /// XORs only non-default fields into a start value of 1, so equal messages get equal
        /// hashes; values can cancel, though, e.g. Stone = 3 and Sand = 3 give 1 ^ 3 ^ 3 = 1, the
        /// same hash as an empty message.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 1;
            if (CartIndex != 0) hash ^= CartIndex.GetHashCode();
            if (Stone != 0) hash ^= Stone.GetHashCode();
            if (Sand != 0) hash ^= Sand.GetHashCode();
            if (Wood != 0) hash ^= Wood.GetHashCode();
            if (Upstream != 0) hash ^= Upstream.GetHashCode();
            if (Output != 0) hash ^= Output.GetHashCode();
            if (Processing) hash ^= Processing.GetHashCode();
            if (ProcessStartedAt != 0D) hash ^= Google.Protobuf.Collections.ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(ProcessStartedAt);
            if (ProcessDuration != 0F) hash ^= Google.Protobuf.Collections.ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(ProcessDuration);
            if (_unknownFields != null)
            {
                hash ^= _unknownFields.GetHashCode();
            }
            return hash;
        }

        /// <summary>
        /// Renders JSON through the descriptor, so the output depends on Descriptor naming the
        /// right message.
        /// </summary>
        public override string ToString()
        {
            return JsonFormatter.ToDiagnosticString(this);
        }

        public void WriteTo(CodedOutputStream output)
        {
            output.WriteRawMessage(this);
        }

        /// <summary>
        /// Each tag is (field number &lt;&lt; 3) | wire type: 8 is field 1 as a varint, 65 = (8
        /// &lt;&lt; 3) | 1 is field 8 as fixed 64-bit, and 77 = (9 &lt;&lt; 3) | 5 is field 9 as
        /// fixed 32-bit. Fields go out in ascending field number and only when non-default.
        /// </summary>
        void IBufferMessage.InternalWriteTo(ref WriteContext output)
        {
            if (CartIndex != 0)
            {
                output.WriteRawTag(8);
                output.WriteInt32(CartIndex);
            }
            if (Stone != 0)
            {
                output.WriteRawTag(16);
                output.WriteInt32(Stone);
            }
            if (Sand != 0)
            {
                output.WriteRawTag(24);
                output.WriteInt32(Sand);
            }
            if (Wood != 0)
            {
                output.WriteRawTag(32);
                output.WriteInt32(Wood);
            }
            if (Upstream != 0)
            {
                output.WriteRawTag(40);
                output.WriteInt32(Upstream);
            }
            if (Output != 0)
            {
                output.WriteRawTag(48);
                output.WriteInt32(Output);
            }
            if (Processing)
            {
                output.WriteRawTag(56);
                output.WriteBool(Processing);
            }
            // A value of -0.0 compares equal to 0D here, so it is skipped and a reader sees 0.0.
            if (ProcessStartedAt != 0D)
            {
                output.WriteRawTag(65);
                output.WriteDouble(ProcessStartedAt);
            }
            if (ProcessDuration != 0F)
            {
                output.WriteRawTag(77);
                output.WriteFloat(ProcessDuration);
            }
            if (_unknownFields != null)
            {
                _unknownFields.WriteTo(ref output);
            }
        }

        /// <summary>
        /// Must agree byte for byte with InternalWriteTo, because the library uses this size for
        /// length prefixes, such as the one before each CartState inside CartsState. Every tag
        /// costs one byte since all field numbers here are below 16.
        /// </summary>
        public int CalculateSize()
        {
            int size = 0;
            if (CartIndex != 0)
            {
                // ComputeInt32Size gives the varint length: 1 byte for 0 to 127, 2 for 128 to
                // 16383, and 10 for any negative value, which int32 encodes sign-extended to 64
                // bits. For CartIndex = 200 this adds 1 + 2 = 3.
                size += 1 + CodedOutputStream.ComputeInt32Size(CartIndex);
            }
            if (Stone != 0)
            {
                size += 1 + CodedOutputStream.ComputeInt32Size(Stone);
            }
            if (Sand != 0)
            {
                size += 1 + CodedOutputStream.ComputeInt32Size(Sand);
            }
            if (Wood != 0)
            {
                size += 1 + CodedOutputStream.ComputeInt32Size(Wood);
            }
            if (Upstream != 0)
            {
                size += 1 + CodedOutputStream.ComputeInt32Size(Upstream);
            }
            if (Output != 0)
            {
                size += 1 + CodedOutputStream.ComputeInt32Size(Output);
            }
            if (Processing)
            {
                // One tag byte plus a one-byte varint for true; false is never written.
                size += 1 + 1;
            }
            if (ProcessStartedAt != 0D)
            {
                // One tag byte plus 8 fixed bytes, matching wire type 1.
                size += 1 + 8;
            }
            if (ProcessDuration != 0F)
            {
                // One tag byte plus 4 fixed bytes, matching wire type 5.
                size += 1 + 4;
            }
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        /// <summary>
        /// Copies only fields that are non-default in other, so a merge can set a value but never
        /// reset it to zero or false; merging Stone = 0 onto Stone = 5 leaves 5. A null other
        /// changes nothing.
        /// </summary>
        public void MergeFrom(CartState other)
        {
            if (other == null)
            {
                return;
            }
            if (other.CartIndex != 0)
            {
                CartIndex = other.CartIndex;
            }
            if (other.Stone != 0)
            {
                Stone = other.Stone;
            }
            if (other.Sand != 0)
            {
                Sand = other.Sand;
            }
            if (other.Wood != 0)
            {
                Wood = other.Wood;
            }
            if (other.Upstream != 0)
            {
                Upstream = other.Upstream;
            }
            if (other.Output != 0)
            {
                Output = other.Output;
            }
            if (other.Processing)
            {
                Processing = other.Processing;
            }
            if (other.ProcessStartedAt != 0D)
            {
                ProcessStartedAt = other.ProcessStartedAt;
            }
            if (other.ProcessDuration != 0F)
            {
                ProcessDuration = other.ProcessDuration;
            }
            // Unknown fields from both sides are combined rather than replaced.
            _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        /// <summary>
        /// Fields already set stay as they are unless the input carries them.
        /// </summary>
        public void MergeFrom(CodedInputStream input)
        {
            input.ReadRawMessage(this);
        }

        /// <summary>
        /// Loops until ReadTag returns 0, which marks the end of the input or of the enclosing
        /// length-delimited message. A field that appears more than once ends with its last value.
        /// </summary>
        void IBufferMessage.InternalMergeFrom(ref ParseContext input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                switch (tag)
                {
                    // Any tag not listed, including a known field number arriving with a different
                    // wire type, is stored in _unknownFields rather than dropped.
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 8:
                        CartIndex = input.ReadInt32();
                        break;
                    case 16:
                        Stone = input.ReadInt32();
                        break;
                    case 24:
                        Sand = input.ReadInt32();
                        break;
                    case 32:
                        Wood = input.ReadInt32();
                        break;
                    case 40:
                        Upstream = input.ReadInt32();
                        break;
                    case 48:
                        Output = input.ReadInt32();
                        break;
                    case 56:
                        Processing = input.ReadBool();
                        break;
                    case 65:
                        ProcessStartedAt = input.ReadDouble();
                        break;
                    case 77:
                        ProcessDuration = input.ReadFloat();
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Holds a version number and two ordered cart lists; the list fields are readonly and created
    /// once, so callers change their contents but cannot swap in another list.
    /// </summary>
    public sealed class CartsState : IMessage<CartsState>, IEquatable<CartsState>, IDeepCloneable<CartsState>, IBufferMessage
    {
        private static readonly MessageParser<CartsState> _parser = new MessageParser<CartsState>(() => new CartsState());
        private UnknownFieldSet _unknownFields;

        public static MessageParser<CartsState> Parser
        {
            get { return _parser; }
        }

        public static MessageDescriptor Descriptor
        {
            // Must match this type's position in DravivanReflection.Descriptor, as for CartState.
            get { return DravivanReflection.Descriptor.MessageTypes[71]; }
        }

        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        public CartsState()
        {
        }

        public CartsState(CartsState other) : this()
        {
            version_ = other.version_;
            // RepeatedField.Clone also clones each message element, so the copy's carts are
            // independent of the original's.
            carts_ = other.carts_.Clone();
            functionalCarts_ = other.functionalCarts_.Clone();
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        public CartsState Clone()
        {
            return new CartsState(this);
        }

        /// <summary>Field number for the "version" field.</summary>
        public const int VersionFieldNumber = 1;
        private uint version_;
        public uint Version
        {
            get { return version_; }
            set
            {
                version_ = value;
            }
        }

        /// <summary>Field number for the "carts" field.</summary>
        public const int CartsFieldNumber = 2;
        /// <summary>
        /// 18 = (2 &lt;&lt; 3) | 2, field 2 as length-delimited; the codec writes this tag before
        /// each CartState and reads one CartState per occurrence.
        /// </summary>
        private static readonly FieldCodec<CartState> _repeated_carts_codec = FieldCodec.ForMessage(18, CartState.Parser);
        private readonly Google.Protobuf.Collections.RepeatedField<CartState> carts_ = new Google.Protobuf.Collections.RepeatedField<CartState>();
        public Google.Protobuf.Collections.RepeatedField<CartState> Carts
        {
            get { return carts_; }
        }

        /// <summary>Field number for the "functional_carts" field.</summary>
        public const int FunctionalCartsFieldNumber = 3;
        /// <summary>
        /// 26 = (3 &lt;&lt; 3) | 2, field 3 as length-delimited, used the same way for each
        /// FunctionalCartState.
        /// </summary>
        private static readonly FieldCodec<FunctionalCartState> _repeated_functionalCarts_codec = FieldCodec.ForMessage(26, FunctionalCartState.Parser);
        private readonly Google.Protobuf.Collections.RepeatedField<FunctionalCartState> functionalCarts_ = new Google.Protobuf.Collections.RepeatedField<FunctionalCartState>();
        public Google.Protobuf.Collections.RepeatedField<FunctionalCartState> FunctionalCarts
        {
            get { return functionalCarts_; }
        }

        public override bool Equals(object other)
        {
            return Equals(other as CartsState);
        }

        public bool Equals(CartsState other)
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
            // List equality goes element by element in order, so the same carts in a different
            // order make the messages unequal.
            if (!carts_.Equals(other.carts_)) return false;
            if (!functionalCarts_.Equals(other.functionalCarts_)) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        public override int GetHashCode()
        {
            int hash = 1;
            if (Version != 0) hash ^= Version.GetHashCode();
            // Both lists are hashed even when empty, and their hashes depend on element order,
            // matching Equals.
            hash ^= carts_.GetHashCode();
            hash ^= functionalCarts_.GetHashCode();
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
            if (Version != 0)
            {
                output.WriteRawTag(8);
                output.WriteUInt32(Version);
            }
            // Each element becomes its own tag-18 record with a length prefix taken from its
            // CalculateSize; an empty list writes nothing.
            carts_.WriteTo(ref output, _repeated_carts_codec);
            functionalCarts_.WriteTo(ref output, _repeated_functionalCarts_codec);
            if (_unknownFields != null)
            {
                _unknownFields.WriteTo(ref output);
            }
        }

        public int CalculateSize()
        {
            int size = 0;
            if (Version != 0)
            {
                size += 1 + CodedOutputStream.ComputeUInt32Size(Version);
            }
            // Adds, for each element, the tag byte, the length varint and the element's own size.
            size += carts_.CalculateSize(_repeated_carts_codec);
            size += functionalCarts_.CalculateSize(_repeated_functionalCarts_codec);
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        /// <summary>
        /// Version is replaced only when other's is non-zero, while both lists are appended to:
        /// merging a state with two carts into one that already has three leaves five, and merging
        /// the same state twice repeats its entries.
        /// </summary>
        public void MergeFrom(CartsState other)
        {
            if (other == null)
            {
                return;
            }
            if (other.Version != 0)
            {
                Version = other.Version;
            }
            // The cast picks the Add overload that takes a sequence, so all of other's entries are
            // appended in order.
            carts_.Add((IEnumerable<CartState>)other.carts_);
            functionalCarts_.Add((IEnumerable<FunctionalCartState>)other.functionalCarts_);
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
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 8:
                        Version = input.ReadUInt32();
                        break;
                    case 18:
                        // Each tag-18 occurrence appends one CartState, so entries accumulate
                        // across the stream and onto any already in the list.
                        carts_.AddEntriesFrom(ref input, _repeated_carts_codec);
                        break;
                    case 26:
                        functionalCarts_.AddEntriesFrom(ref input, _repeated_functionalCarts_codec);
                        break;
                }
            }
        }
    }
}

/*
 * Holds one boss's state as a protocol buffers message and converts it to and from the binary wire
 * format. Twenty-two scalar and enum values sit in private backing fields behind plain properties.
 * InternalWriteTo, CalculateSize and InternalMergeFrom walk these fields in field-number order,
 * and each of them skips a field that holds its default: zero, false, the empty string, or the
 * enum member used as the default. Tags the parser does not recognise are kept in _unknownFields,
 * so Clone, MergeFrom and WriteTo pass them on unchanged. WriteTo and MergeFrom(CodedInputStream)
 * only hand off to the buffer-based IBufferMessage methods, which do the encoding and decoding.
 */
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
#region Designer generated code

namespace CallaDex.Network.Proto {

  public sealed partial class BossState : pb::IMessage<BossState>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Shared parser for all callers. Its factory builds an empty BossState, which parsing then
    /// fills through InternalMergeFrom.
    /// </summary>
    private static readonly pb::MessageParser<BossState> _parser = new pb::MessageParser<BossState>(() => new BossState());
    /// <summary>
    /// Holds fields read from input whose tags match no case in InternalMergeFrom. It stays null
    /// until the first such field arrives, so every use below either checks for null or passes it
    /// to an UnknownFieldSet helper.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<BossState> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Looks up the descriptor at position 103 in the reflection class's list of message types,
      // so that position must stay in step with the list.
      get { return global::CallaDex.Network.Proto.DravivanReflection.Descriptor.MessageTypes[103]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      // Explicit IMessage member that forwards to the static Descriptor, so lookups through the
      // interface and through the type return the same descriptor.
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public BossState() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public BossState(BossState other) : this() {
      // Every field is a value type or an immutable string, so plain assignment gives an
      // independent copy. Only the unknown-field set needs an explicit clone.
      instanceId_ = other.instanceId_;
      kind_ = other.kind_;
      encounterId_ = other.encounterId_;
      phase_ = other.phase_;
      hp_ = other.hp_;
      maxHp_ = other.maxHp_;
      x_ = other.x_;
      z_ = other.z_;
      yaw_ = other.yaw_;
      targetClientId_ = other.targetClientId_;
      firstTargetClientId_ = other.firstTargetClientId_;
      awakeAt_ = other.awakeAt_;
      diedAt_ = other.diedAt_;
      attack_ = other.attack_;
      attackPhase_ = other.attackPhase_;
      attackYaw_ = other.attackYaw_;
      attackStartedAt_ = other.attackStartedAt_;
      strikeAt_ = other.strikeAt_;
      attackEndAt_ = other.attackEndAt_;
      stunImmuneUntil_ = other.stunImmuneUntil_;
      rewarded_ = other.rewarded_;
      chargeBlocked_ = other.chargeBlocked_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public BossState Clone() {
      // Deep copy through the copy constructor. Changing the clone afterwards leaves this instance
      // untouched.
      return new BossState(this);
    }

    /// <summary>Field number for the "instance_id" field.</summary>
    public const int InstanceIdFieldNumber = 1;
    /// <summary>
    /// Zero counts as unset. A zero InstanceId is not written, not hashed and not copied by
    /// MergeFrom.
    /// </summary>
    private ulong instanceId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong InstanceId {
      get { return instanceId_; }
      set {
        instanceId_ = value;
      }
    }

    /// <summary>Field number for the "kind" field.</summary>
    public const int KindFieldNumber = 2;
    /// <summary>
    /// Enum fields take any int read from the wire through a plain cast, with no range check. The
    /// stored value can therefore be a number with no named member.
    /// </summary>
    private global::CallaDex.Network.Proto.BossKind kind_ = global::CallaDex.Network.Proto.BossKind.Unspecified;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.BossKind Kind {
      get { return kind_; }
      set {
        kind_ = value;
      }
    }

    /// <summary>Field number for the "encounter_id" field.</summary>
    public const int EncounterIdFieldNumber = 3;
    /// <summary>
    /// Never null. It starts as the empty string and the setter rejects null, so the Length checks
    /// further down need no null guard.
    /// </summary>
    private string encounterId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string EncounterId {
      get { return encounterId_; }
      set {
        // CheckNotNull throws ArgumentNullException on null. To clear the field, assign the empty
        // string instead.
        encounterId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "phase" field.</summary>
    public const int PhaseFieldNumber = 4;
    private global::CallaDex.Network.Proto.BossPhase phase_ = global::CallaDex.Network.Proto.BossPhase.Unspecified;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.BossPhase Phase {
      get { return phase_; }
      set {
        phase_ = value;
      }
    }

    /// <summary>Field number for the "hp" field.</summary>
    public const int HpFieldNumber = 5;
    /// <summary>
    /// The setter stores any float as given, including NaN. Nothing ties Hp to MaxHp or to any
    /// range.
    /// </summary>
    private float hp_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float Hp {
      get { return hp_; }
      set {
        hp_ = value;
      }
    }

    /// <summary>Field number for the "max_hp" field.</summary>
    public const int MaxHpFieldNumber = 6;
    private float maxHp_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float MaxHp {
      get { return maxHp_; }
      set {
        maxHp_ = value;
      }
    }

    /// <summary>Field number for the "x" field.</summary>
    public const int XFieldNumber = 7;
    private float x_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float X {
      get { return x_; }
      set {
        x_ = value;
      }
    }

    /// <summary>Field number for the "z" field.</summary>
    public const int ZFieldNumber = 8;
    private float z_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float Z {
      get { return z_; }
      set {
        z_ = value;
      }
    }

    /// <summary>Field number for the "yaw" field.</summary>
    public const int YawFieldNumber = 9;
    private float yaw_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float Yaw {
      get { return yaw_; }
      set {
        yaw_ = value;
      }
    }

    /// <summary>Field number for the "target_client_id" field.</summary>
    public const int TargetClientIdFieldNumber = 10;
    private ulong targetClientId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong TargetClientId {
      get { return targetClientId_; }
      set {
        targetClientId_ = value;
      }
    }

    /// <summary>Field number for the "first_target_client_id" field.</summary>
    public const int FirstTargetClientIdFieldNumber = 11;
    private ulong firstTargetClientId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong FirstTargetClientId {
      get { return firstTargetClientId_; }
      set {
        firstTargetClientId_ = value;
      }
    }

    /// <summary>Field number for the "awake_at" field.</summary>
    public const int AwakeAtFieldNumber = 12;
    /// <summary>
    /// The time values are stored exactly as given. A value of exactly 0 counts as unset like any
    /// other default, so it is never sent.
    /// </summary>
    private double awakeAt_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double AwakeAt {
      get { return awakeAt_; }
      set {
        awakeAt_ = value;
      }
    }

    /// <summary>Field number for the "died_at" field.</summary>
    public const int DiedAtFieldNumber = 13;
    private double diedAt_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double DiedAt {
      get { return diedAt_; }
      set {
        diedAt_ = value;
      }
    }

    /// <summary>Field number for the "attack" field.</summary>
    public const int AttackFieldNumber = 14;
    private global::CallaDex.Network.Proto.BossAttack attack_ = global::CallaDex.Network.Proto.BossAttack.None;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.BossAttack Attack {
      get { return attack_; }
      set {
        attack_ = value;
      }
    }

    /// <summary>Field number for the "attack_phase" field.</summary>
    public const int AttackPhaseFieldNumber = 15;
    private global::CallaDex.Network.Proto.BossAttackPhase attackPhase_ = global::CallaDex.Network.Proto.BossAttackPhase.None;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CallaDex.Network.Proto.BossAttackPhase AttackPhase {
      get { return attackPhase_; }
      set {
        attackPhase_ = value;
      }
    }

    /// <summary>Field number for the "attack_yaw" field.</summary>
    public const int AttackYawFieldNumber = 16;
    private float attackYaw_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float AttackYaw {
      get { return attackYaw_; }
      set {
        attackYaw_ = value;
      }
    }

    /// <summary>Field number for the "attack_started_at" field.</summary>
    public const int AttackStartedAtFieldNumber = 17;
    private double attackStartedAt_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double AttackStartedAt {
      get { return attackStartedAt_; }
      set {
        attackStartedAt_ = value;
      }
    }

    /// <summary>Field number for the "strike_at" field.</summary>
    public const int StrikeAtFieldNumber = 18;
    private double strikeAt_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double StrikeAt {
      get { return strikeAt_; }
      set {
        strikeAt_ = value;
      }
    }

    /// <summary>Field number for the "attack_end_at" field.</summary>
    public const int AttackEndAtFieldNumber = 19;
    private double attackEndAt_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double AttackEndAt {
      get { return attackEndAt_; }
      set {
        attackEndAt_ = value;
      }
    }

    /// <summary>Field number for the "stun_immune_until" field.</summary>
    public const int StunImmuneUntilFieldNumber = 20;
    private double stunImmuneUntil_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double StunImmuneUntil {
      get { return stunImmuneUntil_; }
      set {
        stunImmuneUntil_ = value;
      }
    }

    /// <summary>Field number for the "rewarded" field.</summary>
    public const int RewardedFieldNumber = 21;
    /// <summary>
    /// False is the default, so only true is written or merged. A merge can set this flag but can
    /// never turn it back to false.
    /// </summary>
    private bool rewarded_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Rewarded {
      get { return rewarded_; }
      set {
        rewarded_ = value;
      }
    }

    /// <summary>Field number for the "charge_blocked" field.</summary>
    public const int ChargeBlockedFieldNumber = 22;
    private bool chargeBlocked_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool ChargeBlocked {
      get { return chargeBlocked_; }
      set {
        chargeBlocked_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      // Any object that is not a BossState becomes null through the "as" cast and so compares
      // unequal.
      return Equals(other as BossState);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(BossState other) {
      // A null argument is never equal. The check after this one treats the same reference as
      // equal without comparing fields.
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (InstanceId != other.InstanceId) return false;
      if (Kind != other.Kind) return false;
      if (EncounterId != other.EncounterId) return false;
      if (Phase != other.Phase) return false;
      // Floats and doubles are compared by bit pattern. Two NaNs with identical bits are equal,
      // while 0.0 and -0.0 differ, unlike with the == operator.
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(Hp, other.Hp)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(MaxHp, other.MaxHp)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(X, other.X)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(Z, other.Z)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(Yaw, other.Yaw)) return false;
      if (TargetClientId != other.TargetClientId) return false;
      if (FirstTargetClientId != other.FirstTargetClientId) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(AwakeAt, other.AwakeAt)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(DiedAt, other.DiedAt)) return false;
      if (Attack != other.Attack) return false;
      if (AttackPhase != other.AttackPhase) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(AttackYaw, other.AttackYaw)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(AttackStartedAt, other.AttackStartedAt)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(StrikeAt, other.StrikeAt)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(AttackEndAt, other.AttackEndAt)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(StunImmuneUntil, other.StunImmuneUntil)) return false;
      if (Rewarded != other.Rewarded) return false;
      if (ChargeBlocked != other.ChargeBlocked) return false;
      // The static object.Equals treats two null sets as equal. Otherwise it defers to
      // UnknownFieldSet equality, so stray unknown tags make two otherwise equal messages differ.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // Starts at 1 and XORs in the hash of each non-default field. A default field adds nothing,
      // so two messages that Equal reports as equal also hash the same.
      int hash = 1;
      if (InstanceId != 0UL) hash ^= InstanceId.GetHashCode();
      if (Kind != global::CallaDex.Network.Proto.BossKind.Unspecified) hash ^= Kind.GetHashCode();
      if (EncounterId.Length != 0) hash ^= EncounterId.GetHashCode();
      if (Phase != global::CallaDex.Network.Proto.BossPhase.Unspecified) hash ^= Phase.GetHashCode();
      // Uses the same bitwise comparer as Equals, which keeps the hash consistent with equality
      // for NaN and negative zero.
      if (Hp != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(Hp);
      if (MaxHp != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(MaxHp);
      if (X != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(X);
      if (Z != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(Z);
      if (Yaw != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(Yaw);
      if (TargetClientId != 0UL) hash ^= TargetClientId.GetHashCode();
      if (FirstTargetClientId != 0UL) hash ^= FirstTargetClientId.GetHashCode();
      if (AwakeAt != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(AwakeAt);
      if (DiedAt != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(DiedAt);
      if (Attack != global::CallaDex.Network.Proto.BossAttack.None) hash ^= Attack.GetHashCode();
      if (AttackPhase != global::CallaDex.Network.Proto.BossAttackPhase.None) hash ^= AttackPhase.GetHashCode();
      if (AttackYaw != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(AttackYaw);
      if (AttackStartedAt != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(AttackStartedAt);
      if (StrikeAt != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(StrikeAt);
      if (AttackEndAt != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(AttackEndAt);
      if (StunImmuneUntil != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(StunImmuneUntil);
      if (Rewarded) hash ^= Rewarded.GetHashCode();
      if (ChargeBlocked) hash ^= ChargeBlocked.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      // Renders the message as JSON text for logging and debugging.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // WriteRawMessage calls back into InternalWriteTo below, which writes the fields.
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Each tag is (field number << 3) | wire type, written as a varint. For InstanceId this is
      // 1<<3|0 = 8, where wire type 0 means varint.
      if (InstanceId != 0UL) {
        output.WriteRawTag(8);
        output.WriteUInt64(InstanceId);
      }
      if (Kind != global::CallaDex.Network.Proto.BossKind.Unspecified) {
        output.WriteRawTag(16);
        output.WriteEnum((int) Kind);
      }
      if (EncounterId.Length != 0) {
        // 3<<3|2 = 26. Wire type 2 is length-delimited, so WriteString puts the UTF-8 byte length
        // before the bytes.
        output.WriteRawTag(26);
        output.WriteString(EncounterId);
      }
      if (Phase != global::CallaDex.Network.Proto.BossPhase.Unspecified) {
        output.WriteRawTag(32);
        output.WriteEnum((int) Phase);
      }
      // -0.0 == 0F holds, so a negative zero is skipped here just like +0.0. The tag is 5<<3|5 =
      // 45, where wire type 5 is fixed 32-bit.
      if (Hp != 0F) {
        output.WriteRawTag(45);
        output.WriteFloat(Hp);
      }
      if (MaxHp != 0F) {
        output.WriteRawTag(53);
        output.WriteFloat(MaxHp);
      }
      if (X != 0F) {
        output.WriteRawTag(61);
        output.WriteFloat(X);
      }
      if (Z != 0F) {
        output.WriteRawTag(69);
        output.WriteFloat(Z);
      }
      if (Yaw != 0F) {
        output.WriteRawTag(77);
        output.WriteFloat(Yaw);
      }
      if (TargetClientId != 0UL) {
        // 10<<3|0 = 80. ulong values use varints, so small ids take fewer bytes.
        output.WriteRawTag(80);
        output.WriteUInt64(TargetClientId);
      }
      if (FirstTargetClientId != 0UL) {
        output.WriteRawTag(88);
        output.WriteUInt64(FirstTargetClientId);
      }
      if (AwakeAt != 0D) {
        // 12<<3|1 = 97. Wire type 1 is fixed 64-bit, always eight bytes for a double.
        output.WriteRawTag(97);
        output.WriteDouble(AwakeAt);
      }
      if (DiedAt != 0D) {
        output.WriteRawTag(105);
        output.WriteDouble(DiedAt);
      }
      if (Attack != global::CallaDex.Network.Proto.BossAttack.None) {
        output.WriteRawTag(112);
        output.WriteEnum((int) Attack);
      }
      if (AttackPhase != global::CallaDex.Network.Proto.BossAttackPhase.None) {
        output.WriteRawTag(120);
        output.WriteEnum((int) AttackPhase);
      }
      if (AttackYaw != 0F) {
        // From field 16 on, the tag exceeds 127 and needs two varint bytes. 16<<3|5 = 133 has low
        // seven bits 5; with the continuation bit that gives 133, followed by 133>>7 = 1.
        output.WriteRawTag(133, 1);
        output.WriteFloat(AttackYaw);
      }
      if (AttackStartedAt != 0D) {
        // 17<<3|1 = 137 is encoded as the bytes 137 and 1, in the same way as the tag above.
        output.WriteRawTag(137, 1);
        output.WriteDouble(AttackStartedAt);
      }
      if (StrikeAt != 0D) {
        output.WriteRawTag(145, 1);
        output.WriteDouble(StrikeAt);
      }
      if (AttackEndAt != 0D) {
        output.WriteRawTag(153, 1);
        output.WriteDouble(AttackEndAt);
      }
      if (StunImmuneUntil != 0D) {
        output.WriteRawTag(161, 1);
        output.WriteDouble(StunImmuneUntil);
      }
      if (Rewarded != false) {
        // 21<<3|0 = 168 is encoded as 168 and 1. The bool follows as one varint byte.
        output.WriteRawTag(168, 1);
        output.WriteBool(Rewarded);
      }
      if (ChargeBlocked != false) {
        output.WriteRawTag(176, 1);
        output.WriteBool(ChargeBlocked);
      }
      if (_unknownFields != null) {
        // Unknown fields go out last, after every known field, so they survive a parse-and-write
        // round trip.
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // Must skip and count exactly the fields InternalWriteTo writes, or the computed size will
      // not match the bytes written. For example, InstanceId 300 needs a two-byte varint, so it
      // adds 1 + 2 = 3.
      int size = 0;
      if (InstanceId != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(InstanceId);
      }
      if (Kind != global::CallaDex.Network.Proto.BossKind.Unspecified) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Kind);
      }
      if (EncounterId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(EncounterId);
      }
      if (Phase != global::CallaDex.Network.Proto.BossPhase.Unspecified) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Phase);
      }
      if (Hp != 0F) {
        // One tag byte plus a fixed four-byte float, whatever the value.
        size += 1 + 4;
      }
      if (MaxHp != 0F) {
        size += 1 + 4;
      }
      if (X != 0F) {
        size += 1 + 4;
      }
      if (Z != 0F) {
        size += 1 + 4;
      }
      if (Yaw != 0F) {
        size += 1 + 4;
      }
      if (TargetClientId != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(TargetClientId);
      }
      if (FirstTargetClientId != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(FirstTargetClientId);
      }
      if (AwakeAt != 0D) {
        // One tag byte plus a fixed eight-byte double.
        size += 1 + 8;
      }
      if (DiedAt != 0D) {
        size += 1 + 8;
      }
      if (Attack != global::CallaDex.Network.Proto.BossAttack.None) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Attack);
      }
      if (AttackPhase != global::CallaDex.Network.Proto.BossAttackPhase.None) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) AttackPhase);
      }
      if (AttackYaw != 0F) {
        // Two tag bytes, because field numbers 16 and above produce tags of 128 or more.
        size += 2 + 4;
      }
      if (AttackStartedAt != 0D) {
        size += 2 + 8;
      }
      if (StrikeAt != 0D) {
        size += 2 + 8;
      }
      if (AttackEndAt != 0D) {
        size += 2 + 8;
      }
      if (StunImmuneUntil != 0D) {
        size += 2 + 8;
      }
      if (Rewarded != false) {
        // Two tag bytes plus a single byte for the bool.
        size += 2 + 1;
      }
      if (ChargeBlocked != false) {
        size += 2 + 1;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(BossState other) {
      // Merging from null leaves this instance unchanged.
      if (other == null) {
        return;
      }
      // Only non-default values from the other message overwrite this one, so a merge can never
      // reset a field to its default. For example, if this Hp is 50 and other.Hp is 0, Hp stays
      // 50.
      if (other.InstanceId != 0UL) {
        InstanceId = other.InstanceId;
      }
      if (other.Kind != global::CallaDex.Network.Proto.BossKind.Unspecified) {
        Kind = other.Kind;
      }
      if (other.EncounterId.Length != 0) {
        EncounterId = other.EncounterId;
      }
      if (other.Phase != global::CallaDex.Network.Proto.BossPhase.Unspecified) {
        Phase = other.Phase;
      }
      if (other.Hp != 0F) {
        Hp = other.Hp;
      }
      if (other.MaxHp != 0F) {
        MaxHp = other.MaxHp;
      }
      if (other.X != 0F) {
        X = other.X;
      }
      if (other.Z != 0F) {
        Z = other.Z;
      }
      if (other.Yaw != 0F) {
        Yaw = other.Yaw;
      }
      if (other.TargetClientId != 0UL) {
        TargetClientId = other.TargetClientId;
      }
      if (other.FirstTargetClientId != 0UL) {
        FirstTargetClientId = other.FirstTargetClientId;
      }
      if (other.AwakeAt != 0D) {
        AwakeAt = other.AwakeAt;
      }
      if (other.DiedAt != 0D) {
        DiedAt = other.DiedAt;
      }
      if (other.Attack != global::CallaDex.Network.Proto.BossAttack.None) {
        Attack = other.Attack;
      }
      if (other.AttackPhase != global::CallaDex.Network.Proto.BossAttackPhase.None) {
        AttackPhase = other.AttackPhase;
      }
      if (other.AttackYaw != 0F) {
        AttackYaw = other.AttackYaw;
      }
      if (other.AttackStartedAt != 0D) {
        AttackStartedAt = other.AttackStartedAt;
      }
      if (other.StrikeAt != 0D) {
        StrikeAt = other.StrikeAt;
      }
      if (other.AttackEndAt != 0D) {
        AttackEndAt = other.AttackEndAt;
      }
      if (other.StunImmuneUntil != 0D) {
        StunImmuneUntil = other.StunImmuneUntil;
      }
      if (other.Rewarded != false) {
        Rewarded = other.Rewarded;
      }
      if (other.ChargeBlocked != false) {
        ChargeBlocked = other.ChargeBlocked;
      }
      // Combines both unknown-field sets. The result stays null only if both are null.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // ReadRawMessage calls back into InternalMergeFrom below.
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop. If a field appears twice,
      // the later value wins, because each case simply calls the setter again.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // A tag with no matching case goes to _unknownFields. This includes a known field
            // number sent with another wire type: field 5 sent as a varint gives tag 40, which
            // matches nothing.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            InstanceId = input.ReadUInt64();
            break;
          }
          case 16: {
            Kind = (global::CallaDex.Network.Proto.BossKind) input.ReadEnum();
            break;
          }
          case 26: {
            // ReadString never returns null, so the setter's null check always passes here.
            EncounterId = input.ReadString();
            break;
          }
          case 32: {
            Phase = (global::CallaDex.Network.Proto.BossPhase) input.ReadEnum();
            break;
          }
          case 45: {
            Hp = input.ReadFloat();
            break;
          }
          case 53: {
            MaxHp = input.ReadFloat();
            break;
          }
          case 61: {
            X = input.ReadFloat();
            break;
          }
          case 69: {
            Z = input.ReadFloat();
            break;
          }
          case 77: {
            Yaw = input.ReadFloat();
            break;
          }
          case 80: {
            TargetClientId = input.ReadUInt64();
            break;
          }
          case 88: {
            FirstTargetClientId = input.ReadUInt64();
            break;
          }
          case 97: {
            AwakeAt = input.ReadDouble();
            break;
          }
          case 105: {
            DiedAt = input.ReadDouble();
            break;
          }
          case 112: {
            Attack = (global::CallaDex.Network.Proto.BossAttack) input.ReadEnum();
            break;
          }
          case 120: {
            AttackPhase = (global::CallaDex.Network.Proto.BossAttackPhase) input.ReadEnum();
            break;
          }
          case 133: {
            // ReadTag decodes the two bytes 133 and 1 back into the single value 133. The case
            // label is that whole tag, not just its first byte.
            AttackYaw = input.ReadFloat();
            break;
          }
          case 137: {
            AttackStartedAt = input.ReadDouble();
            break;
          }
          case 145: {
            StrikeAt = input.ReadDouble();
            break;
          }
          case 153: {
            AttackEndAt = input.ReadDouble();
            break;
          }
          case 161: {
            StunImmuneUntil = input.ReadDouble();
            break;
          }
          case 168: {
            Rewarded = input.ReadBool();
            break;
          }
          case 176: {
            // The last case. A tag after this one either starts another known field or lands in
            // the default branch, until ReadTag returns 0.
            ChargeBlocked = input.ReadBool();
            break;
          }
        }
      }
    }
  }
}
#endregion

/*
 * Gives the Envelope message its one-of payload: a single payload_ slot and a payloadCase_ tag
 * together hold whichever message the envelope carries, and the typed properties here read and
 * write that pair. Each setter overwrites both fields at once, so at most one payload is reachable
 * at a time, and a getter yields its value only while the tag names its own case. PayloadCase
 * exposes the tag for dispatching, and ClearPayload resets the pair. Value equality compares the
 * header scalars, every payload arm, the tag and the unknown-field set in turn, stopping at the
 * first mismatch.
 */
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
#pragma warning disable 1591, 0612, 3021, 8981
#region Messages
namespace CallaDex.Network.Proto {
    public sealed partial class Envelope : pb::IMessage<Envelope>
        , pb::IBufferMessage
    {
        /// <summary>
        /// The CartActionResult arm of the payload. Like every arm here it has no field of its own
        /// and shares payload_ with the others, so assigning it discards whatever payload the
        /// envelope held before.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("DesignRules", "CA1001:Types that own disposable fields should be disposable", Justification = "These properties can only be assigned message types that we know are disposable.")][global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public CartActionResult CartActionResult {
          // The tag check runs before the cast, so the cast only happens when this same setter
          // stored the object. If the tag names any other case, including None, the getter returns
          // null instead of throwing InvalidCastException.
          get { return payloadCase_ == PayloadOneofCase.CartActionResult ? (CartActionResult) payload_ : null; }
          set {
            // The setter stores the new value without looking at the previous case. For example,
            // with a PardonRequest stored, setting CartActionResult to a message makes
            // PardonRequest return null and PayloadCase report CartActionResult.
            payload_ = value;
            // A null assignment sets the tag to None rather than to this case, so through these
            // setters a non-None tag comes with a non-null payload. Because payload_ is cleared
            // too, assigning null here also drops a payload held under a different arm.
            payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.CartActionResult;
          }
        }

        /// <summary>
        /// The CartActionRequest arm. After it is assigned a message, PayloadCase reads
        /// CartActionRequest until another arm is assigned or ClearPayload runs.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("DesignRules", "CA1001:Types that own disposable fields should be disposable", Justification = "These properties can only be assigned message types that we know are disposable.")][global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public CartActionRequest CartActionRequest {
          // On an envelope whose tag is CartActionResult this returns null even though payload_ is
          // non-null. That lets callers probe arms one at a time without reading PayloadCase
          // first.
          get { return payloadCase_ == PayloadOneofCase.CartActionRequest ? (CartActionRequest) payload_ : null; }
          set {
            payload_ = value;
            payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.CartActionRequest;
          }
        }

        /// <summary>
        /// The PardonRequest arm. Getters for unselected arms return null, so reading PardonRequest
        /// and then PardonState on the same envelope gives at most one non-null result.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("DesignRules", "CA1001:Types that own disposable fields should be disposable", Justification = "These properties can only be assigned message types that we know are disposable.")][global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public PardonRequest PardonRequest {
          get { return payloadCase_ == PayloadOneofCase.PardonRequest ? (PardonRequest) payload_ : null; }
          set {
            // The reference passed in is stored as is. Changes a caller later makes to that
            // message object show through this getter and through Equals.
            payload_ = value;
            payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.PardonRequest;
          }
        }

        /// <summary>
        /// The PardonState arm. When it holds a message, Equals compares it with the other
        /// envelope's PardonState, and a mismatch there ends the comparison before any later arm is
        /// read.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("DesignRules", "CA1001:Types that own disposable fields should be disposable", Justification = "These properties can only be assigned message types that we know are disposable.")][global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public PardonState PardonState {
          get { return payloadCase_ == PayloadOneofCase.PardonState ? (PardonState) payload_ : null; }
          set {
            payload_ = value;
            payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.PardonState;
          }
        }

        /// <summary>
        /// The PardonResult arm. Assigning the same message object to PardonState and then to
        /// PardonResult leaves it reachable only through PardonResult, because the second write
        /// replaces the tag.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("DesignRules", "CA1001:Types that own disposable fields should be disposable", Justification = "These properties can only be assigned message types that we know are disposable.")][global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public PardonResult PardonResult {
          get { return payloadCase_ == PayloadOneofCase.PardonResult ? (PardonResult) payload_ : null; }
          set {
            payload_ = value;
            payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.PardonResult;
          }
        }

        /// <summary>
        /// The BombExploded arm. Its getter and setter cost one tag comparison or two field writes,
        /// whatever the number of arms.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("DesignRules", "CA1001:Types that own disposable fields should be disposable", Justification = "These properties can only be assigned message types that we know are disposable.")][global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public BombExploded BombExploded {
          get { return payloadCase_ == PayloadOneofCase.BombExploded ? (BombExploded) payload_ : null; }
          set {
            payload_ = value;
            payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.BombExploded;
          }
        }

        /// <summary>
        /// The BanditNotice arm. A receiver that reads this property on an envelope carrying a
        /// different arm gets null, so null here means "not this case", not an empty notice.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("DesignRules", "CA1001:Types that own disposable fields should be disposable", Justification = "These properties can only be assigned message types that we know are disposable.")][global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public BanditNotice BanditNotice {
          get { return payloadCase_ == PayloadOneofCase.BanditNotice ? (BanditNotice) payload_ : null; }
          set {
            payload_ = value;
            payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.BanditNotice;
          }
        }

        /// <summary>
        /// The BombActionRequest arm. Setting it to null while another arm is active still resets
        /// the envelope to None, so clear-by-null should only be used on the arm known to be
        /// current.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("DesignRules", "CA1001:Types that own disposable fields should be disposable", Justification = "These properties can only be assigned message types that we know are disposable.")][global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public BombActionRequest BombActionRequest {
          get { return payloadCase_ == PayloadOneofCase.BombActionRequest ? (BombActionRequest) payload_ : null; }
          set {
            payload_ = value;
            payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.BombActionRequest;
          }
        }

        /// <summary>
        /// The ChallengeChunkReady arm. It follows the same slot-and-tag rule, so replacing it with
        /// another arm needs no explicit clear first.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("DesignRules", "CA1001:Types that own disposable fields should be disposable", Justification = "These properties can only be assigned message types that we know are disposable.")][global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public ChallengeChunkReady ChallengeChunkReady {
          get { return payloadCase_ == PayloadOneofCase.ChallengeChunkReady ? (ChallengeChunkReady) payload_ : null; }
          set {
            payload_ = value;
            payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.ChallengeChunkReady;
          }
        }

        /// <summary>
        /// The ChallengeProgress arm. Two successive assignments to this arm keep only the second
        /// message, because the slot holds one reference.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("DesignRules", "CA1001:Types that own disposable fields should be disposable", Justification = "These properties can only be assigned message types that we know are disposable.")][global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public ChallengeProgress ChallengeProgress {
          get { return payloadCase_ == PayloadOneofCase.ChallengeProgress ? (ChallengeProgress) payload_ : null; }
          set {
            payload_ = value;
            payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.ChallengeProgress;
          }
        }

        /// <summary>
        /// The ArrowFired arm. Its value is visible only while PayloadCase equals ArrowFired, and
        /// ClearPayload or any other arm's setter hides it.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("DesignRules", "CA1001:Types that own disposable fields should be disposable", Justification = "These properties can only be assigned message types that we know are disposable.")][global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public ArrowFired ArrowFired {
          get { return payloadCase_ == PayloadOneofCase.ArrowFired ? (ArrowFired) payload_ : null; }
          set {
            payload_ = value;
            payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.ArrowFired;
          }
        }

        /// <summary>
        /// The ArrowEnded arm. An envelope carries either this or ArrowFired, never both, since
        /// both arms write the one shared slot.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("DesignRules", "CA1001:Types that own disposable fields should be disposable", Justification = "These properties can only be assigned message types that we know are disposable.")][global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public ArrowEnded ArrowEnded {
          get { return payloadCase_ == PayloadOneofCase.ArrowEnded ? (ArrowEnded) payload_ : null; }
          set {
            payload_ = value;
            payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.ArrowEnded;
          }
        }

        /// <summary>
        /// The InstantHarvest arm. In Equals, an envelope holding it compares unequal to one
        /// holding any other arm, because this getter returns null on the other side.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("DesignRules", "CA1001:Types that own disposable fields should be disposable", Justification = "These properties can only be assigned message types that we know are disposable.")][global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public InstantHarvest InstantHarvest {
          get { return payloadCase_ == PayloadOneofCase.InstantHarvest ? (InstantHarvest) payload_ : null; }
          set {
            payload_ = value;
            payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.InstantHarvest;
          }
        }

        /// <summary>
        /// The SprintChargeState arm. Reading it after SprintChargeReport was assigned returns
        /// null, because the two arms use separate tags.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("DesignRules", "CA1001:Types that own disposable fields should be disposable", Justification = "These properties can only be assigned message types that we know are disposable.")][global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public SprintChargeState SprintChargeState {
          get { return payloadCase_ == PayloadOneofCase.SprintChargeState ? (SprintChargeState) payload_ : null; }
          set {
            payload_ = value;
            payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.SprintChargeState;
          }
        }

        /// <summary>
        /// The SprintChargeReport arm. It follows the same tag-then-cast read shown above, so its
        /// getter never throws on a mismatched case.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("DesignRules", "CA1001:Types that own disposable fields should be disposable", Justification = "These properties can only be assigned message types that we know are disposable.")][global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public SprintChargeReport SprintChargeReport {
          get { return payloadCase_ == PayloadOneofCase.SprintChargeReport ? (SprintChargeReport) payload_ : null; }
          set {
            payload_ = value;
            payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.SprintChargeReport;
          }
        }

        /// <summary>
        /// The KingMoodEffects arm, typed EffectsState. What selects it is the KingMoodEffects tag,
        /// not the object's type, so an EffectsState message stored here is returned only by this
        /// property.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("DesignRules", "CA1001:Types that own disposable fields should be disposable", Justification = "These properties can only be assigned message types that we know are disposable.")][global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public EffectsState KingMoodEffects {
          // The cast is to EffectsState, matching the setter's parameter type, so the stored
          // object always fits when the tag matches.
          get { return payloadCase_ == PayloadOneofCase.KingMoodEffects ? (EffectsState) payload_ : null; }
          set {
            payload_ = value;
            payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.KingMoodEffects;
          }
        }

        /// <summary>
        /// The PlayerPositionCorrection arm. Putting a correction into an envelope replaces any
        /// other payload that envelope carried.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("DesignRules", "CA1001:Types that own disposable fields should be disposable", Justification = "These properties can only be assigned message types that we know are disposable.")][global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public PlayerPositionCorrection PlayerPositionCorrection {
          get { return payloadCase_ == PayloadOneofCase.PlayerPositionCorrection ? (PlayerPositionCorrection) payload_ : null; }
          set {
            payload_ = value;
            payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.PlayerPositionCorrection;
          }
        }

        /// <summary>
        /// The VoiceIceConfig arm. A receiver should check PayloadCase or test this for null before
        /// using it, since any other arm makes it read null.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("DesignRules", "CA1001:Types that own disposable fields should be disposable", Justification = "These properties can only be assigned message types that we know are disposable.")][global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public VoiceIceConfig VoiceIceConfig {
          get { return payloadCase_ == PayloadOneofCase.VoiceIceConfig ? (VoiceIceConfig) payload_ : null; }
          set {
            payload_ = value;
            payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.VoiceIceConfig;
          }
        }

        /// <summary>
        /// The QaCapabilitiesRequest arm. It shares the slot with QaCapabilities, so a reply built
        /// by reusing the request envelope drops the request once the answer is assigned.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("DesignRules", "CA1001:Types that own disposable fields should be disposable", Justification = "These properties can only be assigned message types that we know are disposable.")][global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public QaCapabilitiesRequest QaCapabilitiesRequest {
          get { return payloadCase_ == PayloadOneofCase.QaCapabilitiesRequest ? (QaCapabilitiesRequest) payload_ : null; }
          set {
            payload_ = value;
            payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.QaCapabilitiesRequest;
          }
        }

        /// <summary>
        /// The QaCapabilities arm. Assigning null clears the whole payload and sets PayloadCase to
        /// None.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("DesignRules", "CA1001:Types that own disposable fields should be disposable", Justification = "These properties can only be assigned message types that we know are disposable.")][global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public QaCapabilities QaCapabilities {
          get { return payloadCase_ == PayloadOneofCase.QaCapabilities ? (QaCapabilities) payload_ : null; }
          set {
            payload_ = value;
            payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.QaCapabilities;
          }
        }

        /// <summary>
        /// The QaDeparturePlan arm. It is read only while the tag says QaDeparturePlan; under any
        /// other tag the stored object is kept but this getter returns null.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("DesignRules", "CA1001:Types that own disposable fields should be disposable", Justification = "These properties can only be assigned message types that we know are disposable.")][global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public QaDeparturePlan QaDeparturePlan {
          get { return payloadCase_ == PayloadOneofCase.QaDeparturePlan ? (QaDeparturePlan) payload_ : null; }
          set {
            payload_ = value;
            payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.QaDeparturePlan;
          }
        }

        /// <summary>
        /// The QaCommand arm. An envelope holding a command carries no QaResult at the same time,
        /// since both use the one slot.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("DesignRules", "CA1001:Types that own disposable fields should be disposable", Justification = "These properties can only be assigned message types that we know are disposable.")][global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public QaCommand QaCommand {
          get { return payloadCase_ == PayloadOneofCase.QaCommand ? (QaCommand) payload_ : null; }
          set {
            payload_ = value;
            payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.QaCommand;
          }
        }

        /// <summary>
        /// The QaResult arm. Its Equals check comes late in the sequence, so differing header
        /// scalars or earlier arms decide the result before it is reached.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("DesignRules", "CA1001:Types that own disposable fields should be disposable", Justification = "These properties can only be assigned message types that we know are disposable.")][global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public QaResult QaResult {
          get { return payloadCase_ == PayloadOneofCase.QaResult ? (QaResult) payload_ : null; }
          set {
            payload_ = value;
            payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.QaResult;
          }
        }

        /// <summary>
        /// The QaJoinRequest arm. After this setter runs with a message, every other arm getter
        /// returns null.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("DesignRules", "CA1001:Types that own disposable fields should be disposable", Justification = "These properties can only be assigned message types that we know are disposable.")][global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public QaJoinRequest QaJoinRequest {
          get { return payloadCase_ == PayloadOneofCase.QaJoinRequest ? (QaJoinRequest) payload_ : null; }
          set {
            payload_ = value;
            payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.QaJoinRequest;
          }
        }

        /// <summary>
        /// The QaSessionState arm. Reassigning the same arm only swaps the reference; the tag stays
        /// QaSessionState.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("DesignRules", "CA1001:Types that own disposable fields should be disposable", Justification = "These properties can only be assigned message types that we know are disposable.")][global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public QaSessionState QaSessionState {
          get { return payloadCase_ == PayloadOneofCase.QaSessionState ? (QaSessionState) payload_ : null; }
          set {
            payload_ = value;
            payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.QaSessionState;
          }
        }

        /// <summary>
        /// The QaReady arm. Assigning it a message sets the tag to QaReady, and assigning null sets
        /// it to None.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("DesignRules", "CA1001:Types that own disposable fields should be disposable", Justification = "These properties can only be assigned message types that we know are disposable.")][global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public QaReady QaReady {
          get { return payloadCase_ == PayloadOneofCase.QaReady ? (QaReady) payload_ : null; }
          set {
            payload_ = value;
            payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.QaReady;
          }
        }

        /// <summary>
        /// The QaClockFrame arm, the last one here. It is also the last arm Equals compares before
        /// the tag and the unknown fields.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("DesignRules", "CA1001:Types that own disposable fields should be disposable", Justification = "These properties can only be assigned message types that we know are disposable.")][global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public QaClockFrame QaClockFrame {
          get { return payloadCase_ == PayloadOneofCase.QaClockFrame ? (QaClockFrame) payload_ : null; }
          set {
            payload_ = value;
            payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.QaClockFrame;
          }
        }

        /// <summary>Gets which oneof field is set</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public PayloadOneofCase PayloadCase {
          // Returns the stored tag with a single field read. Callers can switch on it to dispatch
          // a received envelope instead of probing getters until one is non-null.
          get { return payloadCase_; }
        }

        /// <summary>Clears the value of the oneof if it's currently set to the given case</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void ClearPayload() {
          // Takes no case argument and resets the tag whatever arm is active. Afterwards every arm
          // getter returns null and PayloadCase reads None.
          payloadCase_ = PayloadOneofCase.None;
          // Dropping the reference as well as the tag means the envelope no longer holds the
          // previous payload object.
          payload_ = null;
        }

        /// <summary>
        /// The as-cast turns any non-Envelope argument into null, which the typed overload rejects,
        /// so comparing with a string or another message type returns false instead of throwing.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override bool Equals(object other) {
          return Equals(other as Envelope);
        }

        /// <summary>
        /// Value equality over the whole envelope: header scalars first, then one check per payload
        /// arm, then the tag and unknown fields. It returns false at the first difference, so a
        /// cheap scalar mismatch settles the result before any nested message is visited.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool Equals(Envelope other) {
          // A null argument is never equal, which also covers the null produced by the object
          // overload's failed cast.
          if (ReferenceEquals(other, null)) {
            return false;
          }
          // The same instance is trivially equal, so this skips every field and arm comparison
          // below.
          if (ReferenceEquals(other, this)) {
            return true;
          }
          // Header scalars are compared with !=. For example, Seq 5 against Seq 6 returns false
          // here and no payload is examined.
          if (Seq != other.Seq) return false;
          // The delivery flag takes part in equality, so the same payload sent once reliably and
          // once not gives two unequal envelopes.
          if (Reliable != other.Reliable) return false;
          // QaClockEpoch also counts, so envelopes with identical payloads but different epochs
          // are unequal.
          if (QaClockEpoch != other.QaClockEpoch) return false;
          // object.Equals returns true when both sides are null, false when exactly one is, and
          // otherwise calls the left value's Equals. Arms that are unselected on both envelopes
          // therefore pass, and only an arm set on either side can fail.
          if (!object.Equals(ClientHello, other.ClientHello)) return false;
          if (!object.Equals(ServerWelcome, other.ServerWelcome)) return false;
          if (!object.Equals(Reject, other.Reject)) return false;
          if (!object.Equals(Disconnect, other.Disconnect)) return false;
          if (!object.Equals(Ping, other.Ping)) return false;
          if (!object.Equals(Pong, other.Pong)) return false;
          if (!object.Equals(RoomSnapshot, other.RoomSnapshot)) return false;
          if (!object.Equals(SetReady, other.SetReady)) return false;
          if (!object.Equals(SetCharacter, other.SetCharacter)) return false;
          if (!object.Equals(StepCharacter, other.StepCharacter)) return false;
          if (!object.Equals(StartParade, other.StartParade)) return false;
          if (!object.Equals(DepartureState, other.DepartureState)) return false;
          if (!object.Equals(SetDisplayName, other.SetDisplayName)) return false;
          if (!object.Equals(SetMicrophone, other.SetMicrophone)) return false;
          if (!object.Equals(ShopRequest, other.ShopRequest)) return false;
          if (!object.Equals(ShopState, other.ShopState)) return false;
          if (!object.Equals(ShopResult, other.ShopResult)) return false;
          if (!object.Equals(ChatRequest, other.ChatRequest)) return false;
          if (!object.Equals(ChatMessage, other.ChatMessage)) return false;
          if (!object.Equals(TeamSignalRequest, other.TeamSignalRequest)) return false;
          if (!object.Equals(TeamSignalMessage, other.TeamSignalMessage)) return false;
          if (!object.Equals(KickMember, other.KickMember)) return false;
          if (!object.Equals(LoadScene, other.LoadScene)) return false;
          if (!object.Equals(SceneReady, other.SceneReady)) return false;
          if (!object.Equals(SceneFailed, other.SceneFailed)) return false;
          if (!object.Equals(PlayerTransform, other.PlayerTransform)) return false;
          // Each line delegates to the nested message's own Equals, so the depth of comparison
          // depends on that message's fields and not on this method.
          if (!object.Equals(PlayerTransforms, other.PlayerTransforms)) return false;
          if (!object.Equals(PlaceRoad, other.PlaceRoad)) return false;
          if (!object.Equals(RemoveRoad, other.RemoveRoad)) return false;
          if (!object.Equals(BuildBridge, other.BuildBridge)) return false;
          if (!object.Equals(RoadCells, other.RoadCells)) return false;
          if (!object.Equals(GatherHit, other.GatherHit)) return false;
          if (!object.Equals(ResourceNodes, other.ResourceNodes)) return false;
          if (!object.Equals(PickupItem, other.PickupItem)) return false;
          if (!object.Equals(DropItem, other.DropItem)) return false;
          if (!object.Equals(Entities, other.Entities)) return false;
          if (!object.Equals(OpenChest, other.OpenChest)) return false;
          if (!object.Equals(DonateTribute, other.DonateTribute)) return false;
          if (!object.Equals(PlayerStates, other.PlayerStates)) return false;
          if (!object.Equals(ThrowItem, other.ThrowItem)) return false;
          if (!object.Equals(ItemImpact, other.ItemImpact)) return false;
          if (!object.Equals(FunctionalCartRequest, other.FunctionalCartRequest)) return false;
          if (!object.Equals(DepositCart, other.DepositCart)) return false;
          if (!object.Equals(TakeOutput, other.TakeOutput)) return false;
          if (!object.Equals(CartsState, other.CartsState)) return false;
          if (!object.Equals(StageReady, other.StageReady)) return false;
          if (!object.Equals(StageState, other.StageState)) return false;
          if (!object.Equals(RetryStage, other.RetryStage)) return false;
          if (!object.Equals(CarriagePose, other.CarriagePose)) return false;
          if (!object.Equals(ExecutionPlayed, other.ExecutionPlayed)) return false;
          if (!object.Equals(RevivalState, other.RevivalState)) return false;
          if (!object.Equals(CorpseCarry, other.CorpseCarry)) return false;
          if (!object.Equals(PlaceBody, other.PlaceBody)) return false;
          if (!object.Equals(RemoveBody, other.RemoveBody)) return false;
          if (!object.Equals(PurchaseUpgrade, other.PurchaseUpgrade)) return false;
          if (!object.Equals(RefundUpgrade, other.RefundUpgrade)) return false;
          if (!object.Equals(UpgradesState, other.UpgradesState)) return false;
          if (!object.Equals(MaintenanceState, other.MaintenanceState)) return false;
          if (!object.Equals(MaintenanceReady, other.MaintenanceReady)) return false;
          if (!object.Equals(ReturnToRoom, other.ReturnToRoom)) return false;
          if (!object.Equals(RunStats, other.RunStats)) return false;
          if (!object.Equals(SoloBotState, other.SoloBotState)) return false;
          if (!object.Equals(VoiceSignalRequest, other.VoiceSignalRequest)) return false;
          if (!object.Equals(VoiceSignalMessage, other.VoiceSignalMessage)) return false;
          if (!object.Equals(RunState, other.RunState)) return false;
          if (!object.Equals(SetRoomSettings, other.SetRoomSettings)) return false;
          if (!object.Equals(CombatState, other.CombatState)) return false;
          if (!object.Equals(AttackRequest, other.AttackRequest)) return false;
          if (!object.Equals(CombatEvent, other.CombatEvent)) return false;
          if (!object.Equals(BanditSpawn, other.BanditSpawn)) return false;
          if (!object.Equals(EffectsState, other.EffectsState)) return false;
          if (!object.Equals(TeamUpgradesState, other.TeamUpgradesState)) return false;
          if (!object.Equals(TeamUpgradeRequest, other.TeamUpgradeRequest)) return false;
          if (!object.Equals(TradeResult, other.TradeResult)) return false;
          if (!object.Equals(TributeResolved, other.TributeResolved)) return false;
          if (!object.Equals(ChestPayout, other.ChestPayout)) return false;
          if (!object.Equals(BombsState, other.BombsState)) return false;
          if (!object.Equals(CartActionResult, other.CartActionResult)) return false;
          if (!object.Equals(CartActionRequest, other.CartActionRequest)) return false;
          // Worked case: envelope A holds PardonRequest p and envelope B holds PardonState s. Here
          // p is compared with null and the method returns false before PardonState is read.
          if (!object.Equals(PardonRequest, other.PardonRequest)) return false;
          if (!object.Equals(PardonState, other.PardonState)) return false;
          if (!object.Equals(PardonResult, other.PardonResult)) return false;
          if (!object.Equals(BombExploded, other.BombExploded)) return false;
          if (!object.Equals(BanditNotice, other.BanditNotice)) return false;
          if (!object.Equals(BombActionRequest, other.BombActionRequest)) return false;
          if (!object.Equals(ChallengeChunkReady, other.ChallengeChunkReady)) return false;
          if (!object.Equals(ChallengeProgress, other.ChallengeProgress)) return false;
          if (!object.Equals(ArrowFired, other.ArrowFired)) return false;
          if (!object.Equals(ArrowEnded, other.ArrowEnded)) return false;
          if (!object.Equals(InstantHarvest, other.InstantHarvest)) return false;
          if (!object.Equals(SprintChargeState, other.SprintChargeState)) return false;
          if (!object.Equals(SprintChargeReport, other.SprintChargeReport)) return false;
          // An object stored under KingMoodEffects is returned only by this property. An envelope
          // holding it there is therefore unequal to one holding an equal object under any other
          // arm, because this line compares it with null.
          if (!object.Equals(KingMoodEffects, other.KingMoodEffects)) return false;
          if (!object.Equals(PlayerPositionCorrection, other.PlayerPositionCorrection)) return false;
          if (!object.Equals(VoiceIceConfig, other.VoiceIceConfig)) return false;
          if (!object.Equals(QaCapabilitiesRequest, other.QaCapabilitiesRequest)) return false;
          if (!object.Equals(QaCapabilities, other.QaCapabilities)) return false;
          if (!object.Equals(QaDeparturePlan, other.QaDeparturePlan)) return false;
          if (!object.Equals(QaCommand, other.QaCommand)) return false;
          if (!object.Equals(QaResult, other.QaResult)) return false;
          if (!object.Equals(QaJoinRequest, other.QaJoinRequest)) return false;
          if (!object.Equals(QaSessionState, other.QaSessionState)) return false;
          if (!object.Equals(QaReady, other.QaReady)) return false;
          if (!object.Equals(QaClockFrame, other.QaClockFrame)) return false;
          // The tags are compared directly, so two envelopes are equal only when they select the
          // same arm, not merely when every arm reads the same.
          if (PayloadCase != other.PayloadCase) return false;
          // Unknown fields, which the protobuf runtime keeps for wire fields that have no property
          // here, also take part in equality. The static two-argument Equals treats two null sets
          // as equal, so envelopes with none on either side pass.
          return Equals(_unknownFields, other._unknownFields);
        }
    }
}
#endregion

/*
 * Describes who a QA request targets and the session context it was bound in, and decides whether
 * that binding still holds. QaIdentity pairs an identity space with an ID. QaContextStamp records
 * the session and generation plus optional room, roster, run, attempt, scene and entry values.
 * QaBoundTarget ties an alias and identity to a stamp under a scope of QaContextFields flags. It
 * stays valid only while the current target agrees on alias, identity, life version and scope, and
 * the two stamps agree on every field that scope names.
 */
using System;
using System.Globalization;

namespace CallaDex.QA.Contracts {
    public readonly struct QaIdentity:IEquatable<QaIdentity> {
        public QaIdentitySpace Space{get;}
        public ulong Value{get;}
        /// <summary>
        /// Zero is accepted as Value only in the NgoClient and PlayerSeat spaces; every other space
        /// rejects it.
        /// </summary>
        public QaIdentity(QaIdentitySpace space,ulong value){
            Space=QaContract.RequireEnum(space);Value=value;
            if(value==0&&space!=QaIdentitySpace.NgoClient&&space!=QaIdentitySpace.PlayerSeat)
                throw new ArgumentException("Zero is not an entity/player ID in this namespace.");
        }
        /// <summary>
        /// Re-checks the constructor rules because default(QaIdentity) skips the constructor and
        /// carries a zero Value.
        /// </summary>
        public bool IsValid=>Enum.IsDefined(typeof(QaIdentitySpace),Space)&&
            (Value!=0||Space==QaIdentitySpace.NgoClient||Space==QaIdentitySpace.PlayerSeat);
        public bool IsClient=>IsValid&&
            (Space==QaIdentitySpace.LocalClient||Space==QaIdentitySpace.NgoClient||
                Space==QaIdentitySpace.DedicatedClient);
        public bool Equals(QaIdentity other)=>Space==other.Space&&Value==other.Value;
        public override bool Equals(object obj)=>obj is QaIdentity other&&Equals(other);
        public override int GetHashCode()=>(int)Space*397^Value.GetHashCode();
        public override string ToString()=>Space+":"+Value.ToString(CultureInfo.InvariantCulture);
    }
    public sealed class QaContextStamp {
        public Guid SessionId{get;}public ulong Generation{get;}public string RoomId{get;}
        public uint? RoomSettingsVersion{get;}public uint? RosterVersion{get;}
        public uint? QaSettingsVersion{get;}
        public uint? RunId{get;}public uint? AttemptId{get;}public uint? SceneGeneration{get;}
        public Guid? EntryToken{get;}
        public QaContextStamp(Guid sessionId,ulong generation,string roomId=null,uint? roomSettingsVersion=null,
            uint? rosterVersion=null,uint? runId=null,uint? attemptId=null,uint? sceneGeneration=null,
            Guid? entryToken=null,uint? qaSettingsVersion=null) {
            // Session and generation are mandatory. A given run or attempt must be nonzero, an
            // attempt needs a run, and an entry token must not be Guid.Empty. A room ID must be
            // non-blank and at most 128 characters.
            if(sessionId==Guid.Empty||generation==0)
                throw new ArgumentException("A QA execution identity is required.");
            if(runId==0||attemptId==0||(attemptId!=null&&runId==null)||
                (entryToken==Guid.Empty)||(roomId!=null&&(string.IsNullOrWhiteSpace(roomId)||roomId.Length>128)))
                throw new ArgumentException("Invalid scope identity.");
            if(roomId!=null)QaValue.Text(roomId);SessionId=sessionId;
            Generation=generation;RoomId=roomId;RoomSettingsVersion=roomSettingsVersion;RosterVersion=rosterVersion;
            QaSettingsVersion=qaSettingsVersion;RunId=runId;AttemptId=attemptId;SceneGeneration=sceneGeneration;EntryToken=entryToken;
        }
        public bool Matches(QaContextStamp current,QaContextFields required) {
            QaContract.RequireScope(required);
            // Session, generation and QA settings version must agree whatever the scope; two nulls
            // count as equal here.
            if(current==null||SessionId!=current.SessionId||Generation!=current.Generation||
                QaSettingsVersion!=current.QaSettingsVersion)return false;
            bool Has(QaContextFields f)=>(required&f)!=0;
            // Each named field must be present on this stamp and equal on the current one; Room
            // also demands RoomSettingsVersion, and Attempt also compares RunId. Example: with
            // only Run required, a stamp with run 4 and attempt 1 matches one with run 4 and
            // attempt 2.
            return (!Has(QaContextFields.Room)||(RoomId!=null&&RoomSettingsVersion.HasValue&&
                RoomId==current.RoomId&&RoomSettingsVersion==current.RoomSettingsVersion))&&
             (!Has(QaContextFields.Roster)||(RosterVersion.HasValue&&RosterVersion==current.RosterVersion))&&
             (!Has(QaContextFields.Run)||(RunId.HasValue&&RunId==current.RunId))&&
             (!Has(QaContextFields.Attempt)||(RunId.HasValue&&AttemptId.HasValue&&RunId==current.RunId&&
                 AttemptId==current.AttemptId))&&
             (!Has(QaContextFields.Scene)||(SceneGeneration.HasValue&&SceneGeneration==current.SceneGeneration))&&
             (!Has(QaContextFields.Entry)||(EntryToken.HasValue&&EntryToken==current.EntryToken));
        }
        /// <summary>
        /// Session and generation are written as text, the session in hyphenated D form; unset
        /// optional values become QaValue.Null.
        /// </summary>
        internal QaValue AsValue()=>QaValue.Map(new System.Collections.Generic.Dictionary<string,QaValue>{
            ["session"]=QaValue.Text(SessionId.ToString("D")),["generation"]=QaValue.Text(Generation.ToString(CultureInfo.InvariantCulture)),
            ["room"]=RoomId==null?QaValue.Null:QaValue.Text(RoomId),["settings"]=V(RoomSettingsVersion),
            ["qa-settings"]=V(QaSettingsVersion),
            ["roster"]=V(RosterVersion),["run"]=V(RunId),["attempt"]=V(AttemptId),["scene"]=V(SceneGeneration),
            ["entry"]=EntryToken.HasValue?QaValue.Text(EntryToken.Value.ToString("D")):QaValue.Null});
        static QaValue V(uint? value)=>value.HasValue?QaValue.Integer(value.Value):QaValue.Null;
    }
    public sealed class QaBoundTarget {
        public string Alias{get;}public QaIdentity Identity{get;}public uint? LifeVersion{get;}
        public QaContextStamp Context{get;}public QaContextFields Scope{get;}
        public QaBoundTarget(string alias,QaIdentity identity,QaContextStamp context,QaContextFields scope,uint? lifeVersion=null) {
            Alias=QaContract.RequireId(alias);if(!identity.IsValid)throw new ArgumentException("Invalid identity namespace.");
            Identity=identity;Context=context??throw new ArgumentNullException(nameof(context));
            Scope=QaContract.RequireScope(scope);LifeVersion=lifeVersion;
            // Each identity space sets a minimum scope. WorldEntity needs Run, Attempt and Entry;
            // OwnedCart needs Run; PlayerSeat needs Room, Roster and Entry; LocalClient needs
            // nothing; every other space needs Room and Roster.
            var require=identity.Space==QaIdentitySpace.WorldEntity?QaContextFields.Run|QaContextFields.Attempt|QaContextFields.Entry:
                identity.Space==QaIdentitySpace.OwnedCart?QaContextFields.Run:
                identity.Space==QaIdentitySpace.PlayerSeat?QaContextFields.Room|QaContextFields.Roster|
                    QaContextFields.Entry:
                identity.Space==QaIdentitySpace.LocalClient?QaContextFields.None:QaContextFields.Room|QaContextFields.Roster;
            if((scope&require)!=require)throw new ArgumentException("Identity namespace requires a stronger binding scope.");
            // Matching the stamp against itself succeeds only when it carries every value the
            // scope names, so a scope cannot promise fields the stamp lacks.
            if(!context.Matches(context,scope))throw new ArgumentException("Binding lacks its required scope.");
        }
        public bool Matches(QaBoundTarget current) {
            // A change in life version or scope invalidates the binding even when the identity is
            // unchanged.
            if(current==null||Alias!=current.Alias||!Identity.Equals(current.Identity)||LifeVersion!=current.LifeVersion||Scope!=current.Scope)return false;
            return Context.Matches(current.Context,Scope);
        }
        internal QaValue AsValue()=>QaValue.Map(new System.Collections.Generic.Dictionary<string,QaValue>{
            ["alias"]=QaValue.Text(Alias),["identity"]=QaValue.Text(Identity.ToString()),
            ["life"]=LifeVersion.HasValue?QaValue.Integer(LifeVersion.Value):QaValue.Null,
            ["scope"]=QaValue.Integer((int)Scope),["context"]=Context.AsValue()});
    }
}

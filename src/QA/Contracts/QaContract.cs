/*
 * Holds the contract limits and the validators that the QA contract types call in their
 * constructors, plus helpers that copy collections into read-only form within those limits.
 * QaIssue and QaValidation carry validation results. QaControlOwners tracks which owners hold each
 * control paused, so a control stays paused until its last owner releases it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace CallaDex.QA.Contracts {
    public static class QaContract {
        public const uint Version=1;
        public const string RegistryFingerprint="4fd55fb29a69450fea180b3c91e2ba9c8f7fb26f206b4d6ebf8922c2e61ea31a";
        public const int MaxDepth=16;public const int MaxCollection=256;public const int MaxStringBytes=4096;
        public const int MaxNodes=4096;public const int MaxEncodedBytes=256*1024;
        public static string RequireFingerprint(string value){
            // Accepts exactly 64 characters drawn from 0-9 and a-f; uppercase hex is rejected.
            if(value==null||value.Length!=64||value.Any(c=>(c<'0'||c>'9')&&(c<'a'||c>'f')))
                throw new ArgumentException("Expected a lowercase SHA-256 fingerprint.",nameof(value));
            return value;
        }
        public static QaContextFields RequireScope(QaContextFields value) {
            if((value&~QaContextFields.All)!=0)throw new ArgumentOutOfRangeException(nameof(value));
            return value;
        }
        public static bool IsId(string value) {
            // A contract ID is 1 to 96 characters of a-z, 0-9, '.', '-' and '_', starting with a
            // letter and ending with a letter or digit: "run.start-2" passes, while "run." and
            // "2run" fail.
            if(string.IsNullOrEmpty(value)||value.Length>96||value[0]<'a'||value[0]>'z')return false;
            foreach(var c in value)
                if(!((c>='a'&&c<='z')||(c>='0'&&c<='9')||c=='.'||c=='-'||c=='_'))return false;
            char last=value[value.Length-1];return (last>='a'&&last<='z')||(last>='0'&&last<='9');
        }
        public static string RequireId(string value){if(!IsId(value))throw new ArgumentException("Expected a stable lowercase contract ID.",nameof(value));return value;}
        public static T RequireEnum<T>(T value) where T:struct,Enum {
            if(!Enum.IsDefined(typeof(T),value))throw new ArgumentOutOfRangeException(nameof(value));return value;
        }
        internal static IReadOnlyList<T> Freeze<T>(IEnumerable<T> values) {
            var copy=new List<T>();
            foreach(T value in values??Array.Empty<T>()) {
                // The size check runs before each add, so the 257th element throws; a null element
                // throws too, and a null sequence yields an empty list.
                if(value==null||copy.Count==MaxCollection)throw new ArgumentException("Invalid/oversized contract collection.");copy.Add(value);
            }
            return copy.AsReadOnly();
        }
        internal static IReadOnlyDictionary<string,T> FreezeMap<T>(IEnumerable<KeyValuePair<string,T>> values) {
            var copy=new Dictionary<string,T>(StringComparer.Ordinal);
            foreach(var pair in values??Array.Empty<KeyValuePair<string,T>>()) {
                RequireId(pair.Key);
                // Keys must be contract IDs and unique under ordinal comparison; the size check
                // after each add also caps the map at 256 entries.
                if(pair.Value==null||!copy.TryAdd(pair.Key,pair.Value))throw new ArgumentException("Null value or duplicate key.");
                if(copy.Count>MaxCollection)throw new ArgumentException("Oversized contract map.");
            }
            return new ReadOnlyDictionary<string,T>(copy);
        }
    }
    public sealed class QaIssue {
        public string Code{get;}public string Path{get;}public string Message{get;}
        public QaIssue(string code,string path,string message){Code=QaContract.RequireId(code);Path=path??"";Message=message??"";}
        public override string ToString()=>Code+" at "+Path+": "+Message;
    }
    public sealed class QaValidation {
        public IReadOnlyList<QaIssue> Issues{get;}public bool IsValid=>Issues.Count==0;
        /// <summary>
        /// Issues beyond MaxCollection are dropped rather than rejected, so only a null issue can
        /// make construction fail.
        /// </summary>
        public QaValidation(IEnumerable<QaIssue> issues)=>Issues=QaContract.Freeze((issues??Array.Empty<QaIssue>()).Take(QaContract.MaxCollection));
    }
    /// <summary>Reference-counts pause reasons so overlapping resume paths cannot unfreeze early.</summary>
    public sealed class QaControlOwners {
        /// <summary>
        /// Keyed by control ID, each set holds the owners currently pausing that control. An
        /// emptied set is kept, which is why Contains also tests Count.
        /// </summary>
        readonly Dictionary<string,HashSet<string>> owners=new(StringComparer.Ordinal);
        public int Total{get;private set;}
        public bool Contains(string control)=>owners.TryGetValue(control,out var set)&&set.Count!=0;
        public int Count(string control)=>owners.TryGetValue(control,out var set)?set.Count:0;
        public IReadOnlyList<string> Owners(string control) {
            var values=owners.TryGetValue(control,out var set)?new List<string>(set).ToArray():Array.Empty<string>();
            Array.Sort(values,StringComparer.Ordinal);return Array.AsReadOnly(values);
        }
        /// <summary>
        /// Releasing is always allowed, and a re-pause by an existing owner costs nothing; a new
        /// pause needs Total below 32.
        /// </summary>
        public bool CanSet(string control,string owner,bool paused)=>!paused||ContainsOwner(control,owner)||Total<32;
        bool ContainsOwner(string control,string owner)=>owners.TryGetValue(control,out var set)&&set.Contains(owner);
        public void Set(string control,string owner,bool paused) {
            QaContract.RequireId(control);QaContract.RequireId(owner);
            if (!CanSet(control,owner,paused))throw new InvalidOperationException("Control owner budget exhausted.");
            if(!owners.TryGetValue(control,out var set))owners[control]=set=new HashSet<string>(StringComparer.Ordinal);
            // Total moves only when the set really changes, so a duplicate pause or a release by a
            // non-owner leaves it unchanged. Example: owners a and b pause x, giving Total 2;
            // after a resumes, Total is 1 and x stays paused.
            if(paused?set.Add(owner):set.Remove(owner))Total+=paused?1:-1;
        }
        public void Clear() {owners.Clear();Total=0;}
    }
}

/*
 * Wraps a normal LAN handshake payload in a UTF-8 text envelope of five newline-separated parts:
 * header, content policy number, configuration fingerprint, contract fingerprint and payload.
 * Unwrapping succeeds only when every leading part equals what the receiver expects, so peers with
 * a different policy, configuration or contract are refused.
 */
using System;
using System.Globalization;
using System.Text;
using CallaDex.QA.Contracts;

namespace CallaDex.QA.Runtime {
    /// <summary>Exact, versioned loopback envelope for an authorized QA LAN match.</summary>
    public static class QaLanHandshake {
        public const string Header="KPADQA5";
        public static byte[] Wrap(byte[] normalPayload,QaContentPolicy policy,string configuration,string contract=QaContract.RegistryFingerprint) {
            // The configuration fingerprint may be 32 or 64 lowercase hex characters; the contract
            // must be 64.
            if (normalPayload==null || !ValidFingerprint(configuration) ||
                !Enum.IsDefined(typeof(QaContentPolicy),policy))
                throw new ArgumentException("QA handshake requires an explicit policy and actual runtime configuration fingerprint.");
            QaContract.RequireFingerprint(contract);
            return Encoding.UTF8.GetBytes(Header+"\n"+((int)policy).ToString(CultureInfo.InvariantCulture)+"\n"+
                configuration+"\n"+contract+"\n"+Encoding.UTF8.GetString(normalPayload));
        }
        public static bool TryUnwrap(byte[] payload,QaContentPolicy policy,string configuration,out byte[] normalPayload,
            string contract=QaContract.RegistryFingerprint) {
            normalPayload=null;
            if (payload==null || !ValidFingerprint(configuration)) return false;
            if (contract==null || contract.Length != 64 || !ValidFingerprint(contract)) return false;
            // Splitting into at most five parts leaves any newlines inside the payload intact.
            var parts=Encoding.UTF8.GetString(payload).Split(new[]{'\n'},5);
            if (parts.Length!=5 || parts[0]!=Header || parts[1]!=((int)policy).ToString(CultureInfo.InvariantCulture) ||
                !string.Equals(parts[2],configuration,StringComparison.Ordinal) ||
                !string.Equals(parts[3],contract,StringComparison.Ordinal)) return false;
            // The payload comes back as the UTF-8 encoding of the fifth part's text.
            normalPayload=Encoding.UTF8.GetBytes(parts[4]);
            return true;
        }
        static bool ValidFingerprint(string value) {
            if (value==null || (value.Length!=32 && value.Length!=64)) return false;
            foreach (var c in value) if (!((c>='0'&&c<='9')||(c>='a'&&c<='f'))) return false;
            return true;
        }
    }
}

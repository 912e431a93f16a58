using System;
using System.Text;
using CallaDex.Stage;

namespace CallaDex.Network
{
    /// <summary>
    /// LAN 접속 요청에 담는 페이로드.
    /// 머리말·프로토콜 버전·데이터 버전·표시 이름을 줄바꿈으로 잇는다.
    /// 호스트는 버전이 맞지 않으면 접속을 거절한다.
    /// </summary>
    public static class LanJoinPayload
    {
        /// <summary>수신측이 해석하는 식별자. 맨 앞이 이것이 아니면 읽지 않는다.</summary>
        public const string Header = "KPAD1";

        private const char Separator = '\n';

        private const string QaManifestIdentity = "4fd55fb29a69450fea180b3c91e2ba9c8f7fb26f206b4d6ebf8922c2e61ea31a";

        // 데모 데이터 버전은 한 번만 구해 둔다.
        private static string demoDataVersion;

        /// <summary>이 빌드의 LAN 프로토콜 버전.</summary>
        public static uint LocalProtocolVersion => 1u;

        /// <summary>
        /// 이 빌드의 접속 페이로드. QA 실행에서는 QA 핸드셰이크로 감싼다.
        /// </summary>
        public static byte[] ForThisBuild(string displayName)
        {
            // Version and name are encoded before any QA wrapping, so Check must unwrap before it
            // can decode.
            var payload = Encode(LocalProtocolVersion, LocalDataVersion, displayName);
            if (!CallaDex.Core.RuntimeLaunch.IsQa)
                return payload;
            return CallaDex.QA.Runtime.QaLanHandshake.Wrap(
                payload,
                CallaDex.Core.RuntimeLaunch.Current.ContentPolicy,
                CallaDex.Core.RuntimeComposition.Active?.ConfigurationFingerprint,
                QaManifestIdentity);
        }

        /// <summary>
        /// QA 실행에서는 QA 핸드셰이크를 벗긴다. 벗기지 못하면 null.
        /// </summary>
        public static byte[] UnwrapForThisRuntime(byte[] payload)
        {
            if (!CallaDex.Core.RuntimeLaunch.IsQa)
                return payload;
            // Only QA runs wrap the payload; there a failed unwrap returns null, which Check
            // reports as a version mismatch.
            return CallaDex.QA.Runtime.QaLanHandshake.TryUnwrap(
                payload,
                CallaDex.Core.RuntimeLaunch.Current.ContentPolicy,
                CallaDex.Core.RuntimeComposition.Active?.ConfigurationFingerprint,
                out var body,
                QaManifestIdentity)
                ? body
                : null;
        }
        public static string LocalDataVersion
        {
            get
            {
                if (!DemoStageSession.IsDemoLaunch) return StaticDataCatalog.Version;
                // The demo version is cached on first read; non-demo launches read the catalog
                // each time.
                return demoDataVersion ?? (demoDataVersion = DemoStageSession.DataVersion);
            }
        }

        public static byte[] Encode(uint protocolVersion, string dataVersion, string displayName)
        {
            // Fields are separated by newlines, and any newlines inside displayName stay in the
            // last field because TryDecode splits into at most four parts.
            var text = string.Join(Separator.ToString(),
                Header,
                protocolVersion.ToString(),
                dataVersion ?? string.Empty,
                displayName ?? string.Empty);
            return Encoding.UTF8.GetBytes(text);
        }

        public static bool TryDecode(byte[] payload, out uint protocolVersion, out string dataVersion, out string displayName)
        {
            protocolVersion = 0;
            dataVersion = null;
            displayName = null;
            if (payload == null || payload.Length == 0) return false;

            string text;
            try
            {
                text = Encoding.UTF8.GetString(payload);
            }
            catch (ArgumentException)
            {
                return false;
            }

            // Limiting the split to 4 keeps newlines in the name inside the fourth field, e.g.
            // "KPAD1\n1\nv\na\nb" gives the name "a\nb".
            var parts = text.Split(new[] { Separator }, 4);

            // Payloads with fewer than four fields or a different header are rejected before any
            // version is read.
            if (parts.Length != 4 || parts[0] != Header) return false;
            if (!uint.TryParse(parts[1], out protocolVersion)) return false;

            dataVersion = parts[2];
            var rawName = parts[3].Trim();
            displayName = rawName.Length == 0 ? null : rawName;
            return true;
        }

        /// <summary>
        /// 페이로드를 호스트의 버전과 맞춰 본다. 맞으면 null, 아니면 거절 문구를 준다.
        /// </summary>
        /// <param name="displayName">
        ///   페이로드에 담긴 표시 이름. 비었으면 null.
        /// </param>
        public static string Check(byte[] payload, uint hostProtocolVersion, string hostDataVersion, out string displayName)
        {
            payload = UnwrapForThisRuntime(payload);
            uint protocolVersion;
            string dataVersion;
            if (!TryDecode(payload, out protocolVersion, out dataVersion, out displayName))
            {
                // An undecodable payload is reported as a version mismatch, since an older or
                // newer build is the likely sender.
                return DisconnectReasonMapper.VersionMismatch;
            }

            if (protocolVersion != hostProtocolVersion)
                return DisconnectReasonMapper.VersionMismatch;
            // A null host data version is compared as empty, matching how Encode writes a null
            // version.
            if (!string.Equals(dataVersion, hostDataVersion ?? string.Empty, StringComparison.Ordinal))
                return DisconnectReasonMapper.VersionMismatch;
            return null;
        }
    }
}

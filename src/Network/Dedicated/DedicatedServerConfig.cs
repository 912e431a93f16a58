using System;
using UnityEngine;

namespace CallaDex.Network.Dedicated
{
    // Connection target and client side expectations for the dedicated server.
    // Lives under Assets/Resources so the client can find it without the scene
    // carrying a wiring object around.
    [CreateAssetMenu(menuName = "CallaDex/Dedicated Server Config", fileName = "DedicatedServerConfig")]
    public sealed class DedicatedServerConfig : ScriptableObject
    {
        // Resources load path for this asset (file name without extension).
        public const string ResourcePath = "DedicatedServerConfig";

        // The dedicated WS server's entry points.
        public const string ReleaseServerUrl = "ws://game.example:8080/ws";
        /// <summary>
        /// Defined but never picked by EnvironmentDefaultUrl, so it is used only when written into
        /// serverUrl or passed to ForEndpoint.
        /// </summary>
        public const string TestServerUrl = "ws://203.0.113.10:8080/ws";

        // Same value as ReleaseServerUrl.
        public const string DefaultServerUrl = ReleaseServerUrl;

        // WebGL builds run on HTTPS pages, so browsers forbid ws:// (mixed content).
        private const string WebGlReleaseServerUrl = "wss://game.example/ws";
        /// <summary>
        /// Not picked by EnvironmentDefaultUrl either; reached only by writing it into serverUrl.
        /// </summary>
        private const string WebGlTestServerUrl = "wss://test.example/ws";

        // WebGL builds get the wss:// release endpoint; every other platform the ws:// one.
        public static string EnvironmentDefaultUrl
        {
            get
            {
                return Application.platform == RuntimePlatform.WebGLPlayer
                    ? WebGlReleaseServerUrl
                    : ReleaseServerUrl;
            }
        }

        [Tooltip("전용 서버 WebSocket 주소. 비워 두면 빌드 환경 기본값(release/test)으로 붙는다. 값을 적으면 그 주소로 override 된다 - 옆자리가 띄운 서버로 붙어 볼 때 쓴다.")]
        [SerializeField] private string serverUrl = "";

        [Tooltip("ServerWelcome 을 기다리는 최대 시간(초). 넘기면 실패로 알린다.")]
        [SerializeField, Min(1f)] private float connectTimeoutSeconds = 10f;

        [Tooltip("서버에서 아무 메시지도 오지 않을 때 끊었다고 볼 시간(초). 서버 Ping 간격(5초)의 배수로 둔다.")]
        [SerializeField, Min(1f)] private float pongTimeoutSeconds = 20f;

        public string ServerUrl
        {
            get
            {
                // Empty field = environment default; a non-empty field wins.
                if (!string.IsNullOrWhiteSpace(serverUrl))
                    return serverUrl;

                return EnvironmentDefaultUrl;
            }
        }

        public float ConnectTimeoutSeconds
        {
            // [Min(1f)] clamps only values entered in the inspector, so the value is not checked
            // in code.
            get { return connectTimeoutSeconds; }
        }

        public float PongTimeoutSeconds
        {
            get { return pongTimeoutSeconds; }
        }

        [Tooltip("전용 경로에서 캐릭터를 띄울 때 쓰는 카탈로그. NGO 경로의 PlayerSpawnDirector 와 같은 에셋을 가리킨다 (S15P21A603-512).")]
        [SerializeField] private CharacterCatalog characterCatalog;

        public CharacterCatalog CharacterCatalog
        {
            get { return characterCatalog; }
        }

        // Same settings as the loaded asset with a different endpoint. The asset itself is never
        // touched.
        public static DedicatedServerConfig ForEndpoint(string url)
        {
            // If the asset is missing, Load returns a fresh instance that Instantiate then copies.
            // The result holds default settings and no CharacterCatalog.
            var copy = Instantiate(Load());
            // A null or blank url means the environment default, because ServerUrl falls back for
            // those.
            copy.serverUrl = url;
            return copy;
        }

        // Load the shared asset. Falls back to the environment default URL if the asset is missing.
        public static DedicatedServerConfig Load()
        {
            var config = Resources.Load<DedicatedServerConfig>(ResourcePath);
            if (config != null)
            {
                return config;
            }

            Debug.LogWarning(
                "Resources/DedicatedServerConfig 에셋이 없어 빌드 환경 기본값으로 붙는다: "
                + EnvironmentDefaultUrl
            );
            // This instance exists only in memory and gets the field initializers: an empty URL
            // (so the environment default), timeouts of 10 and 20 seconds, and a null
            // CharacterCatalog.
            return CreateInstance<DedicatedServerConfig>();
        }

        // Validates the configured server URL: a well-formed absolute ws:// or wss:// target.
        public bool TryGetUri(out Uri uri, out string error)
        {
            uri = null;
            // The value is trimmed here for checking, but callers reading ServerUrl directly still
            // see any surrounding spaces.
            string trimmed = ServerUrl?.Trim();
            if (string.IsNullOrEmpty(trimmed))
            {
                error = "서버 주소가 비어 있습니다.";
                return false;
            }

            if (!Uri.TryCreate(trimmed, UriKind.Absolute, out Uri parsed))
            {
                error = $"서버 주소를 읽을 수 없습니다: {trimmed}";
                return false;
            }

            if (!string.Equals(parsed.Scheme, "ws", StringComparison.OrdinalIgnoreCase) &&
                !string.Equals(parsed.Scheme, "wss", StringComparison.OrdinalIgnoreCase))
            {
                error = $"서버 주소는 ws:// 또는 wss:// 여야 합니다: {trimmed}";
                return false;
            }

            uri = parsed;
            error = string.Empty;
            return true;
        }
    }
}

/*
 * Holds three wait limits, in seconds, set on the asset and turns each into a QaWaitPolicy with a
 * fixed key whenever its property is read. TryValidate builds all three in turn. An
 * ArgumentException from any of them becomes a false result with a prefixed message, and any other
 * exception passes through to the caller.
 */
using CallaDex.QA.Contracts;
using UnityEngine;

namespace CallaDex.QA.Runtime
{
    /// <summary>개발 런처의 대기 제한 시간을 한곳에 모은다.</summary>
    [CreateAssetMenu(
        menuName = "CallaDex/QA/Launch wait policies")]
    public sealed class DeveloperLaunchSettings : ScriptableObject
    {
        [SerializeField, Min(1f)] private float runtimeReadySeconds = 30f;
        [SerializeField, Min(1f)] private float sessionReadySeconds = 30f;
        [SerializeField, Min(1f)] private float returnHomeSeconds = 30f;

        /// <summary>
        /// A new policy is built on every read, so an edited limit takes effect on the next read.
        /// </summary>
        public QaWaitPolicy RuntimeReady => new(
            "runtime.ready", runtimeReadySeconds);

        public QaWaitPolicy SessionReady => new(
            "session.ready", sessionReadySeconds);

        public QaWaitPolicy ReturnHome => new(
            "entry.return", returnHomeSeconds);

        public bool TryValidate(out string error)
        {
            try
            {
                _ = RuntimeReady;
                _ = SessionReady;
                _ = ReturnHome;
                error = null;
                return true;
            }
            catch (System.ArgumentException exception)
            {
                error = $"QA 대기 정책 오류: {exception.Message}";
                return false;
            }
        }
    }
}

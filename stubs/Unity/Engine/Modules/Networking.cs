// Stand-in for Unity's UnityEngine.Networking namespace: nothing is fetched here; the namespace holds the result kinds only.
namespace UnityEngine.Networking
{
    public enum UnityWebRequestResult { InProgress = 0, Success = 1, ConnectionError = 2, ProtocolError = 3, DataProcessingError = 4 }
}

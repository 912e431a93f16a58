using CallaDex.Core;

namespace CallaDex.Network.Dedicated
{
    /// <summary>
    /// 서버가 LoadScene 에 싣는 장면 번호 가운데 세션이 따로 다루는 것. 번호는 SceneId 값 그대로라
    /// DedicatedSceneDirector 가 거절하지 않는다.
    /// </summary>
    public static class SceneCatalog
    {
        /// <summary>판이 끝난 뒤의 결과 장면. RunStats 가 도착할 때까지 붙잡아 둔다.</summary>
        public const int MissionResultsId = (int)SceneId.Result;

        /// <summary>원정을 끝까지 깬 뒤의 장면. 이 빌드에서는 마지막 스테이지도 결과 장면에서 끝난다.</summary>
        public const int CampaignClearId = (int)SceneId.Result;

        /// <summary>스테이지 사이의 정비 장면. 원정 저장이 출발 전으로 적히는 곳이다.</summary>
        public const int LobbyId = (int)SceneId.Maintenance;
    }
}

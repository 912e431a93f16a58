using UnityEngine;

namespace CallaDex.Stage
{
    /// <summary>
    /// 전체 룩 끄기 체크박스. StageLook 과 KingMoodLook 이 같은 오브젝트에서 찾아 따른다.
    /// </summary>
    [DisallowMultipleComponent]
    public sealed class CinematicLook : MonoBehaviour
    {
        [Tooltip("끄면 스테이지 룩과 공포 룩을 모두 적용하지 않는다.")]
        [SerializeField] private bool lookEnabled = true;

        public bool IsLookEnabled => lookEnabled;
    }
}

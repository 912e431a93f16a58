using UnityEngine;

namespace CallaDex.Network.Dedicated
{
    /// <summary>전용 서버가 복제한 월드 물체의 서버 식별 번호. 씬에 배치된 본체와 복제 사본을 가른다.</summary>
    public sealed class DedicatedEntityIdentity : MonoBehaviour
    {
        /// <summary>
        /// 0 until Assign is called.
        /// </summary>
        public uint Id { get; private set; }

        public void Assign(uint id)
        {
            Id = id;
        }
    }
}

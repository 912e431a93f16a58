using System;
using Unity.Netcode;

namespace CallaDex.Network
{
    /// <summary>
    /// 상자 개봉은 성공을 각인할 때까지 서버 권한의 진행만 만든다.
    /// 클라이언트는 EndsAt까지의 비율로 진행선을 그릴 뿐 완료를 계산하지 않는다.
    /// </summary>
    public struct ChestOpeningEntry : INetworkSerializable, IEquatable<ChestOpeningEntry>
    {
        public int   ChestId;
        public float Duration;
        public int   TributeItemIndex;
        public double EndsAt;

        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        {
            serializer.SerializeValue(ref ChestId);
            serializer.SerializeValue(ref Duration);
            serializer.SerializeValue(ref TributeItemIndex);
            serializer.SerializeValue(ref EndsAt);
        }

        /// <summary>
        /// Compares field by field and exactly. Object.Equals and GetHashCode are not overridden,
        /// so boxed comparisons use the default value-type path.
        /// </summary>
        public bool Equals(ChestOpeningEntry other)
        {
            return ChestId == other.ChestId
                && Duration == other.Duration
                && EndsAt == other.EndsAt
                && TributeItemIndex == other.TributeItemIndex;
        }
    }
}

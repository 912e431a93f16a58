/*
 * Holds one cart's stored resources and output plus the start time and length of its current
 * processing run. NetworkSerialize handles all nine fields in one fixed order, Equals and
 * GetHashCode compare all nine, and ProgressAt turns the timing fields into a 0 to 1 fraction for
 * a given server time.
 */
using System;
using System.Runtime.CompilerServices;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;

namespace CallaDex.Network
{
    /// <summary>
    /// NetworkList에 직렬화되어 올라가는 항목이자 Snapshot의 구성 원소.
    /// 별도 NetworkObject나 코드 생성 없이 표준 NetworkList로 표현할
    /// 만큼 작게 유지하고 값 동등성을 정의해 변경 감지를 확정적으로 만든다.
    /// </summary>
    public struct CartStateEntry : INetworkSerializable, IEquatable<CartStateEntry>
    {
        public byte   CartIndex;
        public int    Stone;
        public int    Sand;
        public int    Wood;
        public int    Upstream;
        public int    Output;
        public bool   Processing;
        public double ProcessStartedAt;
        public float  ProcessDuration;

        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        {
            // Reading and writing share this one method, so this field order is the wire format,
            // and peers built with different orders cannot exchange entries.
            serializer.SerializeValue(ref CartIndex);
            serializer.SerializeValue(ref Stone);
            serializer.SerializeValue(ref Sand);
            serializer.SerializeValue(ref Wood);
            serializer.SerializeValue(ref Upstream);
            serializer.SerializeValue(ref Output);
            serializer.SerializeValue(ref Processing);
            serializer.SerializeValue(ref ProcessStartedAt);
            serializer.SerializeValue(ref ProcessDuration);
        }

        public bool Equals(CartStateEntry other)
        {
            // Doubles and floats are compared exactly, so a start time that differs only in its
            // last bit still counts as a change.
            return CartIndex         == other.CartIndex
                && Stone             == other.Stone
                && Sand              == other.Sand
                && Wood              == other.Wood
                && Upstream          == other.Upstream
                && Output            == other.Output
                && Processing        == other.Processing
                && ProcessStartedAt  == other.ProcessStartedAt
                && ProcessDuration   == other.ProcessDuration;
        }

        public override bool Equals(object obj) => obj is CartStateEntry other && Equals(other);

        public override int GetHashCode()
        {
            // HashCode.Combine takes at most eight values, so the first six fields are combined
            // first and that hash is then joined with the last three.
            return HashCode.Combine(
                HashCode.Combine(CartIndex, Stone, Sand, Wood, Upstream, Output),
                Processing,
                ProcessStartedAt,
                ProcessDuration);
        }

        /// <summary>
        /// 가공 중 항목의 진행도를 보정된 동기 기준 시각으로 계산한다.
        /// 클라이언트는 snapshot 적용 시점이 아니라 이 함수로 연속 보간한다.
        /// </summary>
        public float ProgressAt(double serverTime)
        {
            // Outside processing, or with a duration of zero or less, progress is 0, which also
            // avoids dividing by zero.
            if (!Processing || ProcessDuration <= 0f)
                return 0f;
            // Example: a run started at 10.0 with duration 4 gives (11.0 - 10.0) / 4 = 0.25 at
            // server time 11.0. Times before the start clamp to 0 and times past the end clamp to
            // 1.
            return Mathf.Clamp01((float)((serverTime - ProcessStartedAt) / ProcessDuration));
        }
    }
}

/*
 * Records the key at which an outcome was settled; only Reset allows settling again, and until
 * then Allows compares incoming keys against that stored key, equal keys included.
 */
namespace CallaDex.Network.Advance
{
    // 한 번 정산된 결과는 다시 바뀌지 않는다.
    public sealed class Settlement<TOutcome>
    {
        EventOrderKey settledAt;
        public bool IsSettled { get; private set; }
        public TOutcome Outcome { get; private set; }

        public bool Settle(EventOrderKey key, TOutcome outcome)
        {
            if (IsSettled) return false;
            IsSettled = true;
            settledAt = key;
            Outcome = outcome;
            return true;
        }

        // 정산 시점까지의 이벤트만 처리한다.
        public bool Allows(EventOrderKey key) => !IsSettled || key.CompareTo(settledAt) <= 0;

        public void Reset()
        {
            IsSettled = false;
            settledAt = default;
            Outcome = default;
        }
    }
}

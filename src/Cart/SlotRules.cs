/*
 * Decides slot rewards from the current slot rules. One roll below 10000 is compared with the
 * rule's basis points to decide a win. On a win, a weighted pick from the reward table chooses the
 * prize, and for tribute rows a second pick from the tribute pool chooses the item. All draws come
 * in a fixed order from the caller's Pcg32 stream, passed by ref so the caller's stream advances
 * by whatever each call consumes.
 */
using System;
using System.Linq;
using CallaDex.BattleRules.Runtime;
using CallaDex.Network.Proto;
using CallaDex.Network.Advance;

namespace CallaDex.Cart
{
    /// <summary>당첨 칸 하나 — 서버가 굴린다. 표현은 멈출 기호만 고른다.</summary>
    public readonly struct SlotReward : IEquatable<SlotReward>
    {
        public readonly SlotRewardKind Kind;
        public readonly uint Amount;
        public readonly int ItemIndex;

        public SlotReward(SlotRewardKind kind, uint amount, int itemIndex)
        {
            Kind = kind;
            Amount = amount;
            ItemIndex = itemIndex;
        }

        /// <summary>
        /// Equality compares all three fields, and the hash combines the same three.
        /// </summary>
        public bool Equals(SlotReward other) =>
            Kind == other.Kind && Amount == other.Amount && ItemIndex == other.ItemIndex;
        public override bool Equals(object obj) => obj is SlotReward other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(Kind, Amount, ItemIndex);
        public override string ToString() => $"{Kind} x{Amount} item {ItemIndex}";
    }

    /// <summary>
    /// 당첨 판정 규칙. 굴림은 주어진 스트림에서 하나씩 나온다.
    /// </summary>
    public static class SlotRewards
    {
        /// <summary>만분율 눈금.</summary>
        public const uint Basis = 10000;

        /// <summary>첫 굴림 — 당첨이면 true.</summary>
        public static bool Succeeds(uint roll, bool upgraded) =>
            roll < SlotCartRules.Current.SuccessBasisPoints(upgraded);

        /// <summary>보상 표의 가중치 — 칸 순서대로.</summary>
        public static uint[] RewardWeights() =>
            SlotCartRules.Current.rewards.Select(r => (uint)r.weight).ToArray();

        /// <summary>
        /// 공물 풀의 가중치 — 보상 표의 공물 칸이 이 풀에서 하나를 고른다.
        /// </summary>
        public static uint[] TributeWeights() =>
            SlotCartRules.Current.tributes.Select(t => (uint)t.weight).ToArray();

        /// <summary>목록의 가중 굴림.</summary>
        public static int RowAt(System.Collections.Generic.IReadOnlyList<uint> weights, uint roll) =>
            Pcg32.WeightedIndex(weights, roll);

        /// <summary>
        /// 사용 예약에서 한 번에 뽑는다 — 꽝이면 null.
        /// </summary>
        public static SlotReward? Reserve(ref Pcg32 stream, bool upgraded, Func<string, int> tributeItem)
        {
            // If SuccessBasisPoints returned 2500, rolls 0 to 2499 would win, one in four. A
            // failed draw counts as a loss.
            if (!stream.TryBelow(Basis, out uint roll) || !Succeeds(roll, upgraded))
            {
                return null;
            }
            SlotCartRules cart = SlotCartRules.Current;
            // Row indices follow the order of the rules' rewards list, since RewardWeights is
            // built from that same list. A negative row becomes a loss.
            int row = stream.PickWeighted(RewardWeights());
            if (row < 0)
            {
                return null;
            }
            // Unknown kind strings return null, a loss, rather than throwing.
            switch (cart.rewards[row].kind)
            {
                case "moveBuff":
                    // 이동 속도 버프는 개수가 없다.
                    return new SlotReward(SlotRewardKind.MoveBuff, 0, -1);
                case "roadTiles":
                    return new SlotReward(SlotRewardKind.RoadTiles, (uint)cart.rewards[row].amount, -1);
                case "acorns":
                    return new SlotReward(SlotRewardKind.Acorns, (uint)cart.rewards[row].amount, -1);
                case "tribute":
                {
                    int picked = stream.PickWeighted(TributeWeights());
                    // The tribute's sheet id is turned into an item index through the caller's
                    // delegate. No pick, no delegate or a negative index turns the win into a
                    // loss. A tribute win always gives amount 1.
                    int item = picked >= 0 && tributeItem != null ? tributeItem(cart.tributes[picked].sheetId) : -1;
                    return item < 0 ? null : new SlotReward(SlotRewardKind.Tribute, 1, item);
                }
                default:
                    return null;
            }
        }
    }
}

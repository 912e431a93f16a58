/*
 * Enums and world interfaces for train carts: cart kinds and roles, shop offers, upgrade ids,
 * reasons an upgrade purchase is blocked, and chicken stages. The interfaces let carts emit output
 * and let slot and stop carts read and write their FunctionalCartState and check players.
 */
using UnityEngine;

namespace CallaDex.Cart
{
    public enum CartKind : int { Combine = 0, Craft = 1, Revive = 2, Rotisserie = 3, Converter = 4, Destruction = 5, Slot = 6, Stop = 7 }
    public enum CartRole : int { Combine = 0, Craft = 1 }
    public enum CartShopOfferType : int { Purchase = 0, BaseUpgrade = 1, OptionalUpgrade = 2 }
    public enum CartUpgradeId : int
    {
        None = 0, ReinforcedWheels = 1, ComfortableSeat = 2, CartCapacity = 3, FasterCrafting = 4,
        ExtraSlot = 5, CombineCapacity = 6, CraftEfficiency = 7, CraftCapacity = 8
    }
    public enum CartUpgradePurchaseBlockReason : int
    {
        None = 0, NoCatalog = 1, NoWallet = 2, UnknownUpgrade = 3, NoLevelData = 4,
        MaxLevelReached = 5, NotEnoughPoints = 6, NotOffered = 7
    }
    /// <summary>
    /// Stored as a byte, unlike the int-backed enums around it.
    /// </summary>
    public enum ChickenStage : byte { Empty = 0, Raw = 1, Golden = 2, Burnt = 3 }

    /// <summary>
    /// CanEmit reports readiness, and TryEmit receives the emitting cart and returns whether
    /// emitting succeeded.
    /// </summary>
    public interface ICartOutput
    {
        bool CanEmit { get; }
        bool TryEmit(TrainCart source);
    }

    /// <summary>
    /// Slot state is read with TryGetSlot, which can fail, and written back whole with SetSlot. The
    /// other members are per-player checks and payouts of mood, acorns, road tiles and items.
    /// </summary>
    public interface ISlotWorld
    {
        bool InProgress { get; }
        bool Playing { get; }
        bool TryGetSlot(out FunctionalCartState state);
        void SetSlot(FunctionalCartState state);
        bool IsMember(ulong playerId);
        bool IsAlive(ulong playerId);
        bool HandsEmpty(ulong playerId);
        bool TryGetPosition(ulong playerId, out Vector2 position);
        bool InReach(ulong playerId);
        void PayMood(float cost);
        void AwardAcorns(int amount);
        int RoadTileItem { get; }
        int TributeItem(string sheetId);
        int GiveRoadTiles(ulong playerId, int amount);
        bool GiveItem(ulong playerId, int itemIndex);
    }

    /// <summary>
    /// Stop carts use a smaller set of checks, adding IsSlotUser.
    /// </summary>
    public interface IStopCartWorld
    {
        bool InProgress { get; }
        bool TryGetStop(out FunctionalCartState state);
        void SetStop(FunctionalCartState state);
        bool IsAlive(ulong playerId);
        bool HandsEmpty(ulong playerId);
        bool InReach(ulong playerId);
        bool IsSlotUser(ulong playerId);
    }
}

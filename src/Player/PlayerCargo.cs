/*
 * Reports whether a player holds any cargo by checking, in turn, a carried corpse, a held bomb, a
 * carried cart, held ore, a road tile and loot. Components are looked up only on the player object
 * itself, the first positive check returns true, and a null player or an object with none of these
 * counts as not carrying.
 */
using CallaDex.Cart;

namespace CallaDex.Player
{
    /// <summary>광물·해골·카트·폭탄·길 조각 운반 상태를 한곳에서 본다.
    /// 드랍 판단이 여러 운반 컴포넌트를 직접 나열하면 새 운반물이 생길 때마다 빠뜨린다.</summary>
    public static class PlayerCargo
    {
        public static bool IsCarrying(UnityEngine.GameObject player)
        {
            if (player == null) return false;
            PlayerCorpseCarrier corpse = player.GetComponent<PlayerCorpseCarrier>();
            if (corpse is { IsCarrying: true }) return true;
            if (BombCarryService.IsHolding(player)) return true;

            PlayerCartCarry cart = player.GetComponent<PlayerCartCarry>();
            if (cart is { IsCarrying: true }) return true;
            PlayerCarry ore = player.GetComponent<PlayerCarry>();
            if (ore is { IsEmpty: false }) return true;
            PlayerRoadTileCarry roadTile = player.GetComponent<PlayerRoadTileCarry>();
            if (roadTile is { HasRoadTile: true }) return true;

            PlayerLootCarry loot = player.GetComponent<PlayerLootCarry>();
            return loot is { IsEmpty: false };
        }
    }
}

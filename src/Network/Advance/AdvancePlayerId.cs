/*
 * Converts between NGO client ids and Advance player ids by an offset of one. TryToNgo fails only
 * for 0, and Solo maps back to NGO client 0.
 */
namespace CallaDex.Network.Advance
{
    /// <summary>Advance.PlayerId = NGO ClientId + 1，0 保留为无效值。</summary>
    public static class AdvancePlayerId
    {
        public const ulong Solo = 1UL;
        public static ulong FromNgo(ulong ngoClientId) => ngoClientId + 1UL;
        public static bool TryToNgo(ulong playerId, out ulong ngoClientId)
        {
            ngoClientId = playerId - 1UL;
            return playerId != 0UL;
        }
    }
}

/*
 * Fixed order of the eight character ids that the assignment rules search through, plus a range
 * check for raw ints before they are cast to CharacterId.
 */
namespace CallaDex.Network
{
    public static class CharacterIds
    {
        public const int Count = 8;

        public static readonly CharacterId[] All =
        {
            CharacterId.Fox,
            CharacterId.Rabbit,
            CharacterId.Cat,
            CharacterId.Rodent,
            CharacterId.RedPanda,
            CharacterId.Lizard,
            CharacterId.Platypus,
            CharacterId.Axolotl,
        };

        public static bool IsDefined(int raw)
        {
            return raw >= 0 && raw < Count;
        }
    }
}

/*
 * Chest bonus sources; SceneDefault, being first, is the zero default.
 */
namespace CallaDex.Items
{
    public enum ChestBonusSource
    {
        SceneDefault,
        ProceduralRandom,
        GuaranteedSupply,
        Excluded
    }
}

/*
 * Four cosmetic slots with implicit values, so reordering members renumbers them.
 */
namespace CallaDex.Cosmetics
{
    public enum CosmeticSlot
    {
        Head,
        Face,
        Body,
        Back
    }
}

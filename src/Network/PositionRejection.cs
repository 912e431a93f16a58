/*
 * Position rejection reasons with explicit values; None at 0 is the default.
 */
namespace CallaDex.Network
{
    public enum PositionRejection
    {
        None = 0,
        NonFinite = 1,
        OutsideMap = 2,
        Mountain = 3,
        HorizontalSpeed = 4,
        VerticalRise = 5,
        BelowWorld = 6
    }
}

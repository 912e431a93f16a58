/*
 * Join code kinds; Invalid is 0, so a default value reads invalid.
 */
namespace CallaDex.Network
{
    public enum JoinCodeKind
    {
        Invalid = 0,
        RelayCode = 1
    }
}

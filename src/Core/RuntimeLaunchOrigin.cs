/*
 * Two launch origins; Normal is 0, so a default value reads as Normal.
 */
namespace CallaDex.Core
{
    public enum RuntimeLaunchOrigin
    {
        Normal = 0,
        DeveloperQa = 1
    }
}

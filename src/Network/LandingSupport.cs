/*
 * Three landing support states, with Unsupported as the zero default.
 */
using CallaDex.Interaction;
using UnityEngine;

namespace CallaDex.Network
{
    public enum LandingSupport
    {
        Unsupported = 0,
        Supported = 1,
        Unknown = 2
    }
}

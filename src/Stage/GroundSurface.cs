/*
 * Ground surface kinds, with Soil first as the zero default.
 */
using UnityEngine;

namespace CallaDex.Stage
{
    public enum GroundSurface
    {
        Soil,
        Road,
        Bridge
    }
}

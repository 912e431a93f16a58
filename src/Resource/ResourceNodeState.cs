/*
 * Three node states, with Idle first as the zero default.
 */
using UnityEngine;
using CallaDex.Core;
using CallaDex.Stage;

namespace CallaDex.Resource
{
    public enum ResourceNodeState
    {
        Idle,
        Gathering,
        Depleted
    }
}

/*
 * Three alert levels, with Calm first as the zero default.
 */
using UnityEngine;

namespace CallaDex.Stage
{
    public enum MoodAlertStage
    {
        Calm,
        Uneasy,
        Danger
    }
}

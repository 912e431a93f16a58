/*
 * Three scales for a settings number, with Raw first as the zero default.
 */
using CallaDex.Resource;
using CallaDex.Stage;
using UnityEngine;
using UnityEngine.UI;

namespace CallaDex.UI
{
    public enum SettingsNumberScale
    {
        Raw,
        Percent,
        NormalizedPercent
    }
}

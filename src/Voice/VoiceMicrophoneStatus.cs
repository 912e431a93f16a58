/*
 * Microphone capture states: Off as the zero default, Starting, Capturing, and the NoDevice and
 * PermissionDenied failures.
 */
using UnityEngine;
using UnityEngine.Audio;
using Unity.Services.Authentication;
using Unity.WebRTC;
using UnityEngine.Networking;
using CallaDex.Core;
using UnityEngine.Scripting;

namespace CallaDex.Voice
{
    public enum VoiceMicrophoneStatus
    {
        Off,
        Starting,
        Capturing,
        NoDevice,
        PermissionDenied
    }
}

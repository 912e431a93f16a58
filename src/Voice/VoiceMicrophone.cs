/*
 * Captures a microphone into a looping two-second clip and plays it through an AudioSource a
 * little behind the record position, so filters on the same object, such as the VoiceSendGate made
 * with the source, receive the audio. SetCapturing records the wish; StartCapture may first wait
 * for permission, then sets Starting. Update moves to Capturing once samples arrive, keeps
 * playback lag within bounds, and once a second restarts capture when a device appears or
 * recording stops. StopCapture releases the device, destroys the clip and reports the new status.
 */
using System;
using System.Collections;
using UnityEngine;

namespace CallaDex.Voice
{
public sealed class VoiceMicrophone : MonoBehaviour
{
    public const string DevicePreferenceKey = "voice.microphoneDevice";

    private const int ClipSeconds = 2;
    private const float TargetLatencySeconds = 0.06f;
    private const float MinLatencySeconds = 0.02f;
    private const float MaxLatencySeconds = 0.20f;
    private const int PreferredSampleRate = 48000;
    private const float DevicePollSeconds = 1f;

    private AudioSource source;
    /// <summary>
    /// Created lazily; Unity's null check also recreates a destroyed source.
    /// </summary>
    public AudioSource Source => source ? source : source = CreateSource();
    private string device;
    private string recordingDevice;
    private bool recording;
    private bool wanted;
    private float nextPoll;
    private Coroutine permissionRequest;
    private VoiceSendGate gate;
    private int recordingRate;
    public VoiceSendGate Gate
    {
        get
        {
            // CreateSource adds the gate along with the source, so touching Source makes sure the
            // gate exists.
            if (!gate) _ = Source;
            return gate;
        }
    }

    public static string[] Devices => Microphone.devices;
    public VoiceMicrophoneStatus Status { get; private set; }
    public string Device => device;

    public event Action<VoiceMicrophoneStatus> OnStatusChanged;

    private void Awake()
    {
        var saved = Core.RuntimePreferences.GetString(DevicePreferenceKey, string.Empty);
        // An empty saved value means the default device, held as null.
        device = string.IsNullOrEmpty(saved) ? null : saved;
    }

    private void OnEnable()
    {
        AudioSettings.OnAudioConfigurationChanged += HandleAudioConfigurationChanged;
        // OnDisable stops capture but leaves wanted set, so re-enabling resumes it.
        if (wanted) StartCapture();
    }

    private void OnDisable()
    {
        AudioSettings.OnAudioConfigurationChanged -= HandleAudioConfigurationChanged;
        StopCapture(VoiceMicrophoneStatus.Off);
    }

    private void HandleAudioConfigurationChanged(bool deviceWasChanged)
    {
        if (!recording || Status != VoiceMicrophoneStatus.Capturing ||
            !source || !source.clip) return;
        // After an audio configuration change, playback is restarted at a freshly synced position.
        ResyncPlayback();
        source.Play();
    }

    public void SetCapturing(bool enabled)
    {
        if (wanted == enabled) return;
        wanted = enabled;
        if (enabled) StartCapture(); else StopCapture(VoiceMicrophoneStatus.Off);
    }

    public void SelectDevice(string deviceName)
    {
        device = string.IsNullOrEmpty(deviceName) ? null : deviceName;
        Core.RuntimePreferences.SetString(DevicePreferenceKey, device ?? string.Empty);
        if (!wanted) return;
        // Passing Starting instead of Off keeps listeners from seeing a brief Off while the device
        // switches.
        StopCapture(VoiceMicrophoneStatus.Starting);
        StartCapture();
    }

    private void Update()
    {
        // Playback waits until the microphone has written samples, so it does not start on an
        // empty clip.
        if (recording && Status == VoiceMicrophoneStatus.Starting &&
            Microphone.GetPosition(recordingDevice) > 0)
        {
            ResyncPlayback();
            Source.Play();
            SetStatus(VoiceMicrophoneStatus.Capturing);
        }
        else if (recording && Status == VoiceMicrophoneStatus.Capturing)
        {
            KeepLatencyInRange();
        }
        // Unscaled time keeps the poll running while the time scale is 0.
        if (!wanted || Time.unscaledTime < nextPoll) return;
        nextPoll = Time.unscaledTime + DevicePollSeconds;
        // Recovers from NoDevice once a device appears, and restarts capture if the device has
        // stopped recording.
        if (Status == VoiceMicrophoneStatus.NoDevice && Microphone.devices.Length > 0) StartCapture();
        else if (recording && !Microphone.IsRecording(recordingDevice))
        {
            StopCapture(VoiceMicrophoneStatus.Starting);
            StartCapture();
        }
    }

    private void StartCapture()
    {
        // Prevents a second start while recording or while a permission request is pending.
        if (recording || permissionRequest != null) return;
        if (!Application.HasUserAuthorization(UserAuthorization.Microphone))
        {
            permissionRequest = StartCoroutine(RequestPermission());
            return;
        }
        var devices = Microphone.devices;
        if (devices.Length == 0) { SetStatus(VoiceMicrophoneStatus.NoDevice); return; }
        // A saved device that is no longer listed falls back to null, the default device.
        var selected = device is not null && Array.IndexOf(devices, device) >= 0 ? device : null;
        Microphone.GetDeviceCaps(selected, out var minRate, out var maxRate);
        // Caps of 0 and 0 mean any rate is accepted. Otherwise 48000 is clamped into range: caps
        // of 8000–16000 give 16000.
        var rate = minRate == 0 && maxRate == 0
            ? PreferredSampleRate
            : Mathf.Clamp(PreferredSampleRate, minRate, maxRate);
        var clip = Microphone.Start(selected, true, ClipSeconds, rate);
        if (!clip) { SetStatus(VoiceMicrophoneStatus.NoDevice); return; }
        recordingDevice = selected;
        // The clip's actual frequency is used for all the latency math below.
        recordingRate = clip.frequency;
        recording = true;
        Source.clip = clip;
        Source.loop = true;
        SetStatus(VoiceMicrophoneStatus.Starting);
    }

    private IEnumerator RequestPermission()
    {
        yield return Application.RequestUserAuthorization(UserAuthorization.Microphone);
        permissionRequest = null;
        // If capture is no longer wanted when the prompt returns, nothing starts.
        if (!wanted) yield break;
        if (Application.HasUserAuthorization(UserAuthorization.Microphone)) StartCapture();
        else SetStatus(VoiceMicrophoneStatus.PermissionDenied);
    }

    private void StopCapture(VoiceMicrophoneStatus status)
    {
        if (permissionRequest != null)
        {
            StopCoroutine(permissionRequest);
            permissionRequest = null;
        }
        if (recording)
        {
            Microphone.End(recordingDevice);
            recording = false;
        }
        if (source)
        {
            source.Stop();
            var clip = source.clip;
            source.clip = null;
            // The clip is detached before it is destroyed.
            if (clip) Destroy(clip);
        }
        SetStatus(status);
    }

    // Only intervene at the explicit latency bounds.
    private void KeepLatencyInRange()
    {
        var clip = source ? source.clip : null;
        if (!clip || clip.samples <= 0) return;
        var lag = Lag(clip);
        // At 48000 Hz the bounds are 960 and 9600 samples.
        if (lag < (int)(MinLatencySeconds * recordingRate) ||
            lag > (int)(MaxLatencySeconds * recordingRate)) ResyncPlayback();
    }

    private void ResyncPlayback()
    {
        var clip = source ? source.clip : null;
        if (!clip || clip.samples <= 0) return;
        var microphonePosition = Microphone.GetPosition(recordingDevice);
        var target = (int)(TargetLatencySeconds * recordingRate);
        // The double modulo keeps the position in 0..samples-1 when the mic position is below the
        // target. Example: 96000 samples, mic at 1000, target 2880 gives 94120, near the end of
        // the loop.
        source.timeSamples = ((microphonePosition - target) % clip.samples + clip.samples) %
            clip.samples;
    }

    /// <summary>
    /// How many samples playback trails the write position, wrapped into the clip's range.
    /// </summary>
    private int Lag(AudioClip clip) =>
        ((Microphone.GetPosition(recordingDevice) - source.timeSamples) % clip.samples +
            clip.samples) % clip.samples;

    private AudioSource CreateSource()
    {
        var created = gameObject.AddComponent<AudioSource>();
        created.playOnAwake = false;
        created.loop = true;
        // Plays as 2D audio, without 3D positioning.
        created.spatialBlend = 0;
        gate = gameObject.AddComponent<VoiceSendGate>();
        return created;
    }

    private void SetStatus(VoiceMicrophoneStatus status)
    {
        // Listeners hear only real transitions.
        if (Status == status) return;
        Status = status;
        OnStatusChanged?.Invoke(status);
    }
}
}

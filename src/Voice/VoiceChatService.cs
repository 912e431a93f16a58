/*
 * Runs one persistent voice-chat component that keeps a WebRTC audio link to every other player in
 * the active room roster. Each frame, Update rebinds the microphone input action and reads the
 * room session. It then reconciles the peer dictionary against the roster, restarts links that
 * failed or stalled (with exponential backoff), and pushes speaking state to PlayerVoiceActivity.
 * Offers, answers, ICE candidates and hang-ups travel through VoiceSignal. Each VoicePeer runs its
 * own coroutines and owns a playback AudioSource; ClosePeer is the single path that stops those
 * coroutines and disposes the peer. All peers share one outgoing microphone track, which is
 * enabled only while the roster says the local microphone is on and capture is running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Unity.WebRTC;
using UnityEngine;
using UnityEngine.InputSystem;
using CallaDex.Core;
using CallaDex.Core.Audio;
using CallaDex.Network;
using CallaDex.Network.Dedicated;
using CallaDex.Network.Proto;
using CallaDex.UI;
using VoiceSignalKind = CallaDex.Network.VoiceSignalKind;
using VoiceSignalMessage = CallaDex.Network.VoiceSignalMessage;

namespace CallaDex.Voice
{
    /// <summary>
    /// Single instance created by Bootstrap, or by any other AddComponent; a second instance
    /// destroys its own GameObject in Awake.
    /// </summary>
    public sealed class VoiceChatService : MonoBehaviour
    {
        public const string MicrophoneActionName = "Player/Microphone";
        /// <summary>
        /// A remote meter level at or above this value counts as loud, and the speaking flag then
        /// holds for SpeakingHoldSeconds after the last loud frame.
        /// </summary>
        const float RemoteSpeakingThreshold = 0.015f;
        const float SpeakingHoldSeconds = 0.35f;
        /// <summary>
        /// A link that has never connected within NegotiationTimeoutSeconds of creation is
        /// restarted, and so is one that stays Disconnected longer than DisconnectedTimeoutSeconds.
        /// </summary>
        const float NegotiationTimeoutSeconds = 10f;
        const float DisconnectedTimeoutSeconds = 5f;
        /// <summary>
        /// The retry delay doubles per consecutive failure from RetryBaseSeconds and is capped at
        /// RetryMaxSeconds.
        /// </summary>
        const float RetryBaseSeconds = 1f;
        const float RetryMaxSeconds = 16f;
        const float StatsIntervalSeconds = 2f;
        /// <summary>
        /// Static, so TURN settings applied before the service exists still reach every later
        /// CreateIceConfiguration call; ResetStatics clears it.
        /// </summary>
        static readonly VoiceIceSettings DedicatedIce=new VoiceIceSettings();

        public static VoiceChatService Instance { get; private set; }
        /// <summary>
        /// Builds a fresh dedicated-mode configuration on every read, so the servers reflect the
        /// current time and the relay-test flag at the moment of the call.
        /// </summary>
        public static RTCIceServer[] IceServers { get { return CreateIceConfiguration(true).iceServers; } }

        public static void ApplyDedicatedIceConfig(VoiceIceConfig config)
        {
            // Logs only when Apply reports that it accepted the config; otherwise the call does
            // nothing.
            if(!DedicatedIce.Apply(config, DateTimeOffset.UtcNow.ToUnixTimeSeconds()))return;
            Debug.Log("[Voice] TURN servers=" + config.Servers.Count + " expires_at_unix=" + config.ExpiresAtUnix);
        }

        public static void ResetDedicatedIceConfig() { DedicatedIce.Reset(); }

        /// <summary>
        /// Pass true for dedicated sessions; the current Unix time is handed to Build along with
        /// the relay-test flag.
        /// </summary>
        public static RTCConfiguration CreateIceConfiguration(bool dedicated)
        {
            return DedicatedIce.Build(dedicated, VoiceRelayTest.Enabled, DateTimeOffset.UtcNow.ToUnixTimeSeconds());
        }

        /// <summary>
        /// Keyed by remote client id, so there is at most one link per remote player.
        /// </summary>
        readonly Dictionary<ulong, VoicePeer> peers = new Dictionary<ulong, VoicePeer>();
        readonly HashSet<ulong> rosterIds = new HashSet<ulong>();
        /// <summary>
        /// Reusable scratch list, because ids cannot be removed from a dictionary while it is being
        /// enumerated; every user clears it afterwards.
        /// </summary>
        readonly List<ulong> removed = new List<ulong>();
        /// <summary>
        /// Consecutive restart count per remote id, cleared once that link reports connected or the
        /// player leaves the roster.
        /// </summary>
        readonly Dictionary<ulong, int> failures = new Dictionary<ulong, int>();
        /// <summary>
        /// Unscaled time before which SyncRoster will not recreate a link to that id.
        /// </summary>
        readonly Dictionary<ulong, float> retryAt = new Dictionary<ulong, float>();
        VoiceMicrophone microphone;
        /// <summary>
        /// One track created from the microphone source and added to every peer connection;
        /// toggling Enabled mutes all links at once.
        /// </summary>
        AudioStreamTrack sendTrack;
        InputAction microphoneAction;
        InputManager boundInput;

        /// <summary>
        /// Decides offerer roles and whose speaking flag the local state updates; a change forces
        /// LeaveVoice in Update.
        /// </summary>
        ulong localClientId;
        bool localMicrophoneEnabled;
        bool localSpeaking;

        public bool IsMicrophoneEnabled { get { return localMicrophoneEnabled; } }
        public VoiceMicrophoneStatus MicrophoneStatus
        { get { return microphone != null ? microphone.Status : VoiceMicrophoneStatus.Off; } }
        public string MicrophoneDevice { get { return microphone != null ? microphone.Device : null; } }
        public event Action<VoiceMicrophoneStatus> OnMicrophoneStatusChanged;
        public int ConnectedPeerCount
        {
            get { int n = 0; foreach (VoicePeer peer in peers.Values) if (peer.IsConnected) n++; return n; }
        }

        // Domain reload keeps static state, so clear it before scenes load.
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void ResetStatics() { Instance=null;ResetDedicatedIceConfig();}
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        static void Bootstrap()
        {
            // Batch-mode runs (such as headless servers) get no voice service.
            if (Instance != null || Application.isBatchMode) return;
            var go = new GameObject("VoiceChatService");
            DontDestroyOnLoad(go);
            go.AddComponent<VoiceChatService>();
        }

        void Awake()
        {
            // Keeps the first instance; any later one removes its whole GameObject.
            if (Instance != null && Instance != this) { Destroy(gameObject); return; }
            Instance = this;
            microphone = gameObject.AddComponent<VoiceMicrophone>();
            microphone.OnStatusChanged += HandleMicrophoneStatus;
            // The send track starts disabled, so nothing is transmitted until ApplyLocalMicrophone
            // sees the roster enable the microphone and capture is running.
            sendTrack = new AudioStreamTrack(microphone.Source);
            sendTrack.Enabled = false;
            ApplyMicrophoneGain();
        }

        void OnEnable()
        {
            VoiceSignal.Received += HandleSignal;
            GameSettings.Changed += ApplyMicrophoneGain;
            AudioSettings.OnAudioConfigurationChanged += HandleAudioConfigurationChanged;
        }
        /// <summary>
        /// Closes every link without sending hang-ups; remote sides find out through their own
        /// connection-state timeouts.
        /// </summary>
        void OnDisable()
        {
            VoiceSignal.Received -= HandleSignal;
            GameSettings.Changed -= ApplyMicrophoneGain;
            AudioSettings.OnAudioConfigurationChanged -= HandleAudioConfigurationChanged;
            UnbindMicrophoneAction();
            LeaveVoice();
        }

        void ApplyMicrophoneGain()
        {
            if (microphone != null && microphone.Gate != null)
                microphone.Gate.Gain = GameSettings.Current.microphoneVolume;
        }

        /// <summary>
        /// After an audio device or configuration change, playback sources can stop, so every peer
        /// that already has a track restarts playing.
        /// </summary>
        void HandleAudioConfigurationChanged(bool deviceWasChanged)
        {
            foreach (VoicePeer peer in peers.Values) peer.ResumePlayback();
        }

        /// <summary>
        /// Runs after OnDisable has already closed the peers; only the shared send track and the
        /// singleton reference remain to release.
        /// </summary>
        void OnDestroy()
        {
            if (microphone != null) microphone.OnStatusChanged -= HandleMicrophoneStatus;
            sendTrack?.Dispose();
            sendTrack = null;
            if (Instance == this) Instance = null;
        }

        /// <summary>
        /// Only sends a request through the roster; the local state changes later, when SyncRoster
        /// sees the local entry's microphone flag change. Calls made before the roster is ready are
        /// dropped.
        /// </summary>
        public void SetMicrophoneEnabled(bool enabled)
        {
            IRoomSession session = RoomSession.Current;
            if (!session.IsActive || !session.IsRosterReady) return;
            session.Roster.RequestMicrophone(enabled);
        }

        public void ToggleMicrophone() { SetMicrophoneEnabled(!localMicrophoneEnabled); }

        public void SelectMicrophoneDevice(string deviceName)
        {
            if (microphone != null) microphone.SelectDevice(deviceName);
        }

        /// <summary>
        /// The input action is rebound before the session checks, so the toggle key keeps working
        /// even outside a room.
        /// </summary>
        void Update()
        {
            BindMicrophoneAction();

            IRoomSession session = RoomSession.Current;
            // An inactive session tears everything down on every frame, which is cheap once the
            // peers are gone.
            if (!session.IsActive) { LeaveVoice(); return; }
            if (!session.IsRosterReady) return;
            ulong localId = session.LocalClientId;
            // Peer keys and offerer roles both depend on the local id, so all links are dropped
            // before the new id is adopted.
            if (localClientId != localId) { LeaveVoice(); localClientId = localId; }

            // SyncRoster runs first so that departed players are closed before restarts are
            // considered, and new links exist before speaking is updated.
            SyncRoster(session.Roster);
            RestartStalledPeers(Time.unscaledTime);
            UpdateSpeaking();
        }

        /// <summary>
        /// Also clears the backoff state, so rejoining starts every link with no retry delay.
        /// </summary>
        void LeaveVoice()
        {
            CloseAll(false); ApplyLocalMicrophone(false); SetLocalSpeaking(false);
            failures.Clear(); retryAt.Clear();
        }

        // Restart stalled links so one failed handshake cannot hide the speaker.
        void RestartStalledPeers(float now)
        {
            foreach (VoicePeer peer in peers.Values)
            {
                // A connected link resets its backoff, so the next failure waits only
                // RetryBaseSeconds again.
                if (peer.IsConnected) { failures.Remove(peer.RemoteId); retryAt.Remove(peer.RemoteId); }
                if (peer.ShouldRestart(now, NegotiationTimeoutSeconds, DisconnectedTimeoutSeconds))
                    removed.Add(peer.RemoteId);
            }
            foreach (ulong id in removed)
            {
                VoicePeer peer = peers[id];
                Debug.Log("[Voice] peer=" + id + " restart reason=" + peer.RestartReason);
                // Only the answering side sends a hang-up, which makes the remote offerer close
                // its link and send a fresh offer when it next syncs. A restarting offerer closes
                // silently, and its later offer replaces the remote's link in HandleSignal.
                ClosePeer(id, !peer.IsOfferer);
                int count; failures.TryGetValue(id, out count); count++;
                failures[id] = count;
                // count - 1 is capped at 4: failures 1, 2, 3, 4, 5 give delays of 1, 2, 4, 8 and
                // 16 seconds, and every later failure also waits 16.
                retryAt[id] = now + Mathf.Min(RetryMaxSeconds, RetryBaseSeconds * (1 << Mathf.Min(count - 1, 4)));
            }
            removed.Clear();
        }

        // Mirrors the microphone and connected peers into the speaking indicators; clears on leave or close.
        void UpdateSpeaking()
        {
            VoiceSendGate gate = microphone != null ? microphone.Gate : null;
            // The local indicator needs the roster-enabled microphone, an open send gate and
            // active capture; a muted or failed device shows as silent.
            SetLocalSpeaking(localMicrophoneEnabled &&
                             gate != null && gate.IsOpen && MicrophoneStatus == VoiceMicrophoneStatus.Capturing);
            float now = Time.unscaledTime;
            foreach (VoicePeer peer in peers.Values)
                PlayerVoiceActivity.SetSpeaking(peer.RemoteId, peer.UpdateSpeaking(now));
        }

        void SetLocalSpeaking(bool speaking)
        {
            if (localSpeaking == speaking) return;
            localSpeaking = speaking;
            PlayerVoiceActivity.SetSpeaking(localClientId, speaking);
        }

        // Create missing peers and close only links whose roster entry disappeared.
        void SyncRoster(IRoomRoster roster)
        {
            // The local entry is not a peer; it only supplies the authoritative microphone flag.
            // If it is missing, the microphone is turned off.
            rosterIds.Clear(); bool local = false;
            foreach (PlayerLobbyState entry in roster.Entries())
            {
                if (entry.ClientId == localClientId) local = entry.IsMicrophoneEnabled;
                else rosterIds.Add(entry.ClientId);
            }
            // Applied on every frame, so the track and gate stay in step with the roster even when
            // the flag has not changed.
            ApplyLocalMicrophone(local);

            // Closes links to players no longer in the roster without a hang-up, since they have
            // left.
            foreach (ulong id in peers.Keys) if (!rosterIds.Contains(id)) removed.Add(id);
            foreach (ulong id in removed) ClosePeer(id, false);
            removed.Clear();
            // Drops backoff records for departed players, so a player who rejoins reconnects
            // immediately.
            foreach (ulong id in failures.Keys) if (!rosterIds.Contains(id)) removed.Add(id);
            foreach (ulong id in removed) { failures.Remove(id); retryAt.Remove(id); }
            removed.Clear();

            float now = Time.unscaledTime;
            foreach (ulong id in rosterIds)
            {
                if (peers.ContainsKey(id)) continue;
                // A player still inside the backoff window is skipped until a later frame.
                float until; if (retryAt.TryGetValue(id, out until) && now < until) continue;
                VoicePeer peer = CreatePeer(id);
                // Only the offerer starts negotiation; the answering side creates its peer and
                // waits, and an incoming offer replaces that peer anyway.
                if (peer.IsOfferer) Run(peer, SendOffer(peer));
            }
        }

        // Owns microphone state and track enablement.
        void ApplyLocalMicrophone(bool enabled)
        {
            // Capture is started or stopped only when the flag actually changes.
            if (localMicrophoneEnabled != enabled)
            {
                localMicrophoneEnabled = enabled;
                if (microphone != null) microphone.SetCapturing(enabled);
            }
            // The track stays disabled while the device is not Capturing; HandleMicrophoneStatus
            // re-enables it when the status later changes to Capturing.
            if (sendTrack != null)
                sendTrack.Enabled = enabled && MicrophoneStatus == VoiceMicrophoneStatus.Capturing;
            if (microphone != null && microphone.Gate != null)
                microphone.Gate.Transmitting = enabled;
        }

        /// <summary>
        /// Keeps the track in step with status changes that arrive after ApplyLocalMicrophone ran,
        /// then forwards the status to listeners.
        /// </summary>
        void HandleMicrophoneStatus(VoiceMicrophoneStatus status)
        {
            if (sendTrack != null)
                sendTrack.Enabled = localMicrophoneEnabled && status == VoiceMicrophoneStatus.Capturing;
            OnMicrophoneStatusChanged?.Invoke(status);
        }

        VoicePeer CreatePeer(ulong remoteId)
        {
            // Dedicated sessions get the dedicated ICE configuration, and every other session type
            // gets the default one.
            RTCConfiguration config=CreateIceConfiguration(RoomSession.Current is DedicatedRoomSession);
            // The lower client id is always the offerer. For local 3 and remote 7 the local side
            // offers, and for local 7 and remote 3 it waits for the offer.
            VoicePeer peer=new VoicePeer(remoteId,localClientId<remoteId,transform,sendTrack,
                Time.unscaledTime,config);
            peers[remoteId]=peer;
            // The stats loop is registered through Run, so ClosePeer stops it with the link's
            // other coroutines.
            Run(peer, MonitorPeerStats(peer));
            return peer;
        }

        /// <summary>
        /// Polls every StatsIntervalSeconds of real time and logs the selected candidate pair while
        /// connected. The loop also ends on its own once the peer is closed.
        /// </summary>
        IEnumerator MonitorPeerStats(VoicePeer peer)
        {
            while (!peer.IsClosed)
            {
                if (peer.IsConnected) yield return peer.LogSelectedPair();
                yield return new WaitForSecondsRealtime(StatsIntervalSeconds);
            }
        }


        IEnumerator SendOffer(VoicePeer peer)
        {
            RTCSessionDescriptionAsyncOperation offer=peer.Connection.CreateOffer();
            yield return offer;
            // A failure only flags the peer; the next RestartStalledPeers call closes it and
            // schedules the backoff. MarkFailed ignores peers that are already closed.
            if (peer.IsClosed || offer.IsError) { peer.MarkFailed();yield break; }
            RTCSessionDescription d=offer.Desc;
            RTCSetSessionDescriptionAsyncOperation local=peer.Connection.SetLocalDescription(ref d);
            yield return local;
            if (peer.IsClosed || local.IsError) { peer.MarkFailed();yield break; }
            // The SDP is sent only after the local description has been applied.
            ulong remote=peer.RemoteId;VoiceSignalMessage m=VoiceSignalMessage.Description(VoiceSignalKind.Offer,d.sdp);VoiceSignal.Send(remote,in m);
        }

        /// <summary>
        /// Sequence: apply the remote offer, flush queued candidates, create the answer, apply it
        /// locally, then send it. Each await is followed by a closed or error check that flags the
        /// peer for restart.
        /// </summary>
        IEnumerator AcceptOffer(VoicePeer peer, string sdp)
        {
            RTCSessionDescription offer=new RTCSessionDescription{type=RTCSdpType.Offer,sdp=sdp};
            RTCSetSessionDescriptionAsyncOperation setRemote=peer.Connection.SetRemoteDescription(ref offer);
            yield return setRemote;
            if(peer.IsClosed||setRemote.IsError){peer.MarkFailed();yield break;}
            // Candidates that arrived before the offer was applied are added now that the
            // connection can accept them.
            peer.OnRemoteDescriptionSet();
            RTCSessionDescriptionAsyncOperation answer=peer.Connection.CreateAnswer();
            yield return answer;
            if(peer.IsClosed||answer.IsError){peer.MarkFailed();yield break;}
            RTCSessionDescription d=answer.Desc;
            RTCSetSessionDescriptionAsyncOperation local=peer.Connection.SetLocalDescription(ref d);
            yield return local;
            if(peer.IsClosed||local.IsError){peer.MarkFailed();yield break;}
            ulong remote=peer.RemoteId;VoiceSignalMessage m=VoiceSignalMessage.Description(VoiceSignalKind.Answer,d.sdp);VoiceSignal.Send(remote,in m);
        }

        /// <summary>
        /// Completes the offerer's handshake and flushes any candidates queued while the answer was
        /// in flight.
        /// </summary>
        IEnumerator AcceptAnswer(VoicePeer peer, string sdp)
        {
            RTCSessionDescription desc=new RTCSessionDescription{type=RTCSdpType.Answer,sdp=sdp};
            RTCSetSessionDescriptionAsyncOperation setRemote=peer.Connection.SetRemoteDescription(ref desc);
            yield return setRemote;
            if(peer.IsClosed||setRemote.IsError){peer.MarkFailed();yield break;}
            peer.OnRemoteDescriptionSet();
        }

        // No-op while the session is inactive or for our own messages.
        void HandleSignal(VoiceSignalMessage message)
        {
            IRoomSession session = RoomSession.Current;
            // Messages that echo back from the local client are ignored.
            if (!session.IsActive || message.FromClientId == session.LocalClientId) return;
            ulong remoteId = message.FromClientId;
            switch (message.Kind)
            {
                case VoiceSignalKind.Offer:
                    // A new offer always replaces any existing link to that player, without
                    // sending a hang-up back.
                    // Remote candidates queued on the replaced link carry over to the new one.
                    VoicePeer previousPeer;
                    // Candidates are taken before ClosePeer disposes the old peer, because Dispose
                    // clears its queue.
                    List<RTCIceCandidateInit> queued = peers.TryGetValue(remoteId, out previousPeer) ? previousPeer.TakePendingCandidates() : null;
                    if (peers.ContainsKey(remoteId)) ClosePeer(remoteId, false);
                    // The replacement peer's IsOfferer still follows the id order in CreatePeer,
                    // whichever side sent this offer.
                    VoicePeer offerPeer=CreatePeer(remoteId);
                    if (queued != null) offerPeer.QueueCandidates(queued);
                    Run(offerPeer,AcceptOffer(offerPeer,message.Sdp));break;
                case VoiceSignalKind.Answer:
                    VoicePeer answerPeer;
                    // An answer is used only by an open offerer that is waiting on its own offer;
                    // stale or duplicate answers are dropped.
                    if (peers.TryGetValue(remoteId, out answerPeer) && answerPeer.IsOfferer && !answerPeer.IsClosed && answerPeer.Connection.SignalingState == RTCSignalingState.HaveLocalOffer)
                        Run(answerPeer, AcceptAnswer(answerPeer, message.Sdp));
                    break;
                case VoiceSignalKind.IceCandidate:
                    VoicePeer candidatePeer;
                    // Candidates for a player with no current link are discarded.
                    if (peers.TryGetValue(remoteId, out candidatePeer))
                        candidatePeer.AddRemoteCandidate(message.Candidate, message.SdpMid, message.SdpMLineIndex);
                    break;
                case VoiceSignalKind.HangUp:
                    // Closes locally without replying. SyncRoster recreates the link on a later
                    // frame if the player is still in the roster and not in backoff.
                    ClosePeer(remoteId, false);
                    break;
            }
        }

        // A closed peer never starts new coroutines.
        void Run(VoicePeer peer, IEnumerator routine)
        {
            // Prevents coroutines from a closed link, for example a late offer or answer, from
            // being started and left untracked.
            if (peer.IsClosed) return;
            peer.Routines.Add(StartCoroutine(routine));
        }

        // One-shot cleanup that stops this link's coroutines and releases WebRTC, audio, and meter.
        void ClosePeer(ulong remoteId, bool sendHangUp)
        {
            VoicePeer peer;
            if (!peers.TryGetValue(remoteId, out peer)) return;
            // The peer is removed from the dictionary before disposal, so no path finds it again
            // during cleanup.
            peers.Remove(remoteId);
            // Stopping the coroutines first keeps a pending handshake step from touching the
            // connection after Dispose sets it to null.
            foreach (Coroutine routine in peer.Routines) if (routine != null) StopCoroutine(routine);
            peer.Routines.Clear();
            if (sendHangUp)
            {
                ulong remote=remoteId;VoiceSignalMessage m=VoiceSignalMessage.HangUp();VoiceSignal.Send(remote,in m);
            }
            peer.Dispose();
            // Clears the remote player's indicator, since UpdateSpeaking no longer visits this
            // peer.
            PlayerVoiceActivity.SetSpeaking(remoteId, false);
        }

        void CloseAll(bool sendHangUp)
        {
            if (peers.Count == 0) return;
            // Ids are copied first because ClosePeer removes entries from peers.
            removed.AddRange(peers.Keys);
            foreach (ulong id in removed) ClosePeer(id, sendHangUp);
            removed.Clear();
        }

        /// <summary>
        /// Checked every frame: once the same InputManager is bound, this returns early. A new or
        /// vanished manager triggers an unbind, then a lookup of the action.
        /// </summary>
        void BindMicrophoneAction()
        {
            InputManager input = InputManager.Resolve(null);
            if (microphoneAction != null && boundInput == input && input != null) return;
            UnbindMicrophoneAction();
            InputAction action = input != null ? input.FindPresentationAction(MicrophoneActionName) : null;
            if (action == null) return;
            boundInput = input;
            microphoneAction = action;
            microphoneAction.performed += HandleMicrophoneInput;
        }

        void UnbindMicrophoneAction()
        {
            if (microphoneAction != null) microphoneAction.performed -= HandleMicrophoneInput;
            microphoneAction = null;
            boundInput = null;
        }

        void HandleMicrophoneInput(InputAction.CallbackContext context)
        {
            // Keeps the microphone key from toggling while the player types into a text field.
            if (InputManager.TextInputFocused) return;
            ToggleMicrophone();
        }

        // One WebRTC link to a remote player with its playback source and level meter.
        sealed class VoicePeer : IDisposable
        {
            readonly GameObject playbackObject;
            readonly AudioSource playback;
            VoiceLevelMeter meter;
            /// <summary>
            /// Remote candidates are queued until this is set by OnRemoteDescriptionSet.
            /// </summary>
            bool remoteDescriptionSet;
            /// <summary>
            /// Set once a remote audio track is playing, which lets ResumePlayback restart it after
            /// a device change.
            /// </summary>
            bool hasTrack;
            public readonly ulong RemoteId;
            public readonly bool IsOfferer;
            readonly float createdAt;
            RTCPeerConnectionState state;
            bool everConnected;
            /// <summary>
            /// Nullable, so the first reported state is always logged rather than matching a
            /// default value.
            /// </summary>
            RTCIceConnectionState? iceState;
            RTCIceGatheringState? gatheringState;
            /// <summary>
            /// The last logged pair description, so LogSelectedPair logs only changes.
            /// </summary>
            string selectedPair;
            public RTCPeerConnection Connection { get; private set; }
            public bool IsClosed { get; private set; }
            public bool NeedsRestart { get; private set; }
            public bool IsConnected { get; private set; }
            readonly List<RTCIceCandidateInit> pendingCandidates = new List<RTCIceCandidateInit>();
            public readonly List<Coroutine> Routines = new List<Coroutine>();
            /// <summary>
            /// Starts at negative infinity, so a meter that has never heard sound reports not
            /// speaking.
            /// </summary>
            float lastLoudAt = float.NegativeInfinity;
            /// <summary>
            /// Stays at this default unless MarkFailed or a Disconnected check changes it, so a
            /// peer that simply never connects reports negotiation-timeout.
            /// </summary>
            public string RestartReason { get; private set; } = "negotiation-timeout";
            /// <summary>
            /// NaN means the peer is not currently in the Disconnected state.
            /// </summary>
            float disconnectedSince = float.NaN;

            public VoicePeer(ulong remoteId, bool isOfferer, Transform parent, MediaStreamTrack sendTrack, float now, RTCConfiguration configuration)
            {
                RemoteId = remoteId;
                IsOfferer = isOfferer;
                createdAt = now;
                playbackObject = new GameObject("Voice " + remoteId);
                playbackObject.transform.SetParent(parent, false);
                playback = playbackObject.AddComponent<AudioSource>();
                playback.playOnAwake = false;
                playback.loop = true;
                // Fully 2D playback on its own child object; SettingsAudioSource binds it to the
                // Voice channel for volume settings.
                playback.spatialBlend = 0f;
                SettingsAudioSource.Bind(playback, AudioChannel.Voice);
                Connection = new RTCPeerConnection(ref configuration);
                Connection.OnIceCandidate = HandleLocalCandidate;
                Connection.OnTrack = HandleTrack;
                Connection.OnConnectionStateChange = HandleConnectionState;
                Connection.OnIceConnectionChange = HandleIceState;
                Connection.OnIceGatheringStateChange = HandleGatheringState;
                // The shared send track is attached before any negotiation, so every offer and
                // answer carries local audio.
                if (sendTrack != null) Connection.AddTrack(sendTrack);
            }

            /// <summary>
            /// Idempotent: only the first failure sets the reason and logs, and the restart itself
            /// happens in RestartStalledPeers.
            /// </summary>
            public void MarkFailed()
            {
                if (IsClosed || NeedsRestart) return;
                NeedsRestart = true;
                RestartReason = "negotiation-failed";
                Debug.Log("[Voice] peer=" + RemoteId + " failed reason=" + RestartReason);
            }

            void HandleIceState(RTCIceConnectionState next)
            {
                if (IsClosed || iceState == next) return;
                iceState = next;
                Debug.Log("[Voice] peer=" + RemoteId + " ice=" + next);
                // An ICE failure leads to a restart on the same path as a connection-state
                // failure.
                if (next == RTCIceConnectionState.Failed) MarkFailed();
            }

            void HandleGatheringState(RTCIceGatheringState next)
            {
                if (IsClosed || gatheringState == next) return;
                gatheringState = next;
                Debug.Log("[Voice] peer=" + RemoteId + " gathering=" + next);
            }

            // Logs the selected candidate pair whenever it changes.
            public IEnumerator LogSelectedPair()
            {
                // The report is checked for closed and connected only after the await, because the
                // peer can close while stats are gathered.
                RTCStatsReportAsyncOperation operation = Connection.GetStats();
                yield return operation;
                if (operation.IsError) yield break;
                using (RTCStatsReport report = operation.Value)
                {
                    if (IsClosed || !IsConnected) yield break;
                    // Follows each transport's selected pair id to its pair stats, then to the
                    // local and remote candidate stats. Any missing link in that chain skips that
                    // transport.
                    foreach (RTCStats stats in report.Stats.Values)
                    {
                        RTCTransportStats transport = stats as RTCTransportStats;
                        RTCStats pairStats;
                        if (transport == null || string.IsNullOrEmpty(transport.selectedCandidatePairId) ||
                            !report.TryGetValue(transport.selectedCandidatePairId, out pairStats)) continue;
                        RTCIceCandidatePairStats pair = pairStats as RTCIceCandidatePairStats;
                        RTCStats localStats;
                        if (pair == null || !report.TryGetValue(pair.localCandidateId, out localStats)) continue;
                        RTCIceCandidateStats local = localStats as RTCIceCandidateStats;
                        RTCStats remoteStats;
                        if (local == null || !report.TryGetValue(pair.remoteCandidateId, out remoteStats)) continue;
                        RTCIceCandidateStats remote = remoteStats as RTCIceCandidateStats;
                        if (remote == null) continue;
                        string description = "local=" + CandidateKind(local.candidateType) + "/" + Protocol(local.protocol) +
                            " relay_transport=" + Protocol(local.relayProtocol) +
                            " remote=" + CandidateKind(remote.candidateType) + "/" + Protocol(remote.protocol);
                        // An unchanged pair produces no log line, so the two-second poll does not
                        // flood the log.
                        if (selectedPair == description) continue;
                        selectedPair = description;
                        Debug.Log("[Voice] peer=" + RemoteId + " selected " + description);
                    }
                }
            }

            /// <summary>
            /// Maps the reported candidate type to a fixed set of labels, and any other value to
            /// unknown.
            /// </summary>
            static string CandidateKind(string value)
            {
                switch (value)
                {
                    case "host": return "host";
                    case "srflx": return "srflx";
                    case "prflx": return "prflx";
                    case "relay": return "relay";
                    default: return "unknown";
                }
            }

            /// <summary>
            /// Same normalisation for transport protocol; an empty or absent relay protocol logs as
            /// unknown.
            /// </summary>
            static string Protocol(string value)
            {
                switch (value)
                {
                    case "udp": return "udp";
                    case "tcp": return "tcp";
                    case "tls": return "tls";
                    default: return "unknown";
                }
            }

            /// <summary>
            /// Flushes the queue in arrival order; later candidates go straight to the connection
            /// through AddRemoteCandidate.
            /// </summary>
            public void OnRemoteDescriptionSet()
            {
                remoteDescriptionSet = true;
                foreach (RTCIceCandidateInit init in pendingCandidates) AddCandidate(init);
                pendingCandidates.Clear();
            }

            /// <summary>
            /// Returns a copy and empties the queue, so the caller can hand the candidates to a
            /// replacement peer.
            /// </summary>
            public List<RTCIceCandidateInit> TakePendingCandidates()
            {
                List<RTCIceCandidateInit> taken = new List<RTCIceCandidateInit>(pendingCandidates);
                pendingCandidates.Clear();
                return taken;
            }

            public void QueueCandidates(List<RTCIceCandidateInit> queued)
            {
                pendingCandidates.AddRange(queued);
            }

            // Candidates that arrive before the remote description are queued.
            public void AddRemoteCandidate(string candidate, string sdpMid, int sdpMLineIndex)
            {
                // Candidates for a disposed peer are dropped.
                if (IsClosed) return;
                RTCIceCandidateInit init = new RTCIceCandidateInit { candidate = candidate, sdpMid = sdpMid, sdpMLineIndex = sdpMLineIndex };
                if (remoteDescriptionSet) { AddCandidate(init); return; }
                pendingCandidates.Add(init);
            }

            void AddCandidate(RTCIceCandidateInit init)
            {
                // A candidate the connection rejects with ArgumentException is ignored, so one bad
                // candidate does not end the handshake.
                try { Connection.AddIceCandidate(new RTCIceCandidate(init)); }
                catch (ArgumentException) { }
            }

            void HandleLocalCandidate(RTCIceCandidate candidate)
            {
                if (IsClosed || candidate == null) return;
                ulong remote = RemoteId;
                // A missing m-line index is sent as 0.
                VoiceSignalMessage m = VoiceSignalMessage.IceCandidate(candidate.Candidate, candidate.SdpMid, candidate.SdpMLineIndex.GetValueOrDefault());
                VoiceSignal.Send(remote, in m);
            }

            void HandleTrack(RTCTrackEvent e)
            {
                if (IsClosed) return;
                AudioStreamTrack track = e.Track as AudioStreamTrack;
                if (track == null) return;
                // Routes the remote track into this peer's AudioSource; the level meter is added
                // only once, even if several tracks arrive.
                playback.SetTrack(track);
                if (meter == null) meter = playbackObject.AddComponent<VoiceLevelMeter>();
                hasTrack = true;
                playback.Play();
            }

            /// <summary>
            /// Does nothing before a track has arrived, or while the source is still playing.
            /// </summary>
            public void ResumePlayback()
            {
                if (!IsClosed && hasTrack && playback != null && !playback.isPlaying) playback.Play();
            }

            public bool UpdateSpeaking(float now)
            {
                if (IsClosed || meter == null) return false;
                // Hold example: loud at time 10.0 keeps this true until just before 10.35 with no
                // further loud frames, and any loud frame restarts the hold.
                if (meter.Level >= RemoteSpeakingThreshold) lastLoudAt = now;
                return now - lastLoudAt < SpeakingHoldSeconds;
            }

            void HandleConnectionState(RTCPeerConnectionState next)
            {
                if (IsClosed || state == next) return;
                state = next;
                Debug.Log("[Voice] peer=" + RemoteId + " connection=" + next);
                // Only Connected counts as connected; Connecting or Disconnected clears the flag,
                // while everConnected stays true once set.
                IsConnected = next == RTCPeerConnectionState.Connected;
                if (IsConnected) everConnected = true;
                if (next == RTCPeerConnectionState.Failed) MarkFailed();
            }

            public bool ShouldRestart(float now, float negotiationTimeout, float disconnectedTimeout)
            {
                if (IsClosed) return false;
                if (NeedsRestart) return true;
                // Applies only to links that have never connected. With creation at time 20, a
                // link still unconnected after time 30 is restarted.
                if (!everConnected && now - createdAt > negotiationTimeout) return true;
                if (state == RTCPeerConnectionState.Disconnected)
                {
                    // The first Disconnected check stamps the start time. Disconnected from time
                    // 100, it restarts on the first check after 105, and a recovery before then
                    // resets the stamp below.
                    if (float.IsNaN(disconnectedSince)) disconnectedSince = now;
                    RestartReason = "disconnected-timeout";
                    return now - disconnectedSince > disconnectedTimeout;
                }
                disconnectedSince = float.NaN;
                return false;
            }

            public void Dispose()
            {
                // Idempotent, so repeated closes through ClosePeer or CloseAll are harmless.
                if (IsClosed) return;
                IsClosed = true;
                IsConnected = false;
                if (playback != null) playback.Stop();
                if (Connection != null)
                {
                    // Callbacks are detached before disposal, so the handlers get no events from a
                    // connection that is being torn down.
                    Connection.OnIceCandidate = null;
                    Connection.OnTrack = null;
                    Connection.OnConnectionStateChange = null;
                    Connection.OnIceConnectionChange = null;
                    Connection.OnIceGatheringStateChange = null;
                    Connection.Dispose();
                    Connection = null;
                }
                meter = null;
                hasTrack = false;
                pendingCandidates.Clear();
                // Destroying the child object removes the AudioSource and the level meter with it.
                if (playbackObject != null) Destroy(playbackObject);
            }
        }
    }
}

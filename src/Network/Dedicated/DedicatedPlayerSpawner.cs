/*
 * Keeps one locally instantiated player object per connected client while a play scene is loaded,
 * driven by three event sources: scene load and unload from the scene flow manager, roster changes
 * from the client's room, and replicated stage state from the client's stage. Bind subscribes to
 * all three and Reset despawns everyone and drops the subscriptions, so Bind must be called again
 * after Reset. Two dictionaries keyed by client id record the spawned object and the character
 * value it was built from, and each spawn or despawn also updates the player session by seat.
 * Spawn poses come from Player-kind stage markers sorted by label and indexed by seat, with a ring
 * around the first marker as fallback.
 */
using System.Collections.Generic;
using CallaDex.Core;
using CallaDex.Player;
using CallaDex.Stage;
using Unity.Netcode;
using UnityEngine;

namespace CallaDex.Network.Dedicated
{
    /// <summary>
    /// 공용 전장 씬 <c>Endless</c>·<c>Challenge</c>·<c>Demo</c> 위에서 접속자마다 플레이어를 띄운다.
    /// </summary>
    public sealed class DedicatedPlayerSpawner
    {
        /// <summary>
        /// Source of the room roster, the replicated stage state and the optional scene host
        /// consulted by CurrentScene.
        /// </summary>
        private readonly DedicatedSessionClient client;
        /// <summary>
        /// Distance in world units from the fallback anchor at which ResolveSpawnPose places a seat
        /// that has no usable marker.
        /// </summary>
        private const float FallbackSpawnRadius = 2f;

        /// <summary>
        /// Scene flow whose load and unload events are currently subscribed; Bind compares against
        /// it so a replaced SceneFlow is rebound and repeated calls don't subscribe twice.
        /// </summary>
        private SceneFlowManager boundFlow;
        private bool rosterBound;
        private bool stageBound;

        /// <summary>
        /// Both maps are written together in Spawn and cleared together in Despawn; values can be
        /// destroyed Unity objects, so readers compare them against null.
        /// </summary>
        private readonly Dictionary<ulong, GameObject> spawnedByClient = new Dictionary<ulong, GameObject>();
        private readonly Dictionary<ulong, int> spawnedCharacter = new Dictionary<ulong, int>();

        /// <summary>
        /// Minus one means no state seen yet, so the first replicated state can never count as the
        /// end of a round; Unbind restores it.
        /// </summary>
        private int lastStageState = -1;

        public DedicatedPlayerSpawner(DedicatedSessionClient client)
        {
            this.client = client;
        }

        /// <summary>
        /// Counts entries, including any whose object was destroyed outside this class.
        /// </summary>
        public int Count => spawnedByClient.Count;

        public bool TryGetSpawned(ulong clientId, out GameObject player)
        {
            // A destroyed GameObject compares equal to null here, so a stale entry reports false
            // rather than a dead object.
            if (spawnedByClient.TryGetValue(clientId, out player) && player != null) return true;
            player = null;
            return false;
        }

        /// <summary>
        /// 이 손님(이 PC)이 직접 모는 플레이어.
        /// </summary>
        public GameObject Local
        {
            get
            {
                GameObject player;
                return TryGetSpawned(NetworkAuthority.LocalClientId, out player) ? player : null;
            }
        }

        public void Bind()
        {
            SceneFlowManager flow = GameManager.Instance != null ? GameManager.Instance.SceneFlow : null;
            // Unbind also clears the roster and stage flags, so switching flow drops all three
            // subscriptions and the blocks below add the other two back once; a null GameManager
            // or SceneFlow leaves only the scene events unbound.
            if (flow != null && boundFlow != flow)
            {
                Unbind();
                boundFlow = flow;
                flow.OnSceneLoaded += HandleSceneLoaded;
                flow.OnSceneUnloaded += HandleSceneUnloaded;
            }

            if (!rosterBound)
            {
                client.Room.OnChanged += HandleRosterChanged;
                rosterBound = true;
            }

            if (!stageBound)
            {
                client.Stage.OnStageStateReplicated += HandleStageStateReplicated;
                stageBound = true;
            }
        }

        public void Reset()
        {
            // Despawning first removes every seat from the player session while the dictionaries
            // are still populated.
            DespawnAll();
            Unbind();
        }

        private void Unbind()
        {
            if (boundFlow != null)
            {
                boundFlow.OnSceneLoaded -= HandleSceneLoaded;
                boundFlow.OnSceneUnloaded -= HandleSceneUnloaded;
                boundFlow = null;
            }

            if (rosterBound)
            {
                client.Room.OnChanged -= HandleRosterChanged;
                rosterBound = false;
            }

            if (stageBound)
            {
                client.Stage.OnStageStateReplicated -= HandleStageStateReplicated;
                stageBound = false;
                lastStageState = -1;
            }
        }

        /// <summary>
        /// Repositions only the local player, and only on the step from InProgress to Prepare; e.g.
        /// for the states Prepare, InProgress, Prepare the first does nothing (previous is -1) and
        /// the third moves the player to its seat's pose.
        /// </summary>
        private void HandleStageStateReplicated(int state)
        {
            int previous = lastStageState;
            lastStageState = state;
            if (previous != (int)StageStateType.InProgress || state != (int)StageStateType.Prepare) return;

            GameObject player = Local;
            if (player == null) return;
            DedicatedPlayerIdentity identity = player.GetComponent<DedicatedPlayerIdentity>();
            // A player without an identity is placed as seat 0.
            int seat = identity != null ? identity.Seat : 0;
            ResolveSpawnPose(CollectSpawnPoints(), seat, out Vector3 markerPosition, out Quaternion markerRotation);
            PlayerSpawnPose.Apply(player.transform, markerPosition, markerRotation.eulerAngles.y, true);
        }

        private void HandleSceneLoaded(SceneId scene)
        {
            if (!IsPlayerScene(scene)) return;
            SpawnAll();
        }

        private void HandleSceneUnloaded(SceneId scene)
        {
            if (!IsPlayerScene(scene)) return;
            DespawnAll();
        }

        /// <summary>
        /// Handles roster changes in two passes: departures are removed in any scene, then, only
        /// inside a play scene, each room entry either keeps its object or gets a new one.
        /// </summary>
        private void HandleRosterChanged()
        {
            // 퇴장은 캐릭터를 가리지 않고 먼저
            var departed = new List<ulong>();
            // Ids are gathered into a separate list because Despawn removes from spawnedByClient,
            // which cannot change while it is enumerated.
            foreach (ulong clientId in spawnedByClient.Keys)
            {
                if (!client.Room.TryGet(clientId, out _)) departed.Add(clientId);
            }

            foreach (ulong clientId in departed) Despawn(clientId);
            if (!IsPlayerScene(CurrentScene)) return;

            CharacterCatalog catalog = DedicatedServerConfig.Load().CharacterCatalog;
            // Returns quietly here, while SpawnAll logs an error for the same missing catalog.
            if (catalog == null) return;

            // Markers are collected lazily, at most once per call, and only if some entry needs a
            // spawn.
            List<Transform> points = null;
            foreach (PlayerLobbyState entry in client.Room.Entries())
            {
                bool alive = spawnedByClient.TryGetValue(entry.ClientId, out GameObject player) && player != null;
                int had;
                // An object is kept only when its recorded character matches; e.g. spawned with 2
                // and still 2 keeps it with a refreshed name and session entry, while a change to
                // 3 destroys it and spawns the new character at the seat's pose.
                if (alive && spawnedCharacter.TryGetValue(entry.ClientId, out had) && had == entry.Character)
                {
                    RegisterInSession(entry);
                    player.name = $"Player[{entry.Seat}] {entry.DisplayName}";
                    continue;
                }

                // Despawn frees the seat in the session; Spawn registers it again.
                if (alive) Despawn(entry.ClientId);
                points ??= CollectSpawnPoints();
                ResolveSpawnPose(points, entry.Seat, out Vector3 position, out Quaternion rotation);
                Spawn(catalog, entry, position, rotation);
            }
        }

        private SceneId? CurrentScene
        {
            get
            {
                SceneFlowManager flow = GameManager.Instance != null ? GameManager.Instance.SceneFlow : null;
                // The scene host's scene wins over the flow's additive scene; with neither, null
                // makes IsPlayerScene false.
                return client.SceneHost != null ? client.SceneHost.CurrentScene : (flow != null ? flow.CurrentAdditiveScene : (SceneId?)null);
            }
        }

        /// <summary>
        /// 지금 접속해 있는 손님 모두를 띄운다.
        /// </summary>
        public void SpawnAll()
        {
            CharacterCatalog catalog = DedicatedServerConfig.Load().CharacterCatalog;
            if (catalog == null)
            {
                Debug.LogError($"{nameof(DedicatedPlayerSpawner)}: DedicatedServerConfig 에 CharacterCatalog 가 없어 아무도 띄우지 못한다.");
                return;
            }

            // Scene-authored players are deactivated first so they don't stand beside spawned
            // ones; ones under a DedicatedPlayerIdentity are left alone.
            HideScenePlacedPlayers();
            List<Transform> points = CollectSpawnPoints();
            foreach (PlayerLobbyState entry in client.Room.Entries())
            {
                // Unlike the roster handler, an existing object is kept here even if the entry's
                // character has changed.
                if (spawnedByClient.TryGetValue(entry.ClientId, out GameObject existing) && existing != null)
                {
                    RegisterInSession(entry);
                    continue;
                }

                ResolveSpawnPose(points, entry.Seat, out Vector3 position, out Quaternion rotation);
                Spawn(catalog, entry, position, rotation);
            }
        }

        public void DespawnAll()
        {
            // Keys are copied because Despawn removes from the dictionary during the loop.
            var seats = new List<ulong>(spawnedByClient.Keys);
            foreach (ulong clientId in seats) Despawn(clientId);
        }

        private void Spawn(CharacterCatalog catalog, in PlayerLobbyState entry, Vector3 position, Quaternion rotation)
        {
            // An undefined character value falls back to default(CharacterId).
            CharacterId chosen = CharacterIds.IsDefined(entry.Character) ? (CharacterId)entry.Character : default;
            NetworkObject prefab = catalog.PrefabFor(chosen);
            if (prefab == null)
            {
                // 이 손님만 빠지고 나머지는 그대로 돈다
                Debug.LogError($"{nameof(DedicatedPlayerSpawner)}: {chosen} 의 프리팹이 없어 {entry.ClientId} 를 띄우지 못했다.");
                // Nothing is recorded, so the next roster change sees this client as not alive and
                // tries to spawn it again.
                return;
            }

            GameObject player = Object.Instantiate(prefab.gameObject, position, rotation);
            player.name = $"Player[{entry.Seat}] {entry.DisplayName}";
            PlayerSpawnPose.Apply(player.transform, position, rotation.eulerAngles.y, true);
            // The identity goes on before anything reads it: HideScenePlacedPlayers uses it to
            // skip spawned players, and Despawn and the stage handler read Seat from it.
            player.AddComponent<DedicatedPlayerIdentity>().Assign(entry.ClientId, entry.Seat);
            RegisterInSession(entry);
            ApplySeatToComponents(player, entry.Seat);

            LocalPlayerAuthority seatAuthority = player.GetComponent<LocalPlayerAuthority>();
            if (seatAuthority != null) seatAuthority.BindDedicated();

            // Recorded last, so a prefab failure above leaves no entry behind.
            spawnedByClient[entry.ClientId] = player;
            spawnedCharacter[entry.ClientId] = entry.Character;
        }

        private void Despawn(ulong clientId)
        {
            // Entries are removed before the object is checked, so a destroyed object still has
            // its entry cleared.
            if (!spawnedByClient.TryGetValue(clientId, out GameObject player)) return;
            spawnedByClient.Remove(clientId);
            spawnedCharacter.Remove(clientId);

            PlayerSessionManager session = PlayerSessionManager.Resolve();
            if (session != null && player != null)
            {
                DedicatedPlayerIdentity identity = player.GetComponent<DedicatedPlayerIdentity>();
                // The session seat is removed only when the object still exists with an identity
                // whose seat is not negative.
                if (identity != null && identity.Seat >= 0) session.RemovePlayer(identity.Seat);
            }

            if (player != null) Object.Destroy(player);
        }

        private static void RegisterInSession(in PlayerLobbyState entry)
        {
            PlayerSessionManager session = PlayerSessionManager.Resolve();
            if (session == null) return;

            // When the seat already belongs to this client only the name is refreshed; otherwise a
            // new PlayerInfo using the seat as PlayerId is added.
            PlayerInfo existing = session.FindBySeat(entry.Seat);
            if (existing != null && existing.ClientId == entry.ClientId)
            {
                existing.DisplayName = entry.DisplayName.ToString();
                return;
            }

            session.AddPlayer(new PlayerInfo { PlayerId = entry.Seat, ClientId = entry.ClientId, DisplayName = entry.DisplayName.ToString() });
        }

        private static void ApplySeatToComponents(GameObject player, int seat)
        {
            // A negative seat leaves the carry and execution components unassigned.
            if (seat < 0) return;
            PlayerCarry carry = player.GetComponent<PlayerCarry>();
            if (carry != null) carry.AssignPlayerId(seat);
            PlayerExecutionState execution = player.GetComponent<PlayerExecutionState>();
            if (execution != null) execution.AssignPlayerId(seat);
        }

        private static void HideScenePlacedPlayers()
        {
            foreach (PlayerCarry scene in Object.FindObjectsByType<PlayerCarry>(FindObjectsSortMode.None))
            {
                if (scene.GetComponentInParent<DedicatedPlayerIdentity>() != null) continue;
                PreserveSceneCamera(scene.transform);
                scene.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The scene player's MainCamera is moved to the root keeping its world pose before its
        /// parent is deactivated, so the scene keeps that camera and its audio listener active.
        /// </summary>
        private static void PreserveSceneCamera(Transform scenePlayer)
        {
            foreach (Camera camera in scenePlayer.GetComponentsInChildren<Camera>(true))
            {
                if (camera == null || !camera.CompareTag("MainCamera")) continue;
                camera.transform.SetParent(null, true);
                camera.gameObject.SetActive(true);
                AudioListener listener = camera.GetComponent<AudioListener>();
                if (listener != null) listener.enabled = true;
            }
        }

        /// <summary>
        /// FindObjectsByType with SortMode.None gives no ordering, so markers are sorted by label
        /// ordinally to give every seat index the same marker each time.
        /// </summary>
        private static List<Transform> CollectSpawnPoints()
        {
            var players = new List<StageSpawnMarker>();
            foreach (StageSpawnMarker marker in Object.FindObjectsByType<StageSpawnMarker>(FindObjectsSortMode.None))
                if (marker.Kind == StageSpawnMarker.MarkerKind.Player) players.Add(marker);
            players.Sort(static (left, right) => 
                string.CompareOrdinal(left.Label, right.Label)
            );

            var points = new List<Transform>(players.Count);
            foreach (StageSpawnMarker marker in players) points.Add(marker.transform);
            return points;
        }

        private static void ResolveSpawnPose(List<Transform> points, int seat, out Vector3 position, out Quaternion rotation)
        {
            // The seat is first passed through SoloPlayerSpawn.ResolveIndex; a result that indexes
            // a non-null marker uses that marker's pose directly.
            seat = SoloPlayerSpawn.ResolveIndex(points, seat);
            if (seat >= 0 && points.Count > seat && points[seat] != null)
            {
                position = points[seat].position;
                rotation = points[seat].rotation;
                return;
            }

            // Fallback poses lie on a ring of FallbackSpawnRadius around the first marker, or the
            // origin when there are none, in quarter turns; e.g. seat 2 gives angle π and anchor
            // plus (-2, 0, 0), a negative seat gives anchor plus (2, 0, 0), and seats 0 and 4
            // coincide.
            Vector3 anchor = points.Count > 0 ? points[0].position : Vector3.zero;
            Quaternion heading = points.Count > 0 ? points[0].rotation : Quaternion.identity;
            float angle = Mathf.Max(0, seat) * Mathf.PI * 0.5f;
            position = anchor + new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle)) * FallbackSpawnRadius;
            rotation = heading;
        }

        public static bool IsStage(SceneId scene)
        {
            // Endless, Challenge and Demo count without a registry lookup; any other scene counts
            // if the default stage registry defines it.
            if (scene == SceneId.Endless || scene == SceneId.Challenge || scene == SceneId.Demo) return true;
            return StageDefinitionRegistry.LoadDefault().TryGetStage(scene, out _);
        }

        public static bool IsPlayerScene(SceneId scene)
        {
            // Play scenes are the stages plus Maintenance and WaitingRoom.
            return IsStage(scene) || scene == SceneId.Maintenance || scene == SceneId.WaitingRoom;
        }

        private static bool IsPlayerScene(SceneId? scene) => scene.HasValue && IsPlayerScene(scene.Value);
    }
}

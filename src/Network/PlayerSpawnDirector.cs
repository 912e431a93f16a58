/*
 * Places networked player bodies on the server from a lobby roster. It spawns bodies that are
 * missing, replaces one whose character changed, moves existing bodies into a newly loaded scene,
 * and despawns them when a client leaves or play ends. Two dictionaries keyed by client id record
 * each body and the character it was spawned as; Spawn is the only writer, and every removal path
 * clears both together. Before bodies appear, an RPC deactivates scene-placed players on the host
 * and all clients and keeps their main camera alive. Spawn poses come from Player markers sorted
 * by label and indexed by seat, with a ring around an anchor as the fallback.
 */
using System;
using System.Collections.Generic;
using CallaDex.Player;
using CallaDex.Stage;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace CallaDex.Network
{
    /// <summary>네트워크 플레이어를 로비 명단대로 태우고, 옮기고, 내린다.</summary>
    [RequireComponent(typeof(NetworkObject))]
    public sealed class PlayerSpawnDirector : NetworkBehaviour
    {
        /// <summary>
        /// Used only by ResolveSpawnPose, when the seat has no usable marker; it is the distance
        /// from the anchor for the fallback ring.
        /// </summary>
        [Tooltip("스폰 표식이 모자랄 때 첫 표식 둘레로 흩어놓을 반경(미터).")]
        [SerializeField, Min(0f)] private float fallbackSpawnRadius = 2f;
        [Tooltip("캐릭터별 네트워크 프리팹 목록. 비우면 아래 기본 프리팹으로만 태운다.")]
        [SerializeField] private CharacterCatalog catalog;
        [Tooltip("카탈로그가 없거나 해당 캐릭터가 빠졌을 때 쓸 프리팹. 단독 샌드박스가 이 경로로 돈다.")]
        [SerializeField] private NetworkObject playerPrefab;

        /// <summary>
        /// The body spawned for each client. An entry can outlive its object, so every lookup also
        /// checks for a Unity-null value before trusting it.
        /// </summary>
        private readonly Dictionary<ulong, NetworkObject> spawnedByClient = new Dictionary<ulong, NetworkObject>();
        /// <summary>
        /// The character each client's current body was spawned as. EnsureSpawned compares it with
        /// the roster to decide whether to swap.
        /// </summary>
        private readonly Dictionary<ulong, CharacterId> spawnedCharacter = new Dictionary<ulong, CharacterId>();

        public CharacterCatalog Catalog => catalog;

        /// <summary>이 접속이 실제로 태운 캐릭터. 서버에서만 안다.</summary>
        public bool TryGetSpawnedCharacter(ulong clientId, out CharacterId character) =>
            spawnedCharacter.TryGetValue(clientId, out character);

        /// <summary>서버에서 로비 명단 전체를 한 번에 태운다.</summary>
        public void SpawnAll(LobbyRoster roster)
        {
            // Only the server acts; on clients the call returns quietly.
            if (!IsServer || roster == null) return;
            if (catalog == null && playerPrefab == null)
            {
                // 프리팹도 카탈로그도 없으면 아무도 못 태운다. 씬 배치 플레이어를 그대로 두고 멈춘다.
                Debug.LogError("PlayerSpawnDirector: 카탈로그도 폴백 프리팹도 없어 아무도 태울 수 없다. 씬 배치 플레이어를 끄지 않고 멈춘다.", this);
                return;
            }

            // Scene-placed players are hidden only once the method knows it has some prefab, so a
            // misconfigured director leaves the sandbox players usable.
            HideScenePlacedPlayersRpc();
            List<Transform> spawnPoints = CollectSpawnPoints();
            foreach (PlayerLobbyState entry in roster.Entries())
            {
                // A client that already has a live body is not moved or re-checked for character;
                // only its display name is refreshed from the roster.
                if (spawnedByClient.TryGetValue(entry.ClientId, out NetworkObject existing) && existing != null)
                {
                    NetworkPlayer player = existing.GetComponent<NetworkPlayer>();
                    if (player == null) continue;
                    player.ServerSetDisplayName(entry.DisplayName.ToString());
                    continue;
                }

                ResolveSpawnPose(spawnPoints, entry.Seat, out Vector3 position, out Quaternion rotation);
                Spawn(entry, position, rotation);
            }
        }

        /// <summary>이미 태운 플레이어를 새 씬의 자기 좌석으로 옮긴다(표준 네트워크 이동, 프리팹은 다시 태우지 않는다).</summary>
        public bool RepositionAll(LobbyRoster roster, Scene destination)
        {
            // Returns false and moves nothing unless the caller is the server and the destination
            // scene is valid and fully loaded.
            if (!IsServer || roster == null || !destination.IsValid() || !destination.isLoaded) return false;
            // Only markers inside the destination scene count, so markers in the scene being left
            // cannot be picked.
            List<Transform> spawnPoints = CollectSpawnPoints(destination);
            if (spawnPoints.Count == 0)
            {
                Debug.LogError($"PlayerSpawnDirector: {destination.name}에 플레이어 스폰 표식이 없다.", this);
                return false;
            }

            foreach (PlayerLobbyState entry in roster.Entries())
            {
                // Clients without a live, spawned body are skipped silently, and the method still
                // returns true.
                if (!spawnedByClient.TryGetValue(entry.ClientId, out NetworkObject spawned) || spawned == null || !spawned.IsSpawned) continue;
                ResolveSpawnPose(spawnPoints, entry.Seat, out Vector3 position, out Quaternion rotation);
                // The object is moved into the destination scene before NetworkPlayer relocates
                // it. A body without NetworkPlayer changes scene but keeps its old position.
                SceneManager.MoveGameObjectToScene(spawned.gameObject, destination);
                spawned.GetComponent<NetworkPlayer>()?.ServerRelocate(position, rotation.eulerAngles.y);
            }
            return true;
        }

        /// <summary>로비 명단의 캐릭터와 이 접속이 실제로 태운 캐릭터가 같으면 그대로 두고, 다르면 그 프레임에 갈아 끼운다.</summary>
        public void EnsureSpawned(in PlayerLobbyState entry)
        {
            if (!IsServer) return;
            if (!spawnedByClient.TryGetValue(entry.ClientId, out NetworkObject spawned) || spawned == null)
            {
                HideScenePlacedPlayersRpc();
                SpawnFor(entry);
                return;
            }
            // The roster stores the character as an int, so the recorded enum is cast for the
            // comparison. If no character was recorded, the entry falls through to a swap.
            if (spawnedCharacter.TryGetValue(entry.ClientId, out CharacterId spawnedAs) && (int)spawnedAs == entry.Character)
            {
                NetworkPlayer player = spawned.GetComponent<NetworkPlayer>();
                if (player != null) player.ServerSetDisplayName(entry.DisplayName.ToString());
                return;
            }
            SwapCharacter(entry);
        }

        /// <summary>명단에 그 접속이 있는데 이 접속이 아직 태우지 않았으면 지금 태운다.</summary>
        public void SpawnIfMissing(in PlayerLobbyState entry)
        {
            if (!IsServer) return;
            // Does nothing if a live body already exists, even when its character differs from the
            // roster.
            if (spawnedByClient.TryGetValue(entry.ClientId, out NetworkObject spawned) && spawned != null) return;
            HideScenePlacedPlayersRpc();
            SpawnFor(entry);
        }

        /// <summary>로비 명단을 한 바퀴 돌며 아직 태우지 않은 접속을 태운다.</summary>
        public void SpawnMissing(LobbyRoster roster)
        {
            if (!IsServer || roster == null) return;
            foreach (PlayerLobbyState entry in roster.Entries()) SpawnIfMissing(entry);
        }

        /// <summary>서버에서 그 접속의 로비 명단을 보고 태운다.</summary>
        public NetworkObject SpawnFor(in PlayerLobbyState entry)
        {
            if (!IsServer) return null;
            // Without a destination, markers are collected from every loaded scene.
            ResolveSpawnPose(CollectSpawnPoints(), entry.Seat, out Vector3 position, out Quaternion rotation);
            return Spawn(entry, position, rotation);
        }

        /// <summary>이미 태운 캐릭터가 로비에서 바뀌었을 때 새 프리팹으로 갈아 끼운다.</summary>
        public void SwapCharacter(in PlayerLobbyState entry)
        {
            if (!IsServer) return;
            if (!spawnedByClient.TryGetValue(entry.ClientId, out NetworkObject spawned) || spawned == null)
            {
                SpawnFor(entry);
                return;
            }

            // The pose is taken from the seat's marker, not from the old body, so a swapped
            // character reappears at its seat.
            ResolveSpawnPose(CollectSpawnPoints(), entry.Seat, out Vector3 position, out Quaternion rotation);
            // Both entries are removed before the old body goes away so Spawn records the new body
            // and character from scratch.
            spawnedByClient.Remove(entry.ClientId);
            spawnedCharacter.Remove(entry.ClientId);
            // An object that is no longer spawned is only dropped from tracking here; it is not
            // despawned.
            if (spawned.IsSpawned) spawned.Despawn(true);
            Spawn(entry, position, rotation);
        }

        public void DespawnAll()
        {
            if (!IsServer) return;
            // Despawn does not touch the dictionaries, so the values can be iterated and then
            // cleared afterwards.
            foreach (NetworkObject spawned in spawnedByClient.Values)
            {
                if (spawned != null && spawned.IsSpawned) spawned.Despawn(true);
            }
            spawnedByClient.Clear();
            spawnedCharacter.Clear();
        }

        /// <summary>떠나는 접속의 몸을 내리고 뒤처리한다. 재료 드롭이 먼저 온다.</summary>
        public void DespawnFor(ulong clientId)
        {
            // A client with no tracked body is ignored, including one whose entry was already
            // removed.
            if (!IsServer || !spawnedByClient.TryGetValue(clientId, out NetworkObject spawned)) return;

            // -1 marks that no leave cleanup ran, so AfterDespawn is skipped.
            int despawnTick = -1;
            if (spawned != null && spawned.IsSpawned)
            {
                // While the network manager shuts down, the drop, corpse release and leave cleanup
                // are all skipped and the body is only despawned.
                bool shutdown = NetworkManager.ShutdownInProgress;
                if (!shutdown)
                {
                    // The order matters: items drop first, then any carried corpse is released,
                    // then BeforeDespawn runs while the body still exists. AfterDespawn runs only
                    // after the body is gone and untracked.
                    spawned.GetComponent<CallaDex.Resource.PlayerDropController>()?.TryDropOnDisconnect();
                    spawned.GetComponent<CallaDex.Player.PlayerCorpseCarrier>()?.Release();
                    despawnTick = RunLeaveCleanup.BeforeDespawn(clientId, spawned.gameObject);
                }
                spawned.Despawn(true);
            }
            spawnedByClient.Remove(clientId);
            spawnedCharacter.Remove(clientId);
            if (despawnTick >= 0) RunLeaveCleanup.AfterDespawn(despawnTick);
        }

        private NetworkObject Spawn(in PlayerLobbyState entry, Vector3 position, Quaternion rotation)
        {
            // 로비 명단에서 검증을 통과한 값만 오지만, 누군가 NetworkVariable을 직접 건드렸더라도
            // 기본 캐릭터로 태워 한 사람 때문에 판 전체가 멎지 않게 한다.
            CharacterId character = CharacterIds.IsDefined(entry.Character) ? (CharacterId)entry.Character : default;
            // Returns null if neither the catalog nor the fallback prefab supplies a prefab, and
            // then nothing is recorded.
            NetworkObject prefab = ResolvePrefab(character);
            if (prefab == null)
            {
                Debug.LogError($"{nameof(PlayerSpawnDirector)}: {character} 의 프리팹이 없어 {entry.ClientId} 를 스폰하지 못했다.", this);
                return null;
            }

            // Arguments: owner is the roster's client, destroyWithScene false, spawned as that
            // client's player object, no override, at the seat pose.
            NetworkObject spawned = NetworkManager.SpawnManager.InstantiateAndSpawn(
                prefab, entry.ClientId, false, true, false, position, rotation);
            if (spawned == null) return null;

            // The body is placed in whichever scene is active at spawn time.
            SceneManager.MoveGameObjectToScene(spawned.gameObject, SceneManager.GetActiveScene());

            // Only the yaw of the marker rotation is passed on; pitch and roll are dropped.
            if (spawned.TryGetComponent(out NetworkPlayer player))
                player.ServerInitialize(entry.Seat, entry.ClientId, entry.DisplayName.ToString(), position, rotation.eulerAngles.y);
            // The indexer overwrites any stale entry for the same client.
            spawnedByClient[entry.ClientId] = spawned;
            spawnedCharacter[entry.ClientId] = character;
            return spawned;
        }

        private NetworkObject ResolvePrefab(CharacterId character)
        {
            // The catalog takes priority. playerPrefab is used when there is no catalog or the
            // catalog returns nothing for this character.
            NetworkObject fromCatalog = catalog != null ? catalog.PrefabFor(character) : null;
            return fromCatalog != null ? fromCatalog : playerPrefab;
        }

        /// <summary>
        /// Server-only entry point; the RPC itself then runs on the host and on every client.
        /// </summary>
        public void HideScenePlacedPlayers()
        {
            if (!IsServer) return;
            HideScenePlacedPlayersRpc();
        }

        [Rpc(SendTo.ClientsAndHost)]
        private void HideScenePlacedPlayersRpc()
        {
            foreach (PlayerCarry carry in Object.FindObjectsByType<PlayerCarry>(FindObjectsSortMode.None))
            {
                NetworkObject preserved = carry.GetComponentInParent<NetworkObject>();
                // Bodies spawned at runtime are skipped. An object is hidden only if it has no
                // NetworkObject or its NetworkObject is a scene object; a null IsSceneObject
                // counts as not a scene object.
                if (preserved != null && !preserved.IsSceneObject.GetValueOrDefault()) continue;
                // The camera must be detached before the player is deactivated, or it would be
                // switched off along with it.
                PreserveSceneCamera(carry.transform);
                carry.gameObject.SetActive(false);
            }
            // Restores gameplay cursor handling on the local player, if one is found.
            Player.LocalPlayer.Find()?.GetComponent<Player.PlayerLook>()?.RestoreGameplayCursor();
        }

        private static void PreserveSceneCamera(Transform scenePlayer)
        {
            if (scenePlayer == null) return;
            foreach (Camera camera in scenePlayer.GetComponentsInChildren<Camera>(true))
            {
                if (camera == null || !camera.CompareTag("MainCamera")) continue;
                // worldPositionStays true keeps the camera exactly where it was when it leaves the
                // hidden player.
                camera.transform.SetParent(null, true);
                camera.gameObject.SetActive(true);
                AudioListener listener = camera.GetComponent<AudioListener>();
                if (listener != null) listener.enabled = true;
            }
        }

        private List<Transform> CollectSpawnPoints(Scene? destination = null)
        {
            // Finds markers across all loaded scenes; the optional destination then narrows them
            // to one scene.
            StageSpawnMarker[] markers = Object.FindObjectsByType<StageSpawnMarker>(FindObjectsSortMode.None);
            var playerMarkers = new List<StageSpawnMarker>();
            foreach (StageSpawnMarker marker in markers)
            {
                if (destination.HasValue && marker.gameObject.scene != destination.Value) continue;
                if (marker.Kind == StageSpawnMarker.MarkerKind.Player) playerMarkers.Add(marker);
            }
            // An ordinal sort by label makes seat N the same marker on every run, whatever order
            // Unity finds objects in.
            playerMarkers.Sort((left, right) => string.CompareOrdinal(left.Label, right.Label));
            var points = new List<Transform>(playerMarkers.Count);
            foreach (StageSpawnMarker marker in playerMarkers) points.Add(marker.transform);
            return points;
        }

        private void ResolveSpawnPose(List<Transform> points, int seat, out Vector3 position, out Quaternion rotation)
        {
            // The seat is replaced by the index SoloPlayerSpawn resolves for these points.
            seat = SoloPlayerSpawn.ResolveIndex(points, seat);
            // If the index is past the end of the list or the marker was destroyed, the ring
            // fallback below is used.
            if (points.Count > seat && points[seat] != null)
            {
                position = points[seat].position;
                rotation = points[seat].rotation;
                return;
            }

            // 좌석에 맞는 표식이 없으면 첫 표식이나 디렉터 자신의 둘레로 나누어 놓는다.
            Transform anchor = points.Count > 0 ? points[0] : transform;
            // Each seat adds 90 degrees. With radius 2, seat 0 lands at anchor+(2,0,0), seat 1 at
            // about anchor+(0,0,2) and seat 2 at anchor+(-2,0,0); seat 4 lands on seat 0's spot
            // again.
            float angle = seat * Mathf.PI * 0.5f;
            Vector3 offset = new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle)) * fallbackSpawnRadius;
            position = anchor.position + offset;
            rotation = anchor.rotation;
        }
    }
}

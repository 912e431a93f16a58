/*
 * Checks that interacting with a character pick station, while hosting a direct session, sets the
 * host's lobby character and hides the station's mannequin. The waiting-room context, the chair
 * with its mannequin and the player are built inactive, wired, then activated in that order before
 * the player's network object is spawned; the finally block destroys them and closes the session.
 */
using CallaDex.Interaction;
using CallaDex.Network;
using CallaDex.Tests.Network;
using CallaDex.WaitingRoom;
using Unity.Netcode;
using UnityEngine;
using CallaDex.Tests.Core;
using Xunit;

namespace CallaDex.Tests.WaitingRoom
{
    [Collection("Engine")]
    public class CharacterPickStationTests
    {
        [Fact]
        public void PlayerInteractingWithAStationGetsItsCharacterAndTheMannequinLeavesTheChair()
        {
            PlayerLoopHost.Reset();
            SessionTests.Peer host = SessionTests.NewPeer("RoomHost", 7796, SessionTests.NewSessionRoot());
            // The WaitingRoom scene's objects: the context and one chair with its mannequin.
            var scene = new GameObject("WaitingRoomContext");
            scene.SetActive(false);
            scene.AddComponent<WaitingRoomContext>();
            var chair = new GameObject("Chair");
            chair.SetActive(false);
            // The chair sits 1.5 units along +z from the player at the origin, so the mannequin's
            // collider is in front of the player.
            chair.transform.position = new Vector3(0f, 0f, 1.5f);
            // The station is aimed at through its seated mannequin's collider.
            var mannequin = new GameObject("Mannequin");
            mannequin.transform.SetParent(chair.transform, false);
            mannequin.AddComponent<BoxCollider>();
            CharacterPickStation station = chair.AddComponent<CharacterPickStation>();
            CoreFixture.Set(station, "mannequin", mannequin);
            var player = new GameObject("Player");
            player.SetActive(false);
            NetworkObject body = player.AddComponent<NetworkObject>();
            player.AddComponent<InteractionDetector>();
            PlayerInteractor interactor = player.AddComponent<PlayerInteractor>();
            try
            {
                Assert.True(SessionTests.Await(host.Connection.HostAsync(SessionMode.Direct)).Success);
                LobbyRoster roster = Object.FindAnyObjectByType<LobbyRoster>();
                Assert.True(roster.TryGet(NetworkManager.ServerClientId, out PlayerLobbyState mine));
                // The station is given whichever of Cat or Rabbit the host does not already have,
                // so a changed roster entry proves the interaction took effect.
                CharacterId wanted = mine.Character == (int)CharacterId.Cat ? CharacterId.Rabbit : CharacterId.Cat;
                CoreFixture.Set(station, "character", wanted);
                PlayerLoopHost.ActivateSceneObjects(scene);
                PlayerLoopHost.ActivateSceneObjects(chair);
                PlayerLoopHost.ActivateSceneObjects(player);
                body.Spawn();
                PlayerLoopHost.RunFrames(2);
                // The mannequin is shown before interaction and must be hidden afterwards, with
                // the station no longer interactable.
                Assert.True(mannequin.activeSelf);

                Assert.True(interactor.TryInteract());
                PlayerLoopHost.RunFrames(2);

                Assert.True(roster.TryGet(NetworkManager.ServerClientId, out mine));
                Assert.Equal((int)wanted, mine.Character);
                Assert.False(mannequin.activeSelf);
                Assert.False(station.IsInteractable);
            }
            finally
            {
                // The player is destroyed before the session closes, and the scene objects after
                // it.
                Object.DestroyImmediate(player);
                SessionTests.Close(host);
                Object.DestroyImmediate(chair);
                Object.DestroyImmediate(scene);
            }
        }
    }
}

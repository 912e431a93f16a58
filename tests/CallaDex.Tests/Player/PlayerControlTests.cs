/*
 * Tests that keyboard and mouse input drive a spawned player: walking, sprinting, jumping,
 * switching view, attacking, emoting and the fox leap. Two more tests cover foot grounding offsets
 * and planar mirrors on their own. The static helpers are shared with other test classes:
 * PlayerPrefab builds the player, GameInput loads the shipped control map, FieldWithInput prepares
 * a fresh engine, and Hold presses a key for a number of frames. HostAndSpawn chains these into a
 * host with one seated player, and every test that uses it shuts netcode down in a finally block.
 */
using System.IO;
using System.Reflection;
using CallaDex.Combat;
using CallaDex.Core;
using CallaDex.Network;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using CallaDex.Player;
using CallaDex.Resource;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.InputSystem;
using CallaDex.Tests.Core;
using Xunit;

namespace CallaDex.Tests.Player
{
    [Collection("Engine")]
    public class PlayerControlTests
    {
        /// <summary>The Player prefab's parts the jobs here use: body, controls, view and hands.</summary>
        internal static NetworkObject PlayerPrefab()
        {
            GameObject root = PlayerLoopHost.CreatePrefab("Player");
            var body = root.AddComponent<NetworkObject>();
            // With the default capsule height of 2, a centre 1 m up puts the bottom of the capsule
            // at the root, so the player stands on the floor at its own position.
            root.AddComponent<CharacterController>().center = new Vector3(0f, 1f, 0f);
            root.AddComponent<NetworkPlayer>();
            root.AddComponent<LocalPlayerAuthority>();
            root.AddComponent<PlayerMovement>();
            var pivot = new GameObject("CameraPivot").transform;
            pivot.SetParent(root.transform, false);
            // PlayerLook is given the CameraPivot child through its cameraPivot field.
            CoreFixture.Set(root.AddComponent<PlayerLook>(), "cameraPivot", pivot);
            root.AddComponent<ResourceGatherer>();
            root.AddComponent<PlayerAttackInput>();
            // The model's Animator, its controller authored with the emote's Twerk switch.
            var visual = new GameObject("Visual");
            visual.transform.SetParent(root.transform, false);
            // The controller has no clips. Its non-public parameter list is filled by reflection
            // with one Bool named PlayerEmote.TwerkParameter, so the emote has a parameter to set
            // and the emote test can read it back with GetBool.
            var controller = new RuntimeAnimatorController();
            var parameters = (System.Collections.Generic.List<AnimatorControllerParameter>)typeof(RuntimeAnimatorController)
                .GetField("parameterList", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(controller);
            parameters.Add(new AnimatorControllerParameter { name = PlayerEmote.TwerkParameter, type = AnimatorControllerParameterType.Bool });
            visual.AddComponent<Animator>().runtimeAnimatorController = controller;
            root.AddComponent<PlayerEmote>();
            return body;
        }

        /// <summary>The InputManager with the game's shipped control map, left inactive.</summary>
        internal static InputManager GameInput()
        {
            var host = new GameObject("Input");
            // The input host stays inactive; callers activate it along with their own scene
            // objects.
            host.SetActive(false);
            var input = host.AddComponent<InputManager>();
            // The control map is read from the test output folder under Resources/Input. If the
            // file is missing, ReadAllText throws and every test that uses this helper fails
            // during setup.
            var path = Path.Combine(System.AppContext.BaseDirectory, "Resources", "Input", "CallaDexControls.inputactions");
            // The parsed asset is set into the manager's inputActions field before the manager
            // ever wakes.
            CoreFixture.Set(input, "inputActions", InputActionAsset.FromJson(File.ReadAllText(path)));
            return input;
        }

        /// <summary>
        /// A fresh engine with the game's start hooks (the combat authority and its receivers install
        /// themselves after the first scene loads), the Field scene, a floor and the game's input,
        /// left inactive for the caller to activate with its scene objects.
        /// </summary>
        internal static GameObject FieldWithInput()
        {
            // The reset has to come first, because everything after it depends on a clean engine.
            PlayerLoopHost.Reset();
            PlayerLoopHost.LogToConsole = false;
            PlayerLoopHost.RunStartPhases(typeof(GameManager).Assembly);
            // The Field scene is registered as a build scene before it is loaded as the first
            // scene.
            PlayerLoopHost.RegisterBuildScenes("Field");
            PlayerLoopHost.LoadFirstScene("Field");
            InputManager input = GameInput();
            // The floor is a 100 by 100 box, 1 m thick, centred at y = -0.5, so its top surface is
            // at y = 0.
            var floor = new GameObject("Floor").AddComponent<BoxCollider>();
            floor.size = new Vector3(100f, 1f, 100f);
            floor.transform.position = new Vector3(0f, -0.5f, 0f);
            return input.gameObject;
        }

        /// <summary>
        /// A host with the game's input and a floor; the session root's PlayerSpawnDirector seats
        /// the host (client 0) from its roster entry.
        /// </summary>
        static GameObject HostAndSpawn(out NetworkManager netcode)
        {
            GameObject input = FieldWithInput();
            var host = new GameObject("Host");
            host.SetActive(false);
            netcode = host.AddComponent<NetworkManager>();
            netcode.NetworkConfig.NetworkTransport = host.AddComponent<UnityTransport>();
            var root = new GameObject("SessionRoot");
            // The root stays inactive until the director has its prefab, then the host, the input
            // and the root are activated together.
            root.SetActive(false);
            root.AddComponent<NetworkObject>();
            var director = root.AddComponent<PlayerSpawnDirector>();
            CoreFixture.Set(director, "playerPrefab", PlayerPrefab());
            PlayerLoopHost.ActivateSceneObjects(host, input, root);
            Assert.True(netcode.StartHost());

            // The host's client 0 is seated in seat 0, and five frames let the spawn settle before
            // the player is returned.
            NetworkObject spawned = director.SpawnFor(new PlayerLobbyState { ClientId = 0, Seat = 0, DisplayName = "p" });
            PlayerLoopHost.RunFrames(5);
            return spawned.gameObject;
        }

        internal static void Hold(Key key, int frames)
        {
            // The key is pressed, held for the given number of frames and released, then one more
            // frame runs so the release is processed before the caller checks state. Hold(Key.W,
            // 30), for example, spans 31 frames.
            Keyboard.current.Press(key);
            PlayerLoopHost.RunFrames(frames);
            Keyboard.current.Release(key);
            PlayerLoopHost.Frame();
        }

        [Fact]
        public void TheSpawnedPlayerWalksSprintsAndJumpsFromTheKeys()
        {
            GameObject player = HostAndSpawn(out NetworkManager netcode);
            try
            {
                var network = player.GetComponent<NetworkPlayer>();
                Assert.True(network.IsAlive);
                // The spawned player is alive and is the transform that LocalPlayer.Find returns.
                Assert.Same(player.transform, LocalPlayer.Find());

                // W moves the player along +z, so progress is measured on z alone.
                float start = player.transform.position.z;
                Hold(Key.W, 30);
                float walked = player.transform.position.z - start;
                Assert.True(walked > 1f, $"walked {walked}");

                // Shift is held through the second walk. Sprinting must cover more than 1.5 times
                // the walked distance: if the walk covered 2 m, the sprint must exceed 3 m.
                Keyboard.current.Press(Key.LeftShift);
                start = player.transform.position.z;
                Hold(Key.W, 30);
                Keyboard.current.Release(Key.LeftShift);
                float sprinted = player.transform.position.z - start;
                Assert.True(sprinted > walked * 1.5f, $"sprinted {sprinted}, walked {walked}");

                // Ten frames let the player settle on the floor before its ground height is read.
                PlayerLoopHost.RunFrames(10);
                float ground = player.transform.position.y;
                // Space is held for 10 frames, and the player must rise more than 0.5 m above that
                // ground height.
                Keyboard.current.Press(Key.Space);
                PlayerLoopHost.RunFrames(10);
                Keyboard.current.Release(Key.Space);
                Assert.True(player.transform.position.y > ground + 0.5f);
                // After 60 more frames the player must be back at the ground height, to two
                // decimal places.
                PlayerLoopHost.RunFrames(60);
                Assert.Equal(ground, player.transform.position.y, 2);
            }
            finally
            {
                netcode.Shutdown();
            }
        }

        [Fact]
        public void TheViewToggleKeySwitchesBetweenFirstAndThirdPerson()
        {
            GameObject player = HostAndSpawn(out NetworkManager netcode);
            try
            {
                var look = player.GetComponent<PlayerLook>();
                // The view starts in first person, and each one-frame press of V flips it.
                Assert.True(look.IsFirstPerson);
                Hold(Key.V, 1);
                Assert.False(look.IsFirstPerson);
                Hold(Key.V, 1);
                Assert.True(look.IsFirstPerson);
            }
            finally
            {
                netcode.Shutdown();
            }
        }

        [Fact]
        public void TheAttackKeySendsASwingThatTheAuthorityJudges()
        {
            GameObject player = HostAndSpawn(out NetworkManager netcode);
            // The link is read before the try block so the finally block can end the run.
            IAdvanceLink link = AdvanceLink.Current;
            try
            {
                player.GetComponent<ResourceGatherer>().HeldTool = ToolType.Sword;
                // A campaign run and attempt 1 are started so the authority judges the swing.
                link.Authority.BeginRun(RunMode.Campaign, false);
                link.Authority.BeginAttempt(1);
                var confirmed = new System.Collections.Generic.List<AttackResolution>();
                // Each resolution the attack input confirms is collected in the list.
                player.GetComponent<PlayerAttackInput>().AttackConfirmed += confirmed.Add;

                // The left button is held for 30 frames. Exactly one resolution is expected: an
                // air attack with the sword, approved, that misses because nothing is in reach.
                Mouse.current.leftButton.Press();
                PlayerLoopHost.RunFrames(30);
                Mouse.current.leftButton.Release();
                PlayerLoopHost.Frame();

                AttackResolution swing = Assert.Single(confirmed);
                Assert.Equal(ToolType.Sword, swing.Attack.Tool);
                Assert.Equal(AttackInputKind.Air, swing.Attack.Kind);
                Assert.Equal(AttackVerdict.Approved, swing.Verdict);
                Assert.Equal(CombatOutcome.Miss, swing.Event.Outcome);
            }
            finally
            {
                // The run is ended before netcode shuts down, so the authority does not carry it
                // into the next test.
                link.Authority.EndRun();
                netcode.Shutdown();
            }
        }

        [Fact]
        public void TheEmoteKeyStartsTheDanceAndWalkingEndsIt()
        {
            GameObject player = HostAndSpawn(out NetworkManager netcode);
            try
            {
                var animator = player.GetComponentInChildren<Animator>();
                // A one-frame press of G starts the emote and sets the Twerk bool on the model's
                // Animator.
                Hold(Key.G, 1);
                Assert.True(player.GetComponent<PlayerEmote>().IsPlaying);
                Assert.True(animator.GetBool(PlayerEmote.TwerkParameter));
                // Ten frames of walking must stop the emote and clear the bool.
                Hold(Key.W, 10);
                Assert.False(player.GetComponent<PlayerEmote>().IsPlaying);
                Assert.False(animator.GetBool(PlayerEmote.TwerkParameter));
            }
            finally
            {
                netcode.Shutdown();
            }
        }

        [Fact]
        public void TheFoxMoveKeyLeapsForwardOutOfReach()
        {
            GameObject player = HostAndSpawn(out NetworkManager netcode);
            try
            {
                var movement = player.GetComponent<PlayerMovement>();
                float start = player.transform.position.z;
                // A one-frame press of F starts the fox move. After 60 frames it has ended, and
                // the player has moved more than 3 m forward along z.
                Hold(Key.F, 1);
                Assert.True(movement.IsFoxMoving);
                PlayerLoopHost.RunFrames(60);
                Assert.False(movement.IsFoxMoving);
                Assert.True(player.transform.position.z - start > 3f);
            }
            finally
            {
                netcode.Shutdown();
            }
        }

        [Fact]
        public void TheClipOffsetLowersTheModel()
        {
            // This test needs no network, only a body, a Visual child with an Animator, and
            // FootGrounding.
            PlayerLoopHost.Reset();
            PlayerLoopHost.LogToConsole = false;
            var body = new GameObject("Player");
            body.AddComponent<CharacterController>();
            var visual = new GameObject("Visual");
            visual.transform.SetParent(body.transform, false);
            var controller = new RuntimeAnimatorController();
            // The "Crouch" clip is added to the controller's non-public clip list by reflection,
            // and the Animator is then told to play Crouch from its start.
            var clips = (System.Collections.Generic.List<AnimationClip>)typeof(RuntimeAnimatorController)
                .GetField("clips", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(controller);
            clips.Add(new AnimationClip { name = "Crouch" });
            var animator = visual.AddComponent<Animator>();
            animator.runtimeAnimatorController = controller;
            animator.Play("Crouch", 0, 0f);
            var grounding = body.AddComponent<FootGrounding>();
            // FootGrounding is given one offset, -0.2 for Crouch. After 60 frames the Visual
            // child's local y must sit at -0.2, to two decimal places.
            CoreFixture.Set(grounding, "offsets", new[] { new FootGrounding.ClipOffset { clip = "Crouch", offset = -0.2f } });
            PlayerLoopHost.RunFrames(60);
            Assert.Equal(-0.2f, visual.transform.localPosition.y, 2);
        }

        [Fact]
        public void DisablingAMirrorThatNeverRenderedKeepsItsRendererShown()
        {
            PlayerLoopHost.Reset();
            PlayerLoopHost.LogToConsole = false;
            var room = new GameObject("Room");
            var surface = new GameObject("Mirror");
            surface.transform.SetParent(room.transform, false);
            var renderer = surface.AddComponent<MeshRenderer>();
            // The renderer gets a material before the mirror is added.
            renderer.sharedMaterial = new Material((Shader)null);
            var mirror = surface.AddComponent<PlanarMirror>();
            // The mirror is disabled before any frame has run, so it has never rendered, and the
            // renderer must still be enabled afterwards.
            mirror.enabled = false;
            Assert.True(renderer.enabled);
        }
    }
}

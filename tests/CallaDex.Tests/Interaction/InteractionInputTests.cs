/*
 * Drives interaction and work through real input devices. A test lever or a stone node is placed
 * in front of a player, and a key or mouse button is pressed. InputSystem.Update then runs,
 * followed by a player-loop frame so the player's components can react. The E key must reach the
 * aimed IInteractable through PlayerInteractor, and the left mouse button must start and stop
 * gathering through PlayerWorkInput.
 */
using CallaDex.Core;
using CallaDex.Interaction;
using CallaDex.Resource;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace CallaDex.Tests.Interaction
{
    [Collection("Engine")]
    public class InteractionInputTests
    {
        /// <summary>
        /// Test double that records which actor pulled it and always accepts the interaction.
        /// </summary>
        sealed class Lever : MonoBehaviour, IInteractable
        {
            public GameObject PulledBy;
            public Transform Transform => transform;
            public string InteractionPrompt => "당기기";
            public bool IsInteractable => true;
            public bool Interact(GameObject actor) { PulledBy = actor; return true; }
        }

        static InputManager Input()
        {
            // Borrows the game input setup from the player control tests and activates it so its
            // actions are live.
            InputManager input = Tests.Player.PlayerControlTests.GameInput();
            input.gameObject.SetActive(true);
            return input;
        }

        static GameObject Player(InputManager input)
        {
            var player = new GameObject("Player");
            player.AddComponent<InteractionDetector>();
            // The chained GetComponent relies on ResourceGatherer bringing a PlayerWorkInput onto
            // the player when it is added.
            player.AddComponent<ResourceGatherer>().GetComponent<PlayerWorkInput>().SetInputManager(input);
            player.AddComponent<PlayerInteractor>().SetInputManager(input);
            return player;
        }

        [Fact]
        public void InteractKeyReachesTheTargetThroughPlayerInteractor()
        {
            PlayerLoopHost.Reset();
            var input = Input();
            var player = Player(input);
            var lever = new GameObject("Lever");
            // Placed 1.5 units ahead on z with a collider so the detector can find it. Two frames
            // run before the current target is read.
            lever.transform.position = new Vector3(0f, 0f, 1.5f);
            lever.AddComponent<BoxCollider>();
            var target = lever.AddComponent<Lever>();
            PlayerLoopHost.RunFrames(2);

            var current = player.GetComponent<PlayerInteractor>().EvaluateCurrent();
            Assert.Same(target, current.Target);
            // The test is the host: it queues the key and runs the input update the player loop
            // would run before the frame.
            Keyboard.current.Press(Key.E);
            InputSystem.Update();
            PlayerLoopHost.RunFrames(1);
            Keyboard.current.Release(Key.E);
            InputSystem.Update();
            Assert.Same(player, target.PulledBy);
        }

        [Fact]
        public void WorkKeyStartsGatheringTheAimedNode()
        {
            PlayerLoopHost.Reset();
            var input = Input();
            var player = Player(input);
            var gatherer = player.GetComponent<ResourceGatherer>();
            gatherer.HeldTool = ToolType.Pickaxe;
            var node = Resource.GatherTests.StoneNode();
            PlayerLoopHost.RunFrames(2);

            Mouse.current.leftButton.Press();
            InputSystem.Update();
            PlayerLoopHost.RunFrames(1);
            // One frame after the press, the gatherer is the work input's active handler and is
            // gathering.
            Assert.Same(gatherer, player.GetComponent<PlayerWorkInput>().ActiveHandler);
            Assert.True(gatherer.IsGathering);
            PlayerLoopHost.RunSeconds(1);
            // Holding for one second must complete at least one gather on the node.
            Assert.True(node.GatheredCount >= 1);

            Mouse.current.leftButton.Release();
            InputSystem.Update();
            PlayerLoopHost.RunFrames(1);
            Assert.Null(player.GetComponent<PlayerWorkInput>().ActiveHandler);
            Assert.False(gatherer.IsWorking);
        }
    }
}

/*
 * Drives keyboard input through a started runtime. Space raises the jump event. Escape first
 * closes an open settings menu, and only reaches the game's cancel when no menu is open. A
 * rebinding of Jump to J is applied, saved to the data folder and read back on a second start,
 * where Space no longer jumps.
 */
using CallaDex.Core;
using CallaDex.UI;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace CallaDex.Tests.Core
{
    [Collection("Engine")]
    public class InputTests
    {
        /// <summary>
        /// Boots the runtime and returns its InputManager.
        /// </summary>
        static InputManager Start() => CoreFixture.Start().Input;

        /// <summary>
        /// The key is pressed and released across two frames so the input system sees both the
        /// press and the release.
        /// </summary>
        static void Tap(Key key)
        {
            Keyboard.current.Press(key);
            PlayerLoopHost.Frame();
            Keyboard.current.Release(key);
            PlayerLoopHost.Frame();
        }

        [Fact]
        public void SpaceJumpsAndEscapeGoesToTheOpenMenuFirst()
        {
            CoreFixture.Reset();
            InputManager input = Start();
            int jumps = 0, cancels = 0;
            input.OnJumpInput += () => jumps++;
            input.OnCancelInput += () => cancels++;
            Tap(Key.Space);
            Assert.Equal(1, jumps);

            SettingsMenu.Show();
            Assert.True(SettingsMenu.Instance.IsOpen);
            Tap(Key.Escape);
            Assert.False(SettingsMenu.Instance.IsOpen);
            // Escape closed the menu, and the game's cancel event was not raised.
            Assert.Equal(0, cancels);
            // With no menu open the same key reaches the game's own cancel.
            Tap(Key.Escape);
            Assert.Equal(1, cancels);
        }

        [Fact]
        public void ARebindingIsSavedAndReadBackOnTheNextStart()
        {
            string data = CoreFixture.Reset();
            InputManager input = Start();
            // A sentinel value: the callback sets null on success, so it stays distinct from a
            // rebind that never finished.
            string finished = "not finished";
            Assert.True(input.BeginRebind("Player/Jump", 0, error => finished = error, out string refused), refused);
            Tap(Key.J);
            Assert.Null(finished);
            // Applying the settings writes them, and the new binding with them, to the data
            // folder.
            Assert.True(GameSettings.Apply(out string failed), failed);

            // Reset with the same folder acts as a second start of the program.
            CoreFixture.Reset(data);
            input = Start();
            int jumps = 0;
            input.OnJumpInput += () => jumps++;
            Tap(Key.Space);
            // The jump action now answers only to J, so Space raises nothing.
            Assert.Equal(0, jumps);
            Tap(Key.J);
            Assert.Equal(1, jumps);
        }
    }
}

/*
 * Tests small game rules, one per test. With the demo override set, free characters fall from 8 to
 * 4, and claiming or stepping is limited to them. A paused simulation clock keeps a scheduled
 * effect alive until time runs again. Hands carry one resource type up to capacity. A cursor
 * suspension blocks gameplay input and cancel only while it is held, and a consumed cancel clears
 * after one frame.
 */
using System.Collections.Generic;
using CallaDex.Core;
using CallaDex.Network;
using UnityEngine;
using Xunit;

namespace CallaDex.Tests.Core
{
    [Collection("Engine")]
    public class CoreRulesTests
    {
        [Fact]
        public void DemoOffersOnlyTheFirstFourCharacters()
        {
            CoreFixture.Reset();
            var none = new List<CharacterAssignmentPolicy.Claim>();
            // With no claims and no demo override, all 8 characters are free.
            Assert.Equal(8, CharacterAssignmentPolicy.CountFree(none));
            // Forcing the demo build cuts the free set; finally sets the override back to null so
            // later tests see the normal rule.
            DemoBuild.Override = true;
            try
            {
                Assert.Equal(4, CharacterAssignmentPolicy.CountFree(none));
                Assert.False(CharacterAssignmentPolicy.CanClaim(none, (int)CharacterId.Axolotl, false, false, out _));
                Assert.True(CharacterAssignmentPolicy.CanClaim(none, (int)CharacterId.Rodent, false, false, out _));
                // Stepping by -1 from Fox reports Rodent through the out value, within the demo's
                // four characters.
                Assert.True(CharacterAssignmentPolicy.TryStep(none, CharacterId.Fox, -1, out CharacterId previous));
                Assert.Equal(CharacterId.Rodent, previous);
            }
            finally { DemoBuild.Override = null; }
        }

        [Fact]
        public void PausedSimulationKeepsAnEffectAlive()
        {
            CoreFixture.Reset();
            var effect = new GameObject("Effect").AddComponent<GameEffectLifetime>();
            // The effect is scheduled for half a second, but the clock is paused before any frame
            // runs.
            effect.Schedule(0.5f);
            SimulationTime.SetPaused(true);
            try
            {
                PlayerLoopHost.RunSeconds(2);
                Assert.False(effect.HasExpired);
                // Unity's overloaded != reports a destroyed object as null, so this checks that
                // the object still exists.
                Assert.True(effect != null);
            }
            finally { SimulationTime.SetPaused(false); }
            // Once unpaused, one second covers the 0.5 s lifetime, and the effect is destroyed.
            PlayerLoopHost.RunSeconds(1);
            Assert.True(effect == null);
        }

        [Fact]
        public void HandsHoldOneResourceTypeUpToCapacity()
        {
            var info = new PlayerInfo();
            Assert.True(CarryRules.TryCarry(info, ResourceType.Wood, 2));
            // Stone is refused while wood is held, because hands keep one type.
            Assert.False(CarryRules.TryCarry(info, ResourceType.Stone, 1));
            // Two more wood is refused, because the hands already hold two.
            Assert.False(CarryRules.TryCarry(info, ResourceType.Wood, 2));
            Assert.True(CarryRules.TryConsume(info, ResourceType.Wood, 2));
            // Consuming everything held clears the held type back to null.
            Assert.Null(info.HeldResourceType);
            Assert.False(CarryRules.CanConsume(info, ResourceType.Wood, 1));
        }

        [Fact]
        public void CursorSuspensionBlocksGameplayAndCancelOnlyWhileHeld()
        {
            CoreFixture.Reset();
            var scope = CursorPolicy.SuspendGameplay(true);
            Assert.True(InputManager.GameplayBlocked);
            Assert.True(CursorPolicy.CancelBlocked);
            scope.Dispose();
            // A second Dispose must not unbalance the suspension, so the state below is fully
            // released.
            scope.Dispose();
            Assert.False(InputManager.GameplayBlocked);
            Assert.False(CursorPolicy.CancelBlocked);
            CursorPolicy.ConsumeCancel();
            Assert.True(CursorPolicy.CancelConsumed);
            PlayerLoopHost.Frame();
            // A consumed cancel lasts only until the next frame runs.
            Assert.False(CursorPolicy.CancelConsumed);
        }
    }
}

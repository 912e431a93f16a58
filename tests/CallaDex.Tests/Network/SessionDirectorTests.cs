/*
 * Drives one hosted session through a full round trip. The game is started, a direct room is
 * hosted and the waiting room scene is loaded. The SessionDirector found in that scene then
 * departs to the stage and returns to the waiting room. Each transition is awaited by pumping the
 * player loop until both the director's phase and the scene flow agree. Connection state is
 * checked at each end: InGame after departure, Room after the return.
 */
using CallaDex.Core;
using CallaDex.Network;
using CallaDex.Tests.Core;
using UnityEngine;
using Xunit;

namespace CallaDex.Tests.Network
{
    [Collection("Engine")]
    public class SessionDirectorTests
    {
        [Fact]
        public void TheDirectorTakesTheRoomToTheStageAndBackToTheWaitingRoom()
        {
            CoreFixture.Reset();
            GameManager manager = CoreFixture.Start();
            ConnectionManager connection = manager.Connection;
            try
            {
                Assert.True(SessionTests.Await(connection.HostAsync(SessionMode.Direct)).Success);
                // The room menu opens the waiting room once the room is hosted.
                Assert.True(manager.SceneFlow.LoadScene(SceneId.WaitingRoom));
                SessionDirector director = Object.FindAnyObjectByType<SessionDirector>();
                Assert.NotNull(director);
                // Both conditions are awaited together, with a limit of 600, because the scene
                // flow can settle before the director reports its phase, or the other way round.
                Assert.True(PlayerLoopHost.RunUntil(() => CoreFixture.Settled(manager.SceneFlow, SceneId.WaitingRoom)
                    && director.CurrentPhase == RoomPhase.WaitingRoom, 600));

                Assert.True(director.BeginDeparture());
                // BeginDeparture flips GameStarted and the connection state at once, before any
                // frame is pumped; the scene change to the stage is awaited separately below.
                Assert.True(director.GameStarted);
                Assert.Equal(SessionState.InGame, connection.State);
                Assert.True(PlayerLoopHost.RunUntil(() => director.CurrentPhase == RoomPhase.Stage
                    && !manager.SceneFlow.IsTransitioning, 600));
                Assert.NotEqual(SceneId.WaitingRoom, manager.SceneFlow.CurrentAdditiveScene);

                Assert.True(director.ReturnToWaitingRoom());
                Assert.True(PlayerLoopHost.RunUntil(() => CoreFixture.Settled(manager.SceneFlow, SceneId.WaitingRoom)
                    && director.CurrentPhase == RoomPhase.WaitingRoom, 600));
                Assert.False(director.GameStarted);
                Assert.Equal(SessionState.Room, connection.State);
            }
            finally
            {
                // The leave sits in finally so a failed assertion still closes the session, and
                // two frames are pumped after it before the next test in the Engine collection
                // resets the fixture.
                connection.Leave();
                PlayerLoopHost.RunFrames(2);
            }
        }
    }
}

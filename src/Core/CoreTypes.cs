/*
 * Game state, job, life-state and resource enums, plus an interface whose Initialize returns an
 * IEnumerator, the form Unity coroutines take.
 */
using System.Collections;

namespace CallaDex.Core
{
    public enum GameStateType : int { Boot = 0, MainMenu = 1, Gameplay = 3, Result = 4, WaitingRoom = 5 }
    public enum JobType : int { None = 0, Miner = 1, Digger = 2, Woodcutter = 3, Bard = 4 }
    public enum PlayerLifeState : int { Alive = 0, Executed = 1 }
    public enum ResourceType : int { Stone = 0, Sand = 1, Wood = 2 }

    public interface IInitializable
    {
        IEnumerator Initialize();
    }
}

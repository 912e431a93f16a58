/*
 * Runs a whole solo stage on the player loop to test the gather bot end to end. A stone team
 * signal makes SoloGatherBotService send its bot to fetch the pickaxe, passing the nearer axe and
 * shovel, and then mine the stone node. The stage must reach InProgress before the signal is sent.
 */
using CallaDex.Bot;
using CallaDex.Core;
using CallaDex.Items;
using CallaDex.Network;
using CallaDex.Player;
using CallaDex.Resource;
using CallaDex.Stage;
using CallaDex.Tests.Core;
using CallaDex.Tests.Resource;
using UnityEngine;
using Xunit;

namespace CallaDex.Tests.Bot
{
    [Collection("Engine")]
    public class SoloGatherBotTests
    {
        /// <summary>
        /// Builds a tool pickup at a grid cell from an item definition filled by JSON; the host
        /// stays inactive until Item is configured, so the pickup's activation-time setup runs
        /// after Configure.
        /// </summary>
        static ItemPickup Tool(ToolType tool, Vector2Int cell)
        {
            var definition = ScriptableObject.CreateInstance<ItemDefinition>();
            JsonUtility.FromJsonOverwrite("{\"category\":1,\"toolType\":" + (int)tool + "}", definition);
            var host = new GameObject(tool.ToString());
            host.SetActive(false);
            host.transform.position = RoadGrid.CellToWorld(cell);
            host.AddComponent<Item>().Configure(definition, 1);
            var pickup = host.AddComponent<ItemPickup>();
            host.SetActive(true);
            return pickup;
        }

        [Fact]
        public void TheStoneSignalSendsTheBotForThePickaxeAndItMinesTheStone()
        {
            CoreFixture.Reset();
            var stage = Stage.StageFlowTests.StageRoot(out var session, out _);
            var root = stage.gameObject;
            root.AddComponent<ItemSpawner>();
            var layout = ScriptableObject.CreateInstance<StageLayoutData>();
            // An 8 by 8 layout with no river or mountain cells, so only the placed objects matter.
            layout.Fill(3, new Vector2Int(8, 8), new Vector2Int(-1, -1), new Vector2Int[0], new Vector2Int[0]);
            var map = new GameObject("Map").AddComponent<StageObstructionMap>();
            map.ConfigureRuntime(layout, null);
            var player = new GameObject("Player");
            // The player stays inactive until its position and components are in place, and is
            // then activated together with the stage root.
            player.SetActive(false);
            player.transform.position = RoadGrid.CellToWorld(new Vector2Int(1, 1));
            player.AddComponent<PlayerExecutionState>();
            player.AddComponent<PlayerLook>();
            PlayerLoopHost.ActivateSceneObjects(root, player);
            // Running the AfterSceneLoad phase starts the self-installing services, as after the
            // first scene load.
            PlayerLoopHost.RunPhase(RuntimeInitializeLoadType.AfterSceneLoad);

            // The wrong tools lie nearer than the pickaxe.
            var axe = Tool(ToolType.Axe, new Vector2Int(2, 1));
            var shovel = Tool(ToolType.Shovel, new Vector2Int(1, 2));
            var pickaxe = Tool(ToolType.Pickaxe, new Vector2Int(5, 1));
            var stone = GatherTests.StoneNode();
            stone.transform.position = RoadGrid.CellToWorld(new Vector2Int(6, 6));

            session.AddPlayer(new PlayerInfo { PlayerId = 0, DisplayName = "Solo" });
            session.SetReady(0, true);
            // Readying the only player starts the stage; the wait is bounded by 600, and the test
            // fails if the bound is reached first.
            Assert.True(PlayerLoopHost.RunUntil(() => stage.CurrentState == StageStateType.InProgress, 600));
            PlayerLoopHost.RunFrames(40);

            Assert.True(TeamSignal.Send(TeamSignalKind.Stone, player.transform.position));
            var bot = SoloGatherBotService.Instance;
            Assert.NotNull(bot.Actor);
            // Command holds the signal kind as an int.
            Assert.Equal((int)TeamSignalKind.Stone, bot.Command);

            // The bot must fetch a tool and gather from the stone at least once within the bound
            // of 1200.
            Assert.True(PlayerLoopHost.RunUntil(() => stone.GatheredCount > 0, 1200));
            Assert.Equal(ToolType.Pickaxe, bot.Tool);
            // Only the pickaxe was picked up; the nearer wrong tools are still lying where they
            // were placed.
            Assert.False(pickaxe.IsInteractable);
            Assert.True(axe.IsInteractable && shovel.IsInteractable);
        }
    }
}

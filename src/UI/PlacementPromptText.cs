/*
 * Builds the prompt text for the active placement tool and reports the world point at the cell to
 * anchor it to. An active road placement mode wins; otherwise an enabled bridge installer is
 * evaluated at its current cell. With neither, the text is empty and the anchor stays at its
 * default value. An empty result means no prompt should be shown.
 */
using CallaDex.Core;
using CallaDex.Network;
using CallaDex.Stage;
using UnityEngine;

namespace CallaDex.UI
{
    public static class PlacementPromptText
    {
        public static string Format(RoadPlacementMode road, BridgeInstaller bridge,
                                    InputManager input, out Vector3 anchor)
        {
            // The anchor keeps this default whenever neither tool applies.
            anchor = default;
            string keys = InteractionPromptText.WorkKeys(input, true);
            if (road != null && road.isActiveAndEnabled && road.IsActive)
            {
                anchor = RoadGrid.CellToWorld(road.CurrentCell, 0f);
                return Road(road.CurrentBlockReason, keys);
            }
            if (bridge == null || !bridge.isActiveAndEnabled) return string.Empty;
            var cell = bridge.CurrentCell;
            anchor = RoadGrid.CellToWorld(cell, 0f);
            return Bridge(bridge.Evaluate(cell), keys);
        }

        /// <summary>
        /// NotRiverCell and MissingSetup give no prompt, None gives the action prompt with the work
        /// keys, and every other reason gives its block message.
        /// </summary>
        public static string Bridge(BridgePlacementBlockReason reason, string keys)
        {
            return reason switch
            {
                BridgePlacementBlockReason.NotRiverCell => string.Empty,
                BridgePlacementBlockReason.MissingSetup => string.Empty,
                BridgePlacementBlockReason.None => InteractionPromptText.Compose("다리 놓기", keys, true),
                _ => BridgePlacementBlockMessages.Describe(reason)
            };
        }

        /// <summary>
        /// A clear cell gives the action prompt with the work keys; any block reason gives its
        /// message instead.
        /// </summary>
        public static string Road(RoadPlacementBlockReason reason, string keys)
        {
            return reason == RoadPlacementBlockReason.None ?
                InteractionPromptText.Compose("도로 놓기", keys, true) :
                RoadPlacementBlockMessages.Describe(reason);
        }
    }
}

/*
 * Maps each resource type to the one tool that gathers it, using a fixed three-entry table shared
 * by all lookups. The forward lookup returns ToolType.None for unlisted resources. The reverse
 * lookup scans the table for a matching tool, and CanGather never accepts ToolType.None.
 */
using System.Collections.Generic;
using CallaDex.Core;

namespace CallaDex.Resource
{
    /// <summary>
    /// One source of truth for which tool gathers which resource.
    /// </summary>
    public static class ToolResourceMap
    {
        private static readonly Dictionary<ResourceType, ToolType> RequiredTools = new()
        {
            { ResourceType.Stone, ToolType.Pickaxe },
            { ResourceType.Sand, ToolType.Shovel },
            { ResourceType.Wood, ToolType.Axe },
        };

        public static ToolType GetRequiredTool(ResourceType resourceType)
        {
            return RequiredTools.TryGetValue(resourceType, out var tool) ? tool : ToolType.None;
        }

        /// <summary>
        /// Each tool appears once in the table, so the scan matches at most one entry. An unlisted
        /// tool gives false and the default resource type.
        /// </summary>
        public static bool TryGetTargetResource(ToolType toolType, out ResourceType resourceType)
        {
            foreach (var pair in RequiredTools)
            {
                if (pair.Value != toolType) continue;
                resourceType = pair.Key;
                return true;
            }

            resourceType = default;
            return false;
        }

        public static bool CanGather(ToolType toolType, ResourceType resourceType)
        {
            return toolType != ToolType.None && GetRequiredTool(resourceType) == toolType;
        }
    }
}

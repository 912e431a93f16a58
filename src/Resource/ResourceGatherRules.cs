using UnityEngine;

namespace CallaDex.Resource
{
    /// <summary>
    /// 채집 가능 여부를 가리는 순수 로직.
    /// </summary>
    public static class ResourceGatherRules
    {
        /// <summary>거리를 알 수 없을 때 쓰는 기본 채집 사거리.</summary>
        public const float DefaultGatherRange = 3f;

        /// <summary>
        /// 채집을 시작해도 되는지를 사유와 함께 돌려준다. 사유 순서가 곧 우선순위다 — 시스템 상태를 먼저 본다.
        /// </summary>
        public static GatherBlockReason Evaluate(ResourceNode node, ToolType heldTool, float distance, float maxRange)
        {
            // A new press rejects a node that someone is already gathering.
            return Evaluate(node, heldTool, distance, maxRange, allowOccupied: false);
        }

        /// <summary>
        /// 이미 채집 중인 노드를 계속하는지 보는 판정. Evaluate와 같되 채집 중인 노드를 거절하지 않는다.
        /// </summary>
        public static GatherBlockReason EvaluateOngoing(ResourceNode node, ToolType heldTool,
            float distance, float maxRange)
        {
            return Evaluate(node, heldTool, distance, maxRange, allowOccupied: true);
        }

        private static GatherBlockReason Evaluate(ResourceNode node, ToolType heldTool,
            float distance, float maxRange, bool allowOccupied)
        {
            // 거리 검사보다 먼저 본다. 생 NaN은 비교를 전부 통과시켜 범위 제한이 사라진다.
            if (node == null || node.Definition == null)
            {
                return GatherBlockReason.NoNode;
            }
            // Infinite or negative distances and ranges are rejected outright.
            if (!float.IsFinite(distance) || !float.IsFinite(maxRange) || distance < 0f)
            {
                return GatherBlockReason.OutOfRange;
            }
            // A maxRange of zero or less turns the range limit off.
            if (maxRange > 0f && distance > maxRange)
            {
                return GatherBlockReason.OutOfRange;
            }
            if (node.IsDepleted)
            {
                return GatherBlockReason.Depleted;
            }
            // 누르는 시작은 채집 중인 노드를 거절하지만, 이미 하고 있는 사람은 보낸다.
            if (!allowOccupied && node.State == ResourceNodeState.Gathering)
            {
                return GatherBlockReason.AlreadyGathering;
            }
            if (heldTool == ToolType.None)
            {
                return GatherBlockReason.NoTool;
            }
            // A node definition with no canonical tool can never be gathered, whatever tool is
            // held.
            if (!node.Definition.HasCanonicalTool || !node.MatchesTool(heldTool))
            {
                return GatherBlockReason.WrongTool;
            }
            return GatherBlockReason.None;
        }

        public static bool CanGather(ResourceNode node, ToolType heldTool, float distance, float maxRange)
        {
            return Evaluate(node, heldTool, distance, maxRange) == GatherBlockReason.None;
        }

        /// <summary>
        /// 손에 든 것이 이 노드를 겨냥한 채집 입력인지. 거리는 보지 않는다.
        /// </summary>
        public static bool IsGatherPress(ResourceNode node, ToolType heldTool)
        {
            // Same tool and depletion checks as Evaluate but ignores range and occupancy, so a
            // press is recognised even when the gather would then be refused.
            return node != null
                   && node.Definition != null
                   && !node.IsDepleted
                   && heldTool != ToolType.None
                   && node.Definition.HasCanonicalTool
                   && node.MatchesTool(heldTool);
        }

        public static GatherBlockReason Evaluate(ResourceNode node, ToolType heldTool,
            Vector3 gathererPosition, float maxRange)
        {
            return EvaluateAt(node, heldTool, gathererPosition, maxRange, allowOccupied: false);
        }

        public static GatherBlockReason EvaluateOngoing(ResourceNode node, ToolType heldTool,
            Vector3 gathererPosition, float maxRange)
        {
            return EvaluateAt(node, heldTool, gathererPosition, maxRange, allowOccupied: true);
        }

        private static GatherBlockReason EvaluateAt(ResourceNode node, ToolType heldTool,
            Vector3 gathererPosition, float maxRange, bool allowOccupied)
        {
            if (node == null)
            {
                return GatherBlockReason.NoNode;
            }
            // Distance is measured to the node's nearest collider surface, not its pivot, so large
            // nodes can be reached from their edge.
            float distance = Vector3.Distance(gathererPosition, node.ClosestInteractionPoint(gathererPosition));
            return Evaluate(node, heldTool, distance, maxRange, allowOccupied);
        }
    }
}

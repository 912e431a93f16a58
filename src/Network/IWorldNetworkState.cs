/*
 * Declares the replicated world state. Road and bridge cells are read by index with change events.
 * Request methods carry player actions on roads, bridges, gathering, items, chests and tribute,
 * and Publish and Remove methods change the cell lists. Only RemoveBridgeCell has a default body.
 */
using System;
using CallaDex.Resource;
using CallaDex.Stage;
using UnityEngine;

namespace CallaDex.Network
{
    /// <summary>
    /// 길·다리·채집·아이템·상자·공물을 네트워크로 주고받는 월드 상태.
    /// </summary>
    public interface IWorldNetworkState
    {
        int RoadCount { get; }
        RoadCellEntry GetRoadCell(int index);

        int BridgeCount { get; }
        BridgeCellEntry GetBridgeCell(int index);

        event Action OnRoadCellsChanged;
        event Action OnBridgeCellsChanged;

        void RequestPlaceRoad(Vector2Int cell, RoadTilePiece piece, RoadJointFix joint);
        void RequestRemoveRoad(Vector2Int cell);
        void RequestBuildBridge(Vector2Int cell);

        void PublishRoadCell(Vector2Int cell, RoadTilePiece piece, bool processionPassed);
        void PublishBridgeCell(Vector2Int cell);
        void RemoveRoadCell(Vector2Int cell);
        void PublishProcessionPassed(Vector2Int cell);

        void RequestGather(ResourceNode node);
        void RequestPickupItem(ulong itemId);
        void RequestDropItem(Vector3 direction);
        void RequestOpenChest(int chestId);
        void RequestDonateTribute();

        /// <summary>
        /// The default does nothing, so bridge cells are only removed when an implementer overrides
        /// this.
        /// </summary>
        void RemoveBridgeCell(Vector2Int cell)
        {
        }
    }
}

/*
 * Keeps blast nodes bucketed by grid cell and returns those near a swept charge segment whose
 * resource node is still usable. Refresh rebuilds the buckets from the blast world and snapshots
 * every scene resource node. EnsureCurrent reruns Refresh when a scene loads or unloads, the
 * resource node set version moves, or a snapshotted node changes. Collect calls EnsureCurrent
 * first, so callers need not refresh.
 */
using System;
using System.Collections.Generic;
using CallaDex.Cart;
using CallaDex.Core;
using CallaDex.Resource;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace CallaDex.Boss
{
	/// <summary>닿을 자리만 모은 노드 탐색입니다. 매 프레임 씬 전체를 쓸지 않습니다.</summary>
	public sealed class MammothChargeNodes : IDisposable
	{
		readonly SceneBlastWorld world;
		readonly Dictionary<Vector2Int, List<BlastNode>> cells = new Dictionary<Vector2Int, List<BlastNode>>();
		/// <summary>
		/// Holds only nodes that had a definition, a nonzero id and were active at the last
		/// Refresh; on a duplicate id the first one seen stays.
		/// </summary>
		readonly Dictionary<int, ResourceNode> live = new Dictionary<int, ResourceNode>();
		readonly List<BlastNode> all = new List<BlastNode>();
		readonly List<(ResourceNode Node, Vector3 Position, bool Active, ResourceNodeDefinition Definition, int Id)> watched = new List<(ResourceNode, Vector3, bool, ResourceNodeDefinition, int)>();
		int membership;
		bool dirty = true;
		public int RebuildCount { get; private set; }
		public int LastCandidateCount { get; private set; }
		public long NodeVisits { get; private set; }
		public long CandidateChecks { get; private set; }
		public MammothChargeNodes(SceneBlastWorld world)
		{
			this.world = world ?? throw new ArgumentNullException(nameof(world));
			SceneManager.sceneLoaded += SceneLoaded;
			SceneManager.sceneUnloaded += SceneUnloaded;
			Refresh();
		}
		void SceneLoaded(Scene scene, LoadSceneMode mode) { dirty = true; }
		void SceneUnloaded(Scene scene) { dirty = true; }
		bool Changed()
		{
			if (membership != SceneObjects<ResourceNode>.Version) return true;
			foreach (var item in watched)
			{
				// A destroyed node equals null through Unity's overload, so destruction forces a
				// rebuild, as does any change in position, activity, definition or id.
				if (item.Node == null || !item.Position.Equals(item.Node.transform.position)
					|| item.Active != item.Node.isActiveAndEnabled
					|| item.Definition != item.Node.Definition || item.Id != item.Node.NodeId) return true;
			}
			return false;
		}
		public void Refresh()
		{
			Unwatch();
			all.Clear(); cells.Clear(); live.Clear();
			world.CollectNodes(all);
			membership = SceneObjects<ResourceNode>.Version;
			foreach (var node in SceneObjects<ResourceNode>.Objects)
			{
				if (node == null) continue;
				watched.Add((node, node.transform.position, node.isActiveAndEnabled,
					node.Definition, node.NodeId));
				if (node.isActiveAndEnabled && node.Definition != null && node.NodeId != 0)
					live.TryAdd(node.NodeId, node);
			}
			foreach (var node in all)
			{
				if (!cells.TryGetValue(node.Cell, out var bucket))
					cells[node.Cell] = bucket = new List<BlastNode>();
				bucket.Add(new BlastNode(node.Id, node.Cell, false));
			}
			dirty = false; RebuildCount++;
		}

		public void Collect(Vector2 from, Vector2 to, float radius, List<BlastNode> into)
		{
			EnsureCurrent();
			into.Clear();
			float contact = radius + 0.0002f;
			Vector2 min = Vector2.Min(from, to) - Vector2.one * contact;
			Vector2 max = Vector2.Max(from, to) + Vector2.one * contact;
			// Cells are taken as 2 units square: from (0,0) to (3,1) with radius 0.5 gives the box
			// (-0.5002,-0.5002) to (3.5002,1.5002), so x runs -1..1 and y -1..0, six cells.
			int x0 = Mathf.FloorToInt(min.x / 2f), x1 = Mathf.FloorToInt(max.x / 2f);
			int y0 = Mathf.FloorToInt(min.y / 2f), y1 = Mathf.FloorToInt(max.y / 2f);
			for (int x = x0; x <= x1; x++) for (int y = y0; y <= y1; y++)
			{
				if (!cells.TryGetValue(new Vector2Int(x, y), out var bucket)) continue;
				foreach (var node in bucket)
				{
					NodeVisits++;
					// Depletion is checked per query, not in Changed, so an emptied node drops out
					// without a rebuild; ids absent from live are skipped.
					if (live.TryGetValue(node.Id, out var candidate) && candidate != null
						&& candidate.isActiveAndEnabled && candidate.Definition != null
						&& !candidate.IsDepleted) into.Add(node);
				}
			}
			// NodeVisits and CandidateChecks only grow; LastCandidateCount holds just this call's
			// result.
			LastCandidateCount = into.Count; CandidateChecks += into.Count;
		}
		public void EnsureCurrent() { if (dirty || Changed()) Refresh(); }
		void Unwatch()
		{
			watched.Clear();
		}
		public void Dispose()
		{
			Unwatch();
			SceneManager.sceneLoaded -= SceneLoaded;
			SceneManager.sceneUnloaded -= SceneUnloaded;
		}
	}
}

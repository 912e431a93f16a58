/*
 * Swaps a cart object for a fresh instance of a prefab at the same parent slot, position and
 * rotation. Follower links are re-created: the new cart attaches behind the old cart's front, and
 * any follower that trailed the old cart reattaches behind the new one with its old gap.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CallaDex.Cart
{
    /// <summary>대체 프리팹을 기존 칸의 위치와 열차 연결부에 넣고 기존 칸을 제거한다.</summary>
    public static class TrainCartReplacer
    {
        public static bool TryReplace(GameObject oldCart, GameObject prefab, string name, out GameObject created)
        {
            created = null;
            if (oldCart == null || prefab == null) return false;
            Transform oldTransform = oldCart.transform, parent = oldTransform.parent;
            int slot = oldTransform.GetSiblingIndex();
            Vector3 position = oldTransform.position;
            Quaternion rotation = oldTransform.rotation;
            var oldFollower = oldCart.GetComponent<CartTrainFollower>();
            Transform front = oldFollower != null ? oldFollower.Front : null;
            float gap = oldFollower != null ? oldFollower.GapToFront : 0f;
            // Followers are collected while the old transform still identifies them.
            var followers = new List<(CartTrainFollower, float)>();
            foreach (var follower in Object.FindObjectsByType<CartTrainFollower>())
                if (follower != oldFollower && follower.Front == oldTransform)
                    followers.Add((follower, follower.GapToFront));

            oldCart.SetActive(false);
            // Instantiating under an inactive parent holds back the new cart's Awake and OnEnable
            // until it is linked and placed.
            GameObject staging = new GameObject("CartReplaceStaging");
            staging.SetActive(false);
            created = Object.Instantiate(prefab, staging.transform);
            created.name = string.IsNullOrWhiteSpace(name) ? prefab.name : name;
            created.transform.SetPositionAndRotation(position, rotation);
            var createdFollower = created.GetComponent<CartTrainFollower>();
            if (createdFollower != null && front != null) createdFollower.AttachBehind(front, gap);
            // World position is kept when moving into the old parent.
            created.transform.SetParent(parent, true);
            created.transform.SetSiblingIndex(slot);
            Object.Destroy(staging);
            foreach (var (follower, followerGap) in followers)
                if (follower != null) follower.AttachBehind(created.transform, followerGap);
            // Destroy is deferred, so the deactivated old cart stays until the frame ends.
            Object.Destroy(oldCart);
            return true;
        }
    }
}

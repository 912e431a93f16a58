/*
 * Gives the scene one ordered view of its active TrainCart objects, sorted by Role and then by
 * position in the scene hierarchy. The list is gathered lazily on first read and cached until
 * InvalidateCartOrder is called. Adding, removing or reparenting carts therefore needs that call
 * before the change shows up. The static accessor returns a copy, falling back to every active
 * cart when no manager exists.
 */
using System;
using System.Collections.Generic;
using CallaDex.Cart;
using CallaDex.Core;
using UnityEngine;

namespace CallaDex.Stage
{
    /// <summary>같은 씬의 마차 순서를 소유한다. 마차는 <c>Role</c> 순으로, 같으면 계층 순서로 정렬된다.</summary>
    public class CartManager : MonoBehaviour
    {
        /// <summary>
        /// Instance is set in Awake, so the most recently awakened manager wins, and it is cleared
        /// only by the instance that currently holds it.
        /// </summary>
        public static CartManager Instance { get; private set; }

        private List<TrainCart> carts;

        public IReadOnlyList<TrainCart> Carts
        {
            get
            {
                if (carts == null)
                {
                    carts = new List<TrainCart>();
                    // Only carts in the manager's own scene are kept, whereas the static fallback
                    // does not filter by scene.
                    foreach (var c in SceneObjects<TrainCart>.Active)
                    {
                        if (c.gameObject.scene == gameObject.scene)
                        {
                            carts.Add(c);
                        }
                    }
                    carts.Sort(CompareCarts);
                }
                return carts;
            }
        }

        /// <summary>캐시된 마차 순서를 버린다. 다음 조회 때 다시 모아 정렬한다.</summary>
        public void InvalidateCartOrder()
        {
            carts = null;
        }

        /// <summary>정렬된 마차 목록의 사본. 매니저가 없으면 활성 마차 전체를 같은 규칙으로 정렬한다.</summary>
        public static List<TrainCart> ResolveOrderedCarts()
        {
            if (Instance != null)
            {
                return new List<TrainCart>(Instance.Carts);
            }

            var activeCarts = new List<TrainCart>(SceneObjects<TrainCart>.Active);
            activeCarts.Sort(CompareCarts);
            return activeCarts;
        }

        public static int CompareCarts(TrainCart left, TrainCart right)
        {
            var roleComparison = left.Role.CompareTo(right.Role);
            return roleComparison != 0
                ? roleComparison
                : string.CompareOrdinal(HierarchyOrder(left.transform), HierarchyOrder(right.transform));
        }

        private static string HierarchyOrder(Transform target)
        {
            var path = string.Empty;
            for (var current = target; current != null; current = current.parent)
            {
                // Sibling indices are zero-padded to ten digits so that ordinal string order
                // matches numeric order. For example, index 2 under root 0 gives
                // "0000000000/0000000002/", which sorts before "0000000000/0000000010/".
                path = current.GetSiblingIndex().ToString("D10") + "/" + path;
            }

            // The scene path prefix groups carts by scene before their hierarchy position is
            // compared.
            return target.gameObject.scene.path + "/" + path;
        }

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }
    }
}

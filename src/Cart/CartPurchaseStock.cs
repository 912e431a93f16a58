/*
 * Describes the shared paid cart offer for one maintenance visit, which holds up to two cart kinds
 * plus sold flags, and pushes it onto the scene's purchase stands. Draw seeds a PCG generator from
 * the seed and visit, so peers drawing from the same seed, visit and candidates get the same pair.
 * The view sorts stands by position so each slot index lands on a consistent stand. Only the first
 * two stands receive cart offers, and only the first can show the expansion offer.
 */
using System.Collections.Generic;
using Unity.Netcode;
using CallaDex.BattleRules.Runtime;
using CallaDex.Network.Advance;
using CallaDex.Core;
using CallaDex.Player;
using UnityEngine;

namespace CallaDex.Cart
{
    /// <summary>
    /// 공유 유료 수레 제안입니다.
    /// </summary>
    public struct CartPurchaseStock : INetworkSerializable, System.IEquatable<CartPurchaseStock>
    {
        /// <summary>
        /// A Visit of 0 marks an unset offer, a kind of -1 marks an empty slot, and bits 0 and 1 of
        /// SoldMask mark sold slots.
        /// </summary>
        public uint Visit; public int First; public int Second; public byte SoldMask;
        public bool Initialized => Visit != 0;
        public int KindAt(int slot) => slot == 0 ? First : Second;
        public bool Available(int slot) => Initialized && KindAt(slot) >= 0 && (SoldMask & (1 << slot)) == 0;
        /// <summary>
        /// The &amp;&amp; operator binds tighter than ||, so each slot is tested on its own.
        /// </summary>
        public bool Offers(CartKind kind) => Available(0) && First == (int)kind || Available(1) && Second == (int)kind;
        /// <summary>
        /// Marks every slot holding this kind as sold.
        /// </summary>
        public void Sell(CartKind kind) { for (int i = 0; i < 2; i++) if (KindAt(i) == (int)kind) SoldMask |= (byte)(1 << i); }
        public static CartPurchaseStock Draw(ulong seed, uint visit, IReadOnlyList<CartShopOffer> candidates)
        {
            // Duplicate kinds are removed and the rest sorted, so the order of the candidate list
            // never changes the draw.
            var ids = new List<int>(); foreach (var c in candidates) if (!ids.Contains(c.Kind)) ids.Add(c.Kind);
            ids.Sort(); var random = Pcg32.Derive(seed, visit, "maintenance.cart.purchase");
            var result = new CartPurchaseStock { Visit = visit, First = -1, Second = -1 };
            for (int slot = 0; slot < 2 && ids.Count > 0; slot++)
            {
                // Removing each pick draws without replacement. With only one candidate, Second
                // stays -1.
                int q = (int)random.Below((uint)ids.Count);
                if (slot == 0) result.First = ids[q]; else result.Second = ids[q];
                ids.RemoveAt(q);
            }
            return result;
        }
        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        { serializer.SerializeValue(ref Visit); serializer.SerializeValue(ref First); serializer.SerializeValue(ref Second); serializer.SerializeValue(ref SoldMask); }
        public bool Equals(CartPurchaseStock other) => Visit == other.Visit && First == other.First && Second == other.Second && SoldMask == other.SoldMask;
        public override bool Equals(object obj) => obj is CartPurchaseStock other && Equals(other);
        public override int GetHashCode() => System.HashCode.Combine(Visit, First, Second, SoldMask);
    }

    public sealed class CartPurchaseStockView : MonoBehaviour
    {
        private CartPurchaseStand[] stands; private CartRoster roster;
        private void Start() { Refresh(); }
        private void Update() { if (SimulationTime.Advancing) Refresh(); }
        public static void RefreshAll()
        {
            // Passes initialize false, so the roster's purchase stock is not restarted.
            foreach (var view in FindObjectsByType<CartPurchaseStockView>(FindObjectsSortMode.None))
                view.Refresh(initialize: false);
        }
        public void Refresh(bool initialize = true)
        {
            if (stands == null)
            {
                stands = System.Array.FindAll(FindObjectsByType<CartPurchaseStand>(FindObjectsSortMode.None),
                    s => s.gameObject.scene == gameObject.scene);
                // Sorts by z, then by x when z values are equal.
                System.Array.Sort(stands, (a, b) => a.transform.position.z == b.transform.position.z
                    ? a.transform.position.x.CompareTo(b.transform.position.x)
                    : a.transform.position.z.CompareTo(b.transform.position.z));
            }
            roster = GameManager.Instance != null ? GameManager.Instance.CartRoster :
                System.Array.Find(FindObjectsByType<CartRoster>(FindObjectsSortMode.None),
                    r => r.gameObject.scene == gameObject.scene);
            if (roster == null) return;
            if (initialize) roster.BeginPurchaseStock();
            var stock = roster.PurchaseStock;
            // The stock is current when its visit equals the completed segment count, floored at
            // 1, so a roster with 0 completed segments matches visit 1.
            bool current = (int)stock.Visit == System.Math.Max(1, roster.CompletedSegments);
            // Stands past index 1, and all stands when the stock is stale, get -1 and are marked
            // unavailable.
            for (int i = 0; i < stands.Length; i++)
                stands[i].ConfigureStock(current && i < 2 ? stock.KindAt(i) : -1,
                    current && i < 2 && stock.Available(i), expansionOffer: i == 0 && current && roster.ExpansionOffered);
        }
    }
}

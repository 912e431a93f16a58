/*
 * Every advancing frame, rewrites the label above an upgrade station from the station's state. The
 * label is blank when the station has no stock. When the station supplies a level summary, the
 * label is built from the station's own texts. Otherwise it shows the catalog name, the effect and
 * the next level's acorn cost, or a finished text at max level.
 */
using CallaDex.Core;
using TMPro;
using UnityEngine;

namespace CallaDex.Cart
{
    /// <summary>
    /// 진열대 업그레이드 카드의 머리 위 글씨. 부품이 무엇인지와 얻는 수치를 말하는 자리입니다.
    /// </summary>
    public sealed class CartUpgradeOfferView : MonoBehaviour
    {
        [SerializeField] private CartUpgradeStation station;
        [SerializeField] private TMP_Text label;

        private void Update()
        {
            if (!SimulationTime.Advancing) return;
            if (station == null || label == null || station.Manager == null) return;

            if (!station.HasStock) { label.text = ""; return; }

            if (!string.IsNullOrEmpty(station.LevelSummary))
            {
                string key = InputBindingText.Get("Player/Interact", null);
                string effect = station.IsExpansionOffer
                    ? station.LevelSummary
                    : station.LevelSummary + " · " + station.EffectSummary;
                label.text = $"<b>{station.PartName}</b>\n{effect}\n{key} {station.StockPrompt}";
                return;
            }

            CartUpgradeManager manager = station.Manager;
            if (!manager.Catalog.TryGet(station.UpgradeId, out CartUpgradeDefinition definition)) return;

            int level = manager.GetTotalLevel(station.UpgradeId);
            string interactKey = InputBindingText.Get("Player/Interact", null);
            string action = definition.TryGetUpgradeCost(level, out int cost)
                ? $"{interactKey} 부품 들기 · 부착 시 도토리 {cost}개"
                : "강화 완료";
            // While the part is carried, this line replaces the cost or finished text, even at max
            // level.
            if (station.IsBeingCarried) action = $"부품 운반 중 · {interactKey}로 반납";

            label.text = $"<b>{definition.DisplayName}</b>\n{station.EffectSummary}\n{action}";
        }
    }
}

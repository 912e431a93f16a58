/*
 * Holds the widgets of one costume shop row and the item that row stands for. Bind replaces every
 * serialized widget reference in one call, so a row built in code can be wired without the
 * inspector, and the getters hand the same widgets to whatever fills in the text, icon and button.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using CallaDex.Cosmetics;

namespace CallaDex.UI
{
    public class CostumeShopItemRow : MonoBehaviour
    {
        [SerializeField] private Image icon;
        [SerializeField] private TMP_Text nameLabel;
        [SerializeField] private TMP_Text priceLabel;
        [SerializeField] private Button actionButton;
        [SerializeField] private TMP_Text actionLabel;
        [SerializeField] private Image selectedFrame;

        public Image Icon => icon;
        public TMP_Text NameLabel => nameLabel;
        public TMP_Text PriceLabel => priceLabel;
        public Button ActionButton => actionButton;
        public TMP_Text ActionLabel => actionLabel;
        public Image SelectedFrame => selectedFrame;
        /// <summary>
        /// The item is stored as given; setting it does not update any of the widgets.
        /// </summary>
        public CosmeticItemDefinition Item { get; set; }

        public void Bind(
            Image iconImage,
            TMP_Text name,
            TMP_Text price,
            Button button,
            TMP_Text buttonLabel,
            Image frame)
        {
            icon = iconImage;
            nameLabel = name;
            priceLabel = price;
            actionButton = button;
            actionLabel = buttonLabel;
            selectedFrame = frame;
        }
    }
}

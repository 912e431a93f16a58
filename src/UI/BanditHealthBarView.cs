/*
 * Builds a small health bar out of code-created RectTransforms and refreshes it from a
 * BanditHealthDisplay. Create assembles a value label, a role label and a track holding a trail
 * bar under a fill bar, then leaves the root inactive. Draw sets the bar widths, the text and the
 * fill colour each time it is called. Both bars stretch over the track, so anchorMax.x alone sets
 * how much of it they cover.
 */
using CallaDex.Network.Proto;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CallaDex.UI
{
public sealed class BanditHealthBarView : MonoBehaviour
{
    private RectTransform fill, trail;
    private TMP_Text value, role;
    private RoundedGradientGraphic fillGraphic;

    public RectTransform Rect => (RectTransform)transform;

    public static BanditHealthBarView Create(Transform parent, ulong id)
    {
        var root = Part("Bandit health " + id, parent, Vector2.zero,
            new Vector2(114, 34));
        // Part left the anchors and pivot at top-left; they move to bottom-centre here, so the
        // zero anchoredPosition now refers to the bar's bottom middle.
        root.anchorMin = root.anchorMax = root.pivot = new Vector2(.5f, 0);
        var view = root.gameObject.AddComponent<BanditHealthBarView>();
        view.value = Label(root, "Value", "", Vector2.zero,
            new Vector2(114, 25),
            TextAlignmentOptions.Center);
        view.value.outlineColor = new Color32(30, 24, 20, 255);
        view.value.outlineWidth = .2f;
        view.role = Label(root, "Role", "", new Vector2(0, 21),
            new Vector2(200, 22), TextAlignmentOptions.Center);
        // Anchored and pivoted at the root's top centre, so the 200-wide role line is centred and
        // may be wider than the 114-wide root.
        view.role.rectTransform.anchorMin = view.role.rectTransform.anchorMax =
            view.role.rectTransform.pivot = new Vector2(.5f, 1);
        view.role.fontSize = 13;
        view.role.outlineColor = new Color32(30, 24, 20, 255);
        view.role.outlineWidth = .2f;
        var track = Part("Track", root, new Vector2(0, -27),
            new Vector2(114, 7));
        Surface(track, new Color32(104, 88, 72, 255));
        // The trail is added before the fill, so the fill draws over it and the trail shows only
        // where it reaches past the fill.
        view.trail = Bar("Damage trail", track, new Color32(216, 172, 88, 255));
        view.fill = Bar("Health fill", track, new Color32(164, 65, 58, 255));
        view.fillGraphic = view.fill.GetComponent<RoundedGradientGraphic>();
        // Stays hidden until a caller activates it; Draw never changes visibility.
        root.gameObject.SetActive(false);
        return view;
    }

    public void Draw(BanditHealthDisplay state, double now, string status = "")
    {
        // With zero offsets, anchorMax.x is the covered share of the track: 30 of 120 hp gives
        // 0.25, a quarter of the width.
        fill.anchorMax = new Vector2(state.Fraction, 1);
        trail.anchorMax = new Vector2(state.Trail(now), 1);
        // Ceiling rounding keeps a sliver of health from reading as zero: 12.3 of 40 shows
        // "13/40".
        value.text = $"{Mathf.CeilToInt(state.Hp)}/{Mathf.CeilToInt(state.MaxHp)}";
        var activity = state.Role == BanditRole.Legacy
            ? ""
            : EnemyRoleDisplay.Name(state.Role) + " · " + state.Activity;
        // Both parts present give "activity · status"; if only one is present it is shown alone;
        // if neither is, the text is empty.
        role.text = string.IsNullOrEmpty(status) ? activity
            : activity.Length > 0 ? activity + " · " + status : status;
        // The role colour replaces the red set in Create on every draw.
        fillGraphic.TopColor = fillGraphic.BottomColor = EnemyRoleDisplay.Color(state.Role);
    }

    private static RectTransform Bar(string name, Transform parent, Color color)
    {
        // Created with zero size; the next two lines stretch it to fill the parent.
        var rect = Part(name, parent, Vector2.zero, Vector2.zero);
        rect.anchorMin = Vector2.zero; rect.anchorMax = Vector2.one;
        rect.offsetMin = rect.offsetMax = Vector2.zero;
        Surface(rect, color);
        return rect;
    }

    private static void Surface(RectTransform rect, Color color)
    {
        var graphic = rect.gameObject.AddComponent<RoundedGradientGraphic>();
        graphic.TopColor = graphic.BottomColor = color;
        graphic.CornerRadius = 3.5f;
        // The bar does not intercept pointer raycasts.
        graphic.raycastTarget = false;
    }

    private static TMP_Text Label(Transform parent, string name, string text, Vector2 pos,
        Vector2 size, TextAlignmentOptions align)
    {
        var label = Part(name, parent, pos, size).gameObject.AddComponent<TextMeshProUGUI>();
        JourneyTypography.SingleLine(label, 15, FontWeight.Medium, false);
        label.color = JourneyTheme.Cream;
        label.text = text;
        label.alignment = align;
        // Tags in names or status text are shown literally, not interpreted.
        label.richText = false;
        return label;
    }

    private static RectTransform Part(string name, Transform parent, Vector2 position, Vector2 size)
    {
        var rect = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
        // Passing false keeps the local values set below instead of adjusting them to preserve the
        // world position.
        rect.SetParent(parent, false);
        rect.pivot = rect.anchorMin = rect.anchorMax = new Vector2(0, 1);
        rect.anchoredPosition = position; rect.sizeDelta = size;
        return rect;
    }
}
}

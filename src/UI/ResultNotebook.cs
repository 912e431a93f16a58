/*
 * Restyles a result screen by finding children by name under a "Backdrop" child of root. It insets
 * the backdrop, applies the notebook theme, and inks every text label, inactive ones included. It
 * then papers the two named panels and themes the Home and Quit buttons. Without a Backdrop
 * RectTransform nothing changes; any panel or button that is not found is skipped.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CallaDex.UI
{
    /// <summary>
    /// Applies the campaign notebook language to the result screen.
    /// </summary>
    public static class ResultNotebook
    {
        public static void Apply(Transform root)
        {
            if (!(root.Find("Backdrop") is RectTransform backdrop)) return;

            JourneyLayout.Inset(backdrop, 24f, 24f);
            JourneyTheme.Notebook(backdrop, false);
            // Labels are inked first, so button labels get their ink colour here and their font
            // settings later in the button loop.
            foreach (TMP_Text label in backdrop.GetComponentsInChildren<TMP_Text>(true))
            {
                label.color = JourneyTheme.Ink;
            }

            foreach (string panel in new[] { "Team highlight", "Records" })
            {
                if (backdrop.Find(panel) is RectTransform paper)
                {
                    JourneyTheme.Paper(paper, false);
                }
            }

            foreach (string buttonName in new[] { "Home", "Quit" })
            {
                Button button = backdrop.Find(buttonName)?.GetComponent<Button>();
                if (button == null) continue;

                // The final flag is true only for the Home button, which sets it apart from Quit.
                JourneyTheme.Button(button, JourneyTheme.Paper((RectTransform)button.transform, true), buttonName == "Home");
                TMP_Text label = button.GetComponentInChildren<TMP_Text>();
                if (label != null)
                {
                    JourneyTypography.SingleLine(label, 24f, FontWeight.Medium, false);
                }
            }
        }
    }
}

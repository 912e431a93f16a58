/*
 * Runs one persistent results overlay at the end of a run, in one of two layouts. Awake picks the
 * layout: a thank-you title only, or a row of player portraits that replaces the MVP card, records
 * and stats table once any seated player is found. The static current field links the instance to
 * the static calls. ShowBeforeSceneLoad creates the overlay with its exit buttons locked, SetReady
 * unlocks them, and Dismiss destroys it. The portrait stage object is moved out of the hierarchy
 * and survives scene loads, so OnDestroy destroys it separately.
 */
using System.Linq;
using CallaDex.Cosmetics;
using CallaDex.Core;
using CallaDex.Network;
using CallaDex.Network.Advance;
using CallaDex.Player;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static TMPro.TextAlignmentOptions;

namespace CallaDex.UI
{
    [DisallowMultipleComponent]
    public sealed class DemoCompletionScreen : MonoBehaviour
    {
        [SerializeField] private GameObject mvpCard;
        [SerializeField] private GameObject records;
        [SerializeField] private GameObject lineup;
        [SerializeField] private GameObject portraitStages;
        [SerializeField] private CosmeticPreviewRig[] portraits;
        [SerializeField] private Button[] exitButtons;
        /// <summary>
        /// The one live instance: Awake sets it, while Dismiss, OnDestroy and ResetStatic clear it,
        /// and each static method does nothing while it is null.
        /// </summary>
        private static DemoCompletionScreen current;

        public bool IsThankYouScreen { get; private set; }

        /// <summary>
        /// Clears the static at subsystem registration, before any scene loads, so a reference left
        /// over from an earlier play session cannot make a new instance treat itself as a
        /// duplicate.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetStatic() => current = null;

        private void Awake()
        {
            // A second copy switches itself off and returns, so the static methods keep acting on
            // the first one.
            if (current != null && current != this) { gameObject.SetActive(false); return; }
            current = this;
            GetComponent<Canvas>().sortingOrder = 1000;
            if (Application.isPlaying) DontDestroyOnLoad(gameObject);
            // The thank-you layout is used only in a demo build, outside endless and challenge
            // runs, and only when no forward distance has been recorded.
            IsThankYouScreen = DemoBuild.Enabled && !AdvanceLink.Session.Journey.IsEndless
                                && !AdvanceLink.Session.IsChallengeRun
                                && !RunResults.ForwardDistanceCm.HasValue;
            if (IsThankYouScreen) { ShowThankYou(); return; }
            if (Application.isPlaying)
            {
                // DontDestroyOnLoad only applies to root objects, so the stage is first detached
                // to the scene root; OnDestroy later destroys it because it no longer goes down
                // with this object.
                portraitStages.transform.SetParent(null, false);
                DontDestroyOnLoad(portraitStages);
            }
            // Keeps actors with a seat of 0 or more, sorts them by seat, keeps one actor per seat
            // and caps the count at the number of portraits; seats 2, 0 and 2 with four portraits
            // give the seat 0 actor and then one seat 2 actor.
            PlayerCosmetics[] people = FindObjectsByType<PlayerCosmetics>(FindObjectsSortMode.None)
                .Where(actor => SeatOf(actor) >= 0).OrderBy(SeatOf).GroupBy(SeatOf)
                .Select(group => group.First()).Take(portraits.Length).ToArray();
            // Any seated player selects the lineup layout, and an empty list selects the MVP card,
            // records and stats table.
            bool multipleSurvivors = people.Length > 0;
            mvpCard.SetActive(!multipleSurvivors);
            records.SetActive(!multipleSurvivors);
            GetComponent<RunStatsTableView>().enabled = !multipleSurvivors;
            lineup.SetActive(multipleSurvivors);
            portraitStages.SetActive(multipleSurvivors);
            for (int index = 0; index < portraits.Length; index++)
            {
                portraits[index].gameObject.SetActive(index < people.Length);
                if (index >= people.Length) continue;
                // Centres the row 380 units apart: three people give x of -380, 0 and 380, and two
                // give -190 and 190.
                portraits[index].GetComponent<RectTransform>().anchoredPosition
                    = new Vector2((index - (people.Length - 1) * .5f) * 380f, 0);
                portraits[index].UseResultPortrait(SeatOf(people[index]));
                portraits[index].Show(people[index]);
            }
        }

        /// <summary>
        /// 데모의 마지막 결과판은 기록 칸과 MVP 카드를 빼고 감사 문구 하나만 남긴다.
        /// </summary>
        private void ShowThankYou()
        {
            ResultNotebook.Apply(transform);
            GetComponent<RunStatsTableView>().enabled = false;
            mvpCard.SetActive(false);
            records.SetActive(false);
            lineup.SetActive(false);
            portraitStages.SetActive(false);
            foreach (string hidden in new[] { "Subtitle", "Team economy" })
            {
                // These two nodes may be absent from the hierarchy, so each lookup is null-checked
                // before hiding.
                Transform node = transform.Find("Backdrop/" + hidden);
                if (node != null) node.gameObject.SetActive(false);
            }
            TMP_Text title = transform.Find("Backdrop/Title").GetComponent<TMP_Text>();
            title.text = "Thanks For Playing!";
            title.alignment = Center;
            JourneyTypography.SingleLine(title, 80, FontWeight.Bold);
            RectTransform rect = title.rectTransform;
            // Stretches the title over 84% of the width and the band from 40% to 64% of the
            // height, with zero offsets so it fills exactly that anchor box.
            rect.anchorMin = new Vector2(0.08f, 0.4f); rect.anchorMax = new Vector2(0.92f, 0.64f);
            rect.offsetMin = rect.offsetMax = Vector2.zero;
        }

        /// <summary>
        /// Prefers the dedicated identity seat, then the seat of a spawned network player; -1 means
        /// neither applies, and the lineup query drops that actor.
        /// </summary>
        private static int SeatOf(PlayerCosmetics actor)
        {
            DedicatedPlayerIdentity identity = actor.GetComponent<DedicatedPlayerIdentity>();
            if (identity != null) return identity.Seat;
            NetworkPlayer networkPlayer = actor.GetComponent<NetworkPlayer>();
            return networkPlayer != null && networkPlayer.IsSpawned ? networkPlayer.Seat : -1;
        }

        /// <summary>
        /// Instantiate runs Awake, which sets current unless a copy already exists, so the second
        /// null check reports whether an overlay is now live; exit buttons start locked until
        /// SetReady(true).
        /// </summary>
        public static bool ShowBeforeSceneLoad(GameObject prefab)
        {
            if (prefab == null) return false;
            if (current == null) Instantiate(prefab);
            if (current == null) return false;
            SetReady(false);
            return true;
        }

        public static void SetReady(bool ready)
        {
            if (current == null) return;
            foreach (Button button in current.exitButtons)
                if (button != null) button.interactable = ready;
        }

        public static void Dismiss()
        {
            if (current == null) return;
            DemoCompletionScreen screen = current;
            // Clearing current before the deferred Destroy lets a new overlay be created at once,
            // and the static calls stop reaching the dying one.
            current = null;
            screen.gameObject.SetActive(false);
            Release(screen.gameObject);
        }

        private void OnDestroy()
        {
            if (current == this) current = null;
            // The stage has no parent only when Awake detached it; in the thank-you layout it
            // stays a child and is destroyed along with this object.
            if (portraitStages != null && portraitStages.transform.parent == null)
                Release(portraitStages);
        }

        /// <summary>
        /// Destroy is deferred and is meant for play mode, while edit mode needs DestroyImmediate.
        /// </summary>
        private static void Release(Object value)
        {
            if (Application.isPlaying) Destroy(value);
            else DestroyImmediate(value);
        }
    }
}

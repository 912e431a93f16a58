/*
 * Adds a mode button to an existing settings panel and provides a dismissible recovery notice. On
 * click, the button cycles the requested room mode, and every frame it refreshes its label and
 * interactability from RoomSession.Current. The notice builds its own overlay in Awake and shows
 * the journey recovery text from AdvanceLink.Session. It destroys itself when dismissed or when
 * that text becomes empty.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using CallaDex.Network;
using CallaDex.Network.Proto;
using CallaDex.Network.Advance;

namespace CallaDex.UI
{
    /// <summary>The mode switch beside the friendly-fire setting.</summary>
    public sealed class EndlessModeButton:MonoBehaviour
    {
        Button button;TMP_Text label;
        public static void Attach(Transform parent)
        {
            // Calling Attach again under the same parent hierarchy does nothing.
            if(parent.GetComponentInChildren<EndlessModeButton>()!=null)return;
            var go=new GameObject("GameMode",typeof(RectTransform),typeof(Image),typeof(Button),typeof(EndlessModeButton));
            go.transform.SetParent(parent,false);
            var rect=(RectTransform)go.transform;
            // Fractional anchors with zero offsets stretch the button exactly across that band of
            // the parent.
            rect.anchorMin=new Vector2(.65f,.71f);rect.anchorMax=new Vector2(.985f,.76f);rect.offsetMin=rect.offsetMax=Vector2.zero;
            go.GetComponent<Image>().color=new Color(.22f,.19f,.14f,.96f);
            var labelGo=new GameObject("Label",typeof(RectTransform),typeof(TextMeshProUGUI));
            labelGo.transform.SetParent(go.transform,false);
            var labelRect=(RectTransform)labelGo.transform;
            labelRect.anchorMin=Vector2.zero;labelRect.anchorMax=Vector2.one;labelRect.offsetMin=labelRect.offsetMax=Vector2.zero;
            var endless=go.GetComponent<EndlessModeButton>();
            endless.button=go.GetComponent<Button>();
            endless.label=labelGo.GetComponent<TMP_Text>();
            // The label copies the font of the first text found under the parent; if none is
            // found, it keeps the default font.
            var sample=parent.GetComponentInChildren<TMP_Text>();
            if(sample!=null)endless.label.font=sample.font;
            endless.label.fontSize=22;endless.label.alignment=TextAlignmentOptions.Center;
            // The mode can change only when the session allows friendly-fire changes; it cycles
            // campaign, endless, challenge, then back to campaign, and any other mode goes to
            // campaign.
            endless.button.onClick.AddListener(()=>{var session=RoomSession.Current;
                if(session!=null&&session.CanChangeFriendlyFire){var next=session.Mode==RunMode.Campaign?RunMode.Endless:
                    session.Mode==RunMode.Endless?RunMode.Challenge:RunMode.Campaign;session.RequestMode(next);}});
        }
        void Update()
        {
            if(button==null)return;var session=RoomSession.Current;button.interactable=session!=null&&session.CanChangeFriendlyFire;
            // Challenge is tested first; after that, the session's Endless flag, not Mode, picks
            // the endless label.
            label.text=session!=null&&session.Mode==RunMode.Challenge?"게임 모드: 도전 모드":
                session!=null&&session.Endless?"게임 모드: 무한 행차":"게임 모드: 캠페인";
        }
    }
    public sealed class EndlessRecoveryNotice:MonoBehaviour
    {
        TMP_Text label;
        public static void ShowIfNeeded()
        {
            if(string.IsNullOrEmpty(AdvanceLink.Session.Journey.Recovery))return;
            var existing=FindAnyObjectByType<EndlessRecoveryNotice>();
            // AddComponent runs Awake immediately, so label already exists when the text is
            // assigned below.
            if(existing==null)existing=new GameObject("EndlessRecoveryNotice",
                typeof(RectTransform)).AddComponent<EndlessRecoveryNotice>();
            // An existing notice is reused and simply takes the newer text.
            existing.label.text=AdvanceLink.Session.Journey.Recovery;
        }
        void Awake()
        {var canvas=gameObject.AddComponent<Canvas>();canvas.renderMode=RenderMode.ScreenSpaceOverlay;
            // Sort order 200 places this overlay above canvases with lower order, and the
            // raycaster added next lets its dismiss button receive clicks.
            canvas.sortingOrder=200;InGameHudView.ConfigureScale(gameObject.AddComponent<CanvasScaler>());
            gameObject.AddComponent<GraphicRaycaster>();
            var panel=MaintenanceDepartureView.MakeRect("Recovery",transform,new Vector2(.5f,0),
                new Vector2(0,100),new Vector2(940,106));MaintenancePaperStyle.Card(panel,true);
            label=MaintenanceDepartureView.MakeLabel("Reason",panel,new Vector2(0,.5f),
                new Vector2(28,0),new Vector2(760,90),24);label.color=JourneyTheme.Ink;
            var dismiss=MaintenanceDepartureView.MakeRect("Dismiss",panel,new Vector2(1,.5f),
                new Vector2(-24,0),new Vector2(104,48));var background=MaintenancePaperStyle.Card(dismiss,false);
            // The card background is made a raycast target so that clicks on it reach the button.
            background.raycastTarget=true;var button=dismiss.gameObject.AddComponent<Button>();
            button.targetGraphic=background;button.onClick.AddListener(()=>Destroy(gameObject));
            var text=MaintenanceDepartureView.MakeLabel("Label",dismiss,new Vector2(.5f,.5f),
                Vector2.zero,new Vector2(96,40),23);text.text="확인";
            text.alignment=TextAlignmentOptions.Center;text.color=JourneyTheme.Ink;
        }
        /// <summary>
        /// The notice removes itself once the recovery text is cleared elsewhere.
        /// </summary>
        void Update(){if(string.IsNullOrEmpty(AdvanceLink.Session.Journey.Recovery))Destroy(gameObject);}
    }
}

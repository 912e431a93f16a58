/*
 * Drives one player's row in the profile HUD: name, portrait, emoji, seat colour, microphone
 * state, rescue state and an optional health bar. Views come from serialized fields or from the
 * Bind methods. BindViews must run before SetMember, because it captures the portrait sprite that
 * stands in when no character face is given. SetLife, SetHealth and UpdateLayout share the flags
 * needsRescue, healthVisible and healthProtected, and UpdateLayout rebuilds the name position and
 * captions from whatever was last set. SetHealth reads needsRescue, so call SetLife first if the
 * bar should show the rescue state. The health bar is built on the first visible SetHealth call.
 */
using CallaDex.Network;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CallaDex.UI
{
    public sealed class PlayerProfileSlotView : MonoBehaviour
    {
  [SerializeField] private TMP_Text nickname;[SerializeField] private Image portrait;[SerializeField] private Image emoji;[SerializeField] private TMP_Text lifeLabel;[SerializeField] private Image seatMarker;[SerializeField] private TMP_Text microphoneLabel;
        private MicrophoneStatusGraphic microphoneIcon;
        /// <summary>
        /// healthRoot stays null until EnsureHealth builds the bar. defaultPortrait is the sprite
        /// restored when SetMember gets no face. hasCharacterPortrait chooses a white tint or
        /// AvatarColor.
        /// </summary>
        private RectTransform healthRoot;private RoundedGradientGraphic healthFill;private TMP_Text healthValue,healthCaption;private bool healthVisible;private Sprite defaultPortrait;private bool hasCharacterPortrait;
        /// <summary>
        /// needsRescue is written only by SetLife. healthProtected is reset to false at the start
        /// of every SetHealth call.
        /// </summary>
        private bool needsRescue;private bool healthProtected;
        private static readonly Color ProtectionColor=new Color32(39,116,151,255);
        private static readonly Color AvatarColor = new Color32(210, 210, 191, 255);
        private void Awake()
        {
            ApplyPaper();
        }
        /// <summary>
        /// Existing layers are found by name and reused, and null views are skipped. So this can
        /// run in Awake before views are bound and again once they are, without stacking duplicate
        /// layers.
        /// </summary>
        internal void ApplyPaper()
        {
            foreach(string name in new[]{"Background","BackgroundBorder","Shared paper"})
                if(transform.Find(name)?.GetComponent<Graphic>() is{} graphic) graphic.enabled=false;
            // Each layer is moved to index 0 in turn, so ProfileBacking ends up first, under
            // ProfilePaper, and both sit behind every other child. The backing is shifted 5 units
            // down.
            PaperLayer("ProfilePaper",Vector2.zero,Color.white).transform.SetAsFirstSibling();
            PaperLayer("ProfileBacking",new Vector2(0,-5),new Color32(28,77,80,255)).transform.SetAsFirstSibling();
            if(nickname!=null)nickname.color=JourneyTheme.Ink;
            if(lifeLabel!=null)lifeLabel.color=new Color32(190,102,73,255);
            if(microphoneLabel!=null)microphoneLabel.color=JourneyTheme.Ink;
        }
        private ShopPaperGraphic PaperLayer(string name,Vector2 offset,Color tint)
        {
            RectTransform rect=transform.Find(name)as RectTransform;
            // Creates the layer only when no child of that name exists.
            if(rect==null){rect=new GameObject(name,typeof(RectTransform)).GetComponent<RectTransform>();rect.SetParent(transform,false);}
            // Anchors at 0 and 1 with equal offsets keep the layer the size of the row, translated
            // by offset.
            rect.anchorMin=Vector2.zero;rect.anchorMax=Vector2.one;rect.offsetMin=rect.offsetMax=offset;
            if(!rect.TryGetComponent(out ShopPaperGraphic paper))paper=rect.gameObject.AddComponent<ShopPaperGraphic>();
            paper.color=tint;paper.raycastTarget=false;return paper;
        }
        public void BindMicrophoneLabel(TMP_Text value){microphoneLabel=value;}
        public void BindMicrophoneIcon(MicrophoneStatusGraphic value)
        {
            microphoneIcon=value;
        }
        // PROFILE MIC
        public void SetMicrophone(bool? enabled,bool speaking=false)
        {
            if(microphoneIcon!=null)
            {
                microphoneIcon.gameObject.SetActive(enabled.HasValue);
                microphoneIcon.SetMuted(!enabled.GetValueOrDefault());
                microphoneIcon.ConfigurePlainIcon(enabled.GetValueOrDefault()?new Color32(52,92,62,255):new Color32(120,123,108,255));
                microphoneIcon.SetSpeaking(enabled.GetValueOrDefault()&&speaking);
            }
            if(microphoneLabel==null)return;
            microphoneLabel.text=HudDisplayRules.Microphone(enabled,speaking);
            // This overrides the ink colour ApplyPaper gave the label.
            microphoneLabel.color=enabled.GetValueOrDefault()&&speaking?new Color32(30,110,50,255):HudPlate.Ink;
        }
        /// <summary>
        /// Portrait must be non-null, since its sprite is read at once and kept as the default
        /// portrait.
        /// </summary>
        public void BindViews(TMP_Text name,Image face,Image signal,TMP_Text life,Image marker)
        {
            nickname=name;portrait=face;emoji=signal;lifeLabel=life;seatMarker=marker;
            defaultPortrait=portrait.sprite;
            portrait.color=AvatarColor;
        }
        // PROFILE REFRESH
        public void SetPresent(bool present)
        {
            gameObject.SetActive(present);
            if(!present)
            {
                SetEmoji(null);
                SetLife(null);
                SetMicrophone(null);
                SetHealth(false);
            }
        }
        public void SetMember(string name,Sprite face,Color color)
        {
            nickname.richText=false;
            nickname.text=RoomChatRules.DisplayName(name);
            // Catches the default sprite when only serialized views were set. It runs only while
            // no character face is showing, so a face is never kept as the default.
            if(defaultPortrait==null&&!hasCharacterPortrait)
                defaultPortrait=portrait.sprite;
            hasCharacterPortrait=face!=null;
            portrait.sprite=hasCharacterPortrait?face:defaultPortrait;
            portrait.enabled=true;
            UpdatePortraitColor();
            seatMarker.color=color;
        }
        public void SetEmoji(Sprite sprite)
        {
            emoji.sprite=sprite;
            emoji.gameObject.SetActive(sprite!=null);
        }
        public void SetExecuted(bool executed) { SetLife(executed); }
        /// <summary>
        /// Both null and false clear the rescue state. UpdateLayout and the tint update at once,
        /// but an open health bar keeps its fill until SetHealth runs again.
        /// </summary>
        public void SetLife(bool? executed)
        {
            needsRescue=executed.GetValueOrDefault();
            lifeLabel.text=needsRescue?"도와줘!":"";
            UpdateLayout();
            UpdatePortraitColor();
        }
        private void UpdatePortraitColor()
        {
            // Rescue overrides everything with black. Otherwise a character face is left untinted
            // and the fallback sprite takes AvatarColor.
            portrait.color=needsRescue ? Color.black : hasCharacterPortrait ? Color.white : AvatarColor;
        }
        public void SetHealth(bool visible,float? hp=null,float maxHp=50f,bool isProtected=false)
        {
            healthVisible=visible;healthProtected=false;
            // Hiding keeps the built bar for later reuse and still reruns the layout, so the name
            // moves back.
            if(!visible){if(healthRoot!=null)healthRoot.gameObject.SetActive(false);UpdateLayout();return;}
            EnsureHealth();healthRoot.gameObject.SetActive(true);
            // Example with hp 12 and maxHp 50: the value is known, current is 12, ratio is 0.24. A
            // null, NaN or infinite hp, or maxHp of 0 or less, makes the value unknown with ratio
            // 0. During rescue current is forced to 0 and hp is ignored. hp 60 clamps to 50.
            // Protection needs a known value above zero and no rescue.
            bool known=maxHp>0&&(needsRescue||hp is{} reported&&!float.IsNaN(reported)&&!float.IsInfinity(reported));float current=needsRescue?0:known?Mathf.Clamp(hp!.Value,0,maxHp):0;healthProtected=known&&current>0&&!needsRescue&&isProtected;float ratio=known?current/maxHp:0;
            healthFill.rectTransform.anchorMax=new Vector2(ratio,1);healthFill.enabled=ratio>0;
            // Protection takes precedence. Otherwise a ratio of 0.25 or lower, such as 0.24, picks
            // the danger colour.
            healthFill.TopColor=healthFill.BottomColor=healthProtected?ProtectionColor:ratio<=.25f?JourneyTheme.Danger:new Color32(77,126,83,255);
            // Both numbers round up, so 12.2 of 50 shows as 13/50. An unknown value shows dashes.
            healthValue.text=known?Mathf.CeilToInt(current)+"/"+Mathf.CeilToInt(maxHp):"—/—";UpdateLayout();
        }
        private void UpdateLayout()
        {
            // healthCaption exists only after EnsureHealth, so it is checked separately below.
            if(nickname==null||lifeLabel==null)return;
            // The name sits at y -2 beside a health bar, at -7 above the rescue label, and at -20
            // when centred alone.
            nickname.rectTransform.anchoredPosition=new Vector2(88,healthVisible?-2:(needsRescue?-7:-20));
            // With a health bar open, the rescue text moves into the health caption and this label
            // is hidden.
            lifeLabel.gameObject.SetActive(needsRescue&&!healthVisible);
            if(healthCaption!=null){healthCaption.text=needsRescue?"도와줘!":healthProtected?"보호 중":"HP";healthCaption.color=needsRescue?JourneyTheme.Danger:healthProtected?ProtectionColor:JourneyTheme.Muted;}
        }
        // PROFILE HP
        private void EnsureHealth(){if(healthRoot!=null)return;healthRoot=HealthRect("Health",transform,new Vector2(88,-35),new Vector2(158,33));var track=HealthRect("Track",healthRoot,new Vector2(0,-25),new Vector2(158,8));var rail=track.gameObject.AddComponent<RoundedGradientGraphic>();rail.TopColor=rail.BottomColor=JourneyTheme.Rail;rail.CornerRadius=4;rail.raycastTarget=false;var fill=HealthRect("Fill",track,Vector2.zero,Vector2.zero);fill.anchorMin=Vector2.zero;fill.anchorMax=Vector2.one;fill.offsetMin=fill.offsetMax=Vector2.zero;healthFill=fill.gameObject.AddComponent<RoundedGradientGraphic>();healthFill.CornerRadius=4;healthFill.raycastTarget=false;healthCaption=HealthLabel("Caption",Vector2.zero,new Vector2(90,24),TextAlignmentOptions.MidlineLeft);healthValue=HealthLabel("Value",new Vector2(90,0),new Vector2(68,24),TextAlignmentOptions.MidlineRight);}
        /// <summary>
        /// Copies nickname's font, so nickname must already be bound.
        /// </summary>
        private TMP_Text HealthLabel(string name,Vector2 position,Vector2 size,TextAlignmentOptions alignment){var label=HealthRect(name,healthRoot,position,size).gameObject.AddComponent<TextMeshProUGUI>();JourneyTypography.SingleLine(label,15,FontWeight.Medium);label.font=nickname.font;label.color=JourneyTheme.Ink;label.alignment=alignment;label.richText=false;label.parseCtrlCharacters=false;return label;}
        /// <summary>
        /// Pivot and anchors sit at the parent's top-left, so position is an offset from that
        /// corner and a negative y moves down.
        /// </summary>
        private static RectTransform HealthRect(string name,Transform parent,Vector2 position,Vector2 size){var rect=new GameObject(name,typeof(RectTransform)).GetComponent<RectTransform>();rect.SetParent(parent,false);rect.pivot=rect.anchorMin=rect.anchorMax=new Vector2(0,1);rect.anchoredPosition=position;rect.sizeDelta=size;return rect;}
    }
}

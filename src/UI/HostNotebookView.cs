/*
 * Builds and runs a host-game notebook screen: a scrolling list with a new-game card and five save
 * cards, a play-mode menu that pops out beside the chosen card, a manage mode with rename and
 * delete for each save, and a name prompt. Build must run once before anything else, because it
 * creates every object the other methods touch, and it ends by calling RefreshSaves. Choosing a
 * card stores SelectedSaveSlot and opens the mode menu. LateUpdate and the scroll listener keep
 * the menu pinned to that card's row. A mode button then starts a load of that save, except in
 * Steam builds, and calls the caller's callback. The saves list and the busy, managing and
 * selectedRow fields are shared by all handlers, and busy blocks most of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CallaDex.Core;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
namespace CallaDex.UI{public sealed class HostNotebookView:MonoBehaviour{static readonly Color Ink=JourneyTheme.Ink,Muted=JourneyTheme.Muted;RectTransform paper,modeMenu,selectedRow;TMP_Text modeNotice;CanvasGroup inputGroup;bool busy,managing;readonly Button[] cards=new Button[6];readonly GameObject[] markers=new GameObject[6],saveActions=new GameObject[5];List<CampaignSaveData> saves=new();Button manageButton;GameObject manageCheck;ConfirmationDialog fullDialog,deleteDialog;GameObject nameDialog;TMP_InputField nameInput;TMP_Text nameError;Action<string> acceptName;
/// <summary>
/// SelectedSaveSlot is -1 for the new-game card and 0..4 for saves, so cards[SelectedSaveSlot+1]
/// always gives the matching card. IsModeMenuOpen stays false until Build has created modeMenu.
/// </summary>
public Button NewGameButton{get;private set;}public Button OnlineButton{get;private set;}public Button LanButton{get;private set;}public Button SteamButton{get;private set;}public int SelectedSaveSlot{get;private set;}=-1;public bool IsModeMenuOpen=>modeMenu!=null&&modeMenu.gameObject.activeSelf;
/// <summary>
/// The CanvasGroup added first is the one SetBusy toggles to block all input on this view. The
/// steam callback is used only in Steam builds.
/// </summary>
public void Build(UnityEngine.Events.UnityAction online,UnityEngine.Events.UnityAction lan,UnityEngine.Events.UnityAction close,UnityEngine.Events.UnityAction steam=null){inputGroup=gameObject.AddComponent<CanvasGroup>();JourneyUi.Surface((RectTransform)transform,new Color(.025f,.04f,.025f,.48f));paper=JourneyUi.Rect(transform,"Notebook",new(.5f,.5f),new(.5f,.5f));paper.sizeDelta=new(660,1000);JourneyTheme.NotebookTexture(JourneyUi.Rect(paper,"Paper and binding",Vector2.zero,Vector2.one),false);JourneyTheme.Crown(JourneyUi.Rect(paper,"Crown",new(.475f,.927f),new(.545f,.962f)));var title=Text(paper,"Title","HOST GAME",40,new(.2f,.858f),new(.83f,.922f),Ink);title.alignment=TextAlignmentOptions.Center;JourneyTypography.SingleLine(title,40,FontWeight.Bold,false);Rule(paper,"Header rule",new(.15f,.827f),new(.9f,.83f));var x=JourneyUi.Button(paper,"Close","×",new(.81f,.897f),new(.885f,.947f),close,false);x.targetGraphic.color=Color.clear;x.GetComponentInChildren<TMP_Text>().color=Muted;var xText=x.GetComponentInChildren<TMP_Text>();JourneyTypography.SingleLine(xText,30,FontWeight.Medium,false);JourneyLayout.Inset(xText.rectTransform,0,0);xText.overflowMode=TextOverflowModes.Overflow;
// Content height 1072 covers every row: the new-game card spans 0–168, the divider 176–224, and
// the last save 904–1056 (232+4·168, height 152), which leaves 16 pixels of padding. Card and
// marker index 0 belong to the new-game card, whose marker starts visible.
var viewport=JourneyUi.Rect(paper,"Viewport",new(.105f,.14f),new(.91f,.802f));viewport.gameObject.AddComponent<RectMask2D>();JourneyUi.Surface(viewport,Color.clear);var content=JourneyUi.Rect(viewport,"Content",new(0,1),new(1,1));content.pivot=new(.5f,1);content.sizeDelta=new(0,1072);content.anchoredPosition=Vector2.zero;var newRow=Row(content,"New game",0,168);var newCard=Texture(newRow,"Card","UI/HostNotebookCard",new(.06f,0),new(.97f,1));newCard.raycastTarget=true;newCard.color=new Color32(255,236,171,255);NewGameButton=newRow.gameObject.AddComponent<Button>();NewGameButton.targetGraphic=newCard;JourneyTheme.Button(NewGameButton,newCard);NewGameButton.onClick.AddListener(NewGame);cards[0]=NewGameButton;markers[0]=Text(newRow,"Selection","›",46,new(0,.24f),new(.055f,.82f),Ink).gameObject;
CardTitle(newRow,"NEW GAME","새로운 행차 시작",false);var badge=JourneyUi.Rect(newRow,"New badge",new(.835f,.59f),new(.896f,.78f));JourneyUi.Surface(badge,new Color32(111,132,110,255)).raycastTarget=false;Text(badge,"Plus","+",28,Vector2.zero,Vector2.one,new Color32(250,247,222,255)).alignment=TextAlignmentOptions.Center;
// The divider sits in the gap from 176 to 224 between the new-game card and the first save row.
var divider=Row(content,"Save data divider",176,48);Rule(divider,"Left",new(.065f,.5f),new(.35f,.53f));Rule(divider,"Right",new(.68f,.5f),new(.963f,.53f));var divLabel=Text(divider,"Label","SAVE DATA",18,new(.36f,0),new(.67f,1),Muted);divLabel.characterSpacing=0;divLabel.alignment=TextAlignmentOptions.Center;
// Save rows start at 232 and step by 168. The copied slot variable gives each lambda its own
// index. Clicks do nothing in manage mode or when the slot has no loaded save, so empty cards
// cannot open the menu.
for(var i=0;i<5;i++){var row=Row(content,"Empty save "+(i+1),232+i*168,152);var card=Texture(row,"Card","UI/HostNotebookCard",new(.06f,0),new(.97f,1));card.raycastTarget=true;var button=row.gameObject.AddComponent<Button>();button.targetGraphic=card;button.colors=NewGameButton.colors;var slot=i;button.onClick.AddListener(()=>{if(!managing&&slot<saves.Count)OpenModeMenu(slot);});cards[i+1]=button;markers[i+1]=Text(row,"Selection","›",46,new(0,.24f),new(.055f,.82f),Ink).gameObject;markers[i+1].SetActive(false);CardTitle(row,"SAVE "+(i+1).ToString("00"),"저장된 행차 없음",true);
// saveActions[i] stays built but hidden. RefreshSaves shows it only for occupied rows while
// managing, and the panel starts at x .68, just right of the narrowed titles.
var actions=JourneyUi.Rect(row,"Save actions",new(.68f,.1f),new(.945f,.9f));JourneyUi.Surface(actions,JourneyTheme.Cream).raycastTarget=false;SaveActionButton(actions,"Rename save","이름",new(.15f,.55f),new(.99f,.96f),()=>Rename(slot),false);SaveActionButton(actions,"Delete save","삭제",new(.15f,.04f),new(.99f,.45f),()=>Delete(slot),true);saveActions[i]=actions.gameObject;}
// With a BottomToTop scrollbar, a normalized position of 1 is the top of the list, so the view
// opens on the new-game card.
var rail=JourneyUi.Rect(paper,"Scroll rail",new(.935f,.147f),new(.944f,.8f));JourneyUi.Surface(rail,new Color32(183,180,157,150));var handle=JourneyUi.Rect(rail,"Handle",Vector2.zero,Vector2.one);var handleImage=JourneyUi.Surface(handle,new Color32(107,134,130,220));var scrollbar=rail.gameObject.AddComponent<Scrollbar>();scrollbar.handleRect=handle;scrollbar.targetGraphic=handleImage;scrollbar.direction=Scrollbar.Direction.BottomToTop;var scroll=viewport.gameObject.AddComponent<ScrollRect>();scroll.viewport=viewport;scroll.content=content;scroll.horizontal=false;scroll.vertical=true;scroll.movementType=ScrollRect.MovementType.Clamped;scroll.scrollSensitivity=35;scroll.verticalScrollbar=scrollbar;JourneyTheme.Scroll(scroll,scrollbar);scroll.verticalNormalizedPosition=1f;
Rule(paper,"Footer rule",new(.154f,.061f),new(.55f,.0625f));
// The manage button toggles manage mode. Its check mark, two cream strokes, is hidden until
// SetManaging(true).
manageButton=JourneyUi.Button(paper,"Manage saves","세이브 정리",new(.585f,.055f),new(.885f,.11f),()=>SetManaging(!managing),false);manageButton.targetGraphic.color=new Color32(248,240,218,255);var manageEdge=JourneyUi.Rect(manageButton.transform,"Ink edge",Vector2.zero,Vector2.one,new(-2,-2),new(2,2));manageEdge.SetAsFirstSibling();Graphic manageLine=manageEdge.gameObject.AddComponent<HostModePaperGraphic>();manageLine.color=new(Ink.r,Ink.g,Ink.b,.55f);manageLine.raycastTarget=false;JourneyTypography.SingleLine(manageButton.GetComponentInChildren<TMP_Text>(),24,FontWeight.Medium,false);var check=JourneyUi.Rect(manageButton.transform,"Check",new(.16f,.5f),new(.16f,.5f));check.sizeDelta=new(24,24);InkStroke(check,new(3,12),new(10,5),JourneyTheme.Cream);InkStroke(check,new(10,5),new(22,20),JourneyTheme.Cream);manageCheck=check.gameObject;manageCheck.SetActive(false);
// Height is 80, one row, only when no LAN callback is given outside a Steam build. Otherwise it is
// 168, which fits rows at top 0 and 88. A Steam build creates only SteamButton and never Online or
// LAN.
modeMenu=JourneyUi.Rect(paper,"Play mode",new(.5f,.5f),new(.5f,.5f));modeMenu.pivot=new(0,1);modeMenu.sizeDelta=new(384,lan==null&&!DemoBuild.IsSteam?80:168);if(DemoBuild.IsSteam)SteamButton=ModeButton("Steam","STEAM 친구와 플레이",true,0,steam);else{OnlineButton=ModeButton("Online","ONLINE으로 플레이",true,0,online);if(lan!=null)LanButton=ModeButton("LAN","LAN으로 플레이",false,88,lan);}
// The status text has negative vertical anchors, so it draws below the menu's buttons. Explicit
// up/down navigation is wired only when both Online and LAN exist; OpenModeMenu adds the left link
// back to the chosen card.
modeNotice=Text(modeMenu,"Status","",18,new(0,-.42f),new(1,-.04f),JourneyUi.Paper);modeNotice.textWrappingMode=TextWrappingModes.Normal;modeNotice.alignment=TextAlignmentOptions.Center;if(LanButton!=null){var towardLan=new Navigation{mode=Navigation.Mode.Explicit,selectOnDown=LanButton};var towardOnline=new Navigation{mode=Navigation.Mode.Explicit,selectOnUp=OnlineButton};OnlineButton.navigation=towardLan;LanButton.navigation=towardOnline;}modeMenu.gameObject.SetActive(false);
// The scroll listener re-pins the menu as content moves. The final RefreshSaves fills the cards
// from the store.
scroll.onValueChanged.AddListener(_=>PositionModeMenu());fullDialog=ConfirmationDialog.Create(transform,null,"세이브 정리",false);deleteDialog=ConfirmationDialog.Create(transform,null,"삭제",false);BuildNameDialog();RefreshSaves();}
/// <summary>
/// A mode click is ignored while busy. Steam builds skip all save handling. For a save slot the
/// index is checked against the current list before CampaignSaveSession.BeginLoad. For slot -1 no
/// load happens, because NewGame has already called BeginNew.
/// </summary>
UnityEngine. UI.Button ModeButton(string name,string caption,bool online,float top,UnityEngine.Events.UnityAction action){var row=Row(modeMenu,name,top,80);var paper=row.gameObject.AddComponent<HostModePaperGraphic>();var button=row.gameObject.AddComponent<Button>();button.targetGraphic=paper;JourneyTheme.Button(button,paper);var icon=JourneyUi.Rect(row,"Icon",new(.065f,.23f),new(.185f,.77f)).gameObject.AddComponent<HostModeIconGraphic>();icon.Online=online;icon.color=new Color32(89,108,95,255);icon.raycastTarget=false;var label=Text(row,"Label",caption,24,new(.25f,.14f),new(.88f,.86f),Ink);JourneyTypography.SingleLine(label,label.fontSize,FontWeight.Medium,false);Text(row,"Arrow","›",38,new(.91f,.12f),new(.985f,.9f),Ink);button.onClick.AddListener(()=>{if(busy)return;if(DemoBuild.IsSteam){action?.Invoke();return;}if(SelectedSaveSlot>=0){if(SelectedSaveSlot>=saves.Count)return;CampaignSaveSession.BeginLoad(saves[SelectedSaveSlot]);}action?.Invoke();});return button;}
/// <summary>
/// Slot -1 highlights the new-game card. The paper shifts 120 to the left to make room for the
/// menu. ForceUpdateCanvases runs before PositionModeMenu so the row's rect and transform are
/// current on the first placement.
/// </summary>
void OpenModeMenu(int slot){if(busy)return;SelectedSaveSlot=slot;selectedRow=(RectTransform)cards[slot+1].transform;for(var i=0;i<cards.Length;i++){markers[i].SetActive(i==slot+1);cards[i].targetGraphic.color=i==slot+1?new Color32(255,236,171,255):Color.white;}modeNotice.text="";if(LanButton!=null){var onlineNavigation=OnlineButton.navigation;var lanNavigation=LanButton.navigation;Selectable back=cards[slot+1];lanNavigation.selectOnLeft=back;onlineNavigation.selectOnLeft=back;OnlineButton.navigation=onlineNavigation;LanButton.navigation=lanNavigation;}paper.anchoredPosition=new(-120,0);modeMenu.gameObject.SetActive(true);Canvas.ForceUpdateCanvases();PositionModeMenu();FocusModeMenu();}
/// <summary>
/// Saves are reloaded before the full check so the count is current. When full, confirming the
/// dialog enters manage mode. On an accepted name, SetManaging(false) also resets SelectedSaveSlot
/// to -1, and OpenModeMenu(-1) then opens the menu on the new-game card.
/// </summary>
void NewGame(){if(busy)return;CloseModeMenu();RefreshSaves();if(CampaignSaveRules.IsFull(saves.Count)){fullDialog.Show("세이브 파일이 꽉 차서 새로운 행차를 진행할 수 없어요! 세이브파일을 정리하고 다시 시도해주세요",()=>SetManaging(true));return;}ShowName(CampaignSaveRules.NextDefaultName(saves.Select(save=>save.name)),name=>{CampaignSaveSession.BeginNew(name);SetManaging(false);OpenModeMenu(-1);});}
/// <summary>
/// Only the first five stored saves are shown. Cards are clickable only when occupied and not
/// managing. In manage mode, title and subtitle anchors shrink from .71 to .67 so the text clears
/// the action panel at .68.
/// </summary>
public void RefreshSaves(){saves=CampaignSaveStore.List().Take(5).ToList();for(var i=0;i<5;i++){var slot=i+1;var occupied=i<saves.Count;cards[slot].interactable=occupied&&!managing;var title=cards[slot].transform.Find("Title").GetComponent<TMP_Text>();title.text=occupied?saves[i].name:"SAVE "+(i+1).ToString("00");title.color=occupied?Ink:Muted;title.rectTransform.anchorMax=new(managing?.67f:.71f,.8f);var sub=cards[slot].transform.Find("Subtitle").GetComponent<TMP_Text>();sub.text=occupied?CampaignSaveRules.Subtitle(saves[i]):"저장된 행차 없음";sub.rectTransform.anchorMax=new(managing?.67f:.71f,.46f);saveActions[i].SetActive(occupied&&managing);}}
/// <summary>
/// Changing mode always closes the menu, clears the selection and hides every marker, including the
/// new-game one. ResetSelection restores that marker afterward.
/// </summary>
void SetManaging(bool value){CloseModeMenu();SelectedSaveSlot=-1;managing=value;var label=manageButton.GetComponentInChildren<TMP_Text>(true);label.text=value?"완료":"세이브 정리";label.color=value?JourneyTheme.Cream:Ink;manageButton.targetGraphic.color=value?Ink:new Color32(248,240,218,255);manageCheck.SetActive(value);RefreshSaves();for(var i=0;i<markers.Length;i++)markers[i].SetActive(false);}
/// <summary>
/// The save object is captured when the prompt opens, so a refresh during editing cannot change
/// which id is renamed. Setting nameError on failure keeps the dialog open, because the confirm
/// handler closes it only when the error is empty.
/// </summary>
void Rename(int index){var save=saves[index];ShowName(save.name,name=>{if(!CampaignSaveStore.Rename(save.id,name)){nameError.text="이름을 저장하지 못했습니다. 다시 시도해 주세요.";return;}RefreshSaves();});}
/// <summary>
/// The retry calls Delete(index) again, so it reads saves at that moment, which may hold a
/// different save if the list changed.
/// </summary>
void Delete(int index){var save=saves[index];deleteDialog.Show("‘"+save.name+"’ 세이브를 삭제할까요?",()=>{if(!CampaignSaveStore.Delete(save.id)){deleteDialog.Show("세이브를 삭제하지 못했습니다. 다시 시도해 주세요.",()=>Delete(index));return;}RefreshSaves();});}
/// <summary>
/// Confirm clears the error before calling acceptName, which lets the callback write an error to
/// keep the dialog open. The accepted name is passed trimmed, and IsValidName sees the raw text.
/// </summary>
void BuildNameDialog(){nameDialog=GameplayStatusUi.Overlay("Save name",transform);var panel=GameplayStatusUi.Panel("Panel",nameDialog.transform,new(700,360));GameplayStatusUi.Label("Title",panel,new(0,135),new(620,50),28).text="행차 이름";nameInput=JourneyUi.Input(panel,"Name input","1~20자로 입력해 주세요",new(.08f,.46f),new(.92f,.67f),20);JourneyTypography.ApplyWeight(nameInput.textComponent,FontWeight.Medium);JourneyTypography.ApplyWeight(nameInput.placeholder as TMP_Text,FontWeight.Medium);nameError=GameplayStatusUi.Label("Error",panel,new(0,-46),new(620,40),20);GameplayStatusUi.Button(panel,"확인",new(-150,-112),()=>{if(!CampaignSaveRules.IsValidName(nameInput.text)){nameError.text="이름은 1~20자로 입력해 주세요.";return;}nameError.text="";acceptName?.Invoke(nameInput.text.Trim());if(string.IsNullOrEmpty(nameError.text))CloseName();});GameplayStatusUi.Button(panel,"취소",new(150,-112),CloseName);nameDialog.SetActive(false);}
/// <summary>
/// The mode menu closes first so it is not left open behind the prompt. The overlay is moved to
/// last sibling so it draws above the notebook.
/// </summary>
void ShowName(string value,Action<string> accepted){CloseModeMenu();acceptName=accepted;nameInput.text=value;nameError.text="";nameDialog.SetActive(true);nameDialog.transform.SetAsLastSibling();EventSystem.current?.SetSelectedGameObject(nameInput.gameObject);nameInput.ActivateInputField();}
/// <summary>
/// Clearing acceptName means a later confirm cannot reuse a stale callback.
/// </summary>
void CloseName(){nameDialog.SetActive(false);acceptName=null;FocusModeMenu();}
/// <summary>
/// Closes only the topmost layer, in this order: name prompt, full dialog, delete dialog, manage
/// mode. It returns false when none was open so the caller can handle the request another way.
/// </summary>
public bool CloseSaveDialog(){if(nameDialog!=null&&nameDialog.activeSelf){CloseName();return true;}if(fullDialog!=null&&fullDialog.gameObject.activeSelf){fullDialog.Cancel();return true;}if(deleteDialog!=null&&deleteDialog.gameObject.activeSelf){deleteDialog.Cancel();return true;}if(managing){SetManaging(false);return true;}return false;}
/// <summary>
/// The selected row's top-right corner is converted into the paper's local space. The menu's
/// top-left pivot lands 20 left and 5 below that corner. Y is clamped to -210..305 so the menu
/// stays on the paper; for example, a corner at y 400 after scrolling places the menu at 305.
/// </summary>
void LateUpdate()=>PositionModeMenu();void PositionModeMenu(){if(!IsModeMenuOpen||selectedRow==null){return;}var right=paper.InverseTransformPoint(selectedRow.TransformPoint(new(selectedRow.rect.xMax,selectedRow.rect.yMax,0)));modeMenu.anchoredPosition=new(right.x-20,Mathf.Clamp(right.y-5,-210,305));}
/// <summary>
/// With the menu open, focus goes to SteamButton if it exists, else OnlineButton. Otherwise it goes
/// back to the selected card, which is cards[0] when the slot is -1.
/// </summary>
public void FocusModeMenu(){if(EventSystem.current!=null){var target=IsModeMenuOpen?SteamButton??OnlineButton:cards[SelectedSaveSlot+1];EventSystem.current.SetSelectedGameObject(target.gameObject);}}
/// <summary>
/// Refuses while busy and returns whether the menu was closed. It restores the paper to center,
/// undoing the shift made in OpenModeMenu.
/// </summary>
public bool CloseModeMenu(){if(busy||!IsModeMenuOpen)return false;modeMenu.gameObject.SetActive(false);paper.anchoredPosition=Vector2.zero;FocusModeMenu();return true;}
/// <summary>
/// A null inputGroup only means Build has not run, and the busy flag is still recorded.
/// </summary>
public void SetBusy(bool value){busy=value;if(inputGroup!=null)inputGroup.interactable=!value;}
/// <summary>
/// A null text clears the notice.
/// </summary>
public void SetStatus(string text){if(modeNotice!=null)modeNotice.text=text??"";}
/// <summary>
/// Order matters: SetManaging(false) hides all markers and clears the slot, and the loop that
/// follows re-highlights only the new-game card. The session is cleared so no pending new game or
/// load survives.
/// </summary>
public void ResetSelection(){CloseModeMenu();if(nameDialog!=null)nameDialog.SetActive(false);fullDialog?.Cancel();deleteDialog?.Cancel();SetManaging(false);CampaignSaveSession.Clear();SelectedSaveSlot=-1;for(var i=0;i<cards.Length;i++){markers[i].SetActive(i==0);cards[i].targetGraphic.color=i==0?new Color32(255,236,171,255):Color.white;}}
/// <summary>
/// Rows stretch across the parent's width and are anchored to its top; top is the distance down
/// from that edge, so y is -top.
/// </summary>
static RectTransform Row(Transform parent,string name,float top,float height){var row=JourneyUi.Rect(parent,name,new(0,1),new(1,1));row.pivot=new(.5f,1);row.sizeDelta=new(0,height);row.anchoredPosition=new(0,-top);return row;}
/// <summary>
/// The children are named "Title" and "Subtitle" because RefreshSaves finds them by those names,
/// and renaming them would break that lookup.
/// </summary>
static void CardTitle(Transform row,string title,string subtitle,bool empty){var heading=Text(row,"Title",title,32,new(.14f,.46f),new(.71f,.8f),empty?new Color32(91,103,88,255):Ink);JourneyTypography.SingleLine(heading,heading.fontSize,FontWeight.Medium,true);heading.characterSpacing=0;var detail=Text(row,"Subtitle",subtitle,18,new(.14f,.1f),new(.71f,.46f),Muted);detail.textWrappingMode=TextWrappingModes.Normal;}
/// <summary>
/// Both icons are drawn from strokes in a 24×24 box centered at x .21. The destructive one is the
/// trash-can shape in the danger color, the other a pencil in ink.
/// </summary>
static Button SaveActionButton(Transform parent,string name,string caption,Vector2 min,Vector2 max,UnityEngine.Events.UnityAction action,bool destructive=false){var row=JourneyUi.Rect(parent,name,min,max);var paper=JourneyTheme.Paper(row,true);var button=row.gameObject.AddComponent<Button>();JourneyTheme.Button(button,paper,false);var color=destructive?JourneyTheme.Danger:Ink;var label=Text(row,"Caption",caption,24,new(.39f,.08f),new(.94f,.92f),color);label.alignment=TextAlignmentOptions.Center;var icon=JourneyUi.Rect(row,"Icon",new(.21f,.5f),new(.21f,.5f));icon.sizeDelta=new(24,24);if(destructive){InkStroke(icon,new(3,18),new(21,18),color);InkStroke(icon,new(8,21),new(16,21),color);InkStroke(icon,new(5,16),new(7,3),color);InkStroke(icon,new(7,3),new(17,3),color);InkStroke(icon,new(17,3),new(19,16),color);InkStroke(icon,new(10,14),new(10,6),color);InkStroke(icon,new(14,14),new(14,6),color);}else{InkStroke(icon,new(4,3),new(5,9),color);InkStroke(icon,new(5,9),new(17,21),color);InkStroke(icon,new(17,21),new(22,16),color);InkStroke(icon,new(22,16),new(10,4),color);InkStroke(icon,new(10,4),new(4,3),color);InkStroke(icon,new(14,18),new(19,13),color);}button.onClick.AddListener(action);return button;}
/// <summary>
/// Each stroke is a 2-pixel-tall rect pivoted at its left middle, placed at from with zero anchors,
/// so points are measured from the parent's bottom-left. Its width is the length and it is rotated
/// by atan2. For example, (3,12)→(10,5) gives a length of about 9.9 at −45°.
/// </summary>
static void InkStroke(RectTransform parent,Vector2 from,Vector2 to,Color tint){var stroke=JourneyUi.Rect(parent,"Ink stroke",Vector2.zero,Vector2.zero);stroke.pivot=new(0,.5f);stroke.sizeDelta=new(Vector2.Distance(from,to),2);stroke.anchoredPosition=from;stroke.localRotation=Quaternion.Euler(0,0,Mathf.Atan2(to.y-from.y,to.x-from.x)*Mathf.Rad2Deg);JourneyUi.Surface(stroke,tint).raycastTarget=false;}
/// <summary>
/// Single glyphs named Plus, Arrow or Selection may overflow their small rects instead of being
/// clipped.
/// </summary>
static TMP_Text Text(Transform parent,string name,string value,float size,Vector2 min,Vector2 max,Color color){var text=JourneyUi.Label(parent,name,value,size,min,max,TextAlignmentOptions.MidlineLeft);text.color=color;JourneyTypography.SingleLine(text,size,text.fontWeight,false);if(name=="Plus"||name=="Arrow"||name=="Selection")text.overflowMode=TextOverflowModes.Overflow;return text;}
/// <summary>
/// Raycasts are off by default; the card callers turn them back on so the image can act as a button
/// target.
/// </summary>
static RawImage Texture(Transform parent,string name,string resource,Vector2 min,Vector2 max){var image=JourneyUi.Rect(parent,name,min,max).gameObject.AddComponent<RawImage>();image.texture=Resources.Load<Texture2D>(resource);image.raycastTarget=false;return image;}
static void Rule(Transform parent,string name,Vector2 min,Vector2 max)=>JourneyTheme.Divider(JourneyUi.Rect(parent,name,min,max));}}

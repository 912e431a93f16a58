/*
 * Builds a world-space status panel above a converter cart at runtime and refreshes it from a
 * FunctionalCartState on each Present call. Initialize must run first, because it creates the
 * canvas, labels and progress bar, and Present and FaceCamera return early until the panel exists.
 * Present gets its text from ConverterCartPresentation. It clears a stored rejection when the
 * cart's stock empties or its input type or upgrade state changes. A message from ShowRejection
 * shows for three unscaled seconds, and after that the saturation warning shows if output is full.
 * ConverterCartPresentation also supplies the static rejection and port-prompt texts used
 * elsewhere.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
namespace CallaDex.Cart {
/// <summary>
/// 변환 수레의 머리 위 상태 표시. 변환 방향, 입력·출력 수량, 진행 막대와 거부 안내를 보여 준다.
/// </summary>
[DisallowMultipleComponent] public sealed class ConverterCartHud : MonoBehaviour {
 static readonly Color Cream = new Color32(245,239,216,255), Gold = new Color32(237,188,91,255);
 RectTransform panel, fill, track; TMP_Text direction, counts, notice; CanvasGroup visibility;
 /// <summary>
 /// previous keeps the state from the last Present so transitions can be detected; rejectionUntil
 /// uses unscaled time, so the message still expires while Time.timeScale is zero.
 /// </summary>
 string rejection; float rejectionUntil; FunctionalCartState previous;
 public ConverterCartPresentation Current { get; private set; }
 public void Initialize(TMP_Text oldStatus) {
  // Repeated calls do nothing, so the panel's children are never created twice.
  if(panel!=null) return;
  // At a 0.0055 scale the 300×100 canvas is about 1.65 × 0.55 world units, placed 2.1 units above
  // the cart's origin.
  panel=Rect("ConverterStatus", transform, 0,0,300,100); panel.localPosition=new Vector3(0,2.1f,0); panel.localScale=Vector3.one*.0055f;
  panel.gameObject.AddComponent<Canvas>().renderMode=RenderMode.WorldSpace; visibility=panel.gameObject.AddComponent<CanvasGroup>(); visibility.blocksRaycasts=false; visibility.interactable=false;
  // The Resources font is tried first, then the old status label's font, otherwise the labels get
  // no font assigned.
  var font=Resources.Load<TMP_FontAsset>("JourneyKoreanMedium") ?? (oldStatus!=null?oldStatus.font:null);
  direction=Label("Direction",0,30,300,32,26,font); counts=Label("Counts",0,1,300,28,20,font);
  // Fill is a child of the track with its pivot 110 units left of the track's centre, which is the
  // track's left edge, so widening it grows the bar rightward from there.
  track=Bar("Track",panel,0,-20,220,3,new Color32(15,25,23,180)); fill=Bar("Fill",track,-110,0,220,3,Gold); fill.pivot=new Vector2(0,.5f);
  notice=Label("Notice",0,-43,360,26,16,font);
  // The old status label is switched off so only this panel describes the cart.
  if(oldStatus!=null) oldStatus.enabled=false;
 }
 /// <summary>
 /// A new rejection replaces any earlier one and restarts the three-second window.
 /// </summary>
 public void ShowRejection(string text){rejection=text;rejectionUntil=Time.unscaledTime+3;}
 public void Present(FunctionalCartState state,double now,int capacity,double seconds){
  if(panel==null) return;
  // A rejection is cleared when stock drops from above zero to zero (for example 2 to 0), when the
  // input type changes, or when the upgrade flag changes, since each of these can make the message
  // wrong.
  if((state.ConverterStock==0&&previous.ConverterStock>0) || state.InputType!=previous.InputType || state.Upgraded!=previous.Upgraded) rejection=null;
  previous=state; Current=new ConverterCartPresentation(state,now,capacity,seconds);
  direction.text=Current.Direction; counts.text=$"{state.Input}/{capacity}   →   {state.Output}/{capacity}";
  // The bar only shows while processing; at Progress 0.25 the fill is 220 × 0.25 = 55 units wide.
  track.gameObject.SetActive(state.Processing); fill.sizeDelta=new Vector2(220*Current.Progress,3);
  bool hasRejection=!string.IsNullOrEmpty(rejection)&&Time.unscaledTime<rejectionUntil;
  // An unexpired rejection takes priority over the "empty the output" warning, and the notice
  // object is hidden when neither applies.
  notice.text=hasRejection?rejection:Current.Saturated?"출력을 비워 주세요":""; notice.color=Gold; notice.gameObject.SetActive(hasRejection||Current.Saturated);
  FaceCamera(Camera.main);
 }
 public void FaceCamera(Camera camera){
  if(panel==null||camera==null)return;
  panel.rotation=camera.transform.rotation; float d=Vector3.Distance(camera.transform.position,transform.position);
  // Fully opaque up to 11 units away, fading linearly to invisible at 14; at 12.5 units alpha is
  // 0.5.
  visibility.alpha=Mathf.Clamp01((14-d)/3);
 }
 TMP_Text Label(string name,float x,float y,float w,float h,float size,TMP_FontAsset font){
  var text=Rect(name,panel,x,y,w,h).gameObject.AddComponent<TextMeshProUGUI>(); text.font=font;text.fontSize=size;text.color=Cream;text.alignment=TextAlignmentOptions.Center;text.outlineColor=new Color32(12,21,18,230);text.outlineWidth=.18f;text.textWrappingMode=TextWrappingModes.NoWrap;text.raycastTarget=false;return text;
 }
 static RectTransform Bar(string name,Transform parent,float x,float y,float w,float h,Color color){var rect=Rect(name,parent,x,y,w,h);Graphic g=rect.gameObject.AddComponent<Image>();g.color=color;g.raycastTarget=false;return rect;}
 /// <summary>
 /// worldPositionStays is false, so size and position are interpreted in the parent's local layout.
 /// </summary>
 static RectTransform Rect(string name,Transform parent,float x,float y,float w,float h){var rect=new GameObject(name,typeof(RectTransform)).GetComponent<RectTransform>();rect.SetParent(parent,false);rect.sizeDelta=new Vector2(w,h);rect.anchoredPosition=new Vector2(x,y);return rect;}
}
public readonly struct ConverterCartPresentation {
 public readonly string Direction,Level,Input,Processing,Output,Status,ProgressText;
 public readonly float Progress; public readonly bool Saturated;
 public ConverterCartPresentation(FunctionalCartState state,double now,int capacity,double seconds){
  // A stock of zero means no direction has been fixed yet, so both resources are offered as
  // possible inputs.
  bool unset=state.ConverterStock==0;
  Direction=unset?"돌 ↔ 모래":Name(state.InputType)+" → "+Name(state.OutputType);
  Level=$"{(state.Upgraded?"강화":"기본")} · {capacity}칸 · {seconds:0.#}초/개";
  Input=$"입력  {state.Input}/{capacity}"; Processing=$"처리 중  {(state.Processing?1:0)}개"; Output=$"출력  {state.Output}/{capacity}";
  // Progress is elapsed time over seconds, clamped to 0..1; with seconds 4 and StartedAt one
  // second before now it is 0.25. It stays 0 when idle, when seconds is not positive, or when now
  // is not finite.
  Saturated=state.Output>=capacity; Progress=state.Processing&&seconds>0&&double.IsFinite(now)?(float)Math.Clamp((now-state.StartedAt)/seconds,0,1):0;
  // With Progress 0.25 and seconds 4 the text reads 25% and ceil(4 × 0.75) = 3 seconds left; at 1
  // it reports waiting for output.
  ProgressText=state.Processing?Progress>=1?"완료 · 출력 대기":$"변환 중 {Progress*100:0}% · {Math.Ceiling(seconds*(1-Progress)):0}초":"변환 대기";
  Status=Saturated?"출력을 비워 주세요":unset?"첫 재료를 넣으면 방향이 정해집니다":"방향 변경은 입력·처리·출력을 모두 비운 뒤 가능";
 }
 /// <summary>
 /// Every type other than Stone is given the sand name.
 /// </summary>
 public static string Name(CallaDex.Core.ResourceType type)=>type==CallaDex.Core.ResourceType.Stone?"돌":"모래";
 /// <summary>
 /// Returns null when the held item can go in. Checks run in order: the held type must be stone or
 /// sand, it must match a fixed direction, and input must have room.
 /// </summary>
 public static string? InputRejection(FunctionalCartState state,CallaDex.Core.ResourceType? held,int capacity){
  if(held!=CallaDex.Core.ResourceType.Stone&&held!=CallaDex.Core.ResourceType.Sand) return"돌이나 모래를 들고 넣어 주세요";
  if(state.ConverterStock>0&&state.InputType!=held) return"방향 변경: 수레를 모두 비워 주세요";
  return state.Input>=capacity?"입력 칸이 가득 찼습니다":null;
 }
 public static string PortPrompt(FunctionalCartState state,int capacity,bool output){
  // The output port reports empty at zero or below; otherwise it names the output resource and its
  // count.
  if(output) return state.Output<=0?"출력 비어 있음":$"{Name(state.OutputType)} 꺼내기 · {state.Output}/{capacity}";
  // While no direction is set, the input prompt accepts either resource.
  string expected=state.ConverterStock==0?"돌·모래":Name(state.InputType); return state.Input<capacity?$"{expected} 넣기":"입력 칸이 가득 찼습니다";
 }
}
}

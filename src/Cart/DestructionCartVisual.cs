/*
 * Animates the destruction cart from its FunctionalCartState in each Update while simulation time
 * advances. It moves the needles and press, shows the bomb, blinks the lamp, toggles the upgrade
 * mark and writes the status text, then hands the same state to a DestructionCartHud, adding one
 * if missing. The static helpers derive progress, needle angle, blast size and texts from
 * DestructionCartRules.Current; DestructionCartHud reuses ChargeProgress.
 */
using System;
using TMPro;
using UnityEngine;
using CallaDex.Core;

namespace CallaDex.Cart {
/// <summary>
/// 파괴 수레의 충전·준비 표현. 두 바늘은 서로 반대 방향으로 돌고, 충전 중에는 프레스가 오르내리며,
/// 폭탄이 준비되면 램프가 깜박이고 폭탄 모델이 나타난다.
/// </summary>
[DisallowMultipleComponent] public sealed class DestructionCartVisual : MonoBehaviour {
 public const float NeedleSweep=270, PressStroke=.06f, PressRate=.6f;
 static readonly int EmissionColor=Shader.PropertyToID("_EmissionColor");
 static readonly Color LampOff=new(.02f,.10f,.03f), LampReady=new(.35f,2.6f,.55f);
 [SerializeField] FunctionalCart? cart; [SerializeField] Transform[] needles=new Transform[2]; [SerializeField] Transform? press;
 [SerializeField] Renderer? readyLamp; [SerializeField] GameObject? upgradeMark; [SerializeField] Transform? bombAnchor;
 [SerializeField] GameObject? placeholderBomb; [Tooltip("CART_18 의 폭탄 모델. 비우면 임시 폭탄을 쓴다.")] [SerializeField] GameObject? bombPrefab;
 [SerializeField] TextMeshPro? status; Vector3 pressRest; bool pressRestKnown; GameObject? bomb;
 MaterialPropertyBlock block; DestructionCartHud? hud;

 public static float ChargeProgress(FunctionalCartState state,double now){
  // A ready bomb counts as fully charged, and an idle cart as empty.
  if(state.Output>0)return 1;if(!state.Processing)return 0;
  double required=DestructionCartRules.Current.ChargeSeconds(state.Upgraded);
  // A required time of zero or less counts as already complete, so there is no division by zero.
  return required<=0?1:Mathf.Clamp01((float)((now-state.StartedAt)/required));
 }
 /// <summary>
 /// The needle reads -135° at 0, 0° at 0.5 and 135° at 1.
 /// </summary>
 public static float NeedleAngle(float progress)=>-135+NeedleSweep*Mathf.Clamp01(progress);
 /// <summary>
 /// A radius of 1 cell gives a 3×3 area; a radius of 2 gives 5×5.
 /// </summary>
 public static int BlastSide(bool upgraded)=>(int)DestructionCartRules.Current.RadiusCells(upgraded)*2+1;
 public static string StatusText(FunctionalCartState state,double now){
  int side=BlastSide(state.Upgraded);
  string prefix=$"범위 {side}×{side}";
  if(state.Output>0)return"폭탄 준비됨 · "+prefix;if(!state.Processing)return"파괴 수레 · "+prefix;
  double required=DestructionCartRules.Current.ChargeSeconds(state.Upgraded), remaining=Math.Max(0,required-(now-state.StartedAt));
  return $"폭탄 충전 {ChargeProgress(state,now)*100:0}% · {remaining:0}초 · {prefix}";
 }
 public static string PortPrompt(FunctionalCartState state,double now)=>state.Output>0?"폭탄 집기 · Q 투척 · 놓으면 3초 후 폭발":state.Processing?$"폭탄 충전 중 · {ChargeProgress(state,now)*100:0}%":"폭탄 충전 대기";
 void Awake(){if(cart==null)cart=GetComponent<FunctionalCart>();block=new MaterialPropertyBlock();UseBombModel();}
 void Update(){
  // 시뮬레이션 시간이 멈춘 동안에는 표시를 갱신하지 않는다.
  if(!SimulationTime.Advancing)return;
  if(cart==null)return;Present(cart.State,cart.Now);
 }
 void UseBombModel(){
  // The prefab is instantiated at most once, and only when both the prefab and an anchor exist;
  // otherwise the placeholder bomb stays in use.
  if(bombPrefab==null||bombAnchor==null||bomb!=null)return;
  bomb=Instantiate(bombPrefab,bombAnchor);bomb.name="Bomb";bomb.transform.localPosition=Vector3.zero;bomb.transform.localRotation=Quaternion.identity;bomb.transform.localScale=Vector3.one*.65f;
  bomb.SetActive(false);if(placeholderBomb!=null)placeholderBomb.SetActive(false);
 }
 public void Present(FunctionalCartState state,double now){
  UseBombModel();
  float angle=NeedleAngle(ChargeProgress(state,now));
  // Even-indexed needles get the angle and odd ones its negative, so a pair turns in mirror image.
  for(int i=0;i<needles.Length;i++) if(needles[i]!=null) needles[i].localRotation=Quaternion.Euler(i%2==0?angle:-angle,0,0);
  if(press!=null){
   // The rest position is recorded on the first Present so the stroke is always an offset from it
   // and never accumulates.
   if(!pressRestKnown){pressRest=press.localPosition;pressRestKnown=true;}
   // The sine is remapped to 0..1 and scaled to at most 0.06 units, at 0.6 cycles per second
   // (about 1.67 s per stroke). The press stops once the bomb is ready.
   float stroke=state.Processing&&state.Output==0?(Mathf.Sin((float)(now*PressRate*2*Math.PI))*.5f+.5f)*PressStroke:0;
   press.localPosition=pressRest-new Vector3(0,stroke,0);
  }
  bool ready=state.Output>0;
  var activeBomb=bomb!=null?bomb:placeholderBomb;
  if(activeBomb!=null&&activeBomb.activeSelf!=ready)activeBomb.SetActive(ready);
  // The lamp toggles every third of a second while ready: now 0.2 gives 0 (on), now 0.4 gives 1
  // (off). The property block changes emission on this renderer without creating a material
  // instance.
  if(readyLamp!=null){block??=new MaterialPropertyBlock();readyLamp.GetPropertyBlock(block);bool on=ready&&((int)(now*3)&1)==0;block.SetColor(EmissionColor,on?LampReady:LampOff);readyLamp.SetPropertyBlock(block);}
  if(upgradeMark!=null&&upgradeMark.activeSelf!=state.Upgraded)upgradeMark.SetActive(state.Upgraded);
  if(status!=null){status.text=StatusText(state,now);if(Camera.main!=null)status.transform.rotation=Camera.main.transform.rotation;}
  if(hud==null){hud=GetComponent<DestructionCartHud>();if(hud==null)hud=gameObject.AddComponent<DestructionCartHud>();}
  // The status label is passed as the HUD's old status, and the HUD disables it in favour of its
  // own timer display.
  hud.Present(state,now,status);
 }
}
}

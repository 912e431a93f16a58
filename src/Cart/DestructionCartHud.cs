/*
 * Drives a CartTimerDisplay that is added on the first Present, and hides it while the
 * StageManager reports Clear or Failed. Remaining returns "1/1" when a bomb is ready, "0/1" when
 * idle, and otherwise the charge time left rounded up to whole seconds.
 */
using System;
using TMPro;
using UnityEngine;
using CallaDex.Core;
using CallaDex.Stage;

namespace CallaDex.Cart {
/// <summary>
/// 파괴 수레의 머리 위 충전 타이머 표시. 승리·패배 상태에서는 숨긴다.
/// </summary>
public sealed class DestructionCartHud : MonoBehaviour {
 CartTimerDisplay display;
 StageManager? stage;
 public static string Remaining(FunctionalCartState state,double now){
  if(state.Output>0)return "1/1"; if(!state.Processing)return"0/1";
  double required=DestructionCartRules.Current.ChargeSeconds(state.Upgraded);
  // With a required time of 180 and 100.2 seconds elapsed, 79.8 remains and displays as 80.
  double remaining=Math.Clamp(required-(now-state.StartedAt),0,required);
  return $"{Math.Ceiling(remaining):0}초";
 }
 public void Present(FunctionalCartState state,double now,TMP_Text? oldStatus){
  if(display==null){display=gameObject.AddComponent<CartTimerDisplay>();display.Initialize(new Vector3(0,2.55f,0),oldStatus?.font);}
  if(oldStatus!=null)oldStatus.enabled=false;
  // The lookup only runs in play mode and stops once a manager is found; until then it repeats on
  // every call.
  if(Application.isPlaying&&stage==null)stage=UnityEngine.Object.FindAnyObjectByType<StageManager>();
  bool suppressed=stage!=null&&(stage.CurrentState==StageStateType.Clear||stage.CurrentState==StageStateType.Failed); // 승리/패배 동안 숨김
  display.SetVisible(!suppressed);
  if(suppressed) return;
  string label=state.Output>0?"수령 가능":state.Processing?"0/1":"대기";
  if(state.Upgraded) label+="  ↑";
  display.Present(Remaining(state,now),label,
   DestructionCartVisual.ChargeProgress(state,now),state.Processing,state.Output>0||state.Upgraded?CartTimerDisplay.Gold:CartTimerDisplay.Cream);
  display.FaceCamera(Camera.main,false);
 }
}
}

using UnityEngine;
namespace CallaDex.Cart
{public sealed partial class CartCraftingVisual{
/// <summary>
/// Poses the press for one frame. While processing, the paving stones gather from a loose spread
/// onto their places, the crosshead tamps three times (0.35, 0.55, 0.75 of the progress) with a
/// puff of dust, and the last 15% carries the finished piece to <paramref name="nextPosition"/>,
/// the top of the stored column. Each capacity step past 3 shows one rack extension with its drive;
/// the sign shows stored/capacity and the seconds per piece.
/// </summary>
public void Apply(bool processing,float progress,Vector3 nextPosition,int capacity,float duration,int stored){
progress=processing&&float.IsFinite(progress)?Mathf.Clamp01(progress):0;work.SetActive(processing);
float gather=Mathf.SmoothStep(0,1,Mathf.Clamp01(progress/.7f)),carry=Mathf.SmoothStep(0,1,Mathf.Clamp01((progress-.85f)/.15f));
work.transform.localPosition=Vector3.Lerp(Vector3.zero,nextPosition,carry);
for(int i=0;i<stones.Count;i++){Vector3 spread=new Vector3(rest[i].x*.6f,.15f+.05f*(i%3),rest[i].z*.6f);stones[i].localPosition=rest[i]+spread*(1-gather);}
float strike=Mathf.Max(Pulse(progress,.35f,.1f),Mathf.Max(Pulse(progress,.55f,.1f),Pulse(progress,.75f,.1f)));
float ramY=Mathf.Lerp(.5f,bounds.max.y+.04f,strike),guideY=guide.localPosition.y;ram.localPosition=new Vector3(0,ramY,0);
shaft.localPosition=new Vector3(0,(guideY+ramY)*.5f,0);shaft.localScale=new Vector3(1,Mathf.Max(.01f,guideY-ramY),1);
for(int i=0;i<dust.Length;i++){float a=i*Mathf.PI*2/dust.Length,r=bounds.extents.x*.5f+.25f*strike;dust[i].gameObject.SetActive(strike>.05f);dust[i].localPosition=new Vector3(Mathf.Cos(a)*r,bounds.max.y+.02f+.1f*strike*(i%2),Mathf.Sin(a)*r*.5f);dust[i].localScale=Vector3.one*(.025f*strike);}
for(int i=0;i<racks.Length;i++){bool extended=capacity>3+i;racks[i].gameObject.SetActive(extended);drives[i].gameObject.SetActive(extended);drives[i].localRotation=Quaternion.Euler((i==0?360f:-360f)*progress,0,0);}
stockLabel.text=$"{Mathf.Max(0,stored)}/{Mathf.Max(0,capacity)}\n{Mathf.Max(0f,duration):0.#}초";}}
}

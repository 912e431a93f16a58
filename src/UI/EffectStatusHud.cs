/*
 * Draws world-anchored status labels on a screen-space overlay: one for each other player or boss
 * that is slowed or stunned, and one for each resource node with a live instant-harvest popup.
 * Each LateUpdate follows the current advance link, re-subscribing to its envelopes when the link
 * changes, then calls Present. Present rebuilds the set of wanted labels, projects each through
 * the main camera and destroys labels no longer wanted. Harvest popups arrive through Receive and
 * expire on the same unscaled clock that Present is given. A change of run or attempt ID, a link
 * change or a single-mode scene load clears every label and popup.
 */
using System.Collections.Generic;
using CallaDex.Boss;
using CallaDex.Combat;
using CallaDex.Core;
using CallaDex.Network;
using CallaDex.Network.Proto;
using CallaDex.Network.Advance;
using CallaDex.Resource;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace CallaDex.UI
{
    [DefaultExecutionOrder(1210)]
    public sealed class EffectStatusHud : MonoBehaviour
    {
        /// <summary>
        /// Install checks this field, so a later scene load does not add a second HUD.
        /// </summary>
        static EffectStatusHud instance;
        /// <summary>
        /// Effect labels are keyed by combatant kind and ID and kept across frames until their
        /// subject stops qualifying.
        /// </summary>
        readonly Dictionary<(CombatantKind,ulong),TMP_Text> marks=new();
        readonly Dictionary<int,TMP_Text> harvestLabels=new();
        /// <summary>
        /// Present reuses these scratch collections every call, and stale lets marks be pruned
        /// without changing it while it is enumerated.
        /// </summary>
        readonly HashSet<(CombatantKind,ulong)> seen=new();
        readonly List<(CombatantKind,ulong)> stale=new();
        readonly InstantHarvestPopups harvests=new();
        /// <summary>
        /// Boundary stores the last run and attempt IDs here; both start at zero, which is also
        /// what a null session reads as.
        /// </summary>
        Canvas canvas; RectTransform surface; IAdvanceLink link; uint run; uint attempt;
        public int VisibleMarks{get;private set;} public int TrackedMarks=>marks.Count;
        public int VisibleHarvests{get;private set;} public InstantHarvestPopups Harvests=>harvests;
        /// <summary>
        /// Clearing the static at subsystem registration lets a play session started without a
        /// domain reload install the HUD again.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void ResetStatics(){instance=null;}
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        static void Install(){if(SystemInfo.graphicsDeviceType==UnityEngine.Rendering.GraphicsDeviceType.Null||instance!=null)return;
            var go=new GameObject("EffectStatusHud");DontDestroyOnLoad(go);go.AddComponent<EffectStatusHud>();}
        void Awake(){instance=this;EnsureCanvas();SceneManager.sceneLoaded+=SceneLoaded;}
        void OnDestroy(){if(link!=null)link.Received-=Receive;SceneManager.sceneLoaded-=SceneLoaded;if(instance==this)instance=null;}
        /// <summary>
        /// Only a single-mode load clears the labels; additive loads keep them.
        /// </summary>
        void SceneLoaded(Scene scene,LoadSceneMode mode){if(mode==LoadSceneMode.Single)Clear();}
        void EnsureCanvas()
        {
            if(canvas!=null)return;
            var go=new GameObject("Effect status canvas",
                typeof(RectTransform),typeof(Canvas),typeof(CanvasScaler));
            go.transform.SetParent(transform,false);canvas=go.GetComponent<Canvas>();
            surface=(RectTransform)go.transform;
            canvas.renderMode=RenderMode.ScreenSpaceOverlay;canvas.sortingOrder=19;
            InGameHudView.ConfigureScale(go.GetComponent<CanvasScaler>());
            // Raycast blocking is turned off so the labels never take input away from UI
            // underneath.
            var cg=go.AddComponent<CanvasGroup>();cg.blocksRaycasts=false;cg.interactable=false;
        }
        void LateUpdate()
        {
            // The old handler is removed before Clear, so no envelope from the old link can add a
            // popup after the reset.
            if(link!=AdvanceLink.Current){if(link!=null)link.Received-=Receive;Clear();link=AdvanceLink.Current;if(link!=null)link.Received+=Receive;}
            // The local player ID falls back to 0 without a link; server time drives remaining
            // effect time, and unscaled local time drives popup expiry.
            Present(link?.Session,link!=null?link.LocalPlayerId:0,Camera.main,CombatPlayers.ServerNow(),
                Time.unscaledTimeAsDouble);
        }
        void Receive(Envelope envelope)
        {
            // Boundary runs before the popup is stored, so an envelope from a new run first clears
            // the old run's labels instead of being wiped by the next Present.
            if(envelope?.InstantHarvest==null)return;Boundary(link?.Session);
            harvests.Receive(link?.Session,envelope.InstantHarvest,Time.unscaledTimeAsDouble);
        }
        /// <summary>
        /// Afterwards, VisibleMarks and VisibleHarvests count only the labels actually on screen
        /// for this call.
        /// </summary>
        public void Present(AdvanceSession session,ulong localPlayer,Camera camera,double serverNow,double now)
        {
            EnsureCanvas();Boundary(session);
            VisibleMarks=VisibleHarvests=0;
            // With no session or no active run, no key is seen, so every existing mark is removed
            // below.
            var effects=session!=null&&session.IsRunActive?session.MovementEffects:null;
            seen.Clear();
            if(effects!=null)foreach(var e in effects.Effects){
                var subject=e.Subject;
                if(e.Kind!=EffectKind.Slow&&e.Kind!=EffectKind.Stun||subject==null||
                    subject.Kind!=CombatantKind.Player&&subject.Kind!=CombatantKind.Boss)continue;
                if(subject.Kind==CombatantKind.Player&&subject.Id==localPlayer)continue;
                var key=(subject.Kind,subject.Id);
                // A subject can appear once per effect; the first entry that yields text builds
                // its whole label, because CombatEffectView.Read is given the subject rather than
                // the effect.
                if(seen.Contains(key))continue;
                // Bosses pass stun=false, so only their slow is written.
                var text=EffectStatusText.Combat(CombatEffectView.Read(effects,subject.Kind,subject.Id,serverNow),
                    subject.Kind!=CombatantKind.Boss);
                // Empty text leaves the key unseen, so any existing mark for it is deleted below.
                if(text.Length==0)continue;
                seen.Add(key);
                Show(Mark(key),text,Head(subject),camera);
            }
            stale.Clear();
            foreach(var pair in marks)if(!seen.Contains(pair.Key))stale.Add(pair.Key);
            foreach(var key in stale){Delete(marks[key].gameObject);marks.Remove(key);}
            // Expiry runs first, so a popup whose Until has been reached gets no label this frame.
            harvests.Expire(now);
            var liveHarvests=new HashSet<int>();
            foreach(var harvest in harvests.Active){
                liveHarvests.Add(harvest.NodeId);
                if(!harvestLabels.TryGetValue(harvest.NodeId,out var label))
                    harvestLabels[harvest.NodeId]=label=Label("Instant harvest "+harvest.NodeId,
                        new Color32(255,236,150,255));
                var node=NodeById(harvest.NodeId);
                // The label stands 2.2 units above the node; if no active node has that ID, it
                // gets no position and is hidden.
                Show(label,"즉시 채집!",node!=null?(Vector3?)(node.transform.position+Vector3.up*2.2f):null,
                    camera,true);
            }
            var expired=new List<int>();
            foreach(var pair in harvestLabels)if(!liveHarvests.Contains(pair.Key))expired.Add(pair.Key);
            foreach(var nodeId in expired){Delete(harvestLabels[nodeId].gameObject);
                harvestLabels.Remove(nodeId);}
        }
        void Show(TMP_Text label,string text,Vector3? world,Camera camera,bool harvest=false)
        {
            var visible=text.Length>0&&world.HasValue&&camera!=null;
            var point=visible?camera.WorldToScreenPoint(world.Value):Vector3.back;
            // A point behind the camera fails the near-plane test, and one off screen fails the
            // pixel-rectangle test.
            visible=visible&&point.z>camera.nearClipPlane&&camera.pixelRect.Contains(new Vector2(point.x,point.y));
            if(label.gameObject.activeSelf!=visible)label.gameObject.SetActive(visible);
            if(!visible)return;
            // A null camera is passed because the canvas is a screen-space overlay.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(surface,point,null,out var local);
            label.rectTransform.localPosition=new Vector3(local.x,local.y,0);
            // Text is written only when it changed, so an unchanged label is not rebuilt every
            // frame.
            if(label.text!=text)label.text=text;
            if(harvest)VisibleHarvests++;else VisibleMarks++;
        }
        static Vector3? Head(CombatantRef subject)
        {
            if(subject.Kind==CombatantKind.Player){
                var player=CombatPlayers.Find(subject.Id);
                return player==null?null:(Vector3?)(player.transform.position+Vector3.up*2.25f);
            }
            // For example, a body height of 4 puts a boss label 4.5 units above the boss origin;
            // an unknown ID returns null and hides the label.
            foreach(var boss in MammothEncounter.Active)
                if(boss!=null&&boss.InstanceId==subject.Id)return boss.transform.position+Vector3.up*(MammothRules.Current.BodyHeight+0.5f);
            return null;
        }
        static ResourceNode NodeById(int id)
        {
            foreach(var node in SceneObjects<ResourceNode>.Active)if(node!=null&&node.NodeId==id)return node;
            return null;
        }
        TMP_Text Mark((CombatantKind,ulong) key)
        {
            if(marks.TryGetValue(key,out var existing))return existing;
            return marks[key]=Label($"Effect {key.Item1} {key.Item2}",new Color32(214,236,255,255));
        }
        TMP_Text Label(string name,Color color)
        {
            var rect=new GameObject(name,typeof(RectTransform)).GetComponent<RectTransform>();
            rect.SetParent(surface,false);rect.anchorMin=rect.anchorMax=new Vector2(.5f,.5f);
            // Centre anchors with a bottom-centre pivot make localPosition the point where the
            // text's bottom edge rests, so the text grows upward from it.
            rect.pivot=new Vector2(.5f,0);rect.sizeDelta=new Vector2(240,26);
            var label=rect.gameObject.AddComponent<TextMeshProUGUI>();
            JourneyTypography.SingleLine(label,16,TMPro.FontWeight.Medium,false);
            label.alignment=TextAlignmentOptions.Bottom;label.richText=false;label.raycastTarget=false;
            label.color=color;label.outlineColor=new Color32(24,30,36,230);label.outlineWidth=.2f;
            // The label starts inactive, and Show turns it on only once it has a visible position.
            rect.gameObject.SetActive(false);
            return label;
        }
        void Boundary(AdvanceSession session)
        {
            var nextRun=session?.RunId??0;var nextAttempt=session?.AttemptId??0;
            // Any change in either ID clears all labels and popups before the new IDs are stored.
            if(nextRun==run&&nextAttempt==attempt)return;
            Clear();run=nextRun;attempt=nextAttempt;
        }
        public void Clear()
        {
            foreach(var label in marks.Values)Delete(label.gameObject);
            foreach(var label in harvestLabels.Values)Delete(label.gameObject);
            // Clearing also drops pending popups, so the next Present does not recreate the
            // harvest labels.
            marks.Clear();harvestLabels.Clear();harvests.Clear();VisibleMarks=VisibleHarvests=0;
        }
        static void Delete(GameObject value)
        {
            if(value==null)return;
            // Deactivating first hides the object at once, because Destroy takes effect only at
            // the end of the frame; DestroyImmediate covers edit mode, where Destroy cannot be
            // used.
            value.SetActive(false);
            if(Application.isPlaying)Destroy(value);else DestroyImmediate(value);
        }
    }
}

/*
 * Animates the tutorial objective label between steps and draws a torn-paper backdrop.
 * TutorialObjectiveTransition does nothing until Bind supplies its label. Present is then called
 * with the step's text and a time delta and drives a small state machine: a finished or skipped
 * step plays a completion sweep that fades the group out, then waits for the step number to
 * change, then fades the new text in. TutorialPaperGraphic builds a fan mesh with a slightly
 * uneven outline that samples a sub-rectangle of a notebook-paper texture.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CallaDex.Tutorial
{
    public sealed class TutorialObjectiveTransition : MonoBehaviour
    {
        public const float SweepSeconds = 0.6f;
        private const float RevealSeconds = 0.18f;
        /// <summary>
        /// -1 means no step has been shown or completed yet.
        /// </summary>
        private int displayedStep = -1;
        private int completedStep = -1;
        private TMP_Text label;
        private TMP_Text heading;
        private TutorialKeycapGraphic keys;
        private TutorialCompletionSweepGraphic sweep;
        private CanvasGroup group;
        private float elapsed;
        private Phase phase;
        private enum Phase { Ready, Sweep, Waiting, Reveal }
        public void Bind(TMP_Text text,TutorialKeycapGraphic keycaps,TMP_Text goalHeading=null) {
            label=text; keys=keycaps; heading=goalHeading; group=GetComponent<CanvasGroup>(); if(group==null)group=gameObject.AddComponent<CanvasGroup>();
            group.interactable=false; group.blocksRaycasts=false;
            // Layer 5 is Unity's built-in UI layer.
            var go=new GameObject("Completion sweep",typeof(RectTransform)); go.transform.SetParent(transform,false); go.layer=5;
            sweep=go.AddComponent<TutorialCompletionSweepGraphic>(); sweep.Bind(label); ResetPresentation();
        }
        public void Present(int step,string text,string template,bool satisfied,bool reset,float deltaTime,string headingText=null) {
            if(label==null)return; if(reset)ResetPresentation();
            if(phase==Phase.Sweep){
                elapsed+=Mathf.Max(0f,deltaTime); sweep.SetProgress(Mathf.Clamp01(elapsed/SweepSeconds));
                // The alpha holds at 1 until 0.44 s, then eases to 0 by 0.6 s, when the sweep ends
                // and the phase becomes Waiting.
                group.alpha=1f-Mathf.SmoothStep(0f,1f,Mathf.InverseLerp(.44f,SweepSeconds,elapsed)); if(elapsed<SweepSeconds)return;
                sweep.gameObject.SetActive(false); phase=Phase.Waiting;
            }
            if(displayedStep!=step){
                // A step that changes before it was completed still gets a sweep on its old text
                // first; the new text arrives on a later call.
                if(displayedStep>=0&&completedStep!=displayedStep&&!string.IsNullOrEmpty(label.text)){BeginSweep();return;}
                // The first step ever shown appears at once at full alpha. Later steps start
                // transparent and fade in.
                var first=displayedStep<0; displayedStep=step; Apply(text,template,headingText); phase=first?Phase.Ready:Phase.Reveal; elapsed=0; group.alpha=first?1f:0f;
            }
            // After a completion sweep, Waiting holds until the step number changes.
            if(phase==Phase.Waiting)return;
            Apply(text,template,headingText); if(satisfied&&completedStep!=step&&!string.IsNullOrEmpty(text)){BeginSweep();return;}
            if(phase==Phase.Reveal){elapsed+=Mathf.Max(0f,deltaTime);group.alpha=Mathf.SmoothStep(0f,1f,elapsed/RevealSeconds);if(elapsed>=RevealSeconds)phase=Phase.Ready;}
        }
        private void Apply(string text,string template,string headingText){
            label.enabled=!string.IsNullOrEmpty(text);
            if(heading!=null){heading.enabled=label.enabled&&!string.IsNullOrEmpty(headingText);heading.text=headingText??"";}
            // Returns early on unchanged text, so keycaps are rebuilt only when the text changes.
            if(label.text==(text??""))return; label.text=text??""; keys?.FromTemplate(template);
        }
        /// <summary>
        /// Forces the label mesh and keycap geometry up to date before the sweep shows, so it runs
        /// over the current text.
        /// </summary>
        private void BeginSweep(){ completedStep=displayedStep; phase=Phase.Sweep; elapsed=0; group.alpha=1f; label.ForceMeshUpdate();keys?.RefreshGeometry(); sweep.gameObject.SetActive(true); sweep.SetProgress(0f); }
        public void ResetPresentation(){ displayedStep=completedStep=-1;phase=Phase.Ready;elapsed=0;if(group!=null)group.alpha=1f;if(sweep!=null)sweep.gameObject.SetActive(false); }
        private void OnDisable(){ ResetPresentation(); }
    }

    [RequireComponent(typeof(CanvasRenderer))]
    public sealed class TutorialPaperGraphic : MaskableGraphic
    {
        private Texture paper;
        private Rect sampleRegion = new Rect(.3f,.42f,.35f,.1f);
        public Rect SampleRegion { get=>sampleRegion; set{sampleRegion=value;SetVerticesDirty();} }
        public override Texture mainTexture => paper!=null ? paper : Texture2D.whiteTexture;
        /// <summary>
        /// With no texture loaded, mainTexture falls back to white.
        /// </summary>
        protected override void OnEnable(){ paper=Resources.Load<Texture2D>("UI/HostNotebookPaper"); base.OnEnable(); }
        protected override void OnPopulateMesh(VertexHelper mesh)
        {
            mesh.Clear(); var r=rectTransform.rect;
            var points=new[]{new Vector2(3,2),new Vector2(r.width*.26f,0),new Vector2(r.width*.53f,2),new Vector2(r.width*.78f,0),new Vector2(r.width-2,2),new Vector2(r.width,r.height*.31f),new Vector2(r.width-1,r.height*.67f),new Vector2(r.width-3,r.height-1),new Vector2(r.width*.74f,r.height),new Vector2(r.width*.48f,r.height-2),new Vector2(r.width*.23f,r.height),new Vector2(1,r.height-2),new Vector2(0,r.height*.68f),new Vector2(2,r.height*.36f)};
            mesh.AddVert(r.center,color,sampleRegion.center);
            foreach(var p in points)mesh.AddVert(new Vector3(r.xMin+p.x,r.yMin+p.y),color,new Vector2(sampleRegion.x+(p.x/r.width)*sampleRegion.width,sampleRegion.y+(p.y/r.height)*sampleRegion.height));
            // Fans triangles from the centre vertex. Index 0 is the centre, and the last triangle
            // (0, 14, 1) closes the outline.
            for(int i=0;i<points.Length;i++)mesh.AddTriangle(0,i+1,((i+1)%points.Length)+1);
        }
    }
}

/*
 * Places a text prompt panel over a screen point, sizes it to its text, and keeps it inside the
 * camera's viewport below a top band. It also moves the panel above the screen centre when it
 * would cover the crosshair. BindViews supplies the panel and label, and a null config falls back
 * to built-in pixel defaults.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CallaDex.UI
{
    public sealed class WorldInteractionPromptWidget : MonoBehaviour
    {
        [SerializeField] private RectTransform panel;
        [SerializeField] private TMP_Text label;

        public void BindViews(RectTransform rect, TMP_Text text) { panel=rect; label=text; }
        /// <summary>
        /// Returns false when there is no panel, no parent canvas, or the point cannot be mapped
        /// into the root canvas.
        /// </summary>
        public bool PresentAtScreenPoint(Vector2 point, string text, Camera view, InteractionPromptConfig config)
        {
            if (panel==null) return false;
            // An overlay canvas must be converted with a null camera.
            Canvas canvas=panel.GetComponentInParent<Canvas>(); if(canvas==null) return false; var root=canvas.rootCanvas.transform as RectTransform; var camera=canvas.rootCanvas.renderMode==RenderMode.ScreenSpaceOverlay?null:canvas.rootCanvas.worldCamera;
            var offset=config!=null?config.screenOffset:new Vector2(0f,18f);
            Vector2 local; if(!RectTransformUtility.ScreenPointToLocalPointInRectangle(root,point+offset,camera,out local)) return false;
            float margin=config!=null?Mathf.Max(0f,config.viewportPadding):16f;
            float gap=config!=null?Mathf.Max(0f,config.crosshairClearance):32f;
            float hud=config!=null?Mathf.Max(0f,config.topClearance):136f;
            // Text width is capped at maxWidth, and the panel is sized to the text plus padding.
            if(label!=null){ label.text=text; label.enabled=true; float uiWidth=config!=null?Mathf.Max(0f,config.maxWidth):420f; var preferred=label.GetPreferredValues(text,uiWidth,0f); Resize(label.rectTransform,preferred); Resize(panel,preferred+(config!=null?config.textPadding:new Vector2(28f,16f))); }
            // Dividing by the root's lossy scale expresses the panel's half-size in root-canvas
            // units.
            var scale=new Vector2(Mathf.Abs(panel.lossyScale.x/root.lossyScale.x),Mathf.Abs(panel.lossyScale.y/root.lossyScale.y)); var half=Vector2.Scale(panel.rect.size,scale)*.5f;
            var viewport=root.rect;
            // 카메라가 준 rect 자체를 우선해 절대 화면이 아닌 분할 화면으로 말풍선이 넘쳐 가지 않게 한다.
            if(view!=null){ Vector2 viewMin, viewMax; RectTransformUtility.ScreenPointToLocalPointInRectangle(root,view.pixelRect.min,camera,out viewMin); RectTransformUtility.ScreenPointToLocalPointInRectangle(root,view.pixelRect.max,camera,out viewMax); viewport=Rect.MinMaxRect(Mathf.Max(viewport.xMin,viewMin.x),Mathf.Max(viewport.yMin,viewMin.y),Mathf.Min(viewport.xMax,viewMax.x),Mathf.Min(viewport.yMax,viewMax.y)); }
            viewport.yMax-=hud; local=Clamp(local,viewport,half,margin);
            Vector2 center = view != null ? view.pixelRect.center : new Vector2(Screen.width * .5f, Screen.height * .5f); Vector2 localCenter; RectTransformUtility.ScreenPointToLocalPointInRectangle(root,center,camera,out localCenter);
            // If the panel's box comes within the gap of the centre on both axes, it moves above
            // the centre. For example, with half.y 30, gap 32 and centre y 0, the new y is 62
            // before clamping.
            if(Mathf.Abs(local.x-localCenter.x)<half.x+gap && Mathf.Abs(local.y-localCenter.y)<half.y+gap) local=Clamp(new Vector2(local.x, localCenter.y + half.y + gap), viewport,half,margin);
            // Subtracting the rect centre accounts for the pivot, so the panel's visual centre
            // lands on the target point.
            panel.position=root.TransformPoint(local)-panel.TransformVector(panel.rect.center);
            return true;
        }

        private static void Resize(RectTransform rect, Vector2 size)
        {
            rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,size.x);
            rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,size.y);
        }
        private static Vector2 Clamp(Vector2 point, Rect viewport, Vector2 half, float padding) => new Vector2(ClampAxis(point.x,viewport.xMin+half.x+padding,viewport.xMax-half.x-padding),ClampAxis(point.y,viewport.yMin+half.y+padding,viewport.yMax-half.y-padding));
        /// <summary>
        /// When the panel plus padding is wider than the viewport, min exceeds max and the midpoint
        /// is used; min 100 and max 60 give 80.
        /// </summary>
        private static float ClampAxis(float value,float min,float max) => !(min<=max)?(min+max)*.5f:Mathf.Clamp(value,min,max);

        /// <summary>
        /// Only the label is disabled; the panel itself stays active.
        /// </summary>
        public void Hide() { if(label!=null) label.enabled=false; }
    }
}

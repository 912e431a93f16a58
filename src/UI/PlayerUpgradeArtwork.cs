/*
 * An Image that loads its icon by name from the UI/UpgradeIcons resources. Setting Kind uses the
 * enum member's name as the file name. A missing file logs an error and leaves the sprite null.
 */
using CallaDex.Network.Proto;
using UnityEngine;
using UnityEngine.UI;

namespace CallaDex.UI
{
    [RequireComponent(typeof(CanvasRenderer))]
    public sealed class PlayerUpgradeArtwork:Image
    {
        private TeamUpgradeKind kind;
        public TeamUpgradeKind Kind{get=>kind;set{kind=value;SetIcon(value.ToString());}}
        public void SetIcon(string name)
        {
            sprite=Resources.Load<Sprite>("UI/UpgradeIcons/"+name);
            preserveAspect=true;raycastTarget=false;color=UnityEngine.Color.white;
            if(sprite==null)Debug.LogError("Missing player upgrade icon: "+name,this);
        }
    }
}

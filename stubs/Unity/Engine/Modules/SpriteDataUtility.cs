// Stand-in for Unity's UnityEngine.Sprites.DataUtility: a sprite's rect in its texture's UV space.
namespace UnityEngine.Sprites
{
    public static class DataUtility
    {
        // (uMin, vMin, uMax, vMax) of the sprite's rect; a sprite without a texture covers the whole UV square.
        public static Vector4 GetOuterUV(Sprite sprite)
        {
            if (sprite == null || sprite.texture == null || sprite.texture.width <= 0 || sprite.texture.height <= 0)
                return new Vector4(0f, 0f, 1f, 1f);
            float w = sprite.texture.width, h = sprite.texture.height;
            Rect r = sprite.textureRect;
            return new Vector4(r.xMin / w, r.yMin / h, r.xMax / w, r.yMax / h);
        }
    }
}

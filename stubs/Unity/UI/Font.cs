// Stand-in for Unity's Font: a named font asset (OS fonts by name) with its size; no glyph rendering.
namespace UnityEngine
{
    public sealed class Font : Object
    {
        public Font() { }

        public Font(string name) { this.name = name; }

        public Material material { get; set; }
        public string[] fontNames { get; set; } = new string[0];
        public int fontSize { get; private set; }

        public static Font CreateDynamicFontFromOSFont(string fontname, int size)
            => new Font(fontname) { fontNames = new[] { fontname }, fontSize = size };

        public static Font CreateDynamicFontFromOSFont(string[] fontnames, int size)
            => new Font(fontnames != null && fontnames.Length > 0 ? fontnames[0] : string.Empty) { fontNames = fontnames ?? new string[0], fontSize = size };
    }
}

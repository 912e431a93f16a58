// Stand-in for TextMeshPro's enums and small types: alignment, styles, weights, wrapping and overflow modes, font asset data.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TMPro
{
    [Flags]
    public enum HorizontalAlignmentOptions { Left = 0x1, Center = 0x2, Right = 0x4, Justified = 0x8, Flush = 0x10, Geometry = 0x20 }

    [Flags]
    public enum VerticalAlignmentOptions { Top = 0x100, Middle = 0x200, Bottom = 0x400, Baseline = 0x800, Geometry = 0x1000, Capline = 0x2000 }

    /// <summary>
    /// Unlike TextMeshPro's enum, this one has no Flush or GeoAligned combinations, even though
    /// Flush and Geometry appear among the horizontal flags.
    /// </summary>
    public enum TextAlignmentOptions
    {
        TopLeft = HorizontalAlignmentOptions.Left | VerticalAlignmentOptions.Top,
        Top = HorizontalAlignmentOptions.Center | VerticalAlignmentOptions.Top,
        TopRight = HorizontalAlignmentOptions.Right | VerticalAlignmentOptions.Top,
        TopJustified = HorizontalAlignmentOptions.Justified | VerticalAlignmentOptions.Top,
        Left = HorizontalAlignmentOptions.Left | VerticalAlignmentOptions.Middle,
        Center = HorizontalAlignmentOptions.Center | VerticalAlignmentOptions.Middle,
        Right = HorizontalAlignmentOptions.Right | VerticalAlignmentOptions.Middle,
        Justified = HorizontalAlignmentOptions.Justified | VerticalAlignmentOptions.Middle,
        BottomLeft = HorizontalAlignmentOptions.Left | VerticalAlignmentOptions.Bottom,
        Bottom = HorizontalAlignmentOptions.Center | VerticalAlignmentOptions.Bottom,
        BottomRight = HorizontalAlignmentOptions.Right | VerticalAlignmentOptions.Bottom,
        BottomJustified = HorizontalAlignmentOptions.Justified | VerticalAlignmentOptions.Bottom,
        BaselineLeft = HorizontalAlignmentOptions.Left | VerticalAlignmentOptions.Baseline,
        Baseline = HorizontalAlignmentOptions.Center | VerticalAlignmentOptions.Baseline,
        BaselineRight = HorizontalAlignmentOptions.Right | VerticalAlignmentOptions.Baseline,
        MidlineLeft = HorizontalAlignmentOptions.Left | VerticalAlignmentOptions.Geometry,
        Midline = HorizontalAlignmentOptions.Center | VerticalAlignmentOptions.Geometry,
        MidlineRight = HorizontalAlignmentOptions.Right | VerticalAlignmentOptions.Geometry,
        MidlineJustified = HorizontalAlignmentOptions.Justified | VerticalAlignmentOptions.Geometry,
        CaplineLeft = HorizontalAlignmentOptions.Left | VerticalAlignmentOptions.Capline,
        Capline = HorizontalAlignmentOptions.Center | VerticalAlignmentOptions.Capline,
        CaplineRight = HorizontalAlignmentOptions.Right | VerticalAlignmentOptions.Capline,
        Converted = 0xFFFF
    }

    [Flags]
    public enum FontStyles
    {
        Normal = 0x0, Bold = 0x1, Italic = 0x2, Underline = 0x4, LowerCase = 0x8, UpperCase = 0x10, SmallCaps = 0x20,
        Strikethrough = 0x40, Superscript = 0x80, Subscript = 0x100, Highlight = 0x200
    }

    public enum FontWeight { Thin = 100, ExtraLight = 200, Light = 300, Regular = 400, Medium = 500, SemiBold = 600, Bold = 700, Heavy = 800, Black = 900 }

    public enum TextWrappingModes { NoWrap = 0, Normal = 1, PreserveWhitespace = 2, PreserveWhitespaceNoWrap = 3 }

    public enum TextOverflowModes { Overflow = 0, Ellipsis = 1, Masking = 2, Truncate = 3, ScrollRect = 4, Page = 5, Linked = 6 }

    public interface ITextPreprocessor
    {
        string PreprocessText(string text);
    }

    public struct Extents
    {
        public Vector2 min;
        public Vector2 max;

        public Extents(Vector2 min, Vector2 max) { this.min = min; this.max = max; }
    }

    public struct TMP_CharacterInfo
    {
        public char character;
        public int index;
        public int stringLength;
        public bool isVisible;
        public int lineNumber;
        public int pageNumber;
        public int vertexIndex;
        public int materialReferenceIndex;
        public float origin;
        public float xAdvance;
        public float ascender;
        public float baseLine;
        public float descender;
        public float pointSize;
        public float scale;
        public Color32 color;
        public FontStyles style;
        public Vector3 bottomLeft;
        public Vector3 topLeft;
        public Vector3 topRight;
        public Vector3 bottomRight;
        public TMP_FontAsset fontAsset;
    }

    public struct TMP_LineInfo
    {
        public int characterCount;
        public int visibleCharacterCount;
        public int spaceCount;
        public int wordCount;
        public int firstCharacterIndex;
        public int firstVisibleCharacterIndex;
        public int lastCharacterIndex;
        public int lastVisibleCharacterIndex;
        public float length;
        public float lineHeight;
        public float ascender;
        public float baseline;
        public float descender;
        public float maxAdvance;
        public float width;
        public float marginLeft;
        public float marginRight;
        public TextAlignmentOptions alignment;
        public Extents lineExtents;
    }

    public struct TMP_MeshInfo
    {
        public Mesh mesh;
        public int vertexCount;
        public Vector3[] vertices;
        public Vector4[] uvs0;
        public Vector2[] uvs2;
        public Color32[] colors32;
        public int[] triangles;
        public Material material;
    }

    public class TMP_TextInfo
    {
        public TMP_Text textComponent;
        public int characterCount;
        public int spaceCount;
        public int wordCount;
        public int lineCount;
        public int pageCount;
        public int materialCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[8];
        /// <summary>
        /// Unlike TextMeshPro's TMP_TextInfo, this stub carries no word, link or page arrays, so
        /// wordCount is kept without per-word entries.
        /// </summary>
        public TMP_LineInfo[] lineInfo = new TMP_LineInfo[2];
        public TMP_MeshInfo[] meshInfo = new TMP_MeshInfo[1];

        public TMP_TextInfo() { }

        public TMP_TextInfo(TMP_Text textComponent) { this.textComponent = textComponent; }
    }

    [Serializable]
    public struct FaceInfo
    {
        public string familyName;
        public string styleName;
        public int pointSize;
        public float scale;
        public float lineHeight;
        public float ascentLine;
        public float capLine;
        public float meanLine;
        public float baseline;
        public float descentLine;
        public float underlineOffset;
        public float underlineThickness;
    }

    [Serializable]
    public struct GlyphMetrics
    {
        public float width;
        public float height;
        public float horizontalBearingX;
        public float horizontalBearingY;
        public float horizontalAdvance;
    }

    [Serializable]
    public class Glyph
    {
        public uint index;
        public GlyphMetrics metrics;
        public float scale = 1f;
    }

    [Serializable]
    public class TMP_Character
    {
        public uint unicode;
        public Glyph glyph;
        public uint glyphIndex;
        public float scale = 1f;
    }

    public abstract class TMP_Asset : ScriptableObject
    {
        public int hashCode;
        public Material material;
        public int materialHashCode;
    }

    /// <summary>A font asset: its face metrics and glyph table when the data file gives them.</summary>
    public class TMP_FontAsset : TMP_Asset
    {
        /// <summary>
        /// A new asset here starts with these fixed face metrics and an empty character table,
        /// whereas a TextMeshPro font asset gets its metrics and glyphs from its source font when
        /// it is generated.
        /// </summary>
        [SerializeField] private FaceInfo m_FaceInfo = new FaceInfo { pointSize = 90, scale = 1f, lineHeight = 108f, ascentLine = 86f, capLine = 64f, meanLine = 47f, baseline = 0f, descentLine = -22f };
        [SerializeField] private List<TMP_Character> m_CharacterTable = new List<TMP_Character>();
        [NonSerialized] private Dictionary<uint, TMP_Character> lookup;

        public Font sourceFontFile;
        public List<TMP_FontAsset> fallbackFontAssetTable = new List<TMP_FontAsset>();
        public bool isMultiAtlasTexturesEnabled;

        public FaceInfo faceInfo { get => m_FaceInfo; set => m_FaceInfo = value; }

        public Dictionary<uint, TMP_Character> characterLookupTable
        {
            get
            {
                if (lookup == null || lookup.Count != m_CharacterTable.Count)
                {
                    lookup = new Dictionary<uint, TMP_Character>();
                    foreach (var character in m_CharacterTable) if (character != null) lookup[character.unicode] = character;
                }
                return lookup;
            }
        }
    }

    /// <summary>Project settings of TextMeshPro; the default font is a blank asset named after the package's.</summary>
    public class TMP_Settings : ScriptableObject
    {
        private static TMP_FontAsset defaultFont;

        public static TMP_FontAsset defaultFontAsset
        {
            get
            {
                // TextMeshPro reads this font from its TMP Settings asset; this stub instead tries
                // a Resources path and, if that finds nothing, makes its own asset.
                if (defaultFont == null)
                {
                    defaultFont = Resources.Load<TMP_FontAsset>("Fonts & Materials/LiberationSans SDF");
                    if (defaultFont == null)
                    {
                        defaultFont = CreateInstance<TMP_FontAsset>();
                        defaultFont.name = "LiberationSans SDF";
                    }
                }
                return defaultFont;
            }
            set => defaultFont = value;
        }
    }

    /// <summary>The renderer-side submesh of a 3D text (extra materials); carries nothing here.</summary>
    public class TMP_SubMesh : MonoBehaviour
    {
    }
}

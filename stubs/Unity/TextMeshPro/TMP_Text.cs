// Stand-in for TextMeshPro's TMP_Text, TextMeshProUGUI and TextMeshPro: text state and a plain layout (tags, wrapping, alignment) filling textInfo.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = string.Empty;
        [SerializeField] protected TMP_FontAsset m_fontAsset;
        [SerializeField] protected Material m_sharedMaterial;
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected float m_fontSizeMin = 18f;
        [SerializeField] protected float m_fontSizeMax = 72f;
        [SerializeField] protected bool m_enableAutoSizing;
        [SerializeField] protected FontStyles m_fontStyle = FontStyles.Normal;
        [SerializeField] protected FontWeight m_fontWeight = FontWeight.Regular;
        [SerializeField] protected TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;
        [SerializeField] protected TextWrappingModes m_TextWrappingMode = TextWrappingModes.Normal;
        [SerializeField] protected TextOverflowModes m_overflowMode = TextOverflowModes.Overflow;
        [SerializeField] protected bool m_isRichText = true;
        [SerializeField] protected bool m_parseCtrlCharacters = true;
        [SerializeField] protected Vector4 m_margin;
        [SerializeField] protected float m_characterSpacing;
        [SerializeField] protected float m_wordSpacing;
        [SerializeField] protected float m_lineSpacing;
        [SerializeField] protected float m_paragraphSpacing;
        [SerializeField] protected int m_maxVisibleCharacters = 99999;
        /// <summary>
        /// Stored but never read in this stub, whereas TextMeshPro stops showing lines past this
        /// count.
        /// </summary>
        [SerializeField] protected int m_maxVisibleLines = 99999;
        [SerializeField] protected float m_outlineWidth;
        [SerializeField] protected Color32 m_outlineColor = new Color32(0, 0, 0, 255);
        [SerializeField] protected Color32 m_faceColor = new Color32(255, 255, 255, 255);
        /// <summary>
        /// Never read in this stub, whereas TextMeshPro lays such text out right to left.
        /// </summary>
        [SerializeField] protected bool m_isRightToLeft;
        [NonSerialized] private TMP_TextInfo info;
        [NonSerialized] private bool layoutDirty = true;
        [NonSerialized] private Material instanceMaterial;
        [NonSerialized] private ITextPreprocessor preprocessor;

        public event Action<TMP_TextInfo> OnPreRenderText;

        public virtual string text
        {
            get => m_text;
            set { value ??= string.Empty; if (m_text == value) return; m_text = value; Dirty(); }
        }

        public TMP_FontAsset font { get => m_fontAsset; set { if (m_fontAsset == value) return; m_fontAsset = value; Dirty(); SetMaterialDirty(); } }
        public virtual Material fontSharedMaterial
        {
            get => m_sharedMaterial != null ? m_sharedMaterial : m_fontAsset != null ? m_fontAsset.material : null;
            set { m_sharedMaterial = value; instanceMaterial = null; SetMaterialDirty(); }
        }

        /// <summary>An instance of the shared material owned by this text.</summary>
        public virtual Material fontMaterial
        {
            get
            {
                if (instanceMaterial == null)
                {
                    var source = fontSharedMaterial;
                    instanceMaterial = source != null ? new Material(source) : new Material(Shader.Find("TextMeshPro/Distance Field"));
                    m_sharedMaterial = instanceMaterial;
                }
                return instanceMaterial;
            }
            set { instanceMaterial = value; m_sharedMaterial = value; SetMaterialDirty(); }
        }

        public float fontSize { get => m_fontSize; set { if (m_fontSize == value) return; m_fontSize = value; Dirty(); } }
        public float fontSizeMin { get => m_fontSizeMin; set { m_fontSizeMin = value; Dirty(); } }
        public float fontSizeMax { get => m_fontSizeMax; set { m_fontSizeMax = value; Dirty(); } }
        public bool enableAutoSizing { get => m_enableAutoSizing; set { m_enableAutoSizing = value; Dirty(); } }
        public FontStyles fontStyle { get => m_fontStyle; set { m_fontStyle = value; Dirty(); } }
        public FontWeight fontWeight { get => m_fontWeight; set { m_fontWeight = value; Dirty(); } }
        public TextAlignmentOptions alignment { get => m_textAlignment; set { m_textAlignment = value; Dirty(); } }
        public TextWrappingModes textWrappingMode { get => m_TextWrappingMode; set { m_TextWrappingMode = value; Dirty(); } }
        public bool enableWordWrapping
        {
            get => m_TextWrappingMode == TextWrappingModes.Normal || m_TextWrappingMode == TextWrappingModes.PreserveWhitespace;
            set => textWrappingMode = value ? TextWrappingModes.Normal : TextWrappingModes.NoWrap;
        }
        public TextOverflowModes overflowMode { get => m_overflowMode; set { m_overflowMode = value; Dirty(); } }
        public bool richText { get => m_isRichText; set { m_isRichText = value; Dirty(); } }
        public bool parseCtrlCharacters { get => m_parseCtrlCharacters; set { m_parseCtrlCharacters = value; Dirty(); } }
        public Vector4 margin { get => m_margin; set { if (m_margin == value) return; m_margin = value; Dirty(); } }
        public float characterSpacing { get => m_characterSpacing; set { m_characterSpacing = value; Dirty(); } }
        public float wordSpacing { get => m_wordSpacing; set { m_wordSpacing = value; Dirty(); } }
        public float lineSpacing { get => m_lineSpacing; set { m_lineSpacing = value; Dirty(); } }
        public float paragraphSpacing { get => m_paragraphSpacing; set { m_paragraphSpacing = value; Dirty(); } }
        public int maxVisibleCharacters { get => m_maxVisibleCharacters; set { if (m_maxVisibleCharacters == value) return; m_maxVisibleCharacters = value; havePropertiesChanged = true; SetVerticesDirty(); } }
        public float outlineWidth { get => m_outlineWidth; set { m_outlineWidth = value; havePropertiesChanged = true; SetVerticesDirty(); } }
        public Color32 outlineColor { get => m_outlineColor; set { m_outlineColor = value; havePropertiesChanged = true; SetVerticesDirty(); } }
        public bool havePropertiesChanged { get; set; } = true;
        public bool isTextOverflowing { get; private set; }
        public ITextPreprocessor textPreprocessor { get => preprocessor; set { preprocessor = value; Dirty(); } }

        public override Color color
        {
            get => base.color;
            set { if (base.color == value) return; base.color = value; havePropertiesChanged = true; }
        }

        public float alpha
        {
            get => color.a;
            set { var c = color; c.a = value; color = c; }
        }

        public TMP_TextInfo textInfo
        {
            get
            {
                if (info == null || layoutDirty) GenerateLayout();
                return info;
            }
        }

        public virtual float preferredWidth => GetPreferredValues().x;
        public virtual float preferredHeight => GetPreferredValues().y;
        public virtual float minWidth => 0f;
        public virtual float minHeight => 0f;
        public virtual float flexibleWidth => -1f;
        public virtual float flexibleHeight => -1f;
        public virtual int layoutPriority => 0;
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }

        public void SetText(string format, float arg0, float arg1) => text = Format(format, arg0, arg1);

        /// <summary>TMP's format: {0}, {0:2} (two decimals) replaced by the arguments.</summary>
        private static string Format(string format, params float[] args)
        {
            if (format == null) return string.Empty;
            var builder = new StringBuilder();
            for (int i = 0; i < format.Length; i++)
            {
                if (format[i] == '{')
                {
                    int close = format.IndexOf('}', i);
                    if (close > i)
                    {
                        var token = format.Substring(i + 1, close - i - 1).Split(':');
                        if (int.TryParse(token[0], out int index) && index >= 0 && index < args.Length)
                        {
                            int decimals = token.Length > 1 && int.TryParse(token[1], out int d) ? d : 0;
                            builder.Append(args[index].ToString("F" + decimals, CultureInfo.InvariantCulture));
                            i = close;
                            continue;
                        }
                    }
                }
                builder.Append(format[i]);
            }
            return builder.ToString();
        }

        public Vector2 GetPreferredValues() => GetPreferredValues(m_text, float.PositiveInfinity, float.PositiveInfinity);
        public Vector2 GetPreferredValues(string text) => GetPreferredValues(text, float.PositiveInfinity, float.PositiveInfinity);

        /// <summary>The size the text needs, wrapped at the given width (margins included).</summary>
        public Vector2 GetPreferredValues(string text, float width, float height)
        {
            float wrap = enableWordWrapping && width > 0f && !float.IsInfinity(width) ? width - m_margin.x - m_margin.z : float.PositiveInfinity;
            var lines = Layout(Parse(Preprocessed(text), m_fontSize), wrap, out _);
            float widest = 0f, total = 0f;
            foreach (var line in lines)
            {
                widest = Mathf.Max(widest, line.Width);
                total += line.Height;
            }
            if (lines.Count > 0) total += m_lineSpacing * 0.01f * m_fontSize * (lines.Count - 1);
            return new Vector2(widest + m_margin.x + m_margin.z, total + m_margin.y + m_margin.w);
        }

        /// <summary>Lays the text out now and raises OnPreRenderText, as the mesh update does.</summary>
        public virtual void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
        {
            // Both arguments are ignored, and layout runs even on an inactive object; TextMeshPro
            // skips inactive objects unless ignoreActiveState is true.
            GenerateLayout();
            OnPreRenderText?.Invoke(info);
            havePropertiesChanged = false;
        }

        public override void Rebuild(CanvasUpdate update)
        {
            if (update == CanvasUpdate.PreRender && (havePropertiesChanged || layoutDirty)) ForceMeshUpdate();
            base.Rebuild(update);
        }

        protected override void OnRectTransformDimensionsChange()
        {
            layoutDirty = true;
            havePropertiesChanged = true;
            base.OnRectTransformDimensionsChange();
        }

        protected void Dirty()
        {
            layoutDirty = true;
            havePropertiesChanged = true;
            SetVerticesDirty();
            SetLayoutDirty();
        }

        private string Preprocessed(string source)
        {
            source ??= string.Empty;
            return preprocessor != null ? preprocessor.PreprocessText(source) ?? string.Empty : source;
        }

        private struct ParsedGlyph
        {
            public char Character;
            public int SourceIndex;
            public float Size;
            public float Advance;
            public float VOffset;
            public Color32 Color;
            public bool NoBreak;
            public bool LineBreak;
        }

        private sealed class Line
        {
            public int First;
            public int Last = -1;
            public float Width;
            public float Height;
            public float MaxSize;
        }

        /// <summary>Characters with their size, colour and advance after rich-text tags.</summary>
        private List<ParsedGlyph> Parse(string source, float baseSize)
        {
            var glyphs = new List<ParsedGlyph>(source.Length);
            var sizes = new Stack<float>();
            var colors = new Stack<Color32>();
            float size = baseSize;
            Color32 tint = color;
            float voffset = 0f;
            bool nobr = false;
            float spacing = m_characterSpacing * 0.01f;
            for (int i = 0; i < source.Length; i++)
            {
                char ch = source[i];
                if (m_isRichText && ch == '<')
                {
                    int close = source.IndexOf('>', i + 1);
                    if (close > i + 1)
                    {
                        string tag = source.Substring(i + 1, close - i - 1);
                        if (ApplyTag(tag, baseSize, ref size, ref tint, ref voffset, ref nobr, sizes, colors, glyphs, i))
                        {
                            i = close;
                            continue;
                        }
                    }
                }
                if (m_parseCtrlCharacters && ch == '\\' && i + 1 < source.Length && (source[i + 1] == 'n' || source[i + 1] == 't'))
                {
                    ch = source[i + 1] == 'n' ? '\n' : '\t';
                    glyphs.Add(new ParsedGlyph { Character = ch, SourceIndex = i, Size = size, Advance = ch == '\t' ? size * 2f : 0f, Color = tint, LineBreak = ch == '\n', NoBreak = nobr, VOffset = voffset });
                    i++;
                    continue;
                }
                if (ch == '\r') continue;
                float advance = Advance(ch, size) * (1f + spacing);
                if (ch == ' ') advance += m_wordSpacing * 0.01f * size;
                glyphs.Add(new ParsedGlyph { Character = ch, SourceIndex = i, Size = size, Advance = ch == '\n' ? 0f : advance, Color = tint, LineBreak = ch == '\n', NoBreak = nobr, VOffset = voffset });
            }
            // Of the style flags, only UpperCase and LowerCase change characters here, and only
            // Bold affects width, through Advance. TextMeshPro also slants italics, draws
            // underline and strikethrough lines, shrinks small caps and raises or lowers
            // superscript and subscript.
            if ((m_fontStyle & FontStyles.UpperCase) != 0)
                for (int i = 0; i < glyphs.Count; i++) { var g = glyphs[i]; g.Character = char.ToUpperInvariant(g.Character); glyphs[i] = g; }
            else if ((m_fontStyle & FontStyles.LowerCase) != 0)
                for (int i = 0; i < glyphs.Count; i++) { var g = glyphs[i]; g.Character = char.ToLowerInvariant(g.Character); glyphs[i] = g; }
            return glyphs;
        }

        private float Advance(char ch, float size)
        {
            var asset = m_fontAsset;
            if (asset != null && asset.characterLookupTable.TryGetValue(ch, out var character) && character.glyph != null && asset.faceInfo.pointSize > 0)
                return character.glyph.metrics.horizontalAdvance * size / asset.faceInfo.pointSize * (asset.faceInfo.scale <= 0f ? 1f : asset.faceInfo.scale);
            // Without a glyph entry in the own font asset, the width comes from TextMetricsProxy,
            // and bold or weight adds a flat 5%. fallbackFontAssetTable is never consulted in this
            // stub, whereas TextMeshPro looks for missing characters in the fallback font assets.
            float advance = TextMetricsProxy.Advance(ch, size);
            if ((m_fontStyle & FontStyles.Bold) != 0 || m_fontWeight >= FontWeight.SemiBold) advance *= 1.05f;
            return advance;
        }

        private static bool ApplyTag(string tag, float baseSize, ref float size, ref Color32 tint, ref float voffset, ref bool nobr,
            Stack<float> sizes, Stack<Color32> colors, List<ParsedGlyph> glyphs, int sourceIndex)
        {
            string lower = tag.Trim().ToLowerInvariant();
            string name = lower;
            string value = null;
            int eq = lower.IndexOf('=');
            if (eq >= 0) { name = lower.Substring(0, eq).Trim(); value = tag.Substring(tag.IndexOf('=') + 1).Trim().Trim('"', '\''); }
            switch (name)
            {
                case "br":
                    glyphs.Add(new ParsedGlyph { Character = '\n', SourceIndex = sourceIndex, Size = size, LineBreak = true, Color = tint });
                    return true;
                case "size":
                    sizes.Push(size);
                    size = Measure(value, baseSize, size);
                    return true;
                case "/size":
                    size = sizes.Count > 0 ? sizes.Pop() : baseSize;
                    return true;
                case "color":
                    colors.Push(tint);
                    if (TryParseColor(value, out var parsed)) tint = parsed;
                    return true;
                case "/color":
                    if (colors.Count > 0) tint = colors.Pop();
                    return true;
                case "alpha":
                    if (value != null && value.StartsWith("#") && value.Length == 3 && byte.TryParse(value.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out byte a)) tint.a = a;
                    return true;
                case "space":
                    float width = Measure(value, size, 0f);
                    glyphs.Add(new ParsedGlyph { Character = '\u200B', SourceIndex = sourceIndex, Size = size, Advance = width, Color = tint, NoBreak = true });
                    return true;
                case "voffset":
                    voffset = Measure(value, size, 0f);
                    return true;
                case "/voffset":
                    voffset = 0f;
                    return true;
                case "nobr":
                    nobr = true;
                    return true;
                case "/nobr":
                    nobr = false;
                    return true;
                // These tags are consumed without effect in this stub, so bold, italics,
                // underline, alignment, indent, margins, monospace, line-height, rotation and
                // noparse change nothing. TextMeshPro applies each of them, and noparse stops it
                // from reading tags until the closing tag.
                case "b": case "/b": case "i": case "/i": case "u": case "/u": case "s": case "/s": case "sup": case "/sup": case "sub": case "/sub":
                case "mark": case "/mark": case "link": case "/link": case "font": case "/font": case "material": case "/material": case "noparse": case "/noparse":
                case "align": case "/align": case "cspace": case "/cspace": case "mspace": case "/mspace": case "indent": case "/indent": case "line-height": case "/line-height":
                case "margin": case "/margin": case "lowercase": case "/lowercase": case "uppercase": case "/uppercase": case "smallcaps": case "/smallcaps": case "style": case "/style":
                case "width": case "/width": case "rotate": case "/rotate": case "pos": case "/alpha": case "gradient": case "/gradient": case "font-weight": case "/font-weight":
                    return true;
                // A sprite becomes a placeholder glyph one font size wide and draws a plain quad,
                // unlike TextMeshPro, which draws the named sprite from a sprite asset.
                case "sprite":
                    glyphs.Add(new ParsedGlyph { Character = '\uE000', SourceIndex = sourceIndex, Size = size, Advance = size, Color = tint });
                    return true;
            }
            return false;
        }

        private static readonly Dictionary<string, Color32> NamedColors = new Dictionary<string, Color32>(StringComparer.OrdinalIgnoreCase)
        {
            { "white", new Color32(255, 255, 255, 255) }, { "black", new Color32(0, 0, 0, 255) }, { "red", new Color32(255, 0, 0, 255) },
            { "green", new Color32(0, 255, 0, 255) }, { "blue", new Color32(0, 0, 255, 255) }, { "yellow", new Color32(255, 255, 0, 255) },
            { "orange", new Color32(255, 128, 0, 255) }, { "purple", new Color32(160, 32, 240, 255) }
        };

        /// <summary>#RGB, #RGBA, #RRGGBB, #RRGGBBAA or a colour name.</summary>
        private static bool TryParseColor(string value, out Color32 result)
        {
            result = default;
            if (string.IsNullOrEmpty(value)) return false;
            if (!value.StartsWith("#")) return NamedColors.TryGetValue(value, out result);
            string hex = value.Substring(1);
            if (hex.Length == 3 || hex.Length == 4)
            {
                var expanded = new StringBuilder();
                foreach (char ch in hex) expanded.Append(ch).Append(ch);
                hex = expanded.ToString();
            }
            if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint number)) return false;
            if (hex.Length == 6) number = (number << 8) | 0xFF;
            result = new Color32((byte)(number >> 24), (byte)(number >> 16), (byte)(number >> 8), (byte)number);
            return true;
        }

        private static float Measure(string value, float em, float fallback)
        {
            if (string.IsNullOrEmpty(value)) return fallback;
            value = value.Trim();
            float scale = 1f;
            if (value.EndsWith("%")) { value = value.TrimEnd('%'); scale = em * 0.01f; }
            else if (value.EndsWith("em")) { value = value.Substring(0, value.Length - 2); scale = em; }
            else if (value.EndsWith("px")) value = value.Substring(0, value.Length - 2);
            bool relative = value.StartsWith("+") || (value.StartsWith("-") && fallback > 0f);
            if (!float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float number)) return fallback;
            return relative ? fallback + number * scale : number * scale;
        }

        /// <summary>Breaks glyphs into lines, at spaces where possible, when a width is given.</summary>
        private List<Line> Layout(List<ParsedGlyph> glyphs, float wrapWidth, out bool overflowed)
        {
            overflowed = false;
            var lines = new List<Line>();
            var line = new Line { First = 0 };
            float x = 0f;
            int lastBreak = -1;
            for (int i = 0; i < glyphs.Count; i++)
            {
                var g = glyphs[i];
                if (g.LineBreak)
                {
                    line.Last = i;
                    line.Width = x;
                    lines.Add(line);
                    line = new Line { First = i + 1 };
                    x = 0f;
                    lastBreak = -1;
                    continue;
                }
                if (x + g.Advance > wrapWidth + 0.001f && x > 0f && g.Character != ' ')
                {
                    int breakAt = lastBreak >= line.First ? lastBreak : i - 1;
                    line.Last = breakAt;
                    line.Width = Width(glyphs, line.First, breakAt);
                    lines.Add(line);
                    line = new Line { First = breakAt + 1 };
                    x = Width(glyphs, line.First, i - 1);
                    lastBreak = -1;
                }
                if (g.Character == ' ' && !g.NoBreak) lastBreak = i;
                x += g.Advance;
            }
            line.Last = glyphs.Count - 1;
            line.Width = x;
            lines.Add(line);
            foreach (var l in lines)
            {
                float max = 0f;
                for (int i = l.First; i <= l.Last && i < glyphs.Count; i++) max = Mathf.Max(max, glyphs[i].Size);
                if (max <= 0f) max = m_fontSize;
                l.MaxSize = max;
                l.Height = max * LineHeightFactor();
                // Trailing spaces do not count toward the line width.
                float width = 0f, run = 0f;
                for (int i = l.First; i <= l.Last && i < glyphs.Count; i++)
                {
                    run += glyphs[i].Advance;
                    if (glyphs[i].Character != ' ' && !glyphs[i].LineBreak) width = run;
                }
                l.Width = width;
            }
            return lines;
        }

        private static float Width(List<ParsedGlyph> glyphs, int first, int last)
        {
            float width = 0f;
            for (int i = first; i <= last && i < glyphs.Count; i++) width += glyphs[i].Advance;
            return width;
        }

        private float LineHeightFactor()
        {
            var face = m_fontAsset != null ? m_fontAsset.faceInfo : default;
            return face.pointSize > 0 && face.lineHeight > 0f ? face.lineHeight / face.pointSize : 1.2f;
        }

        private float AscentFactor()
        {
            var face = m_fontAsset != null ? m_fontAsset.faceInfo : default;
            return face.pointSize > 0 && face.ascentLine > 0f ? face.ascentLine / face.pointSize : 0.8f;
        }

        private float DescentFactor()
        {
            var face = m_fontAsset != null ? m_fontAsset.faceInfo : default;
            return face.pointSize > 0 && face.descentLine < 0f ? face.descentLine / face.pointSize : -0.2f;
        }

        /// <summary>Fills textInfo: characters placed in the rect by alignment and margins, one quad each.</summary>
        private void GenerateLayout()
        {
            info ??= new TMP_TextInfo(this);
            layoutDirty = false;
            var rect = rectTransform != null ? rectTransform.rect : new Rect(0f, 0f, 0f, 0f);
            var inner = new Rect(rect.xMin + m_margin.x, rect.yMin + m_margin.w, rect.width - m_margin.x - m_margin.z, rect.height - m_margin.y - m_margin.w);
            float size = m_fontSize;
            string source = Preprocessed(m_text);
            var glyphs = Parse(source, size);
            float wrap = enableWordWrapping && inner.width > 0f ? inner.width : float.PositiveInfinity;
            var lines = Layout(glyphs, wrap, out _);
            if (m_enableAutoSizing && glyphs.Count > 0)
            {
                // Shrinks (or grows) within the size limits until the text fits the rect.
                size = m_fontSizeMax;
                for (int guard = 0; guard < 64; guard++)
                {
                    glyphs = Parse(source, size);
                    lines = Layout(glyphs, wrap, out _);
                    float height = 0f, widest = 0f;
                    foreach (var l in lines) { height += l.Height; widest = Mathf.Max(widest, l.Width); }
                    if ((height <= inner.height + 0.01f && widest <= inner.width + 0.01f) || size <= m_fontSizeMin) break;
                    size = Mathf.Max(m_fontSizeMin, size - 1f);
                }
            }

            int count = glyphs.Count;
            if (info.characterInfo.Length < count) info.characterInfo = new TMP_CharacterInfo[Mathf.NextPowerOfTwo(Math.Max(8, count))];
            if (info.lineInfo.Length < lines.Count) info.lineInfo = new TMP_LineInfo[Mathf.NextPowerOfTwo(Math.Max(2, lines.Count))];
            info.characterCount = count;
            info.lineCount = count == 0 ? 0 : lines.Count;
            // Overflow modes such as Ellipsis, Truncate, Masking or Page are not applied in this
            // stub. Every line is kept, and pageCount stays one, whereas TextMeshPro cuts, masks
            // or pages the text according to overflowMode.
            info.pageCount = 1;
            info.materialCount = 1;
            info.spaceCount = 0;
            info.wordCount = 0;

            float totalHeight = 0f;
            foreach (var l in lines) totalHeight += l.Height;
            totalHeight += m_lineSpacing * 0.01f * size * Math.Max(0, lines.Count - 1);
            isTextOverflowing = totalHeight > inner.height + 0.01f && inner.height > 0f;

            var vertical = (VerticalAlignmentOptions)((int)m_textAlignment & 0xFF00);
            var horizontal = (HorizontalAlignmentOptions)((int)m_textAlignment & 0xFF);
            float firstAscent = lines.Count > 0 ? lines[0].MaxSize * AscentFactor() : 0f;
            float top;
            switch (vertical)
            {
                case VerticalAlignmentOptions.Bottom: top = inner.yMin + totalHeight; break;
                case VerticalAlignmentOptions.Middle:
                case VerticalAlignmentOptions.Geometry:
                case VerticalAlignmentOptions.Capline: top = inner.center.y + totalHeight * 0.5f; break;
                case VerticalAlignmentOptions.Baseline: top = inner.center.y + firstAscent; break;
                default: top = inner.yMax; break;
            }

            int vertex = 0;
            float cursorTop = top;
            for (int li = 0; li < lines.Count; li++)
            {
                var l = lines[li];
                float ascender = cursorTop - (l.Height - l.MaxSize * (AscentFactor() - DescentFactor())) * 0.5f;
                float baseline = ascender - l.MaxSize * AscentFactor();
                float descender = baseline + l.MaxSize * DescentFactor();
                float startX;
                switch (horizontal)
                {
                    case HorizontalAlignmentOptions.Center:
                    case HorizontalAlignmentOptions.Geometry: startX = inner.center.x - l.Width * 0.5f; break;
                    case HorizontalAlignmentOptions.Right: startX = inner.xMax - l.Width; break;
                    default: startX = inner.xMin; break;
                }
                float x = startX;
                int visible = 0, firstVisible = -1, lastVisible = -1;
                float minX = float.MaxValue, maxX = float.MinValue;
                for (int i = l.First; i <= l.Last && i < count; i++)
                {
                    var g = glyphs[i];
                    bool isVisible = !char.IsWhiteSpace(g.Character) && g.Character != '\u200B';
                    float charAscent = baseline + g.VOffset + g.Size * AscentFactor();
                    float charDescent = baseline + g.VOffset + g.Size * DescentFactor();
                    var c = new TMP_CharacterInfo
                    {
                        character = g.Character,
                        index = g.SourceIndex,
                        stringLength = 1,
                        isVisible = isVisible,
                        lineNumber = li,
                        pageNumber = 0,
                        vertexIndex = isVisible ? vertex : 0,
                        materialReferenceIndex = 0,
                        origin = x,
                        xAdvance = x + g.Advance,
                        ascender = charAscent,
                        baseLine = baseline + g.VOffset,
                        descender = charDescent,
                        pointSize = g.Size,
                        scale = 1f,
                        color = g.Color,
                        style = m_fontStyle,
                        bottomLeft = new Vector3(x, charDescent, 0f),
                        topLeft = new Vector3(x, charAscent, 0f),
                        topRight = new Vector3(x + g.Advance, charAscent, 0f),
                        bottomRight = new Vector3(x + g.Advance, charDescent, 0f),
                        fontAsset = m_fontAsset
                    };
                    if (isVisible)
                    {
                        vertex += 4;
                        visible++;
                        if (firstVisible < 0) firstVisible = i;
                        lastVisible = i;
                        minX = Mathf.Min(minX, c.bottomLeft.x);
                        maxX = Mathf.Max(maxX, c.topRight.x);
                    }
                    if (g.Character == ' ') info.spaceCount++;
                    info.characterInfo[i] = c;
                    x += g.Advance;
                }
                if (minX > maxX) { minX = startX; maxX = startX; }
                info.lineInfo[li] = new TMP_LineInfo
                {
                    characterCount = Math.Max(0, Math.Min(l.Last, count - 1) - l.First + 1),
                    visibleCharacterCount = visible,
                    firstCharacterIndex = l.First,
                    lastCharacterIndex = Math.Min(l.Last, count - 1),
                    firstVisibleCharacterIndex = firstVisible < 0 ? l.First : firstVisible,
                    lastVisibleCharacterIndex = lastVisible < 0 ? l.First : lastVisible,
                    ascender = ascender,
                    baseline = baseline,
                    descender = descender,
                    lineHeight = l.Height,
                    width = inner.width,
                    length = l.Width,
                    maxAdvance = l.Width,
                    marginLeft = m_margin.x,
                    marginRight = m_margin.z,
                    alignment = m_textAlignment,
                    lineExtents = new Extents(new Vector2(minX, descender), new Vector2(maxX, ascender))
                };
                cursorTop -= l.Height + m_lineSpacing * 0.01f * size;
            }
            foreach (var word in source.Split(new[] { ' ', '\n', '\t' }, StringSplitOptions.RemoveEmptyEntries)) info.wordCount++;

            var mesh = info.meshInfo[0];
            if (mesh.colors32 == null || mesh.colors32.Length < vertex)
            {
                mesh.colors32 = new Color32[Math.Max(4, vertex)];
                mesh.vertices = new Vector3[Math.Max(4, vertex)];
                // Only vertices and colours are written below. uvs0 and triangles keep zeros in
                // this stub, whereas TextMeshPro fills them with atlas coordinates and quad
                // indices.
                mesh.uvs0 = new Vector4[Math.Max(4, vertex)];
                mesh.triangles = new int[Math.Max(6, vertex / 4 * 6)];
            }
            mesh.vertexCount = vertex;
            mesh.material = fontSharedMaterial;
            for (int i = 0; i < count; i++)
            {
                var c = info.characterInfo[i];
                if (!c.isVisible) continue;
                int v = c.vertexIndex;
                mesh.vertices[v] = c.bottomLeft;
                mesh.vertices[v + 1] = c.topLeft;
                mesh.vertices[v + 2] = c.topRight;
                mesh.vertices[v + 3] = c.bottomRight;
                for (int k = 0; k < 4; k++) mesh.colors32[v + k] = c.color;
            }
            info.meshInfo[0] = mesh;
        }

        /// <summary>One quad per visible character up to maxVisibleCharacters, coloured as textInfo says.</summary>
        protected override void OnPopulateMesh(VertexHelper toFill)
        {
            toFill.Clear();
            var current = textInfo;
            var colors = current.meshInfo[0].colors32;
            for (int i = 0; i < current.characterCount && i < m_maxVisibleCharacters; i++)
            {
                var c = current.characterInfo[i];
                if (!c.isVisible) continue;
                Color32 tint = colors != null && c.vertexIndex < colors.Length ? colors[c.vertexIndex] : c.color;
                int start = toFill.currentVertCount;
                // The UVs are the corners of the unit square, so no glyph from a font atlas is
                // sampled. TextMeshPro maps each quad to its glyph's place in the atlas.
                toFill.AddVert(c.bottomLeft, tint, Vector2.zero);
                toFill.AddVert(c.topLeft, tint, Vector2.up);
                toFill.AddVert(c.topRight, tint, Vector2.one);
                toFill.AddVert(c.bottomRight, tint, Vector2.right);
                toFill.AddTriangle(start, start + 1, start + 2);
                toFill.AddTriangle(start + 2, start + 3, start);
            }
        }
    }

    internal static class TextMetricsProxy
    {
        internal static float Advance(char ch, float size) => UnityEngine.UI.TextMetricsAccess.Advance(ch, size);
    }

    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public class TextMeshProUGUI : TMP_Text, ILayoutElement
    {
        public override float preferredWidth => base.preferredWidth;
        public override float preferredHeight => GetPreferredValues(m_text, rectTransform != null && enableWordWrapping ? rectTransform.rect.width : float.PositiveInfinity, float.PositiveInfinity).y;
    }

    /// <summary>The 3D text: the same layout in the object's local space, drawn by a MeshRenderer.</summary>
    [DisallowMultipleComponent]
    [RequireComponent(typeof(MeshRenderer))]
    [RequireComponent(typeof(RectTransform))]
    public class TextMeshPro : TMP_Text
    {
        /// <summary>
        /// Nothing in this stub fills a MeshFilter: layout reaches only textInfo and the canvas
        /// mesh path inherited from MaskableGraphic. TextMeshPro, by contrast, writes its mesh for
        /// the MeshRenderer to draw.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            if (rectTransform != null && rectTransform.sizeDelta == new Vector2(100f, 100f)) rectTransform.sizeDelta = new Vector2(20f, 5f);
        }
    }
}

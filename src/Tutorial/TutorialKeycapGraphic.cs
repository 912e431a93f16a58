/*
 * Draws keycap and mouse icons behind a TextMeshPro text, wherever the text names an input key.
 * Attach creates or reuses a sibling graphic and registers it as both the text's preprocessor and
 * its pre-render listener. FromTemplate or SetKeys stores the key names. PreprocessText replaces
 * each occurrence of a key with a shrunken, padded caption, which reserves a square slot in TMP's
 * layout. OnPopulateMesh then searches TMP's laid-out characters for those captions and draws a
 * rounded keycap, or a mouse icon, centred on each one. LateUpdate rebuilds the mesh after text,
 * key or visible-count changes. Both passes depend on Caption mapping each key the same way.
 */
using System.Collections.Generic;
using CallaDex.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CallaDex.Tutorial
{
    /// <summary>
    /// {input:...} 글귀의 키캡을 벡터 메시로 그린다.
    /// 문구 속 자리는 TMP 사전 처리기가 비워 두고, 이 그래픽이 TMP 와 같은 자리에서 그 자리만 스스로 그린다.
    /// </summary>
    [RequireComponent(typeof(CanvasRenderer))]
    public sealed class TutorialKeycapGraphic : MaskableGraphic, ITextPreprocessor
    {
        // 글귀에 들어 있는 키 문구({input:...})를 읽는 표식의 모양.
        private static readonly System.Text.RegularExpressions.Regex Tokens =
            new System.Text.RegularExpressions.Regex(@"\{input:([^{}]+)\}");

        /// <summary>
        /// Raw key names in insertion order. Preprocessing picks the longest match at a position,
        /// while mesh drawing takes the first key whose caption matches.
        /// </summary>
        private readonly List<string> keys = new List<string>();
        private TMP_Text target;
        /// <summary>
        /// Starts at -1, so the first LateUpdate with a target normally sees a different count and
        /// refreshes.
        /// </summary>
        private int visibleCharacters = -1;
        private bool needsRedraw;

        /// <summary>
        /// Applies only to keyboard captions; mouse captions are always made transparent.
        /// </summary>
        public bool DarkKeyText { get; set; }

        /// <summary>
        /// TMP 와 같은 부모 아래, 같은 자리에 키캡 전담 그래픽을 형제로 붙인다.
        /// 키캡은 글자 바로 뒤에 그려진다.
        /// </summary>
        public static TutorialKeycapGraphic Attach(TMP_Text text)
        {
            // The sibling's name is derived from the text's name, so repeated calls find and reuse
            // the same graphic instead of adding another. The text must have a parent transform.
            string name = text.name + " keycaps";
            var existing = text.transform.parent.Find(name);
            var graphic = existing != null ? existing.GetComponent<TutorialKeycapGraphic>() : null;
            if (graphic == null)
            {
                var go = new GameObject(name, typeof(RectTransform));
                go.transform.SetParent(text.transform.parent, false);
                go.layer = 5;
                graphic = go.AddComponent<TutorialKeycapGraphic>();
            }
            if (graphic.target != text)
            {
                // Unhooks the previous text before retargeting, so it no longer flags redraws on
                // this graphic.
                if (graphic.target != null) graphic.target.OnPreRenderText -= graphic.TextUpdated;
                graphic.target = text;
                text.OnPreRenderText += graphic.TextUpdated;
            }
            // Rich text must be on, because PreprocessText emits nobr, space, size, voffset and
            // color tags.
            text.richText = true;
            text.textPreprocessor = graphic;
            graphic.raycastTarget = false;
            graphic.SyncRect();
            return graphic;
        }

        /// <summary>글귀의 {input:...} 보기들을 모아 키캡으로 붙인다.</summary>
        public void FromTemplate(string template, InputManager input = null)
        {
            // Builds a fresh local list. Each binding text is split on " · ", so a binding such as
            // "Space · Enter" yields two keys. Parts equal to "미지정" and duplicates are skipped.
            var keys = new List<string>();
            foreach (System.Text.RegularExpressions.Match match in Tokens.Matches(template ?? ""))
                foreach (string part in InputBindingText.Get(match.Groups[1].Value, input).Split(new[] { " · " }, System.StringSplitOptions.RemoveEmptyEntries))
                    if (part != "미지정" && !keys.Contains(part)) keys.Add(part);
            SetKeys(keys.ToArray());
        }

        public void SetKeys(params string[] values)
        {
            // An identical key sequence returns early, so the text is not dirtied again on every
            // call.
            if (keys.Count == values.Length)
            {
                bool same = true;
                for (int i = 0; i < values.Length; i++)
                {
                    if (keys[i] != values[i]) { same = false; break; }
                }
                if (same) return;
            }
            keys.Clear();
            keys.AddRange(values);
            // 자리만 재면 TMP 메시가 여전히 예전 폭으로 묶이므로, 자리를 지워 다시 짜게 한다.
            target?.SetVerticesDirty();
            needsRedraw = true;
            SetVerticesDirty();
        }

        /// <summary>TMP 가 글귀를 레이아웃·렌더에 넘기기 직전, 키 문구가 제 폭으로 차지하도록 비운다.</summary>
        public string PreprocessText(string value)
        {
            // With no keys, the text passes through unchanged.
            if (keys.Count == 0 || string.IsNullOrEmpty(value)) return value;
            var sb = new System.Text.StringBuilder(value.Length + 64);
            for (int i = 0; i < value.Length; i++)
            {
                // Existing tags are copied whole, so key names inside tag text are never replaced.
                // A '<' with no closing '>' is treated as an ordinary character.
                if (value[i] == '<')
                {
                    int end = value.IndexOf('>', i);
                    if (end >= 0) { sb.Append(value, i, end - i + 1); i = end; continue; }
                }
                string match = null;
                foreach (string key in keys)
                {
                    // A key only matches when it is not glued to ASCII letters or digits on either
                    // side. For example, the key "A" does not match inside "Attack". When several
                    // keys fit at one position, the longest one wins.
                    if (string.IsNullOrEmpty(key) || i + key.Length > value.Length) continue;
                    if (i > 0 && IsLatin(value[i - 1])) continue;
                    if (i + key.Length < value.Length && IsLatin(value[i + key.Length])) continue;
                    if (string.CompareOrdinal(value, i, key, 0, key.Length) == 0 && (match == null || key.Length > match.Length))
                        match = key;
                }
                if (match == null) { sb.Append(value[i]); continue; }
                string caption = Caption(match);
                float captionWidth = CaptionWidth(caption);
                // Worked example with fontSize 24: slot is 36. A caption 40 wide gives scale 26/40
                // = 0.65, a scaled width of 26 and an inset of 8. A caption 20 wide keeps scale 1
                // and gets an inset of 11. Either way the reserved span is 42, which is the slot
                // plus a 3-unit margin on each side.
                float slot = target.fontSize + 12f;
                float scale = Mathf.Min(1f, (slot - 10f) / Mathf.Max(1f, captionWidth));
                float inset = (slot - captionWidth * scale) * 0.5f + 3f;
                // 축소한 글자를 글꼴의 세로 한가운데(ascent·descent 의 가운데)에 맞춰 올려 키캡 가운데에 놓는다.
                var face = target.font.faceInfo;
                // The lift is zero when the caption is not shrunk, and grows as the scale falls.
                float lift = (face.ascentLine + face.descentLine) * 0.5f * target.fontSize / Mathf.Max(1f, face.pointSize) * face.scale * (1f - scale);
                // The nobr tag keeps the caption on one line, which OnPopulateMesh requires before
                // it draws a keycap.
                sb.Append("<nobr><space=").Append(Number(inset)).Append("><size=").Append(Number(target.fontSize * scale)).Append("><voffset=").Append(Number(lift)).Append('>');
                bool mouse = MouseButtonIndex(match) >= 0;
                // A mouse caption still occupies character positions, so the mesh pass can find
                // it, but it is fully transparent so only the drawn mouse icon shows.
                if (mouse) sb.Append("<color=#00000000>");
                else if (DarkKeyText) sb.Append("<color=#10393E>");
                sb.Append(caption);
                if (mouse || DarkKeyText) sb.Append("</color>");
                sb.Append("</voffset></size><space=").Append(Number(inset)).Append("></nobr>");
                // Skips the rest of the matched key; the loop's own increment moves past its last
                // character.
                i += match.Length - 1;
            }
            return sb.ToString();
        }

        // 쉼표를 소수점으로 쓰는 로캘에서도 TMP 태그의 수가 깨지지 않게 불변 문화권으로 적는다.
        private static string Number(float value) => value.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);

        /// <summary>
        /// Only the left, right and wheel buttons get an icon. The forward and back buttons return
        /// -1 and are drawn as ordinary keycaps.
        /// </summary>
        private static int MouseButtonIndex(string key)
        {
            switch (key)
            {
                case "마우스 왼쪽 버튼": return 0;
                case "마우스 오른쪽 버튼": return 1;
                case "마우스 휠 버튼": return 2;
                default: return -1;
            }
        }

        /// <summary>
        /// Unmapped keys return themselves unchanged. The mesh pass searches for this output, so
        /// any mapping changed here applies to both passes.
        /// </summary>
        private static string Caption(string key)
        {
            switch (key)
            {
                case "마우스 왼쪽 버튼": return "LMB";
                case "마우스 오른쪽 버튼": return "RMB";
                case "마우스 휠 버튼": return "MMB";
                case "마우스 앞으로 버튼": return "MB5";
                case "마우스 뒤로 버튼": return "MB4";
                case "Backspace": return "Bksp";
                case "Escape": return "Esc";
                case "PageUp":
                case "Page Up": return "PgUp";
                case "Page Down":
                case "PageDown": return "PgDn";
                case "Caps Lock":
                case "CapsLock": return "Caps";
                case "Print Screen":
                case "PrintScreen": return "PrtSc";
                case "Left Shift":
                case "Right Shift": return "Shift";
                case "Left Ctrl":
                case "Right Ctrl":
                case "Left Control":
                case "Right Control": return "Ctrl";
                case "Right Alt":
                case "Left Alt": return "Alt";
                default: return key;
            }
        }

        // 캡션의 폭을 글꼴의 글리프 진행폭으로 잰다. 글리프가 없으면 글자 크기로 어림한다.
        private float CaptionWidth(string caption)
        {
            float width = 0f;
            var font = target.font;
            foreach (char ch in caption)
                width += font != null && font.characterLookupTable.TryGetValue(ch, out var character)
                    ? character.glyph.metrics.horizontalAdvance * target.fontSize / font.faceInfo.pointSize * font.faceInfo.scale
                    : target.fontSize * (ch < 128 ? .6f : 1f);
            return width;
        }

        /// <summary>
        /// Any TMP re-render marks the keycaps for rebuilding on the next LateUpdate.
        /// </summary>
        private void TextUpdated(TMP_TextInfo info) => needsRedraw = true;

        // 글귀나 보이는 글자 수가 바뀐 프레임에만 키캡을 다시 짠다.
        private void LateUpdate()
        {
            if (target == null) return;
            // A change in the visible count also triggers a refresh, so keycaps follow a
            // typewriter-style reveal.
            if (needsRedraw || target.havePropertiesChanged || visibleCharacters != target.maxVisibleCharacters)
                RefreshGeometry();
        }

        public void RefreshGeometry()
        {
            if (target == null || !target.isActiveAndEnabled) return;
            // Forcing the TMP mesh first makes textInfo current before OnPopulateMesh reads
            // character and line positions.
            target.ForceMeshUpdate();
            SyncRect();
            SetVerticesDirty();
            visibleCharacters = target.maxVisibleCharacters;
            needsRedraw = false;
        }

        private void SyncRect()
        {
            if (target == null) return;
            var source = target.rectTransform;
            rectTransform.anchorMin = source.anchorMin;
            rectTransform.anchorMax = source.anchorMax;
            rectTransform.pivot = source.pivot;
            rectTransform.sizeDelta = source.sizeDelta;
            rectTransform.anchoredPosition = source.anchoredPosition;
            int order = target.transform.GetSiblingIndex();
            // When this graphic sits before the text, moving it shifts the text down by one, so
            // the target index is decremented. For example, with the graphic at 2 and the text at
            // 5, the graphic moves to 4 and the text ends up at 5, directly after it. The keycaps
            // are therefore drawn just before, and behind, the text.
            if (transform.GetSiblingIndex() < order) order--;
            transform.SetSiblingIndex(order);
        }

        protected override void OnDestroy()
        {
            if (target != null) target.OnPreRenderText -= TextUpdated;
            // The preprocessor is cleared only if it still points at this graphic, so a different
            // registration is left in place.
            if (target != null && target.textPreprocessor == this) target.textPreprocessor = null;
            base.OnDestroy();
        }

        protected override void OnPopulateMesh(VertexHelper mesh)
        {
            mesh.Clear();
            // The mesh is cleared first, so an inactive or disabled text leaves no keycaps behind.
            if (target == null || !target.enabled || !target.gameObject.activeInHierarchy) return;
            TMP_TextInfo info = target.textInfo;
            for (int i = 0; i < info.characterCount; i++)
            {
                if (i >= target.maxVisibleCharacters) break;
                foreach (string key in keys)
                {
                    string caption = Caption(key);
                    // Captions that would run past the character count or the visible limit are
                    // skipped.
                    if (string.IsNullOrEmpty(caption) || i + caption.Length > info.characterCount || i + caption.Length > target.maxVisibleCharacters) continue;
                    // 라틴 글자로 적힌 키 문구가 다른 단어 안쪽에 걸리면 건너뛴다.
                    if (i > 0 && IsLatin(info.characterInfo[i - 1].character)) continue;
                    bool found = true;
                    for (int ci = 0; ci < caption.Length; ci++)
                    {
                        // Every caption character must match and sit on the first character's
                        // line.
                        if (info.characterInfo[i + ci].character != caption[ci] || info.characterInfo[i + ci].lineNumber != info.characterInfo[i].lineNumber) { found = false; break; }
                    }
                    if (!found) continue;
                    if (i + caption.Length < info.characterCount && IsLatin(info.characterInfo[i + caption.Length].character)) continue;
                    var first = info.characterInfo[i];
                    var last = info.characterInfo[i + caption.Length - 1];
                    // Nothing is drawn when the caption's first character is not visible.
                    if (!first.isVisible) continue;
                    float slot = target.fontSize + 12f;
                    var line = info.lineInfo[first.lineNumber];
                    // 키캡 중심은 캡션 글자들의 가로 가운데와 줄의 세로 가운데다.
                    float centerY = (line.ascender + line.descender) * .5f;
                    // The square body has side slot and is centred between the first glyph's
                    // origin and the last glyph's advance.
                    float centerX = (first.origin + last.xAdvance) * .5f;
                    var body = new Rect(centerX - slot * .5f, centerY - slot * .5f, slot, slot);
                    int mouseButton = MouseButtonIndex(key);
                    if (mouseButton >= 0)
                        Mouse(mesh, body, mouseButton);
                    else
                    {
                        // 키캡: 비껴 놓은 그림자 위에 테두리와 윗면을 겹친다.
                        Rounded(mesh, new Rect(body.x + 2, body.y - 2, body.width, body.height), new Color32(0x8F, 0x80, 0x55, 0xB4), 5);
                        Rounded(mesh, body, TutorialPaperStyle.Ink, 5);
                        Rounded(mesh, new Rect(body.x + 1.5f, body.y + 1.5f, body.width - 3, body.height - 3), new Color32(0xFA, 0xF2, 0xD6, 0xFF), 5);
                    }
                    // Jumps past the caption and stops checking keys, so each span gets at most
                    // one icon.
                    i += caption.Length - 1;
                    break;
                }
            }
        }

        // 마우스 키캡: 둥근 몸체, 가로선과 가운데 세로선, 휠 단추. 해당 버튼만 색으로 강조한다.
        private static void Mouse(VertexHelper mesh, Rect slot, int button)
        {
            // The icon uses a 40-unit grid scaled to the slot. With a slot of 36, unit is 0.9 and
            // the body is 25.2 by 32.4.
            float unit = slot.width / 40f;
            var body = new Rect(slot.center.x - 14 * unit, slot.center.y - 18 * unit, 28 * unit, 36 * unit);
            var line = TutorialPaperStyle.Ink;
            Rounded(mesh, new Rect(body.x + unit, body.y - 2 * unit, body.width, body.height), new Color32(0, 0, 0, 100), 14 * unit);
            Rounded(mesh, body, line, 14 * unit);
            Rounded(mesh, new Rect(body.x + 2 * unit, body.y + 2 * unit, body.width - 4 * unit, body.height - 4 * unit), new Color32(0xFA, 0xF2, 0xD6, 0xFF), 12 * unit);
            // 왼쪽·오른쪽 버튼은 몸체 윗부분의 해당 쪽을 그 색으로 칠한다.
            if (button < 2)
                MouseButton(mesh, body, button == 1, button == 0 ? new Color32(0xFF, 0x99, 0x50, 0xFF) : new Color32(0x95, 0xA9, 0xFF, 0xFF), unit);
            // A horizontal divider at the body's middle, then a vertical divider running 16 units
            // up from it.
            Rounded(mesh, new Rect(body.x + 2 * unit, body.center.y, body.width - 4 * unit, 1.5f * unit), line, 0.75f * unit);
            Rounded(mesh, new Rect(body.center.x - 0.75f * unit, body.center.y, 1.5f * unit, 16 * unit), line, 0.75f * unit);
            var wheel = new Rect(body.center.x - 3.5f * unit, body.yMax - 16 * unit, 7 * unit, 11 * unit);
            Rounded(mesh, wheel, line, 3.5f * unit);
            Rounded(mesh, new Rect(wheel.x + 1.3f * unit, wheel.y + 1.3f * unit, wheel.width - 2.6f * unit, wheel.height - 2.6f * unit), button == 2 ? new Color32(0x40, 0xDC, 0xE9, 0xFF) : new Color32(0xBD, 0xB9, 0xA1, 0xFF), 2 * unit);
        }

        // 왼쪽·오른쪽 버튼 영역: 가운데 틈에서 시작해 바깥 모서리의 둥근 호를 따르는 부채꼴.
        private static void MouseButton(VertexHelper mesh, Rect body, bool right, Color color, float unit)
        {
            float r = 12 * unit, gap = 1.5f * unit, bottom = body.yMax - 14 * unit;
            var points = new List<Vector2> { new Vector2(-gap, body.center.y + 1.5f * unit), new Vector2(-r, body.center.y + 1.5f * unit) };
            float split = Mathf.Acos(-gap / r);
            for (int i = 0; i <= 8; i++)
            {
                float a = Mathf.Lerp(Mathf.PI, split, i / 8f);
                points.Add(new Vector2(Mathf.Cos(a) * r, bottom + Mathf.Sin(a) * r));
            }
            int start = mesh.currentVertCount;
            foreach (var point in points)
                mesh.AddVert(new Vector2(body.center.x + (right ? -point.x : point.x), point.y), color, Vector2.zero);
            // Fan triangles from the first point; the 11 points make 9 triangles.
            for (int i = 1; i < points.Count - 1; i++)
                mesh.AddTriangle(start, start + i, start + i + 1);
        }

        /// <summary>
        /// Only ASCII letters and digits count; accented and non-Latin letters do not.
        /// </summary>
        private static bool IsLatin(char c) => (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9');

        // 둥근 직사각형: 가운데 점을 중심으로, 모서리마다 4분면 호 5점을 이은 부채꼴 한 장.
        private static void Rounded(VertexHelper mesh, Rect rect, Color color, float radius = 5f)
        {
            int center = mesh.currentVertCount;
            // The radius is clamped to half the shorter side, so the corners never overlap.
            radius = Mathf.Min(radius, Mathf.Min(rect.width, rect.height) * .5f);
            mesh.AddVert(rect.center, color, Vector2.zero);
            var corners = new[] { new Vector2(rect.xMax - radius, rect.yMax - radius), new Vector2(rect.xMin + radius, rect.yMax - radius), new Vector2(rect.xMin + radius, rect.yMin + radius), new Vector2(rect.xMax - radius, rect.yMin + radius) };
            // Each corner arc covers its own 90° quadrant, starting with the top-right corner at
            // 0–90°. This gives 20 outline points around one centre vertex.
            for (int q = 0; q < 4; q++)
                for (int i = 0; i <= 4; i++)
                {
                    float a = (q * 90 + i * 22.5f) * Mathf.Deg2Rad;
                    mesh.AddVert(corners[q] + new Vector2(Mathf.Cos(a), Mathf.Sin(a)) * radius, color, Vector2.zero);
                }
            // The modulo closes the fan, joining the last outline point back to the first.
            for (int i = 0; i < 20; i++)
                mesh.AddTriangle(center, center + i + 1, center + (i + 1) % 20 + 1);
        }
    }
}

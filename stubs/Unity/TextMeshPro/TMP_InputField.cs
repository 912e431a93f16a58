// Stand-in for TextMeshPro's TMP_InputField: text with limits and content types, focus, typed characters from the keyboard, select/submit/end-edit events.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable, IUpdateSelectedHandler, IPointerClickHandler, ISubmitHandler, ICancelHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum InputType { Standard, AutoCorrect, Password }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }

        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SelectionEvent : UnityEvent<string> { }

        [SerializeField] private TMP_Text m_TextComponent;
        [SerializeField] private RectTransform m_TextViewport;
        [SerializeField] private Graphic m_Placeholder;
        [SerializeField] private ContentType m_ContentType;
        [SerializeField] private LineType m_LineType;
        [SerializeField] private int m_CharacterLimit;
        [SerializeField] private bool m_ReadOnly;
        [SerializeField] private bool m_RichText = true;
        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] private SubmitEvent m_OnSubmit = new SubmitEvent();
        [SerializeField] private SelectionEvent m_OnSelect = new SelectionEvent();
        [SerializeField] private SelectionEvent m_OnDeselect = new SelectionEvent();
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        private bool focused;
        private string originalText;
        private UnityEngine.InputSystem.Keyboard boundKeyboard;

        public TMP_Text textComponent { get => m_TextComponent; set { m_TextComponent = value; UpdateLabel(); } }
        public RectTransform textViewport { get => m_TextViewport; set => m_TextViewport = value; }
        public Graphic placeholder { get => m_Placeholder; set { m_Placeholder = value; UpdateLabel(); } }
        /// <summary>
        /// Setting the content type here changes only this field, while TextMeshPro also sets the
        /// line type, input type, keyboard type and character validation to match it.
        /// </summary>
        public ContentType contentType { get => m_ContentType; set => m_ContentType = value; }
        public LineType lineType { get => m_LineType; set => m_LineType = value; }
        public int characterLimit { get => m_CharacterLimit; set { m_CharacterLimit = Math.Max(0, value); SetText(text, true); } }
        public bool readOnly { get => m_ReadOnly; set => m_ReadOnly = value; }
        public bool richText { get => m_RichText; set { m_RichText = value; if (m_TextComponent != null) m_TextComponent.richText = value; } }
        public bool isFocused => focused;
        public bool wasCanceled { get; private set; }
        public bool onFocusSelectAll { get; set; } = true;
        public bool resetOnDeActivation { get; set; } = true;
        public bool restoreOriginalTextOnEscape { get; set; } = true;
        public Color caretColor { get; set; } = new Color(50f / 255f, 50f / 255f, 50f / 255f, 1f);
        public bool customCaretColor { get; set; }
        public Color selectionColor { get; set; } = new Color(168f / 255f, 206f / 255f, 255f / 255f, 192f / 255f);
        public int caretPosition { get; set; }
        public int selectionAnchorPosition { get; set; }
        public int selectionFocusPosition { get; set; }
        public OnValidateInput onValidateInput { get; set; }
        public SubmitEvent onEndEdit { get => m_OnEndEdit ??= new SubmitEvent(); set => m_OnEndEdit = value; }
        public SubmitEvent onSubmit { get => m_OnSubmit ??= new SubmitEvent(); set => m_OnSubmit = value; }
        public SelectionEvent onSelect { get => m_OnSelect ??= new SelectionEvent(); set => m_OnSelect = value; }
        public SelectionEvent onDeselect { get => m_OnDeselect ??= new SelectionEvent(); set => m_OnDeselect = value; }
        public OnChangeEvent onValueChanged { get => m_OnValueChanged ??= new OnChangeEvent(); set => m_OnValueChanged = value; }

        public string text { get => m_Text; set => SetText(value, true); }

        public void SetTextWithoutNotify(string input) => SetText(input, false);

        protected virtual void SetText(string value, bool sendCallback = true)
        {
            value = TextEditRules.Clamp(value, m_CharacterLimit);
            if (m_Text == value) return;
            m_Text = value;
            caretPosition = Math.Min(caretPosition, m_Text.Length);
            UpdateLabel();
            if (sendCallback) onValueChanged.Invoke(m_Text);
        }

        public void ForceLabelUpdate() => UpdateLabel();

        private void UpdateLabel()
        {
            if (m_TextComponent != null)
            {
                // The mask character is fixed to '*' in this stub, whereas TextMeshPro uses its
                // asteriskChar setting.
                string shown = m_ContentType == ContentType.Password || m_ContentType == ContentType.Pin ? new string('*', m_Text.Length) : m_Text;
                string composing = focused ? Input.compositionString : string.Empty;
                m_TextComponent.text = string.IsNullOrEmpty(composing) ? shown : shown.Insert(Math.Min(caretPosition, shown.Length), composing);
            }
            if (m_Placeholder != null) m_Placeholder.enabled = string.IsNullOrEmpty(m_Text) && string.IsNullOrEmpty(focused ? Input.compositionString : null);
        }

        public void ActivateInputField()
        {
            if (!isActiveAndEnabled) return;
            if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject != gameObject && !EventSystem.current.alreadySelecting)
                EventSystem.current.SetSelectedGameObject(gameObject);
            if (focused) return;
            focused = true;
            wasCanceled = false;
            originalText = m_Text;
            caretPosition = m_Text.Length;
            if (onFocusSelectAll) { selectionAnchorPosition = 0; selectionFocusPosition = m_Text.Length; }
            Bind(UnityEngine.InputSystem.Keyboard.current);
        }

        public void DeactivateInputField(bool clearSelection = false)
        {
            if (!focused) return;
            focused = false;
            Bind(null);
            UpdateLabel();
            onEndEdit.Invoke(m_Text);
            if (clearSelection && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject && !EventSystem.current.alreadySelecting)
                EventSystem.current.SetSelectedGameObject(null);
        }

        private void Bind(UnityEngine.InputSystem.Keyboard keyboard)
        {
            if (boundKeyboard != null) boundKeyboard.onTextInput -= Type;
            boundKeyboard = keyboard;
            if (boundKeyboard != null) boundKeyboard.onTextInput += Type;
        }

        /// <summary>One typed character: backspace deletes, return submits a single line, escape restores, others insert if valid.</summary>
        private void Type(char ch)
        {
            // Only backspace, return, escape and characters that can be inserted are handled here.
            // Arrow keys, delete, copy and paste do nothing in this stub, unlike TextMeshPro's
            // input field, which handles them.
            if (!focused || m_ReadOnly) return;
            if (selectionAnchorPosition != selectionFocusPosition && ch != 27 && ch != '\n' && ch != '\r')
            {
                int from = Math.Min(selectionAnchorPosition, selectionFocusPosition);
                int to = Math.Min(m_Text.Length, Math.Max(selectionAnchorPosition, selectionFocusPosition));
                caretPosition = from;
                selectionAnchorPosition = selectionFocusPosition = from;
                SetText(m_Text.Remove(from, to - from), true);
                if (ch == '\b') return;
            }
            if (ch == '\b')
            {
                if (caretPosition > 0) { var t = m_Text.Remove(caretPosition - 1, 1); caretPosition--; SetText(t, true); }
                return;
            }
            if (ch == '\n' || ch == '\r')
            {
                if (m_LineType == LineType.MultiLineNewline) { Insert('\n'); return; }
                onSubmit.Invoke(m_Text);
                DeactivateInputField();
                return;
            }
            if (ch == 27)
            {
                wasCanceled = true;
                if (restoreOriginalTextOnEscape) SetText(originalText, true);
                DeactivateInputField();
                return;
            }
            if (onValidateInput != null) ch = onValidateInput(m_Text, caretPosition, ch);
            if (ch == 0 || !TextEditRules.Accepts((int)m_ContentType, m_Text, caretPosition, ch)) return;
            Insert(ch);
        }

        private void Insert(char ch)
        {
            if (m_CharacterLimit > 0 && m_Text.Length >= m_CharacterLimit) return;
            var t = m_Text.Insert(Math.Min(caretPosition, m_Text.Length), ch.ToString());
            caretPosition++;
            SetText(t, true);
        }

        /// <summary>
        /// This method is empty in this stub, because typing reaches Type through the keyboard's
        /// onTextInput, which ActivateInputField binds. TextMeshPro's input field reads key events
        /// here while it has focus.
        /// </summary>
        public virtual void OnUpdateSelected(BaseEventData eventData) { }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) ActivateInputField();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (IsActive() && IsInteractable() && !focused) ActivateInputField();
        }

        public virtual void OnCancel(BaseEventData eventData)
        {
            if (!focused) return;
            wasCanceled = true;
            if (restoreOriginalTextOnEscape) SetText(originalText, true);
            DeactivateInputField();
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            onSelect.Invoke(m_Text);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
            onDeselect.Invoke(m_Text);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            UpdateLabel();
        }

        protected override void OnDisable()
        {
            if (focused) { focused = false; Bind(null); }
            base.OnDisable();
        }
    }
}

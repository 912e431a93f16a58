// Stand-in for UGUI's legacy InputField: text with limits and content types, focus, typed characters from the keyboard, submit and end-edit events.
using System;
using System.Text;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Shared editing rules of InputField and TMP_InputField.</summary>
    internal static class TextEditRules
    {
        internal static bool Accepts(int contentType, string current, int caret, char ch)
        {
            // 0 Standard, 1 Autocorrected, 2 IntegerNumber, 3 DecimalNumber, 4 Alphanumeric, 5 Name, 6 EmailAddress, 7 Password, 8 Pin, 9 Custom
            switch (contentType)
            {
                case 2:
                case 8:
                    return char.IsDigit(ch) || (ch == '-' && caret == 0 && contentType == 2 && !current.Contains("-"));
                case 3:
                    return char.IsDigit(ch) || (ch == '-' && caret == 0 && !current.Contains("-")) || ((ch == '.' || ch == ',') && !current.Contains(".") && !current.Contains(","));
                case 4:
                    return char.IsLetterOrDigit(ch);
                case 5:
                    // This only filters characters. UGUI's Name validation also rewrites case: it
                    // capitalises a letter at the start or after a space and lowers a capital that
                    // follows another letter.
                    return char.IsLetter(ch) || ch == ' ' || ch == '\'' || ch == '-';
                case 6:
                    return !char.IsWhiteSpace(ch);
                default:
                    return !char.IsControl(ch);
            }
        }

        internal static string Clamp(string text, int limit) => limit > 0 && text != null && text.Length > limit ? text.Substring(0, limit) : text ?? string.Empty;
    }

    public class InputField : Selectable, IUpdateSelectedHandler, IPointerClickHandler, ISubmitHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum InputType { Standard, AutoCorrect, Password }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }

        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class EndEditEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] private Text m_TextComponent;
        [SerializeField] private Graphic m_Placeholder;
        [SerializeField] private ContentType m_ContentType;
        [SerializeField] private LineType m_LineType;
        [SerializeField] private int m_CharacterLimit;
        [SerializeField] private bool m_ReadOnly;
        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] private SubmitEvent m_OnSubmit = new SubmitEvent();
        [SerializeField] private EndEditEvent m_OnEndEdit = new EndEditEvent();
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        private bool focused;
        private string originalText;
        private InputSystem.Keyboard boundKeyboard;

        public bool isFocused => focused;
        public int caretPosition { get; set; }
        public OnValidateInput onValidateInput { get; set; }
        public SubmitEvent onSubmit { get => m_OnSubmit ??= new SubmitEvent(); set => m_OnSubmit = value; }
        public EndEditEvent onEndEdit { get => m_OnEndEdit ??= new EndEditEvent(); set => m_OnEndEdit = value; }
        public OnChangeEvent onValueChanged { get => m_OnValueChanged ??= new OnChangeEvent(); set => m_OnValueChanged = value; }

        public string text { get => m_Text; set => SetText(value, true); }

        private void SetText(string value, bool sendCallback)
        {
            // Only the length is clamped here. UGUI's text setter also runs each character through
            // onValidateInput and the content type's validation, and it strips newlines from a
            // single-line field.
            value = TextEditRules.Clamp(value, m_CharacterLimit);
            if (m_Text == value) return;
            m_Text = value;
            caretPosition = Math.Min(caretPosition, m_Text.Length);
            UpdateLabel();
            if (sendCallback) onValueChanged.Invoke(m_Text);
        }

        protected void UpdateLabel()
        {
            if (m_TextComponent != null) m_TextComponent.text = m_ContentType == ContentType.Password || m_ContentType == ContentType.Pin ? new string('*', m_Text.Length) : m_Text;
            if (m_Placeholder != null) m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
        }

        public void ActivateInputField()
        {
            if (!isActiveAndEnabled) return;
            if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject != gameObject) EventSystem.current.SetSelectedGameObject(gameObject);
            if (focused) return;
            focused = true;
            originalText = m_Text;
            caretPosition = m_Text.Length;
            Bind(InputSystem.Keyboard.current);
        }

        public void DeactivateInputField() => DeactivateInputField(false);

        public void DeactivateInputField(bool clearSelection)
        {
            if (!focused) return;
            focused = false;
            Bind(null);
            onEndEdit.Invoke(m_Text);
            if (clearSelection && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject) EventSystem.current.SetSelectedGameObject(null);
        }

        private void Bind(InputSystem.Keyboard keyboard)
        {
            if (boundKeyboard != null) boundKeyboard.onTextInput -= Type;
            boundKeyboard = keyboard;
            if (boundKeyboard != null) boundKeyboard.onTextInput += Type;
        }

        /// <summary>One typed character: backspace deletes, return submits a single line, others insert if valid.</summary>
        private void Type(char ch)
        {
            if (!focused || m_ReadOnly) return;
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
                SetText(originalText, true);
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
            var t = m_Text.Insert(caretPosition, ch.ToString());
            caretPosition++;
            SetText(t, true);
        }

        /// <summary>
        /// Empty in this stub, unlike UGUI, where it drains the queued keyboard events each frame
        /// and edits the text. Here, typed characters arrive only through the keyboard bound in
        /// ActivateInputField.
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

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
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

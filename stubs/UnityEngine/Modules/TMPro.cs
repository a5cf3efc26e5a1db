// Stand-in for the TextMeshPro package (TMPro): text components store their text; layout is a plain row of characters.
using UnityEngine;

namespace TMPro
{
    public struct TMP_CharacterInfo
    {
        public Vector3 bottomLeft;
        public Vector3 bottomRight;
    }

    public class TMP_TextInfo
    {
        public int characterCount;
        public TMP_CharacterInfo[] characterInfo;
    }

    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text = "";
        public float fontSize = 36f;
        public bool enableAutoSizing;
        public Vector4 margin;

        // Each character is laid out half a font size wide, left to right from the local origin.
        public TMP_TextInfo textInfo
        {
            get
            {
                string s = text ?? "";
                TMP_TextInfo info = new TMP_TextInfo { characterCount = s.Length, characterInfo = new TMP_CharacterInfo[s.Length] };
                float w = fontSize * 0.5f;
                for (int i = 0; i < s.Length; i++)
                {
                    info.characterInfo[i] = new TMP_CharacterInfo { bottomLeft = new Vector3(i * w, 0f, 0f), bottomRight = new Vector3((i + 1) * w, 0f, 0f) };
                }
                return info;
            }
        }
    }
    public class TextMeshPro : TMP_Text { }
    public class TextMeshProUGUI : TMP_Text { }

    // While selected it takes the typed text (Backspace deletes, Enter ends the input) and shows it in its text component.
    public class TMP_InputField : UnityEngine.UI.Selectable
    {
        public class SelectionEvent : UnityEngine.Events.UnityEvent<string> { }
        public string text = "";
        public TMP_Text textComponent;
        public SelectionEvent onSelect = new SelectionEvent();
        public bool isFocused { get { return selected == this; } }
        public void ActivateInputField() { Select(); }
        public override void Click() { base.Click(); onSelect.Invoke(text); }

        void LateUpdate()
        {
            foreach (char c in isFocused ? Input.inputString : "")
            {
                if (c == '\b') text = text.Length > 0 ? text.Substring(0, text.Length - 1) : "";
                else if (c == '\n') selected = null;
                else text += c;
            }
            if (textComponent) textComponent.text = text;
        }
    }
    public class TMP_Dropdown : UnityEngine.UI.Selectable { }
}

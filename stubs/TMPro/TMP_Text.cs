// Stand-in for TextMeshPro's TMPro (TMP_Text, TextMeshProUGUI, TMP_InputField).
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        /// <summary>
        /// Only stores the string here, while TextMeshPro's setter also marks the text for a mesh
        /// and layout rebuild.
        /// </summary>
        public string text { get; set; }

        public void SetText(string sourceText) => text = sourceText;
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        private string _text = "";

        public OnChangeEvent onValueChanged { get; } = new OnChangeEvent();

        public string text
        {
            get => _text;
            set
            {
                string newText = value ?? "";
                if (_text == newText)
                {
                    return;
                }
                _text = newText;
                onValueChanged.Invoke(newText);
            }
        }
    }
}

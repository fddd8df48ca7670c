// Stand-in for TMPro (TextMeshPro package): text components and the input field as data holders.
using System;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    [Flags]
    public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16, SmallCaps = 32, Strikethrough = 64 }

    public class TMP_Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
        public FontStyles fontStyle { get; set; }
    }

    public class TextMeshProUGUI : TMP_Text { }

    // Writing text fires onValueChanged when it changes, as TMP does; onEndEdit is fired by the host.
    public class TMP_InputField : Selectable
    {
        string value = "";
        TMP_Text shown;

        public UnityEvent<string> onValueChanged { get; set; } = new UnityEvent<string>();
        public UnityEvent<string> onEndEdit { get; set; } = new UnityEvent<string>();

        public string text
        {
            get { return value; }
            set
            {
                string v = value ?? "";
                if (this.value == v) return;
                this.value = v;
                if (shown is not null) shown.text = v;
                onValueChanged.Invoke(v);
            }
        }

        // The text component showing the field's text (a detached one unless the host sets it).
        public TMP_Text textComponent
        {
            get
            {
                shown ??= new TextMeshProUGUI();
                shown.text = value;
                return shown;
            }
            set { shown = value; }
        }
    }
}

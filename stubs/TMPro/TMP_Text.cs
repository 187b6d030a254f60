// Stand-in for TextMesh Pro's TMP_Text and TextMeshProUGUI (not TextMesh Pro's code): text, colour and size held for the host to read.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro;

public abstract class TMP_Text : MaskableGraphic
{
    private string _text = "";

    public virtual string text { get => _text; set => _text = value ?? ""; }

    public float fontSize { get; set; } = 36f;

    public float alpha
    {
        get { return color.a; }
        set
        {
            Color c = color;
            c.a = value;
            color = c;
        }
    }
}

public class TextMeshProUGUI : TMP_Text
{
}

// Stand-in for UnityEngine.UI's Graphic, MaskableGraphic, Image and Text (not Unity's code): they hold what they would draw.
using UnityEngine.EventSystems;

namespace UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public abstract class Graphic : UIBehaviour
{
    private Color _color = Color.white;

    public virtual Color color { get => _color; set => _color = value; }

    public bool raycastTarget { get; set; } = true;
    private Material _material;

    // Unity hands out the default UI material when none is set.
    public Material material { get => _material ??= new Material(); set => _material = value; }

    public RectTransform rectTransform => transform as RectTransform;
}

public abstract class MaskableGraphic : Graphic
{
    public bool maskable { get; set; } = true;
}

public class Image : MaskableGraphic
{
    public enum Type
    {
        Simple,
        Sliced,
        Tiled,
        Filled,
    }

    private float _fillAmount = 1f;

    public Sprite sprite { get; set; }
    public Sprite overrideSprite { get; set; }
    public Type type { get; set; }
    public bool preserveAspect { get; set; }

    public float fillAmount { get => _fillAmount; set => _fillAmount = Mathf.Clamp01(value); }
}

public class Text : MaskableGraphic
{
    public string text { get; set; } = "";
    public int fontSize { get; set; } = 14;
}

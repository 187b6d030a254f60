/*
 * Dims a difficulty image to 20% alpha when inactive and shows it fully opaque when active.
 */
using UnityEngine;
using UnityEngine.UI;

public class DifficultImage : MonoBehaviour
{
    public void Init (bool active)
    {
        var image = GetComponent<Image> ();

        if (active)
            image.color = new Color (1f, 1f, 1f, 1f);
        else
            image.color = new Color (1f, 1f, 1f, 0.2f);
    }
}

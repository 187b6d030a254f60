using TMPro;
using UnityEngine;

namespace Tutorial
{
    /// <summary>
    /// The panel that tells the player what the tutorial's step asks for.
    /// </summary>
    public class TutMessageManager : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _text;

        public void Show(string text)
        {
            _text.text = text;
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}

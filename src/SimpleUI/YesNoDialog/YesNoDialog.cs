/*
 * Shows a two-button message through SimpleUI and reuses the one dialog instance. Each Show
 * overwrites the texts and replaces both buttons' listeners, so only the latest callbacks run. The
 * no button is hidden when no text is given for it. Either button deactivates the dialog before
 * running its callback, so a callback may open a new dialog.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI.YesNoDialog
{
    /// <summary>
    /// A message with a yes button and, when a no text is given, a no button; either closes it.
    /// </summary>
    public class YesNoDialog : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _titleText;
        [SerializeField] private TextMeshProUGUI _descriptionText;
        [SerializeField] private Button _yesButton;
        [SerializeField] private TextMeshProUGUI _yesText;
        [SerializeField] private Button _noButton;
        [SerializeField] private TextMeshProUGUI _noText;

        public static void Show(string title, string description, string yesText, Action onYes = null, string noText = null, Action onNo = null)
        {
            var dialog = SimpleUI.Instance.Show<YesNoDialog>();
            dialog._titleText.text = title;
            dialog._descriptionText.text = description;
            dialog._yesText.text = yesText;
            dialog._noText.text = noText;
            dialog._noButton.gameObject.SetActive(noText != null);
            // The buttons stay the same between calls, so without clearing first, the callbacks of
            // earlier calls would also fire.
            dialog._yesButton.onClick.RemoveAllListeners();
            dialog._yesButton.onClick.AddListener(() => dialog.Close(onYes));
            dialog._noButton.onClick.RemoveAllListeners();
            dialog._noButton.onClick.AddListener(() => dialog.Close(onNo));
        }

        private void Close(Action then)
        {
            // Hiding comes before the callback, so a Show made inside the callback leaves the
            // dialog open.
            gameObject.SetActive(false);
            then?.Invoke();
        }
    }
}

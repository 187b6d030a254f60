/*
 * Static entry point for a single no-internet dialog built from a Resources prefab. Show removes
 * any dialog still referenced, creates a new one, fills its localized texts, wires the retry,
 * cancel and close buttons, and keeps it across scene loads. Each button hides the dialog at once,
 * runs its callback if it has one, and destroys the object half a second later. DestroyCurrent
 * removes the current dialog immediately.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI.YesNoDialog
{
    public class NoInternetDialog : MonoBehaviour
    {
        [SerializeField] private Button _yesButton;
        [SerializeField] private Button _noButton;
        [SerializeField] private Button _closeButton;
        [SerializeField] private Button _modalBlockerButton;
        [SerializeField] private TextMeshProUGUI _titleText;
        [SerializeField] private TextMeshProUGUI _descriptionText;
        [SerializeField] private TextMeshProUGUI _yesText;
        [SerializeField] private TextMeshProUGUI _noText;

        /// <summary>
        /// The most recently shown dialog; only Show and DestroyCurrent write it.
        /// </summary>
        private static NoInternetDialog _instance = null;

        public static void DestroyCurrent()
        {
            if (_instance != null)
            {
                Destroy(_instance.gameObject);
                _instance = null;
            }
        }
        
        public static void Show(Action onYesClick, Action noButtonClick = null)
        {
            if (_instance != null)
            {
                Destroy(_instance.gameObject);
            }
            var go = Instantiate(Resources.Load<GameObject>("UI/YesNoDialog/NoInternetDialog"));
            var instance = go.GetComponent<NoInternetDialog>();

            instance._titleText.text = GameLocalization.Localize("no_internetdialog_title");
            instance._descriptionText.text = GameLocalization.Localize("no_internetdialog_description");
            instance._yesText.text = GameLocalization.Localize("repeat");
            instance._yesButton.onClick.AddListener(() =>
            {
                // Listeners are removed first so a second click before the delayed Destroy cannot
                // run onYesClick twice. onYesClick is called without a null check, so callers must
                // pass one.
                instance._yesButton.onClick.RemoveAllListeners();
                instance.gameObject.SetActive(false);
                onYesClick();
                Destroy(instance.gameObject, 0.5f);

                DarkTonic.MasterAudio.MasterAudio.PlaySound("GUI (1)");
            });


            instance._noButton.onClick.AddListener(() =>
            {
                instance._noButton.onClick.RemoveAllListeners();
                instance.gameObject.SetActive(false);
                noButtonClick?.Invoke();
                Destroy(instance.gameObject, 0.5f);
                DarkTonic.MasterAudio.MasterAudio.PlaySound("GUI (1)");
            });
            instance._noText.text = GameLocalization.Localize("cancel");
            

            // Closing only dismisses the dialog; neither callback runs.
            instance._closeButton.onClick.AddListener(() =>
            {
                instance._closeButton.onClick.RemoveAllListeners();
                instance.gameObject.SetActive(false);
                Destroy(instance.gameObject, 0.5f);
            });

            instance.gameObject.SetActive(true);
            _instance = instance;
            DontDestroyOnLoad(_instance);
        }
        
        
    }
}

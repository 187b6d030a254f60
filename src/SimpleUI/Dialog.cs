using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI
{
    /// <summary>
    /// A mentor's message: a name, a text and an avatar, on its own canvas above the UI root, so it
    /// stays seen while the root is faded. Each of its buttons closes it and runs its action.
    /// </summary>
    public class Dialog : SingletonMonoBehaviour<Dialog>
    {
        [SerializeField] private GameObject _panel;
        [SerializeField] private TextMeshProUGUI _nameText;
        [SerializeField] private TextMeshProUGUI _text;
        [SerializeField] private Image _avatar;
        [SerializeField] private Button _okButton;
        [SerializeField] private TextMeshProUGUI _okText;
        [SerializeField] private Button _cancelButton;
        [SerializeField] private Button _closeButton;

        public static void Show(string name, string text, Sprite avatar, string okText, Action onOk, Action onCancel, Action onClose)
        {
            var dialog = Instance;
            dialog._nameText.text = name;
            dialog._text.text = text;
            dialog._avatar.sprite = avatar;
            dialog._okText.text = okText ?? GameLocalization.Localize("ok");
            dialog.CloseOn(dialog._okButton, onOk);
            dialog.CloseOn(dialog._cancelButton, onCancel);
            dialog.CloseOn(dialog._closeButton, onClose);
            dialog._panel.SetActive(true);
        }

        private void CloseOn(Button button, Action then)
        {
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() =>
            {
                _panel.SetActive(false);
                then?.Invoke();
            });
        }
    }
}

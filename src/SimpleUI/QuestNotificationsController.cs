/*
 * Routes quest notifications to one QuestNotification created under _root at Awake, and ShowsAny
 * reports whether that banner is on screen. Show returns false while the banner is busy or its
 * parent is inactive, so the caller can try again later.
 */
using ConcreteSharedLogic.Modules;
using UnityEngine;
using UI.PlayerControls;

namespace SimpleUI
{
    public class QuestNotificationsController : MonoBehaviour, UI.INotifController
    {
        [SerializeField] private UI.NotifType _notifType;
        [SerializeField] NotificationViewData _notificationSettings;
        [SerializeField] Transform _root;
        [SerializeField] GameObject _viewPrefab;

        QuestNotification _questNotification;

        public UI.NotifType NotifType { get { return _notifType; } }

        private void Awake()
        {
            SetupNotifications();
        }

        private void SetupNotifications()
        {
            // The prefab must carry a QuestNotification component.
            _questNotification = Object.Instantiate(_viewPrefab, _root).GetComponent<QuestNotification>();
        }

        public bool ShowsAny
        {
            get { return _questNotification.IsShowing; }
        }

        public bool Show(UI.NotifSettings settings)
        {
            // Settings of any other type give null here and make the Show call below throw.
            UI.NotifSettingsHIDQuest newSettings = settings as UI.NotifSettingsHIDQuest;
            if(_questNotification.IsShowing)
                return false;
            // A hidden parent would keep the banner invisible while still marking it as showing.
            if(!_questNotification.transform.parent.gameObject.activeInHierarchy)
                return false;
            _questNotification.Show(_notificationSettings, newSettings.Quest, newSettings.TitleLocalizationKey);
            return true;
        }

        public void CancelAll()
        {
            _questNotification.Cancel();
        }
    }
}

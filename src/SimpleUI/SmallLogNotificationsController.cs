/*
 * Keeps a pool of NotificationView instances created at Awake and shows each text-and-icon
 * notification on the first free one. When every view is busy, view 0 is reused, and its Show
 * restarts its tweens. ShowsAny is true while any view in the pool is visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.PlayerCapitalComponent;
using UnityEngine;
using UI.PlayerControls;

namespace SimpleUI
{
    public class SmallLogNotificationsController : MonoBehaviour, UI.INotifController
    {
        [SerializeField] private UI.NotifType _notifType;
        [SerializeField] NotificationViewData _notificationSettings;
        /// <summary>
        /// Pool size. A value of 0 leaves the list empty, so every Show call throws.
        /// </summary>
        [Range(0,10)][SerializeField] private int _notificationsCacheCount;
        
        [SerializeField] GameObject _notificationViewPrefab;
        [SerializeField] Transform _notificationContentRoot;

        private List<NotificationView> _notificationViews;

        public UI.NotifType NotifType { get { return _notifType; } }

        private void Awake()
        {
            SetupNotifications();
        }

        public bool ShowsAny
        {
            get { return _notificationViews.Any(view => view.IsShowing); }
        }

        private void SetupNotifications()
        {
             _notificationViews = new List<NotificationView>();
            for (int i = 0; i < _notificationsCacheCount; i++)
            {
                var notifView = UnityEngine.Object.Instantiate(_notificationViewPrefab, _notificationContentRoot);
                _notificationViews.Add(notifView.GetComponent<NotificationView>());
            }
        }

        public bool Show(UI.NotifSettings settings)
        {
            string text = settings.Text;
            Sprite icon = settings.Sprite;

            // Throws instead of returning false, so the manager never retries after this error.
            if(_notificationViews.IsNullOrEmpty() ||_notificationSettings == null)
            {
                throw new NullReferenceException("Notification view array or settings is null. Please ensure you've setted these values correctly or Awake was called");
            }

            int index = _notificationViews.FindIndex(notificationView => !notificationView.IsShowing);
            
            // With no free view, the first one is cut short and reused.
            if(index == -1)
                index = 0;

            var notificationView = _notificationViews[index];

            // All views share _notificationContentRoot, so false here means that root is inactive
            // and the manager keeps the settings pending.
            if(!notificationView.transform.parent.gameObject.activeInHierarchy)
                return false;

            notificationView.Show(_notificationSettings, text, icon);

            return true;
        }

        public void CancelAll()
        {
            foreach (var notif in _notificationViews)
            {
                notif.Cancel();
            }
        }
    }
}

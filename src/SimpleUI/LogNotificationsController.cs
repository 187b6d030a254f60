/*
 * Keeps a fixed pool of notification views and shows log-style messages in whichever one is free.
 * Awake creates the pool under _root once. Show then scans the children of _root in order and
 * gives the message text to the first view that is not already showing. ShowsAny and CancelAll
 * work on the pooled list rather than on the hierarchy.
 */
using System.Collections.Generic;
using System.Linq;
using UI;
using UI.PlayerControls;
using UnityEngine;

namespace SimpleUI
{
    public class LogNotificationsController : MonoBehaviour, INotifController
    {
        public NotifType NotifType
        {
            get { return _notifType; }
        }

        [SerializeField] private NotifType _notifType;
        /// <summary>
        /// Number of views created in Awake, limited to 0..10 in the inspector. The pool never
        /// grows afterwards, so this also caps how many messages can be visible at once.
        /// </summary>
        [SerializeField] [Range(0,10)] private int _notificationsCacheCount = 3;
        [SerializeField] private NotificationViewData _notificationSettings;
        [SerializeField] private Transform _root;

        [SerializeField] private GameObject _viewPrefab;

        private readonly List<NotificationView> _notifications = new List<NotificationView>();
        
        private void Awake()
        {
            SetupNotifications();
        }

        private void SetupNotifications()
        {
            for (int i = _notificationsCacheCount; i > 0; i--)
            {
                var instance = Instantiate(_viewPrefab, _root);
                _notifications.Add(instance.GetComponent<NotificationView>());
            }
        }

        public bool ShowsAny
        {
            get { return _notifications.Any(view => view.IsShowing); }
        }


        /// <summary>
        /// Returns true when a free view took the message. Returns false when every child of _root
        /// is busy, and the message is then dropped. Only settings.Text is passed on; the look
        /// comes from the serialized _notificationSettings.
        /// </summary>
        public bool Show(NotifSettings settings)
        {
            for (int i = 0; i != _root.childCount; i++)
            {
                var notif = _root.GetChild(i).GetComponent<NotificationView>();
                if (notif.IsShowing)
                {
                    continue;
                }
                notif.Show(_notificationSettings, settings.Text, null);
                return true;
            }
            return false;
        }

        public void CancelAll()
        {
            foreach (var notif in _notifications)
            {
                notif.Cancel();
            }
        }
    }
}

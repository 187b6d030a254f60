/*
 * Implements the push interface with Unity's Android notification API on one high-importance
 * channel, which the constructor registers. Notifications are scheduled with caller-chosen ids, so
 * the same id can be cancelled later.
 */
using Unity.Notifications.Android;
using UnityEngine;

public class UnityAndroidPushNotification : IPushNotification
{
    public UnityAndroidPushNotification()
    {
        var channel = new AndroidNotificationChannel()
        {
            Id = _channelID,
            Name = "Default Channel",
            Importance = Importance.High,
            Description = "Generic notifications",
        };

        AndroidNotificationCenter.RegisterNotificationChannel(channel);
    }

    /// <summary>
    /// Derived from the application identifier; the constructor and SendNotif must use the same
    /// channel id.
    /// </summary>
    private static string _channelID => $"channel_{Application.identifier}";

    public void SendNotif(int id, long delay, string title, string message, Color32 bgColor)
    {
        var notification = new AndroidNotification();

        notification.Title = title;
        notification.Text = message;
        // The delay is in seconds from the local device clock, e.g. 3600 fires one hour from now.
        notification.FireTime = System.DateTime.Now.AddSeconds(delay);
        notification.Color = bgColor;
        notification.SmallIcon = "notify_icon_small";
        notification.Style = NotificationStyle.BigTextStyle;

        AndroidNotificationCenter.SendNotificationWithExplicitID(notification, _channelID, id);
    }

    public void CancelNotif(int id)
    {
        AndroidNotificationCenter.CancelNotification(id);
    }

    public void CancelAll()
    {
        AndroidNotificationCenter.CancelAllNotifications();
    }
}

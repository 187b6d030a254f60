// Stand-in for Unity's Mobile Notifications package, Android side (not the package's code): a scheduled notification is recorded by id and printed; a cancel removes it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Notifications.Android;

/// <summary>
/// These values run 0 to 3, unlike the package's enum (Low 2, Default 3, High 4), so int casts
/// differ.
/// </summary>
public enum Importance
{
    None,
    Low,
    Default,
    High
}

public enum NotificationStyle
{
    None,
    BigTextStyle
}

public struct AndroidNotificationChannel
{
    public string Id { get; set; }
    public string Name { get; set; }
    public Importance Importance { get; set; }
    public string Description { get; set; }
}

public struct AndroidNotification
{
    public string Title { get; set; }
    public string Text { get; set; }
    public DateTime FireTime { get; set; }
    public Color? Color { get; set; }
    public string SmallIcon { get; set; }
    public NotificationStyle Style { get; set; }
}

public static class AndroidNotificationCenter
{
    private static readonly Dictionary<string, AndroidNotificationChannel> Channels = new Dictionary<string, AndroidNotificationChannel>();
    public static readonly Dictionary<int, AndroidNotification> Scheduled = new Dictionary<int, AndroidNotification>();

    public static void RegisterNotificationChannel(AndroidNotificationChannel channel)
    {
        Channels[channel.Id] = channel;
    }

    public static void SendNotificationWithExplicitID(AndroidNotification notification, string channelId, int id)
    {
        Scheduled[id] = notification;
        Console.Out.WriteLine($"[push] #{id} on {Channels[channelId].Name} at {notification.FireTime:yyyy-MM-dd HH:mm:ss}: {notification.Title} - {notification.Text}");
    }

    public static void CancelNotification(int id)
    {
        if (Scheduled.Remove(id))
        {
            Console.Out.WriteLine($"[push] #{id} cancelled");
        }
    }

    public static void CancelAllNotifications()
    {
        foreach (int id in new List<int>(Scheduled.Keys))
        {
            CancelNotification(id);
        }
    }
}

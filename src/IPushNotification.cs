using UnityEngine;

/// <summary>
/// Schedules the device's local notifications; delay is in seconds.
/// </summary>
public interface IPushNotification
{
    void SendNotif(int id, long delay, string title, string message, Color32 bgColor);
    void CancelNotif(int id);
    void CancelAll();
}

/*
 * Holds the global push service, set to the Android implementation on first use.
 */
using UnityEngine;

public class PushNotificationManager
{
    public static IPushNotification IPush; //Dependency Injection

    static PushNotificationManager()
    {
        IPush = new UnityAndroidPushNotification();
    }
}

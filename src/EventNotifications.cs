using System.Linq;
using ConcreteSharedLogic.src.Items;
using Newtonsoft.Json;
using SharedLogic.ConcreteSharedLogic.src.Items;
using UnityEngine;

public enum EventNotificationType
{
    EnergyRecovery,
    EndTravel,
    FoodChest,
    ResourcesRecovered
}

/// <summary>
/// Each reminder's state, kept in PlayerPrefs; its cool-down in seconds is the PUSH row named
/// after its type, and its texts are localised by type.
/// </summary>
public static class EventNotifications
{
    private const string SaveKeyPrefix = "EventNotification_";

    public static EventNotification Get(EventNotificationType type)
    {
        var saved = PlayerPrefs.GetString(SaveKeyPrefix + type, null);
        return saved == null ? new EventNotification() : JsonConvert.DeserializeObject<EventNotification>(saved);
    }

    public static void Save(EventNotification eventNotification, EventNotificationType type)
    {
        PlayerPrefs.SetString(SaveKeyPrefix + type, JsonConvert.SerializeObject(eventNotification));
    }

    public static int GetCoolDown(EventNotificationType type)
    {
        return (int) Definitions.GetAll<PushConfig>().First(c => c.Id == type.ToString()).Offset;
    }

    public static string GetTitle(EventNotificationType type)
    {
        return GameLocalization.Localize("push_" + type + "_title");
    }

    public static string GetDesc(EventNotificationType type)
    {
        return GameLocalization.Localize("push_" + type + "_desc");
    }
}

/*
 * Schedules local push reminders when the app is paused, and cancels them on resume and on start.
 * Start reads the food-event shop resource and a push-config delay. It then fetches the energy,
 * raft-travel and shop modules, either at once or after shared logic reports initialization. On
 * pause it sends reminders for energy refill, travel end, the food event, resource regrowth on the
 * home island and the next daily reward. The typed reminders go through SendEventNotif, which
 * checks a per-type cooldown and saved state in EventNotifications.
 */
using ExportLib;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.SharedLogic.src.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src;

public class NotifyController : SingletonMonoBehaviour<NotifyController>
{
    /// <summary>
    /// Read in seconds from push config; it is multiplied by 1000 before comparison with
    /// millisecond timestamps.
    /// </summary>
    private long _timeSinceStartToShowEventNotif;
    private const string FOOD_EVENT_SHOP_RES_ID = "ShopAppChestFood";
    private ShopResource _foodEventShopRes;
    private EnergyModule _energyModule;
    private RaftTravelModule _raftTravelModule;
    private ShopModule _shopModule;

    private void Start()
    {
        //Get intern var
        _foodEventShopRes = 
            Definitions.GetAll<ShopResource>().First(x => x.id == FOOD_EVENT_SHOP_RES_ID);

        var pushConfigs = Definitions.GetAll<PushConfig>();
        _timeSinceStartToShowEventNotif =
            pushConfigs.First(c => c.Id == "TIME_SINCE_START_TO_SHOW_EVENT_NOTIF").Offset;

        // The module fields stay null until Init runs; SendAllEventNotifs relies on its
        // initialized check before using them.
        if (UnitySharedLogic.Instance.IsInitialized)
            Init();
        else
            UnitySharedLogic.Instance.OnSlInitialized += OnSlInitializedHandler;

        // Clears reminders left from an earlier session, since the app is now in the foreground.
        CancelAllEventNotifs();
    }

    private void OnApplicationPause(bool pause)
    {
        //send push or cancel

        if (pause)
            SendAllEventNotifs();
        else
            CancelAllEventNotifs();
    }

    private void Init()
    {
        _energyModule = UnitySharedLogic.Instance.SharedLogic.Get<EnergyModule>();
        _raftTravelModule = UnitySharedLogic.Instance.SharedLogic.Get<RaftTravelModule>();
        _shopModule = UnitySharedLogic.Instance.SharedLogic.Get<ShopModule>();
    }

    private void OnSlInitializedHandler()
    {
        UnitySharedLogic.Instance.OnSlInitialized -= OnSlInitializedHandler;
        Init();
    }

    private void SendAllEventNotifs()
    {
        if (!UnitySharedLogic.Instance.IsInitialized)
            return;

        // Every delay below comes from shared-time timestamps, so nothing is scheduled before time
        // is synced.
        if (!SharedTime.Synced)
            return;

        var timeModule = UnitySharedLogic.Instance.SharedLogic.Get<TimeModule>();
        // Gameplay reminders start only after the configured delay since TimeModule's start time.
        // E.g. a start at 1,000,000 ms with an offset of 600 s qualifies from 1,600,000 ms.
        if (timeModule.GetTimeSinceStart() + _timeSinceStartToShowEventNotif * 1000 <=
            SharedTime.GetTimestamp(true))
        {
            // A zero or negative time means energy is already full, so no reminder is sent.
            int energyRefreshSec = (int)_energyModule.GetTimeToRefreshAllEnergy();
            if (energyRefreshSec > 0)
                SendEventNotif(EventNotificationType.EnergyRecovery, energyRefreshSec);

            // Fast travel gets no end-of-travel reminder.
            if (_raftTravelModule.GetIsTravel()
                && !_raftTravelModule.GetIsFastTravel())
            {
                var rem = SharedTime.FromMSToSec(_raftTravelModule.GetRemainedTravelTimeInMS()); //end travel
                if (rem > 0) SendEventNotif(EventNotificationType.EndTravel, (int)rem);
            }

            var foodEventTimeSec = _shopModule.GetTimeLeft(_foodEventShopRes); //cheap food
            if (foodEventTimeSec > 0)
                SendEventNotif(EventNotificationType.FoodChest, (int)foodEventTimeSec);
        }

        //Resource Respawn
        var islandState = 
            UnitySharedLogic.Instance.SharedLogic.Get<IslandObjectsModule>()
                .GetIslandInfo("HomeLocation");
        // One reminder covers all regrowth. It is sent on the first dead renewable object found,
        // and the loop stops there. The home island has no state before its first visit.
        foreach (var respTimestamp in islandState?.RenewableObjectsTimestamps ?? new Dictionary<int, long>())
            if (!islandState.Objects[respTimestamp.Key].IsAlive)
            {
                // The delay is picked at random between 14400 and 21600 seconds, i.e. four to six
                // hours.
                SendEventNotif(EventNotificationType.ResourcesRecovered, UnityEngine.Random.Range(14400, 21600));
                break;
            }

        //Free gift
        var nextFreeRewardMs = UnitySharedLogic.Instance.
            SharedLogic.Get<DailyRewardsModule>().TimeToNextReward();
        // This reminder bypasses SendEventNotif, so it has no cooldown or saved state and uses the
        // fixed id 1000. The delay is milliseconds converted to seconds plus 0 to 7199 s, e.g.
        // 3,600,000 ms gives between 3600 and 10799 s.
        if (nextFreeRewardMs > 0)
            PushNotificationManager.IPush.SendNotif(
                1000, 
                (nextFreeRewardMs / 1000) + UnityEngine.Random.Range(0, (int)TimeSpan.FromHours(2).TotalSeconds),
                GameLocalization.Localize("push_daily_reward_title"),
                GameLocalization.Localize("push_daily_reward_desc"),
                Color.red);
    }

    private void CancelAllEventNotifs()
    {
        CancelEventNotif(EventNotificationType.EnergyRecovery);
        CancelEventNotif(EventNotificationType.EndTravel);
        CancelEventNotif(EventNotificationType.FoodChest); //cheap food
        CancelEventNotif(EventNotificationType.ResourcesRecovered); //resource respawn
        // CancelAll removes every pending notification, including the daily one, which has no
        // typed entry.
        PushNotificationManager.IPush.CancelAll(); //free gift
    }

    private int GetEventNotifID(EventNotificationType type)
    {
        // The id is 100 plus the enum value, e.g. value 2 gives 102, so each type cancels its own
        // scheduled notification.
        return 100 + (int)type;
    }

    /// <summary>
    /// Send and set status isSended = true
    /// </summary>
    public void SendEventNotif(EventNotificationType type, int time)
    {
        var eventNotif = EventNotifications.Get(type);
        var cooldown = EventNotifications.GetCoolDown(type);

        // A type sent again while in its cooldown window is skipped. The window runs from the
        // stored cooldown start to that start plus cooldown.
        if (eventNotif.InCoolDown(cooldown))
        {
            return;
        }

        eventNotif.SetSended(time);
        // State is saved before scheduling, so the sent flag persists for CancelEventNotif.
        EventNotifications.Save(eventNotif, type);

        PushNotificationManager.IPush.SendNotif(GetEventNotifID(type),
            time,
            EventNotifications.GetTitle(type),
            EventNotifications.GetDesc(type),
            Color.red);
    }

    public void CancelEventNotif(EventNotificationType type)
    {
        var eventNotif = EventNotifications.Get(type);

        // Only types marked sent are reset and cancelled; the others are left alone.
        if (eventNotif.IsSended)
        {
            eventNotif.SetCanceled();
            EventNotifications.Save(eventNotif, type);
            PushNotificationManager.IPush.CancelNotif(GetEventNotifID(type));
        }
    }
}

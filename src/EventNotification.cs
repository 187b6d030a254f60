using Newtonsoft.Json;
using SharedLogic;
using SharedLogic.SharedLogic.src.Core;
using UnityEngine;

/// <summary>
/// Persisted per notification type and used to keep each reminder from being rescheduled while it
/// is in cooldown. All timestamps here are whole seconds.
/// </summary>
public class EventNotification
{
    /// <summary>
    /// For save and load
    /// </summary>
    public EventNotification()
    {
    }

    [JsonProperty]
    public bool IsSended { get; private set; }
    [JsonProperty]
    /// <summary>
    /// The time at which the action to which the notification was added was performed, and restoration began
    /// </summary>
    public long CoolDownStartTime { get; private set; }
    [JsonProperty]
    /// <summary>
    /// The time at which notification was sent
    /// </summary>
    public long LastSendTime { get; private set; }
    [JsonProperty]
    public int Timer { get; private set; }

    /// <summary>
    /// <para>Set status isSended</para>
    /// </summary>
    public void SetSended(int timer)
    {
        CoolDownStartTime = GetCurrentTimestamp() + timer;
        LastSendTime = GetCurrentTimestamp();
        Timer = timer;
        IsSended = true;
    }

    /// <summary>
    /// Zeroing CoolDownStartTime ends any cooldown, so the next pause can reschedule this type
    /// straight away.
    /// </summary>
    public void SetCanceled()
    {
        CoolDownStartTime = 0;
        LastSendTime = 0;
        Timer = 0;
        IsSended = false;
    }

    /// <summary>
    /// True while the current time is at or before the fire time plus coolDown. A never-sent or
    /// cancelled notification has a start of 0, so this is false.
    /// </summary>
    public bool InCoolDown(int coolDown)
    {
        return CoolDownStartTime + coolDown >= GetCurrentTimestamp();
    }

    /// <summary>
    /// Example: sent at 1000 with Timer 300 and now at 1200 gives 100. Once the fire time has
    /// passed, this stays at 0 and never goes negative.
    /// </summary>
    public long GetSecondsRemaining()
    {
        long sentTimestampSec = LastSendTime;
        long currentTimestampSec = GetCurrentTimestamp();

        var rem = sentTimestampSec + Timer - currentTimestampSec; //Delta time from notification to current

        return rem > 0 ? rem : 0;
    }

    private long GetCurrentTimestamp()
    {
        // The shared clock is in milliseconds, so this converts it to seconds to match the stored
        // fields.
        return SharedTime.GetTimestamp(true) / 1000;
    }
}

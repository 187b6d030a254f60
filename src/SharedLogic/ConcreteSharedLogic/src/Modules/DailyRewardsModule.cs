/*
 * Grants the daily gift: TakeReward checks TimeToNextReward, which counts one period from the last
 * taking, then stamps the time and mails the drop.
 */
using ConcreteSharedLogic.Modules;
using MessagePack;
using SharedLogic.Core;
using SharedLogic.SharedLogic.src.Core;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    [MessagePackObject]
    public class DailyRewardsState
    {
        /// <summary>
        /// Milliseconds since the Unix epoch, from SharedTime; it is 0 in a new state, so the first
        /// gift can be taken at once.
        /// </summary>
        [Key(0)] public long LastRewardTime;
    }

    /// <summary>
    /// A free gift once a day: its drop goes to mail.
    /// </summary>
    public class DailyRewardsModule : ModuleBase<DailyRewardsState>
    {
        private const string DailyDropId = "drop_daily_reward";
        private const long RewardPeriodMs = 24 * 60 * 60 * 1000L;

        public DailyRewardsModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        /// <summary>
        /// Milliseconds until the gift can be taken; 0 when it can.
        /// </summary>
        public long TimeToNextReward()
        {
            // If the gift was last taken at T and it is now T+20h, this gives 4h (14,400,000 ms);
            // at T+25h the negative result is clamped to 0.
            return System.Math.Max(0, State.LastRewardTime + RewardPeriodMs - SharedTime.GetTimestamp(true));
        }

        [SharedLogicCommand]
        internal void TakeReward()
        {
            // Taking it early changes nothing.
            if (TimeToNextReward() > 0)
                return;

            // The next period counts from this moment, not from a fixed time of day.
            State.LastRewardTime = SharedTime.GetTimestamp(true);
            SharedLogic.Get<MailStorageModule>().AddDrop(DailyDropId, "daily_reward");
        }

        protected override void MakeDefaultStateProtected()
        {
            State = new DailyRewardsState();
        }
    }
}

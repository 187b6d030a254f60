using MessagePack;
using SharedLogic;
using SharedLogic.Core;
using SharedLogic.SharedLogic.src.Core;

namespace ConcreteSharedLogic.Modules
{
    /// <summary>
    /// While energy is below the maximum, one point comes back every TimeToGetEnergy
    /// milliseconds, counted from StartEnergyRefreshTime.
    /// </summary>
    [MessagePackObject]
    public class Energy
    {
        [Key(0)] public SafeInt CurrentEnergy;
        [Key(1)] public int MaxEnergy;
        [Key(2)] public long TimeToGetEnergy;
        [Key(3)] public long StartEnergyRefreshTime;
        [Key(4)] public long EnergyRewardTimerStart;
        [Key(5)] public int EnergyRewardCount;
    }

    public class EnergyModule : ModuleBase<Energy>
    {
        public EnergyModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        public int GetCurrentEnergy()
        {
            Refill();
            return State.CurrentEnergy.Value;
        }

        public int GetMaxEnergy()
        {
            return State.MaxEnergy;
        }

        /// <summary>
        /// Seconds to the next point; 0 when energy is full.
        /// </summary>
        public int GetTimeToNextEnergy()
        {
            Refill();
            if (State.CurrentEnergy.Value >= State.MaxEnergy)
            {
                return 0;
            }
            return (int) ((State.StartEnergyRefreshTime + State.TimeToGetEnergy - SharedTime.GetTimestamp(true)) / 1000);
        }

        /// <summary>
        /// Seconds until the bar is full; 0 when it is.
        /// </summary>
        public long GetTimeToRefreshAllEnergy()
        {
            Refill();
            var missing = State.MaxEnergy - State.CurrentEnergy.Value;
            return missing <= 0 ? 0 : (State.StartEnergyRefreshTime + missing * State.TimeToGetEnergy - SharedTime.GetTimestamp(true)) / 1000;
        }

        /// <summary>
        /// Spends nothing and returns false when there is less energy than asked.
        /// </summary>
        [SharedLogicCommand]
        internal bool SpendEnergy(int count)
        {
            Refill();
            if (State.CurrentEnergy.Value < count)
            {
                return false;
            }
            // A full bar starts its refill timer only now.
            if (State.CurrentEnergy.Value >= State.MaxEnergy)
            {
                State.StartEnergyRefreshTime = SharedTime.GetTimestamp(true);
            }
            State.CurrentEnergy.Value -= count;
            return true;
        }

        private void Refill()
        {
            if (State.CurrentEnergy.Value >= State.MaxEnergy)
            {
                return;
            }
            var gained = (SharedTime.GetTimestamp(true) - State.StartEnergyRefreshTime) / State.TimeToGetEnergy;
            if (gained <= 0)
            {
                return;
            }
            State.StartEnergyRefreshTime += gained * State.TimeToGetEnergy;
            State.CurrentEnergy.Value = (int) System.Math.Min(State.MaxEnergy, State.CurrentEnergy.Value + gained);
        }

        protected override void MakeDefaultStateProtected()
        {
            // New players start with a full bar of 20; a point comes back every 2 minutes.
            State = new Energy
            {
                CurrentEnergy = new SafeInt {Value = 20},
                MaxEnergy = 20,
                TimeToGetEnergy = 2 * 60 * 1000
            };
        }
    }
}

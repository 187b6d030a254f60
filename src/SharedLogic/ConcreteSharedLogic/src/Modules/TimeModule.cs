/*
 * Keeps one timestamp, taken from SharedTime only when a default state is made and afterwards
 * carried in the serialized state, so a loaded state keeps its original value.
 */
using MessagePack;
using SharedLogic.Core;
using SharedLogic.SharedLogic.src.Core;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    [MessagePackObject]
    public class TimeState
    {
        [Key(0)] public long FirstStartTime;
    }

    /// <summary>
    /// Remembers when the game was first started, in milliseconds.
    /// </summary>
    public class TimeModule : ModuleBase<TimeState>
    {
        public TimeModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        public long GetTimeSinceStart()
        {
            // Returns the stored timestamp as is, with nothing subtracted from it.
            return State.FirstStartTime;
        }

        protected override void MakeDefaultStateProtected()
        {
            State = new TimeState {FirstStartTime = SharedTime.GetTimestamp(true)};
        }
    }
}

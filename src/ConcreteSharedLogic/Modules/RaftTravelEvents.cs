using MessagePack;

namespace ConcreteSharedLogic.Modules
{
    /// <summary>
    /// The raft's trip: From equal to To means the raft is docked at To; StartTime is in
    /// milliseconds.
    /// </summary>
    [MessagePackObject]
    public class RaftTravelPositions
    {
        [Key(0)]
        public string From;

        [Key(1)]
        public string To;

        [Key(2)]
        public long StartTime;

        [Key(3)]
        public bool IsFastTravel;
    }

    public struct RaftTravelStateChangedEvent
    {
        public RaftTravelStateChangedEvent(bool isTravel)
        {
            IsTravel = isTravel;
        }

        public bool IsTravel { get; private set; }
    }

    public struct IslandReachedEvent
    {
        public IslandReachedEvent(string islandName)
        {
            IslandName = islandName;
        }

        public string IslandName { get; private set; }
    }
}

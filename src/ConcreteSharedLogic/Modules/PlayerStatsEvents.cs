/*
 * Empty marker structs whose type alone names a player-stat change: starving, dehydration, a new
 * name, health, or death.
 */
namespace ConcreteSharedLogic.Modules
{
    public struct PlayerStatsStarvedEvent
    {
    }

    public struct PlayerStatsDehydratedEvent
    {
    }

    public struct PlayerStatsNameChangedEvent
    {
    }

    public struct PlayerStatsHealthChangedEvent
    {
    }

    public struct PlayerStatsDieEvent
    {
    }
}

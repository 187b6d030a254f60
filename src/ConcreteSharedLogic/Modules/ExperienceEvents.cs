/*
 * Empty marker structs; the type alone tells of an experience change or a level-up.
 */
namespace ConcreteSharedLogic.Modules
{
    public struct XPUpdateEvent
    {
    }

    public struct LevelUpEvent
    {
    }
}

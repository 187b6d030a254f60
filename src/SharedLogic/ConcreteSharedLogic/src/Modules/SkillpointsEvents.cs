/*
 * An empty struct, so its type alone tells EventManager subscribers apart.
 */
namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    public struct SkillPointsUpdateEvent
    {
    }
}

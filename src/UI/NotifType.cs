/*
 * Notification kinds: a default one, or a completed quest.
 */
namespace UI
{
    public enum NotifType
    {
        Default,
        QuestCompleted
    }
}

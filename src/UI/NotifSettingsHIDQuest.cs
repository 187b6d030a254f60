/*
 * Notification payload that carries a quest and a title localization key, with no text or sprite
 * and always of type QuestCompleted. QuestNotificationsController casts it back to read these
 * fields.
 */
using ConcreteSharedLogic.Modules;

namespace UI
{
    public class NotifSettingsHIDQuest : NotifSettings
    {
        public QuestModule.Quest Quest { get; private set; }
        public string TitleLocalizationKey { get; private set; }

        public NotifSettingsHIDQuest(QuestModule.Quest quest, string titleLocalizationKey)
            : base(null, null, NotifType.QuestCompleted)
        {
            Quest = quest;
            TitleLocalizationKey = titleLocalizationKey;
        }
    }
}

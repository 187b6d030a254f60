/*
 * A Localizable data row bound to the QUESTS page. QuestRewardItem carries the ExportLib attribute
 * NewIfEmpty, and the class has no behavior of its own.
 */
using System.Collections.Generic;
using ExportLib;

namespace ConcreteSharedLogic.src.Items
{
    [GooglePageRef("QUESTS")]
    public class QuestConfig : Localizable
    {
        public bool FromStart;
        public string QuestIconName;
        [NewIfEmpty]
        public Dictionary<string, int> QuestRewardItem;
        public int QuestRewardExp;
        public int QuestRewardMoney;
        public bool AutoReward;
        public string[] QuestDialogueStart;
        public string[] QuestDialogueEnd;
    }
}

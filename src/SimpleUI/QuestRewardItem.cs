using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI
{
    /// <summary>
    /// One reward in the quest notification: its icon, if any, and its count.
    /// </summary>
    public class QuestRewardItem : MonoBehaviour
    {
        [SerializeField] private Image _icon;
        [SerializeField] private TextMeshProUGUI _count;

        public void SetQuestReward(Sprite icon, int count)
        {
            SetQuestReward(icon, IntToStringCacher.GetString(count));
        }

        public void SetQuestReward(Sprite icon, string count)
        {
            _icon.sprite = icon;
            _icon.enabled = icon != null;
            _count.text = count;
        }
    }
}

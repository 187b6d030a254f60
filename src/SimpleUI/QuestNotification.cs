/*
 * Shows a quest banner with the quest name, a localized title and reward slots. It fades a
 * CanvasGroup in and slides from MovementStartPos to the local origin, then after DelayTime fades
 * out and slides back. The close button plays a shorter 0.27 s hide instead, and Cancel stops the
 * tweens and hides at once. IsShowing is true from Show until a hide completes or Cancel runs, and
 * the controller uses it to refuse overlapping shows. Awake must run first, since it fetches the
 * CanvasGroup that every other method uses.
 */
using System.Collections.Generic;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src.Items;
using DG.Tweening;
using TMPro;
using UI.PlayerControls;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI
{
    public class QuestNotification : MonoBehaviour
    {
        [SerializeField] private Button _btnClose;
        [SerializeField] private TextMeshProUGUI _questName;
        [SerializeField] private TextMeshProUGUI _title;
        [SerializeField] private QuestRewardItem[] _items;
        [SerializeField] private QuestRewardItem _andAnotherSlot;
        [SerializeField] private Transform _transformToMove;

        public bool IsShowing { get; private set; }
        /// <summary>
        /// Kept from the last Show so the close and Cancel paths know where to slide back to.
        /// </summary>
        NotificationViewData _data;
        /// <summary>
        /// Taken from the same GameObject, so the prefab needs a CanvasGroup.
        /// </summary>
        CanvasGroup _canvasGroup;

        private void Awake()
        {
            _btnClose.onClick.AddListener(OnPointerClick);
            _canvasGroup = GetComponent<CanvasGroup>();
            SetDefaultSettings();
        }

        private void SetDefaultSettings()
        {
            if(_transformToMove == null)
                _transformToMove = transform;

            // Resetting also deactivates the object; Show turns it back on after filling the
            // content.
            gameObject.SetActive(false);
            for (int i = 0; i != _items.Length; ++i)
                _items[i].gameObject.SetActive(false);

            _andAnotherSlot.gameObject.SetActive(false);

            _canvasGroup.alpha = 0f;
        }

        public void Show(NotificationViewData data, QuestModule.Quest quest, string titleLocalizationKey)
        {
            _data = data;
            
            // Kills the previous popup's tweens before resetting, so its hide callback cannot
            // deactivate the new show.
            _canvasGroup.DOKill();
            _transformToMove.DOKill();
            SetDefaultSettings();
            
            UpdateTexts(quest, titleLocalizationKey);
            SetQuestReward(quest);

            IsShowing = true;
            gameObject.SetActive(true);

            _transformToMove.localPosition = data.MovementStartPos;
            
            _canvasGroup.DOFade(1, data.ShowTime);
            // The fade-out delay is counted from the Show call, like the return slide below.
            _canvasGroup.DOFade(0, data.HideTime).SetDelay(data.DelayTime);
            _transformToMove
                .DOLocalMove(Vector3.zero, data.ShowTime);
            _transformToMove
                .DOLocalMove(data.MovementStartPos, data.HideTime)
                .SetDelay(data.DelayTime).OnComplete(delegate
            {
                IsShowing = false;
                gameObject.SetActive(false);
            });
        }

        private void UpdateTexts(QuestModule.Quest quest, string titleLocalizationKey)
        {
            _questName.text = GameLocalization.Localize(quest.QuestKeyName);
            _title.text = GameLocalization.Localize(titleLocalizationKey);
        }
        
        /// <summary>
        /// Rewards are collected as experience first, then money, then items; a zero experience or
        /// money reward is left out. An item key equal to "exp" or "money" would make
        /// Dictionary.Add throw.
        /// </summary>
        private void SetQuestReward(QuestModule.Quest quest)
        {
            Dictionary<string, int> rewardItems = new Dictionary<string, int>();

            if(quest.QuestRewardExp!= 0)
                rewardItems.Add("exp",quest.QuestRewardExp);
            if(quest.QuestRewardMoney != 0)
                rewardItems.Add("money",quest.QuestRewardMoney);

            foreach (KeyValuePair<string,int> itemPair in quest.QuestRewardItem)
                rewardItems.Add(itemPair.Key,itemPair.Value);

            var maxItemsToShow = _items.Length;
            var shownItemsCount = 0;
            foreach (var itemPair in rewardItems)
            {
                  // When every slot is filled and rewards remain, the last slot becomes a "+N"
                  // slot. For example, with 4 slots and 6 rewards, the fifth reward sees 4 ≥ 4, so
                  // N = 6 − (4 − 1) = 3, slot 3 is hidden, and "+3" covers rewards 4 to 6.
                  if(shownItemsCount >= maxItemsToShow)
                  {
                    var totalCount = rewardItems.Count;
                    if (totalCount > shownItemsCount)
					{
				   	  var leftItemsCount = totalCount - (maxItemsToShow-1);
                      _items[shownItemsCount-1].gameObject.SetActive(false);
                      _andAnotherSlot.gameObject.SetActive(true);
                      _andAnotherSlot.SetQuestReward(null, $"+{leftItemsCount}");
					}
					break;
                  }

                    // Experience and money use fixed icons; any other key is looked up as a
                    // GameItem definition.
                    if (itemPair.Key == "exp")
                        _items[shownItemsCount].SetQuestReward(GameItem.LoadIcon("exp_icon"), itemPair.Value);
                    else if (itemPair.Key == "money")
                        _items[shownItemsCount].SetQuestReward(GameItem.LoadIcon("coins_icon"),itemPair.Value);
                    else
                        _items[shownItemsCount].SetQuestReward(
                            Definitions.Get<GameItem>(itemPair.Key).LoadIcon(),itemPair.Value);

                    _items[shownItemsCount].gameObject.SetActive(true);
                    shownItemsCount++;
				
            }
        }

        /// <summary>
        /// Closes the banner early with the same fade and slide-back as the timed hide.
        /// </summary>
        public void OnPointerClick()
        {
            // The show's fade and moves are killed before the quick 0.27 s hide.
            _transformToMove.DOKill();
            _canvasGroup.DOKill();
            _canvasGroup.DOFade(0, 0.27f);
            _transformToMove
                .DOLocalMove(_data.MovementStartPos, 0.27f)
                .OnComplete(delegate
                {
                    IsShowing = false;
                    gameObject.SetActive(false);
                });
        }

        public void Cancel()
        {
            if(IsShowing)
            {
                _transformToMove.DOKill();
                _canvasGroup.DOKill();
                // Cancel snaps straight to the start position with no animation.
                _transformToMove.localPosition = _data.MovementStartPos;
                IsShowing = false;
                gameObject.SetActive(false);
            }
        }
    }
}

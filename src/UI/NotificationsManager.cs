/*
 * Empties the global Notifications queue one entry at a time, sending each to the controller
 * registered for its NotifType among the children of _controllersRoot. Update waits until more
 * than one second has passed since the last successful show and the current scene allows
 * notifications. It then offers the same pending entry every frame until that entry's controller
 * accepts it while no other controller is showing. Quest events add entries to the queue, and
 * moving a screen in front of the HUD cancels everything on screen. Setup subscribes the handlers,
 * and OnDestroy unsubscribes them.
 */
using System;
using System.Collections.Generic;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using DarkTonic.MasterAudio;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using UI.PlayerControls;
using UnityEngine;

namespace UI
{
    public class NotificationsManager : SingletonMonoBehaviour<NotificationsManager>
    {
        [SerializeField]
        private Transform _controllersRoot;

        // нужно, чтобы показы уведомлений были с разницей хотя бы на эту секунду
        private static readonly float _logShowDelay = 1;

        /// <summary>
        /// Starts at 0, so the first show waits more than one second after updates begin.
        /// </summary>
        private float _lastLogShowTimer;

        /// <summary>
        /// One controller per type; two children with the same NotifType make OnAwake throw on Add.
        /// </summary>
        private Dictionary<NotifType, INotifController> _controllers = new Dictionary<NotifType, INotifController>();

        private QuestModule _questModule;
        private TutorialModule _tutorialModule;

        private INotifController _currentController;
        private NotifSettings _toShow;
        
        private bool CanShowByTime { get { return _lastLogShowTimer > _logShowDelay; } }

        private bool IsOnWorldMap { get { return SceneNames.CurrentScene == "globalMap_1"; } }

        private bool IsOnIntermediateScene
        {
            get
            {
                return string.IsNullOrEmpty(SceneNames.CurrentScene) || SceneNames.CurrentScene == ScenePathConfig.SceneLoader || SceneNames.CurrentScene == "PrivacyPolicy";
            }
        }

        /// <summary>
        /// Blocked on loader, privacy and unnamed scenes. On the world map, notifications need no
        /// SimpleUI screen open; elsewhere, the HUD must be the frontmost screen.
        /// </summary>
        private bool CanShowAny
        {
            get
            {
                if (IsOnIntermediateScene)
                    return false;

                if (IsOnWorldMap)
                {
                    return !SimpleUI.SimpleUI.Instance.IsActiveAny();
                }
                return SimpleUI.SimpleUI.Instance.IsLastActiveSibling<HUDView>();
            }
        }

        private void OnQuestTakenHandler(QuestTakedEvent eventData)
        {
            var quest = eventData.Quest;
            // New-quest notifications are dropped, not queued, until the tutorial is complete.
            if (_tutorialModule.IsTutorialCompleted())
            {
                Notifications.Add(new NotifSettings(string.Format(
                    GameLocalization.Localize("new_quest_added_notif"),
                    GameLocalization.Localize(quest.QuestKeyName).ToUpper()),
                    null, NotifType.Default));
            }
        }

        private void OnQuestRewardTakenHandler(QuestRewardTakenEvent eventData)
        {
            Notifications.Add(new NotifSettingsHIDQuest(eventData.Quest,"quest_reward_taken_notif_title"));
        }
        
        #region singleton

        protected override void OnAwake()
        {
            base.OnAwake();
            var controllers = _controllersRoot.GetComponentsInChildren<INotifController>();
            foreach (var controller in controllers)
            {
                _controllers.Add(controller.NotifType, controller);
            }
        }

        #endregion

        private void Start()
        {
            Setup();
        }

        private void OnDestroy()
        {
            UnitySharedLogic.Instance.SharedLogic.EventManager.UnSubscribeTo<QuestRewardTakenEvent>(OnQuestRewardTakenHandler);
            UnitySharedLogic.Instance.SharedLogic.EventManager.UnSubscribeTo<QuestTakedEvent>(OnQuestTakenHandler);
        }

        void Update()
        {
            _lastLogShowTimer += Time.deltaTime;
            if (CanShowByTime)
            {
                if (!CanShowAny) return;

                // A dequeued entry is held across frames until it is shown; it never goes back
                // into the queue.
                if (_toShow == null)
                {
                    if(Notifications.Queue.Count == 0) return;

                    _toShow = Notifications.Get();
                }

                // When Show fails, the timer keeps running past the delay, so the next frame tries
                // again at once.
                Show(_toShow);
            }
        }

        private void OnSetAsLastSiblingHandler(Type siblingType)
        {
            if (IsOnIntermediateScene)
                return;

            // On the world map, any screen change cancels notifications; elsewhere, only a screen
            // other than the HUD coming to the front does.
            if (IsOnWorldMap || siblingType != typeof(HUDView))
            {
                CancelAllActiveNotifs();
            }
        }

        private void CancelAllActiveNotifs()
        {
            foreach (var controller in _controllers.Values)
            {
                controller.CancelAll();
            }
        }

        private void ResetShowState()
        {
            _lastLogShowTimer = 0;
            _toShow = null;
        }

        /// <summary>
        /// The target controller's own busy state is ignored here; each controller decides that
        /// itself, as the pooled log reuses a busy view while the quest banner refuses.
        /// </summary>
        private bool CanShow(INotifController controller)
        {
            foreach (var pair in _controllers)
            {
                if (pair.Value == controller)
                    continue;

                if (pair.Value.ShowsAny)
                    return false;
            }

            return true;
        }

        private void Show(NotifSettings settings)
        {
            // The indexer throws when no controller is registered for the type.
            _currentController = _controllers[settings.NotifType];
            
            if (CanShow(_currentController) && _currentController.Show(settings))
            {
                // Resets only after a successful show, which restarts the one-second gap and frees
                // the pending slot.
                ResetShowState();
            }
        }

        public void Setup()
        {
            SimpleUI.SimpleUI.Instance.OnSetAsLastSibling += OnSetAsLastSiblingHandler;

            _tutorialModule = UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>();
            _questModule = UnitySharedLogic.Instance.SharedLogic.Get<QuestModule>();

            UnitySharedLogic.Instance.SharedLogic.EventManager.SubscribeTo<QuestRewardTakenEvent>(OnQuestRewardTakenHandler);
            UnitySharedLogic.Instance.SharedLogic.EventManager.SubscribeTo<QuestTakedEvent>(OnQuestTakenHandler);
        }
    }
}

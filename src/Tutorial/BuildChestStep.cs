/*
 * A tutorial state that guides the player through building a chest. Enter disables most HUD
 * buttons, locks movement, turns off target finding, grants one wood box if the inventory has
 * none, and counts builds through FurnUnit.OnTutorBuild. Each frame, Execute moves a modal
 * blocker's hole along the build-menu controls, and once a build is counted and the building UI
 * state is Hide, it moves to AutoHarvest. A hint dialog reopens 40 seconds after each close. Exit
 * undoes all of this.
 */
using System;
using FSM;
using Core.Character.FirstPersonHands;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Rendering;
using SimpleUI;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using ConcreteSharedLogic.src;

namespace Tutorial
{
    public class BuildChestStep : FSMState<TutorialManager, TutorialStep>
    {
        private GameObject _playerObj;
        private GameObject _buildingPlaceObj;
        private Toggle _boxToggle;
        private RectTransform _boxRectTrans;
        private Toggle _furnCategoryToggle;
        private FirstPersonControl _playerInput;
        private CanvasGroup _simpleUICanvasGroup;
        private IEnumerator _openDialogAfterDelay;

        public override TutorialStep StateID { get { return TutorialStep.BuildChest; } }

        public override void Enter() {

            _entity.GetButtonsManager().DisableButton("Sneak");
            _entity.GetButtonsManager().DisableButton("Auto");
            _entity.GetButtonsManager().DisableButton("Inventory");
            _entity.GetButtonsManager().DisableButton("Craft");
            _entity.GetButtonsManager().DisableButton("Shop");
            _entity.GetButtonsManager().DisableButton("Aiming");
            _entity.GetButtonsManager().DisableButton("FastSlot");
            _entity.GetButtonsManager().DisableButton("Quest");
            _entity.GetButtonsManager().DisableButton("QuestPanel");
            _entity.GetButtonsManager().DisableButton("Raft");

            _playerObj = GameObject.FindGameObjectWithTag(Tags.Player);
            _buildingPlaceObj = _entity.GetTargetManager().GetTargetObj("BuildingPlace_Chest");
            _playerObj.GetComponent<FPTargetFinder>().enabled = false;
            _playerInput = _playerObj.GetComponent<FirstPersonControl>();

            // Granting a box when none is owned ensures there is always something to place.
            if (UnitySharedLogic.Instance.SharedLogic.Get<ConcreteSharedLogic.src.Modules.PlayerInventoryModule>().Count("furniture_box_wood") <= 0)
            {
                UnitySharedLogic.Instance.SharedLogic.Get<ConcreteSharedLogic.src.Modules.PlayerInventoryModule>().Add("furniture_box_wood", 1, 0, 1f);
            }

            // Subscribed with +=, so Exit must remove the handler to avoid counting builds in
            // later steps.
            Core.Building.FurnUnit.OnTutorBuild += AddCount;

            FirstPersonControl.IsLockMove = true;
            // The dialog waits a frame because it relies on the CanvasGroup that the coroutine
            // adds.
            _entity.StartCoroutine(InitDialogsAfterFrame());
        }

        private IEnumerator InitDialogsAfterFrame() {
            yield return null;
            _simpleUICanvasGroup = SimpleUI.SimpleUI.Instance.gameObject.AddComponent<CanvasGroup>();
            DialogOpen();
        }

        private IEnumerator OpenDialogAfterDelay(float delay)
        {
            yield return new WaitForSeconds(delay);
            DialogOpen();
        }

        private void DialogOpen() {
            _simpleUICanvasGroup.alpha = 0;
            string title = GameLocalization.Localize("tutorial_mentor_name2");
            string text = GameLocalization.Localize("tutorial_mentor_craftchest_hint");
            Sprite icon = Resources.Load<Sprite>("Tutorial/amulet");
            Dialog.Show(title, text, icon, null, () => DialogClosed(), () => DialogClosed(), () => DialogClosed());
        }

        /// <summary>
        /// Each close restarts the single 40-second reminder that reopens the hint.
        /// </summary>
        private void DialogClosed() {
            _simpleUICanvasGroup.alpha = 1;
            if(_openDialogAfterDelay != null) _entity.StopCoroutine(_openDialogAfterDelay);
            _openDialogAfterDelay = OpenDialogAfterDelay(40);
            _entity.StartCoroutine(_openDialogAfterDelay);
        }

        public override void Execute()
        {
            // The step ends only when the building UI state is Hide and at least one build has
            // been counted.
            if (_entity.GetBuildingShower().GetBuildingUIState() == BuildingUIState.Hide && UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>().GetTutorialStepCounter(StateID) >= 1)
            {
                _entity.ChangeStep(TutorialStep.AutoHarvest);
                return;
            }


            // While the UI state is Closed, holes are opened step by step over the controls the
            // player must use next.
            if (_entity.GetBuildingShower().GetBuildingUIState() == BuildingUIState.Closed)
            {
                SimpleUI.SimpleUI.Instance.GetOrCreate<ModalBlockerUI>().ActivateHole(_entity.FurnRect);

                if (_boxRectTrans == null)
                {
                    // Waits until the list under child 1, then child 0, has at least two entries.
                    // Child index 1 is then taken as the box entry and cached with its toggle and
                    // the category toggle.
                    if(_entity.FurnScrollViewRect.GetChild(1).GetChild(0).childCount < 2) {
                        return;
                    }
                    _boxRectTrans = _entity.FurnScrollViewRect.GetChild(1).GetChild(0).GetChild(1).GetComponent<RectTransform>();
                    _boxToggle = _boxRectTrans.GetComponentInChildren<Toggle>();
                    _furnCategoryToggle = _entity.FurnRect.GetComponentInChildren<Toggle>(true);
                    return;
                }
                else
                {
                    // With the furniture category selected, the box entry is highlighted. With the
                    // box selected as well, the build button is highlighted and the camera is
                    // turned toward the building place.
                    if (_furnCategoryToggle.isOn == true)
                    {
                        SimpleUI.SimpleUI.Instance.GetOrCreate<ModalBlockerUI>().ActivateHole(_boxRectTrans);
                        if (_boxToggle.isOn == true)
                        {
                            SimpleUI.SimpleUI.Instance.GetOrCreate<ModalBlockerUI>().ActivateHole(_entity.AccessBuildButtonRect);
                            _playerInput.SetLookAtTarget(_buildingPlaceObj.transform);
                        }
                    }
                    // After a build is counted, the close-build button is highlighted.
                    if (UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>().GetTutorialStepCounter(StateID) >= 1)
                    {
                        SimpleUI.SimpleUI.Instance.GetOrCreate<ModalBlockerUI>().ActivateHole(_entity.CloseBuildButtonRect);
                    }
                }
            }
            else
            {
                // In any other UI state, the button that opens building is highlighted.
                SimpleUI.SimpleUI.Instance.GetOrCreate<ModalBlockerUI>().ActivateHole(_entity.BuildButtonRect);
            }

            // Shown every frame, so the blocker stays visible throughout the step.
            SimpleUI.SimpleUI.Instance.Show<ModalBlockerUI>();

        }

        /// <summary>
        /// Restores the buttons, the target finder, player movement and look control, and removes
        /// the blocker, gesture and targets.
        /// </summary>
        public override void Exit()
        {
            _entity.GetGestureManager().DeleteGesture();
            _entity.GetButtonsManager().SetToStartingStateAllButtons();
            _entity.GetButtonsManager().ActiveButtonOff();
            _entity.GetTargetManager().DeleteAllTargets();
            SimpleUI.SimpleUI.Instance.Hide<ModalBlockerUI>();
            _playerInput.SetLookAtTarget(null);
            _playerObj.GetComponent<FPTargetFinder>().enabled = true;
            _entity.GetTutMessageManager().Hide();

            Core.Building.FurnUnit.OnTutorBuild -= AddCount;

            // Passing Completed turns every border off.
            _entity.GetBorderManager().SetupBorders(TutorialStep.Completed);

            FirstPersonControl.IsLockMove = false;
            if (_openDialogAfterDelay != null) _entity.StopCoroutine(_openDialogAfterDelay);
            UnityEngine.Object.Destroy(_simpleUICanvasGroup);
        }

        private void AddCount()
        {
            UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>().IncreaseTutorialStepCounter(StateID);
        }
    }
}

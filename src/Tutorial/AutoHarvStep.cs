/*
 * A tutorial state for auto-harvesting. On entry it sends chop and pickup events to a per-step
 * counter and, one frame later, shows mentor dialogs. Each time the intro dialog is closed, a
 * 40-second timer is started that reopens it. Execute watches the counter and the harvester: the
 * step ends once three actions are counted after the intro has been closed, or when the player
 * cancels auto-harvest by button or movement. A final dialog then moves the tutorial to Completed.
 * A CanvasGroup added to the SimpleUI root hides that UI while a dialog is open and is destroyed
 * on Exit.
 */
using UnityEngine;
using System.Collections;
using Core.Character.InputSpace;
using FSM;
using SimpleUI;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using ConcreteSharedLogic.src;
using Core.Interactions.Concrete;

namespace Tutorial
{
    public class AutoHarvStep : FSMState<TutorialManager, TutorialStep>
    {
        private PlayerAutoHarvester _playerHarvester;
        private CanvasGroup _simpleUICanvasGroup;
        private bool _isDialogShowed;
        private IEnumerator _openDialogAfterDelay;
        private bool _isDeactivated;

        public override TutorialStep StateID { get { return TutorialStep.AutoHarvest; } }

        public override void Enter()
        {
            GameObject playerObj = GameObject.FindGameObjectWithTag(Tags.Player);
            _playerHarvester = playerObj.GetComponentInChildren<PlayerAutoHarvester>(true);

            // Assigning the callbacks replaces any earlier handler. Exit sets them back to empty
            // delegates.
            ChopInteraction.OnTutorChop = AddCount;
            PickupInteraction.OnTutorPickup = AddCount;

            // Deferred one frame, so the dialogs open after Enter has returned.
            _entity.StartCoroutine(InitDialogsAfterFrame());
        }

        private IEnumerator InitDialogsAfterFrame() {
            yield return null;
            _simpleUICanvasGroup = SimpleUI.SimpleUI.Instance.gameObject.AddComponent<CanvasGroup>();

            string title = GameLocalization.Localize("tutorial_mentor_name2");
            string text = GameLocalization.Localize("tutorial_mentor_craftchest_after");
            Sprite icon = Resources.Load<Sprite>("Tutorial/amulet");
            // Whichever of the three callbacks fires, the intro dialog opens next.
            Dialog.Show(title, text, icon, null, () => DialogOpen(), () => DialogOpen() , () => DialogOpen());
        }

        private IEnumerator OpenDialogAfterDelay(float delay)
        {
            yield return new WaitForSeconds(delay);
            DialogOpen();
        }

        /// <summary>
        /// Alpha 0 hides the SimpleUI root while the dialog is open, and the close callbacks
        /// restore it.
        /// </summary>
        private void DialogOpen() {
            _simpleUICanvasGroup.alpha = 0;
            string title = GameLocalization.Localize("tutorial_mentor_name2");
            string text = GameLocalization.Localize("tutorial_mentor_autoplay_intro");
            Sprite icon = Resources.Load<Sprite>("Tutorial/amulet");
            Dialog.Show(title, text, icon, null, () => DialogClosed(), () => DialogClosed(), () => DialogClosed());
        }

        /// <summary>
        /// Restarting the timer here keeps a single reminder pending, so the intro reappears 40
        /// seconds after each close until the step ends.
        /// </summary>
        private void DialogClosed() {
            _simpleUICanvasGroup.alpha = 1;
            if(_openDialogAfterDelay != null) _entity.StopCoroutine(_openDialogAfterDelay);
            _openDialogAfterDelay = OpenDialogAfterDelay(40);
            _entity.StartCoroutine(_openDialogAfterDelay);
            _isDialogShowed = true;
        }

        public override void Execute()
        {
            // At three counted actions the step finishes, but only after the intro has been closed
            // once, and Deactivate runs a single time.
            if (UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>().GetTutorialStepCounter(StateID) >= 3) {
                if(!_isDeactivated && _isDialogShowed) Deactivate();
                return;
            }

            if (_playerHarvester.enabled)
            {
                _entity.GetButtonsManager().ActiveButtonOff();

                // While harvesting, pressing AutoHarvest or pushing either axis past 0.1 ends the
                // step early.
                if (CustomInput.CustomButton.AllButtons["AutoHarvest"].GetButtonUp() == true || Mathf.Abs(CustomInput.CustomAxis.AllAxis["Horizontal"].GetAxisValue()) > 0.1f || Mathf.Abs(CustomInput.CustomAxis.AllAxis["Vertical"].GetAxisValue()) > 0.1f)
                {
                    Deactivate();
                    return;
                }

            }
            else
            {
                // Until the harvester is enabled, the AutoBody button is highlighted.
                _entity.GetButtonsManager().ActiveButtonOn("AutoBody", 1);
            }

        }

        private void Deactivate() {
            _isDeactivated = true;
            _playerHarvester.enabled = false;
            ShowLastDialog();
        }

        private void AddCount()
        {
            UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>().IncreaseTutorialStepCounter(StateID);
        }

        public override void Exit()
        {
            _entity.GetButtonsManager().ActiveButtonOff();
            _entity.GetTutMessageManager().Hide();

            ChopInteraction.OnTutorChop = delegate () { };
            PickupInteraction.OnTutorPickup = delegate () { };

            if (_openDialogAfterDelay != null) _entity.StopCoroutine(_openDialogAfterDelay);
            Object.Destroy(_simpleUICanvasGroup);
        }

        /// <summary>
        /// Stopping the reminder first keeps the intro from opening over the final dialog.
        /// </summary>
        private void ShowLastDialog() {
            if (_openDialogAfterDelay != null) _entity.StopCoroutine(_openDialogAfterDelay);
            _playerHarvester.enabled = false;

            string title = GameLocalization.Localize("tutorial_mentor_name2");
            string text = GameLocalization.Localize("tutorial_mentor_autoplay_after");
            Sprite icon = Resources.Load<Sprite>("Tutorial/amulet");
            Dialog.Show(title, text, icon, null, () => CloseLastDialog(), () => CloseLastDialog(), () => CloseLastDialog());
        }

        private void CloseLastDialog() {
            _simpleUICanvasGroup.alpha = 1;
            // Changing the step here triggers this state's Exit.
            _entity.ChangeStep(TutorialStep.Completed);
        }

    }
}

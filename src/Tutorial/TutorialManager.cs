/*
 * Runs the tutorial as a state machine over TutorialStep values, with TutorialManager as the
 * entity every step class works on. Start waits a frame, reads the saved step from TutorialModule,
 * registers one state per step, moves the player to that step's spawn point and enters the step. A
 * step moves on by calling ChangeStep, which saves the new step in TutorialModule before entering
 * it, so a restarted scene resumes at the last step reached. Entering a step also resets the
 * borders and shows the step's localized message. Each step class defined here sets
 * FirstPersonControl.IsLockMove in Enter and clears it in Exit, and most point the player at one
 * control through a ModalBlockerUI hole.
 */
using System;
using System.Collections;
using System.Linq;
using CustomInput;
using Core.Character.FirstPersonHands;
using FSM;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src.Items;
using UI.PlayerControls;
using UnityEngine;
using SimpleUI;
using SimpleUI.Craft;
using SimpleUI.Inventory;
using Object = UnityEngine.Object;

namespace Tutorial
{
    /// <summary>
    /// The scene's tutorial: runs the step that TutorialModule holds, saves each step it changes
    /// to and stops at Completed. Its managers and rects are the parts of the scene the steps use.
    /// </summary>
    public class TutorialManager : MonoBehaviour
    {
        public RectTransform FurnRect;
        public RectTransform FurnScrollViewRect;
        public RectTransform AccessBuildButtonRect;
        public RectTransform CloseBuildButtonRect;
        public RectTransform BuildButtonRect;

        /// <summary>
        /// The managers are reached by the step states only through the getters below, via their
        /// _entity reference.
        /// </summary>
        [SerializeField] private ButtonsManager _buttonsManager;
        [SerializeField] private GestureManager _gestureManager;
        [SerializeField] private BorderManager _borderManager;
        [SerializeField] private TargetManager _targetManager;
        [SerializeField] private TutMessageManager _tutMessageManager;
        [SerializeField] private BuildingShower _buildingShower;

        /// <summary>
        /// Created in Start after the one-frame wait, so it is null before then; Update's
        /// null-conditional call covers those first frames.
        /// </summary>
        private StateMachine<TutorialManager, TutorialStep> _stateMachine;
        private TutorialModule _tutorialModule;

        private IEnumerator Start()
        {
            // A frame passes first, so the island's generator has placed the targets.
            yield return null;
            // TutorialModule holds the persisted current step; GetStep reads it here and
            // ChangeStep writes it.
            _tutorialModule = UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>();
            _stateMachine = new StateMachine<TutorialManager, TutorialStep>(this);
            // OpenTargetStep, PressButtonStep and CloseWindowStep each appear twice, built with
            // two TutorialStep values and a name or rect selector, so one class serves several
            // steps.
            foreach (var state in new FSMState<TutorialManager, TutorialStep>[]
                     {
                         new EyeControl(), new MoveControlStep(), new OpenTargetStep(TutorialStep.OpenContainer, "Container_Tutor", TutorialStep.GetItemsFromContainer),
                         new GetItemsFromContainerStep(), new PressButtonStep<InventoryView>(TutorialStep.OpenInvetory, "Inventory", TutorialStep.ItemsEquiping),
                         new ItemsEquipingStep(), new CloseWindowStep<InventoryView>(TutorialStep.CloseInventory, v => v.GetCloseBtnRect(), TutorialStep.OpenPirateContainer),
                         new OpenTargetStep(TutorialStep.OpenPirateContainer, "Pirate_Tutor", TutorialStep.GetPirateLoot), new GetItemsFromPirateStep(),
                         new PressButtonStep<CraftView>(TutorialStep.Build, "Craft", TutorialStep.CraftBox), new CraftBox(),
                         new CloseWindowStep<CraftView>(TutorialStep.CloseCraftAfterBox, v => v.GetRectOfCloseButton(), TutorialStep.BuildChest),
                         new BuildChestStep(), new AutoHarvStep()
                     })
            {
                _stateMachine.AddState(state);
            }

            var step = _tutorialModule.GetStep();
            // A null spawn point leaves the player where the scene placed them.
            var spawnPoint = _borderManager.GetSpawnPoint(step);
            if (spawnPoint != null)
            {
                GameObject.FindGameObjectWithTag(Tags.Player).transform.position = spawnPoint.position;
            }
            // A finished tutorial still goes through Enter(Completed) below, which sets its
            // borders and hides the message; only the targets are cleared here.
            if (step == TutorialStep.Completed)
            {
                _targetManager.DeleteAllTargets();
            }
            // Enter rather than ChangeStep, because this step is already the saved one.
            Enter(step);
        }

        private void Update()
        {
            _stateMachine?.Update();
        }

        /// <summary>
        /// Steps call this from their Execute; saving comes before Enter so the stored step matches
        /// the one being run.
        /// </summary>
        public void ChangeStep(TutorialStep step)
        {
            _tutorialModule.ChangeStep(step);
            Enter(step);
        }

        /// <summary>
        /// The message key is built from the enum name, e.g. MoveControl gives
        /// "tutorial_message_MoveControl"; Completed has no message and hides the panel instead.
        /// </summary>
        private void Enter(TutorialStep step)
        {
            _stateMachine.ChangeState(step);
            _borderManager.SetupBorders(step);
            if (step == TutorialStep.Completed)
                _tutMessageManager.Hide();
            else
                _tutMessageManager.Show(GameLocalization.Localize("tutorial_message_" + step));
        }

        public ButtonsManager GetButtonsManager()
        {
            return _buttonsManager;
        }

        public GestureManager GetGestureManager()
        {
            return _gestureManager;
        }

        public BorderManager GetBorderManager()
        {
            return _borderManager;
        }

        public TargetManager GetTargetManager()
        {
            return _targetManager;
        }

        public TutMessageManager GetTutMessageManager()
        {
            return _tutMessageManager;
        }

        public BuildingShower GetBuildingShower()
        {
            return _buildingShower;
        }
    }

    /// <summary>
    /// First step: every button is disabled, the joystick hidden and movement locked, and the step
    /// ends once enough look input has been summed.
    /// </summary>
    [Serializable]
    public class EyeControl : FSMState<TutorialManager, TutorialStep>
    {
        float _sumOfMovement;

        CanvasGroup _simpleUICanvasGroup;

        IEnumerator _openDialogAfterDelay;

        /// <summary>
        /// Threshold for the summed look input; with the X axis held steadily at 1.0 it is passed
        /// after about 0.64 seconds.
        /// </summary>
        float _neededSumOfMovement = .635f;

        public override TutorialStep StateID
        {
            get { return TutorialStep.EyeСontrol; }
        }

        public override void Enter()
        {
            // Exit undoes these through SetToStartingStateAllButtons, so any button added to this
            // list needs no matching enable call.
            _entity.GetButtonsManager().DisableButton("Sneak");
            _entity.GetButtonsManager().DisableButton("Auto");
            _entity.GetButtonsManager().DisableButton("Inventory");
            _entity.GetButtonsManager().DisableButton("Craft");
            _entity.GetButtonsManager().DisableButton("Shop");
            _entity.GetButtonsManager().DisableButton("Aiming");
            _entity.GetButtonsManager().DisableButton("Build");
            _entity.GetButtonsManager().DisableButton("FastSlot");
            _entity.GetButtonsManager().DisableButton("Quest");
            _entity.GetButtonsManager().DisableButton("Interaction");
            _entity.GetButtonsManager().DisableButton("QuestPanel");
            _entity.GetButtonsManager().DisableButton("Raft");

            _entity.GetButtonsManager().SetActiveOfButton("Joystick", false);

            // The swipe hint is a quarter of the screen width along X, e.g. 480 pixels on a
            // 1920-wide screen.
            _entity.GetGestureManager().CreateGesture(GestureManager.GestureType.Swipe, new Vector2(Screen.width * 0.25f, 0));
            FirstPersonControl.IsLockMove = true;

            var hudView = SimpleUI.SimpleUI.Instance.GetOrCreate<HUDView>();
            hudView.TutorEyeHole.gameObject.SetActive(true);

            // Added to the SimpleUI root so the intro dialog can hide that UI through alpha; Exit
            // destroys it again.
            _simpleUICanvasGroup = SimpleUI.SimpleUI.Instance.gameObject.AddComponent<CanvasGroup>();

            DialogOpen();
        }

        /// <summary>
        /// Reopens the mentor dialog 40 seconds after it was last closed, for as long as the step
        /// lasts.
        /// </summary>
        IEnumerator OpenDialogAfterDelay()
        {
            yield return new WaitForSeconds(40);
            DialogOpen();
        }

        void DialogOpen()
        {
            _simpleUICanvasGroup.alpha = 0;

            var dialogName = GameLocalization.Localize("tutorial_mentor_name1");
            var dialogText = GameLocalization.Localize("tutorial_mentor_look_intro");
            var mentorAvatar = Resources.Load<Sprite>("Tutorial/chest");

            // All three callbacks go to DialogClosed, so however the dialog ends the UI comes back
            // and the 40-second timer restarts.
            Dialog.Show(dialogName, dialogText, mentorAvatar, null, () => { DialogClosed(); }, () => { DialogClosed(); },
                () => { DialogClosed(); });
        }

        void DialogClosed()
        {
            _simpleUICanvasGroup.alpha = 1;

            // Stopping the previous coroutine keeps a single pending timer, so the dialog never
            // opens twice.
            if (_openDialogAfterDelay != null)
                _entity.StopCoroutine(_openDialogAfterDelay);

            _openDialogAfterDelay = OpenDialogAfterDelay();
            _entity.StartCoroutine(_openDialogAfterDelay);
        }

        public override void Execute()
        {
            // Absolute values of both axes are added, so looking in any direction counts and
            // opposite moves do not cancel out.
            _sumOfMovement += Mathf.Abs(CustomAxis.AllAxis["Mouse X"].GetAxisValue() * Time.deltaTime);
            _sumOfMovement += Mathf.Abs(CustomAxis.AllAxis["Mouse Y"].GetAxisValue() * Time.deltaTime);

            if (_sumOfMovement > _neededSumOfMovement)
            {
                _entity.ChangeStep(TutorialStep.MoveControl);
            }
        }

        /// <summary>
        /// Stopping the timer here keeps the dialog from reopening during later steps; alpha is
        /// restored before the group is destroyed.
        /// </summary>
        public override void Exit()
        {
            var hudView = SimpleUI.SimpleUI.Instance.GetOrCreate<HUDView>();
            hudView.TutorEyeHole.gameObject.SetActive(false);

            _entity.GetGestureManager().DeleteGesture();
            _entity.GetButtonsManager().SetToStartingStateAllButtons();
            _entity.GetButtonsManager().SetActiveOfButton("Joystick", true);
            FirstPersonControl.IsLockMove = false;

            _simpleUICanvasGroup.alpha = 1;
            if (_openDialogAfterDelay != null)
                _entity.StopCoroutine(_openDialogAfterDelay);
            Object.Destroy(_simpleUICanvasGroup);
        }
    }

    /// <summary>
    /// Opens the craft view, tops up the box recipe's materials and leads the player through
    /// selecting and crafting a wooden box.
    /// </summary>
    public class CraftBox : FSMState<TutorialManager, TutorialStep>
    {
        private PlayerInventoryModule _playerInventory;
        private CraftRecipe _craftDef;

        public override TutorialStep StateID
        {
            get { return TutorialStep.CraftBox; }
        }

        public override void Enter()
        {
            _playerInventory = UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>();
            SimpleUI.SimpleUI.Instance.Show<CraftView>();

            FirstPersonControl.IsLockMove = true;

            // First throws InvalidOperationException if no recipe produces "furniture_box_wood".
            _craftDef = ConcreteSharedLogic.src.Items.Definitions.GetAll<CraftRecipe>()
                .First(c => c.ProductId == "furniture_box_wood");

            _playerInventory = UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>();

            // Only the shortfall is added: a requirement of 4 with 1 held adds 3, and with 5 held
            // adds nothing.
            foreach (var requirement in _craftDef.Requirements)
            {
                var needItemCount = requirement.Value - _playerInventory.Count(requirement.Key);
                if (needItemCount > 0)
                    _playerInventory.Add(requirement.Key, needItemCount);
            }
        }

        public override void Execute()
        {
            var modalBlockerUI = SimpleUI.SimpleUI.Instance.GetOrCreate<ModalBlockerUI>();
            var craftView = SimpleUI.SimpleUI.Instance.Get<CraftView>();

            // The hole sits on the box recipe until it is selected, then moves to the craft
            // button; it is rechecked every frame, so switching recipes moves it back.
            if (craftView.CurrentSelected != "furniture_box_wood")
                modalBlockerUI.ActivateHole(craftView.GetRectOf("furniture_box_wood"), 1);
            else
                modalBlockerUI.ActivateHole(craftView.GetRectOfCraftButton(), 1);


            SimpleUI.SimpleUI.Instance.Show<ModalBlockerUI>();

            // Any box counts, so a box already held when the step starts ends it on the first
            // frame.
            if (_playerInventory.Count("furniture_box_wood") > 0)
            {
                _entity.ChangeStep(TutorialStep.CloseCraftAfterBox);
            }
        }

        public override void Exit()
        {
            SimpleUI.SimpleUI.Instance.Hide<ModalBlockerUI>();
            
            FirstPersonControl.IsLockMove = false;
        }
    }

    /// <summary>
    /// While the container's inventory view is open the hole stays on take-all; closing the view
    /// sends the player back to OpenContainer.
    /// </summary>
    public class GetItemsFromContainerStep : FSMState<TutorialManager, TutorialStep>
    {
        public override TutorialStep StateID
        {
            get { return TutorialStep.GetItemsFromContainer; }
        }

        public override void Enter()
        {
            FirstPersonControl.IsLockMove = true;
        }

        public override void Execute()
        {
            var invView = SimpleUI.SimpleUI.Instance.GetOrCreate<InventoryView>();
            // The view being inactive is taken to mean the player closed it.
            if (!invView.gameObject.activeInHierarchy)
            {
                _entity.ChangeStep(TutorialStep.OpenContainer);
                return;
            }

            var modalBlockerUI = SimpleUI.SimpleUI.Instance.GetOrCreate<ModalBlockerUI>();
            modalBlockerUI.ActivateHole(invView.GetTakeAllBtnRect(), 1);

            SimpleUI.SimpleUI.Instance.Show<ModalBlockerUI>();

            // The step ends when StoragesModule reports the storage at the view's other-inventory
            // index empty.
            if (UnitySharedLogic.Instance.SharedLogic.Get<StoragesModule>().IsEmpty(invView.GetOtherInventoryIndex()))
            {
                _entity.ChangeStep(TutorialStep.OpenInvetory);
            }
        }

        /// <summary>
        /// Runs on both ways out, so the view is set inactive even when it is already closed and
        /// the blocker is always hidden.
        /// </summary>
        public override void Exit()
        {
            var invView = SimpleUI.SimpleUI.Instance.GetOrCreate<InventoryView>();
            invView.gameObject.SetActive(false);
            SimpleUI.SimpleUI.Instance.Hide<ModalBlockerUI>();
            
            FirstPersonControl.IsLockMove = false;
        }
    }

    /// <summary>
    /// Two phases: first the amulet must leave the player inventory, then a weapon must be
    /// equipped, with a hint animation replayed when the player is idle.
    /// </summary>
    public class ItemsEquipingStep : FSMState<TutorialManager, TutorialStep>
    {
        /// <summary>
        /// Set once the amulet count reaches zero, so the mentor dialog and the first hint
        /// animation happen only once.
        /// </summary>
        bool _amuletGetted = false;
        float IdleTime;

        public override TutorialStep StateID
        {
            get { return TutorialStep.ItemsEquiping; }
        }

        public override void Enter()
        {
            var invView = SimpleUI.SimpleUI.Instance.GetOrCreate<InventoryView>();
            invView.ShowWtihPlayerDoll();

            FirstPersonControl.IsLockMove = true;
        }

        public override void Execute()
        {
            var invView = SimpleUI.SimpleUI.Instance.GetOrCreate<InventoryView>();
            // Closing the inventory sends the player back to reopen it.
            if (!invView.gameObject.activeInHierarchy)
            {
                _entity.ChangeStep(TutorialStep.OpenInvetory);
                return;
            }

            if (!_amuletGetted && UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>().Count("amulet") == 0)
            {
                SimpleUI.SimpleUI.Instance.Hide<ModalBlockerUI>();
                _amuletGetted = true;
                invView.PlayEquipingAnim();

                var dialogName = GameLocalization.Localize("tutorial_mentor_name2");
                var dialogText = GameLocalization.Localize("tutorial_mentor_equip_intro");
                var mentorAvatar = Resources.Load<Sprite>("Tutorial/amulet");

                Dialog.Show(dialogName, dialogText, mentorAvatar, null, null, null, () => { });
            }

            // Until the amulet is gone, the hole points at its slot, then at the use button once
            // it is selected; the early return skips the equip check and idle timer.
            if (!_amuletGetted)
            {
                var modalBlockerUI = SimpleUI.SimpleUI.Instance.GetOrCreate<ModalBlockerUI>();
                RectTransform itemForTakeButton = invView.GetRectTransformByName("amulet");
                if (!invView.IsSelectedItemByName("amulet"))
                {
                    modalBlockerUI.ActivateHole(itemForTakeButton, 1);
                    SimpleUI.SimpleUI.Instance.Show<ModalBlockerUI>();
                }
                else
                {
                    modalBlockerUI.ActivateHole(invView.GetUseBtnRect(), 1);
                    SimpleUI.SimpleUI.Instance.Show<ModalBlockerUI>();
                }

                return;
            }

            var equipmentModuleState = UnitySharedLogic.Instance.SharedLogic.Get<EquipmentModule>().GetInfo();
            // A non-empty weapon slot ends the step.
            if (!equipmentModuleState.GetEquip(EquipType.weapon).IsEmpty())
            {
                _entity.ChangeStep(TutorialStep.CloseInventory);
            }

            // Input.anyKey also covers mouse buttons, so any touch, key or click stops the hint
            // animation and resets the timer.
            if (Input.touchCount == 0 && Input.anyKey == false)
                IdleTime += Time.deltaTime;
            else
            {
                invView.StopPlayingEquipingAnim();
                IdleTime = 0;
            }

            // After 5 idle seconds (about 300 frames at 60 fps) the hint animation plays again and
            // the timer starts over.
            if (IdleTime >= 5)
            {
                invView.PlayEquipingAnim();
                IdleTime = 0;
            }
        }

        public override void Exit()
        {
            IdleTime = 0;
            FirstPersonControl.IsLockMove = false;
        }
    }

    /// <summary>
    /// Same flow as the first container step, for the pirate's container: closing the view goes
    /// back to OpenPirateContainer, and emptying it moves on to Build.
    /// </summary>
    public class GetItemsFromPirateStep : FSMState<TutorialManager, TutorialStep>
    {
        public override TutorialStep StateID
        {
            get { return TutorialStep.GetPirateLoot; }
        }

        public override void Enter()
        {
            FirstPersonControl.IsLockMove = true;
        }

        public override void Execute()
        {
            var invView = SimpleUI.SimpleUI.Instance.GetOrCreate<InventoryView>();
            if (!invView.gameObject.activeInHierarchy)
            {
                _entity.ChangeStep(TutorialStep.OpenPirateContainer);
                return;
            }

            var modalBlockerUI = SimpleUI.SimpleUI.Instance.GetOrCreate<ModalBlockerUI>();
            modalBlockerUI.ActivateHole(invView.GetTakeAllBtnRect(), 1);

            SimpleUI.SimpleUI.Instance.Show<ModalBlockerUI>();

            // Emptying the storage is the only way forward; the Exit below checks for the
            // resulting Build step.
            if (UnitySharedLogic.Instance.SharedLogic.Get<StoragesModule>().IsEmpty(invView.GetOtherInventoryIndex()))
            {
                _entity.ChangeStep(TutorialStep.Build);
            }
        }

        public override void Exit()
        {
            var invView = SimpleUI.SimpleUI.Instance.GetOrCreate<InventoryView>();
            invView.gameObject.SetActive(false);
            SimpleUI.SimpleUI.Instance.Hide<ModalBlockerUI>();
            
            FirstPersonControl.IsLockMove = false;

            // Once his container is emptied the pirate target is destroyed so it cannot be looted
            // again; a step that returns to opening him keeps it.
            if (UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>().GetStep() == TutorialStep.Build)
                Object.Destroy(_entity.GetTargetManager().GetTargetObj("Pirate_Tutor").gameObject);
        }
    }
}

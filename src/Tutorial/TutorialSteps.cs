/*
 * The tutorial's steps, as states of a state machine whose entity is the TutorialManager. Each
 * step's Enter sets up a hint, and its Execute checks for the player's action and, once it is
 * seen, asks the manager to change to the next step. Exit then removes what the step put on
 * screen. The window steps keep their own id and next step, and they point the modal blocker's
 * hole at a button until a window is opened or closed.
 */
using System;
using Core.Character.FirstPersonHands;
using CustomInput;
using FSM;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using SimpleUI.Inventory;
using UnityEngine;

namespace Tutorial
{
    public class MoveControlStep : FSMState<TutorialManager, TutorialStep>
    {
        public override TutorialStep StateID
        {
            get { return TutorialStep.MoveControl; }
        }

        public override void Enter()
        {
            // The move hint sits over the stick, on the left half of the screen.
            _entity.GetGestureManager().CreateGesture(GestureManager.GestureType.Move, new Vector2(-Screen.width * 0.25f, 0));
        }

        public override void Execute()
        {
            // Either stick axis past 0.1 in either direction ends the step, so small noise on the
            // axes does not count; for example, Horizontal at -0.3 passes.
            if (Mathf.Abs(CustomAxis.AllAxis["Horizontal"].GetAxisValue()) > 0.1f || Mathf.Abs(CustomAxis.AllAxis["Vertical"].GetAxisValue()) > 0.1f)
            {
                _entity.ChangeStep(TutorialStep.OpenContainer);
            }
        }

        public override void Exit()
        {
            _entity.GetGestureManager().DeleteGesture();
        }
    }

    /// <summary>
    /// A step that a window opening or closing ends, changing to the step that follows.
    /// </summary>
    public abstract class WindowStep : FSMState<TutorialManager, TutorialStep>
    {
        private readonly TutorialStep _stateId;
        protected readonly TutorialStep _nextStep;

        protected WindowStep(TutorialStep stateId, TutorialStep nextStep)
        {
            _stateId = stateId;
            _nextStep = nextStep;
        }

        public override TutorialStep StateID
        {
            get { return _stateId; }
        }

        /// <summary>
        /// Enter does nothing here, so a window step that needs no setup inherits an empty one.
        /// </summary>
        public override void Enter()
        {
        }
    }

    /// <summary>
    /// Points the hole at a HUD button until the window it opens is shown.
    /// </summary>
    public class PressButtonStep<TWindow> : WindowStep where TWindow : Component
    {
        private readonly string _buttonName;

        public PressButtonStep(TutorialStep stateId, string buttonName, TutorialStep nextStep) : base(stateId, nextStep)
        {
            _buttonName = buttonName;
        }

        public override void Execute()
        {
            // While the window is hidden, each call runs ActiveButtonOn again, which turns the
            // button on and shows the blocker with its hole over it, so the hint returns if either
            // was turned off.
            if (SimpleUI.SimpleUI.Instance.GetOrCreate<TWindow>().gameObject.activeInHierarchy)
                _entity.ChangeStep(_nextStep);
            else
                _entity.GetButtonsManager().ActiveButtonOn(_buttonName, 1);
        }

        public override void Exit()
        {
            // This hides the blocker that Execute showed, so no hole is left on screen after the
            // step.
            _entity.GetButtonsManager().ActiveButtonOff();
        }
    }

    /// <summary>
    /// The Interact button opens the target's storage in the inventory; the player is turned to
    /// the target meanwhile.
    /// </summary>
    public class OpenTargetStep : PressButtonStep<InventoryView>
    {
        private readonly string _targetName;

        public OpenTargetStep(TutorialStep stateId, string targetName, TutorialStep nextStep) : base(stateId, "Interaction", nextStep)
        {
            _targetName = targetName;
        }

        public override void Enter()
        {
            // The target must be found by name in the scene: GameObject.Find returns null
            // otherwise, and reading its transform would then throw.
            Player().SetLookAtTarget(_entity.GetTargetManager().GetTargetObj(_targetName).transform);
        }

        public override void Exit()
        {
            // The blocker is hidden first, and then the look-at target is cleared with null.
            base.Exit();
            Player().SetLookAtTarget(null);
        }

        private static FirstPersonControl Player()
        {
            return GameObject.FindGameObjectWithTag(Tags.Player).GetComponent<FirstPersonControl>();
        }
    }

    /// <summary>
    /// Points the hole at the window's close button until the window is closed.
    /// </summary>
    public class CloseWindowStep<TWindow> : WindowStep where TWindow : Component
    {
        private readonly Func<TWindow, RectTransform> _closeButtonOf;

        public CloseWindowStep(TutorialStep stateId, Func<TWindow, RectTransform> closeButtonOf, TutorialStep nextStep) : base(stateId, nextStep)
        {
            _closeButtonOf = closeButtonOf;
        }

        public override void Execute()
        {
            var window = SimpleUI.SimpleUI.Instance.GetOrCreate<TWindow>();
            // Once the window is closed, the step changes and returns before the hole is placed
            // again; Exit hides the blocker.
            if (!window.gameObject.activeInHierarchy)
            {
                _entity.ChangeStep(_nextStep);
                return;
            }

            // The delegate gives the close button of the live window on each call, so the hole
            // follows it at scale 1.
            SimpleUI.SimpleUI.Instance.GetOrCreate<ModalBlockerUI>().ActivateHole(_closeButtonOf(window), 1);
            SimpleUI.SimpleUI.Instance.Show<ModalBlockerUI>();
        }

        public override void Exit()
        {
            SimpleUI.SimpleUI.Instance.Hide<ModalBlockerUI>();
        }
    }
}

/*
 * Stores the current tutorial step and a per-step counter in serialized state. ChangeStep accepts
 * any step, forward or back, and the tutorial counts as done only when the step equals Completed.
 * Counters start absent and read as 0 until first increased.
 */
using System.Collections.Generic;
using MessagePack;
using SharedLogic.Core;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    /// <summary>
    /// The tutorial's steps in the order the player goes through them.
    /// </summary>
    public enum TutorialStep
    {
        /// <summary>
        /// The first member, and the step a new state starts at.
        /// </summary>
        EyeСontrol,
        Eye,
        MoveControl,
        GetItemsFromContainer,
        OpenContainer,
        OpenInvetory,
        ItemsEquiping,
        CloseInventory,
        GetPirateLoot,
        OpenPirateContainer,
        Build,
        CraftBox,
        CloseCraftAfterBox,
        BuildChest,
        AutoHarvest,
        /// <summary>
        /// IsTutorialCompleted checks for this member only.
        /// </summary>
        Completed
    }

    [MessagePackObject]
    public class TutorialState
    {
        /// <summary>
        /// MessagePack stores an enum by its underlying number by default, so reordering the
        /// members changes what saved steps mean.
        /// </summary>
        [Key(0)]
        public TutorialStep CurrentStep;

        /// <summary>
        /// Per step, how many times its action has been done.
        /// </summary>
        [Key(1)]
        public Dictionary<TutorialStep, int> ExtentedStepData;
    }

    public class TutorialModule : ModuleBase<TutorialState>
    {
        public TutorialModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        public TutorialStep GetStep()
        {
            return State.CurrentStep;
        }

        public bool IsTutorialCompleted()
        {
            return State.CurrentStep == TutorialStep.Completed;
        }

        [SharedLogicCommand]
        public void ChangeStep(TutorialStep step)
        {
            State.CurrentStep = step;
        }

        public int GetTutorialStepCounter(TutorialStep step)
        {
            // A step that was never increased reads as 0 instead of throwing.
            return State.ExtentedStepData.TryGetValue(step, out var counter) ? counter : 0;
        }

        [SharedLogicCommand]
        public void IncreaseTutorialStepCounter(TutorialStep step)
        {
            // Example: the first call for a step stores 0 + 1 = 1, and the second stores 2.
            State.ExtentedStepData[step] = GetTutorialStepCounter(step) + 1;
        }

        protected override void MakeDefaultStateProtected()
        {
            State = new TutorialState
            {
                CurrentStep = TutorialStep.EyeСontrol,
                ExtentedStepData = new Dictionary<TutorialStep, int>()
            };
        }
    }
}

/*
 * Keeps a skill point balance in a SafeInt. It grants one point for each LevelUpEvent, up to a cap
 * of 999999, and spends points through the Consume command, which throws when the balance is too
 * low. Every change pushes SkillPointsUpdateEvent.
 */
using System;
using ConcreteSharedLogic.Modules;
using MessagePack;
using SharedLogic.Core;
using SharedLogic.Core.Exceptions;

namespace SharedLogic.ConcreteSharedLogic.src.Modules {

    [MessagePackObject]
    public sealed class SkillpointsState 
    {
        [Key(0)] public SafeInt Value;
    }
    
    public class SkillpointsModule : ModuleBase<SkillpointsState> 
    {
        public SkillpointsModule(SharedLogicCore sharedLogic): base(sharedLogic)
        {
        }

        internal void AddPoints(uint value)
        {
            State.Value.Value += (int)value;
            // Clamps after adding. Example: a balance of 999998 plus 5 ends at 999999.
            if (State.Value.Value > 999999)
            {
                State.Value.Value = 999999;
            }

            SharedLogic.EventManager.PushEvent(new SkillPointsUpdateEvent());
        }

        [SharedLogicCommand]
        internal void Consume(uint count)
        {
            // The int balance and the uint count are both promoted to long for this comparison, so
            // the check is exact.
            if (State.Value.Value < count)
            {
                throw new ArgumentException("not enough points for consume");
            }
            
            State.Value.Value -= (int)count;
            
            SharedLogic.EventManager.PushEvent(new SkillPointsUpdateEvent());
        }
        
        public UInt32 GetPoints()
        {
            return (uint)State.Value.Value;
        }
        
        protected override void AfterSetState()
        {
            base.AfterSetState();
            // The level-up subscription is made only once state is set, so points are granted only
            // after a state exists.
            SharedLogic.EventManager.SubscribeTo<LevelUpEvent>(LevelUpHandler);
        }

        private void LevelUpHandler(LevelUpEvent eventData)
        {
            AddPoints(1);
        }
        
        protected override void MakeDefaultStateProtected()
        {
            State = new SkillpointsState();
            State.Value = new SafeInt();
            State.Value.Value = 0;
        }
    }
}

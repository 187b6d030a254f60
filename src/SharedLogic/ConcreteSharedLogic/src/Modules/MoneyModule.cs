/*
 * Holds the player's money in a SafeLong that starts at 30. AddMoney adds an unsigned amount.
 * SpendMoney subtracts only when the balance covers the amount; otherwise it leaves the balance as
 * it is and pushes an event with the shortfall.
 */
using System;
using MessagePack;
using SharedLogic;
using SharedLogic.Core;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    [MessagePackObject]
    public class MoneyModuleState
    {
        [Key(0)]
        public SafeLong AmountOfMoney;
    }

    public struct SpendMoneyFalseEvent
    {
        public SpendMoneyFalseEvent(uint neededMoney)
        {
            NeededMoney = neededMoney;
        }

        public uint NeededMoney { get; private set; }
    }

    public class MoneyModule : ModuleBase<MoneyModuleState>
    {
        public MoneyModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }
        
        public long GetMoneyAmount()
        {
            return State.AmountOfMoney.Value;
        }
        
        internal void AddMoney(uint amount)
        {
            State.AmountOfMoney.Value += amount;
        }
        
        internal bool SpendMoney(uint amount)
        {
            var balance =  State.AmountOfMoney.Value;

            // balance is long and amount is promoted to long, so the difference can go negative.
            // Example: balance 30 spending 50 gives -20, so the event carries 20.
            if (balance - amount >= 0)
            {
                State.AmountOfMoney.Value -= amount;
                return true;
            }

            var remaining = (uint) Math.Abs(balance - amount);
            
            SharedLogic.EventManager.PushEvent(new SpendMoneyFalseEvent(remaining));
            return false;
        }

        protected override void MakeDefaultStateProtected()
        {
            State = new MoneyModuleState {AmountOfMoney = new SafeLong()};
            // Starting balance for a new state is 30.
            State.AmountOfMoney.Value = 30;
        }
    }
}

/*
 * Keeps a byte counter of marks in a MessagePack-serialized state, and a fresh state starts at 1
 * mark.
 */
using MessagePack;
using SharedLogic.Core;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    [MessagePackObject(false)]
    public class BlackMarkModuleState
    {
        [Key(0)]
        public SafeByte AmountOfMarks;
    }

    public class BlackMarkModule : ModuleBase<BlackMarkModuleState>
    {
        public BlackMarkModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        public byte GetMarksAmount()
        {
            return State.AmountOfMarks.Value;
        }

        /// <summary>
        /// An addition applies only if the total stays below 255 and is otherwise dropped whole.
        /// For example, 250 plus 4 gives 254, but 250 plus 5 leaves 250.
        /// </summary>
        internal void AddMark(byte amount)
        {
            if (State.AmountOfMarks.Value + amount < 255)
            {
                State.AmountOfMarks.Value += amount;
            }
        }

        /// <summary>
        /// Spends only when enough marks are held and returns whether it did. A failed spend
        /// changes nothing.
        /// </summary>
        internal bool SpendMarks(byte amount)
        {
            var cached = State.AmountOfMarks.Value;
            if (cached >= amount)
            {
                State.AmountOfMarks.Value -= amount;
                return true;
            }
            return false;
        }

        protected override void MakeDefaultStateProtected()
        {
            State = new BlackMarkModuleState()
            {
                AmountOfMarks = new SafeByte()
            };
            State.AmountOfMarks.Value = 1;
        }
    }
}

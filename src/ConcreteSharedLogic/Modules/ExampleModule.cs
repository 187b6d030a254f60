/*
 * Two shared-logic modules with the same behaviour, each over its own copy of the serializable
 * state. Each module's Sum command adds two integers, appends the result to its history list and
 * returns it. GetSums hands out a copy of that history, and the base class builds the first state
 * through MakeDefaultStateProtected.
 */
namespace ConcreteSharedLogic.Modules
{
    using SharedLogic;
    using SharedLogic.Core;
    using MessagePack;
    using System.Collections.Generic;
    using System.Linq;

    [MessagePackObject]
    public class ExampleState
    {
        public ExampleState() { }

        [Key(0)]
        public List<int> CalculatedSums;
    }


    public class ExampleModule : ModuleBase<ExampleState>
    {
        public ExampleModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        /// <summary>
        /// Starts with an empty list so Sum can append without a null check.
        /// </summary>
        protected override void MakeDefaultStateProtected()
        {
            State = new ExampleState
            {
                CalculatedSums = new List<int>(),
            };
        }

        [SharedLogicCommand]
        internal int Sum(int a, int b)
        {
            int result = a + b;
            State.CalculatedSums.Add(result);
            return a + b;
        }

        /// <summary>
        /// Returns a new list, so callers cannot change the stored history through it.
        /// </summary>
        public List<int> GetSums() => State.CalculatedSums.ToList();
    }
    
    
    
    public class ExampleModule2 : ModuleBase<ExampleState>
    {
        public ExampleModule2(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        protected override void MakeDefaultStateProtected()
        {
            State = new ExampleState
            {
                CalculatedSums = new List<int>(),
            };
        }

        [SharedLogicCommand]
        internal int Sum(int a, int b)
        {
            int result = a + b;
            State.CalculatedSums.Add(result);
            return a + b;
        }

        public List<int> GetSums() => State.CalculatedSums.ToList();
    }
}

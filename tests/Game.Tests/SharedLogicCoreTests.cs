/*
 * Exercises the shared logic built by ConcreteSLCreater without any scene. It covers saving and
 * loading bytes, the money and black-mark rules, skill points from level-up events, unsubscribing
 * from events, and the generated command code.
 */
using System;
using System.Linq;
using ConcreteSharedLogic;
using ConcreteSharedLogic.Modules;
using SharedLogic;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using Xunit;

namespace Game.Tests
{
    public class SharedLogicCoreTests
    {
        [Fact]
        public void SaveAndLoadKeepsChangedState()
        {
            var sl = ConcreteSLCreater.CreateNewSharedLogic();
            // A new game has 30 coins, so adding 12 gives the 42 seen after the load.
            sl.Get<MoneyModule>().AddMoney(12);
            sl.Get<ExampleModule>().Sum(2, 3);
            // Called before SerializedState is read, so that the bytes carry the changes above.
            sl.UpdateSerializedState();
            var bytes = Serializer.Serialize(sl.SerializedState);

            Assert.True(ConcreteSLCreater.CheckIsCorrect(bytes));
            var loaded = ConcreteSLCreater.CreateNewSharedLogic(bytes);
            Assert.Equal(42, loaded.Get<MoneyModule>().GetMoneyAmount());
            Assert.Equal(new[] {5}, loaded.Get<ExampleModule>().GetSums());
            Assert.Empty(loaded.Get<ExampleModule2>().GetSums());

            // Half of the valid bytes, or three arbitrary bytes, fail the check.
            Assert.False(ConcreteSLCreater.CheckIsCorrect(bytes.Take(bytes.Length / 2).ToArray()));
            Assert.False(ConcreteSLCreater.CheckIsCorrect(new byte[] {0xc1, 0x07, 0x13}));
        }

        [Fact]
        public void MoneySpendPastBalanceChangesNothingAndReportsShortfall()
        {
            var sl = ConcreteSLCreater.CreateNewSharedLogic();
            var money = sl.Get<MoneyModule>();
            uint shortfall = 0;
            sl.EventManager.SubscribeTo<SpendMoneyFalseEvent>(e => shortfall = e.NeededMoney);

            // 30 + 20 = 50 coins, so spending exactly 50 succeeds, leaves 0 and raises no
            // shortfall event.
            money.AddMoney(20);
            Assert.True(money.SpendMoney(50));
            Assert.Equal(0, money.GetMoneyAmount());
            Assert.Equal(0u, shortfall);

            // Spending 7 with 0 fails, leaves the balance as it is and reports NeededMoney 7.
            Assert.False(money.SpendMoney(7));
            Assert.Equal(0, money.GetMoneyAmount());
            Assert.Equal(7u, shortfall);
        }

        [Fact]
        public void BlackMarksStopBelowTheCapAndSpendAllOrNothing()
        {
            var marks = ConcreteSLCreater.CreateNewSharedLogic().Get<BlackMarkModule>();
            // The one starting mark plus 253 makes 254. A further mark is not added, so the count
            // stays at 254.
            marks.AddMark(253);
            Assert.Equal(254, marks.GetMarksAmount());
            marks.AddMark(1);
            Assert.Equal(254, marks.GetMarksAmount());

            // 255 is more than is held, so the spend fails and takes nothing. 254 then spends the
            // whole balance.
            Assert.False(marks.SpendMarks(255));
            Assert.True(marks.SpendMarks(254));
            Assert.Equal(0, marks.GetMarksAmount());
        }

        [Fact]
        public void LevelUpGivesASkillPointAndOverConsumeThrows()
        {
            var sl = ConcreteSLCreater.CreateNewSharedLogic();
            var points = sl.Get<SkillpointsModule>();
            // Each LevelUpEvent gives one point. Consuming 3 of 2 throws ArgumentException, and
            // consuming 2 uses them all.
            sl.EventManager.PushEvent(new LevelUpEvent());
            sl.EventManager.PushEvent(new LevelUpEvent());
            Assert.Equal(2u, points.GetPoints());

            Assert.Throws<ArgumentException>(() => points.Consume(3));
            points.Consume(2);
            Assert.Equal(0u, points.GetPoints());
        }

        [Fact]
        public void EventsStopAfterUnsubscribe()
        {
            var sl = ConcreteSLCreater.CreateNewSharedLogic();
            int received = 0;
            Action<XPUpdateEvent> handler = e => received++;
            sl.EventManager.SubscribeTo(handler);
            sl.EventManager.PushEvent(new XPUpdateEvent());
            // Unsubscribing with the same delegate instance that was subscribed stops later pushes
            // from reaching it.
            sl.EventManager.UnSubscribeTo(handler);
            sl.EventManager.PushEvent(new XPUpdateEvent());
            Assert.Equal(1, received);
        }

        [Fact]
        public void CodeGenerationNamesEveryCommandByItsCode()
        {
            // One file is generated per concrete logic type. ExampleModule has exactly one command
            // code, which maps back to Sum. That code is written as a constant in its own file,
            // with global-qualified Int32 parameters, and appears nowhere in ExampleModule2's
            // file.
            var files = new ConcreteSLCreater().GenerateCodeForSharedCommands();
            var maps = ConcreteSLCreater.ConcretHashMaps;

            Assert.Equal(ConcreteSLCreater.ConcreteLogicTypes.Length, files.Count);
            var sumCode = maps.TypeToMethodCode[typeof(ExampleModule)].Single();
            Assert.Equal("Sum", maps.MethodCodeToMethdoInfo[sumCode].Name);
            Assert.Contains("class ExampleModuleCommands", files["ExampleModule"]);
            Assert.Contains("= " + sumCode + ";", files["ExampleModule"]);
            Assert.Contains("global::System.Int32 a, global::System.Int32 b", files["ExampleModule"]);
            Assert.DoesNotContain("= " + sumCode + ";", files["ExampleModule2"]);
        }
    }
}

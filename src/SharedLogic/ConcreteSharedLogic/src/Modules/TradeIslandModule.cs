using System.Collections.Generic;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using MessagePack;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.Core;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    [MessagePackObject]
    public class TradeIslandState
    {
        /// <summary>
        /// The trader's trade in ItemsTradeModule; 0 while the trader has none.
        /// </summary>
        [Key(0)]
        public int TradeId;

        [Key(1)]
        public string ConfigId;
    }

    /// <summary>
    /// The trader island's trade: the items it asks for, chosen by the player's level when the
    /// island appears. Once they are all given, the reward goes to mail and the trader leaves.
    /// </summary>
    public class TradeIslandModule : ModuleBase<TradeIslandState>
    {
        public TradeIslandModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        /// <summary>
        /// Item id hash to what is needed and what was added so far.
        /// </summary>
        public Dictionary<int, TradeIteInfo> GetInfo()
        {
            return SharedLogic.Get<ItemsTradeModule>().GetInfo(State.TradeId) ?? new Dictionary<int, TradeIteInfo>();
        }

        [SharedLogicCommand]
        internal void CreateNew()
        {
            ForceDisable();
            var lvl = SharedLogic.Get<ExperienceModule>().GetLvl();
            var config = Definitions.Get<TradeConfig>(c => c.MinLevel <= lvl && lvl <= c.MaxLevel);
            if (config != null)
            {
                State.TradeId = SharedLogic.Get<ItemsTradeModule>().RegisterTrade(config.TradeId);
                State.ConfigId = config.TradeId;
            }
        }

        [SharedLogicCommand]
        internal void AddItemsFromPlayerStorage(int stackIndex)
        {
            var trades = SharedLogic.Get<ItemsTradeModule>();
            if (State.TradeId == 0)
            {
                return;
            }
            trades.AddItemsFromPlayerInvetory(State.TradeId, stackIndex);
            if (!trades.CompleteTrade(State.TradeId))
            {
                return;
            }
            var config = Definitions.Get<TradeConfig>(c => c.TradeId == State.ConfigId);
            SharedLogic.Get<MailStorageModule>().AddDrop(config.RewardID, "Trader");
            State.TradeId = 0;
            SharedLogic.Get<RandomIslandsGeneratorModule>().DeactivateTraderIslands();
        }

        [SharedLogicCommand]
        internal void ForceDisable()
        {
            if (State.TradeId != 0)
            {
                SharedLogic.Get<ItemsTradeModule>().UnRegisterTrade(State.TradeId);
                State.TradeId = 0;
            }
        }

        protected override void MakeDefaultStateProtected()
        {
            State = new TradeIslandState();
        }
    }
}

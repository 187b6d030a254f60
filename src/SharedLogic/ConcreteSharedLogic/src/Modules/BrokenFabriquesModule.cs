/*
 * Links broken fabriques to item trades so that completing the trade restores the fabrique.
 * Contracts maps fabrique id to trade id, ReversedContracts maps back, and both are always changed
 * together. Registering a fabrique creates a trade from the DropID of the PreBuilds row whose
 * ProductID matches the fabrique name. The subscription made in AfterSetState then catches
 * ItemsTradeCompleteEvent and passes the fabrique to FabriquesModule.
 */
using System.Collections.Generic;
using JM.LinqFaster;
using MessagePack;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using Newtonsoft.Json;
using SharedLogic.Core;
using SharedLogic.ConcreteSharedLogic.src.Items;
using System;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    [MessagePackObject(false)]
    public class BrokenFabriquesState
    {
        [Key(0)]
        public Dictionary<int, int> ReversedContracts;

        [Key(1)]
        public Dictionary<int, int> Contracts;
    }

    class BrokenFabriquesModule : ModuleBase<BrokenFabriquesState>
    {
        public BrokenFabriquesModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        /// <summary>
        /// Throws if the fabrique id is already registered. The trade id returned by
        /// ItemsTradeModule becomes the key of the reverse map.
        /// </summary>
        internal void RegisterBrokenFabrique(int fabriqueId, string fabriqueNameId)
        {
            if (State.Contracts.ContainsKey(fabriqueId))
            {
                throw new ArgumentOutOfRangeException("fabriqueId already registered");
            }
            var config = Definitions.GetAll<PreBuilds>().FirstF(c => c.ProductID == fabriqueNameId);

            var tradeId = SharedLogic.Get<ItemsTradeModule>().RegisterTrade(config.DropID);
            State.Contracts.Add(fabriqueId, tradeId);
            State.ReversedContracts.Add(tradeId, fabriqueId);
        }

        /// <summary>
        /// Events for untracked trades are ignored. A tracked trade removes both map entries before
        /// the fabrique is set back to normal.
        /// </summary>
        private void TradeCompleteHandler(ItemsTradeCompleteEvent itemsTradeCompleteEvent)
        {
            if (State.ReversedContracts.ContainsKey(itemsTradeCompleteEvent.IndxOfTrade))
            {
                var fabriqueId = State.ReversedContracts[itemsTradeCompleteEvent.IndxOfTrade];
                State.ReversedContracts.Remove(itemsTradeCompleteEvent.IndxOfTrade);
                State.Contracts.Remove(fabriqueId);
                SharedLogic.Get<FabriquesModule>().SetFabriqueToNormal(fabriqueId);
            }
        }

        protected override void AfterSetState()
        {
            SharedLogic.EventManager.SubscribeTo<ItemsTradeCompleteEvent>(TradeCompleteHandler);
        }

        protected override void MakeDefaultStateProtected()
        {
            State = new BrokenFabriquesState()
            {
                ReversedContracts = new Dictionary<int, int>(),
                Contracts = new Dictionary<int, int>()
            };
        }

        /// <summary>
        /// Uses the Dictionary indexer, so an unregistered id throws KeyNotFoundException.
        /// </summary>
        public int GetTradeIdByFabrique(int id)
        {
            return State.Contracts[id];
        }
    }
}

/*
 * Tracks item-collection trades as a map from trade id to per-item progress. Each item is keyed by
 * the hash of its id and stores the needed and added amounts as bytes. RegisterTrade builds a
 * trade from a rolled drop, and items are then counted toward it by taking quest items from mail
 * or by consuming a player inventory stack one item at a time. CompleteTrade succeeds once every
 * item's added amount reaches the needed amount; it then deletes the trade and pushes the
 * completion and change events.
 */
using System.Collections.Generic;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src.Items;
using MessagePack;
using SharedLogic;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.Core;
using SharedLogic.Extensions;

namespace ConcreteSharedLogic.src.Modules
{
    [MessagePackObject]
    public class TradeIteInfo
    {
        [Key(0)] public byte Needed;

        [Key(1)] public byte Added;
    }

    [MessagePackObject]
    public class TradeStateModule
    {
        /// <summary>
        /// The outer key is the trade id and the inner key is the item id hash made by ComputeHash
        /// in RegisterTrade.
        /// </summary>
        [Key(0)]
        // trade ID to pack
        public Dictionary<int, Dictionary<int, TradeIteInfo>> Trades;
    }

    public class ItemsTradeModule : ModuleBase<TradeStateModule>
    {
        public ItemsTradeModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        public Dictionary<int, TradeIteInfo> GetInfo(int tradeId)
        {
            // Returns null for an unknown trade, and callers that iterate the result need the
            // trade to exist.
            return State.Trades.ContainsKey(tradeId) ? State.Trades[tradeId] : null;
        }

        internal bool Exist(int tradeId)
        {
            return State.Trades.ContainsKey(tradeId);
        }

        internal bool IsCompleted(int tradeId)
        {
            // The dictionary indexer throws for an unknown trade id, and a trade with no items
            // counts as completed.
            foreach (var item in State.Trades[tradeId])
            {
                if (item.Value.Added < item.Value.Needed)
                {
                    return false;
                }
            }

            return true;
        }

        internal void AutoAddItemsFromMailStorage(int tradeId)
        {
            var mail = SharedLogic.Get<MailStorageModule>();
            var info = GetInfo(tradeId);

            foreach (var item in info)
            {
                var needed = item.Value;

                var leftToAdd = needed.Needed - needed.Added;

                if (leftToAdd > 0)
                {
                    // The key is an item hash, so ItemsHashMap turns it back into an id before the
                    // definition lookup.
                    var def = Definitions.Get<GameItem>(Definitions.ItemsHashMap[item.Key]);
                    // Only quest item definitions are pulled from mail, and other items in the
                    // trade are left for the inventory path.
                    if (def is QuestItemDef)
                    {
                        int availableInMail = mail.GetItemCountByID(def.Id);

                        if (availableInMail > 0)
                        {
                            // Takes the smaller of what mail holds and what is still missing. For
                            // example, needed 5 with 2 added leaves 3, and with 7 in mail 3 are
                            // taken.
                            int toAdd = availableInMail > leftToAdd ? leftToAdd : availableInMail;

                            mail.RemoveItem(def.Id, toAdd);

                            // Changing Added edits the value object, not the dictionary, so the
                            // enumeration over info stays valid.
                            info[item.Key].Added += (byte) toAdd;
                        }
                    }
                }
            }
        }


        internal void AddItemsFromPlayerInvetory(int tradeId, int stackIndex)
        {
            var playerInventory = SharedLogic.Get<PlayerInventoryModule>();
            var stack = playerInventory.GetAt(stackIndex);
            var trade = State.Trades[tradeId];

            // A value of 0 means the stack's item hash is not part of this trade, and the method
            // then returns without pushing an event.
            int searchedHash = 0;
            foreach (var item in trade)
            {
                if (item.Key == stack.ItemHash)
                {
                    searchedHash = item.Key;
                    break;
                }
            }

            if (searchedHash == 0)
            {
                return;
            }

            // Moves one item per pass, stopping when the stack runs out or the need is met.
            while (stack.Count > 0 && trade[searchedHash].Added < trade[searchedHash].Needed)
            {
                playerInventory.RemoveOneAt(stackIndex);
                trade[searchedHash].Added++;
            }

            SharedLogic.EventManager.PushEvent(new ItemsTradeChangeEvent
            {
                TradeID = tradeId
            });
        }

        internal int RegisterTrade(string dropId)
        {
            // Takes the lowest unused positive id. For example, with trades 1, 2 and 4 present,
            // the new trade gets 3.
            for (int i = 1; i < int.MaxValue; i++)
            {
                if (!State.Trades.ContainsKey(i))
                {
                    var drop = SharedLogic.Get<DropModule>().GetDrop(dropId);

                    State.Trades.Add(i, new Dictionary<int, TradeIteInfo>());

                    foreach (var item in drop.Items)
                    {
                        // Each drop item becomes one entry keyed by its id hash, with Needed set
                        // to the rolled count cast to byte.
                        State.Trades[i].Add(item.ID.ComputeHash(),
                            new TradeIteInfo {Needed = (byte) item.Count, Added = 0});
                    }


                    return i;
                }
            }

            throw new System.OverflowException("Trades");
        }

        [System.Obsolete("Subsrcibe to complete event")]
        internal void UnRegisterTrade(int tradeId)
        {
            UnRegisterTradeData(tradeId);
        }

        private void UnRegisterTradeData(int tradeIndx)
        {
            if (State.Trades.ContainsKey(tradeIndx))
            {
                State.Trades.Remove(tradeIndx);

                SharedLogic.EventManager.PushEvent(new ItemsTradeChangeEvent
                {
                    TradeID = tradeIndx
                });
            }
        }

        protected override void MakeDefaultStateProtected()
        {
            State = new TradeStateModule
            {
                Trades = new Dictionary<int, Dictionary<int, TradeIteInfo>>(),
            };
        }

        internal bool CompleteTrade(int tradeIndx)
        {
            if (!IsCompleted(tradeIndx))
                return false;

            // The trade data is removed before the events go out, so handlers no longer find it.
            // UnRegisterTradeData also pushes a change event, so one completion produces two
            // change events.
            UnRegisterTradeData(tradeIndx);

            SharedLogic.EventManager.PushEvent(new ItemsTradeCompleteEvent
            {
                IndxOfTrade = tradeIndx
            });

            SharedLogic.EventManager.PushEvent(new ItemsTradeChangeEvent
            {
                TradeID = tradeIndx
            });

            return true;
        }
    }
}

/*
 * Keeps the player's incoming-mail list in module state, along with the rules for granting,
 * stacking, expiring and removing its entries. Coin and black-mark grants go straight to their own
 * modules instead of becoming entries. Each entry stores a millisecond start timestamp and a
 * lifetime in seconds, and a lifetime of -1 marks it as from the shop so CheckAllItems keeps it.
 * The public methods change the list through the two command methods or by editing entry counts
 * directly, and then push MailStorageUpdatedEvent. Plain items always get a new entry, while
 * lootboxes stack onto an existing lootbox entry with the same id.
 */
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.Modules;
using Anal;
using MessagePack;
using SharedLogic;
using SharedLogic.SharedLogic.src.Core;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.Core;

namespace ConcreteSharedLogic.Modules
{
    public class MailStorageModule : ModuleBase<MailStorageObject>
    {
        public MailStorageModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        [SharedLogicCommand]
        void AddItem(MailObject mailObject)
        {
            // The start time is overwritten here with the current time, so any StartTime set by
            // the caller is replaced.
            mailObject.StartTime = SharedTime.GetTimestamp(true);
            State.MailObjects.Add(mailObject);
        }

        [SharedLogicCommand]
        private void RemoveObject(MailObject mailObject)
        {
            State.MailObjects.Remove(mailObject);
        }

        /// <summary>
        /// Добавить вещь во входящие
        /// </summary>
        /// <param name="itemId">id предмета</param>
        /// <param name="count">количество предметов</param>
        /// <param name="source">источник предмета</param>
        /// <param name="isFromLootbox">флаг, выставляющийся если предмет был выпадет из лутбоксы</param>
        public void AddItem(string itemId, int count, string source, bool isFromLootbox = false,
            long lifeTime = 2592000L)
        {
            // These two ids create no mail entry and send no analytics event. The count is cast to
            // uint or byte for the target module. The default lifeTime of 2592000 seconds is 30
            // days.
            if (itemId == "coins")
            {
                SharedLogic.Get<MoneyModule>().AddMoney((uint) count);
                return;
            }

            if (itemId == "blackMark")
            {
                SharedLogic.Get<BlackMarkModule>().AddMark((byte) count);
                return;
            }
            
            // A fresh entry is created even when an entry with the same id exists, so
            // GetItemCountByID has to sum over entries.
            var newItem = new MailObject
            {
                ItemId = itemId,
                Count = new SafeInt(),
                lifeTime = lifeTime,
                StartTime = SharedTime.GetTimestamp(true),
                IsFromShop = lifeTime == -1,
                IsLootBox = false
            };

            // Count is set after construction through the SafeInt wrapper.
            newItem.Count.Value = count;
            AddItem(newItem);
            OnMailStorageUpdate();
            
            // Items coming out of a lootbox are not reported to AnalManager.
            if (!isFromLootbox)
            {
                AnalManager.MailObjectAdded(itemId,count,source,SharedLogic.Get<ExperienceModule>().GetLvl());
            }
        }

        /// <summary>
        /// Rolls the drop and adds each item it gives.
        /// </summary>
        public void AddDrop(string dropId, string source, long lifeTime = 2592000L)
        {
            // Each rolled drop item goes through the string overload, so coins and black marks in
            // a drop are also credited directly.
            foreach (var item in SharedLogic.Get<DropModule>().GetDrop(dropId).Items)
            {
                AddItem(item.ID, item.Count, source, false, lifeTime);
            }
        }

        public List<MailObject> GetAllItems()
        {
            // Returns the live state list, so any change the caller makes to it alters module
            // state without pushing an update event.
            return State.MailObjects;
        }

        public void CheckAllItems()
        {
            for (var index = 0; index < State.MailObjects.Count; index++)
            {
                var mailObject = State.MailObjects[index];
                // Expiry uses the raw start and lifetime values, and the IsFromShop test keeps
                // shop entries even though their lifetime of -1 makes the time left 0.
                if (GetTimeLeft(mailObject.StartTime, mailObject.lifeTime) <= 0 && !mailObject.IsFromShop)
                {
                    RemoveItem(mailObject);
                    // Removing shifts the later entries down by one, so the index steps back to
                    // re-check the entry that moved into this slot.
                    index--;
                    OnMailStorageUpdate();
                }
            }
        }

        /// <summary>
        /// Удалить конкретный объекхт
        /// </summary>
        public void RemoveItem(MailObject mailObject)
        {
            RemoveObject(mailObject);
            OnMailStorageUpdate();
        }

        /// <summary>
        /// Удалить какое-то количество предметов
        /// </summary>
        /// <param name="itemId">id предмета</param>
        /// <param name="count">количество для удаления</param>
        public void RemoveItem(string itemId, int count)
        {
            // Only the first entry with this id is touched. For example, asking for 5 when that
            // entry holds 3 removes the entry and takes nothing from later entries.
            var mailObject = State.MailObjects.FirstOrDefault(x => x.ItemId == itemId);
            if (mailObject != null)
            {
                if (mailObject.Count.Value - count <= 0)
                {
                    RemoveItem(mailObject);
                    // The event has already been pushed by RemoveItem(MailObject), so the method
                    // returns before the push at the end.
                    return;
                }
                else
                {
                    mailObject.Count.Value -= count;
                }
            }

            // This runs when the count was only decreased, and also when no entry matched.
            OnMailStorageUpdate();
        }

        /// <summary>
        /// Получить количество предметов по id 
        /// </summary>
        /// <param name="itemId">id объекта</param>
        public int GetItemCountByID(string itemId)
        {
            var objects = State.MailObjects.Where(x => x.ItemId == itemId);
            var count = 0;
            foreach (var o in objects)
            {
                count += o.Count.Value;
            }

            return count;
        }
        
        /// <summary>
        /// Adds to the first existing lootbox entry with this id. That entry keeps its original
        /// start time and lifetime, and the new lifeTime is used only when a new entry is created.
        /// </summary>
        public void AddLootbox(string itemId, int count, string source, bool isLootbox, long lifeTime = 2592000L)
        { 
            if (State.MailObjects.Exists(x => x.ItemId == itemId && x.IsLootBox == true))
            {
                var item = State.MailObjects.First(x => x.ItemId == itemId && x.IsLootBox == true);
                item.Count.Value += count;
            }
            else
            {
                var newItem = new MailObject
                {
                    ItemId = itemId,
                    Count = new SafeInt(),
                    lifeTime = lifeTime,
                    StartTime = SharedTime.GetTimestamp(true),
                    IsFromShop = lifeTime == -1,
                    IsLootBox = isLootbox,
                };

                newItem.Count.Value = count;
                AddItem(newItem);
            }

            OnMailStorageUpdate();
        }

        public long GetTimeLeft(MailObject mailObject)
        {
            if (mailObject.IsFromShop)
            {
                return -1;
            }

            return GetTimeLeft(mailObject.StartTime, mailObject.lifeTime);
        }
        
        /// <summary>
        /// startTime is in milliseconds and itemDurationSec in seconds, and the result is whole
        /// seconds rounded down. For example, start 1,000,000 ms with 60 s gives an end of
        /// 1,060,000; at 1,030,500 the method returns 29, and at or after the end it returns 0.
        /// </summary>
        public long GetTimeLeft(long startTime, long itemDurationSec)
        {
            var endtime = startTime + itemDurationSec * 1000;
            var currentTime = SharedTime.GetTimestamp(true);
            if (currentTime >= endtime)
            {
                return 0;
            }

            return (endtime - currentTime) / 1000;
        }

        public void OnMailStorageUpdate()
        {
            SharedLogic.EventManager.PushEvent(new MailStorageUpdatedEvent());
        }

        protected override void MakeDefaultStateProtected()
        {
            // State must exist before the starting items are added, because AddItem writes into
            // State.MailObjects.
            State = new MailStorageObject {MailObjects = new List<MailObject>()};
            AddItem("res_wood", 10, "startState");
            AddItem("res_grass", 4, "startState");
        }
    }
}

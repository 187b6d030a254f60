/*
 * Holds item slots and moves item units in and out of them, filling partial stacks of the same
 * item before it uses empty slots. Stacks and MaxCapacity are serialized with MessagePack, but the
 * three delegate fields are not. Every mutation goes through IGameItemStackInternal on a
 * GameItemsStack and then raises OnStorageChange once. Add and the single-slot removals also
 * report the item id and amount through OnItemAdd or OnItemRemoved. Slot methods index Stacks
 * directly, so every slot must hold a stack object, which CreateByCapacity provides.
 */
using MessagePack;
using SharedLogic;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.Items;
using System;
using System.Collections.Generic;
using JM.LinqFaster;
using System.Linq;

namespace ConcreteSharedLogic.src.Items
{
    [MessagePackObject(false)]
    public class GameItemStorage : IStorage
    {
        [Key(0)]
        public List<GameItemsStack> Stacks = new List<GameItemsStack>();
        /// <summary>
        /// The intended slot count. Resize never lets Stacks grow past it, but only
        /// CreateByCapacity fills the list up to it.
        /// </summary>
        [Key(1)]
        public int MaxCapacity;

        /// <summary>
        /// These delegates start as no-op lambdas so they can be invoked without a null check.
        /// AddListener and RemoveListener only wrap OnStorageChange.
        /// </summary>
        [IgnoreMember]
        public Action OnStorageChange = () => { };
        /// <summary>
        /// string with item uid
        /// </summary>
        [IgnoreMember]
        public Action<string, int> OnItemRemoved = (s, i) => { };
        /// <summary>
        /// string with item uid
        /// </summary>
        [IgnoreMember]
        public Action<string, int> OnItemAdd = (i, c) => { };

        /// <summary>
        /// Fills the list with empty stacks up to the capacity, so capacity 3 gives three empty
        /// slots. A zero or negative capacity gives an empty list.
        /// </summary>
        public static GameItemStorage CreateByCapacity(int capacity)
        {
            var result = new GameItemStorage();
            result.Stacks = new List<GameItemsStack>();
            result.MaxCapacity = capacity;
            while (result.Stacks.Count < result.MaxCapacity)
            {
                result.Stacks.Add(new GameItemsStack());
            }
            return result;
        }

        /// <summary>
        /// Shrinking cuts slots off the end and drops what they hold without raising an event. For
        /// example, 10 slots resized to 6 loses indexes 6 to 9. Growing only raises MaxCapacity and
        /// adds no slots.
        /// </summary>
        public void Resize(int newSize)
        {
            MaxCapacity = newSize;
            if (Stacks.Count > newSize)
            {
                Stacks.RemoveRange(newSize, Stacks.Count - newSize);
            }
        }

        /// <summary>
        /// Swaps in a fresh stack instead of clearing the old object, so a reference taken
        /// beforehand still shows the removed id and count.
        /// </summary>
        internal void ClearAt(int index)
        {
            Stacks[index] = new GameItemsStack();
        }

        /// <summary>
        /// Returns the live list, not a copy, so changes made through it skip every event.
        /// </summary>
        public List<GameItemsStack> GetAllElements()
        {
            return Stacks;
        }

        /// <summary>
        /// Sets the slot's item and durability, then adds count units on top of what the slot
        /// already holds. The stack stops at StackSize and drops any extra units without notice.
        /// </summary>
        public void SetAt(int index, string item, byte count, byte collectedCount = 0, int durability = 0)
        {
            var stack = (IGameItemStackInternal)Stacks[index];
            stack.Item = Definitions.Get<GameItem>(item);
            stack.ItemId = item;
            stack.Durability = durability;
            stack.Add(count, collectedCount);
            OnStorageChange();
        }

        public GameItemsStack GetAt(int index)
        {
            return Stacks[index];
        }

        /// <summary>
        /// The stack is cached before ClearAt replaces it, so OnItemRemoved can still report its id
        /// and full count. With silence true, no event fires.
        /// </summary>
        public void RemoveAt(int index, bool silence = false)
        {
            var cached = Stacks[index];
            ClearAt(index);
            if (!silence)
            {
                OnItemRemoved(cached.ItemId, cached.Count);
                OnStorageChange();
            }
        }

        /// <summary>
        /// Throws for an empty slot. The id is read first because the stack clears itself at zero,
        /// which makes ItemId null.
        /// </summary>
        public void RemoveOneAt(int index)
        {
            var stack = (IGameItemStackInternal)Stacks[index];
            if (stack.Count < 1)
            {
                throw new System.ArgumentOutOfRangeException("index");
            }
            var itemId = stack.ItemId;
            stack.RemoveOne();
            OnItemRemoved(itemId, 1);
            OnStorageChange();
        }

        /// <summary>
        /// Places up to count units and returns how many were placed, which can be fewer when room
        /// runs out. An unknown id throws. The first pass runs only for stackable items and tops up
        /// slots that already hold this item. The second pass also takes empty slots. Example with
        /// StackSize 20: slot 0 holds 15 and slot 1 is empty, so adding 10 puts 5 in each slot and
        /// returns 10.
        /// </summary>
        public int Add(string item, int count, int collectedCount, float durabilityMult = 1f)
        {
            var gameItem = Definitions.TryGetClone<GameItem>(item);
            if (gameItem == null)
            {
                throw new ArgumentException("item " + item);
            }
            var cachedCollectedWorking = collectedCount;
            var durabilable = gameItem as IDurabityble;
            var leftCount = count;
            if (gameItem.StackSize > 1)
            {
                for (int i = 0; i < Stacks.Count; i++)
                {
                    var cachedStack = Stacks[i];
                    if (cachedStack.ItemId == item && !cachedStack.IsFilled())
                    {
                        // New durability is the base durability times durabilityMult, truncated by
                        // the int cast. For example, 100 times 0.5 gives 50, and non-durable items
                        // get 0.
                        if (cachedStack.IsEmpty())
                        {
                            ((IGameItemStackInternal)cachedStack).Clear();
                            ((IGameItemStackInternal)cachedStack).ItemId = item;
                            ((IGameItemStackInternal)cachedStack).Item = gameItem;
                            ((IGameItemStackInternal)cachedStack).Durability = (int)((durabilable?.GetDurability() ?? 0) * durabilityMult);
                        }
                        // Push fails once the stack is full, which ends this slot and moves the
                        // search on to the next one.
                        while (leftCount > 0)
                        {
                            // The collected budget goes down on every item placed, so only the
                            // first collectedCount items are marked.
                            if (((IGameItemStackInternal)cachedStack).Push(cachedCollectedWorking > 0))
                            {
                                cachedCollectedWorking--;
                                leftCount -= 1;
                            }
                            else
                            {
                                break;
                            }
                        }
                        if (leftCount == 0)
                        {
                            break;
                        }
                    }
                }
            }

            // This pass is the only route for items with StackSize 1, because the first pass is
            // skipped for them.
            if (leftCount > 0)
            {
                for (int i = 0; i < Stacks.Count; i++)
                {
                    var cachedStack = Stacks[i];
                    if (cachedStack.IsEmpty() || (cachedStack.ItemId == item && !cachedStack.IsFilled()))
                    {
                        if (cachedStack.IsEmpty())
                        {
                            ((IGameItemStackInternal)cachedStack).Clear();
                            ((IGameItemStackInternal)cachedStack).ItemId = item;
                            ((IGameItemStackInternal)cachedStack).Item = gameItem;
                            ((IGameItemStackInternal)cachedStack).Durability = (int)((durabilable?.GetDurability() ?? 0) * durabilityMult);
                        }
                        while (leftCount > 0)
                        {
                            if (((IGameItemStackInternal)cachedStack).Push(cachedCollectedWorking > 0))
                            {
                                cachedCollectedWorking--;
                                leftCount -= 1;
                            }
                            else
                            {
                                break;
                            }
                        }
                        if (leftCount == 0)
                        {
                            break;
                        }
                    }
                }
            }
            // Events fire only when something was placed, and they report the placed amount. For
            // example, asking for 10 and placing 7 reports 7.
            if (leftCount != count)
            {
                OnItemAdd(item, count - leftCount);
                OnStorageChange();
            }
            return count - leftCount;
        }

        public void AddListener(Action action)
        {
            OnStorageChange += action;
        }

        public void RemoveListener(Action action)
        {
            OnStorageChange -= action;
        }

        public void InvokeChange()
        {
            OnStorageChange();
        }

        public int GetFreeStacksCount()
        {
            int result = 0;
            for (int i = 0; i < Stacks.Count; i++)
            {
                var item = Stacks[i];
                if (item.IsEmpty())
                    result++;
            }
            return result;
        }

        public int GetMaxCapacity()
        {
            return MaxCapacity;
        }

        public int GetFreeStackIndex()
        {
            for (int i = 0; i < Stacks.Count; i++)
            {
                var item = Stacks[i];
                if (item.IsEmpty())
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Throws before any change when fewer than count units are held. This method raises only
        /// OnStorageChange, never OnItemRemoved.
        /// </summary>
        public void Remove(string id, int count)
        {
            var realCount = Count(id);
            if (realCount < count)
            {
                throw new ArgumentOutOfRangeException("id");
            }
            var item = Definitions.Get<GameItem>(id) as IDurabityble;
            var isDurabileItem = item != null && realCount > 1;
            if (isDurabileItem)
            {
                // Each unit comes from the matching stack with the lowest Durability. The strict
                // comparison keeps the first slot on ties.
                for (var i = 0; i < count; i++)
                {
                    var minDurab = int.MaxValue;
                    var minIndex = -1;
                    for (int j = 0; j < Stacks.Count; j++)
                    {
                        var stack = Stacks[j];
                        if (stack.IsEmpty())
                        {
                            continue;
                        }
                        if (stack.ItemId != id)
                        {
                            continue;
                        }
                        if (stack.Durability >= minDurab)
                        {
                            continue;
                        }
                        minDurab = stack.Durability;
                        minIndex = j;
                    }
                    if (minIndex > -1)
                    {
                        ((IGameItemStackInternal)Stacks[minIndex]).RemoveOne();
                        if (((IGameItemStackInternal)Stacks[minIndex]).Count == 0)
                        {
                            ((IGameItemStackInternal)Stacks[minIndex]).Clear();
                        }
                    }
                }
            }
            else
            {
                // Each unit comes from the smallest matching stack, and minCount starts above any
                // byte count. Example: with stacks of 3 and 5, removing 4 empties the 3-stack,
                // then leaves the other at 4.
                for (var i = 0; i < count; i++)
                {
                    var minIndex = -1;
                    var minCount = 256;
                    for (int j = 0; j < Stacks.Count; j++)
                    {
                        var stack = Stacks[j];
                        if (stack.IsEmpty())
                        {
                            continue;
                        }
                        if (stack.ItemId == id)
                        {
                            if (stack.Count < minCount)
                            {
                                minIndex = j;
                                minCount = stack.Count;
                            }
                        }
                    }
                    var minStack = Stacks[minIndex];
                    ((IGameItemStackInternal)minStack).RemoveOne();
                    if (((IGameItemStackInternal)minStack).Count == 0)
                    {
                        ((IGameItemStackInternal)minStack).Clear();
                    }
                }
            }
            OnStorageChange();
        }

        /// <summary>
        /// Moves half the count, rounded down, into the first empty slot other than index. It
        /// throws when no slot is free or fewer than two units are held. Example: 7 units with 5
        /// collected moves 3 units with 3 collected and leaves 4 units with 2 collected.
        /// </summary>
        public void Separate(int index)
        {
            if (GetFreeStacksCount() == 0)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            var stack = GetAt(index);
            if (stack.Count < 2)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            var halfCount = stack.Count / 2;
            var halfCollectedCount = stack.CollectedCount > halfCount ? halfCount : stack.CollectedCount;
            for (int i = 0; i < Stacks.Count; i++)
            {
                if (i == index)
                {
                    continue;
                }
                var freeStack = Stacks[i];
                if (freeStack.IsEmpty())
                {
                    ((IGameItemStackInternal)freeStack).ItemId = stack.ItemId;
                    ((IGameItemStackInternal)freeStack).Item = stack.Item;
                    ((IGameItemStackInternal)freeStack).Durability = stack.Durability;
                    ((IGameItemStackInternal)freeStack).Add((byte)halfCount, (byte)halfCollectedCount);
                    ((IGameItemStackInternal)stack).RemoveCount((byte)halfCount);
                    break;
                }
            }
            OnStorageChange();
        }

        public int Count(string id)
        {
            int result = 0;
            for (int i = 0; i < Stacks.Count; i++)
            {
                var item = Stacks[i];
                if (item.IsEmpty())
                    continue;
                if (item.ItemId == id)
                    result += item.Count;
            }
            return result;
        }

        /// <summary>
        /// Adds a full StackSize for each empty slot plus the remaining room in each slot of id.
        /// With StackSize 20, two empty slots and one slot holding 15 give 45.
        /// </summary>
        public int FreeCountFor(string id)
        {
            var checking = Definitions.Get<GameItem>(id);
            int result = 0;
            for (int i = 0; i < Stacks.Count; i++)
            {
                var item = Stacks[i];
                if (item.IsEmpty())
                {
                    result += checking.StackSize;
                }
                else if (item.ItemId == id)
                {
                    result += checking.StackSize - item.Count;
                }
            }

            return result;
        }
    }
}

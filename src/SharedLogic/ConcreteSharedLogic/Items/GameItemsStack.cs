/*
 * Represents one inventory slot as an item id hash, a count, a durability and a collected count.
 * Mutating members are explicit IGameItemStackInternal implementations, so callers must cast to
 * that interface to change a stack. Durability keeps a byte shadow copy, which every write checks
 * and deserialization rebuilds.
 */
using ConcreteSharedLogic.src.Items;
using JM.LinqFaster;
using MessagePack;
using SharedLogic.Extensions;
using System;
using static ConcreteSharedLogic.src.Items.Definitions;

namespace SharedLogic.ConcreteSharedLogic.Items
{
    [MessagePackObject]
    public class GameItemsStack : IGameItemStackInternal, IMessagePackSerializationCallbackReceiver
    {

        /// <summary>
        /// The serialized form of the item id, where 0 means no item. ItemId maps it back through
        /// Definitions.ItemsHashMap, so the hash must exist in that map.
        /// </summary>
        [Key(0)]
        public int ItemHash;
        [Key(1)]
        public SafeByte SafeCount = new SafeByte();
        [IgnoreMember]
        string IGameItemStackInternal.ItemId
        {
            get => ItemId;
            set => ItemId = value;
        }
        [IgnoreMember]
        internal string ItemId
        {
            get
            {
                if (ItemHash == 0)
                {
                    return null;
                }
                return ItemsHashMap[ItemHash];
            }
            private set
            {
                // A null id stores 0, which ItemId reads back as null.
                ItemHash = value?.ComputeHash() ?? 0;
            }
        }
        [IgnoreMember]
        byte IGameItemStackInternal.Count
        {
            get { return Count; }
            set { Count = value; }
        }
        [IgnoreMember]
        public byte Count
        {
            get { return SafeCount.Value; }
            private set { SafeCount.Value = value; }
        }
        [IgnoreMember]
        private SafeByte _safeDurability = new SafeByte();
        [Key(2)]
        public int DurabilityValue;
        [IgnoreMember]
        int IGameItemStackInternal.Durability
        {
            get { return Durability; }
            set { Durability = value; }
        }
        [IgnoreMember]
        public int Durability
        {
            get { return DurabilityValue; }
            // A mismatch between the shadow copy and the stored value is reported to
            // CryptoData.OnCheatDetect before the write goes ahead. Values are clamped to fit a
            // byte: 300 stores 255 and -5 stores 0.
            set
            {
                if (_safeDurability.Value != DurabilityValue)
                {
                    CryptoData.OnCheatDetect();
                }
                if (value > 255)
                {
                    value = 255;
                }
                else if (value < 0)
                {
                    value = 0;
                }
                _safeDurability.Value = (byte)value;
                DurabilityValue = value;
            }
        }
        [Key(3)]
        public byte CollectedCount { get; set; }
        [IgnoreMember]
        byte IGameItemStackInternal.CollectedCount
        {
            get { return CollectedCount; }
            set { CollectedCount = value; }
        }
        [IgnoreMember]
        GameItem IGameItemStackInternal.Item
        {
            get { return Item; }
            set { Item = value; }
        }
        [IgnoreMember]
        private GameItem _item;
        [IgnoreMember]
        public GameItem Item
        {
            // Resolved lazily from Definitions and cached. Clear resets it so that the next read
            // resolves again.
            get => _item ?? (_item = Definitions.Get<GameItem>(ItemId));
            private set => _item = value;
        }

        /// <summary>
        /// A durable item only accepts a start size of 0 or 1 and takes the item's base durability.
        /// </summary>
        public static GameItemsStack Create(GameItem item, byte startSize)
        {
            var stack = new GameItemsStack();
            stack.ItemId = item.Id;
            stack.Count = startSize;
            stack.Item = item;
            if (item is IDurabityble durabile)
            {
                if (startSize > 1)
                {
                    throw new Exception("durability stack must be 1");
                }
                stack.Durability = durabile.GetDurability();
            }
            return stack;
        }
        public bool IsEmpty()
        {
            return string.IsNullOrEmpty(ItemId) || Count <= 0;
        }

        public bool IsFilled()
        {
            return Count >= Item.StackSize;
        }

        void IGameItemStackInternal.Add(byte count, byte collectedCount)
        {
            var cachedStartCount = Count;
            // Pushes one unit at a time until count units are added or the stack fills, marking
            // the first collectedCount units as collected. With StackSize 10 and 7 held, adding 5
            // pushes only 3.
            while (Count - cachedStartCount != count)
            {
                if (!((IGameItemStackInternal)this).Push(collectedCount > 0 && collectedCount-- > 0))
                {
                    break;
                }
            }
        }

        bool IGameItemStackInternal.Push(bool collected)
        {
            if (!IsFilled())
            {
                Count++;
                if (collected)
                {
                    CollectedCount++;
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Each removed unit also drops one collected mark while any remain. At zero the stack
        /// clears itself.
        /// </summary>
        void IGameItemStackInternal.RemoveOne()
        {
            Count -= 1;
            if (CollectedCount > 0)
            {
                CollectedCount--;
            }
            if (Count <= 0)
            {
                ((IGameItemStackInternal)this).Clear();
            }
        }

        void IGameItemStackInternal.Clear()
        {
            ItemId = null;
            Item = null;
            Durability = 0;
            Count = 0;
            CollectedCount = 0;
        }

        /// <summary>
        /// Throws before removing anything if fewer than count units are held.
        /// </summary>
        void IGameItemStackInternal.RemoveCount(byte count)
        {
            if (Count < count)
            {
                throw new ArgumentOutOfRangeException("count");
            }
            while (count-- > 0)
            {
                ((IGameItemStackInternal)this).RemoveOne();
            }
        }

        public void OnBeforeSerialize()
        {
        }

        /// <summary>
        /// Clamps the loaded durability and rebuilds the shadow copy from it, so the next
        /// Durability write sees no mismatch.
        /// </summary>
        public void OnAfterDeserialize()
        {
            _safeDurability = new SafeByte();
            if (DurabilityValue >= 255)
            {
                DurabilityValue = 255;
            }
            else if (DurabilityValue < 0)
            {
                DurabilityValue = 0;
            }
            _safeDurability.Value = (byte)DurabilityValue;
        }
    }
}

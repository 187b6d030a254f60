/*
 * GetDrop makes three weighted rolls per slot over the definition tables: one root row for the
 * drop id, then one tier row for each tier id in that root's slots, then one block row from that
 * tier's block. The chosen block row gives the item id and count, plus a random durability
 * multiplier. Block rows with an empty id stand for an empty slot and add nothing.
 * GetAllPossibleDrop walks the same tables without rolling. The module keeps no state; its only
 * field is the random generator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.Core;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    public class DropItem
    {
        public string ID;
        public int Count;
        /// <summary>
        /// Drawn evenly from the block row's range, from its minimum up to, but not including, its
        /// maximum.
        /// </summary>
        public float DurabilityMult;
    }

    public class Drop
    {
        public List<DropItem> Items = new List<DropItem>();
    }

    /// <summary>
    /// Rolls drops from the drop tables: a weighted root row for the drop id names one tier per
    /// slot, a weighted tier row names a block, and a weighted block row is the item that drops.
    /// </summary>
    public class DropModule : ModuleBase<EmptyState>
    {
        /// <summary>
        /// One generator for the module's lifetime, so rolls made in quick succession don't share a
        /// time-based seed.
        /// </summary>
        private readonly Random _random = new Random();

        public DropModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        public Drop GetDrop(string dropId)
        {
            var drop = new Drop();
            var root = Roll(Definitions.GetAll<RootDiceDef>().Where(r => r.DropId == dropId), r => r.Weight);
            if (root == null)
            {
                // No root rows for this id, or all with zero weight, gives an empty drop.
                return drop;
            }
            foreach (var tierId in root.Slots)
            {
                var tier = Roll(Definitions.GetAll<TierDiceDef>().Where(t => t.TierId == tierId), t => t.Weight);
                var block = tier == null ? null : Roll(BlockRows(tier.BlockId), b => b.Weight);
                // A tier with no rows, a block with no rows, or a row with an empty id leaves this
                // slot empty.
                if (block == null || string.IsNullOrEmpty(block.Id))
                {
                    continue;
                }
                // Example: multiplier range 0.5 to 1.0 with NextDouble 0.4 gives 0.5 + 0.4 × 0.5 =
                // 0.7.
                drop.Items.Add(new DropItem
                {
                    ID = block.Id,
                    Count = block.Count,
                    DurabilityMult = block.DurabilityMinMult +
                                     (float) _random.NextDouble() * (block.DurabilityMaxMult - block.DurabilityMinMult)
                });
            }
            return drop;
        }

        /// <summary>
        /// Every item row that the drop can give, whatever the rolls.
        /// </summary>
        public IEnumerable<BlockDiceDef> GetAllPossibleDrop(string dropId)
        {
            return Definitions.GetAll<RootDiceDef>().Where(r => r.DropId == dropId)
                .SelectMany(r => r.Slots)
                .SelectMany(tierId => Definitions.GetAll<TierDiceDef>().Where(t => t.TierId == tierId))
                .SelectMany(t => BlockRows(t.BlockId))
                .Where(b => !string.IsNullOrEmpty(b.Id));
        }

        /// <summary>
        /// The item of the drop's heaviest item row.
        /// </summary>
        public string GetMostPossibleItemIdInDrop(string dropId)
        {
            // First throws when the drop has no possible item rows; on equal weights the row found
            // first wins, since the ordering is stable.
            return GetAllPossibleDrop(dropId).OrderByDescending(b => b.Weight).First().Id;
        }

        private static IEnumerable<BlockDiceDef> BlockRows(string blockId)
        {
            return Definitions.GetAll<BlockDiceDef>().Where(b => b.BlockId == blockId);
        }

        /// <summary>
        /// Picks a row with chance in proportion to its weight. Example: weights 1 and 3 sum to 4;
        /// a roll of 2.2 becomes 1.2 after the first row and -1.8 after the second, so the second
        /// row is chosen. A zero-weight row never brings the roll below zero, so it is never
        /// chosen.
        /// </summary>
        private T Roll<T>(IEnumerable<T> rows, Func<T, float> weight) where T : class
        {
            var list = rows.ToList();
            var roll = (float) _random.NextDouble() * list.Sum(weight);
            foreach (var row in list)
            {
                roll -= weight(row);
                if (roll < 0)
                {
                    return row;
                }
            }
            // Covers float rounding that leaves the roll at or above zero after every row; returns
            // null for no rows or no positive weight.
            return list.LastOrDefault(r => weight(r) > 0);
        }

        protected override void MakeDefaultStateProtected()
        {
            State = new EmptyState();
        }
    }
}

/*
 * Stations are kept in State.Fabriques by id, each tied to a three-stack storage in
 * StoragesModule; commands change them and push FabriquesModuleChangeEvent. UpdateState is the
 * clock. For every normal station it replays the time since LastCheckedTime through Process, which
 * loops: start a recipe with TryStartRecipe, finish a factory recipe at its EndTimeStamp, or burn
 * an oven's fuel in chunks taken by TryTakeFuel, until time reaches now or work stops. Finish then
 * puts the product in the product stack and records a statistic. Broken stations are skipped but
 * their LastCheckedTime still moves, so time spent broken is never replayed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.Core;
using SharedLogic.SharedLogic.src.Core;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    public enum FabriqueState
    {
        Normal,
        Broken
    }

    public struct FabriquesModuleChangeEvent
    {
    }

    /// <summary>
    /// The crafting stations. Each has a storage of three stacks: the ingredients, the fuel and the
    /// product. A station starts the first recipe of its factory that the ingredients fill and the
    /// product stack has room for; a factory finishes it when its time is up, an oven only while
    /// fuel burns, taking the next fuel when one burns out.
    /// </summary>
    public class FabriquesModule : ModuleBase<FabriquesState>
    {
        /// <summary>
        /// Stack indices in the station's storage, which RegisterFabrique creates with exactly
        /// three stacks.
        /// </summary>
        public const int IngredientsStack = 0;
        public const int FuelStack = 1;
        public const int ProductStack = 2;

        public FabriquesModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        public ConcreteFabriqueState GetConcreteFabriqueinfo(int fabriqueId)
        {
            // An unknown id throws from the dictionary indexer.
            return State.Fabriques[fabriqueId];
        }

        /// <summary>
        /// Milliseconds left of the recipe in progress: for an oven, of burning time.
        /// </summary>
        public long GetMsToEnd(ConcreteFabriqueState fabrique)
        {
            if (string.IsNullOrEmpty(fabrique.CurrentReciepeInProgress))
            {
                return 0;
            }
            if (fabrique.FurnitureItem.Type == FurnitureType.oven)
            {
                // Only UpdateState lowers an oven's MsToEnd, so this reads as of the last update
                // and counts burning time only, not time spent waiting for fuel.
                return fabrique.MsToEnd;
            }
            // Clamped to zero when the end has passed but no update has yet finished the recipe.
            return Math.Max(0, fabrique.EndTimeStamp - SharedTime.GetTimestamp(true));
        }

        /// <summary>
        /// A coin for every started minute left.
        /// </summary>
        public int GetSpeedUpPrice(int fabriqueId)
        {
            var msToEnd = GetMsToEnd(State.Fabriques[fabriqueId]);
            // Rounds up by whole minutes. Example: 61000 ms gives (61000 + 59999) / 60000 = 2
            // coins. Zero ms, including an idle station, still costs 1.
            return (int) Math.Max(1, (msToEnd + 59999) / 60000);
        }

        [SharedLogicCommand]
        internal int RegisterFabrique(string factoryId, bool isBroken)
        {
            // One above the largest id, starting from 1, so an existing key is never reused and 0
            // is never given.
            var id = State.Fabriques.Count == 0 ? 1 : State.Fabriques.Keys.Max() + 1;
            // LastCheckedTime is set to now, so the first update replays no earlier time.
            State.Fabriques.Add(id, new ConcreteFabriqueState
            {
                FactoryId = factoryId,
                InventoryId = SharedLogic.Get<StoragesModule>().RegisterStorage(3),
                LastCheckedTime = SharedTime.GetTimestamp(true),
                StateOfFabrique = isBroken ? FabriqueState.Broken : FabriqueState.Normal
            });
            if (isBroken)
            {
                // A broken station is also recorded in BrokenFabriquesModule, which supplies its
                // repair trade.
                SharedLogic.Get<BrokenFabriquesModule>().RegisterBrokenFabrique(id, factoryId);
            }
            OnChanged();
            return id;
        }

        [SharedLogicCommand]
        internal void SetFabriqueToNormal(int fabriqueId)
        {
            State.Fabriques[fabriqueId].StateOfFabrique = FabriqueState.Normal;
            // Restarting the clock now means the station's first run after repair starts from the
            // present.
            State.Fabriques[fabriqueId].LastCheckedTime = SharedTime.GetTimestamp(true);
            OnChanged();
        }

        /// <summary>
        /// Pays the coins and finishes the recipe in progress at once; returns the price, or -1
        /// when nothing is in progress or the coins are short.
        /// </summary>
        [SharedLogicCommand]
        internal int SpeedUpCurReciepe(int fabriqueId)
        {
            var fabrique = State.Fabriques[fabriqueId];
            // The price is taken from the time still left, before Finish clears it.
            var price = GetSpeedUpPrice(fabriqueId);
            // The short-circuit means no coins are spent when nothing is in progress.
            if (string.IsNullOrEmpty(fabrique.CurrentReciepeInProgress) ||
                !SharedLogic.Get<MoneyModule>().SpendMoney((uint) price))
            {
                return -1;
            }
            Finish(fabrique);
            // Running the update right after Finish lets the station start its next recipe at once
            // and brings the other stations up to date.
            UpdateState();
            OnChanged();
            return price;
        }

        [SharedLogicCommand]
        internal void UpdateState()
        {
            // One shared instant, so every station is replayed to the same time.
            var now = SharedTime.GetTimestamp(true);
            var changed = false;
            foreach (var fabrique in State.Fabriques.Values)
            {
                if (fabrique.StateOfFabrique == FabriqueState.Normal)
                {
                    changed |= Process(fabrique, now);
                }
                // Moved for broken stations too, which is what keeps broken time from being
                // replayed later.
                fabrique.LastCheckedTime = now;
            }
            if (changed)
            {
                OnChanged();
            }
        }

        /// <summary>
        /// Runs the station from its last check to now, so what happened while nobody looked
        /// happens at the time it would have.
        /// </summary>
        private bool Process(ConcreteFabriqueState fabrique, long now)
        {
            var changed = false;
            // A station that was idle or out of fuel at its last check starts again only now.
            var time = string.IsNullOrEmpty(fabrique.CurrentReciepeInProgress) || fabrique.IsProgressStoped
                ? now
                : fabrique.LastCheckedTime;
            // Fuel end is an absolute time, so a fuel item burns out on schedule even while no
            // recipe runs.
            var isOven = fabrique.FurnitureItem.Type == FurnitureType.oven;
            while (true)
            {
                if (string.IsNullOrEmpty(fabrique.CurrentReciepeInProgress))
                {
                    if (!TryStartRecipe(fabrique, time))
                    {
                        return changed;
                    }
                    changed = true;
                }
                // Example for a factory: a recipe ends at S + 60 s and now is S + 150 s. It
                // finishes at S + 60 s, the next starts then and ends at S + 120 s and finishes
                // too, and a third ending at S + 180 s stops the loop.
                if (!isOven)
                {
                    if (fabrique.EndTimeStamp > now)
                    {
                        return changed;
                    }
                    time = fabrique.EndTimeStamp;
                }
                else
                {
                    // Fuel that ran out by this point is replaced from the fuel stack, starting at
                    // this same time; with no usable fuel the oven stops.
                    if (fabrique.EndFuelTime <= time && !TryTakeFuel(fabrique, time))
                    {
                        // Changed only on the switch into the stopped state, so repeated updates
                        // of an oven with no fuel push no new events.
                        changed |= !fabrique.IsProgressStoped;
                        fabrique.IsProgressStoped = true;
                        return changed;
                    }
                    fabrique.IsProgressStoped = false;
                    // Burns up to whichever comes first: fuel end, now, or the recipe's remaining
                    // time. Example: time 0, fuel end 30000, now 100000, 50000 ms left gives
                    // 30000, leaving 20000 ms; the loop then takes fresh fuel at 30000.
                    var burnt = Math.Min(Math.Min(fabrique.EndFuelTime, now) - time, fabrique.MsToEnd);
                    fabrique.MsToEnd -= burnt;
                    time += burnt;
                    if (fabrique.MsToEnd > 0)
                    {
                        // Reaching now with burning time still left means the recipe goes on at
                        // the next update.
                        if (time >= now)
                        {
                            return changed;
                        }
                        continue;
                    }
                }
                // For an oven any fuel left over carries on to the next recipe in the loop.
                Finish(fabrique);
                changed = true;
            }
        }

        private bool TryStartRecipe(ConcreteFabriqueState fabrique, long time)
        {
            var storages = SharedLogic.Get<StoragesModule>();
            var ingredients = storages.GetAt(fabrique.InventoryId, IngredientsStack);
            var product = storages.GetAt(fabrique.InventoryId, ProductStack);
            // The first recipe in definition order wins. All its requirement keys must be the
            // single item in the ingredient stack with enough count, and the product stack must be
            // empty or hold the same product with room for the recipe's count.
            var recipe = Definitions.GetAll<FabriqueReciepes>().FirstOrDefault(r => r.FactoryID == fabrique.FactoryId
                && !ingredients.IsEmpty()
                && r.Requirements.All(req => req.Key == ingredients.ItemId && ingredients.Count >= req.Value)
                && (product.IsEmpty() || product.ItemId == r.ProductId && product.Count + r.Count <= product.Item.StackSize));
            if (recipe == null)
            {
                return false;
            }
            // Removes one item per unit across all requirement counts, so a requirement of 3 takes
            // three items.
            for (var i = 0; i < recipe.Requirements.Values.Sum(); i++)
            {
                storages.RemoveOneAt(fabrique.InventoryId, IngredientsStack);
            }
            fabrique.CurrentReciepeInProgress = recipe.RecipeId;
            fabrique.StartTimeStamp = time;
            // Both clocks are set: factories read EndTimeStamp and ovens count MsToEnd down.
            fabrique.EndTimeStamp = time + recipe.CraftTimeInSeconds * 1000L;
            fabrique.MsToEnd = recipe.CraftTimeInSeconds * 1000L;
            return true;
        }

        private bool TryTakeFuel(ConcreteFabriqueState fabrique, long time)
        {
            var storages = SharedLogic.Get<StoragesModule>();
            var fuel = storages.GetAt(fabrique.InventoryId, FuelStack);
            // Only a resource with a positive base fuel time can be burnt; anything else in the
            // fuel stack is left in place.
            if (fuel.IsEmpty() || !(fuel.Item is ResourceGameItem resource) || resource.BaseFuelTime <= 0)
            {
                return false;
            }
            fabrique.CurrentFuel = resource.Id;
            storages.RemoveOneAt(fabrique.InventoryId, FuelStack);
            fabrique.StartFuelTime = time;
            // Example: a base fuel time of 10 s with BurningSpeed 1.5 gives 10 × 1000 × 1.5 =
            // 15000 ms; a larger BurningSpeed makes fuel last longer.
            fabrique.EndFuelTime = time + (long) (resource.BaseFuelTime * 1000 * fabrique.FurnitureItem.BurningSpeed);
            return true;
        }

        private void Finish(ConcreteFabriqueState fabrique)
        {
            var recipe = Definitions.Get<FabriqueReciepes>(r => r.RecipeId == fabrique.CurrentReciepeInProgress);
            var storages = SharedLogic.Get<StoragesModule>();
            // A product without durability is stored with 0.
            var durability = Definitions.Get<GameItem>(recipe.ProductId) is IDurabityble durable ? durable.GetDurability() : 0;
            storages.SetAt(fabrique.InventoryId, ProductStack, recipe.ProductId, (byte) recipe.Count, durability);
            fabrique.CurrentReciepeInProgress = null;
            fabrique.MsToEnd = 0;
            // Ovens record the finish as smelting and other stations record it as crafting, with
            // the product and its count.
            SharedLogic.Get<StatisticModule>().StoreStatitic(
                fabrique.FurnitureItem.Type == FurnitureType.oven ? ActionType.Smelt : ActionType.Craft, recipe.ProductId, recipe.Count);
        }

        private void OnChanged()
        {
            SharedLogic.EventManager.PushEvent(new FabriquesModuleChangeEvent());
        }

        protected override void MakeDefaultStateProtected()
        {
            // Begins with no stations, so the first one registered gets id 1.
            State = new FabriquesState {Fabriques = new Dictionary<int, ConcreteFabriqueState>()};
        }
    }
}

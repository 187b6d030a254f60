/*
 * Tracks the player's hunger, thirst, health and name in a MessagePack-serialized state. Hunger
 * and thirst commands clamp at zero and raise starvation or dehydration events. Consumables, taken
 * from a storage slot or from fast usage, add all three stats with a cap of 100 and may return an
 * empty flask. Damage is first reduced by the equipment module, then subtracted from health, with
 * a floor of 20 until the tutorial is completed. Health reaching zero resets every stat to its
 * default and raises a die event. AfterSetState must run before ProceedDamage, because it caches
 * the equipment module that the damage path uses.
 */
using System;
using MessagePack;
using SharedLogic;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.Core;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;

namespace ConcreteSharedLogic.Modules
{
    /// <summary>
    /// Key numbers fix each field's position in the MessagePack data, so renumbering them changes
    /// how saved states are read.
    /// </summary>
    [MessagePackObject]
    public class PlayerStats
    {
        [Key(0)] public SafeFloat Hunger;

        [Key(1)] public SafeFloat Thirst;

        [Key(2)] public SafeFloat Health;

        [Key(3)] public string Name;
    }

    public class PlayerStatsModule : ModuleBase<PlayerStats>
    {
        private EquipmentModule _equipmentModule;
        private Random _r = new Random();

        public PlayerStatsModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        [SharedLogicCommand]
        internal void AddHunger(float value)
        {
            // A negative value can take hunger below zero, so it is clamped back to 0. Example:
            // hunger 5 and AddHunger(-8) gives -3, then 0, and the starved event is pushed.
            State.Hunger.Value += value;
            // The check is "<= 0", so any call that leaves hunger at zero pushes the event again,
            // including AddHunger(0) while already starved.
            if (State.Hunger.Value <= 0)
            {
                State.Hunger.Value = 0;
                SharedLogic.EventManager.PushEvent(new PlayerStatsStarvedEvent());
            }
        }

        [SharedLogicCommand]
        internal void AddThirst(float value)
        {
            // Same clamp as hunger. Thirst 2 and AddThirst(-5) gives 0, and the dehydrated event
            // is pushed.
            State.Thirst.Value += value;
            if (State.Thirst.Value <= 0)
            {
                State.Thirst.Value = 0;
                SharedLogic.EventManager.PushEvent(new PlayerStatsDehydratedEvent());
            }
        }

        [SharedLogicCommand]
        internal void ChangeName(string name)
        {
            State.Name = name;
            SharedLogic.EventManager.PushEvent(new PlayerStatsNameChangedEvent());
        }

        /// <summary>
        /// Order: optional Get statistic, remove one item from the slot, apply the item's effects,
        /// then return a flask to the same storage.
        /// </summary>
        internal void UseConsumables(int inventorySource, int slotIndex)
        {
            var storage = SharedLogic.Get<StoragesModule>();
            var item = storage.GetAt(inventorySource, slotIndex);
            // The id is read before RemoveOneAt, so the effect and flask lookups still have it
            // after the slot changes.
            var itemId = item.ItemId;
            // Statistics record a gain when a consumable is taken from a storage other than the
            // player inventory or the equipment and none of it had been collected.
            if (inventorySource != PlayerInventoryModule.PlayerInventoryId
                && inventorySource != EquipmentModule.EquipModuleStorageIndex
                && item.CollectedCount == 0)
            {
                SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Get, item.ItemId, 1);
            }
            // Only one unit is removed, whatever the stack size.
            storage.RemoveOneAt(inventorySource, slotIndex);
            UseConsumables(itemId);
            
            CheckBottle(itemId, inventorySource);

        }

        public string GetName()
        {
            return State.Name;
        }

        public bool IsDehydrated()
        {
            // An exact compare is enough because AddThirst writes exactly 0 whenever thirst falls
            // to or below zero.
            return State.Thirst.Value == 0.0f;
        }

        public bool IsStarved()
        {
            return State.Hunger.Value == 0.0f;
        }

        /// <summary>
        /// Using "food_water" adds one "res_empty_flask" to the given storage id.
        /// </summary>
        private void CheckBottle(string id, int inventorySource)
        {
            if (id == "food_water")
            {
                SharedLogic.Get<StoragesModule>().Add(inventorySource, "res_empty_flask", 1);
            }
        }

        internal void UseConsumableFromFastUsage(string id)
        {
            // No slot is emptied and no Get statistic is recorded here, unlike the slot-based
            // overload.
            UseConsumables(id);
            // Items used from fast usage return the flask to the player inventory.
            CheckBottle(id, PlayerInventoryModule.PlayerInventoryId);
        }
        
        /// <summary>
        /// Adds the definition's Health, Hunger and Thirst, capping each at 100 but not clamping at
        /// 0. Example: health 90 plus 25 gives 115, which becomes 100. The health event is pushed
        /// even when health is unchanged.
        /// </summary>
        private void UseConsumables(string item)
        {
            var consumables = Definitions.Get<Consumables>(item);

            State.Health.Value += consumables.Health;
            if (State.Health.Value > 100.0f)
            {
                State.Health.Value = 100.0f;
            }
            SharedLogic.EventManager.PushEvent(new PlayerStatsHealthChangedEvent());

            State.Hunger.Value += consumables.Hunger;
            if (State.Hunger.Value > 100.0f)
            {
                State.Hunger.Value = 100.0f;
            }

            State.Thirst.Value += consumables.Thirst;
            if (State.Thirst.Value > 100.0f)
            {
                State.Thirst.Value = 100.0f;
            }

            // Every use records one Use statistic for the item id.
            SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Use, item, 1);
        }

        [SharedLogicCommand]
        internal bool ProceedDamage(float dmg)
        {
            // _equipmentModule is only set in AfterSetState; before that it is null and this call
            // throws.
            var processedDamage = _equipmentModule.ProccedDamage(dmg);
            var newValue = State.Health.Value - processedDamage;
            // Until the tutorial is complete, health is set to at least 20, even if it was lower
            // before the hit. Example: health 30 and processed damage 25 gives 5, which becomes
            // 20.
            if (newValue < 20 && !SharedLogic.Get<TutorialModule>().IsTutorialCompleted())
            {
                newValue = 20;
            }
            State.Health.Value = newValue;
            SharedLogic.EventManager.PushEvent(new PlayerStatsHealthChangedEvent());
            // At zero, Reset rebuilds the whole state, including the name, before the die event.
            // Listeners therefore see the restored values, and true tells the caller the player
            // died.
            if (State.Health.Value <= 0)
            {
                State.Health.Value = 0;

                Reset();
                SharedLogic.EventManager.PushEvent(new PlayerStatsDieEvent());
                return true;
            }
            return false;
        }
        
        [SharedLogicCommand]
        internal bool ProceedCrystalDamage(float dmg)
        {
            // Crystal damage skips both the equipment reduction and the tutorial floor.
            State.Health.Value -= dmg;
            SharedLogic.EventManager.PushEvent(new PlayerStatsHealthChangedEvent());

            if (State.Health.Value <= 0)
            {
                State.Health.Value = 0;

                Reset();
                SharedLogic.EventManager.PushEvent(new PlayerStatsDieEvent());
                return true;
            }

            return false;
        }

        [SharedLogicCommand]
        internal void Reset()
        {
            MakeDefaultStateProtected();
        }


        public float GetHunger()
        {
            return State.Hunger.Value;
        }

        public float GetThirst()
        {
            return State.Thirst.Value;
        }

        public float GetHealth()
        {
            return State.Health.Value;
        }

        protected override void AfterSetState()
        {
            // A state loaded with health at or below zero is reset at once.
            if (State.Health.Value <= 0)
                Reset();
            _equipmentModule = SharedLogic.Get<EquipmentModule>();
        }

        protected override void MakeDefaultStateProtected()
        {
            // Reset goes through here, so it replaces the whole object rather than editing fields.
            // The name also returns to "User" and a health changed event is pushed.
            State = new PlayerStats
            {
                Hunger = new SafeFloat(),
                Thirst = new SafeFloat(),
                Health = new SafeFloat(),
            };
            State.Hunger.Value = 100;
            State.Thirst.Value = 100;
            State.Health.Value = 100;
            State.Name = "User";
            SharedLogic.EventManager.PushEvent(new PlayerStatsHealthChangedEvent());
        }
    }
}

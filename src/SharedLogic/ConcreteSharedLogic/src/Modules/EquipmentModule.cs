/*
 * Manages the player's equipped items, one storage slot per EquipType value, and derives movement
 * and combat stats from them. Equip commands move items between another storage and this one
 * through StoragesModule swaps, with the slot index taken from the EquipType. RecalcStats then
 * refreshes the cached speed, armor, attack and attack-speed fields, and an event announces the
 * change. Damage, attacks and interactions wear down durability and remove broken items. The
 * explicit IStorage members forward to the underlying GameItemStorage while recording pickup
 * statistics.
 */
namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ConcreteSharedLogic.src.Items;
    using global::ConcreteSharedLogic.src.Items;
    using global::ConcreteSharedLogic.src.Modules;
    using global::SharedLogic.ConcreteSharedLogic.Items;
    using global::SharedLogic.Core;
    using global::SharedLogic.SharedLogic.src.Core;
    using global::ConcreteSharedLogic.Modules;

    public class EquipmentModule : ModuleBase<EquipmentModuleState>, IStorage
    {
        /// <summary>
        /// Base movement speed. RecalcStats starts from it and GetPlayerSpeedStat subtracts it
        /// again, so only the armor bonus remains.
        /// </summary>
        public const int DefaultSpeed = 80;
        /// <summary>
        /// Definition id of the weapon used whenever the weapon slot is empty; DefaultWeapon looks
        /// it up.
        /// </summary>
        public const string EmptyWeapon = "weapon_hand";
        /// <summary>
        /// Index under which StoragesModule addresses this module's storage in every Swap call
        /// here.
        /// </summary>
        public const int EquipModuleStorageIndex = 1;

        /// <summary>
        /// Armor factor k in ProccedDamage. Damage is scaled by 1 - k·A / (1 + k·A), so the
        /// reduction grows with armor A but only approaches full reduction.
        /// </summary>
        public const float DamageReducer = 0.05f;
        /// <summary>
        /// Picks which armored slot loses durability in ProccedDamage.
        /// </summary>
        private readonly Random _rnd = new Random();
        private bool _cheatSpeed;
        /// <summary>
        /// Cached stats, written only by RecalcStats and read by the Stats getters. They are not
        /// part of the serialized state.
        /// </summary>
        private int _speed;
        private float _attack;
        private float _attackSpeed;
        private int _armor;

        public EquipmentModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        /// <summary>
        /// Builds a new array of all EquipType values on each access. Slot indexes are these enum
        /// values cast to byte.
        /// </summary>
        public EquipType[] EquipKeys => Enum.GetValues(typeof(EquipType)).Cast<EquipType>().ToArray();
        public static ToolsGameItem DefaultWeapon => Definitions.Get<ToolsGameItem>(EmptyWeapon);

        public EquipmentModuleState GetInfo() => State;

        /// <summary>
        /// Divides current durability by the definition's maximum. An empty weapon slot counts as
        /// fully intact (1).
        /// </summary>
        public float GetMainWeaponDurabilityNormalized()
        {
            var weaponStack = State.GetEquip(EquipType.weapon);
            return weaponStack.IsEmpty()
                ? 1f
                : (float) weaponStack.Durability / ((ToolsGameItem) weaponStack.Item).Durability;
        }

        /// <summary>
        /// Gives the speed bonus relative to the base. Armor adding 8 MoveSpeed gives (88 - 80) /
        /// 80 = 0.1.
        /// </summary>
        public float NormalizedSpeed()
        {
            return GetPlayerSpeedStat() / (float) DefaultSpeed;
        }

        [SharedLogicCommand]
        internal void EquipWeapon(int inventorySource, int slotIndex)
        {
            StoragesModule storages = SharedLogic.Get<StoragesModule>();
            GameItemsStack eq = storages.GetAt(inventorySource, slotIndex);
            // The id is read before the swap because afterwards the source slot holds whatever was
            // equipped before. Only a non-empty newly equipped item is recorded in statistics.
            string itmId = eq.IsEmpty() ? string.Empty : eq.ItemId;
            storages.Swap(inventorySource, EquipModuleStorageIndex, slotIndex, (byte) EquipType.weapon);
            RecalcStats();
            if (itmId != string.Empty)
                SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Equip, itmId, 1);
            SharedLogic.EventManager.PushEvent(new WeaponChangeEvent());
        }

        [SharedLogicCommand]
        internal void EquipArmor(int inventorySource, int slotIndex, EquipType type)
        {
            StoragesModule storages = SharedLogic.Get<StoragesModule>();

            GameItemsStack eq = storages.GetAt(inventorySource, slotIndex);
            string itmId = eq.IsEmpty() ? string.Empty : eq.ItemId;
            // Same flow as EquipWeapon, but into the slot given by type, and it ends with an
            // ArmorChangeEvent.
            storages.Swap(inventorySource, EquipModuleStorageIndex, slotIndex, (byte) type);
            RecalcStats();
            if (itmId != string.Empty)
                SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Equip, itmId, 1);
            SharedLogic.EventManager.PushEvent(new ArmorChangeEvent());
        }

        public void SetCheatingMovement()
        {
        }

        /// <summary>
        /// Rebuilds every cached stat from scratch. Speed and armor start from the base, and the
        /// MoveSpeed and Armor of each ArmorDef in any slot are added. Attack comes from the
        /// equipped weapon or the hand weapon. Attack speed is the reciprocal of Ats, so Ats 2
        /// gives 0.5.
        /// </summary>
        public void RecalcStats()
        {
            _speed = DefaultSpeed;
            _attack = 0;
            _attackSpeed = 0;
            _armor = 0;

            var keys = EquipKeys;
            foreach (EquipType key in keys)
            {
                GameItemsStack slot = State.GetEquip(key);
                if ( slot.IsEmpty() || !(slot.Item is ArmorDef))
                    continue;

                ArmorDef item = slot.Item as ArmorDef;
                _speed += item.MoveSpeed;
                _armor += item.Armor;
            }

            ToolsGameItem def = GetWeaponInfo();
            _attackSpeed = 1f / def.Ats;
            _attack = def.Damage;
        }

        /// <summary>
        /// Falls back to the hand weapon definition when the weapon slot is empty.
        /// </summary>
        public ToolsGameItem GetWeaponInfo() =>
            State.GetEquip(EquipType.weapon).IsEmpty()
                ? DefaultWeapon
                : State.GetEquip(EquipType.weapon).Item as ToolsGameItem;

        [SharedLogicCommand]
        internal void EquipBug(int inventorySource, int slotIndex)
        {
            // Slots past the pocket of the player inventory are rejected.
            if (slotIndex >= PlayerInventoryModule.PocketSize && inventorySource == PlayerInventoryModule.PlayerInventoryId)
                return;
            PlayerInventoryModule inventory = SharedLogic.Get<PlayerInventoryModule>();
            StoragesModule storages = SharedLogic.Get<StoragesModule>();

            GameItemsStack personalEq = storages.GetAt(inventorySource, slotIndex);
            // TryGet yields null when the source item has no bag definition, and then the size
            // check below is skipped.
            BagDef toEquipDef = Definitions.TryGet<BagDef>(personalEq.ItemId);
            //пытаемся снять
            if (!State.GetEquip(EquipType.bag).IsEmpty() && toEquipDef != null)
            {
                // With a bag already worn, changing to another bag needs every bag slot empty and
                // the new bag strictly larger. A bag of capacity 10 cannot be replaced by one of
                // 10 or less.
                if (inventory.GetBagElements().Any(c => !c.IsEmpty()) || (State.GetEquip(EquipType.bag).Item as BagDef).Capacity >= toEquipDef.Capacity)
                {
                    return;
                }
            }

            string itmId = personalEq.IsEmpty() ? string.Empty : personalEq.ItemId;
            storages.Swap(inventorySource, EquipModuleStorageIndex, slotIndex, (byte) EquipType.bag);
			if (itmId != string.Empty)
				SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Equip, itmId, 1);
            SharedLogic.EventManager.PushEvent(new BugChangeEvent());
        }

        [SharedLogicCommand]
        internal void DeleteSlotitem(EquipType type)
        {
            // A bag is removed only while every bag slot is empty; otherwise nothing happens and
            // no event is sent. Armor and weapon removals refresh stats, the fast slot does not,
            // and any other type throws.
            switch (type)
            {
                case EquipType.bag:
                    var container = SharedLogic.Get<PlayerInventoryModule>();
                    if (container.GetBagElements().All(c => c.IsEmpty()))
                    {
                        State.Equips.RemoveAt((byte) type, false);
                        SharedLogic.EventManager.PushEvent(new BugChangeEvent());
                    }

                    break;
                case EquipType.helm:
                case EquipType.shirt:
                case EquipType.pants:
                case EquipType.boots:
                    State.Equips.RemoveAt((byte) type, false);
                    RecalcStats();
                    SharedLogic.EventManager.PushEvent(new ArmorChangeEvent());
                    break;
                case EquipType.fastslot:
                    State.Equips.RemoveAt((byte) type, false);
                    SharedLogic.EventManager.PushEvent(new FastUsageSlotChangeEvent());
                    break;

                case EquipType.weapon:
                    State.Equips.RemoveAt((byte) type, false);
                    RecalcStats();
                    SharedLogic.EventManager.PushEvent(new WeaponChangeEvent());
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Returns the damage left after armor and wears the armor down. Example: total armor 10
        /// gives 0.5 / 1.5, so 30 damage becomes 20, and 30 / 5 = 6 durability points are taken
        /// from randomly chosen armored slots.
        /// </summary>
        internal float ProccedDamage(float damage)
        {
            int curArmor = 0;
            var anyArmor = false;
            EquipType[] keys = EquipKeys;
            //считаем сумму брони
            foreach (EquipType key in keys)
            {
                GameItemsStack slot = State.GetEquip(key);
                if (slot.IsEmpty() || !(slot.Item is ArmorDef))
                    continue;
                curArmor += (slot.Item as ArmorDef).Armor;
                anyArmor = true;
            }

            if (!anyArmor)
                return damage; //если ничего нет и брони, то сразу выходим и возвращаем входной дамаг

            var resultDamage = damage * (1 - DamageReducer * curArmor / (1 + DamageReducer * curArmor));
            // A fractional count still costs a whole point. Damage 3 gives 0.6, so one decrement
            // happens and the loop then ends below zero.
            var moves = damage / 5;

            // A random pick that hits a slot without armor is drawn again without spending a move.
            // The earlier anyArmor check means an armored slot exists to land on.
            while (moves > 0)
            {
                EquipType key = keys[_rnd.Next(0, keys.Length)];
                GameItemsStack slot = State.GetEquip(key);
                if (slot.IsEmpty() || !(slot.Item is ArmorDef))
                    continue;

                (slot as IGameItemStackInternal).Durability--;
                moves--;
            }

            // Broken pieces are removed only after all wear is applied. Each gets its own broken
            // event and stat refresh, and its id is read before removal.
            for (int i = 0; i < keys.Length; i++)
            {
                EquipType key = keys[i];
                GameItemsStack slot = State.GetEquip(key);
                if (slot.IsEmpty() || !(slot.Item is ArmorDef))
                    continue;
                if (slot.Durability <= 0)
                {
                    var itemId = slot.ItemId;
                    State.Equips.RemoveAt((byte) key, false);
                    SharedLogic.EventManager.PushEvent(new SomethingBrokenEvent(itemId));
                    RecalcStats();
                }
            }

            // Pushed even when nothing broke, because durability changed.
            SharedLogic.EventManager.PushEvent(new ArmorChangeEvent());
            return resultDamage;
        }

        [SharedLogicCommand]
        internal void UseFastUsageSlot()
        {
            StoragesModule storages = SharedLogic.Get<StoragesModule>();

            // An empty fast slot takes the current weapon, which leaves the hand weapon active.
            // With no weapon either, nothing happens and no event is sent.
            if (State.GetEquip(EquipType.fastslot).IsEmpty())
            {
                if (!State.GetEquip(EquipType.weapon).IsEmpty())
                {
                    storages.Swap(EquipModuleStorageIndex, EquipModuleStorageIndex, (byte) EquipType.weapon,
                        (byte) EquipType.fastslot);
                    RecalcStats();
                    SharedLogic.EventManager.PushEvent(new FastUsageSlotChangeEvent());
                    SharedLogic.EventManager.PushEvent(new WeaponChangeEvent());
                }

                return;
            }

            GameItemsStack current = State.GetEquip(EquipType.fastslot);
            // A tool trades places with the weapon slot. A consumable is applied through
            // PlayerStatsModule, one unit is removed, and the slot is cleared once the count
            // reaches zero.
            if (current.Item is ToolsGameItem)
            {
                storages.Swap(EquipModuleStorageIndex, EquipModuleStorageIndex, (byte) EquipType.weapon,
                    (byte) EquipType.fastslot);
                RecalcStats();
                SharedLogic.EventManager.PushEvent(new WeaponChangeEvent());
            }
            else if (current.Item is Consumables)
            {
                SharedLogic.Get<PlayerStatsModule>().UseConsumableFromFastUsage(current.ItemId);
                (State.GetEquip(EquipType.fastslot) as IGameItemStackInternal).RemoveOne();
                if (State.GetEquip(EquipType.fastslot).Count <= 0)
                {
                    State.Equips.RemoveAt((byte) (EquipType.fastslot), false);
                }
            }

            SharedLogic.EventManager.PushEvent(new FastUsageSlotChangeEvent());
        }

        [SharedLogicCommand]
        internal void EquipFastUsageSlot(int inventorySource, int slotIndex)
        {
            StoragesModule storages = SharedLogic.Get<StoragesModule>();
            GameItemsStack toEquip = storages.GetAt(inventorySource, slotIndex);
            GameItem def = Definitions.TryGet<GameItem>(toEquip.ItemId);

            if (def != null)
            {
                // The exact type is compared, so subclasses of the two allowed types are rejected
                // as well. When no definition is found, the swap goes ahead without this check.
                if (def.GetType() != typeof(ToolsGameItem) && def.GetType() != typeof(Consumables))
                {
                    throw new Exception("try to set incombatible to fast usage slot game item");
                }
            }

            storages.Swap(inventorySource, EquipModuleStorageIndex, slotIndex, (byte) EquipType.fastslot);
            SharedLogic.EventManager.PushEvent(new FastUsageSlotChangeEvent());
        }

        [SharedLogicCommand]
        internal void SwapFastUsageSlot(int inventorySource, int slotIndex)
        {
            StoragesModule storages = SharedLogic.Get<StoragesModule>();
            GameItemsStack toEquip = storages.GetAt(inventorySource, slotIndex);
            GameItem def = Definitions.TryGet<GameItem>(toEquip.ItemId);
            if (def != null)
            {
                if (def.GetType() != typeof(ToolsGameItem) && def.GetType() != typeof(Consumables))
                {
                    throw new Exception("try to set incombatible to fast usage slot game item");
                }
            }

            // Same check as EquipFastUsageSlot, but the equipment storage is passed as the first
            // side of the swap.
            storages.Swap(EquipModuleStorageIndex, inventorySource, (byte) EquipType.fastslot, slotIndex);
            SharedLogic.EventManager.PushEvent(new FastUsageSlotChangeEvent());
        }

        [SharedLogicCommand]
        internal void ProccedAttack()
        {
            // Attacking bare-handed costs no durability.
            if (State.GetEquip(EquipType.weapon).IsEmpty())
                return;

            GameItemsStack weapon = State.GetEquip(EquipType.weapon);
            (weapon as IGameItemStackInternal).Durability--;
            CheckMainWeaponForBroken();
        }


        protected override void AfterSetState()
        {
            // The cached stats are not serialized, so they are rebuilt whenever state is set.
            RecalcStats();
            for (var index = 0; index < State.Equips.Stacks.Count; index++)
            {
                // Sets each stack's collected count to its count, matching SetAt and Add, which
                // also store the two as equal.
                GameItemsStack stack = State.Equips.Stacks[index];
                (stack as IGameItemStackInternal).CollectedCount = stack.Count;
            }
        }

        protected override void MakeDefaultStateProtected()
        {
            State = new EquipmentModuleState {Equips = GameItemStorage.CreateByCapacity(EquipKeys.Length)};
        }

        private void CheckMainWeaponForBroken()
        {
            // Callers make sure the slot is not empty first. The item id goes into the event
            // before the slot is cleared.
            if (State.GetEquip(EquipType.weapon).Durability <= 0)
            {
                SharedLogic.EventManager.PushEvent(new SomethingBrokenEvent(State.GetEquip(EquipType.weapon).ItemId));
                State.Equips.RemoveAt((byte) (EquipType.weapon), false);
                RecalcStats();
                SharedLogic.EventManager.PushEvent(new WeaponChangeEvent());
            }
        }

        [SharedLogicCommand]
        internal void ProceedInteract(int durabilityCost)
        {
            // Negative costs are ignored. Zero is allowed and still runs the broken check, so a
            // weapon already at zero durability is removed.
            if (durabilityCost < 0)
                return;

            if (State.GetEquip(EquipType.weapon).IsEmpty())
                return;

            GameItemsStack weapon = State.GetEquip(EquipType.weapon);
            (weapon as IGameItemStackInternal).Durability -= durabilityCost;
            CheckMainWeaponForBroken();
        }

        #region Stats

        public float GetAttackSpeedStat()
        {
            return _attackSpeed;
        }

        public int GetPlayerSpeedStat()
        {
            // Returns only the bonus over DefaultSpeed, so a total speed of 85 gives 5.
            return _speed - DefaultSpeed;
        }

        public float GetAttackStat() => _attack;

        public int GetArmorStat() => _armor;

        #endregion

        /// <summary>
        /// An empty fast slot counts as holding the hand weapon, so the hand weapon's id matches.
        /// IsWeaponEquiped applies the same rule to the weapon slot.
        /// </summary>
        public bool IsWeaponInFastSlot(string id) =>
            !State.GetEquip(EquipType.fastslot).IsEmpty()
                ? State.GetEquip(EquipType.fastslot).ItemId == id
                : DefaultWeapon.Id == id;

        public bool IsWeaponEquiped(string id) =>
            !State.GetEquip(EquipType.weapon).IsEmpty()
                ? State.GetEquip(EquipType.weapon).ItemId == id
                : DefaultWeapon.Id == id;

        /// <summary>
        /// There is no hand-weapon fallback here, so an empty bag slot never matches.
        /// </summary>
        public bool IsBugEquiped(string id) =>
            !State.GetEquip(EquipType.bag).IsEmpty() && State.GetEquip(EquipType.bag).ItemId == id;

        public bool IsEquiped(string id)
        {
            // Scans every EquipType slot, including weapon, bag and fast slot.
            for (var index = 0; index < EquipKeys.Length; index++)
            {
                EquipType key = EquipKeys[index];
                if (!State.GetEquip(key).IsEmpty() && State.GetEquip(key).ItemId == id)
                    return true;
            }

            return false;
        }

        #region Storage implementation
        void IStorage.SetAt(int index, string item, byte count, byte collectedCount, int durability)
        {
            // Checks count against the item's StackSize and collectedCount against count. The
            // not-yet-collected part is recorded as a Get statistic, so count 5 with
            // collectedCount 2 records 3. The stack is then stored with collected count equal to
            // count.
            GameItem gameItem = Definitions.Get<GameItem>(item);
            if (gameItem.StackSize < count)
                throw new ArgumentOutOfRangeException(nameof(item));
            if (collectedCount > count)
                throw new ArgumentOutOfRangeException(nameof(collectedCount));
            if (count - collectedCount > 0)
                SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Get, item, count - collectedCount);
            State.Equips.SetAt(index, item, count, count, durability);
        }
        
        int IStorage.Count(string id) => State.Equips.Count(id);

        List<GameItemsStack> IStorage.GetAllElements() => State.Equips.Stacks;

        GameItemsStack IStorage.GetAt(int index) => State.Equips.GetAt(index);

        void IStorage.RemoveAt(int index, bool silence) => State.Equips.RemoveAt(index, silence);

        void IStorage.RemoveOneAt(int index) => State.Equips.RemoveOneAt(index);

        int IStorage.GetFreeStacksCount() => State.Equips.GetFreeStacksCount();

        int IStorage.Add(string item, int count, int collectedCount, float durabilityMult = 1)
        {
            if (collectedCount > count)
                throw new ArgumentOutOfRangeException(nameof(collectedCount));
            // Statistics use the amount actually accepted. Asking for 5 with 2 already collected,
            // when only 4 fit, records 2. The stack is stored as fully collected.
            int added = State.Equips.Add(item, count, count, durabilityMult);
            if (added - collectedCount > 0)
                SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Get, item, added - collectedCount);
            return added;
        }

        void IStorage.AddListener(Action action) => State.Equips.AddListener(action);

        void IStorage.RemoveListener(Action action) => State.Equips.RemoveListener(action);

        void IStorage.InvokeChange() => State.Equips.OnStorageChange.Invoke();

        void IStorage.Separate(int index) => State.Equips.Separate(index);

        void IStorage.Remove(string id, int count) => State.Equips.Remove(id, count);

        int IStorage.GetMaxCapacity() => State.Equips.MaxCapacity;
        
        int IStorage.GetFreeStackIndex() => State.Equips.GetFreeStackIndex();
        
        int IStorage.FreeCountFor(string id) => State.Equips.FreeCountFor(id);

        #endregion
    }
}

/*
 * Tests equipment rules on a freshly created shared logic with no scene. Items are added to the
 * player inventory and equipped either by using them or through the Equip calls with an inventory
 * index. Results are checked through the stats, the equip slots, the statistics module and the
 * SomethingBrokenEvent raised when an item breaks.
 */
using System;
using System.Collections.Generic;
using ConcreteSharedLogic;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.Core;
using Xunit;

namespace Game.Tests
{
    public class EquipmentTests
    {
        private const int Inv = PlayerInventoryModule.PlayerInventoryId;
        /// <summary>
        /// xUnit makes a new instance per test, so each test gets its own shared logic and no state
        /// carries over.
        /// </summary>
        private readonly SharedLogicCore _sl = ConcreteSLCreater.CreateNewSharedLogic();
        private EquipmentModule Equipment => _sl.Get<EquipmentModule>();
        private ItemsUsingModule Using => _sl.Get<ItemsUsingModule>();

        /// <summary>
        /// Returns the index GetIndexOf reports after the add, used as the source index for UseItem
        /// or an Equip call.
        /// </summary>
        private int AddToInventory(string id, int count = 1)
        {
            _sl.Get<PlayerInventoryModule>().Add(id, count);
            return _sl.Get<PlayerInventoryModule>().GetIndexOf(id);
        }

        [Fact]
        public void EquipWeaponArmourAndBagFromInventoryAndTakeThemOff()
        {
            var stats = _sl.Get<StatisticModule>();
            Using.UseItem(Inv, AddToInventory("weapon_spear"));
            Assert.True(Equipment.IsWeaponEquiped("weapon_spear"));
            Assert.Equal(20, Equipment.GetAttackStat());
            Assert.Equal(2, Equipment.GetAttackSpeedStat());

            Using.UseItem(Inv, AddToInventory("armor_boots"));
            Assert.Equal(4, Equipment.GetArmorStat());
            Assert.Equal(8, Equipment.GetPlayerSpeedStat());
            Assert.Equal(0.1f, Equipment.NormalizedSpeed(), 3);

            // Merely adding bag_small equips it, and the inventory then lists 15 elements.
            AddToInventory("bag_small");
            Assert.True(Equipment.IsBugEquiped("bag_small"));
            Assert.Equal(15, _sl.Get<PlayerInventoryModule>().GetAllElements().Count);

            Assert.Equal(1, stats.GetStatisticCount(ActionType.Equip, "weapon_spear"));
            Assert.Equal(1, stats.GetStatisticCount(ActionType.Equip, "armor_boots"));
            Assert.Equal(1, stats.GetStatisticCount(ActionType.Equip, "bag_small"));

            // Equipping the weapon slot from an empty cell swaps the spear into that cell and
            // leaves the empty weapon, whose attack is 5 and which adds no Equip statistic.
            var free = _sl.Get<PlayerInventoryModule>().GetFreeStackIndex();
            Equipment.EquipWeapon(Inv, free);
            Assert.True(Equipment.IsWeaponEquiped(EquipmentModule.EmptyWeapon));
            Assert.Equal(5, Equipment.GetAttackStat());
            Assert.Equal("weapon_spear", _sl.Get<StoragesModule>().GetAt(Inv, free).ItemId);
            Assert.Equal(0, stats.GetStatisticCount(ActionType.Equip, EquipmentModule.EmptyWeapon));

            // Taking off the boots and deleting the helm each bring armour to 0, and deleting the
            // bag returns the count to PocketSize.
            Equipment.EquipArmor(Inv, _sl.Get<PlayerInventoryModule>().GetFreeStackIndex(), EquipType.boots);
            Assert.Equal(0, Equipment.GetArmorStat());
            Using.UseItem(Inv, AddToInventory("armor_helm"));
            Equipment.DeleteSlotitem(EquipType.helm);
            Assert.Equal(0, Equipment.GetArmorStat());
            Equipment.DeleteSlotitem(EquipType.bag);
            Assert.Equal(PlayerInventoryModule.PocketSize, _sl.Get<PlayerInventoryModule>().GetAllElements().Count);
        }

        [Fact]
        public void ABiggerBagReplacesASmallerOneOnlyWhileTheBagSlotsAreEmpty()
        {
            AddToInventory("bag_small");
            var big = AddToInventory("bag_big");
            // Ten stacks at res_wood's stack size of 20 are held, and the big bag is refused; once
            // they are removed it equips and the inventory lists 20 elements.
            AddToInventory("res_wood", 20 * 10);
            Equipment.EquipBug(Inv, big);
            Assert.True(Equipment.IsBugEquiped("bag_small"));

            _sl.Get<PlayerInventoryModule>().Remove("res_wood", 20 * 10);
            Equipment.EquipBug(Inv, big);
            Assert.True(Equipment.IsBugEquiped("bag_big"));
            Assert.Equal(20, _sl.Get<PlayerInventoryModule>().GetAllElements().Count);
        }

        [Fact]
        public void QuickSlotEquipsUsesAndSwaps()
        {
            // With thirst lowered by 50, one quick-slot water brings it to 80 and leaves one water
            // in the slot and an empty flask in the pocket.
            _sl.Get<PlayerStatsModule>().AddThirst(-50);
            Equipment.EquipFastUsageSlot(Inv, AddToInventory("food_water", 2));
            Equipment.UseFastUsageSlot();
            Assert.Equal(80, _sl.Get<PlayerStatsModule>().GetThirst());
            Assert.Equal(1, Equipment.GetInfo().GetEquip(EquipType.fastslot).Count);
            Assert.Equal(1, _sl.Get<PlayerInventoryModule>().Count("res_empty_flask"));
            Equipment.UseFastUsageSlot();
            Assert.True(Equipment.GetInfo().GetEquip(EquipType.fastslot).IsEmpty());

            // Using a quick-slot weapon swaps it with the equipped one; once the slot is cleared,
            // using it moves the axe in and leaves the empty weapon.
            Using.UseItem(Inv, AddToInventory("weapon_spear"));
            Equipment.EquipFastUsageSlot(Inv, AddToInventory("tool_axe"));
            Equipment.UseFastUsageSlot();
            Assert.True(Equipment.IsWeaponEquiped("tool_axe"));
            Assert.True(Equipment.IsWeaponInFastSlot("weapon_spear"));

            Equipment.DeleteSlotitem(EquipType.fastslot);
            Equipment.UseFastUsageSlot();
            Assert.True(Equipment.IsWeaponInFastSlot("tool_axe"));
            Assert.True(Equipment.IsWeaponEquiped(EquipmentModule.EmptyWeapon));
            Assert.Equal(5, Equipment.GetAttackStat());

            // Wood is refused for the quick slot.
            Assert.Throws<Exception>(() => Equipment.EquipFastUsageSlot(Inv, AddToInventory("res_wood")));
        }

        [Fact]
        public void WeaponWearsWithAttacksAndInteractionsAndBreaksAtZero()
        {
            var broken = new List<string>();
            _sl.EventManager.SubscribeTo<SomethingBrokenEvent>(e => broken.Add(e.ItemId));
            Using.UseItem(Inv, AddToInventory("weapon_spear"));
            Assert.Equal(1f, Equipment.GetMainWeaponDurabilityNormalized());

            // One attack takes the spear from 1 to 2/3. The two interactions, one negative, leave
            // it whole. The second attack breaks it, raises the event and empties the slot,
            // leaving the empty weapon.
            Equipment.ProccedAttack();
            Assert.Equal(2f / 3f, Equipment.GetMainWeaponDurabilityNormalized(), 3);
            Equipment.ProceedInteract(-5);
            Equipment.ProceedInteract(1);
            Assert.Empty(broken);
            Equipment.ProccedAttack();

            Assert.Equal(new[] {"weapon_spear"}, broken);
            Assert.True(Equipment.GetInfo().GetEquip(EquipType.weapon).IsEmpty());
            Assert.Equal(EquipmentModule.EmptyWeapon, Equipment.GetWeaponInfo().Id);
        }

        [Fact]
        public void ArmourCutsDamageWearsAndBreaks()
        {
            var stats = _sl.Get<PlayerStatsModule>();
            // Without armour 10 damage costs 10 health and the call returns false.
            Assert.False(stats.ProceedDamage(10));
            Assert.Equal(90, stats.GetHealth());

            Using.UseItem(Inv, AddToInventory("armor_helm"));
            var broken = new List<string>();
            // With the helm, 90 incoming damage comes out as 60 and leaves durability 12, and 60
            // more breaks it.
            _sl.EventManager.SubscribeTo<SomethingBrokenEvent>(e => broken.Add(e.ItemId));
            Assert.Equal(60, Equipment.ProccedDamage(90), 3);
            Assert.Equal(12, Equipment.GetInfo().GetEquip(EquipType.helm).Durability);
            Equipment.ProccedDamage(60);
            Assert.Equal(new[] {"armor_helm"}, broken);
            Assert.Equal(0, Equipment.GetArmorStat());
        }
    }
}

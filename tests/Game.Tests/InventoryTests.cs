/*
 * Exercises the player's pocket inventory, the shared storages module and standalone
 * GameItemStorage instances, each through the module getters of one freshly created shared-logic
 * core. The tests add, split, swap and remove stacks, then check slot counts, events, change
 * notifications, statistics and mail. Their numbers imply a pocket of ten slots and wood stacking
 * to twenty. The last test saves and reloads the core to check that equipment and registered
 * storages come back.
 */
using System;
using System.Linq;
using ConcreteSharedLogic;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.Core;
using Xunit;

namespace Game.Tests
{
    public class InventoryTests
    {
        /// <summary>
        /// xUnit builds a new instance per test, so every test starts from its own newly created
        /// core with default state.
        /// </summary>
        private readonly SharedLogicCore _sl = ConcreteSLCreater.CreateNewSharedLogic();
        private PlayerInventoryModule Inventory => _sl.Get<PlayerInventoryModule>();
        private StoragesModule Storages => _sl.Get<StoragesModule>();

        [Fact]
        public void NewPlayerHasAnEmptyPocketAndStarterMail()
        {
            Assert.Equal(PlayerInventoryModule.PocketSize, Inventory.GetAllElements().Count);
            Assert.True(Storages.IsEmpty(PlayerInventoryModule.PlayerInventoryId));
            var mail = _sl.Get<MailStorageModule>();
            Assert.Equal(10, mail.GetItemCountByID("res_wood"));
            Assert.Equal(4, mail.GetItemCountByID("res_grass"));
        }

        [Fact]
        public void AddingStacksUpToStackSizeThenSpillsAndStopsWhenFull()
        {
            // 25 wood fills the first stack to 20 and puts the remaining 5 in the next slot; Add
            // returns the amount actually placed.
            Assert.Equal(25, Inventory.Add("res_wood", 25));
            var stacks = Inventory.GetAllElements();
            Assert.Equal(20, stacks[0].Count);
            Assert.Equal(5, stacks[1].Count);
            Assert.Equal(25, _sl.Get<StatisticModule>().GetStatisticCount(ActionType.Get, "res_wood"));

            Assert.Equal(20, Inventory.Add("res_wood", 20));
            Assert.Equal(20, stacks[1].Count);
            Assert.Equal(5, stacks[2].Count);

            Assert.Equal(45, Inventory.Count("res_wood"));
            // With 45 wood in stacks of 20, 20 and 5, the room left is 15 in the third stack plus
            // 7 empty slots of 20, so the pocket has ten slots; adding 200 then places only those
            // 155.
            Assert.Equal(7 * 20 + 15, Inventory.FreeCountFor("res_wood"));
            Assert.Equal(155, Inventory.Add("res_wood", 200));
            Assert.Equal(0, Inventory.GetFreeStacksCount());
        }

        [Fact]
        public void RemovingMovingSwappingAndSplittingBetweenStorages()
        {
            string removedId = null;
            _sl.EventManager.SubscribeTo<PlayerInventoryItemRemovedEvent>(e => removedId = e.ID);
            int changes = 0;
            Storages.SubscribeToChange(() => changes++, PlayerInventoryModule.PlayerInventoryId);

            Inventory.Add("res_grass", 7);
            Inventory.Add("tool_axe", 1);
            // Separate splits slot 0's 7 grass into 4 kept in place and 3 moved to the first free
            // slot, 2, since the axe sits in slot 1.
            Storages.Separate(PlayerInventoryModule.PlayerInventoryId, 0);
            Assert.Equal(4, Storages.GetAt(0, 0).Count);
            Assert.Equal(3, Storages.GetAt(0, 2).Count);

            var box = Storages.RegisterStorage(3);
            Assert.NotEqual(EquipmentModule.EquipModuleStorageIndex, box);
            // Swapping across storages moves the axe into slot 2 of the box; it keeps durability
            // 40, and the box is left with two free slots.
            Storages.Swap(PlayerInventoryModule.PlayerInventoryId, box, 1, 2);
            Assert.True(Storages.GetAt(0, 1).IsEmpty());
            Assert.Equal("tool_axe", Storages.GetAt(box, 2).ItemId);
            Assert.Equal(40, Storages.GetAt(box, 2).Durability);
            Assert.Equal(3, Storages.GetFreeStacksCount(box) + 1);

            Storages.Swap(PlayerInventoryModule.PlayerInventoryId, PlayerInventoryModule.PlayerInventoryId, 0, 5);
            Assert.Equal(4, Storages.GetAt(0, 5).Count);

            // RemoveAt clears the whole 4-stack in slot 5 at once, leaving only the 3 grass in
            // slot 2.
            Storages.RemoveAt(PlayerInventoryModule.PlayerInventoryId, 5);
            Assert.Equal(3, Inventory.Count("res_grass"));
            for (int i = 0; i < 3; i++)
            {
                Storages.RemoveOneAt(PlayerInventoryModule.PlayerInventoryId, 2);
            }
            Assert.Equal(0, Inventory.Count("res_grass"));
            Assert.Equal("res_grass", removedId);
            // The subscription counts change notifications for the pocket only; the adds, split,
            // swaps and removals above raise at least six.
            Assert.True(changes >= 6);
            // Slot 2 is empty after the three single removals, so removing one more throws instead
            // of going negative.
            Assert.Throws<ArgumentOutOfRangeException>(() => Storages.RemoveOneAt(PlayerInventoryModule.PlayerInventoryId, 2));

            Storages.UnRegisterStorage(box);
            Assert.Equal(box, Storages.RegisterStorage(3));
            Assert.True(Storages.IsEmpty(box));
        }

        [Fact]
        public void RemoveTakesSmallestStacksFirstAndRefusesMoreThanHeld()
        {
            Inventory.Add("res_wood", 25);
            // Removal draws from the smaller stack first: the 5-stack drops to 1 and the full
            // 20-stack is untouched.
            Inventory.Remove("res_wood", 4);
            Assert.Equal(20, Storages.GetAt(0, 0).Count);
            Assert.Equal(1, Storages.GetAt(0, 1).Count);
            Assert.Throws<ArgumentOutOfRangeException>(() => Inventory.Remove("res_wood", 22));
            Assert.Equal(21, Inventory.Count("res_wood"));
        }

        [Fact]
        public void SetAtMarksOnlyTheCollectedPartOfAStack()
        {
            var storage = GameItemStorage.CreateByCapacity(3);
            storage.SetAt(0, "res_wood", 5, 2);
            Assert.Equal(5, storage.GetAt(0).Count);
            Assert.Equal(2, storage.GetAt(0).CollectedCount);

            storage.SetAt(1, "res_grass", 6);
            storage.Separate(1);
            Assert.Equal(3, storage.GetAt(1).Count);
            // The three-slot storage now holds slot 0 and both halves of the split grass, and the
            // test expects Separate(0) to throw.
            Assert.Throws<ArgumentOutOfRangeException>(() => storage.Separate(0));

            var box = GameItemStorage.CreateByCapacity(2);
            box.SetAt(0, "res_wood", 18);
            // 18 wood plus 5 tops slot 0 up to 20 and puts 3 in slot 1; the 5 collected are
            // divided the same way, 2 and 3.
            Assert.Equal(5, box.Add("res_wood", 5, 5));
            Assert.Equal(2, box.GetAt(0).CollectedCount);
            Assert.Equal(3, box.GetAt(1).CollectedCount);
        }

        [Fact]
        public void InventoryAndContainersSurviveSaveAndLoad()
        {
            Inventory.Add("tool_axe", 1);
            _sl.Get<ItemsUsingModule>().UseItem(PlayerInventoryModule.PlayerInventoryId, 0);
            // One attack with the equipped axe lowers its durability from 40 to 39 before saving.
            _sl.Get<EquipmentModule>().ProccedAttack();
            var box = Storages.RegisterStorage(2);
            Storages.Add(box, "res_wood", 3);
            // Serialization reads SerializedState, so it is refreshed first; the new core is then
            // built from that serialized form.
            _sl.UpdateSerializedState();

            var loaded = ConcreteSLCreater.CreateNewSharedLogic(SharedLogic.Serializer.Serialize(_sl.SerializedState));
            var axe = loaded.Get<EquipmentModule>().GetInfo().GetEquip(EquipType.weapon);
            Assert.Equal("tool_axe", axe.ItemId);
            Assert.Equal(39, axe.Durability);
            Assert.Equal(3, loaded.Get<StoragesModule>().GetAt(box, 0).Count);
        }
    }
}

/*
 * Checks the inventory screen through the shared scene, opened from the global map's backpack
 * button, and also the island-object interaction resolver. Tests drag and tap Program paths and
 * compare the Program.Show dump with the inventory, equipment and storages modules. A
 * weak-reference check shows that an InventoryStorage is collectable once nothing holds it.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src.Modules;
using Example;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI.Inventory;
using UI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The inventory screen's player and container modes and the island-object resolver.
    /// </summary>
    [Collection(GameScene.Name)]
    public class InventoryScreenTests
    {
        private const string Pocket = "UI/InventoryView/Pocket/Cell(Clone)";
        private const string Doll = "UI/InventoryView/_playerDollGameObject/";

        private static PlayerInventoryModule Inventory => GameScene.SharedLogic.Get<PlayerInventoryModule>();

        /// <summary>
        /// One frame is stepped after the backpack tap, before tests read the screen.
        /// </summary>
        private static void OpenWith(params string[] items)
        {
            GameScene.StartGameWithItems(items);
            Program.Run("tap HUD/GlobalMapUI/_backpackButton");
            PlayerLoop.Step(Program.FrameTime);
        }

        [Fact]
        public void TheMapsBackpackOpensThePocketsTheDollAndTheStats()
        {
            OpenWith("food_water 3", "tool_axe 1");
            var screen = Program.Show();
            // Cell 0 shows the water's icon and count, cell 1 the axe's durability bar and cell 9
            // its empty state. With no weapon, attack reads 5, and with no bag there is no Bag
            // section.
            Assert.Contains(Pocket + "[0]/_activeState/_icon image=food_water_icon", screen);
            Assert.Contains(Pocket + "[0]/_activeState/_count text=\"3\"", screen);
            Assert.Contains(Pocket + "[1]/_activeState/_durabilityGo/_durabilityImage image=none", screen);
            Assert.Contains(Pocket + "[9]/_inActiveState", screen);
            Assert.Contains(Doll + "weapon/_defaultImage image=none", screen);
            Assert.Contains(Doll + "Stats/_attack text=\"5\"", screen);
            Assert.DoesNotContain("UI/InventoryView/Bag/", screen);
        }

        [Fact]
        public void DragsMoveAndSwapStacksAndTheButtonsSplitAndDeleteThroughTheDialog()
        {
            OpenWith("res_wood 6", "food_water 2");
            // Wood moves from cell 0 to empty cell 5; dragging the water from cell 1 onto 5 swaps
            // them, so water ends in 5, the 6 wood in 1, and cell 0 is empty.
            Program.Run("drag " + Pocket + "[0] " + Pocket + "[5]");
            Program.Run("drag " + Pocket + "[1] " + Pocket + "[5]");
            Assert.Equal("food_water", Inventory.GetAt(5).Item.Id);
            Assert.Equal(6, Inventory.GetAt(1).Count);
            Assert.True(Inventory.GetAt(0).IsEmpty());

            // With the wood selected, the split button shows and splits 6 into two stacks of 3.
            Program.Run("tap " + Pocket + "[1]");
            Assert.Contains("UI/InventoryView/_separateButton [button] image=button_green", Program.Show());
            Program.Run("tap UI/InventoryView/_separateButton");
            Assert.Equal(new[] {3, 3}, Inventory.GetAllElements().Where(s => !s.IsEmpty() && s.Item.Id == "res_wood").Select(s => (int) s.Count));

            Program.Run("tap " + Pocket + "[5]");
            // Delete asks through the yes/no dialog, and only after yes are both waters gone.
            Program.Run("tap UI/InventoryView/_deleteButton");
            Assert.Contains("UI/YesNoDialog/_descriptionText text=\"Throw the item away?\"", Program.Show());
            Program.Run("tap UI/YesNoDialog/_yesButton");
            Assert.Equal(0, Inventory.Count("food_water"));
        }

        [Fact]
        public void DraggingOntoTheDollEquipsWhatFitsAndDraggingBackUnequips()
        {
            OpenWith("tool_axe 1", "food_water 2", "armor_helm 1");
            // Water dragged onto the helm slot is refused while the helm and the quick-slot water
            // are accepted; the HUD attack reads 10 with the axe.
            Program.Run("drag " + Pocket + "[0] " + Doll + "weapon");
            Program.Run("drag " + Pocket + "[1] " + Doll + "helm");
            Program.Run("drag " + Pocket + "[2] " + Doll + "helm");
            Program.Run("drag " + Pocket + "[1] " + Doll + "fastslot");
            var equipment = GameScene.SharedLogic.Get<EquipmentModule>().GetInfo();
            Assert.Equal("tool_axe", equipment.GetEquip(EquipType.weapon).Item.Id);
            Assert.Equal("armor_helm", equipment.GetEquip(EquipType.helm).Item.Id);
            Assert.Equal("food_water", equipment.GetEquip(EquipType.fastslot).Item.Id);
            Assert.Contains("HUD/HUDView/EquipStats/_attack text=\"10\"", Program.Show());

            // Dragging the helm onto the quick slot changes nothing, the axe can move from weapon
            // to quick slot, and dragging the helm to a pocket cell unequips it.
            Program.Run("drag " + Doll + "fastslot " + Pocket + "[4]");
            Program.Run("drag " + Doll + "helm " + Doll + "fastslot");
            Assert.Equal("armor_helm", equipment.GetEquip(EquipType.helm).Item.Id);
            Assert.Equal("tool_axe", equipment.GetEquip(EquipType.weapon).Item.Id);
            Program.Run("drag " + Doll + "weapon " + Doll + "fastslot");
            Assert.Equal("tool_axe", equipment.GetEquip(EquipType.fastslot).Item.Id);
            Program.Run("drag " + Doll + "helm " + Pocket + "[3]");
            Assert.True(equipment.GetEquip(EquipType.helm).IsEmpty());
            Assert.Equal(1, Inventory.Count("armor_helm"));
        }

        [Fact]
        public void UseSpendsTheSelectedFood()
        {
            OpenWith("food_water 2");
            GameScene.SharedLogic.Get<PlayerStatsModule>().AddThirst(-50);
            // The use button spends the selected cell without a new tap on it: the first use
            // leaves one water, and a second tap 0.4 s later leaves none.
            Program.Run("tap " + Pocket + "[0]");
            Program.Run("tap UI/InventoryView/_useButton");
            Assert.Equal(80, GameScene.SharedLogic.Get<PlayerStatsModule>().GetThirst());
            Assert.Equal(1, Inventory.Count("food_water"));

            Program.Wait(0.4f);
            Program.Run("tap UI/InventoryView/_useButton");
            Program.Wait(0.45f);
            Assert.Equal(0, Inventory.Count("food_water"));
            Assert.Equal(RaftColors.Green, Program.Find("HUD/HUDView/ThirstAndHunger/_thirst").GetComponent<TMPro.TextMeshProUGUI>().color);
        }

        [Fact]
        public void AContainerShowsBothStoragesAndTakeAllEmptiesItOrSaysTheInventoryIsFull()
        {
            OpenWith("res_grass 1");
            var storages = GameScene.SharedLogic.Get<StoragesModule>();
            // A three-slot storage shown with an empty name is titled Container, with its coconuts
            // in its cell 1.
            var box = storages.RegisterStorage(3);
            storages.Add(box, "res_wood", 3);
            storages.Add(box, "food_coconut", 2);
            SimpleUI.SimpleUI.Instance.Get<InventoryView>().ShowWithOtherStorage(box, "");
            PlayerLoop.Step(Program.FrameTime);
            var screen = Program.Show();
            Assert.Contains("UI/InventoryView/OtherInventory/_otherInventoryName text=\"Container\"", screen);
            Assert.Contains("UI/InventoryView/OtherInventory/Storage/Cell(Clone)[1]/_activeState/_icon image=food_coconut_icon", screen);

            Program.Run("drag UI/InventoryView/OtherInventory/Storage/Cell(Clone)[1] " + Pocket + "[3]");
            Assert.Equal(2, Inventory.Count("food_coconut"));
            // Take all empties the box and the view is gone 0.3 s later; with 200 more grass held,
            // take all with an amulet in the box shows the full notice instead.
            Program.Run("tap UI/InventoryView/OtherInventory/_takeAllButton");
            Assert.True(storages.IsEmpty(box));
            Assert.Equal(3, Inventory.Count("res_wood"));
            Program.Wait(0.3f);
            Assert.DoesNotContain("UI/InventoryView", Program.Show());

            Inventory.Add("res_grass", 200);
            storages.Add(box, "amulet", 1);
            SimpleUI.SimpleUI.Instance.Get<InventoryView>().ShowWithOtherStorage(box, "");
            Program.Run("tap UI/InventoryView/OtherInventory/_takeAllButton");
            Assert.Contains("OtherInventory/Notification/_label text=\"The inventory is full\"", Program.Show());

            // After a full collection the adapter must be gone, so constructing an
            // InventoryStorage leaves no other reference to it.
            var dropped = StorageAdapter(box);
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Assert.False(dropped.IsAlive);
            var other = storages.RegisterStorage(3);
            storages.UnRegisterStorage(box);
            SimpleUI.SimpleUI.Instance.Get<InventoryView>().ShowWithOtherStorage(other, "");
            PlayerLoop.Step(Program.FrameTime);
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// NoInlining keeps the new InventoryStorage confined to this call, so only the
        /// WeakReference points at it after return.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static WeakReference StorageAdapter(int storageId)
        {
            return new WeakReference(new InventoryStorage(storageId));
        }

        [Fact]
        public void TheResolverHandsAnObjectsDropToThePocketsAndAStorageToMailWithANoticeEach()
        {
            // The queue is cleared before each resolver call so it holds only that call's notices;
            // a palm tree gives 2 coconuts and 3 wood and announces them in that order.
            GameScene.StartGame(false);
            var sl = GameScene.SharedLogic;
            Notifications.Queue.Clear();
            sl.Get<IslandObjectsInteractionResolver>().OnFinishInteractWith("palm_tree");
            Assert.Equal(2, Inventory.Count("food_coconut"));
            Assert.Equal(3, Inventory.Count("res_wood"));
            Assert.Equal(1, sl.Get<StatisticModule>().GetStatisticCount(ActionType.Interact, "palm_tree"));
            Assert.Equal(new[] {"+2 Coconut", "+3 Wood"}, Notifications.Queue.Select(n => n.Text));

            // Topped up to 10 coconuts and 20 wood, plus 160 grass, the next palm tree's coconuts
            // do not fit and a notice says so.
            Inventory.Add("food_coconut", 8);
            Inventory.Add("res_wood", 17);
            Inventory.Add("res_grass", 160);
            Notifications.Queue.Clear();
            sl.Get<IslandObjectsInteractionResolver>().OnFinishInteractWith("palm_tree");
            Assert.Contains("2 Coconut did not fit", Notifications.Queue.Select(n => n.Text));

            var storages = sl.Get<StoragesModule>();
            var chest = storages.RegisterStorage(3);
            storages.Add(chest, "amulet", 2);
            storages.Add(chest, "food_water", 1);
            Notifications.Queue.Clear();
            // The chest's two amulets go to mail with one notice per stack, the first carrying the
            // amulet icon.
            sl.Get<IslandObjectsInteractionResolver>().DropFromObjectStorageToMailStorage(chest);
            Assert.Equal(2, sl.Get<MailStorageModule>().GetItemCountByID("amulet"));
            Assert.Equal(2, Notifications.Queue.Count);
            Assert.Equal("amulet_icon", Notifications.Queue.First().Sprite.name);
        }
    }
}

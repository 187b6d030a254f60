/*
 * Builds, in code, the objects that a loaded scene needs: the global map or an island, the UI with
 * its windows and prefabs, and on the home island the tutorial. Build runs on every sceneLoaded.
 * It adds the shared logic object once, then makes a fresh inactive Prefabs holder, the event
 * system, the UI through BuildUI, then the map or an island, then the tutorial, and last it places
 * HUD children by HudPositions. Objects that must be set up before they wake are made inactive,
 * filled through Field, which reads and writes serialised fields by reflection, and activated
 * afterwards. _prefabs is set at the start of each Build, and every helper that makes a prefab
 * puts it there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using Core.Audio;
using Core.Character;
using Core.Character.AI;
using Core.Character.FirstPersonHands;
using Core.Character.InputSpace;
using Core.Environments;
using Core.GlobalMap;
using Core.Interactions.Concrete;
using CustomInput;
using IslandGeneration;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using SimpleUI.Craft;
using SimpleUI.HintShower;
using SimpleUI.Inventory;
using SimpleUI.Inventory.Fabriques;
using SimpleUI.Inventory.Trading;
using SimpleUI.Money;
using SimpleUI.Recipies;
using TMPro;
using Tutorial;
using UI;
using UI.PlayerControls;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Example
{
    /// <summary>
    /// The game's scenes as the editor would lay them out: the global map, where the game starts,
    /// and an island's scene; both hold the shared logic's object, the HUD and the UI root with the
    /// pop-up, the inventory and the dialogs. Prefabs lie under an inactive Prefabs object.
    /// </summary>
    public static class Scene
    {
        /// <summary>
        /// Name of the scene Program loads first; Build treats every other scene name as an island.
        /// </summary>
        public const string MapScene = "globalMap_1";

        /// <summary>
        /// The home island's scene, which holds the tutorial's targets.
        /// </summary>
        public const string TutorialScene = "HomeLocation";

        /// <summary>
        /// The trader island's scene, which holds the trader.
        /// </summary>
        public const string TraderScene = "TraderIsland";

        /// <summary>
        /// World positions of the map's islands by id. BuildMap looks up each Island definition's
        /// id here, so a definition whose id is missing from this table throws
        /// KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<string, Vector3> IslandPositions = new Dictionary<string, Vector3>
        {
            {"region1_home", new Vector3(0, 0, -15)},
            {"region1_forest", new Vector3(-10, 0, 5)},
            {"region1_lighthouse", new Vector3(10, 0, 10)},
            {"region1_trader", new Vector3(12, 0, -8)},
        };

        /// <summary>
        /// Anchored positions for HUD children by name, applied at the end of Build. Children whose
        /// names are not listed keep the position they were made with.
        /// </summary>
        private static readonly Dictionary<string, Vector2> HudPositions = new Dictionary<string, Vector2>
        {
            {"Interact", new Vector2(400, -600)}, {"Attack", new Vector2(400, -400)}, {"AutoHarvest", new Vector2(250, -700)},
            {"Sit", new Vector2(250, -500)}, {"Inventory", new Vector2(-400, 800)}, {"Craft", new Vector2(-250, 800)},
            {"Build", new Vector2(-100, 800)}, {"Quest", new Vector2(400, 800)}, {"QuestPanel", new Vector2(400, 600)},
            {"Money", new Vector2(0, 900)}, {"OpenPopUp", new Vector2(-450, 900)}, {"Controls", new Vector2(0, -600)},
        };

        /// <summary>
        /// Set anew by each Build, so the helpers called later in that build put their prefabs
        /// under this scene's holder.
        /// </summary>
        private static Transform _prefabs;

        public static void RebuildOnSceneLoad()
        {
            // The handler stays for the program's whole run; registering it twice would build
            // every scene twice.
            SceneManager.sceneLoaded += (scene, mode) => Build(scene.name);
        }

        public static void Build(string sceneName = MapScene)
        {
            // Made only if no UnitySharedLogic exists yet, so a build never adds a second one.
            if (Object.FindObjectOfType<UnitySharedLogic>() == null)
            {
                var sharedLogic = new GameObject("SharedLogic");
                sharedLogic.AddComponent<UnitySharedLogic>();
                sharedLogic.AddComponent<NotifyController>();
            }
            var prefabs = new GameObject("Prefabs");
            // Inactive, so prefabs added under it do not wake, do not show, and are skipped by
            // Program's Find and Show.
            prefabs.SetActive(false);
            _prefabs = prefabs.transform;
            new GameObject("EventSystem").AddComponent<EventSystem>();
            new GameObject("DelayedActionManager").AddComponent<DelayedActionManager>();
            // Made first, so that its Update runs before the player's, as the project's script
            // order would have it: a press the player's control takes is seen the next frame.
            TutorialManager tutorial = null;
            // The tutorial is built only in the home island's scene.
            if (sceneName == TutorialScene)
            {
                var tutorialObject = new GameObject("Tutorial");
                // Inactive, so TutorialManager does not wake until BuildTutorial has set its
                // fields and switches it on.
                tutorialObject.SetActive(false);
                tutorial = tutorialObject.AddComponent<TutorialManager>();
            }
            // The UI comes first because the map and island builders look up the HUD and the
            // pop-up that it creates.
            var ui = BuildUI(sceneName == MapScene);
            if (sceneName == MapScene)
            {
                BuildMap();
            }
            else
            {
                BuildIsland(ui, sceneName);
            }
            if (tutorial != null)
            {
                BuildTutorial(ui, tutorial);
            }
            // Runs after everything else is added to the HUD, so buttons made by BuildMap,
            // BuildIsland and BuildTutorial are placed too; for example, "Interact" goes to (400,
            // -600).
            foreach (Transform child in Object.FindObjectOfType<HUDView>().transform)
            {
                if (HudPositions.TryGetValue(child.name, out var position))
                {
                    Place(child, position.x, position.y);
                }
            }
        }

        /// <summary>
        /// The craft window, with a row prefab for its recipes, and the building screen, whose
        /// furniture and pre-builds tabs, one on at a time, fill the content of its scroll view's
        /// viewport.
        /// </summary>
        private static void BuildCraftAndBuilding(SimpleUI.SimpleUI ui)
        {
            // Window leaves the craft window inactive, so it wakes only once it is shown, with the
            // recipe prefab already set.
            var craft = Window<CraftView>(ui);
            var recipeRow = Add<Button>(_prefabs, "RecipeRow");
            Add<TextMeshProUGUI>(recipeRow.transform, "Text");
            Field(craft, "_recipePrefab", recipeRow);
            Place((Component) Field(craft, "_craftButton"), 0, -300);
            Place((Component) Field(craft, "_closeButton"), 400, 800);

            var building = Window<BuildingShower>(ui);
            var scrollView = Add<Image>(building.transform, "ScrollView").transform;
            Add<Image>(scrollView, "Scrollbar");
            // Builds ScrollView/Viewport/Content, and the Content's transform becomes the screen's
            // furniture content.
            Field(building, "_furnitureContent", Add<Image>(Add<Image>(scrollView, "Viewport").transform, "Content").transform);
            var furnitureRow = Add<Toggle>(_prefabs, "FurnitureRow");
            furnitureRow.gameObject.AddComponent<Image>();
            Add<TextMeshProUGUI>(furnitureRow.transform, "Text");
            Field(building, "_furniturePrefab", furnitureRow);
            // Putting both tabs in one ToggleGroup lets only one of them be on at a time.
            var tabs = building.gameObject.AddComponent<ToggleGroup>();
            foreach (var tab in new[] {"_furnitureTab", "_preBuildsTab"})
            {
                ((Toggle) Field(building, tab)).group = tabs;
            }
            Place((Component) Field(building, "_furnitureTab"), -400, 700);
            Place((Component) Field(building, "_preBuildsTab"), -250, 700);
            Place((Component) Field(building, "_buildButton"), 0, -500);
            Place((Component) Field(building, "_closeButton"), 400, 800);
        }

        /// <summary>
        /// The tutorial's object with its managers: the HUD's buttons by the names the steps use,
        /// the gestures and the message on the HUD, a border for some steps, the targets (the
        /// island's container and pirate, and where the chest is built) and the overlay, a
        /// screen-wide blocker with a hole.
        /// </summary>
        private static void BuildTutorial(SimpleUI.SimpleUI ui, TutorialManager tutorial)
        {
            var hud = ui.GetOrCreate<HUDView>().transform;
            // A world point at (0, 0, -4) whose name is one of the target names given to
            // TargetManager below.
            new GameObject("BuildingPlace_Chest").transform.position = new Vector3(0, 0, -4);

            // Window leaves the blocker inactive while its image and hole are added.
            var blocker = Window<ModalBlockerUI>(ui);
            blocker.gameObject.AddComponent<Image>();
            ((RectTransform) blocker.transform).anchorMin = Vector2.zero;
            ((RectTransform) blocker.transform).anchorMax = Vector2.one;
            // The hole is a child image named like the field that holds it.
            var hole = Add<Image>(blocker.transform, "_hole").gameObject;
            hole.AddComponent<ModalBlockerHole>();
            Field(blocker, "_hole", hole);
            // Awake at load, as the steps place its hole before they show it.
            blocker.gameObject.SetActive(true);
            // Switching it off again at once leaves it hidden until a step shows it.
            blocker.gameObject.SetActive(false);

            var buttons = tutorial.gameObject.AddComponent<ButtonsManager>();
            // Pairs of a step's button name and a path under the HUD. hud.Find takes paths, so
            // "Money/_addMoney" and "Controls/Stick" are grandchildren, and "Auto" and "AutoBody"
            // both point to the same button. Each of these objects must already exist on the HUD.
            var named = new[]
            {
                ("Sneak", "Sit"), ("Auto", "AutoHarvest"), ("AutoBody", "AutoHarvest"), ("Inventory", "Inventory"), ("Craft", "Craft"),
                ("Shop", "Money/_addMoney"), ("Aiming", "Attack"), ("Build", "Build"), ("Quest", "Quest"), ("Interaction", "Interact"),
                ("QuestPanel", "QuestPanel"), ("Raft", "OpenPopUp"), ("Joystick", "Controls/Stick"),
            };
            // Builds ButtonsManager's nested TutorButton array, one entry for each pair, in the
            // same order.
            Field(buttons, "_buttons", Entries(typeof(ButtonsManager), "TutorButton", named.Length, (button, i) =>
            {
                Field(button, "Name", named[i].Item1);
                Field(button, "Button", hud.Find(named[i].Item2).gameObject);
            }));

            var gestures = Add<GestureManager>(hud, "Gestures");
            foreach (var gesture in new[] {"_swipeGesturePref", "_moveGesturePref", "_buttonGesturePref"})
            {
                // The prefab is named from the field without its leading underscore and trailing
                // "Pref": "_swipeGesturePref" gives "swipeGesture".
                Field(gestures, gesture, Add<Image>(_prefabs, gesture.Substring(1, gesture.Length - 5)).gameObject);
            }
            var message = Add<TutMessageManager>(hud, "TutMessage");
            // Hidden until a step shows a message.
            message.gameObject.SetActive(false);

            var borders = tutorial.gameObject.AddComponent<BorderManager>();
            // The steps that have a border.
            var steps = new[] {TutorialStep.MoveControl, TutorialStep.OpenContainer, TutorialStep.OpenPirateContainer, TutorialStep.BuildChest};
            Field(borders, "_borderUnits", Entries(typeof(BorderManager), "BorderUnit", steps.Length, (unit, i) =>
            {
                Field(unit, "Step", steps[i]);
                // Border and spawn objects are named after their step, e.g. "Border_MoveControl"
                // and "Spawn_MoveControl", and are children of the tutorial object.
                var border = Child(tutorial.transform, "Border_" + steps[i]);
                border.SetActive(false);
                Field(unit, "_borderObj", border);
                Field(unit, "_spawnPoint", Child(tutorial.transform, "Spawn_" + steps[i]).transform);
            }));

            var targets = tutorial.gameObject.AddComponent<TargetManager>();
            Field(targets, "_targetNames", new[] {"Container_Tutor", "Pirate_Tutor", "BuildingPlace_Chest"});

            var building = ui.GetOrCreate<BuildingShower>();
            Field(tutorial, "_buttonsManager", buttons);
            Field(tutorial, "_gestureManager", gestures);
            Field(tutorial, "_borderManager", borders);
            Field(tutorial, "_targetManager", targets);
            Field(tutorial, "_tutMessageManager", message);
            Field(tutorial, "_buildingShower", building);
            // These rect fields point at widgets of the building screen, which BuildUI made
            // earlier through BuildCraftAndBuilding.
            Field(tutorial, "FurnRect", ((Component) Field(building, "_furnitureTab")).transform);
            Field(tutorial, "FurnScrollViewRect", building.transform.Find("ScrollView"));
            Field(tutorial, "AccessBuildButtonRect", ((Component) Field(building, "_buildButton")).transform);
            Field(tutorial, "CloseBuildButtonRect", ((Component) Field(building, "_closeButton")).transform);
            Field(tutorial, "BuildButtonRect", hud.Find("Build"));
            // Activated last, so TutorialManager and the managers on its object wake with every
            // field set.
            tutorial.gameObject.SetActive(true);
        }

        /// <summary>
        /// An array of the owner's private serialisable entry type, each entry filled as the
        /// inspector would.
        /// </summary>
        private static Array Entries(Type owner, string entryType, int count, Action<object, int> fill)
        {
            // The nested type is looked up by name among non-public types only; if no such type is
            // found, type is null and CreateInstance throws.
            var type = owner.GetNestedType(entryType, BindingFlags.NonPublic);
            var entries = Array.CreateInstance(type, count);
            for (var i = 0; i < count; i++)
            {
                // true allows a non-public parameterless constructor.
                var entry = Activator.CreateInstance(type, true);
                // fill runs before the entry is stored, so for a value type it is the changed
                // boxed entry that gets copied into the array.
                fill(entry, i);
                entries.SetValue(entry, i);
            }
            return entries;
        }

        /// <summary>
        /// A window of the parent (the UI root or a canvas), hidden, so that it wakes once its
        /// fields are set.
        /// </summary>
        private static T Window<T>(Component parent) where T : Component
        {
            // Made with a RectTransform from the start, so Place and anchor changes work on it.
            var window = new GameObject(typeof(T).Name, typeof(RectTransform));
            // Deactivated before T is added, so T's Awake waits until the window is activated.
            window.SetActive(false);
            window.transform.SetParent(parent.transform, false);
            return window.AddComponent<T>();
        }

        /// <summary>
        /// Casts to RectTransform, so it works only for objects made with one (through Add, Window
        /// or Canvas). The position is relative to the object's anchors.
        /// </summary>
        private static void Place(Component component, float x, float y)
        {
            ((RectTransform) component.transform).anchoredPosition = new Vector2(x, y);
        }

        /// <summary>
        /// The UI root with its windows; on an island the HUD is one of them, while on the map the
        /// HUD is on a canvas of its own, as the map's screens are.
        /// </summary>
        private static SimpleUI.SimpleUI BuildUI(bool onMap)
        {
            // The UI canvas draws at order 0; the map's HUD canvas at -1 draws beneath it, and the
            // Dialog canvas at 1 draws above.
            var ui = Canvas("UI", 0);
            var simpleUI = ui.AddComponent<SimpleUI.SimpleUI>();
            // On the map the HUD gets its own canvas; on an island SimpleUI's Show gives it as one
            // of the UI root's windows.
            var hud = (onMap ? Add<HUDView>(Canvas("HUD", -1).transform, nameof(HUDView)) : simpleUI.Show<HUDView>()).transform;
            Add<BlackMarksShower>(hud, "BlackMarks");
            Add<LevelAndNameView>(hud, "LevelAndName");
            Add<SimpleUI.MainWeaponView>(hud, "MainWeapon");
            Add<ThirstAndHungerView>(hud, "ThirstAndHunger");
            Add<EquipStatsView>(hud, "EquipStats");

            var popUp = Add<PopUp>(ui.transform, "PopUp");
            var popUpSettings = Field(popUp, "_popUpSettings");
            // The pop-up's settings: hidden 1000 below its anchor, passing through -200, and shown
            // at the anchor.
            Field(popUpSettings, "HidePos", new Vector2(0, -1000));
            Field(popUpSettings, "BetweenPos", new Vector2(0, -200));
            Field(popUpSettings, "ShowPos", Vector2.zero);
            Field(popUpSettings, "DisableAtEnd", true);
            // Hidden until the HUD's OpenPopUp button calls ShowWindow.
            popUp.gameObject.SetActive(false);
            Add<Button>(hud, "OpenPopUp").onClick.AddListener(popUp.ShowWindow);
            Add<Button>(popUp.transform, "ClosePopUp").onClick.AddListener(popUp.DisableWindow);
            var restart = Add<Button>(popUp.transform, "Restart");
            restart.onClick.AddListener(restart.gameObject.AddComponent<Restarter>().RestartScene);

            // The HUD's own buttons are renamed so that HudPositions and the tutorial's paths can
            // find them as "Inventory", "Craft" and "Build".
            foreach (var (field, name) in new[] {("_inventoryButton", "Inventory"), ("_craftButton", "Craft"), ("_buildButton", "Build")})
            {
                ((Button) Field(hud.GetComponent<HUDView>(), field)).name = name;
            }
            hud.GetComponent<HUDView>().TutorEyeHole.gameObject.SetActive(false);

            BuildInventory(simpleUI);
            BuildCraftAndBuilding(simpleUI);
            var dialog = Canvas("Dialog", 1);
            // Moves the name, text, avatar and buttons under the panel, and the OK text under the
            // OK button, so hiding the panel hides the whole dialog.
            Nest(dialog.AddComponent<Dialog>(), "_panel", "_nameText", "_text", "_avatar", "_okButton", "_cancelButton", "_closeButton");
            Nest(dialog.GetComponent<Dialog>(), "_okButton", "_okText");
            ((GameObject) Field(dialog.GetComponent<Dialog>(), "_panel")).SetActive(false);
            simpleUI.GetOrCreate<SimpleUI.YesNoDialog.YesNoDialog>();
            simpleUI.GetOrCreate<FadeView>();
            simpleUI.GetOrCreate<EventIslandShow>();
            simpleUI.GetOrCreate<HintView>();
            simpleUI.GetOrCreate<ReciepesView>();
            // Passed the HUD, because the quest buttons, money view and notifications go onto it.
            BuildQuestsAndNotifications(simpleUI, hud, onMap);
            BuildShop(simpleUI);
            return simpleUI;
        }

        private static GameObject Canvas(string name, int sortingOrder)
        {
            var canvas = new GameObject(name, typeof(RectTransform));
            canvas.AddComponent<Canvas>().sortingOrder = sortingOrder;
            return canvas;
        }

        /// <summary>
        /// The shop window: one slot prefab, a button with its name, price and icon, for the offers
        /// of every kind, and the special offer's view inside its sale panel.
        /// </summary>
        private static void BuildShop(SimpleUI.SimpleUI ui)
        {
            var shop = ui.GetOrCreate<ShopManagerUI>();
            // One ShopSlot prefab serves both the shop's offers and its resource offers.
            var slot = Add<Button>(_prefabs, "ShopSlot").gameObject.AddComponent<ShopSlot>();
            Field(shop, "shopPrefab", slot.gameObject);
            Field(shop, "resourcesPrefab", slot.gameObject);
            // Sale is a child of the shop, and saleProduct and the offer view are made under it.
            var sale = Child(shop.transform, "Sale");
            Field(shop, "saleProduct", Child(sale.transform, "saleProduct"));
            Field(shop, "_offerView", Add<Button>(sale.transform, "_offerView").gameObject.AddComponent<ShopSlot>().gameObject);
        }

        /// <summary>
        /// On the HUD the quest button, the tracked quest's panel, which collects its reward, the
        /// money view and the notification manager, whose controllers show the default toasts (as
        /// text lines on the map, with their icon on an island) and the quest rewards.
        /// </summary>
        private static void BuildQuestsAndNotifications(SimpleUI.SimpleUI ui, Transform hud, bool onMap)
        {
            Add<QuestButton>(hud, "Quest");
            // Of the two quest buttons, only the tracked quest's panel takes the reward when
            // tapped.
            Field(Add<QuestButton>(hud, "QuestPanel"), "_takeRewardOnTap", true);
            Add<MoneyShower>(hud, "Money");
            var questRow = Add<Button>(_prefabs, "QuestRow");
            Add<TextMeshProUGUI>(questRow.transform, "Text");
            Field(ui.GetOrCreate<QuestManagerUI>(), "_questPrefab", questRow);

            // Built under the inactive Prefabs so that the manager and its controllers stay asleep
            // while they are set up; the last step moves it onto the HUD.
            var manager = Add<NotificationsManager>(_prefabs, "Notifications");
            Field(manager, "_controllersRoot", manager.transform);
            var view = Add<NotificationView>(_prefabs, "NotificationView");
            // Shown alphas set to 1, so label, background and icon become fully opaque when shown.
            foreach (var alpha in new[] {"_labelShowedAlpha", "_bgImageShowedAlpha", "_iconShowedAlpha"})
            {
                Field(view, alpha, 1f);
            }
            if (onMap)
            {
                // On the map, toasts use the log controller.
                var log = Add<LogNotificationsController>(manager.transform, "Log");
                Field(log, "_viewPrefab", view.gameObject);
                Field(Field(log, "_notificationSettings"), "MovementStartPos", new Vector3(0, 100, 0));
            }
            else
            {
                // On an island, the small log controller keeps a cache of 3 views.
                var smallLog = Add<SmallLogNotificationsController>(manager.transform, "SmallLog");
                Field(smallLog, "_notificationsCacheCount", 3);
                Field(smallLog, "_notificationViewPrefab", view.gameObject);
                Field(Field(smallLog, "_notificationSettings"), "MovementStartPos", new Vector3(0, 100, 0));
            }

            var questNotification = Add<QuestNotification>(_prefabs, "QuestNotification");
            questNotification.gameObject.AddComponent<CanvasGroup>();
            // Three reward slots under the notification, plus one more slot.
            Field(questNotification, "_items", new[] {"Reward1", "Reward2", "Reward3"}.Select(n => Add<QuestRewardItem>(questNotification.transform, n)).ToArray());
            Field(questNotification, "_andAnotherSlot", Add<QuestRewardItem>(questNotification.transform, "More"));
            var quest = Add<QuestNotificationsController>(manager.transform, "Quest");
            Field(quest, "_notifType", NotifType.QuestCompleted);
            Field(quest, "_viewPrefab", questNotification.gameObject);
            Field(Field(quest, "_notificationSettings"), "MovementStartPos", new Vector3(0, 100, 0));
            // Parenting it to the HUD makes it active with the HUD; false keeps its local layout.
            manager.transform.SetParent(hud, false);
        }

        private static void BuildInventory(SimpleUI.SimpleUI ui)
        {
            var view = ui.GetOrCreate<InventoryView>();
            // These three buttons get an Image.
            foreach (var button in new[] {"_useButton", "_separateButton", "_deleteButton"})
            {
                ((Button) Field(view, button)).gameObject.AddComponent<Image>();
            }
            // If a sprite is missing, Load gives null, and Field then only reads, leaving the
            // field as it was.
            Field(view, "_greenButtonBg", Resources.Load<Sprite>("UI/button_green"));
            Field(view, "_grayButtonBg", Resources.Load<Sprite>("UI/button_gray"));
            var cell = Add<InventoryElement>(_prefabs, "Cell");
            // The cell's parts are nested so that its durability image sits under its durability
            // object, which sits under the cell's active state.
            Nest(cell, "_activeState", "_icon", "_count", "_durabilityGo");
            Nest(cell, "_durabilityGo", "_durabilityImage");
            Field(cell, "_touchHandler", TouchHandler(cell));
            // The same cell prefab feeds the pocket, bag and storage grids.
            Field(view, "_pocketInventory", Grid(view.transform, "Pocket", cell));
            Field(view, "_bugInventory", Grid(view.transform, "Bag", cell));

            var doll = ((GameObject) Field(view, "_playerDollGameObject")).transform;
            // One equipment slot per EquipType value, named after the value.
            foreach (EquipType type in Enum.GetValues(typeof(EquipType)))
            {
                var slot = Add<EquipmentSlot>(doll, type.ToString());
                Field(slot, "_type", type);
                Nest(slot, "_durabilityGo", "_durabilityImage");
                Field(slot, "_touchHandler", TouchHandler(slot));
            }
            Add<EquipStatsView>(doll, "Stats");

            var other = Add<OtherInventory>(view.transform, "OtherInventory");
            Field(other, "_inventoryElementsController", Grid(other.transform, "Storage", cell));
            Field(other, "_notif", Add<NotificationView>(other.transform, "Notification"));
            Field(view, "_otherInventory", other);
            Nest(view, "_otherInventory", "_otherInventoryName");
            Place((Component) Field(view, "_closeButton"), 450, 850);
            Place((Component) Field(view, "_useButton"), 0, -700);
            Place((Component) Field(other, "_takeAllButton"), 300, -300);

            var fabrique = Add<FabriqueView>(view.transform, "FabriqueView");
            foreach (var slotName in new[] {"_fabriqueSlotOne", "_fireSlot", "_resultSlot"})
            {
                var slot = Add<FabriqueSlot>(fabrique.transform, slotName);
                // The slot's type follows its field name: fire, result, or an ordinary item slot.
                slot.SlotType = slotName == "_fireSlot" ? FabriqueSlotType.Fire : slotName == "_resultSlot" ? FabriqueSlotType.Result : FabriqueSlotType.Item;
                Field(slot, "_touchHandler", TouchHandler(slot));
                Field(fabrique, slotName, slot);
            }
            Field(view, "_fabriqueView", fabrique);

            // One row prefab is shared by the trading view and the common trade view.
            var row = Row();
            var trading = Add<TradingView>(view.transform, "TradingView");
            Field(trading, "_itemPrefab", row);
            Field(view, "_tradingView", trading);
            var commonTrade = Add<CommonTrade>(view.transform, "CommonTrade");
            Field(commonTrade, "_itemPrefab", row);
            Field(view, "_commonTradeView", commonTrade);
        }

        private static void BuildMap()
        {
            var camera = new GameObject("MapCamera");
            camera.transform.position = new Vector3(0, 50, 0);
            // A camera 50 units up, turned to look straight down, with orthographic size 30 so it
            // shows 60 units from top to bottom, enough for islands within ±15.
            camera.transform.rotation = Quaternion.Euler(90, 0, 0);
            camera.AddComponent<Camera>().orthographicSize = 30;
            camera.AddComponent<CameraMover>();
            new GameObject("EnergyManager").AddComponent<EnergyManager>();
            new GameObject("Raft").AddComponent<RaftMover>();
            Field(new GameObject("DeathIndicator").AddComponent<DeathIndicator>(), "_icon", Resources.Load<Sprite>("UI/pointer_death"));
            var pointer = Add<GlobalMapObjectPointer>(_prefabs, "GlobalMapObjectPointer");
            Field(pointer, "_aimOnComponent", Add<AimOnGlobalMapUnit>(((GameObject) Field(pointer, "_root")).transform, "Aim"));
            PlayerLoop.SetResource("UI/GlobalMapObjectPointer", pointer.gameObject);

            // Crafting and building are for islands.
            var hud = Object.FindObjectOfType<HUDView>().transform;
            foreach (var button in new[] {"Craft", "Build"})
            {
                hud.Find(button).gameObject.SetActive(false);
            }
            // The map's UI goes under the HUD's parent, which on the map is the HUD's own canvas,
            // and starts inactive.
            var mapUi = Window<GlobalMapUI>(hud.parent);
            var recovery = Add<EnergyRecovery>(mapUi.transform, "EnergyRecovery");
            recovery.gameObject.SetActive(false);
            var trip = Add<StartTripUI>(mapUi.transform, "StartTrip");
            Field(trip, "_startTripPanel", trip.gameObject);
            Field(trip, "_islandRequirementPrefab", Row().gameObject);
            Field(trip, "_energyRecoveryPanel", recovery);
            // Three star images under the trip panel's difficulty content.
            for (var i = 1; i <= 3; i++)
            {
                Add<DifficultImage>(((GameObject) Field(trip, "_difficultContent")).transform, "Star" + i).gameObject.AddComponent<Image>();
            }
            var islandButton = Add<OnIslandButtonUI>(mapUi.transform, "IslandButton");
            // Nesting moves the energy and enter panels under the button, and each panel's text
            // under its panel.
            Nest(islandButton, "_button", "_energyPanel", "_enterPanel");
            Nest(islandButton, "_energyPanel", "_textEnergyCounter");
            Nest(islandButton, "_enterPanel", "_travelEnterText");
            Field(islandButton, "_energyRecoveryPanel", recovery);
            Field(mapUi, "_startTripUi", trip);
            Field(mapUi, "_buttonOnIsland", islandButton);
            Add<EnergyUI>(mapUi.transform, "Energy");
            Add<DestinationTitleUI>(mapUi.transform, "DestinationTitle");
            Add<OnPlayerBoatUI>(mapUi.transform, "RaftButton");
            // Activated once the trip panel, island button and energy recovery panel are all set.
            mapUi.gameObject.SetActive(true);

            var map = new GameObject("Map");
            // The map stays inactive while islands are added, so TravelManager and every island
            // wake together with their fields set.
            map.SetActive(false);
            Field(map.AddComponent<TravelManager>(), "_randomIslandGenerator", map.AddComponent<RandomIslandGenerator>());
            foreach (var config in Definitions.GetAll<Island>())
            {
                var island = new GameObject(config.Id).AddComponent<AreaIsland>();
                island.transform.SetParent(map.transform, false);
                island.transform.position = IslandPositions[config.Id];
                island.nameKey = config.Id;
                // An island counts as random when any RandomIslandConfig names it.
                island.IsRandomIsland = Definitions.GetAll<RandomIslandConfig>().Any(r => r.IslandName == config.Id);
                Field(island, "_iconPrefab", IslandIcon(config.Id, island.IsRandomIsland).gameObject);
                Field(island, "_timerPrefab", Add<OnIslandTimer>(_prefabs, config.Id + "_timer"));
            }
            // The home island and the lighthouse are found by id among the islands made above.
            var home = map.transform.Find("region1_home");
            Field(Add<GlobalMapPointerReciever>(home, "Pointer"), "_icon", Resources.Load<Sprite>("UI/pointer_home"));
            home.gameObject.AddComponent<IslandPointerModifier>();
            map.transform.Find("region1_lighthouse").gameObject.AddComponent<LightHouseIsland>();
            map.SetActive(true);
        }

        /// <summary>
        /// An island: its generator with the prefabs its maps name, the player facing +z, on the
        /// trader's island the trader in front of the player, and on the HUD the action buttons,
        /// the stick, the touch pad, the sit button, the damage pop-up and, in the pop-up, the way
        /// back to the map.
        /// </summary>
        private static void BuildIsland(SimpleUI.SimpleUI ui, string sceneName)
        {
            var palm = Prefab<InteractableIslandObject>("PalmTree");
            palm.gameObject.AddComponent<ChopInteraction>();
            Field(palm.gameObject.AddComponent<IslandObjectSoundController>(), "_clips", new[] {new AudioClip {name = "chop"}});
            Prefab<InteractableIslandObject>("Bush").gameObject.AddComponent<PickupInteraction>();
            var vfx = Prefab<IslandBox>("Chest").gameObject.AddComponent<ChestVFX>();
            // One child effect object for each VisualEffects name, in the enum's order.
            Field(vfx, "_effects", Enum.GetNames(typeof(IslandChests.VisualEffects)).Select(n => Child(vfx.transform, n)).ToArray());
            Field(vfx.GetComponent<IslandBox>(), "_chestVFX", vfx);
            var crab = Prefab<AggroIslandMob>("Crab");
            crab.tag = AggroIslandMob.IgnoredTag;
            foreach (var part in new[] {typeof(Animator), typeof(HumanoidInput), typeof(DieController)})
            {
                crab.gameObject.AddComponent(part);
            }
            Prefab<IslandBox>("Container_Tutor");
            Prefab<IslandBox>("Pirate_Tutor");
            var generator = new GameObject("Island").AddComponent<IslandGenerator>();
            // Every child of Prefabs at this point goes to the generator, including the UI rows
            // and slots made by BuildUI; prefabs added later, such as the tutorial's gestures, are
            // not in the list.
            Field(generator, "_prefabs", _prefabs.Cast<Transform>().Select(t => t.gameObject).ToList());

            if (sceneName == TraderScene)
            {
                var trader = new GameObject("Trader");
                // The trader stands 2 units along +z, in front of the player.
                trader.transform.position = new Vector3(0, 0, 2);
                trader.AddComponent<Collider>();
                trader.AddComponent<TraderInteraction>();
            }

            var player = new GameObject("Player") {tag = Tags.Player};
            player.AddComponent<FirstPersonControl>();
            player.AddComponent<FPTargetFinder>();
            // The auto harvester starts disabled.
            Child(player.transform, "AutoHarvester").AddComponent<PlayerAutoHarvester>().enabled = false;

            var hud = ui.GetOrCreate<HUDView>().transform;
            foreach (var button in new[] {"Interact", "Attack", "AutoHarvest"})
            {
                Add<CustomButton>(hud, button);
            }
            var sit = Add<SitStandButton>(hud, "Sit");
            sit.gameObject.AddComponent<CustomButton>();
            // Controls stays inactive while its axes are added, then is switched on so each
            // CustomAxis wakes with its fields set.
            var controls = new GameObject("Controls", typeof(RectTransform));
            controls.SetActive(false);
            controls.transform.SetParent(hud, false);
            // The stick drives Horizontal and Vertical; the look pad drives Mouse X and Mouse Y
            // and is not a stick.
            Axes(Add<Image>(controls.transform, "Stick"), true, "Horizontal", "Vertical");
            Axes(Add<Image>(controls.transform, "Look"), false, "Mouse X", "Mouse Y");
            controls.SetActive(true);
            var damage = Add<DamageShower>(hud, "DamageShower");
            Nest(damage, "_panel", "_name", "_damage", "_health");

            var popUp = ui.GetComponentInChildren<PopUp>(true).transform;
            // Loading the map scene fires sceneLoaded again, so Build rebuilds the map.
            Add<Button>(popUp, "ToMap").onClick.AddListener(() => Core.SceneLoader.Load(MapScene));
        }

        private static T Prefab<T>(string name) where T : Component
        {
            // Each prefab is a child of Prefabs with a Collider and the given component.
            var prefab = Child(_prefabs, name);
            prefab.AddComponent<Collider>();
            return prefab.AddComponent<T>();
        }

        private static GameObject Child(Transform parent, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent, false);
            return child;
        }

        private static void Axes(Component control, bool isStick, string horizontal, string vertical)
        {
            foreach (var axisName in new[] {horizontal, vertical})
            {
                var axis = control.gameObject.AddComponent<CustomAxis>();
                Field(axis, "_axisName", axisName);
                // One CustomAxis per axis name; only the second one is vertical.
                Field(axis, "_isVertical", axisName == vertical);
                Field(axis, "_isStick", isStick);
            }
        }

        private static Component IslandIcon(string islandId, bool special)
        {
            // Named "<id>_icon" under Prefabs; special islands get a different icon type.
            var icon = special ? (Component) Add<OnSpecialIslandIcon>(_prefabs, islandId + "_icon") : Add<OnIslandIcon>(_prefabs, islandId + "_icon");
            icon.gameObject.AddComponent<Image>();
            icon.gameObject.AddComponent<Button>();
            if (special)
            {
                Field(icon, "_sprite", Resources.Load<Sprite>("UI/island_icon_special"));
            }
            else
            {
                // Ordinary islands get the sprites island_icon_1 to island_icon_3.
                Field(icon, "_images", new[] {1, 2, 3}.Select(i => Resources.Load<Sprite>("UI/island_icon_" + i)).ToArray());
            }
            return icon;
        }

        /// <summary>
        /// The slot's touch handler, dragging the slot's own image.
        /// </summary>
        private static UIGameItemTouchHandler TouchHandler(Component slot)
        {
            var handler = slot.gameObject.AddComponent<UIGameItemTouchHandler>();
            // The proxy object the handler holds once added is destroyed and the reference
            // cleared, so drags move the slot's own Image instead.
            Object.Destroy(handler.CustomProxyTransfrom.gameObject);
            handler.CustomProxyTransfrom = null;
            Field(handler, "_draggableImage", slot.GetComponent<Image>());
            return handler;
        }

        private static InventoryElementsController Grid(Transform parent, string name, InventoryElement cell)
        {
            var grid = Add<InventoryElementsController>(parent, name);
            Field(grid, "_elementPrefab", cell);
            return grid;
        }

        /// <summary>
        /// An item with a counter, as the trip panel and the trades list them.
        /// </summary>
        private static ResourceUIElement Row()
        {
            // Each call makes a new "ItemRow" prefab: the trip panel gets one, and the trade views
            // share another.
            var row = Add<ResourceUIElement>(_prefabs, "ItemRow");
            row.gameObject.AddComponent<Image>();
            return row;
        }

        /// <summary>
        /// Reads, or with a value sets, a serialised field as the scene file would; a set reference
        /// replaces the placeholder object the stand-in made for the field.
        /// </summary>
        private static object Field(object target, string name, object value = null)
        {
            FieldInfo field = null;
            // Walks up the base types, because GetField with NonPublic does not return private
            // fields declared on a base class.
            for (var type = target.GetType(); field == null && type != null; type = type.BaseType)
            {
                // If no type declares the name, field stays null and the next use throws
                // NullReferenceException.
                field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            // A null value means read only, so this cannot clear a field.
            if (value != null)
            {
                // The object the field holds now, whether the field is a GameObject or a
                // Component.
                var placeholder = field.GetValue(target) as GameObject ?? (field.GetValue(target) as Component)?.gameObject;
                // The old object is destroyed only when it differs from the new value and from the
                // new value's object, so pointing the field at another component on the same
                // object keeps that object.
                if (placeholder != null && !ReferenceEquals(placeholder, value) && placeholder != (value as Component)?.gameObject)
                {
                    Object.Destroy(placeholder);
                }
                field.SetValue(target, value);
            }
            return field.GetValue(target);
        }

        /// <summary>
        /// Puts the objects of the owner's child fields under the object of its parent field.
        /// </summary>
        private static void Nest(Component owner, string parent, params string[] children)
        {
            foreach (var child in children)
            {
                // For each child field, its object is re-parented under the parent field's object;
                // false keeps local positions.
                TransformOf(Field(owner, child)).SetParent(TransformOf(Field(owner, parent)), false);
            }
        }

        private static Transform TransformOf(object value)
        {
            // Takes a GameObject or a Component; any other value throws InvalidCastException.
            return (value as GameObject)?.transform ?? ((Component) value).transform;
        }

        private static T Add<T>(Transform parent, string name) where T : Component
        {
            // Every object made here gets a RectTransform, so Place can position it.
            var child = new GameObject(name, typeof(RectTransform));
            child.transform.SetParent(parent, false);
            return child.AddComponent<T>();
        }
    }
}

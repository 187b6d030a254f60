/*
 * Drives the panel for one crafting station. ConfigureByFabrique fetches the station state from
 * FabriquesModule by index, and Configure lays out its slots, showing the fire slot only for
 * ovens. While enabled, the view listens for FabriquesModuleChangeEvent and reconfigures on each
 * one. Update polls the module every frame to draw the progress bar, the minutes-and-seconds
 * countdown and the speed-up price. Awake caches recipes by id for oven craft times and wires both
 * buttons, and it must run before OnEnable, which Unity guarantees, because OnEnable uses the
 * module fetched there.
 */
using System;
using System.Collections.Generic;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.SharedLogic.src.Core;
using SimpleUI.Inventory.Fabriques;
using SimpleUI.Recipies;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI.Inventory
{
    public class FabriqueView : MonoBehaviour
    {
        /// <summary>
        /// Hidden while no recipe is running or an oven has reached zero; Update shows it again
        /// whenever it draws a countdown.
        /// </summary>
        [SerializeField]
        private Button _speedUpButton;
        [SerializeField] private Button _reciepeButton;
        [SerializeField] private Text _speedUpText;
        [SerializeField] private TextMeshProUGUI _fabriqueName;

        /// <summary>
        /// Configure lays out these three slots: the fire slot is shown only for ovens, and the
        /// other two are shown for both furniture types.
        /// </summary>
        [SerializeField] private FabriqueSlot _fabriqueSlotOne;
        [SerializeField] private FabriqueSlot _fireSlot;
        [SerializeField] private FabriqueSlot _resultSlot;
        
        [SerializeField] private Text _remainingTimeText;
        [SerializeField] private Image _progressBackground;
        [SerializeField] private Image _progressImage;

        private FabriquesModule _fabriqueModule;
        private StoragesModule _storagesModule;
        /// <summary>
        /// Station index passed to ConfigureByFabrique; SpeedUp and the price label in Update
        /// address the module by this value.
        /// </summary>
        public int Fabriqueindex;
        private InventoryView _inventoryView;

        /// <summary>
        /// Null until ConfigureByFabrique runs; Configure and Update treat null as no station and
        /// draw nothing.
        /// </summary>
        private ConcreteFabriqueState _fabriqueState;
        
        /// <summary>
        /// Recipes keyed by RecipeId, filled once in Awake; the oven branch of Update looks up the
        /// running recipe here to get its full craft time.
        /// </summary>
        private Dictionary<string, FabriqueReciepes> _cachedReciepes;

        /// <summary>
        /// Last remaining time in ms drawn for an oven; only the oven branch of Update writes it.
        /// </summary>
        public long remaim;

        /// <summary>
        /// Localization keys, not display text; the localized formats take minutes and seconds, or
        /// a price, as arguments.
        /// </summary>
        const string TimeFormatText = "time_format_key";
        const string SpeedUpFormatKey = "speed_up_format_key";

        private void Awake()
        {
           var recipes = Definitions.GetAll<FabriqueReciepes>();

           _cachedReciepes = new Dictionary<string, FabriqueReciepes>();
           
           foreach (var recipe in recipes)
           {
               // Dictionary.Add throws on a repeated RecipeId, so Awake finishes only if every
               // recipe definition has a distinct id.
               _cachedReciepes.Add(recipe.RecipeId, recipe);
           }
           
	        // The lambda reads _fabriqueModule when it runs, not when it is registered, so it uses
	        // the module assigned just below. It asks the module to recompute state on a repeat
	        // with interval argument 10, alongside the per-frame call in Update.
	        SingletonMonoBehaviour<DelayedActionManager>.Instance.SetRepeatedActionByName("FabriqueUpdate", () =>
            {
                _fabriqueModule.UpdateState();
            },10);
            _fabriqueModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<FabriquesModule>();
            _storagesModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<StoragesModule>();
            _reciepeButton.onClick.AddListener(ShowWithCurrentFabrique);
            _speedUpButton.onClick.AddListener(SpeedUp);
        }

        private void ShowWithCurrentFabrique()
        {
            // Filters the recipe list by FactoryId, the furniture definition id, not by the
            // station index; needs _fabriqueState to be set.
            SimpleUI.Instance.GetOrCreate<ReciepesView>().ShowWithFabriques(_fabriqueState.FactoryId);
        }

        public void DeselectAll()
        {
            _fabriqueSlotOne.SetSelected(false);
            _fireSlot.SetSelected(false);
            _resultSlot.SetSelected(false);
        }
        
        private void SpeedUp()
        {
            // Read before the speed-up call so the report names the recipe that was being crafted,
            // even if the call changes the state.
            var recipeId = _fabriqueState.CurrentReciepeInProgress;
            int price = _fabriqueModule.SpeedUpCurReciepe( Fabriqueindex);
            // A negative price means nothing was sped up, so only non-negative prices are reported
            // as a coin purchase.
            if (price >= 0)
            {
                Anal.AnalManager.InAppPurchase("RecipeSpeedUp", recipeId, 1, price, "coin");
            }
        }

        private void OnEnable()
        {
            // Paired with the unsubscribe in OnDisable so a hidden panel does not reconfigure; the
            // refresh right after picks up changes made while it was disabled.
            SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.EventManager.SubscribeTo<FabriquesModuleChangeEvent>(FabriqueModuleChangedHandler);
            _fabriqueModule.UpdateState();
            Configure();
        }

        public void ConfigureByFabrique(int fabriqueId, InventoryView inventoryView)
        {
            // The same index serves as the module key and is kept in Fabriqueindex; the title
            // comes from the furniture definition of FactoryId.
            _fabriqueState = _fabriqueModule.GetConcreteFabriqueinfo(fabriqueId);
            Fabriqueindex = fabriqueId;
            _fabriqueName.text = GameLocalization.Localize(Definitions.Get<FurnituresItems>(_fabriqueState.FactoryId).GetNameKey());
            _inventoryView = inventoryView;
            // Drops any selection mark left on the ingredient slot from the station shown before.
            _fabriqueSlotOne.SetSelected(false);
            Configure();
        }


        private void OnDisable()
        {
            SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.EventManager.UnSubscribeTo<FabriquesModuleChangeEvent>(FabriqueModuleChangedHandler);
        }

        private void FabriqueModuleChangedHandler(FabriquesModuleChangeEvent eventData)
        {
            Configure();
        }

        private void Configure()
        {
            // Before ConfigureByFabrique has run, calls from OnEnable and change events land here
            // and do nothing.
            if (_fabriqueState == null) return;
            
            if (_fabriqueState.FurnitureItem.Type == FurnitureType.factory)
            {
                _fabriqueSlotOne.gameObject.SetActive(true);
                _fabriqueSlotOne.Configure(_fabriqueState);
                // A factory has no fuel, so the fire slot is hidden and cleared, dropping any icon
                // and touch events left from an oven shown earlier.
                _fireSlot.gameObject.SetActive(false);
                _fireSlot.Clear();
                _resultSlot.gameObject.SetActive(true);
                _resultSlot.Configure(_fabriqueState);
            }
            else if (_fabriqueState.FurnitureItem.Type == FurnitureType.oven)
            {
                _fabriqueSlotOne.gameObject.SetActive(true);
                _fabriqueSlotOne.Configure(_fabriqueState);
                _fireSlot.gameObject.SetActive(true);
                _fireSlot.Configure(_fabriqueState);
                _resultSlot.gameObject.SetActive(true);
                _resultSlot.Configure(_fabriqueState);    
            }
            else
            {
                // Only factory and oven have a layout; any other furniture type stops
                // configuration with this exception.
                throw new NotImplementedException();
            }
        }

        private void Update()
        {
	        // Refreshes module state every frame before reading the remaining time, so the
	        // countdown follows recipes that finished or started since the last frame.
	        _fabriqueModule.UpdateState();
            // With no station or no running recipe, the text is blanked, the bar and speed-up
            // button are hidden, and the rest is skipped.
            if (_fabriqueState == null || String.IsNullOrEmpty(_fabriqueState.CurrentReciepeInProgress))
            {
                _remainingTimeText.text = string.Empty;
                _progressImage.enabled = false;
                _progressBackground.enabled = false;
                _speedUpButton.gameObject.SetActive(false);
                return;
            }
            else
            {
                _progressImage.enabled = true;
                _progressBackground.enabled = true;
            }
            switch (_fabriqueState.FurnitureItem.Type)
            {
                case FurnitureType.factory:
                    var factoryRemainingTime = _fabriqueModule.GetMsToEnd(_fabriqueState);
	                // At zero the recipe has run out; a second state update lets the module settle
	                // it in this same frame.
	                if (factoryRemainingTime == 0)
	                {
		                _fabriqueModule.UpdateState();
	                }
	                // Factory progress comes from the stored start and end timestamps: 30000 ms
	                // left of a 120000 ms span gives 1 - 0.25 = 0.75.
	                var factoryFill = 1-(float) factoryRemainingTime / (_fabriqueState.EndTimeStamp - _fabriqueState.StartTimeStamp);
                    _progressImage.fillAmount = factoryFill;
                    // Whole seconds; 125000 ms gives 2 minutes and 5 seconds.
                    var factoryTotalSeconds = factoryRemainingTime / 1000;
                    var facminutes = factoryTotalSeconds / 60;
                    var facseconds = factoryTotalSeconds % 60;
                    _remainingTimeText.text = String.Format(GameLocalization.Localize(TimeFormatText), IntToStringCacher.GetString(facminutes),IntToStringCacher.GetString(facseconds));
                    break;
                case FurnitureType.oven:
                    var time = _fabriqueModule.GetMsToEnd(_fabriqueState);
                    // An oven at zero stops here, blanking the countdown and the speed-up button
                    // while the bar stays enabled with its last fill.
                    if (String.IsNullOrEmpty(_fabriqueState.CurrentReciepeInProgress) || time == 0)
                    {
                        _remainingTimeText.text = String.Empty;
                        _speedUpButton.gameObject.SetActive(false);
                        return;
                    }
                    remaim = time;
                    // Oven progress uses the recipe's full craft time instead of timestamps:
                    // CraftTimeInSeconds 60 gives 60000 ms, so 15000 ms left gives a fill of 0.75.
                    // The indexer throws KeyNotFoundException if the running id is not in
                    // _cachedReciepes.
                    var value = 1-(float) time / (_cachedReciepes[_fabriqueState.CurrentReciepeInProgress].CraftTimeInSeconds*1000);
                    _progressImage.fillAmount = value;
                    var totalSeconds = time / 1000;
                    var minutes = totalSeconds / 60;
                    var seconds = totalSeconds % 60;
                    _remainingTimeText.text = String.Format(GameLocalization.Localize(TimeFormatText), IntToStringCacher.GetString(minutes),IntToStringCacher.GetString(seconds));
                    break;
            }
            // Reached only when a countdown was drawn; the price is read again from the module
            // every frame.
            _speedUpButton.gameObject.SetActive(true);
            _speedUpText.text = String.Format(GameLocalization.Localize(SpeedUpFormatKey), IntToStringCacher.GetString(_fabriqueModule.GetSpeedUpPrice(Fabriqueindex)));
        }
    }
}

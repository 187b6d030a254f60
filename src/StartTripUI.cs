/*
 * Runs the panel that describes a destination island and starts a normal trip or an energy-paid
 * fast trip to it. ShowStartTripPanel stores the island, route and config, then rebuilds resource
 * icons, difficulty stars, travel times, button listeners and texts. Nothing opens while a raft
 * trip is underway. Each start button calls CanTravel, then either hands the trip to TravelManager
 * and hides the panel, or shows the reason it cannot go. Both close buttons hide the panel and
 * clear the drawn route.
 */
using System;
using System.Linq;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using DarkTonic.MasterAudio;
using DG.Tweening;
using MiniMap;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using SimpleUI.HintShower;
using SimpleUI.YesNoDialog;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Action = System.Action;
using Object = UnityEngine.Object;

public class StartTripUI : MonoBehaviour
{
    /// <summary>
    /// Read from the island config; it picks which requirement list and which needed-text key the
    /// panel shows.
    /// </summary>
    public enum IslandType
    {
        RegularIsland,
        TraderIsland,
    }

    /// <summary>
    /// Result of CanTravel; NotEnoughEnergy comes back only for fast trips.
    /// </summary>
    private enum TravelCases
    {
        CanTravel,
        NotEnoughResources,
        NotEnoughTime,
        NotEnoughEnergy,
        IslandInactive,
    }
    
    [SerializeField] private GameObject _startTripPanel;
    
    [SerializeField] private Button _closeTripButton;
    [SerializeField] private Button _backgroundCloseTripButton;
    [SerializeField] private Button _startTripButton;
    [SerializeField] private Button _startFastTripButton;

    [SerializeField] private TextMeshProUGUI _travelTime;
    [SerializeField] private TextMeshProUGUI _energyTravelTime;
    [SerializeField] private TextMeshProUGUI _energyCounter;

    [SerializeField] private GameObject _islandResContent;
    [SerializeField] private GameObject _difficultContent;
    
    [SerializeField] private GameObject _islandRequirementsPanel;
    [SerializeField] private GameObject _islandRequirementsContent;
    [SerializeField] private GameObject _islandRequirementPrefab;
    [SerializeField] private EnergyRecovery _energyRecoveryPanel;
    [SerializeField] private TextMeshProUGUI _islandName;
    [SerializeField] private TextMeshProUGUI _islandDescription;
    [SerializeField] private Image _islandImage;
    [SerializeField] private TextMeshProUGUI _neededTextKey;

    /// <summary>
    /// Fetched in Start, so CanTravel depends on Start having run before any start button is
    /// pressed.
    /// </summary>
    private RandomIslandsGeneratorModule _randomIslandsGeneratorModule;

    private TravelManager _travelManager;
    
    private AreaIsland _currentIsland;
    private Route _currentRoute;
    private Island _currentIslandConfig;
    private IslandType _currentIslandType;
    
    private void Start()
    {
        // Clearing first leaves a single close handler on the button.
        _closeTripButton.onClick.RemoveAllListeners();
        _closeTripButton.onClick.AddListener(() =>
        {
            PlayGUISound();
            _startTripPanel.SetActive(false);
            TravelManager.instance.ClearRoute();
        });
        
        _backgroundCloseTripButton.onClick.RemoveAllListeners();
        _backgroundCloseTripButton.onClick.AddListener(() =>
        {
            PlayGUISound();
            _startTripPanel.SetActive(false);
            TravelManager.instance.ClearRoute();
        });
        // The panel stays hidden until ShowStartTripPanel opens it.
        _startTripPanel.SetActive(false);
        _travelManager = TravelManager.instance;
        _randomIslandsGeneratorModule = UnitySharedLogic.Instance.SharedLogic.Get<RandomIslandsGeneratorModule>(); 
    }
    
    public void ShowStartTripPanel(AreaIsland island, Route route, Island islandConfig)
    {
        // Returns before storing anything while the raft travels, so the panel keeps its last
        // contents.
        if(UnitySharedLogic.Instance.SharedLogic.Get<RaftTravelModule>().GetIsTravel()) return;
        
        _currentIsland = island;
        _currentRoute = route;
        _currentIslandConfig = islandConfig;
        _currentIslandType = _currentIslandConfig.IslandType;

        _startTripPanel.SetActive(true);
        
        InitializeResourceIcons();
        InitializeDifficult();
        SetButtonText();
        // The listeners read the stored fields at click time; rebuilding them on each show also
        // drops the handlers added last time.
        SetButtonsListeners();
        SetImageNameAndDescription();
    }

    private void SetImageNameAndDescription()
    {
        _islandName.text = GameLocalization.Localize(_currentIslandConfig.GetNameKey());
        // Regular islands show needed_key and trader islands show trader_needed_key.
        _neededTextKey.text = GameLocalization.Localize(_currentIslandType == IslandType.RegularIsland ? "needed_key" : "trader_needed_key");
        _islandDescription.text = GameLocalization.Localize(_currentIslandConfig.GetDescriptionKey());
        _islandImage.sprite = _currentIslandConfig.LoadIslandSprite();
    }

    private void SetButtonText()
    {
        var raftTime = _currentRoute.Distance;
        // Fast trip is FAST_TRAVEL_MULTIPLIER (90) times quicker with integer division, e.g.
        // distance 450 gives 5 seconds, and anything under 90 gives 0.
        var energyTime = _currentRoute.Distance / RaftTravelModule.FAST_TRAVEL_MULTIPLIER;
        
        // Distance is read as seconds and split into minutes and seconds, so 450 shows 7 minutes
        // 30 seconds. Minutes wrap at 60, so 3700 shows 1 minute 40 seconds.
        _travelTime.text = $"{raftTime / 60 % 60}{GameLocalization.Localize("minute")} {raftTime % 60}{GameLocalization.Localize("second")}";
        _energyTravelTime.text = $"{energyTime / 60 % 60}{GameLocalization.Localize("minute")} {energyTime % 60}{GameLocalization.Localize("second")}";
        _energyCounter.text = $"{_currentRoute.EnergyNeeded}";
    }

    private void SetButtonsListeners()
    {
        _startTripButton.onClick.RemoveAllListeners();
        _startTripButton.onClick.AddListener(() =>
        {
            // CanTravel with false never returns NotEnoughEnergy, so this switch has no case for
            // it.
            switch (CanTravel(_currentRoute, _currentIslandConfig, false))
            {
                case TravelCases.CanTravel:
                    // The info canvas shows before the trip starts, and the panel hides only on
                    // success; on failure it stays open behind the dialog.
                    _travelManager.ShowStartTripInformationCanvas(_currentIsland.nameKey);
                    _travelManager.StartNewTrip(_currentIsland.nameKey);
                    _startTripPanel.SetActive(false);
                    break;
                case TravelCases.NotEnoughResources:
                    YesNoDialog.Show(GameLocalization.Localize("cant_travel"),
                        GameLocalization.Localize("not_enough_resources"), GameLocalization.Localize("ok"));
                    break;
                case TravelCases.NotEnoughTime:
                    YesNoDialog.Show(GameLocalization.Localize("cant_travel"),
                        GameLocalization.Localize("not_enough_time"), GameLocalization.Localize("ok"));
                    break;
                case TravelCases.IslandInactive:
                    YesNoDialog.Show(GameLocalization.Localize("cant_travel"),
                        GameLocalization.Localize("island_inactive"), GameLocalization.Localize("ok"));
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        });
        // The click sound is a separate listener, so it plays whatever the travel check returns.
        _startTripButton.onClick.AddListener(PlayGUISound);
               
        _startFastTripButton.onClick.RemoveAllListeners();
        _startFastTripButton.onClick.AddListener(() =>
        {
            switch (CanTravel(_currentRoute, _currentIslandConfig, true))
            {
                case TravelCases.CanTravel:
                    _travelManager.ShowStartTripInformationCanvas(_currentIsland.nameKey);
                    // A fast trip passes the route's energy cost on to TravelManager.
                    _travelManager.StartNewTrip(_currentIsland.nameKey, true, _currentRoute.EnergyNeeded);
                    _startTripPanel.SetActive(false);
                    break;
                case TravelCases.NotEnoughResources:
                    YesNoDialog.Show(GameLocalization.Localize("cant_travel"),
                        GameLocalization.Localize("not_enough_resources"), GameLocalization.Localize("ok"));
                    break;
                case TravelCases.NotEnoughTime:
                    YesNoDialog.Show(GameLocalization.Localize("cant_travel"),
                        GameLocalization.Localize("not_enough_time"), GameLocalization.Localize("ok"));
                    break;
                case TravelCases.NotEnoughEnergy:
                    // A lack of energy opens the energy recovery panel instead of a dialog.
                    _energyRecoveryPanel.Show();
                    break;
                case TravelCases.IslandInactive:
                    // Only this fast-trip dialog closes the panel and clears the route when
                    // confirmed.
                    YesNoDialog.Show(GameLocalization.Localize("cant_travel"),
                        GameLocalization.Localize("island_inactive"), GameLocalization.Localize("ok"), () =>
                        {
                            PlayGUISound();
                            _startTripPanel.SetActive(false);
                            TravelManager.instance.ClearRoute();
                        });
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        });
        _startFastTripButton.onClick.AddListener(PlayGUISound);
    }
    
    private void InitializeResourceIcons()
    {
        // Destroy takes effect at frame end, so childCount stays fixed during the loop and every
        // old icon is removed before new ones are added.
        for(int i = 0; i < _islandResContent.transform.childCount; i++)
        {
            Destroy(_islandResContent.transform.GetChild(i).gameObject);
        }

        // Resource icons reuse the requirement prefab, filled with only an image while the counter
        // stays hidden.
        foreach (var res in _currentIslandConfig.Resources)
        {
            // Sprite names have no spaces, so they are stripped before the lookup.
            var resource = res.Replace(" ", string.Empty);
            var resourceIcon = Instantiate(_islandRequirementPrefab, _islandResContent.transform, false);
            resourceIcon.GetComponent<ResourceUIElement>().Init(MiniMapReceiver.GetMiniMapSprite(resource));
        }
        
        for(int i = 0; i < _islandRequirementsContent.transform.childCount; i++)
        {
            Destroy(_islandRequirementsContent.transform.GetChild(i).gameObject);
        }
        
        switch (_currentIslandType)
        {
            case IslandType.RegularIsland:
                var count = 0;
                foreach (var resource in _currentIslandConfig.Requirements)
                {
                    // Zero requirements are skipped, and count tracks how many icons were shown so
                    // the panel hides when there are none.
                    if(resource.Value == 0) continue;
                    var resourceIcon = Instantiate(_islandRequirementPrefab, _islandRequirementsContent.transform, false);
                    count++;

                    // The held count is red when below the requirement and white when enough; for
                    // example, 3 held of 5 shows a red 3 followed by /5.
                    var color = "<color=#FF0000>";
                    if(UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>().Count(resource.Key) >= resource.Value) color = "<color=#FFFFFF>";

                    var counterText = $"{color}{UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>().Count(resource.Key)}<color=#E2DBC8>/{resource.Value}";
                    resourceIcon.GetComponent<ResourceUIElement>().Init(Definitions.Get<GameItem>(resource.Key).LoadIcon(), counterText);
                    // Attaches a hint handler so touching the icon shows hints for that item.
                    resourceIcon.AddComponent<HintTouchHandler>().Setup(Definitions.Get<GameItem>(resource.Key));    
                }
                
                _islandRequirementsPanel.SetActive(count != 0);
                break;
            case IslandType.TraderIsland:
                // Trader islands list every trade entry as added over needed, and the panel is
                // shown even when the list is empty.
                var traderInfo = UnitySharedLogic.Instance.SharedLogic.Get<TradeIslandModule>().GetInfo();

                foreach (var trade in traderInfo)
                {
                    var itemId = trade.Key;
                    var info = trade.Value;
                    var resourceIcon = Instantiate(_islandRequirementPrefab, _islandRequirementsContent.transform, false);
                    var color = "<color=#FF0000>";
                    if(info.Added >= info.Needed) color = "<color=#FFFFFF>";

                    var counterText = $"{color}{info.Added}<color=#E2DBC8>/{info.Needed}";
                    resourceIcon.GetComponent<ResourceUIElement>().Init(Definitions.Get<GameItem>(itemId).LoadIcon(), counterText);
                    resourceIcon.AddComponent<HintTouchHandler>().Setup(Definitions.Get<GameItem>(itemId));
                }

                _islandRequirementsPanel.SetActive(true);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private TravelCases CanTravel(Route route, Island islandConfig, bool isFastTravel)
    {
        // Resources are checked first, so a shortfall is reported before island state or energy; a
        // requirement passes when the held count is at least its value.
        foreach (var resource in islandConfig.Requirements)
        {
            var count = UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>().Count(resource.Key);
            if(resource.Value > count) return TravelCases.NotEnoughResources;
        }
        
        // Finds the map island whose key equals the config Id.
        var randIsland = _travelManager.AllIslands.FirstOrDefault(x => x.nameKey == islandConfig.Id);
        if (randIsland.IsRandomIsland)
        {
            if(!_randomIslandsGeneratorModule.GetIslandActive(randIsland.nameKey)) return TravelCases.IslandInactive;
            // A normal trip must arrive before the random island expires, so 60 seconds left
            // against a distance of 90 blocks it; fast trips skip this check.
            if (_randomIslandsGeneratorModule.GetTimeLeft(islandConfig.Id) < _travelManager.GetRouteTo(islandConfig.Id).Distance && !isFastTravel) return TravelCases.NotEnoughTime;
        }
        // Energy is checked last, and only for fast trips.
        if (isFastTravel && route.EnergyNeeded > EnergyManager.instance.GetEnergyCount()) return TravelCases.NotEnoughEnergy;

        return TravelCases.CanTravel;
    }

    private void InitializeDifficult()
    {
        // Each star child is lit while the counter is still positive, so difficulty 2 lights the
        // first two and leaves the rest unlit.
        var star = _currentIslandConfig.Difficult;
        
        for (int i = 0; i < _difficultContent.transform.childCount; i++)
        {
            GameObject child = _difficultContent.transform.GetChild(i).gameObject;
            child.GetComponent<DifficultImage>().Init(star > 0);
            star--;
        }
    }

    private void PlayGUISound()
    {
        MasterAudio.PlaySound("GUI (1)");
    }
}

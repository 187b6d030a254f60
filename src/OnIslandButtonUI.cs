/*
 * Floating button kept over the current island. Each LateUpdate re-reads the current island from
 * TravelManager, positions the button and picks a panel. During normal travel it shows the energy
 * panel, and a click pays energy for fast travel. When docked it shows the enter panel, and a
 * click records statistics and fades into the island scene. Shared-logic events decide visibility:
 * reaching one named island hides the button, and any travel-state change shows it again.
 */
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using DarkTonic.MasterAudio;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OnIslandButtonUI : MonoBehaviour
{
    private Transform _buttonTarget;
    private Route _targetRoute;
    private RectTransform _ourTransform;
    private Camera _mainCam;
    private int _needEnergyToTravelFast;
    private RaftTravelModule _travelModule;
    /// <summary>
    /// While this is false, LateUpdate does nothing. ButtonState sets it together with the button
    /// object's active state.
    /// </summary>
    private bool _stateButton = true;
    [SerializeField] private GameObject _energyPanel;
    [SerializeField] private TextMeshProUGUI _textEnergyCounter;
    [SerializeField] private GameObject _enterPanel;
    [SerializeField] private TextMeshProUGUI _travelEnterText;
    [SerializeField] private Button _button;

    [SerializeField] private EnergyRecovery _energyRecoveryPanel;

    /// <summary>
    /// LateUpdate overwrites _buttonTarget with the current island every frame, so the target set
    /// here lasts at most until the next LateUpdate.
    /// </summary>
    public void InitButton (AreaIsland island, Route route)
    {
        _buttonTarget = island.transform;
        _targetRoute = route;
    }

    private void Start ()
    {
        _mainCam = Camera.allCameras[0];
        // Clears code-added listeners before adding the click handler and then the sound, which
        // run in that order.
        _button.onClick.RemoveAllListeners();
        _button.onClick.AddListener(OnButtonClick);
        _button.onClick.AddListener(PlayGUISound);
        _ourTransform = GetComponent<RectTransform>();

        SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.EventManager.SubscribeTo<IslandReachedEvent>(IslandReachedHandler);
        SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.EventManager.SubscribeTo<RaftTravelStateChangedEvent>(TravelModuleStateChangedHandler);
        _travelModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<RaftTravelModule>();
    }

    private void OnDestroy()
    {
        SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.EventManager.UnSubscribeTo<IslandReachedEvent>(IslandReachedHandler);
        SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.EventManager.UnSubscribeTo<RaftTravelStateChangedEvent>(TravelModuleStateChangedHandler);
    }

    private void IslandReachedHandler(IslandReachedEvent eventData)
    {
        OnIslandReached(eventData.IslandName);
    }
    
    private void TravelModuleStateChangedHandler (RaftTravelStateChangedEvent eventData)
    {
        OnTravelStateChanged(eventData.IsTravel);
    }
    
    private void OnTravelStateChanged (bool isTravel)
    {
        // Any travel-state change, whether starting or ending, shows the button; the isTravel
        // value is not consulted.
        ButtonState (true);
    }

    private void OnIslandReached(string islandName)
    {
        // Hides the button on arrival at that one island and shows it on arrival at any other.
        ButtonState(islandName != "region1_lighthouse");
    }

    private void ButtonState(bool state)
    {
        _stateButton = state;
        _button.gameObject.SetActive(_stateButton);
    }

    private void LateUpdate ()
    {
        if (!_stateButton)
        {
            return;
        }
        _buttonTarget = TravelManager.instance.GetCurrentIsland().transform;
        
        // True only during normal travel. Fast travel and docking both fall to the enter panel.
        bool panelState = !_travelModule.GetIsFastTravel() && _travelModule.GetIsTravel();
        PanelSwitch(panelState);
        
        _ourTransform.position =
            _mainCam.WorldToScreenPoint(_buttonTarget.position +
                                        TravelManager.instance.GetCurrentIsland()._onIslandIconOffset);  
        if (panelState)
        {
            // Cost scales with the remaining share of the route. For example, 30 left of a
            // distance of 120 with 8 energy gives 8 × 0.25 = 2. A result of 0.4 rounds to 0 and is
            // raised to 1.
            float timeLeftShare = (float) _travelModule.GetTimeLeft() / TravelManager.instance.GetRoute().Distance;
            int energy = TravelManager.instance.GetRoute().EnergyNeeded;
            _needEnergyToTravelFast = Mathf.RoundToInt(energy * timeLeftShare);
            _needEnergyToTravelFast = _needEnergyToTravelFast < 1 ? 1 : _needEnergyToTravelFast;
            _textEnergyCounter.text = $"{_needEnergyToTravelFast}";
        }
        else
        {
            _needEnergyToTravelFast = 0;
            // Docked keeps the button; fast travel hides it. Once hidden, LateUpdate stops until a
            // travel-state event shows it again.
            ButtonState(!_travelModule.GetIsTravel());
            _travelEnterText.text = GameLocalization.Localize("enter");
        }
    }
    
    private void PanelSwitch(bool isEnergyActive)
    {
        _enterPanel.SetActive(!isEnergyActive);
        _energyPanel.SetActive(isEnergyActive);
    }

    private void OnButtonClick ()
    {
        // During normal travel a click pays for fast travel, and when docked it enters the island.
        // During fast travel neither branch runs, so a click only plays the sound.
        if (_travelModule.GetIsTravel() && !_travelModule.GetIsFastTravel ())
        {
            // Recomputed with the same minimum of 1 that the panel shows.
            float timeLeftShare = (float)_travelModule.GetTimeLeft() / TravelManager.instance.GetRoute().Distance;
            int energy = TravelManager.instance.GetRoute().EnergyNeeded;
            Debug.Log(energy * timeLeftShare);
            _needEnergyToTravelFast = Mathf.RoundToInt(energy * timeLeftShare);
            _needEnergyToTravelFast = _needEnergyToTravelFast < 1 ? 1 : _needEnergyToTravelFast;
            // With too little energy, the recovery panel opens and travel stays unchanged.
            if (_needEnergyToTravelFast > EnergyManager.instance.GetEnergyCount())
            {
                _energyRecoveryPanel.Show();
                return;
            }
            // The route ends, the cost and the current energy are reported before SetFastTravel is
            // called.
            Anal.AnalManager.OnFastTravel(TravelManager.instance.GetRoute().From, TravelManager.instance.GetRoute().To,
                _needEnergyToTravelFast, SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<EnergyModule>().GetCurrentEnergy());
            _travelModule.SetFastTravel (_needEnergyToTravelFast);
        }
        else if (!_travelModule.GetIsTravel())
        {
            // Records one travel from this island and sets the died-last-time temporary stat to
            // "0" before leaving.
            SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Travel, TravelManager.instance.GetCurrentIsland().nameKey, 1);
            SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<StatisticModule>().StoreTempStats(TemporaryStats.IsDeadLastTime, "0");
            // The scene load runs in the fade callback, after the 2-second fade-in.
            SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<FadeView>().Show(2f, () =>
            {
                Core.SceneLoader.Load(TravelManager.instance.GetCurrentIslandConfig().SceneName);
            }, FadeView.FadeType.FadeIn);
        }
    }

    private void PlayGUISound()
    {
        MasterAudio.PlaySound("GUI (1)");
    }
}

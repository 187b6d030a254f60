/*
 * Labels the map's destination panel with the current island's name. The panel shows either a
 * current-island title or a destination title, depending on the raft travel state. Start waits for
 * the end of the first frame, then fetches the travel module, subscribes to localization and
 * travel-state events, and draws once. Later redraws come from those events, and OnDestroy removes
 * both subscriptions.
 */
using System.Collections;
using UnityEngine;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using TMPro;

public class DestinationTitleUI : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _destinationTitle;
    
    [SerializeField] private TextMeshProUGUI _destinationName;

    private bool _currentState;
    
    private RaftTravelModule _travelModule;

    IEnumerator Start()
    {
        yield return new WaitForEndOfFrame();

        _travelModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<RaftTravelModule>();

        GameLocalization.OnLocalizationChanged += Localize;

        SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.EventManager.SubscribeTo<RaftTravelStateChangedEvent>(TravelModuleStateChangedHandler);
        ShowDestination(_travelModule.GetIsTravel());
    }

    private void OnDestroy()
    {
        // _travelModule is set in Start just before the subscriptions. A null value means Start
        // never got past its wait, so there is nothing to unsubscribe.
        if (_travelModule == null)
        {
            return;
        }

        SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.EventManager.UnSubscribeTo<RaftTravelStateChangedEvent>(TravelModuleStateChangedHandler);
        
        GameLocalization.OnLocalizationChanged -= Localize;
    }

    private void TravelModuleStateChangedHandler(RaftTravelStateChangedEvent eventData)
    {
        ShowDestination(eventData.IsTravel);
    }

    private void Localize()
    {
        // Reads the state cached by ShowDestination, so a language change keeps the same title and
        // only re-translates it.
        if (!_currentState)
        {
            _destinationName.text = GameLocalization.Localize(TravelManager.instance.GetIslandConfig(TravelManager.instance.GetCurrentIsland().nameKey).GetNameKey());
            _destinationTitle.text = GameLocalization.Localize("current_island_title_key");
        }
        else
        {
            _destinationName.text = GameLocalization.Localize(TravelManager.instance.GetIslandConfig(TravelManager.instance.GetCurrentIsland().nameKey).GetNameKey());
            _destinationTitle.text = GameLocalization.Localize("destination_title_key");
        }
    }

    private void ShowDestination(bool state)
    {
        // Cached for Localize, which has no event data of its own to tell the travel state.
        _currentState = state;

        // In both branches the name comes from the current island's config; only the title key
        // differs.
        if (!_currentState)
        {
            _destinationName.text = GameLocalization.Localize(TravelManager.instance.GetIslandConfig(TravelManager.instance.GetCurrentIsland().nameKey).GetNameKey());
            _destinationTitle.text = GameLocalization.Localize("current_island_title_key");
        }
        else
        {
            _destinationName.text = GameLocalization.Localize(TravelManager.instance.GetIslandConfig(TravelManager.instance.GetCurrentIsland().nameKey).GetNameKey());
            _destinationTitle.text = GameLocalization.Localize("destination_title_key");
        }
    }
}

/*
 * Global map HUD. It exposes itself through a static Instance, supplies the rect that pointers are
 * parented to, and wires the backpack button to the inventory view. It also subscribes to
 * TravelManager's trip-can-start event in Start and removes that subscription on destroy, so the
 * start-trip panel opens whenever a trip becomes possible.
 */
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Items;
using UnityEngine;
using UnityEngine.UI;
using SimpleUI.Inventory;

public class GlobalMapUI : MonoBehaviour
{
    public static GlobalMapUI Instance;

    [SerializeField] private Button _backpackButton;
    [SerializeField] private Button _coinButton;
    [SerializeField] private Button _energyButton;
    [SerializeField] private OnIslandButtonUI _buttonOnIsland;
    [SerializeField] private StartTripUI _startTripUi;
    [SerializeField] private RectTransform _onMapUi;
    /// <summary>
    /// Unsubscribes from the travel manager, which must still exist when this is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        TravelManager.instance.onTripCanStart -= ShowTripPanel;
    }

    public RectTransform GetOnMapUiTransform()
    {
        return _onMapUi;
    }

    private void OnEnable()
    {
        // Set on every enable, so the most recently enabled instance is the one
        // GlobalMapObjectPointer.Get parents to.
        Instance = this;
    }

    private void Start()
    {
        TravelManager.instance.onTripCanStart += ShowTripPanel;

        _backpackButton.onClick.AddListener(() => SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<InventoryView>().ShowWtihPlayerDoll());
    }

    private void ShowTripPanel(AreaIsland island, Route route, Island islandConfig)
    {
        // Skips the panel when the raft's travel origin has the same name key as this island.
        if (SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<RaftTravelModule>().GetFromTravel() != island.nameKey)
        {
            _startTripUi.ShowStartTripPanel(island, route, islandConfig);
        }
    }

}

using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using Core.GlobalMap;
using TMPro;
using UnityEngine;

/// <summary>
/// An island on the global map, by its key in the island definitions: it puts its icon on the
/// map's UI and, for a random island, its timer, shown while the island is active.
/// </summary>
public class AreaIsland : MonoBehaviour
{
    public string nameKey;
    public bool IsRandomIsland;
    public Vector3 _onIslandIconOffset;

    [SerializeField] private GameObject _iconPrefab;
    [SerializeField] private OnIslandTimer _timerPrefab;

    private GameObject _icon;
    private OnIslandTimer _timer;
    private TextMeshProUGUI _timerText;

    private RandomIslandsGeneratorModule RandomIslands => UnitySharedLogic.Instance.SharedLogic.Get<RandomIslandsGeneratorModule>();

    private void Start()
    {
        var config = TravelManager.instance.GetIslandConfig(nameKey);
        var onMapUi = GlobalMapUI.Instance.GetOnMapUiTransform();
        _icon = Instantiate(_iconPrefab, onMapUi, false);
        _icon.GetComponent<IIslandIcon>().SetIslandIcon(transform, config.Difficult, IsRandomIsland, this, _onIslandIconOffset);
        if (IsRandomIsland)
        {
            _timer = Instantiate(_timerPrefab, onMapUi, false);
            _timerText = _timer.Initialize(transform, this, _onIslandIconOffset);
        }
    }

    private void Update()
    {
        var shown = !IsRandomIsland || RandomIslands.GetIslandActive(nameKey);
        _icon.SetActive(shown);
        if (IsRandomIsland)
        {
            _timer.gameObject.SetActive(shown);
            var time = RandomIslands.GetTimeLeft(nameKey);
            _timerText.text = string.Format("{0:00}:{1:00}", time / 60, time % 60);
        }
    }

    /// <summary>
    /// An island takes trips while it is enabled and, for a random one, active.
    /// </summary>
    public bool CanTravel()
    {
        return TravelManager.instance.GetIslandConfig(nameKey).Enabled && (!IsRandomIsland || RandomIslands.GetIslandActive(nameKey));
    }
}

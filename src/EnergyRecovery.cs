using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The panel that opens when a fast trip needs more energy than the player has: it tells how long
/// until the next point comes back.
/// </summary>
public class EnergyRecovery : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _timeToEnergy;
    [SerializeField] private Button _closeButton;

    private void Awake()
    {
        _closeButton.onClick.AddListener(() => gameObject.SetActive(false));
    }

    public void Show()
    {
        gameObject.SetActive(true);
        transform.SetAsLastSibling();
    }

    private void Update()
    {
        var time = EnergyManager.instance.GetTimeToEnergy();
        _timeToEnergy.text = string.Format("{0:00}:{1:00}", time / 60 % 60, time % 60);
    }
}

/*
 * Shows the energy count, a fill bar and the countdown to the next energy point. A coroutine,
 * started on each enable, polls EnergyManager every 0.1 seconds.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EnergyUI : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _counter;
    [SerializeField] private TextMeshProUGUI _timeLeft;
    [SerializeField] private Image _fillImage;

    private int _timeToNextEnergy;
    
    private void OnEnable()
    {
        StartCoroutine(Poll());
    }

    IEnumerator Poll()
    {
        while (true)
        {
            yield return new WaitForEndOfFrame();
            _timeToNextEnergy = EnergyManager.instance.GetTimeToEnergy();
            // Converts seconds to mm:ss. For example, 125 gives 02:05; because of % 60, minutes
            // wrap after 59.
            _timeLeft.text = string.Format("{0:00}:{1:00}", _timeToNextEnergy / 60 % 60, _timeToNextEnergy % 60);
            // The countdown is hidden once the energy count equals the maximum.
            _timeLeft.enabled = EnergyManager.instance.GetEnergyCount() != EnergyManager.instance.GetMaxEnergy();
            // The float cast keeps the division fractional: 3 of 5 gives a fill of 0.6.
            _fillImage.fillAmount =  (float)EnergyManager.instance.GetEnergyCount() / EnergyManager.instance.GetMaxEnergy();
            _counter.text = $"{EnergyManager.instance.GetEnergyCount()}/{EnergyManager.instance.GetMaxEnergy()}";
            yield return new WaitForSeconds(0.1f);
        }
    }
}

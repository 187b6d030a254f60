using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using UnityEngine;

/// <summary>
/// The map's hold on the player's energy.
/// </summary>
public class EnergyManager : MonoBehaviour
{
    public static EnergyManager instance;

    private EnergyModule EnergyModule => UnitySharedLogic.Instance.SharedLogic.Get<EnergyModule>();

    private void Awake()
    {
        instance = this;
    }

    public int GetEnergyCount()
    {
        return EnergyModule.GetCurrentEnergy();
    }

    public int GetMaxEnergy()
    {
        return EnergyModule.GetMaxEnergy();
    }

    /// <summary>
    /// Seconds to the next point of energy.
    /// </summary>
    public int GetTimeToEnergy()
    {
        return EnergyModule.GetTimeToNextEnergy();
    }
}

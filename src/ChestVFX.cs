using SharedLogic.ConcreteSharedLogic.src.Items;
using UnityEngine;

/// <summary>
/// A chest's glow, one effect object per rarity.
/// </summary>
public class ChestVFX : MonoBehaviour
{
	[SerializeField] private GameObject[] _effects;

	public void InitEffect(IslandChests.VisualEffects effect)
	{
		for (var i = 0; i < _effects.Length; i++)
		{
			_effects[i].SetActive(i == (int) effect);
		}
	}

	public void DisableEffect()
	{
		foreach (var effect in _effects)
		{
			effect.SetActive(false);
		}
	}
}

/*
 * Contract for things that take damage, given the amount and the object that dealt it.
 */
using UnityEngine;

namespace Core.Environments
{
	public interface IDamageable
	{
		void Damage(float value, GameObject sender);
	}
}

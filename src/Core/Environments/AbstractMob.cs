/*
 * Base for mobs, with queries for kind, aggression, damageability, aim point, id and health, plus
 * a shared static list that subclasses maintain.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Core.Environments
{
	public abstract class AbstractMob : MonoBehaviour
	{
		public static List<AbstractMob> AbstractMobs = new List<AbstractMob>();
		public abstract bool IsHuman();
		public abstract bool IsAgressive();
		public abstract bool CanBeDamaged();
		public abstract Transform GetRangedAimPoint();
		
		public abstract string GetMobID();
		
		public abstract float GetHealth();
	}
}

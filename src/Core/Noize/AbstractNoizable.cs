using System.Collections.Generic;
using UnityEngine;

namespace Core.Noize
{
	/// <summary>
	/// Something that hears noise; every enabled one is in NoizablesCache.
	/// </summary>
	public abstract class AbstractNoizable : MonoBehaviour
	{
		public static readonly List<AbstractNoizable> NoizablesCache = new List<AbstractNoizable>();

		public abstract void Listen();

		protected virtual void OnEnable()
		{
			NoizablesCache.Add(this);
		}

		protected virtual void OnDisable()
		{
			NoizablesCache.Remove(this);
		}
	}
}

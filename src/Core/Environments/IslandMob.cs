/*
 * Empty component that only marks an object, with no logic.
 */
using UnityEngine;

namespace Core.Environments
{
	public class IslandMob : MonoBehaviour
	{
	}
}

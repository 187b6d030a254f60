/*
 * Empty component with no fields or behaviour; it only tags an object.
 */
using UnityEngine;

namespace Core.Weapons
{
	public class EnemyWeapon : MonoBehaviour
	{
	}
}

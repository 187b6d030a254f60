/*
 * Empty component; as written it holds no weapon-switching logic.
 */
using UnityEngine;

namespace Core.Weapons
{
	public class WeaponChanger : MonoBehaviour
	{
	}
}

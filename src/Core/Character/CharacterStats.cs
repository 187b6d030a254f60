/*
 * Empty component; it carries no stats or logic of its own.
 */
using UnityEngine;

namespace Core.Character
{
	public class CharacterStats : MonoBehaviour
	{
	}
}

/*
 * Empty component with no fields or behaviour; it only marks an object.
 */
using UnityEngine;

namespace Core.Character
{
	public class CharacterAttacker : MonoBehaviour
	{
	}
}

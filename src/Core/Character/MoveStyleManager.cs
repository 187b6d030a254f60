/*
 * Declares a MonoBehaviour with no fields, methods or Unity messages.
 */
using UnityEngine;

namespace Core.Character
{
	public class MoveStyleManager : MonoBehaviour
	{
	}
}

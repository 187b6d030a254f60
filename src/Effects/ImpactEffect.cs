/*
 * Declares an empty MonoBehaviour: attaching it to an object adds no behaviour.
 */
using UnityEngine;

namespace Effects
{
	public class ImpactEffect : MonoBehaviour
	{
	}
}

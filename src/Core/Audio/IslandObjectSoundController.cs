using Core.Commands;
using UnityEngine;

namespace Core.Audio
{
	/// <summary>
	/// An island object's sounds, one clip per SoundType, each played once at the object.
	/// </summary>
	public class IslandObjectSoundController : MonoBehaviour
	{
		[SerializeField] private AudioClip[] _clips;

		public void PlaySingle(SoundType type)
		{
			CmdPlaySound.Get(transform.position, _clips[(int) type], true, false, true, true).Execute();
		}
	}
}

/*
 * Plays an audio clip from a new GameObject placed at a world position. Get builds that object
 * with this component and an AudioSource, Init configures the source, and Execute starts playback.
 * Undo destroys the whole object, and with autoDestroy that happens one clip length after Execute.
 */
using System.Collections;
using UnityEngine;

namespace Core.Commands
{
	public class CmdPlaySound : MonoCommand
	{
		public CmdPlaySound()
		{
		}

		public static CmdPlaySound Get(Vector3 soundPos, AudioClip audioClip, bool oneShot, bool loop,
			bool autoDestroy, bool is3D)
		{
			var gameObject = new GameObject("SoundPlayer");
			var cmd = gameObject.AddComponent<CmdPlaySound>();
			var source = gameObject.AddComponent<AudioSource>();
			gameObject.transform.position = soundPos;
			// True gives a fully 3D positioned sound (blend 1) and false gives flat 2D.
			source.spatialBlend = is3D ? 1 : 0;
			cmd.Init(audioClip, source, oneShot, loop, autoDestroy);
			return cmd;
		}

		private void Init(AudioClip audioClip, AudioSource audioSource, bool oneShot, bool loop, bool autoDestroy)
		{
			_audioClip = audioClip;
			_audioSource = audioSource;
			_audioSource.playOnAwake = false;
			_audioSource.clip = _audioClip;
			_audioSource.loop = loop;
			_oneShot = oneShot;
			_autoDestroy = autoDestroy;
		}

		public override void Execute()
		{
			if (_oneShot)
			{
				// PlayOneShot ignores the source's loop flag, so the loop setting only matters on
				// the Play path.
				_audioSource.PlayOneShot(_audioClip);
			}
			else
			{
				_audioSource.Play();
			}

			if (_autoDestroy)
			{
				UndoAfterPlayEnds();
			}
		}

		public void UndoAfterPlayEnds()
		{
			StartCoroutine(UndoAfterPlay());
		}

		private IEnumerator UndoAfterPlay()
		{
			// WaitForSeconds uses scaled time. With loop on, a looping sound is still destroyed
			// after one clip length.
			yield return new WaitForSeconds(_audioClip.length);
			Undo();
		}

		public override void Undo()
		{
			if (gameObject != null)
			{
				Destroy(gameObject);
			}
		}

		private AudioSource _audioSource;
		private AudioClip _audioClip;
		private bool _oneShot;
		private bool _autoDestroy;
	}
}

using Core.Character.FirstPersonHands;
using Core.Commands;
using Core.Environments;
using Core.Interactions;
using UnityEngine;

namespace Core.Character.InputSpace
{
	/// <summary>
	/// While on, chops or picks up the finder's target every _interval seconds. Switched off, its
	/// wait pauses, and it resumes where it was when switched on again.
	/// </summary>
	public class PlayerAutoHarvester : MonoBehaviour
	{
		[SerializeField] private float _interval = 1f;

		private CmdWait _wait;

		private void OnEnable()
		{
			if (_wait == null)
			{
				_wait = CmdWait.Get(new CmdWaitData(_interval, Harvest, destroyAfterComplete: false));
			}

			_wait.Execute();
		}

		private void OnDisable()
		{
			if (_wait != null)
			{
				_wait.Pause();
			}
		}

		private void OnDestroy()
		{
			if (_wait != null)
			{
				Destroy(_wait.gameObject);
			}
		}

		private void Harvest()
		{
			var target = GetComponentInParent<FPTargetFinder>().Target;
			if (target != null && target.GetComponent<IExtractable>() != null)
			{
				target.GetComponent<Interaction>().Interact();
			}

			_wait.Undo();
			_wait.Execute();
		}
	}
}

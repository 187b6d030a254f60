using Core.Noize;
using UnityEngine;

namespace Core.Character.AI
{
	/// <summary>
	/// A humanoid mob's mind: calm until it hears a noise, then aggressive. A calm mob walks and can
	/// be hit critically; an aggressive one runs.
	/// </summary>
	public class HumanoidInput : AbstractNoizable
	{
		private bool _isAgressive;

		public override void Listen()
		{
			_isAgressive = true;
		}

		public void SetSpeeds(float walkSpeedKoeff, float moveSpeedKoeff)
		{
			GetComponent<Animator>().SetFloat(AnimatorHashes.MoveSpeed, _isAgressive ? moveSpeedKoeff : walkSpeedKoeff);
		}

		public bool GetCanCrititcal()
		{
			return !_isAgressive;
		}

		public bool GetIsAgressive()
		{
			return _isAgressive;
		}
	}
}

/*
 * Hashes the animator parameter names once, so animation code never hashes strings on each call.
 */
using UnityEngine;

namespace Core.Character
{
	public static class AnimatorHashes
	{
		public static readonly int MoveSpeed = Animator.StringToHash("MoveSpeed");
		public static readonly int AttackSpeed = Animator.StringToHash("AttackSpeed");
	}
}

/*
 * Base for commands that are components, so they can run coroutines.
 */
using UnityEngine;

namespace Core.Commands
{
	public abstract class MonoCommand : MonoBehaviour, ICommand
	{
		public abstract void Execute();

		public abstract void Undo();
	}
}

/*
 * Base for commands that are plain objects and need no GameObject.
 */
namespace Core.Commands
{
	public abstract class Command : ICommand
	{
		public abstract void Execute();

		public abstract void Undo();
	}
}

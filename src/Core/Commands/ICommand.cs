/*
 * Command contract pairing each action with an undo that reverses it.
 */
namespace Core.Commands
{
	public interface ICommand
	{
		void Execute();

		void Undo();
	}
}

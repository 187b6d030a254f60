/*
 * Holds one text value, set at construction, for command events.
 */
namespace Core
{
	public class CommandEventArgs
	{
		public CommandEventArgs(string info)
		{
			Info = info;
		}

		public string Info { get; protected set; }
	}
}

using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;

namespace IslandGeneration
{
	/// <summary>
	/// An object the island's map places, given its config and its saved info.
	/// </summary>
	public interface IIslandObject
	{
		void SetState(IslandObjectConfig config, IslandObject objec);
	}
}

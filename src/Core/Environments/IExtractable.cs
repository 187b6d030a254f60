/*
 * Contract for extractable resources: extraction, whether its drop can be picked up, and its
 * durability cost.
 */
namespace Core.Environments
{
	public interface IExtractable
	{
		void Extract();

		bool CanDropBePickuped();

		int GetDurabilityCost();
	}
}

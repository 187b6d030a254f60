/*
 * Contract for destroying a dying object after a delay given in the call.
 */
namespace Core.Character
{
	public interface IDieController
	{
		void DieWithDestroy(float delay);
	}
}

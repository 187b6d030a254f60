/*
 * Contract for objects that remove themselves on request.
 */
namespace Core.Environments
{
	public interface IDestoryable
	{
		void DestroyThis();
	}
}

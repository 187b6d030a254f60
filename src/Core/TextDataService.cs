/*
 * Loads text through JsonDataService and returns it unchanged. The one-argument constructor loads
 * from Resources.
 */
namespace Core
{
	public class TextDataService : JsonDataService<string>
	{
		public TextDataService(string fileName) : base(fileName, true)
		{
		}

		public TextDataService(string fileName, bool loadFromResources) : base(fileName, loadFromResources)
		{
		}

		protected override string OnTextAssetLoaded(string txt)
		{
			return txt;
		}
	}
}

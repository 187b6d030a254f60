using Newtonsoft.Json;
using System.IO;
using UnityEngine;

namespace Core
{
	/// <summary>
	/// Reads a text file, from Resources or from the persistent data folder, and turns it into T
	/// (from JSON unless a subclass reads it otherwise).
	/// </summary>
	public abstract class JsonDataService<T>
	{
		private readonly string _fileName;
		private readonly bool _loadFromResources;

		protected JsonDataService(string fileName, bool loadFromResources)
		{
			_fileName = fileName;
			_loadFromResources = loadFromResources;
		}

		public T Load()
		{
			var text = _loadFromResources
				? Resources.Load<TextAsset>(_fileName)?.text
				: File.ReadAllText(Path.Combine(Application.persistentDataPath, _fileName));
			return text == null ? default(T) : OnTextAssetLoaded(text);
		}

		protected virtual T OnTextAssetLoaded(string txt)
		{
			return JsonConvert.DeserializeObject<T>(txt);
		}
	}
}

/*
 * Loads island maps from JSON text assets and caches them by island name. GetMap calls LoadMap
 * only once per name. LoadMap reads the TextAsset at Def/IslandsMaps/ plus the name, deserializes
 * it with Json.NET, and parses again on every direct call.
 */
using ConcreteSharedLogic.src.Items;
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    public static class InslandsMapping
    {
        private static Dictionary<string, IslandMap> _maps = new Dictionary<string, IslandMap>();
        private const string _resourcesPath = "Def/IslandsMaps";

        public static IslandMap GetMap(string islandName)
        {
            if (!_maps.ContainsKey(islandName))
            {
                var loaded = LoadMap(islandName);
                _maps.Add(islandName, loaded);
            }
            return _maps[islandName];
        }

        public static IslandMap LoadMap(string islandName)
        {
            var filePath = _resourcesPath+ string.Format("/{0}", islandName);
            var file = Resources.Load(filePath) as TextAsset;
            return JsonConvert.DeserializeObject<IslandMap>(file.text);
        }

    }
}

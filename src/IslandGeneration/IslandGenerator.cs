using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using Core.Building;
using Core.Environments;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;

namespace IslandGeneration
{
    /// <summary>
    /// The island scene's start and end: entering registers the island's map state in
    /// IslandObjectsModule and places each object of the map from the prefab its definition names,
    /// with its saved info, and the furniture built there; leaving the scene exits the island.
    /// </summary>
    public class IslandGenerator : MonoBehaviour
    {
        [SerializeField] private List<GameObject> _prefabs = new List<GameObject>();

        private string _islandName;

        private IslandObjectsModule IslandObjects => UnitySharedLogic.Instance.SharedLogic.Get<IslandObjectsModule>();

        private void Start()
        {
            _islandName = SceneNames.CurrentScene;
            var map = InslandsMapping.GetMap(_islandName);
            IslandObjects.EnterIsland(_islandName);
            IslandObjects.RegisterIslandState(_islandName, map.Hash);

            foreach (var config in map.Objects.Values)
            {
                if (config.IsActive)
                {
                    Place(config, map.Hash);
                }
            }

            foreach (var built in UnitySharedLogic.Instance.SharedLogic.Get<BuildModule>().GetContainers().Where(c => c.Scene == _islandName))
            {
                FurnUnit.Place(built);
            }
        }

        private void Place(IslandObjectConfig config, int mapHash)
        {
            var spawnable = Definitions.GetIIslandSpawnable(config.ConfigID);
            var prefab = _prefabs.Find(p => p.name == spawnable.GetPrefabName());
            var spawned = Instantiate(prefab, config.SpawnPosition.ToVector3(), Quaternion.Euler(config.SpawnRotation.ToVector3()), transform);
            // Named as its prefab, so the tutorial finds its targets by name.
            spawned.name = prefab.name;

            var info = IslandObjects.GetIslandObjectInfo(_islandName, config.ObjectID);
            if (info == null)
            {
                info = IslandObject.CreateById(config.ObjectID, config.ComputeHash());
                IslandObjects.RegisterObjectInfo(_islandName, config.ObjectID, info, mapHash);
            }

            foreach (var islandObject in spawned.GetComponents<IIslandObject>())
            {
                islandObject.SetState(config, info);
            }

            if (spawnable is MobsDef mob)
            {
                spawned.GetComponent<AggroIslandMob>().SetMob(mob);
            }
        }

        private void OnDestroy()
        {
            if (_islandName != null)
            {
                IslandObjects.ExitIsland(_islandName);
            }
        }
    }
}

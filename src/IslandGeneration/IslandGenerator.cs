using ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;

namespace IslandGeneration
{
    /// <summary>
    /// The island scene's start and end: entering registers the island's map state in
    /// IslandObjectsModule, leaving the scene exits the island.
    /// </summary>
    public class IslandGenerator : MonoBehaviour
    {
        private string _islandName;

        private IslandObjectsModule IslandObjects => UnitySharedLogic.Instance.SharedLogic.Get<IslandObjectsModule>();

        private void Start()
        {
            _islandName = SceneNames.CurrentScene;
            IslandObjects.EnterIsland(_islandName);
            IslandObjects.RegisterIslandState(_islandName, InslandsMapping.GetMap(_islandName).Hash);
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

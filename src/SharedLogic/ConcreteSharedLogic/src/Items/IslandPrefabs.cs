/*
 * An island prefab row bound to the ISLANDPREFABS page. It serves IIslandSpawnable by returning Id
 * and PrefabName, and its other fields are plain data.
 */
using ExportLib;
using SharedLogic.ConcreteSharedLogic.src.Modules;

namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    [GooglePageRef("ISLANDPREFABS")]
    public class IslandPrefabs : IIslandSpawnable
    {
        public string Id;
        public string DropId;
        public string PrefabName;
        public int ChopCount;
        public int ExpForChop;
        public int DurabilityCost;

        public string GetId()
        {
            return Id;
        }

        public string GetPrefabName()
        {
            return PrefabName;
        }
    }
}

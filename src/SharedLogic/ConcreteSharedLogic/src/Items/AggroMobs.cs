/*
 * Data row pairing an island with an enemy and its spawn timing values.
 */
using ExportLib;

namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    [GooglePageRef("AGGROMOB")]
    public class AggroMobs
    {
        public string IslandName;
        public string EnemyName;
        public int SpawnTime;
        public int SpawnAfterFirst;
    }
}

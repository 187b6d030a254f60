/*
 * A plain data row bound to the RANDOMISLAND page, with no behavior.
 */
namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    [ExportLib.GooglePageRef("RANDOMISLAND")]
    public class RandomIslandConfig
    {
        public string IslandName;
        public int LifeTime;
        public bool CanReachInTime;
    }
}

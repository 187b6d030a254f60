/*
 * A chest definition row bound to the ISLANDCHESTS page. As an IIslandSpawnable it returns Id and
 * PrefabName. Both bool fields carry DefaultIfEmpty(false), and VisualEffects is the enum type of
 * the VFX field.
 */
using ExportLib;
using SharedLogic.ConcreteSharedLogic.src.Modules;

namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    [GooglePageRef("ISLANDCHESTS")]
    public class IslandChests : IIslandSpawnable
    {
        public enum VisualEffects 
        {
            Norarity, Uncommon, Rare, Mythical
        }

        public string Id;
        public string DropTableID;
        public string PrefabName;
        public float InteractionTime;
        public VisualEffects VFX;
        public int Slots;

        [DefaultIfEmpty(false)]
        public bool DropToMailStorage;
        [DefaultIfEmpty(false)]
        public bool IsSingleUse; 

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

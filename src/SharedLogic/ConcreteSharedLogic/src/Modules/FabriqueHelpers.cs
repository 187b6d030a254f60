/*
 * Serializable state for crafting stations. FabriquesState keeps one ConcreteFabriqueState per
 * integer key, each recording the recipe in progress, its timestamps, fuel data and the station's
 * definition id.
 */
namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    using System.Collections.Generic;
    using System.Linq;
    using SharedLogic;
    using MessagePack;
    using global::SharedLogic.ConcreteSharedLogic.Items;
    using global::SharedLogic.ConcreteSharedLogic.src.Items;
    using global::SharedLogic.SharedLogic.src.Core;
    using global::ConcreteSharedLogic.src.Items;
    using ConcreteSharedLogic.src.Modules;

    [MessagePackObject]
    public class ConcreteFabriqueState
    {
        [Key(0)]
        public string CurrentReciepeInProgress;

        [Key(1)]
        public int InventoryId;

        [Key(2)]
        public long StartTimeStamp;

        [Key(3)]
        public long EndTimeStamp;

        [Key(4)]
        public long MsToEnd;

        [Key(5)]
        public string FactoryId;

        [Key(6)]
        public long StartFuelTime;

        [Key(7)]
        public long EndFuelTime;

        [Key(8)]
        public long LastCheckedTime;

        [Key(9)]
        public string CurrentFuel;

        [Key(10)]
        public bool IsProgressStoped;

        [Key(11)]
        public FabriqueState StateOfFabrique;
        
        [IgnoreMember]
        private FurnituresItems _furnitureItem;
        /// <summary>
        /// Looks up the definition by FactoryId on first use and caches it outside serialization. A
        /// null result is not cached, so a missing id is searched again on each access. More than
        /// one match makes SingleOrDefault throw. The cached value is kept even if FactoryId
        /// changes later.
        /// </summary>
        [IgnoreMember]
        public FurnituresItems FurnitureItem => _furnitureItem ?? (_furnitureItem = Definitions.GetAll<FurnituresItems>().SingleOrDefault(c => c.Id == FactoryId));
    }

    [MessagePackObject]
    public class FabriquesState
    {
        [Key(0)]
        public Dictionary<int, ConcreteFabriqueState> Fabriques;
    }
}

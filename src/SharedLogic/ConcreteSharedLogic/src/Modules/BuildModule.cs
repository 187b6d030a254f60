using System.Collections.Generic;
using ConcreteSharedLogic.src.Items;
using MessagePack;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.Core;
using SharedLogic.Extensions;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    /// <summary>
    /// A furniture placed on an island: the hash of its id, where it stands, and its box's storage
    /// or its station (0 where it has none).
    /// </summary>
    [MessagePackObject]
    public class BuildContainer
    {
        [Key(0)]
        public int BuildID;

        [Key(1)]
        public string Scene;

        [Key(2)]
        public SharedVector3 Position;

        [Key(3)]
        public int StorageId;

        [Key(4)]
        public int FabriqueId;
    }

    [MessagePackObject]
    public class BuildState
    {
        [Key(0)]
        public List<BuildContainer> Containers;
    }

    public class BuildModule : ModuleBase<BuildState>
    {
        public BuildModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        public IEnumerable<BuildContainer> GetContainers()
        {
            return State.Containers;
        }

        /// <summary>
        /// A box gets a storage of its slots; an oven or a factory is registered as a station,
        /// broken for a pre-build.
        /// </summary>
        [SharedLogicCommand]
        internal BuildContainer Build(string scene, string furnitureId, SharedVector3 position, bool isBroken)
        {
            var furniture = Definitions.Get<FurnituresItems>(furnitureId);
            var container = new BuildContainer {BuildID = furnitureId.ComputeHash(), Scene = scene, Position = position};
            if (furniture.Type == FurnitureType.box)
            {
                container.StorageId = SharedLogic.Get<StoragesModule>().RegisterStorage(furniture.Slots);
            }
            else
            {
                container.FabriqueId = SharedLogic.Get<FabriquesModule>().RegisterFabrique(furnitureId, isBroken);
            }
            State.Containers.Add(container);
            return container;
        }

        protected override void MakeDefaultStateProtected()
        {
            State = new BuildState {Containers = new List<BuildContainer>()};
        }
    }
}

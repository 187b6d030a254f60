using System.Collections.Generic;
using MessagePack;
using SharedLogic.Core;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    /// <summary>
    /// A building placed on the raft, by the id of what was built.
    /// </summary>
    [MessagePackObject]
    public class BuildContainer
    {
        [Key(0)]
        public int BuildID;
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

        protected override void MakeDefaultStateProtected()
        {
            State = new BuildState {Containers = new List<BuildContainer>()};
        }
    }
}

/*
 * Checks the resource definitions: lookup by id, by the id's ComputeHash value and by predicate,
 * null from TryGet for an unknown id or another type's id, and a throw from Get.
 */
using System;
using ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.Extensions;
using Xunit;

namespace Game.Tests
{
    public class DefinitionsTests
    {
        [Fact]
        public void DefinitionsLoadFromResourcesAndAreFoundEveryWay()
        {
            Assert.Equal(20, Definitions.Get<GameItem>("res_wood").StackSize);
            Assert.Equal("res_wood", Definitions.Get<GameItem>("res_wood".ComputeHash()).Id);
            Assert.Equal(10, Definitions.TryGet<BagDef>("bag_big").Capacity);
            Assert.Null(Definitions.TryGet<BagDef>("res_wood"));
            Assert.Null(Definitions.TryGet<GameItem>("no_such_item"));
            Assert.Equal(4, Definitions.GetAll<ExperienceDef>().Count);
            Assert.Equal(new[] {"tier_starter_tool", "tier_starter_food"},
                Definitions.Get<RootDiceDef>(r => r.DropId == "drop_starter_pack").Slots);
            // Assert.Throws matches the exact type, so Get must throw a plain Exception, not a
            // subclass.
            Assert.Throws<Exception>(() => Definitions.Get<GameItem>("no_such_item"));
        }
    }
}

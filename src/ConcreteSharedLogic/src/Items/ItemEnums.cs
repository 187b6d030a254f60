/*
 * Item classification enums with no explicit values, so members number from zero in declared
 * order, and reordering shifts any value kept as a number.
 */
namespace ConcreteSharedLogic.src.Items
{
    public enum RarityType
    {
        common,
        uncommon,
        rare,
        mythical
    }

    public enum BuildType
    {
        floor,
        wall,
        roof
    }

    public enum ToolTypes
    {
        hand,
        axe,
        pickaxe,
        weapon
    }

    public enum CrosshairType
    {
        melee,
        range
    }

    public enum FurnitureType
    {
        box,
        mailStorageBox,
        factory,
        oven
    }
}

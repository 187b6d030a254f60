/*
 * Data row mapping a level to an absolute experience value.
 */
using ExportLib;

namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    [GooglePageRef("XP")]
    public class ExperienceDef
    {
        public int Lvl;
        public int XpAbs;
    }
}

/*
 * A plain data row bound to the ROUTES page, holding From and To strings and two integers.
 */
namespace ConcreteSharedLogic.src.Items
{
    [ExportLib.GooglePageRef("ROUTES")]
    public class Route
    {
        public string From;
        public string To;
        public int Distance;
        public int EnergyNeeded;
    }
}

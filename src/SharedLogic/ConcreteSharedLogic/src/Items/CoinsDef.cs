/*
 * Game item definition from the Coins sheet with no added fields.
 */
using ConcreteSharedLogic.src.Items;
using ExportLib;

namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    [GooglePageRef("Coins")]
    public class CoinsDef : GameItem
    {

    }
}

/*
 * A plain data row bound to the SHOPRESOURCES page. It holds only public fields, including a
 * DropId array and several flag and counter fields, and has no behavior.
 */
using SharedLogic.ConcreteSharedLogic.src.Modules;

namespace ConcreteSharedLogic.src.Items
{
    [ExportLib.GooglePageRef("SHOPRESOURCES")]
    public class ShopResource
    {
        public string id;
        public string ImageName;
        public string InappID;

        public string[] DropId;
        public string SpecialOffer;
        public int LiveTime;
        public bool DropAll;
        public string ShopType;
        public bool Ads;
        public int ShopOrder;

        public bool IsPack;
        public bool IsSpecialOffer;
        public bool Enabled;
        public int PossibleBuyCounter;
        public int RefreshTimer;
        public bool IsLootbox;
    }
}

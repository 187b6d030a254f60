/*
 * Holds two plain data rows with no behavior: an offer bound to SPECIALOFFER and an offer
 * condition bound to SPECIALOFFERCOND.
 */
namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    [ExportLib.GooglePageRef("SPECIALOFFER")]
    public class SpecialOfferConfig
    {
        public string Id;
        public string IllustrationName;
        public string IconName;
        public int Discount;
        public string InappID;
        public string[] DropId;
        public int ShowItems;
        public int PossibleBuyCounter;
        public bool InShop;
        public bool Enabled;
        public long Timer;
        public long CooldownTimer;
        public long DelayTimer;
    }

    /// <summary>
    /// A condition row carries an OfferId string and comparison fields, and no lookup between the
    /// two classes happens here.
    /// </summary>
    [ExportLib.GooglePageRef("SPECIALOFFERCOND")]
    public class SpecialOfferConditionConfig
    {
        public string OfferId;
        public string ConditionType;
        public string CompareId;
        public int CompareCounter;
        public string CompareType;
    }
}

using System.Collections.Generic;
using MessagePack;

namespace ConcreteSharedLogic.Modules
{
    [MessagePackObject]
    public class SpecialOffer
    {
        /// <summary>
        /// StartTime, lifeTime and StartDelayTime are stored as given here; their unit follows
        /// whatever code sets them.
        /// </summary>
        [Key(0)] public string OfferId;
        [Key(1)] public long StartTime;
        [Key(2)] public long lifeTime;
        [Key(3)] public bool IsActiveOffer;
        [Key(4)] public int BuyCounter;
        [Key(5)] public bool IsOfferShowed;
        [Key(6)] public long StartDelayTime;
    }

    [MessagePackObject]
    public class SpecialOfferObject
    {
        /// <summary>
        /// Key indexes fix the serialized layout; changing them breaks reading saves already
        /// written.
        /// </summary>
        [Key(0)] public List<SpecialOffer> SpecialOfferObjets;
    }
}

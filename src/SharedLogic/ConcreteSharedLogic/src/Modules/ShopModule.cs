/*
 * Keeps a per-item purchase record for every ShopResource definition, keyed by a hash of the
 * resource id. After state is set, UpdateItems adds a record for each definition that lacks one,
 * and existing records keep their counters. Ad watches and purchases bump the purchase count,
 * write the record back through the PurchaseItem command and push a PurchaseElementEvent.
 * Availability combines a buy limit, where -1 means unlimited, with a refresh countdown measured
 * from the last ad watch.
 */
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.src.Items;
using MessagePack;
using SharedLogic.Core;
using SharedLogic.Core.Exceptions;
using SharedLogic.Extensions;
using SharedLogic.SharedLogic.src.Core;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    /// <summary>
    /// Id is HashHelper.ComputeHash of the resource id. StartRefresh is a timestamp set on ad
    /// watch, and 0 until then. PurchaseTimes counts purchases and ad watches.
    /// </summary>
    [MessagePackObject]
    public class ShopElement
    {
        [Key(0)] public long StartRefresh;
        [Key(1)] public int PurchaseTimes;
        [Key(2)] public int Id;
    }

    [MessagePackObject]
    public class AllShopElements
    {
        [Key(0)] public List<ShopElement> AllElements;
    }

    public struct PurchaseElementEvent
    {
        public PurchaseElementEvent(ShopResource shopResource)
        {
            ShopResource = shopResource;
        }

        public ShopResource ShopResource { get; private set; }
    }
    
    public class ShopModule : ModuleBase<AllShopElements>
    {
        public ShopModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        { }

        /// <summary>
        /// Repeats the existence check, so calling the command directly for a known resource adds
        /// no duplicate.
        /// </summary>
        [SharedLogicCommand]
        private void SetShopElement(ShopResource resource)
        {
            int hashItemId = HashHelper.ComputeHash(resource.id);
            
            if (State.AllElements.Exists(x =>x.Id == hashItemId ))
            {
                return;
            }
            
            State.AllElements.Add(new ShopElement()
            {
                Id = hashItemId,
                PurchaseTimes = 0,
                StartRefresh = 0
            });
        }
        
        /// <summary>
        /// Overwrites every stored element whose Id matches with the given instance.
        /// </summary>
        [SharedLogicCommand]
        private void PurchaseItem(ShopElement element)
        {
            for (int i = 0; i < State.AllElements.Count; i++)
            {
                if (State.AllElements[i].Id == element.Id)
                {
                    State.AllElements[i] = element;
                }
            }
        }

        public void SetElement(ShopResource resource)
        {
            int hashItemId = HashHelper.ComputeHash(resource.id);
            
            if (State.AllElements.Exists(x =>x.Id == hashItemId ))
            {
                return;
            }
            
            SetShopElement(resource);
        }
        
        /// <summary>
        /// Adds only missing definitions, so counters and refresh times loaded from a save survive.
        /// </summary>
        internal void UpdateItems()
        {
            List<ShopResource> definitions = Definitions.GetAll<ShopResource>();
            foreach (ShopResource definition in definitions)
            {
                SetElement(definition);
            }
        }

        /// <summary>
        /// Stamping StartRefresh with the current time restarts the RefreshTimer countdown that
        /// GetTimeLeft and IsAvailable check.
        /// </summary>
        public void WatchAdElement(ShopResource resource)
        {
            int hashItemId = HashHelper.ComputeHash(resource.id);
            ShopElement element = State.AllElements.Find(x => x.Id == hashItemId);
            element.StartRefresh = SharedTime.GetTimestamp(true);
            element.PurchaseTimes += 1;
            PurchaseItem(element);
            
            SharedLogic.EventManager.PushEvent(new PurchaseElementEvent(resource));
        }
        
        /// <summary>
        /// Unlike WatchAdElement, this leaves StartRefresh unchanged, so it does not start a
        /// refresh countdown.
        /// </summary>
        public void PurchaseElement(ShopResource resource)
        {
            int hashItemId = HashHelper.ComputeHash(resource.id);
            ShopElement element = State.AllElements.Find(x => x.Id == hashItemId);
            element.PurchaseTimes += 1;
            PurchaseItem(element);
            SharedLogic.EventManager.PushEvent(new PurchaseElementEvent(resource));
        }

        public void PurchaseElement(string resourceId)
        {
            
        }

        /// <summary>
        /// Example: with a limit of 3 and PurchaseTimes 3 it returns false; with a limit of -1 it
        /// always returns true.
        /// </summary>
        public bool CanBuyCounter(ShopResource resource)
        {
            int hashItemId = HashHelper.ComputeHash(resource.id);
            ShopElement element = State.AllElements.Find(x =>  x.Id == hashItemId);
            return element.PurchaseTimes < resource.PossibleBuyCounter || resource.PossibleBuyCounter == -1;
        }

        /// <summary>
        /// Example: with a limit of 5 and 2 purchases it returns 3; an unlimited or negative limit
        /// returns -1.
        /// </summary>
        public int BuyCounterLeft(ShopResource resource)
        {
            int hashItemId = HashHelper.ComputeHash(resource.id);

            if (resource.PossibleBuyCounter == -1)
            {
                return -1;
            }
            
            ShopElement element = State.AllElements.Find(x => x.Id == hashItemId);
            if (resource.PossibleBuyCounter > -1)
            {
                return resource.PossibleBuyCounter - element.PurchaseTimes;
            }

            return -1;
        }

        public int GetAvailableCount(IEnumerable<ShopResource> definitions)
        {
            int result = 0;
            foreach (ShopResource shopResource in definitions)
            {
                if (IsAvailable(shopResource))
                    result++;
            }

            return result;
        }

        /// <summary>
        /// Available means the buy limit is not reached and the refresh countdown is at 0.
        /// </summary>
        public bool IsAvailable(ShopResource resource)
        {
            return CanBuyCounter(resource) && !(GetTimeLeft(resource) > 0);
        }

        /// <summary>
        /// Counts enabled ad items of one shop type that are available now; the overload below
        /// counts across all shop types.
        /// </summary>
        public int GetAvailableAdsCount(string shopType)
        {
            IEnumerable<ShopResource> definitions = Definitions.GetAll<ShopResource>()
                .Where(res => res.ShopType == shopType && res.Ads && res.Enabled);
            return GetAvailableCount(definitions);
        }
        public int GetAvailableAdsCount()
        {
            IEnumerable<ShopResource> definitions = Definitions.GetAll<ShopResource>()
                .Where(res =>  res.Ads && res.Enabled);
            return GetAvailableCount(definitions);
        }

        public long GetTimeLeft(ShopResource resource)
        {
            int hashItemId = HashHelper.ComputeHash(resource.id); 
            ShopElement element = State.AllElements.Find(x => x.Id == hashItemId);
            return GetTimeLeft(element.StartRefresh, resource.RefreshTimer);
        }

        /// <summary>
        /// Start times are in milliseconds and durations in seconds. Example: start 10000, duration
        /// 5 gives expiry 15000; at time 12500 it returns 2, since integer division truncates the
        /// 2500 ms left.
        /// </summary>
        public long GetTimeLeft(long startTime, long itemDurationSec)
        {
            long timeExpired = startTime + itemDurationSec * 1000;
            long timestamp = SharedTime.GetTimestamp(true);
            if (timestamp >= timeExpired)
            {
                return 0;   
            }
            return (timeExpired - timestamp) / 1000; 
        }
        protected override void AfterSetState()
        {
            UpdateItems();
        }

        protected override void MakeDefaultStateProtected()
        {
            State = new AllShopElements
            {
                AllElements = new List<ShopElement>()
            };
        }
    }
}

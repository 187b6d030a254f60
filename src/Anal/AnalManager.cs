/*
 * Each method packs its arguments into a fresh set of named parameters and sends them under a
 * fixed event name through the analytics library. Nothing is kept between calls, so the methods
 * can be called in any order and as often as needed. Purchases are the one exception: they go
 * through the library's own purchase call instead of a custom event.
 */
using DevToDev;

namespace Anal
{
    /// <summary>
    /// The game's analytics events, each sent as a custom event.
    /// </summary>
    public static class AnalManager
    {
        public static void MailObjectAdded(string itemId, int count, string source, int lvl)
        {
            // A new parameter set on every call, so values from one event never carry over into
            // the next.
            var eventParams = new CustomEventParams();
            eventParams.AddParam("itemId", itemId);
            eventParams.AddParam("count", count);
            eventParams.AddParam("source", source);
            eventParams.AddParam("lvl", lvl);
            // The event name is a fixed string chosen apart from the method name; reports group
            // data by this string.
            Analytics.CustomEvent("MailObjectAdded", eventParams);
        }

        public static void OnFastTravel(string from, string to, int energySpent, int currentEnergy)
        {
            var eventParams = new CustomEventParams();
            eventParams.AddParam("from", from);
            eventParams.AddParam("to", to);
            eventParams.AddParam("energySpent", energySpent);
            eventParams.AddParam("currentEnergy", currentEnergy);
            // The method is OnFastTravel but the event is sent as FastTravel; renaming either side
            // leaves the other unchanged.
            Analytics.CustomEvent("FastTravel", eventParams);
        }

        public static void OnInteracted(string objectId, string itemId, int count, int lvl, string scene)
        {
            var eventParams = new CustomEventParams();
            eventParams.AddParam("objectId", objectId);
            eventParams.AddParam("itemId", itemId);
            eventParams.AddParam("count", count);
            eventParams.AddParam("lvl", lvl);
            eventParams.AddParam("scene", scene);
            Analytics.CustomEvent("Interacted", eventParams);
        }

        public static void MobDie(int lvl, string scene, string mobId)
        {
            var eventParams = new CustomEventParams();
            eventParams.AddParam("lvl", lvl);
            eventParams.AddParam("scene", scene);
            eventParams.AddParam("mobId", mobId);
            Analytics.CustomEvent("MobDie", eventParams);
        }

        public static void OnQuestOpen(int activeQuests, int lvl, string scene)
        {
            var eventParams = new CustomEventParams();
            eventParams.AddParam("activeQuests", activeQuests);
            eventParams.AddParam("lvl", lvl);
            eventParams.AddParam("scene", scene);
            Analytics.CustomEvent("QuestOpen", eventParams);
        }

        public static void InAppPurchase(string purchaseId, string purchaseType, int purchaseAmount, int purchasePrice, string purchaseCurrency)
        {
            // Amount and price pass through unchanged as whole numbers, with the currency named by
            // string.
            Analytics.InAppPurchase(purchaseId, purchaseType, purchaseAmount, purchasePrice, purchaseCurrency);
        }
    }
}

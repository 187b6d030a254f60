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
            var eventParams = new CustomEventParams();
            eventParams.AddParam("itemId", itemId);
            eventParams.AddParam("count", count);
            eventParams.AddParam("source", source);
            eventParams.AddParam("lvl", lvl);
            Analytics.CustomEvent("MailObjectAdded", eventParams);
        }
    }
}

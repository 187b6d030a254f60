// Stand-in for the DevToDev analytics SDK (not its code): each event is printed to the console
// and kept in Analytics.SentEvents instead of being sent.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DevToDev
{
    public class CustomEventParams
    {
        internal readonly Dictionary<string, object> Params = new Dictionary<string, object>();

        public void AddParam(string name, string value)
        {
            Params[name] = value;
        }

        public void AddParam(string name, int value)
        {
            Params[name] = value;
        }

        public void AddParam(string name, long value)
        {
            Params[name] = value;
        }

        public void AddParam(string name, double value)
        {
            Params[name] = value;
        }
    }

    public static class Analytics
    {
        public static readonly List<string> SentEvents = new List<string>();

        public static void CustomEvent(string eventName, CustomEventParams eventParams)
        {
            Send(eventName + " " + string.Join(", ", eventParams.Params.Select(p => p.Key + "=" + p.Value)));
        }

        public static void InAppPurchase(string purchaseId, string purchaseType, int purchaseAmount, int purchasePrice, string purchaseCurrency)
        {
            Send("InAppPurchase " + purchaseId + ", " + purchaseType + ", " + purchaseAmount + " for " + purchasePrice + " " + purchaseCurrency);
        }

        private static void Send(string line)
        {
            SentEvents.Add(line);
            Console.WriteLine("[analytics] " + line);
        }
    }
}

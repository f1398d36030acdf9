// Stand-in for the Play Store's billing service: not rebuilt. It knows only the products and
// prices that its caller gives it, and answers every purchase unpaid, unless a test's own call has
// approved that one purchase since the game connected: a new start's connection drops what an
// earlier one left approved.
using System.Collections.Generic;

namespace Billing
{
    public static class PlayStore
    {
        private static readonly Dictionary<string, string> Prices = new Dictionary<string, string>();
        private static readonly List<string> Approved = new List<string>();

        public static void AddProduct(string productId, string formattedPrice)
        {
            Prices[productId] = formattedPrice;
        }

        public static void ApprovePurchase(string productId)
        {
            Approved.Add(productId);
        }

        public static bool Connect(string publicKey)
        {
            Approved.Clear();
            return true;
        }

        public static Dictionary<string, string> QueryPrices(string[] productIds)
        {
            Dictionary<string, string> known = new Dictionary<string, string>();
            foreach (string productId in productIds)
            {
                if (Prices.ContainsKey(productId))
                {
                    known[productId] = Prices[productId];
                }
            }
            return known;
        }

        public static bool Purchase(string productId)
        {
            return Prices.ContainsKey(productId) && Approved.Remove(productId);
        }
    }
}

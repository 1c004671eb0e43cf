// Stand-in for the native store (billing) plugin: the game calls it and it answers later, one message
// at a time, as a native plugin answers through the engine. It takes no payment: every purchase answers
// unpaid, a failed receipt. Only test code sets Paid.
using System.Collections.Generic;

namespace Store
{
    public static class BillingPlugin
    {
        // "0" is a paid receipt; any other code is a failed one.
        public const string Unpaid = "1";

        public static bool Paid;

        private static readonly Queue<string[]> answers = new Queue<string[]>();
        private static readonly List<string> owned = new List<string>();
        private static int orders;

        // skus: ";"-separated product ids; empty asks for every product held.
        // Answer: "Query", then "sku=1" (held) or "sku=0" for each product.
        public static void Query(string skus)
        {
            List<string> answer = new List<string>();
            answer.Add("Query");
            foreach (string sku in skus.Length > 0 ? new List<string>(skus.Split(';')) : owned)
            {
                answer.Add(sku + (owned.Contains(sku) ? "=1" : "=0"));
            }
            answers.Enqueue(answer.ToArray());
        }

        // Answer: "Purchase", sku, order id, token, result code.
        public static void Purchase(string sku)
        {
            if (!Paid)
            {
                answers.Enqueue(new string[] { "Purchase", sku, string.Empty, string.Empty, Unpaid });
                return;
            }
            orders++;
            owned.Add(sku);
            answers.Enqueue(new string[] { "Purchase", sku, "order" + orders, "token" + orders, "0" });
        }

        // Answer: "Consume", sku.
        public static void Consume(string sku)
        {
            owned.Remove(sku);
            answers.Enqueue(new string[] { "Consume", sku });
        }

        // The next answer waiting, or null.
        public static string[] Receive()
        {
            return answers.Count > 0 ? answers.Dequeue() : null;
        }
    }
}

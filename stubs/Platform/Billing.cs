// Stand-in for the store billing service (the in-app billing SDK the shop imports): every purchase
// answers unpaid, unless a test itself sets paid.
using UnityEngine;

namespace XInAppGoogle
{
    public static class Billing
    {
        /// <summary>Only a test's own call may set this.</summary>
        public static bool paid = false;

        /// <summary>True when the goods are paid.</summary>
        public static bool Purchase(string itemCode)
        {
            Debug.Log("billing: " + itemCode + (paid ? " paid" : " unpaid"));
            return paid;
        }
    }
}

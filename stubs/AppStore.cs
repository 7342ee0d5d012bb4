// Stand-in for the app store (Unity IAP): it answers unpaid. VIP is off, nothing is bought, prices are unknown;
// only a test's own call may set VipActive.
using System;
using UnityEngine;

namespace Clicker
{
    public class AppStore : MonoBehaviour
    {
#pragma warning disable CS0067 // the store never reports a purchase
        public event Action<AppStoreProduct> onPurchased;
#pragma warning restore CS0067

        public bool VipActive { get; set; }

        public void Init()
        {
            Debug.Log("AppStore: no store here, nothing is bought");
        }

        public string GetPrice(string platformId) => string.Empty;

        public float GetPriceNumber(string platformId) => 0;
    }
}

// Stand-in for the ad network: an ad is always ready, a rewarded ad ends on a later frame with its reward, and each ad is logged.
using System;
using System.Collections;
using UnityEngine;

namespace Clicker
{
    public class AdsManager : MonoBehaviour
    {
        public bool IsReady => true;

        public void ShowRewarded(Action onRewarded, AdsPlacement placement, string item = "")
        {
            Debug.Log("Ads rewarded " + placement + " " + item);
            StartCoroutine(reward(onRewarded));
        }

        private IEnumerator reward(Action onRewarded)
        {
            yield return null;
            onRewarded();
        }

        public void ShowInterstitial()
        {
            Debug.Log("Ads interstitial");
        }
    }
}

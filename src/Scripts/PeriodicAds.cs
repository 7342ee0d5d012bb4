/*
 * Trigger shows an interstitial only if 90 s have passed since the last one, NoAds is 0 and an ad
 * is ready; the counter starts full, so the first Trigger can show one at once.
 */
using UnityEngine;

namespace Clicker {
	public class PeriodicAds : MonoBehaviour {
		private const float PERIOD = 90f;

		private float timeFromLastAd = PERIOD;

		private void Update() {
			timeFromLastAd += Time.deltaTime;
		}

		public void Trigger() {
			if (timeFromLastAd < PERIOD) return;
			if (Core.Player.NoAds != 0) return;
			if (!Core.Ads.IsReady) return;
			Core.Ads.ShowInterstitial();
			timeFromLastAd = 0f;
		}
	}
}

/*
 * Reports game events to AppMetrica. Each public method builds a dictionary of named parameters
 * and passes it, with a fixed event name, to report, which hands both to
 * AppMetrica.Instance.ReportEvent. Enum values go out as their names through ToString, and
 * BigInteger amounts as decimal strings.
 */
using System.Collections.Generic;
using System.Numerics;
using UnityEngine;

namespace Clicker {
	public class AnalyticsManager : MonoBehaviour {
		public void SendTutorialEvent(int step) {
			report("tutorial", new Dictionary<string, object> {
				{ "step", step }
			});
		}

		public void SendPlanetUnlockEvent(int planetId) {
			report("planet_unlock", new Dictionary<string, object> {
				{ "planet_id", planetId }
			});
		}

		public void SendEpochUnlockEvent(int epochId, int planetId) {
			report("epoch_unlock", new Dictionary<string, object> {
				{ "epoch_id", epochId },
				{ "planet_id", planetId }
			});
		}

		public void SendMonsterUnlockEvent(int creatureId, int planetId, int rank) {
			report("monster_unlock", new Dictionary<string, object> {
				{ "creature_id", creatureId },
				{ "planet_id", planetId },
				{ "rank", rank }
			});
		}

		public void SendUpgradeEvent(UpgradeType upgradeType, int level, int planetId) {
			report("upgrade", new Dictionary<string, object> {
				{ "upgrade_type", upgradeType.ToString() },
				{ "level", level },
				{ "planet_id", planetId }
			});
		}

		/// <summary>
		/// Hard-currency spends carry an int amount, while soft spends below send a BigInteger as
		/// text.
		/// </summary>
		public void SendHardEvent(GameCategory category, GameScreen screen, string itemId, int amount) {
			report("hard_spend", new Dictionary<string, object> {
				{ "category", category.ToString() },
				{ "screen", screen.ToString() },
				{ "item_id", itemId },
				{ "amount", amount }
			});
		}

		/// <summary>
		/// ToString keeps every digit of amounts beyond the range of long, such as 10^30.
		/// </summary>
		public void SendSoftEvent(GameCategory category, GameScreen screen, string itemId, BigInteger amount) {
			report("soft_spend", new Dictionary<string, object> {
				{ "category", category.ToString() },
				{ "screen", screen.ToString() },
				{ "item_id", itemId },
				{ "amount", amount.ToString() }
			});
		}

		public void SendMissionEvent(string missionId, int durationSeconds, string rewards) {
			report("mission", new Dictionary<string, object> {
				{ "mission_id", missionId },
				{ "duration_seconds", durationSeconds },
				{ "rewards", rewards }
			});
		}

		/// <summary>
		/// price is a float here, whereas the other money amounts are an int or BigInteger text.
		/// </summary>
		public void SendOfferEvent(string offerId, float price, string rewards, int durationSeconds, int secondsLeft, string action) {
			report("offer", new Dictionary<string, object> {
				{ "offer_id", offerId },
				{ "price", price },
				{ "rewards", rewards },
				{ "duration_seconds", durationSeconds },
				{ "seconds_left", secondsLeft },
				{ "action", action }
			});
		}

		public void SendBoosterEvent(BoosterType boosterType) {
			report("booster", new Dictionary<string, object> {
				{ "booster_type", boosterType.ToString() }
			});
		}

		/// <summary>
		/// planetId is a string in this event, where the other events take an int planet id; price
		/// is sent as text, as in soft_spend.
		/// </summary>
		public void SendMonsterEvent(MoneyType priceType, BigInteger price, string creatureName, string planetId, int rank) {
			report("monster_purchase", new Dictionary<string, object> {
				{ "price_type", priceType.ToString() },
				{ "price", price.ToString() },
				{ "creature_name", creatureName },
				{ "planet_id", planetId },
				{ "rank", rank }
			});
		}

		/// <summary>
		/// Every event passes through here, so this is the only place that names the analytics
		/// service.
		/// </summary>
		private void report(string name, Dictionary<string, object> parameters) {
			AppMetrica.Instance.ReportEvent(name, parameters);
		}
	}
}

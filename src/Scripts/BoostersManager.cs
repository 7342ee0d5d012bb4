/*
 * Tracks three boosters (bubble, creature discount and income), whose timers are kept by id in
 * Core.Player.Timers. Init subscribes to Core.Player.OnChanged, so the public flags are recomputed
 * only when player data changes, not as the timers tick. AddBoosterTime extends a running timer or
 * starts a new one and stores its id.
 */
using UnityEngine;

namespace Clicker {
	public class BoostersManager : MonoBehaviour {
		public bool IsBubbleActive;
		public bool IsCreaturesDiscountActive;
		public bool IsIncomeActive;

		private PlayerTimer bubbleTimer;
		private PlayerTimer incomeTimer;
		private PlayerTimer creatureDiscountTimer;

		public void Init () {
			Core.Player.OnChanged += onPlayerChanged;
		}
		
		private void onPlayerChanged () {
			bubbleTimer = Core.Player.Timers.GetTimerById(Core.Player.Timers.bubbleBoosterTimerId);
			incomeTimer = Core.Player.Timers.GetTimerById(Core.Player.Timers.incomeBoosterTimerId);
			creatureDiscountTimer = Core.Player.Timers.GetTimerById(Core.Player.Timers.discountBoosterTimerId);

			IsBubbleActive = bubbleTimer != null && !bubbleTimer.IsFinished;
			IsCreaturesDiscountActive = creatureDiscountTimer != null && !creatureDiscountTimer.IsFinished;
			IsIncomeActive = incomeTimer != null && !incomeTimer.IsFinished;
		}

		/// <summary>
		/// A booster type not handled here leaves id at 0, which is then looked up like any other
		/// id. A running timer is extended: 30 seconds left plus 60 gives 90. A finished or missing
		/// timer is replaced by a new 60 second timer instead.
		/// </summary>
		public void AddBoosterTime(BoosterType boosterType, long seconds) {
			int id = 0;
			switch (boosterType) {
					case BoosterType.BubbleTime:
						id = Core.Player.Timers.bubbleBoosterTimerId;
						break;
					case BoosterType.CreaturesDiscount:
						id = Core.Player.Timers.discountBoosterTimerId;
						break;
					case BoosterType.Income:
						id = Core.Player.Timers.incomeBoosterTimerId;
						break;
			}

			PlayerTimer timer = Core.Player.Timers.GetTimerById(id);
			if (timer != null && !timer.IsFinished) {
				timer.AddSeconds(seconds);
			} else {
				PlayerTimer newTimer = Core.Player.Timers.AddTimer(seconds);
				switch (boosterType) {
					case BoosterType.BubbleTime:
						Core.Player.Timers.bubbleBoosterTimerId = newTimer.tId;
						break;
					case BoosterType.CreaturesDiscount:
						Core.Player.Timers.discountBoosterTimerId = newTimer.tId;
						break;
					case BoosterType.Income:
						Core.Player.Timers.incomeBoosterTimerId = newTimer.tId;
						break;
				}
			}
		}
		
	}
}

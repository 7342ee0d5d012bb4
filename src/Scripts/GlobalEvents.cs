/*
 * Each frame, passes Time.deltaTime to every handler of the static onUpdateDelta event.
 */
using UnityEngine;

namespace Clicker {
	public class GlobalEvents : MonoBehaviour {
		public static event OnUpdateDelta onUpdateDelta;

		private void Update() {
			if (onUpdateDelta != null) onUpdateDelta(Time.deltaTime);
		}
	}
}

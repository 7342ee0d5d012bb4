/*
 * Two float helpers: a per-axis closeness test on x and y that ignores z, and a linear remap from
 * [min, max] onto [minAllowed, maxAllowed], where 5 in [0, 10] maps onto [100, 200] as 150.
 */
using UnityEngine;

namespace Clicker {
	public static class Utils {
		public static bool CheckPlanarDistanceXY(Vector3 a, Vector3 b, float distance) {
			return Mathf.Abs(a.x - b.x) <= distance && Mathf.Abs(a.y - b.y) <= distance;
		}

		public static float scaleBetween(float value, float minAllowed, float maxAllowed, float min, float max) {
			return (maxAllowed - minAllowed) * (value - min) / (max - min) + minAllowed;
		}
	}
}

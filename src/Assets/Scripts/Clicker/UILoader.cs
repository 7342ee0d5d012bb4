/*
 * Runs an imitation loading bar: Update advances it by a random step that shrinks as it grows and
 * caps it at 0.8 until SetComplete jumps it to 1.
 */
using UnityEngine;

namespace Clicker
{
	public class UILoader : UIBase
	{
		[SerializeField] RectTransform progress;
		float progressVal = 0;

		bool complete = false;

		public override void Show()
		{
			base.Show();

			progressVal = 0;
		}

		public void SetComplete()
		{
			complete = true;

			progressVal = 1;
		}

		private void Update()
		{
			// At 0.4 the slowing factor is 0.4, and past about 0.66 it bottoms out at 0.01.
			progressVal += Time.deltaTime * 0.2f * Random.Range(0.1f, 2f) * Mathf.Clamp(1 - progressVal * 1.5f, 0.01f, 1);

			if (complete)
			{
				progressVal = Mathf.Clamp01(progressVal);
			}
			else
			{
				progressVal = Mathf.Clamp(progressVal, 0, 0.8f);
			}

			progress.anchorMax = new Vector2(progressVal, 1);
			progress.offsetMax = Vector3.zero;

		}
	}
}

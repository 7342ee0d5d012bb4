/*
 * Animates the tutorial hand in one of two modes chosen by the Hand methods: pulsing in place at a
 * point, or sliding from one point to another. Both read the single timer that Update advances,
 * and each call applies the new pose at once instead of waiting for Update.
 */
using UnityEngine;

namespace Clicker
{
    public class TutorialPanel : MonoBehaviour
    {
        [SerializeField] private Transform hand;
        [SerializeField] private GameObject creature;

        private bool moving;
        private Vector3 from;
        private Vector3 to;
        // advanced only by Update, so repeated calls do not restart the animation
        private float timer;

        public void SetHandActive(bool active)
        {
            hand.gameObject.SetActive(active);
        }

        public void SetCreatureActive(bool active)
        {
            creature.SetActive(active);
        }

        public void HandToPointPulse(Vector3 point)
        {
            moving = false;
            to = point;
            apply();
        }

        public void HandPointToFrom(Vector3 to, Vector3 from)
        {
            moving = true;
            this.to = to;
            this.from = from;
            apply();
        }

        private void Update()
        {
            timer += Time.deltaTime;
            // The timer keeps running while the hand is hidden; only applying the pose waits for
            // the hand to be active.
            if (hand.gameObject.activeSelf)
                apply();
        }

        private void apply()
        {
            if (moving)
            {
                // timer % 1 restarts the slide every second: at timer 2.25 the hand is a quarter
                // of the way from from to to.
                hand.position = Vector3.Lerp(from, to, timer % 1f);
                hand.localScale = Vector3.one;
            }
            else
            {
                hand.position = to;
                // Scale swings between 1 and 1.2; |sin(5t)| repeats every π/5 seconds, about 0.63
                // s.
                hand.localScale = Vector3.one * (1f + 0.2f * Mathf.Abs(Mathf.Sin(timer * 5f)));
            }
        }
    }
}

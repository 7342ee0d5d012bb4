/*
 * A bubble either falls from its spawn point to a target over one second and then plays its start
 * and idle animations, or snaps straight to idle when another epoch is on screen. Tapping it turns
 * it into a creature at its position and returns it to the pool.
 */
using UnityEngine;

namespace Clicker
{
    public class BubbleView : EntityView
    {
        private float moveLerp;
        private Vector3 startPosition;
        private Vector3 targetPosition;

        private float startAnimationTimer;

        /// <summary>
        /// The states are 0 moving, 1 start animation running, 2 switch to idle, and 3 idle.
        /// </summary>
        private int state;
        /// <summary>
        /// This is a rate rather than a duration: moveLerp grows by deltaTime*1, so a move takes
        /// one second.
        /// </summary>
        private float moveTime = 1f;
        private float moveSpeed = 10f;
        private Animation anim;

        protected override void Awake()
        {
            base.Awake();
            anim = GetComponent<Animation>();
        }

        protected override void mouseUp()
        {
            base.mouseUp();
            GameManager.gameController.AddCreatureFromBubble(t.position);
            RemoveView();

            // Taps during tutorial steps 2 and 4 report and advance the tutorial, which
            // GameManager is waiting on.
            if (GameManager.tutorialState == 2 || GameManager.tutorialState == 4)
            {
                Core.Analytics.SendTutorialEvent(GameManager.tutorialState);
                GameManager.tutorialState++;
            }

            Core.Audio.PlayUI(AudioManager.UISoundType.BubbleOpen);
        }

        public void StartMovingTo(Vector3 position)
        {
            // EpochsView hides bubbles outside epoch 1, so there the fall is skipped and the
            // bubble is placed at its target already idle.
            if (GameManager.gameView.selectedEpochId == 1)
            {
                startPosition = t.position;
                targetPosition = position;
                moveLerp = 0f;

                startAnimationTimer = -1;

                state = 0;

                if (anim.isPlaying)
                {
                    anim.Stop();
                }
            }
            else
            {
                if (anim.isPlaying)
                {
                    anim.Stop();
                }
                startPosition = targetPosition = position;
                t.position = position;
                moveLerp = 0;
                state = 3;
                anim.Play("BubbleIdle");
            }
        }

        protected override void Update()
        {
            base.Update();

            moveLerp = Mathf.Clamp01(moveLerp + Time.deltaTime * moveTime);
            t.position = Vector3.Lerp(startPosition, targetPosition, moveLerp);

            if (moveLerp >= 1)
            {
                if (state == 0)
                {
                    anim.Play("BubbleStart");
                    // The time left for BubbleStart, about 0.67 s, before switching to idle.
                    startAnimationTimer = 2f / 3f;
                    state = 1;
                }
                else if (state == 1)
                {
                    startAnimationTimer -= Time.deltaTime;
                    if (startAnimationTimer < 0)
                        state = 2;
                }
                else if (state == 2)
                {
                    anim.Play("BubbleIdle");
                    state = 3;
                }
            }
        }

        /// <summary>
        /// Returns the bubble to the pool, then drops it from the view's list. ClearBubbles relies
        /// on this removal.
        /// </summary>
        public void RemoveView()
        {
            Core.ReturnToPool(this.gameObject);
            GameManager.gameView.RemoveBubbleView(this);

        }
    }
}

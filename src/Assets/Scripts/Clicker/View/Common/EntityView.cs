/*
 * Base for world sprites: caches the transform and SpriteRenderer, forwards mouse presses to
 * overridable hooks, and each frame sets draw order and depth from the object's height.
 */
using UnityEngine;

namespace Clicker
{
    public class EntityView : MonoBehaviour
    {
        public Transform t;
        protected SpriteRenderer sr;

        protected virtual void Awake()
        {
            t = transform;
            sr = GetComponent<SpriteRenderer>();
        }

        public void Place(Vector3 position)
        {
            t.localPosition = position;
        }

        private void OnMouseDown()
        {
            mouseDown();
        }

        private void OnMouseUp()
        {
            mouseUp();
        }

        protected virtual void mouseUp()
        {

        }

        protected virtual void mouseDown()
        {

        }

        protected virtual void Update()
        {
            // Higher objects draw further back. At y=0 the order is 1000-500=500, and at y=1 it is
            // 490. The lerp is clamped, so z=10*lerp-5 stays within [-5,5].
            sr.sortingOrder = 1000 - (int)((t.position.y + 50) * 10);
            float lerp = Utils.scaleBetween(t.position.y, 0, 1, -5f, 5f);
            lerp = Mathf.Clamp01(lerp);

            var pos = t.position;
            pos.z = 10f * lerp - 5f;
            t.position = pos;
        }
    }
}

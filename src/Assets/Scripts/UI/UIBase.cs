/*
 * Base of the UI panels: being shown means being active, and subclasses override Show, Hide, Init
 * and Awake to add their own steps, which SetActive reaches through Show and Hide.
 */
using UnityEngine;

namespace Clicker
{
    public class UIBase : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        public virtual void Init()
        {
        }

        public virtual void Show()
        {
            gameObject.SetActive(true);
        }

        public virtual void Hide()
        {
            gameObject.SetActive(false);
        }

        // only on a change, so a shown panel is not shown again
        public void SetActive(bool active)
        {
            if (gameObject.activeSelf == active)
                return;
            if (active)
                Show();
            else
                Hide();
        }
    }
}

using UnityEngine;
using UnityEngine.UI;

namespace Clicker
{
    /// <summary> Button to close panel </summary>
    public class CloseButton : MonoBehaviour
    {
        /// <summary> Parent panel </summary>
        UIBase parentPanel;

        /// <summary> Awake </summary>
        void Awake()
        {
            // Found once in Awake, so the button must already sit under a UIBase; otherwise a
            // click throws.
            parentPanel = GetComponentInParent<UIBase>();
            Button btn = GetComponent<Button>();
            btn.onClick.AddListener(() =>
            {
                parentPanel.Hide();
            });
        }
    }
}

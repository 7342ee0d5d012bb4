using UnityEngine;
using UnityEngine.UI;

namespace Clicker
{
    /// <summary> Button to close panel </summary>
    public class CloseButton : MonoBehaviour
    {
        /// <summary> Parent panel </summary>
        UIBase parentPanle;

        /// <summary> Awake </summary>
        void Awake()
        {
            parentPanle = GetComponentInParent<UIBase>();
            Button btn = GetComponent<Button>();
            btn.onClick.AddListener(() =>
            {
                parentPanle.Hide();
            });
        }
    }
}

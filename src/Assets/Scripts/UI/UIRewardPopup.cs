/*
 * Popup with no behaviour of its own beyond what UIBase provides.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Clicker
{
    public class UIRewardPopup : UIBase
    {
    }
}

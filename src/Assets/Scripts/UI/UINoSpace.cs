/*
 * Popup with no behaviour of its own beyond what UIBase provides.
 */
using UnityEngine;

namespace Clicker
{
    public class UINoSpace : UIBase
    {
    }
}

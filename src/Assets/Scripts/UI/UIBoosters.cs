using UnityEngine;
using UnityEngine.UI;

namespace Clicker
{
    /// <summary> UI boosters panel</summary>
    public class UIBoosters : UIBase {
    }
}

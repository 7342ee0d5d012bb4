/*
 * Sets the Text on this GameObject to the localized string for key, polling every frame in a Start
 * coroutine until Core.Localizator exists.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Clicker
{
    public class TranslateByKey : MonoBehaviour {

        [SerializeField]
        private string key;
        private IEnumerator Start()
        {
            while(Core.Localizator == null)
            {
                yield return null;
            }
            GetComponent<Text>().text = Core.Localizator.Get(key);
        }
    }
}

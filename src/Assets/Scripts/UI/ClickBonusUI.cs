using UnityEngine;
using UnityEngine.UI;

namespace Clicker
{
    /// <summary>
    /// Floating bonus label that rises one unit per second and destroys itself after LIFETIME
    /// seconds.
    /// </summary>
    public class ClickBonusUI : MonoBehaviour
    {
        private const float LIFETIME = 1f;

        private float timer;

        public static void Show(string text, bool hardMoney, Vector3 position)
        {
            GameObject obj = new GameObject("ClickBonus");
            obj.transform.position = position;
            obj.AddComponent<Text>().text = text;

            // the icon on a child: Unity allows one Graphic per object
            GameObject icon = new GameObject("Icon");
            icon.transform.SetParent(obj.transform);
            icon.transform.localPosition = Vector3.zero;
            icon.AddComponent<Image>().sprite = hardMoney ? Core.GameSettings.Icons.HardMoneySmall : Core.GameSettings.Icons.SoftMoneySmall;

            obj.AddComponent<ClickBonusUI>();
        }

        private void Update()
        {
            // Rises by deltaTime each frame, so with LIFETIME 1 it ends about one unit above its
            // start.
            transform.position += new Vector3(0, Time.deltaTime, 0);
            timer += Time.deltaTime;
            if (timer >= LIFETIME)
                Destroy(gameObject);
        }
    }
}

// Stand-in for Unity's UI, events, scene management, Unity IAP's ProductType and the social platforms namespace.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public bool interactable = true;
        public UnityEvent onClick = new UnityEvent();

        // A player's tap: it reaches onClick only on a button active in the hierarchy, enabled and interactable.
        public void Press()
        {
            if (gameObject.activeInHierarchy && enabled && interactable) onClick.Invoke();
        }
    }

    public class Text : MonoBehaviour
    {
        private static readonly Font arial = new Font { name = "Arial" };

        public string text = "";
        public Font font = arial;
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        public Sprite overrideSprite { get; set; }
        public Color color = Color.white;
        public float fillAmount = 1;
    }

    public class HorizontalLayoutGroup : MonoBehaviour
    {
        public float spacing;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke()
        {
            foreach (var call in listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The start registers how each scene is built, since there are no scene files.
        public static void Register(string sceneName, Action build) => Engine.scenes[sceneName] = build;

        // Unloads the objects not kept with DontDestroyOnLoad and builds the scene on the next frame.
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var operation = new AsyncOperation();
            Engine.LoadScene(sceneName, operation);
            return operation;
        }
    }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
}

namespace UnityEngine.SocialPlatforms
{
}

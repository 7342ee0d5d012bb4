/*
 * Fills one row of a collection screen from a set of serialized slots, each with a button, an
 * icon, a connector line and a text field. A row shows creature icons, question-mark placeholders,
 * epoch names, or a two- or four-circle decoration. Slots past the supplied data get their buttons
 * hidden. A row with exactly two entries gets 220 spacing, and any other count gets none.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Clicker
{
    public class CollectionListItem : MonoBehaviour
    {
        [SerializeField]
        private CollectionSingleItem[] innerItems;

        [SerializeField]
        private GameObject circle2;
        [SerializeField]
        private GameObject circle4;

        [SerializeField]
        private UnityEngine.UI.HorizontalLayoutGroup layout;

        private CreatureData creatureData;

        /// <summary>
        /// Slot i shows creatures[i], and slots at or past creatures.Count are hidden. Ids beyond
        /// innerItems.Length are ignored.
        /// </summary>
        public void Init(List<int> creatures)
        {
            for (var i = 0; i < innerItems.Length; i++)
            {
                if (i < creatures.Count)
                {
                    creatureData = Core.GameData.Creatures.Get(creatures[i]);
                    innerItems[i].iconImage.sprite = creatureData.CreatureSprite;
                    innerItems[i].btn.onClick.AddListener(
                        () =>
                        {
                        });
                }
                else
                {
                    innerItems[i].btn.gameObject.SetActive(false);
                }
            }

            layout.spacing = creatures.Count == 2 ? 220 : 0;
        }

        public void InitEmpty()
        {
            foreach (var item in innerItems)
            {
                item.btn.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// available must not be longer than innerItems. Unavailable slots get the question-mark
        /// icon as overrideSprite, and null clears it so the base sprite shows. isLast hides the
        /// connector lines.
        /// </summary>
        public void SetAvailable(bool[] available, bool isLast)
        {
            for (var i = 0; i < available.Length; i++)
            {
                innerItems[i].iconImage.gameObject.SetActive(true);
                innerItems[i].epochNameField.gameObject.SetActive(false);
                innerItems[i].iconImage.overrideSprite = available[i] ? null : Core.GameSettings.Icons.QuestionMark;
                innerItems[i].lineImage.gameObject.SetActive(!isLast);
            }
            circle2.SetActive(false);
            circle4.SetActive(false);
        }

        /// <summary>
        /// Hides every slot and shows only the decoration that matches the count. Values other than
        /// 2 or 4 show neither decoration.
        /// </summary>
        public void SetCircles(int circles)
        {
            for (var i = 0; i < innerItems.Length; i++)
            {
                innerItems[i].btn.gameObject.SetActive(false);
            }
            circle2.SetActive(circles == 2);
            circle4.SetActive(circles == 4);
        }

        /// <summary>
        /// The first loop enables buttons only for slots that get a name. The second loop swaps
        /// icons for the localized name, so names must not outnumber slots.
        /// </summary>
        public void SetEpochName(string[] names)
        {
            var idx = 0;
            foreach (var item in innerItems)
            {
                item.btn.gameObject.SetActive(idx < names.Length);
                idx++;
            }

            for (var i = 0; i < names.Length; i++)
            {
                innerItems[i].iconImage.gameObject.SetActive(false);
                innerItems[i].epochNameField.gameObject.SetActive(true);
                innerItems[i].epochNameField.text = Core.Localizator.Get(names[i]);
            }

            circle2.SetActive(false);
            circle4.SetActive(false);

            layout.spacing = names.Length == 2 ? 220 : 0;
        }
    }

    [System.Serializable]
    public class CollectionSingleItem
    {
        public Button btn;
        public Image iconImage;
        public Image lineImage;
        public Text epochNameField;
    }
}

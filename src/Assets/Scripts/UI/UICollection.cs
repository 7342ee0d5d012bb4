/*
 * Lays the creature collection out as rows that follow the epoch tree. Each creature row shows the
 * creature at one position in every epoch of the current tier, and between tiers a row carries the
 * next epochs' names, with a circles row before it when the tree branches. getCollectionDepth
 * gives the row count, Init creates and fills the rows once, and each Show repeats the same walk
 * to mark collected creatures, so both walks must step identically because updateAvailable indexes
 * items by the same counter.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Clicker
{
    /// <summary> UI collection panel</summary>
    public class UICollection : UIBase
    {
        /// <summary> List item template</summary>
        [SerializeField]
        private CollectionListItem listItemTemplate;
        /// <summary> Button to open settnigs panel</summary>
        [SerializeField]
        private Button settingsBtn;
        /// <summary> Collection progress field</summary>
        [SerializeField]
        private Text progressField;

        /// <summary> Collection items</summary>
        private List<CollectionListItem> items;

        /// <summary> Initilizaion</summary>
        public override void Init()
        {
            base.Init();
            settingsBtn.onClick.AddListener(() => { Core.UI.settings.Show(); });

            items = new List<CollectionListItem>();
            // Example: epoch 1 has 3 creatures and branches to epochs 2 and 3, each with 2
            // creatures and no successors, so depth is 3+1+1+2+1 = 8. Rows 0-2 hold one creature
            // each, row 3 gets SetCircles(2), the extra row gets both names and i skips to 4, rows
            // 5-6 hold two creatures each, and row 7 gets an empty name list.
            int depth = getCollectionDepth();
            int currentIndex = 0;
            List<EpochData> currentEpochs = new List<EpochData>();
            currentEpochs.Add(Core.GameData.Epochs.GetById(1));
            for (int i = 0; i < depth; i++)
            {
                CollectionListItem item = Instantiate(listItemTemplate);
                item.transform.SetParent(listItemTemplate.transform.parent);
                item.transform.localScale = Vector3.one;
                items.Add(item);
                // Reaching the end of the first epoch's creatures closes the tier; every epoch in
                // the tier is replaced by all of its next epochs.
                if (currentIndex == currentEpochs[0].creatures.Count)
                {
                    int currentEpochNumber = currentEpochs.Count;
                    List<EpochData> newEpochs = new List<EpochData>();
                    List<string> newEpochNames = new List<string>();
                    foreach (EpochData epoch in currentEpochs)
                    {
                        foreach (int epochId in epoch.nextEpochs)
                        {
                            EpochData nextEpoch = Core.GameData.Epochs.GetById(epochId);
                            newEpochs.Add(nextEpoch);
                            newEpochNames.Add(nextEpoch.epochName);
                        }
                    }
                    currentEpochs.Clear();
                    currentEpochs = newEpochs;
                    currentIndex = 0;
                    // With several successors two rows are used: item shows one circle per new
                    // epoch, or is hidden when the epoch count did not change, and item2 carries
                    // the names; i++ counts item2 against depth.
                    if (newEpochNames.Count > 1)
                    {
                        CollectionListItem item2 = Instantiate(listItemTemplate);
                        item2.transform.SetParent(listItemTemplate.transform.parent);
                        item2.transform.localScale = Vector3.one;
                        items.Add(item2);
                        if (currentEpochs.Count != currentEpochNumber)
                        {
                            item.SetCircles(newEpochNames.Count);
                        }
                        else
                        {
                            item.InitEmpty();
                            item.gameObject.SetActive(false);
                        }
                        item2.SetEpochName(newEpochNames.ToArray());
                        i++;
                    } else
                    {
                        // With one successor this row shows its name; after the last epoch the
                        // list is empty, which fills the final info row.
                        item.SetEpochName(newEpochNames.ToArray());
                    }
                }
                else
                {
                    List<int> creatures = new List<int>();
                    foreach (EpochData epoch in currentEpochs)
                    {
                        // Every parallel epoch needs at least currentIndex+1 creatures, since the
                        // same index is read from each of them.
                        creatures.Add(epoch.creatures[currentIndex]);
                    }
                    item.Init(creatures);
                    currentIndex++;
                }
            }
            listItemTemplate.gameObject.SetActive(false);            
        }

        /// <summary> Get collection depth for UI </summary>
        private int getCollectionDepth()
        {
            // Follows only nextEpochs[0] at each step, so every epoch in a tier is counted as
            // having that epoch's creature count.
            int depth = 0;
            EpochData epoch = Core.GameData.Epochs.epochs[0];
            while (true)
            {
                depth += epoch.creatures.Count;
                if (epoch.nextEpochs == null || epoch.nextEpochs.Count == 0)
                {
                    // additional element with collection list info
                    depth += 1;
                    break;
                }
                else
                {
                    // additional elements to disable
                    depth += 1;
                    // A branching step adds one more row for the names row that follows the
                    // circles row.
                    if (epoch.nextEpochs.Count > 1)
                    {
                        depth += 1;
                    }
                    epoch = Core.GameData.Epochs.GetById(epoch.nextEpochs[0]);
                }
            }

            return depth;
        }

        /// <summary> Show </summary>
        public override void Show()
        {
            base.Show();
            updateAvailable();
        }

        /// <summary> Update item available by data </summary>
        private void updateAvailable()
        {
            // Shows collected creatures out of all configured creatures.
            progressField.text = string.Format(Core.Localizator.Get("collection_progress"), Core.Player.PlanetsSave.collection.Count, Core.GameData.Creatures.creatures.Length);
            int depth = getCollectionDepth();
            int currentIndex = 0;
            List<EpochData> currentEpochs = new List<EpochData>();
            currentEpochs.Add(Core.GameData.Epochs.GetById(1));
            for (int i = 0; i < depth; i++)
            {
                CollectionListItem item = items[i];
                if (currentIndex == currentEpochs[0].creatures.Count)
                {
                    List<EpochData> newEpochs = new List<EpochData>();
                    foreach (EpochData epoch in currentEpochs)
                    {
                        foreach (int epochId in epoch.nextEpochs)
                        {
                            EpochData nextEpoch = Core.GameData.Epochs.GetById(epochId);
                            newEpochs.Add(nextEpoch);
                        }
                    }
                    currentEpochs.Clear();
                    currentEpochs = newEpochs;
                    currentIndex = 0;
                    // Skips the extra names row created in Init so that i stays aligned with
                    // items; separator rows are not updated.
                    if (currentEpochs.Count > 1)
                    {
                        i++;
                    }
                }
                else
                {
                    List<int> creatures = new List<int>();
                    foreach (EpochData epoch in currentEpochs)
                    {
                        creatures.Add(epoch.creatures[currentIndex]);
                    }
                    List<bool> available = new List<bool>();
                    for (int j = 0; j < creatures.Count; j++)
                    {
                        available.Add(Core.Player.PlanetsSave.collection.Contains(creatures[j]));
                    }
                    // The second argument is true when the epochs in this tier hold a single
                    // creature each.
                    item.SetAvailable(available.ToArray(), currentEpochs[0].creatures.Count == 1);
                    currentIndex++;
                }
            }
        }
    }
}

/*
 * Popup for reaching a new epoch. It shows the epoch's image and name, up to three of its
 * creatures, and one slot for each epoch in the list that GetEpochsList returns, marking which
 * epochs are unlocked and which is current. Closing the popup triggers the rate-us popup, except
 * while the UI is in the Start state.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Clicker
{
    public class UINewEpoch : UIBase
    {
        [SerializeField] private Text epochNameField;
        [SerializeField] private Image epochImage;
        [SerializeField] private Image[] creaturesImages;
        [SerializeField] private Image[] creatureIconsImages;
        [SerializeField] private Image[] markersSimple;
        [SerializeField] private Image[] markersActive;
        [SerializeField] private Image[] markersUnlocked;
        [SerializeField] private Image[] epochImages;
        [SerializeField] private Image[] epochBg;
        [SerializeField] private Image[] epochLights;
        [SerializeField] private Button okBtn;

        public override void Init()
        {
            base.Init();
            okBtn.onClick.AddListener(() =>
            {
                Hide();
            });
        }

        public void Show(int newEpochId)
        {
            updateUI(newEpochId);
            Show();
            
            Core.Audio.PlayUI(AudioManager.UISoundType.NewEpoch);
        }

        public override void Hide()
        {
            base.Hide();
            if (Core.UI != null && Core.UI.state != UIState.Start)
            {
                Core.UI.rateus.Trigger();
            }
        }

        private void updateUI(int epochId)
        {
            var epoch = Core.GameData.Epochs.GetById(epochId);

            epochImage.sprite = epoch.EpochSprite(Core.Player.PlanetsSave.currentPlanetId);

            // Every creature image is hidden first so slots left from a previously shown epoch do
            // not stay visible.
            foreach (var creatureIconsImage in creaturesImages)
                creatureIconsImage.enabled = false;

            // An epoch with a single creature uses slot 3 alone rather than slot 0, so
            // creaturesImages needs at least four entries.
            if (epoch.creatures.Count == 1)
            {
                creaturesImages[3].enabled = true;
                var creature0 = Core.GameData.Creatures.Get(epoch.creatures[0]);
                creaturesImages[3].sprite = creature0.CreatureSprite;
            }
            else
            {
                // Otherwise the first three creatures at most fill slots 0 to 2; any further
                // creatures are not shown.
                for (int i = 0; i < epoch.creatures.Count && i < 3; i++)
                {
                    creaturesImages[i].enabled = true;
                    var creature0 = Core.GameData.Creatures.Get(epoch.creatures[i]);
                    creaturesImages[i].sprite = creature0.CreatureSprite;
                }
            }

            epochNameField.text = Core.Localizator.Get(epoch.epochName);

            var list = Core.GameData.Epochs.GetEpochsList(epochId);
            // Slots at or before this index count as unlocked. For example, index 2 in a list of
            // five epochs unlocks slots 0 to 2 and leaves slots 3 and 4 with the plain marker
            // only.
            var index = list.IndexOf(epoch.id);
            
            for (int i = 0; i < list.Count; i++)
            {
                var epoch0 = Core.GameData.Epochs.GetById(list[i]);
                // Each epoch is represented by its first creature, so every epoch in the list
                // needs at least one creature.
                var creature0 = Core.GameData.Creatures.Get(epoch0.creatures[0]);

                // Only the slot that matches epochId gets the active marker and the light.
                var isActive = epochId == epoch0.id;
                var isUnlocked = index >= i;

                creatureIconsImages[i].sprite = creature0.CreatureSprite;
                epochImages[i].sprite = epoch0.EpochIcon;
                markersSimple[i].gameObject.SetActive(!isUnlocked);
                markersActive[i].gameObject.SetActive(isActive);
                epochLights[i].gameObject.SetActive(isActive);
                markersUnlocked[i].gameObject.SetActive(isUnlocked);
                epochBg[i].gameObject.SetActive(isUnlocked);
                epochImages[i].gameObject.SetActive(isUnlocked);
                creatureIconsImages[i].gameObject.SetActive(isUnlocked);
            }
        }
    }
}

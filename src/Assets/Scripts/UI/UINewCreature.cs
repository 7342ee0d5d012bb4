/*
 * Popup announcing a newly obtained creature. Show(id) fills in the creature's name, its sprite
 * and a row covering every creature in the same epoch, then shows the popup and plays a sound.
 * Hiding the popup flies a hard coin to the money bar and credits one hard coin a second later. If
 * SetNewEpochId was called beforehand, Hide also opens that epoch in the list and shows the
 * new-epoch popup a quarter second later. The share button grants one hard coin and stays disabled
 * until the next Show.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Clicker
{
    public class UINewCreature : UIBase
    {
        [SerializeField] private Text creatureNameField;
        [SerializeField] private Text creatureNameSingleField;
        [SerializeField] private Image creatureIconImage;
        [SerializeField] private Image[] creatureIconsImages;
        [SerializeField] private Image[] markersSimple;
        [SerializeField] private Image[] markersNew;
        [SerializeField] private Image[] markersUnlocked;
        [SerializeField] private GameObject epochProgress;

        [SerializeField] private Transform hardMoneyObject;

        [SerializeField] private Button okBtn;
        [SerializeField] private Button shareBtn;

        /// <summary>
        /// Zero means no epoch is pending; any other value is used and reset to zero by the next
        /// Hide.
        /// </summary>
        private int newEpochId = 0;

        public void SetNewEpochId(int epochId)
        {
            newEpochId = epochId;
        }

        public override void Init()
        {
            base.Init();
            okBtn.onClick.AddListener(() =>
            {
                Hide();
            });

            shareBtn.onClick.AddListener(() =>
            {
                Core.Player.AddMoney(MoneyType.Hard, 1);
                // Disabled so a single showing of the popup pays the share bonus at most once.
                shareBtn.interactable = false;
            });
        }

        public override void Show()
        {
            base.Show();
            shareBtn.interactable = true;
        }
        
        public void Show(int newCreatureId)
        {
            // The UI is filled before Show so the popup never appears with the previous creature
            // on it.
            updateUI(newCreatureId);
            Show();
            
            Core.Audio.PlayUI(AudioManager.UISoundType.NewCreature);
        }

        public override void Hide()
        {
            base.Hide();
            // Skips the coin reward when Core.UI is not set.
            if (Core.UI != null)
            {
                Core.UI.hardMoneyBonus.Show(hardMoneyObject.position, Core.UI.moneyButtons.hardMoneyObject.position);

                Core.WaitBefore(1f, () =>
                {
                    Core.Player.AddMoney(MoneyType.Hard, 1);
                });
            }

            if (newEpochId != 0)
            {
                // The id is read and reset inside the delayed callback, after this popup has
                // already hidden.
                Core.WaitBefore(0.25f, () =>
                {
                    Core.UI.game.epochsList.OpenEpoch(newEpochId);
                    Core.UI.newEpoch.Show(newEpochId);
                    newEpochId = 0;
                });
            }
        }

        private void updateUI(int creatureId)
        {
            var epoch = Core.GameData.Epochs.GetByCreatureId(creatureId);
            var creature = Core.GameData.Creatures.Get(creatureId);

            creatureIconImage.sprite = creature.CreatureSprite;
            // Both name fields get the same localized text. Final forms use the single field and
            // hide the epoch progress row.
            creatureNameSingleField.text = creatureNameField.text = Core.Localizator.Get(creature.creatureName);
            
            creatureNameField.gameObject.SetActive(!creature.IsFinalForm);
            creatureNameSingleField.gameObject.SetActive(creature.IsFinalForm);
            epochProgress.SetActive(!creature.IsFinalForm);
            
            // Position of the new creature in its epoch; every slot up to and including it counts
            // as unlocked. For an epoch [7, 8, 9] with creature 8, the index is 1, so slots 0 and
            // 1 are lit and slot 2 is drawn black.
            var index = epoch.creatures.IndexOf(creature.id);

            for (int i = 0; i < epoch.creatures.Count; i++)
            {
                var creat = Core.GameData.Creatures.Get(epoch.creatures[i]);
                var isNew = creat.id == creature.id;
                // The slot arrays must be at least as long as the epoch's creature list.
                var isUnlocked = index >= i;

                creatureIconsImages[i].sprite = creat.CreatureSprite;
                markersSimple[i].gameObject.SetActive(!isNew);
                markersNew[i].gameObject.SetActive(isNew);
                // The new creature's slot shows the new marker instead of the unlocked marker.
                markersUnlocked[i].gameObject.SetActive(!isNew && isUnlocked);
                creatureIconsImages[i].color = isUnlocked ? Color.white : Color.black;
            }
        }
    }
}

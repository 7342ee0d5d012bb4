/*
 * Keeps the lists of creature and bubble views for the scene and decides which ones are visible.
 * Views are taken from pools and parented here, and the lists shrink when views remove themselves.
 * Selecting an epoch swaps the background, shows only that epoch's creatures, shows bubbles only
 * for epoch 1, and notifies GameManager listeners.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Clicker
{
    public class EpochsView : MonoBehaviour
    {
        public EpochsController epochsController;

        [SerializeField]
        private SpriteRenderer epochBackground; 
        
        public List<CreatureView> creatureViews;
        public List<BubbleView> bubbleViews;

        public int selectedEpochId { get; private set; }

        public void Init(EpochsController epochsController)
        {
            this.epochsController = epochsController;
            
            creatureViews = new List<CreatureView>();
            bubbleViews = new List<BubbleView>();

            SelectEpoch(1);
        }

        public void ClearBubbles()
        {
            // Walks backwards because RemoveView removes each bubble from this list.
            for (var i = bubbleViews.Count - 1; i >= 0; i--)
            {
                bubbleViews[i].RemoveView();
            }
        }

        public void SpawnBubble()
        {
            var bubbleView = Core.GetFromPool<BubbleView>(Core.GameSettings.bubblePrefab.name);
            bubbleView.t.SetParent(transform);

            // The bubble is placed at y=10 directly above its random target and then falls to it.
            var targetPosition = GameManager.GetRandomPointInCameraView();
            targetPosition.z = -1;

            bubbleView.Place(new Vector3(targetPosition.x, 10f, -1));
            bubbleView.StartMovingTo(targetPosition);

            bubbleViews.Add(bubbleView);
            updateCreaturesVisibility();
        }

        public void SpawnCreature(CreatureController creatureController, Vector3 position, bool inBox)
        {
            position.z = 0;
            var creatureView = Core.GetFromPool<CreatureView>(Core.GameSettings.creaturePrefab.name);
            creatureView.t.SetParent(transform);
            creatureView.Place(position);
            creatureView.Init(creatureController, inBox);

            creatureViews.Add(creatureView);
            updateCreaturesVisibility();
        }

        public void RemoveCreatureView(CreatureView creatureView)
        {
            creatureViews.Remove(creatureView);
        }

        public void RemoveBubbleView(BubbleView bubbleView)
        {
            bubbleViews.Remove(bubbleView);
        }

        /// <summary>
        /// Returns the first listed view, not the nearest, that is opened, not merging, and has the
        /// same creature id but a different controller. It must also pass the XY check with 2.
        /// </summary>
        public CreatureView GetCreatureForMerge(CreatureView withCreature)
        {
            foreach (var creatureView in creatureViews)
            {
                if (!creatureView.inBox && !creatureView.isMerging && creatureView.creatureController.creatureId == withCreature.creatureController.creatureId && creatureView.creatureController != withCreature.creatureController)
                {
                    if (Utils.CheckPlanarDistanceXY(creatureView.t.position, withCreature.t.position, 2))
                    {
                        return creatureView;
                    }
                }
            }

            return null;
        }

        public void SelectEpoch(int epochid)
        {
            selectedEpochId = epochid;
            updateCreaturesVisibility();
            updateEpochBackground();
            GameManager.callOnEpochSelected();
        }

        private void updateEpochBackground()
        {
            // The background depends on both the selected epoch and the current planet.
            epochBackground.sprite = epochsController.epochById[selectedEpochId].epochData.EpochSprite(Core.Player.PlanetsSave.currentPlanetId);
        }

        /// <summary>
        /// Only the first final-form creature in the list stays eligible for display. Later ones
        /// are hidden but counted, and the first shows the total as its level, so three final-form
        /// creatures give one view labelled 3. Every other creature shows only when its epoch is
        /// the selected one.
        /// </summary>
        private void updateCreaturesVisibility()
        {
            CreatureView eldestCreature = null;
            var count = 0;
            foreach (var creatureView in creatureViews)
            {
                if (creatureView.creatureController.creatureData.IsFinalForm)
                {
                    if (eldestCreature == null)
                    {
                        eldestCreature = creatureView;
                        count++;
                    }
                    else
                    {
                        creatureView.gameObject.SetActive(false);
                        count++;
                        continue;
                    }
                }
                creatureView.gameObject.SetActive(creatureView.creatureController.epoch.epochId == selectedEpochId);
            }

            if (eldestCreature != null)
                eldestCreature.SetLevel(count);

            foreach (var bubbleView in bubbleViews)
            {
                // Bubbles are shown only while epoch 1 is selected.
                bubbleView.gameObject.SetActive(selectedEpochId == 1);
            }
        }
    }
}

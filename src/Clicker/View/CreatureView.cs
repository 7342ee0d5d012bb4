/*
 * Shows one creature from the controller and handles its life on screen. It can be opened from a
 * box, earns money on taps and on a five-second auto-click, wanders between random points, is
 * dragged by touch, and merges with a matching creature. A merge moves both views to their
 * midpoint, then removes both controllers and adds the next creature: the next one in the epoch,
 * or the first of a next epoch, which the player may choose. Views are pooled, so Init resets the
 * per-creature state.
 */
using System;
using System.Numerics;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using UnityEngine.UI;
using PolygonCollider2D = UnityEngine.PolygonCollider2D;

namespace Clicker
{
    public class CreatureView : EntityView
    {
        [SerializeField]
        private Text levelField;

        private Animation anim;

        public CreatureController creatureController { get; set; }

        private bool followMouse;
        private float timeFromPreviousClick;

        public bool inBox { get; private set; }

        private Vector3 targetPoint;

        private float stayTime;

        private bool followingTargetPoint;
        private bool mergeMove;
        private float mergeMoveSpeed = 2;
        private Vector3 mergeMoveTarget;
        private Vector3 mergeMoveStart;
        private float mergeMoveLerp;
        private Action mergeCallback;
        private Vector3 clickOffset;
        private CreatureView mergeWith;
        private int[] epochsForSelection;

        public bool isMerging 
        {
            get { return mergeMove;  }
        }

        /// <summary>
        /// The Animation is disabled and re-enabled to reset a pooled instance. A creature outside
        /// a box is clicked once immediately, which pays out and zeros the click timer.
        /// </summary>
        public void Init(CreatureController creatureController, bool inBox)
        {
            anim = GetComponent<Animation>();
            anim.enabled = false;
            anim.enabled = true;
            this.creatureController = creatureController;

            if (!inBox)
                sr.sprite = creatureController.creatureData.CreatureSprite;
            else
                sr.sprite = Core.GameSettings.Icons.CreatureBoxIcon;

            updateCollider();
            this.inBox = inBox;

            creatureController.onCreatureRemoved += onCreatureRemoved;
            // For a creature that starts in a box, this offset survives opening, so its first
            // auto-click comes 2 to 8 seconds after it opens. Otherwise the click below resets it.
            timeFromPreviousClick = UnityEngine.Random.Range(-3f, 3f);
            stayTime = UnityEngine.Random.Range(3f, 10f);

            followingTargetPoint = false;
            levelField.text = string.Empty;

            mergeMove = false;

            if (!inBox)
            {
                click(true);
            }
            else
            {
                anim.Stop();
                anim.Play();
            }
        }

        public void SetLevel(int level)
        {
            levelField.text = StringsCache.GetNumber(level);
        }

        /// <summary>
        /// Unsubscribes and clears the controller before pooling, so a later reuse of this view
        /// starts unbound.
        /// </summary>
        private void onCreatureRemoved()
        {
            creatureController.onCreatureRemoved -= onCreatureRemoved;
            creatureController = null;
            Core.ReturnToPool(this.gameObject);

            GameManager.gameView.RemoveCreatureView(this);
        }

        protected override void Update()
        {
            base.Update();

            if (inBox)
                return;
            // During a merge all other behaviour stops. Vector3.Lerp clamps, so once mergeMoveLerp
            // reaches 1 the view sits at the target, and the callback runs every frame from then
            // on while mergeMove stays set.
            if (mergeMove)
            {
                mergeMoveLerp += Time.deltaTime * mergeMoveSpeed;
                t.position = Vector3.Lerp(mergeMoveStart, mergeMoveTarget, mergeMoveLerp);
                if (mergeMoveLerp >= 1)
                {
                    mergeCallback();
                }

                return;
            }

            timeFromPreviousClick += Time.deltaTime;

            // A drag ends as soon as no touch remains, and the drop then tries a merge.
            if (followMouse && Input.touchCount == 0)
            {
                followMouse = false;
                tryMerge();
            }

            if(followMouse)
            {
                // clickOffset keeps the grab point under the finger instead of snapping the
                // creature's centre to it.
                Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
                mousePos.z = 0;

                t.position = mousePos - clickOffset;
            }

            // The auto-click pays the passive income once the timer passes 5 s, then restarts it.
            if (timeFromPreviousClick > 5f)
            {
                click(true);
            }

            if (!followingTargetPoint)
                stayTime -= Time.deltaTime;

            // Idle time counts down only while the creature stands still. At zero, a random target
            // is picked.
            if (stayTime <= 0 && !followingTargetPoint)
            {
                targetPoint = GameManager.GetRandomPointInCameraView();
                followingTargetPoint = true;
            }

            if (followingTargetPoint && Vector3.Distance(this.transform.position, targetPoint) < 0.1f)
            {
                followingTargetPoint = false;
                stayTime = UnityEngine.Random.Range(4f, 7f);
            }

            // Moving a deltaTime fraction of the remaining distance each frame eases out. Arrival
            // is therefore taken as being within 0.1 units, after which the creature rests for 4
            // to 7 s.
            if (followingTargetPoint)
                this.transform.position = Vector3.Lerp(this.transform.position, targetPoint, Time.deltaTime);
        }

        /// <summary>
        /// A press starts a drag only in the game UI state and only for an opened creature, using
        /// touch 0.
        /// </summary>
        protected override void mouseDown()
        {
            base.mouseDown();
            if (Core.UI.state != UIState.Game)
                return;
            if (inBox)
                return;

            clickOffset = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position) - t.position;
            clickOffset.z = 0;

            followMouse = true;
        }

        /// <summary>
        /// A release tries a merge and then counts as a manual tap, which opens a box or pays out.
        /// </summary>
        protected override void mouseUp()
        {
            base.mouseUp();
            if (Core.UI.state != UIState.Game)
                return;
            followMouse = false;

            if (!inBox && !isMerging)
            {
                tryMerge();
            }

            click(false);
        }
        /// <summary>
        /// The collider is replaced rather than kept, so the new PolygonCollider2D takes its
        /// outline from the current sprite, which changes when a box opens.
        /// </summary>
        private void updateCollider()
        {
            var pc = GetComponent<PolygonCollider2D>();
            if (pc != null)
                Destroy(pc);
            gameObject.AddComponent<PolygonCollider2D>();
        }

        /// <summary>
        /// Does nothing without a controller, and auto-clicks never open a box. A payout is the
        /// per-second income, with a 20% chance of ×2 or ×3 (integer Random.Range excludes 4) and
        /// another ×2 under the income booster, so 10 with ×3 and the booster gives 60. A manual
        /// tap also makes the creature stay put for 5 s.
        /// </summary>
        private void click(bool autoClick)
        {
            if (creatureController != null)
            {
                if (inBox && autoClick)
                    return;

                if (inBox && !autoClick)
                {
                    Core.Audio.PlayUI(AudioManager.UISoundType.CrystalOpen);
                    sr.sprite = creatureController.creatureData.CreatureSprite;
                    inBox = false;
                    updateCollider();

                    anim.Stop();
                    anim.Play();
                }
                else
                {
                    BigInteger addSoft = creatureController.creatureData.GetSoftPerSecond();
                    if (UnityEngine.Random.Range(0f, 1f) < 0.2f)
                    {
                        var multiplier = UnityEngine.Random.Range(2,4);
                        addSoft *= multiplier;
                    }

                    if (Core.Boosters.IsIncomeActive)
                        addSoft *= 2;

                    Core.Player.AddMoney(MoneyType.Soft, addSoft);
                    ClickBonusUI.Show(addSoft.FormatMoney(), false, this.transform.position);

                    anim.Stop();
                    anim.Play();

                    if (autoClick)
                        Core.Audio.PlayUI(AudioManager.UISoundType.CreaturePassiveClick);
                    else
                        Core.Audio.PlayUI(AudioManager.UISoundType.CreatureClick);

                    timeFromPreviousClick = 0;
                    if (!autoClick)
                    {
                        followingTargetPoint = false;
                        stayTime = 5;
                    }
                }
            }
        }

        /// <summary>
        /// With no partner given, the first qualifying view from GetCreatureForMerge is used.
        /// Returns false only when there is no partner or the creature is last in an epoch without
        /// next epochs. Offering a choice between epochs returns true while the popup is open.
        /// </summary>
        public bool tryMerge(CreatureView creatureForMerge = null)
        {
            if (creatureForMerge == null)
                creatureForMerge = GameManager.gameView.GetCreatureForMerge(this);

            if (creatureForMerge == null)
                return false;

            var epochData = creatureController.epoch.epochData;

            var indexOf = epochData.creatures.IndexOf(creatureController.creatureId);
            if (indexOf < epochData.creatures.Count - 1)
            {
                var nextCreatureId = epochData.creatures[indexOf + 1];
                mergeCreatures(creatureForMerge, nextCreatureId);
            }
            else
            {
                var nextEpochIds = creatureController.epoch.epochData.nextEpochs;
                if (nextEpochIds == null || nextEpochIds.Count == 0)
                {
                    return false;
                }
                else if (nextEpochIds.Count == 1)
                {
                    var nextEpochId = nextEpochIds[0];
                    epochSelected(creatureForMerge, nextEpochId);
                }
                else
                {
                    // With several next epochs, one already on the planet wins without asking.
                    // Otherwise the first two are offered, and the choice is remembered for the
                    // callback.
                    var existingEpochId = -1;
                    foreach (var epochId in nextEpochIds)
                    {
                        if (Core.Player.PlanetsSave.CurrentPlanet.epochs.Contains(epochId))
                        {
                            existingEpochId = epochId;
                            break;
                        }
                    }

                    if (existingEpochId != -1)
                    {
                        epochSelected(creatureForMerge, existingEpochId);
                    }
                    else
                    {
                        var next1 = Core.GameData.Epochs.GetById(nextEpochIds[0]);
                        var next2 = Core.GameData.Epochs.GetById(nextEpochIds[1]);
                        Core.UI.nextEpochSelection.Show(new EpochSelection(onEpochSelectionCallback), next1, next2);
                        epochsForSelection = new int[] { next1.id, next2.id };
                        mergeWith = creatureForMerge;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// selectedEpochIndex indexes epochsForSelection, so 0 picks the first offered epoch and 1
        /// the second.
        /// </summary>
        private void onEpochSelectionCallback(int selectedEpochIndex)
        {
            epochSelected(mergeWith, epochsForSelection[selectedEpochIndex]);
        }

        /// <summary>
        /// When there is no space, it shows the no-space popup and returns before anything moves.
        /// Otherwise both views glide to the midpoint. Only this view's callback removes both
        /// creatures and adds the result at that point; the partner's callback is empty.
        /// </summary>
        private bool mergeCreatures(CreatureView mergeWith, int nextCreatureId)
        {
            if (!GameManager.gameController.EnoughSpaceForCreature(nextCreatureId, this.creatureController.creatureData.id))
            {
                Core.UI.noSpace.Show();
                return false;
            }

            var point = (this.t.position + mergeWith.t.position) / 2;

            this.moveTo(point, () =>
            {
                this.creatureController.RemoveCreature();
                mergeWith.creatureController.RemoveCreature();

                GameManager.gameController.AddCreature(nextCreatureId, this.t.position, false);
                Core.Player.PlanetsSave.CurrentPlanet.AddMergeProgress();

                Core.Audio.PlayUI(AudioManager.UISoundType.CreatureMerge);

                if (GameManager.tutorialState == 5)
                {
                    Core.Analytics.SendTutorialEvent(5);
                    GameManager.tutorialState++;
                }
            });

            mergeWith.moveTo(point, () => { });

            return true;
        }

        private void moveTo(Vector3 point, Action callback)
        {
            mergeMove = true;
            mergeMoveTarget = point;
            mergeCallback = callback;
            mergeMoveLerp = 0;
            mergeMoveStart = t.position;
            // Closer pairs move faster. A distance of 1 gives speed 5 (0.2 s), 3 gives speed 3
            // (0.33 s), and 4 or more clamps to 2 (0.5 s).
            mergeMoveSpeed = Mathf.Clamp(6 - Vector3.Distance(mergeMoveStart, mergeMoveTarget), 2, 6);
        }

        /// <summary>
        /// The result is the first creature of the next epoch. The epoch is added to the planet
        /// only when the merge started and the planet does not already have it.
        /// </summary>
        private void epochSelected(CreatureView mergeWith, int nextEpochId)
        {
            var nextEpochData = Core.GameData.Epochs.GetById(nextEpochId);
            if (mergeCreatures(mergeWith, nextEpochData.creatures[0]))
            {
                if (!Core.Player.PlanetsSave.CurrentPlanet.epochs.Contains(nextEpochId))
                    Core.Player.PlanetsSave.CurrentPlanet.AddEpoch(nextEpochId);
            }
        }
    }
}

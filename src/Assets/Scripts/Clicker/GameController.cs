/*
 * Keeps the live, in-memory model of the creatures and bubbles on the game board and turns it into
 * soft-currency income. EpochsController builds one EpochController per configured epoch, routes
 * each new creature to the epoch its id belongs to, and sums the income of all epochs into
 * MoneySoftSpeed, which Step pays out. Each EpochController holds its CreatureControllers and a
 * bubble count, and both share one capacity limit. It copies each change into
 * Core.Player.PlanetsSave unless GameManager.Prespawn is set. A creature is removed through
 * CreatureController.RemoveCreature, which calls back into its epoch and then into
 * EpochsController to recompute income.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

namespace Clicker
{
    /// <summary>
    /// One creature on the board, tied to the epoch that holds it. Init must run before
    /// RemoveCreature, since removal goes through the stored epoch.
    /// </summary>
    public class CreatureController
    {
        public int creatureId;
        public CreatureData creatureData;
        public EpochController epoch;

        public event OnCreatureRemoved onCreatureRemoved;

        public void Init(int creatureId, EpochController epoch)
        {
            this.creatureId = creatureId;

            this.epoch = epoch;
            // The static creature definition is looked up once here; its GetSoftPerSecond feeds
            // EpochController.GetMoneySoftSpeed.
            creatureData = Core.GameData.Creatures.Get(creatureId);
        }

        /// <summary>
        /// The epoch drops the creature and updates the save before onCreatureRemoved subscribers
        /// run, so they see the creature already gone.
        /// </summary>
        public void RemoveCreature()
        {
            epoch.RemoveCreature(this);

            if (onCreatureRemoved != null)
            {
                onCreatureRemoved();
            }
        }
    }

    public class EpochController
    {
        /// <summary>
        /// Shared cap on creatures plus bubbles in one epoch.
        /// </summary>
        const int MAX_CREATURES = 16;

        public EpochsController gameController;
        public int epochId;
        public EpochData epochData;
        public int bubblesNumber;

        public List<CreatureController> creatures;

        /// <summary>
        /// With 10 creatures and 5 bubbles, 15 &lt; 16 allows one more; at 16 occupants spawning is
        /// refused.
        /// </summary>
        public bool EnoughSpaceForSpawn => creatures.Count + bubblesNumber < MAX_CREATURES;

        public bool IsEnoughSpaceForMerge()
        {
            // Counts as if two occupants were freed, so a merge inside the same epoch passes with
            // up to 17 occupants; for example, 12 creatures and 5 bubbles give 15 < 16.
            return creatures.Count + bubblesNumber - 2 < MAX_CREATURES;
        }

        public void Init(int epochId, EpochsController gameController)
        {
            this.gameController = gameController;
            creatures = new List<CreatureController>();
            this.epochId = epochId;
            epochData = Core.GameData.Epochs.GetById(epochId);
        }

        public void ClearAll()
        {
            // Bubbles are despawned one at a time, so the saved bubble count drops with each one.
            while (bubblesNumber > 0)
            {
                DespawnBubble();
            }
            // Walks backward because each RemoveCreature removes its entry from this same list
            // during the loop.
            for (int i = creatures.Count - 1; i >= 0; i--)
            {
                creatures[i].RemoveCreature();
            }
        }

        public bool SpawnBubble()
        {
            if (EnoughSpaceForSpawn)
            {
                bubblesNumber++;
                // While Prespawn is set, only the in-memory state changes and the save is left
                // untouched; the same rule holds in DespawnBubble, AddCreature and RemoveCreature.
                if (!GameManager.Prespawn)
                {
                    Core.Player.PlanetsSave.AddBubble();
                }
                return true;
            }
            return false;
        }

        public void DespawnBubble()
        {
            if (bubblesNumber > 0)
            {
                bubblesNumber--;
                if (!GameManager.Prespawn)
                {
                    Core.Player.PlanetsSave.RemoveBubble();
                }
            }
        }

        /// <summary>
        /// Sums the raw per-second income of this epoch's creatures; the income booster is applied
        /// later, in EpochsController.
        /// </summary>
        public BigInteger GetMoneySoftSpeed()
        {
            BigInteger moneySoftSpeed = new BigInteger(0);

            foreach (CreatureController creature in creatures)
            {
                moneySoftSpeed += creature.creatureData.GetSoftPerSecond();
            }

            return moneySoftSpeed;
        }

        /// <summary>
        /// Returns null with no side effects when the epoch is full, so callers must check the
        /// result.
        /// </summary>
        public CreatureController AddCreature(int creatureId)
        {
            if (EnoughSpaceForSpawn)
            {
                CreatureController creature = new CreatureController();
                creature.Init(creatureId, this);

                creatures.Add(creature);

                if (!GameManager.Prespawn)
                {
                    Core.Player.PlanetsSave.CurrentPlanet.AddCreature(creatureId);
                }

                return creature;
            }
            return null;
        }

        public void RemoveCreature(CreatureController creature)
        {
            // Income is recomputed through gameController right after the list changes.
            creatures.Remove(creature);
            gameController.OnCreatureRemoved();

            if (!GameManager.Prespawn)
            {
                Core.Player.PlanetsSave.RemoveCreature(creature.creatureId);
            }
        }
    }

    public class EpochsController
    {
        /// <summary>
        /// Both collections hold the same EpochController instances, keyed by epoch id and in
        /// configured order.
        /// </summary>
        public Dictionary<int, EpochController> epochById;
        public List<EpochController> epochsList;
        /// <summary>
        /// Per-second soft income of all epochs, doubled while the income booster is active. It is
        /// refreshed on every player change.
        /// </summary>
        public BigInteger MoneySoftSpeed;

        public void Init()
        {
            int epochsCount = Core.GameData.Epochs.epochs.Length;
            epochById = new Dictionary<int, EpochController>();
            epochsList = new List<EpochController>();
            for (int i = 0; i < epochsCount; i++)
            {
                EpochController epoch = new EpochController();
                epoch.Init(Core.GameData.Epochs.epochs[i].id, this);

                epochById.Add(epoch.epochId, epoch);
                epochsList.Add(epoch);
            }

            // Every CallOnChanged on the player, including the AddMoney in Step, recomputes
            // MoneySoftSpeed.
            Core.Player.OnChanged += onPlayerChanged;
        }

        public event OnMoneySoftSpeedUpdated onMoneySoftSpeedUpdated;

        public void ClearAll()
        {
            foreach (EpochController epoch in epochsList)
            {
                epoch.ClearAll();
            }
        }

        void onPlayerChanged()
        {
            updateMoneySoftSpeed();
        }

        void updateMoneySoftSpeed()
        {
            MoneySoftSpeed = 0;
            foreach (EpochController epoch in epochsList)
            {
                MoneySoftSpeed += epoch.GetMoneySoftSpeed();
            }

            // The booster doubles the total, so 120 per second becomes 240.
            if (Core.Boosters.IsIncomeActive)
            {
                MoneySoftSpeed *= 2;
            }
            if (onMoneySoftSpeedUpdated != null)
            {
                onMoneySoftSpeedUpdated();
            }
        }

        /// <summary>
        /// Answers whether creatureId can appear after merging from mergeFromCreatureId. A result
        /// in another epoch needs a free slot there. A result in the same epoch uses the merge
        /// check, which credits the two merged creatures.
        /// </summary>
        public bool EnoughSpaceForCreature(int creatureId, int mergeFromCreatureId)
        {
            EpochData epochOfMergeFromCreature = Core.GameData.Epochs.GetByCreatureId(mergeFromCreatureId);
            EpochData epochOfCreature = Core.GameData.Epochs.GetByCreatureId(creatureId);
            // Throws KeyNotFoundException if the creature's epoch has no controller.
            EpochController epoch = epochById[epochOfCreature.id];

            if (epochOfCreature.id != epochOfMergeFromCreature.id)
            {
                return epoch.EnoughSpaceForSpawn;
            }
            else
            {
                return epoch.IsEnoughSpaceForMerge();
            }
        }

        /// <summary>
        /// Finds the owning epoch from the creature id and refreshes income only when the add
        /// succeeded.
        /// </summary>
        private CreatureController addCreature(int creatureId)
        {
            EpochData epochData = Core.GameData.Epochs.GetByCreatureId(creatureId);
            EpochController epoch = epochById[epochData.id];
            CreatureController c = epoch.AddCreature(creatureId);

            if (c != null)
            {
                updateMoneySoftSpeed();
            }
            return c;
        }

        /// <summary>
        /// When epochsList[0] is the epoch holding the bubble creature, despawning the bubble first
        /// frees the slot the new creature then takes.
        /// </summary>
        public void AddCreatureFromBubble(Vector3 position)
        {
            epochsList[0].DespawnBubble();
            UpgradeProgressData prog = Core.Player.PlanetsSave.CurrentPlanet.GetUpgradeProgress(UpgradeType.BubbleCreature);
            UpgradeData upgradeData = Core.GameData.Upgrades.UpgradeByType(UpgradeType.BubbleCreature);
            // The total value of the BubbleCreature upgrade is used as an index into epoch 1's
            // creature list; a value of 0 picks its first creature.
            int upgradeValue = upgradeData.TotalValue(prog.upgradeIndex);
            int creatureId = Core.GameData.Epochs.GetById(1).creatures[upgradeValue];
            CreatureController creature = addCreature(creatureId);
            if (creature != null)
            {
                GameManager.gameView.SpawnCreature(creature, position, false);
            }
        }

        public bool AddCreature(int creatureId, Vector3 position, bool inBox)
        {
            CreatureController creature = addCreature(creatureId);
            if (creature != null)
            {
                GameManager.gameView.SpawnCreature(creature, position, inBox);
                return true;
            }
            return false;
        }

        public bool AddCreatureRandomPosition(int creatureId)
        {
            // Picks a random spot with x in [-2, 2] and y in [-2, 3]; the creature is always
            // spawned with inBox true.
            Vector3 position = new Vector3(UnityEngine.Random.Range(-2.0f, 2.0f), UnityEngine.Random.Range(-2.0f, 3.0f), 0);
            return AddCreature(creatureId, position, true);
        }

        public void OnCreatureRemoved()
        {
            updateMoneySoftSpeed();
        }

        public void Step(float seconds)
        {
            // Seconds are rounded up, so 0.2 s pays one full second of income and 0 pays nothing.
            BigInteger val = MoneySoftSpeed * Mathf.CeilToInt(seconds);
            Core.Player.AddMoney(MoneyType.Soft, val);
        }
    }
}

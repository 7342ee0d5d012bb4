/*
 * Drives the game loop for the current planet. Awake builds the shared EpochsController and
 * EpochsView, creates object pools, subscribes to player changes and rebuilds the scene from the
 * planet save. Each frame the controller is stepped once per accumulated second. Then either
 * bubbles spawn on a wall-clock timer and the magnet merges matching creatures, or the scripted
 * tutorial runs. BubbleView and CreatureView read these static fields, advance tutorialState and
 * call gameController.
 */
using System;
using UnityEngine;

namespace Clicker
{
    public class GameManager : MonoBehaviour
    {
        public static EpochsController gameController = new EpochsController();
        private static GameManager instance;

        public static EpochsView gameView;

        public static event OnEpochSelected onEpochSelected;
        public static bool Prespawn;

        public static Camera cam;
        private const float UPDATE_PERIOD = 1;

        private float timeFromLastUpdate;

        public static float bubbleSpawnPeriod;
        public static float magnetPeriod;
        public static float timeFromLastMagnet;
        public static bool isMagnetPurchased = false;
        public static bool isMagnetActive = true;

        private static int currentPlanetId;

        public static int tutorialState;

        private void Awake()
        {
            instance = this;

            cam = FindObjectOfType<Camera>();
            gameView = FindObjectOfType<EpochsView>();

            // gameView.Init selects epoch 1, which reads the controller's epochs, so the
            // controller is initialized first. The pools must exist before UpdateCurrentPlanet
            // spawns bubbles from them.
            gameController.Init();
            gameView.Init(gameController);

            Core.CreatePool(Core.GameSettings.bubblePrefab.gameObject, 20);
            Core.CreatePool(Core.GameSettings.creaturePrefab.gameObject, 50);

            Core.Player.OnChanged += onPlayerChanged;

            UpdateCurrentPlanet();
            // When Core.Player.DefaultData is set, the tutorial starts at step 1; otherwise it is
            // skipped.
            tutorialState = Core.Player.DefaultData ? 1 : TutorialState.NotInTutorial;
        }

        public static void callOnEpochSelected()
        {
            if (onEpochSelected != null)
                onEpochSelected();
        }

        private const long ticksInSecond = TimeSpan.TicksPerSecond;
        private const long ticksInMillisecond = TimeSpan.TicksPerMillisecond;

        /// <summary>
        /// The value is stored as milliseconds in a string preference. With nothing saved, it reads
        /// as now minus one period, and the period is truncated to whole seconds first (2.5 s
        /// counts as 2000 ms), so the first check finds a spawn due. The setter takes ticks and
        /// converts them.
        /// </summary>
        private static long timeOfLastBubbleSpawn
        {
            get
            {
                return long.Parse(PlayerPrefs.GetString("timeOfLastBubbleSpawn", ((DateTime.Now.Ticks / ticksInMillisecond) - (int)bubbleSpawnPeriod * 1000).ToString()));
            }
            set
            {
                var save = (value / ticksInMillisecond);
                PlayerPrefs.SetString("timeOfLastBubbleSpawn", save.ToString());
            }
        }

        /// <summary>
        /// Counts wall-clock seconds since the saved spawn time, so time spent with the app closed
        /// counts too. A stamp 30,000 ms old gives 30.
        /// </summary>
        public static float timeFromLastBubbleSpawn
        {
            get
            {
                var deltaTicks = ((DateTime.Now.Ticks / ticksInMillisecond) - timeOfLastBubbleSpawn);
                return deltaTicks / 1000f;
            }
        }

        /// <summary>
        /// currentPlanetId is updated first so that the closing onPlayerChanged call sees no planet
        /// switch and does not re-enter this method. The call also refreshes the spawn and magnet
        /// periods and the magnet flag for the new planet.
        /// </summary>
        public static void UpdateCurrentPlanet()
        {
            currentPlanetId = Core.Player.PlanetsSave.CurrentPlanet.planetId;
            instance.initializePlanet(Core.Player.PlanetsSave.CurrentPlanet);
            gameView.SelectEpoch(1);

            instance.updateTimers();
            instance.onPlayerChanged();
        }

        private void OnDestroy()
        {
            Core.Player.OnChanged -= onPlayerChanged;
        }

        /// <summary>
        /// Reloads everything only when the current planet id differs. Otherwise it just refreshes
        /// whether the magnet upgrade has at least one level.
        /// </summary>
        private void onPlayerChanged()
        {
            if (currentPlanetId != Core.Player.PlanetsSave.CurrentPlanet.planetId)
                UpdateCurrentPlanet();

            var upgradeData = Core.Player.PlanetsSave.CurrentPlanet.GetUpgradeProgress(UpgradeType.Magnet);
            isMagnetPurchased = upgradeData.upgradeIndex > 0;
        }


        /// <summary>
        /// Prespawn is true only while the saved creatures and bubble count are recreated.
        /// Creatures are restored at random points, not at saved positions.
        /// </summary>
        private void initializePlanet(PlanetSave planet)
        {
            Prespawn = true;
            gameView.ClearBubbles();
            gameController.ClearAll();

            foreach (var creatureId in planet.creatures)
            {
                gameController.AddCreature(creatureId, GetRandomPointInCameraView(), false);
            }

            for (var i = 0; i < planet.bubbles; i++)
            {
                spawnBubble();
            }
            Prespawn = false;
        }

        /// <summary>
        /// The simulation step always runs. Timed bubble spawning and the magnet wait for the
        /// tutorial to end, while the tutorial spawns its own bubbles.
        /// </summary>
        private void Update()
        {
            updateGame();
            if (tutorialState == TutorialState.NotInTutorial)
            {
                updateBubbles();
                updateMagnet();
            }
            else
            {
                updateTutorial();
            }
        }

        private float tutorialTimer;

        /// <summary>
        /// Steps 1, 3 and 7 spawn a bubble and advance at once. Steps 2 and 4 wait for a bubble
        /// tap, which BubbleView advances, and step 5 waits for a merge, which CreatureView
        /// advances; a pointing hand shows after 1 or 1.5 s. Every unlisted value advances by one
        /// per frame, so 8 to 1600 acts as a frame counter, with extra bubbles at 300, 600, 900,
        /// 1300 and 1600.
        /// </summary>
        private void updateTutorial()
        {
            switch (tutorialState)
            {
                case 1:
                    spawnBubble();
                    tutorialState++;
                    tutorialTimer = 0;
                    Core.Analytics.SendTutorialEvent(1);
                    break;
                case 2:
                    tutorialTimer += Time.deltaTime;
                    if (tutorialTimer > 1)
                    {
                        Core.UI.tutorial.SetHandActive(true);
                        Core.UI.tutorial.HandToPointPulse(gameView.bubbleViews[0].transform.position);
                    }
                    break;
                case 3:
                    spawnBubble();
                    tutorialState++;
                    Core.UI.tutorial.SetHandActive(false);
                    tutorialTimer = 0;
                    Core.Analytics.SendTutorialEvent(3);
                    break;
                case 4:
                    tutorialTimer += Time.deltaTime;
                    if (tutorialTimer > 1.5f)
                    {
                        Core.UI.tutorial.SetHandActive(true);
                        Core.UI.tutorial.HandToPointPulse(gameView.bubbleViews[0].transform.position);
                    }
                    break;
                case 5:
                    tutorialTimer += Time.deltaTime;
                    if (tutorialTimer > 1)
                    {
                        Core.UI.tutorial.SetHandActive(true);
                        Core.UI.tutorial.SetCreatureActive(true);
                        Core.UI.tutorial.HandPointToFrom(gameView.creatureViews[0].transform.position, gameView.creatureViews[1].transform.position);
                    }
                    break;
                case 6:
                    Core.UI.tutorial.SetHandActive(false);
                    Core.UI.tutorial.SetCreatureActive(false);
                    tutorialState++;
                    break;
                case 7:
                    spawnBubble();
                    tutorialState++;
                    break;
                case 300:
                    spawnBubble();
                    spawnBubble();
                    tutorialState++;
                    break;
                case 600:
                    spawnBubble();
                    tutorialState++;
                    break;
                case 900:
                    spawnBubble();
                    spawnBubble();
                    tutorialState++;
                    break;
                case 1300:
                    spawnBubble();
                    tutorialState++;
                    break;
                case 1600:
                    spawnBubble();
                    // Leaving the tutorial hands bubble spawning to the timer in Update. The VIP
                    // popup is deferred through Core.WaitBefore.
                    tutorialState = TutorialState.NotInTutorial;
                    Core.WaitBefore(5, delegate
                    {
                        Core.UI.vip.Show();
                        Core.UI.game.enableVipIfNeeded();
                    });
                    break;
                default:
                    tutorialState++;
                    break;
            }

            // From step 8 on, the normal timed spawning also runs alongside the frame counter.
            if (tutorialState > 7)
                updateBubbles();
        }

        /// <summary>
        /// The timer resets only when a merge starts. Once the period has passed, a merge is
        /// retried every frame until one succeeds.
        /// </summary>
        private void updateMagnet()
        {
            if (!isMagnetActive)
                return;
            if (!isMagnetPurchased)
                return;

            timeFromLastMagnet += Time.deltaTime;

            if (timeFromLastMagnet >= magnetPeriod)
            {
                if (magnetAction())
                    timeFromLastMagnet = 0;
            }
        }

        /// <summary>
        /// Checks each pair i&lt;j once and stops at the first pair with equal creature ids whose
        /// tryMerge returns true. Passing the partner explicitly skips the nearness check of
        /// GetCreatureForMerge, so the two creatures may be anywhere on screen.
        /// </summary>
        private bool magnetAction()
        {
            for (var i = 0; i < gameView.creatureViews.Count; i++)
                for (var j = i + 1; j < gameView.creatureViews.Count; j++)
                    if (gameView.creatureViews[i].creatureController.creatureId == gameView.creatureViews[j].creatureController.creatureId)
                        if (gameView.creatureViews[i].tryMerge(gameView.creatureViews[j]))
                            return true;
            return false;
        }

        /// <summary>
        /// Spawns floor(elapsed/period) bubbles, so 25 s elapsed at a 10 s period gives 2. Each
        /// success stamps the time as now, so leftover seconds are dropped. If the epoch refuses a
        /// bubble, the loop stops and the old stamp stays.
        /// </summary>
        private void updateBubbles()
        {
            var timeFromLastSpawn = timeFromLastBubbleSpawn;

            var bubblesSpawnCount = Mathf.FloorToInt(timeFromLastSpawn / bubbleSpawnPeriod);
            for (var i = 0; i < bubblesSpawnCount; i++)
            {
                if (!spawnBubble()) break;
                timeOfLastBubbleSpawn = DateTime.Now.Ticks;
            }
        }

        /// <summary>
        /// Only epochsList[0] produces bubbles. The view is created only when that epoch accepts
        /// one, and the periods are refreshed after each spawn.
        /// </summary>
        private bool spawnBubble()
        {
            var spawned = gameController.epochsList[0].SpawnBubble();
            if (spawned)
            {
                gameView.SpawnBubble();
                updateTimers();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Periods come from the current planet's upgrade levels. The bubble booster halves the
        /// spawn period, so 10 s becomes 5 s.
        /// </summary>
        private void updateTimers()
        {
            var data = Core.GameData.Upgrades.UpgradeByType(UpgradeType.BubbleTime);
            var progress = Core.Player.PlanetsSave.CurrentPlanet.GetUpgradeProgress(UpgradeType.BubbleTime);
            bubbleSpawnPeriod = data.TotalValue(progress.upgradeIndex);
            if (Core.Boosters.IsBubbleActive)
                bubbleSpawnPeriod /= 2f;

            var magnetData = Core.GameData.Upgrades.UpgradeByType(UpgradeType.Magnet);
            var magnetProgress = Core.Player.PlanetsSave.CurrentPlanet.GetUpgradeProgress(UpgradeType.Magnet);
            magnetPeriod = magnetData.TotalValue(magnetProgress.upgradeIndex);
        }

        /// <summary>
        /// A fixed one-second step with carry-over. An accumulated 2.5 s steps once now, leaving
        /// 1.5, and once again next frame, so at most one step runs per frame.
        /// </summary>
        private void updateGame()
        {
            timeFromLastUpdate += Time.deltaTime;

            if (timeFromLastUpdate >= UPDATE_PERIOD)
            {
                gameController.Step(UPDATE_PERIOD);
                timeFromLastUpdate--;
            }
        }

        /// <summary>
        /// Picks a point from an off-centre box inside the orthographic view: x in [-w/2.5, w/3]
        /// and y in [-h/3.5, h/3]. With size 5 on a 1920x1080 screen, h=10 and w≈17.8, so
        /// x∈[-7.1,5.9] and y∈[-2.9,3.3].
        /// </summary>
        public static Vector3 GetRandomPointInCameraView()
        {
            float orthographicSize = Camera.main.orthographicSize;
            float height = orthographicSize * 2;
            float width = height / Screen.height * Screen.width;
            Vector3 point = new Vector3(UnityEngine.Random.Range(-width / 2.5f, width / 3f),
               UnityEngine.Random.Range(-height / 3.5f, height / 3f), 0f);
            return point;
        }

        /// <summary>
        /// Uses the same box as GetRandomPointInCameraView, with inclusive bounds; z is ignored.
        /// </summary>
        public static bool IsInCameraView(Vector3 point)
        {
            float orthographicSize = Camera.main.orthographicSize;
            float height = orthographicSize * 2;
            float width = height / Screen.height * Screen.width;

            Vector2 X = new Vector2(-width / 2.5f, width / 3f);
            Vector2 Y = new Vector2(-height / 3.5f, height / 3f);
            return point.x >= X.x && point.x <= X.y && point.y >= Y.x && point.y <= Y.y;
        }
    }
}

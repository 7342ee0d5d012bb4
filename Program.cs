// The start: it does Unity's part. It builds the GameSettings asset and the Preload and Game scenes in code (there are no
// scene or asset files), puts Core on a GameObject, and runs the frames in real time until the process is stopped.
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Clicker;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program
{
    /// <summary>
    /// Never returns: each pass sleeps about one frame, then advances the engine by the real time
    /// measured since the previous pass, so the game keeps wall-clock speed even when a sleep
    /// overruns.
    /// </summary>
    public static void Main()
    {
        Boot();
        var clock = Stopwatch.StartNew();
        // The stopwatch starts after Boot, so the time spent building the game is not counted in
        // the first frame's delta.
        var last = clock.Elapsed;
        while (true)
        {
            // 1000 / 60 is integer division, giving 16 ms; the delta below is measured rather than
            // assumed, so this figure only sets the rough frame rate.
            Thread.Sleep(1000 / 60);
            var now = clock.Elapsed;
            Engine.Step((float)(now - last).TotalSeconds);
            last = now;
        }
    }

    // What Unity does before the first frame; the tests boot the game with it too.
    public static void Boot()
    {
        // Each entry hands over a builder rather than a built object; Core is created only after
        // all three are registered, so whatever Core runs when it is added can already load the
        // settings asset and both scenes.
        Resources.Register("Data/GameSettings", buildSettings);
        SceneManager.Register(ScenesLoader.Preload, buildPreload);
        SceneManager.Register(ScenesLoader.Game, buildGame);
        new GameObject("Core").AddComponent<Core>();
    }

    private static Object buildSettings()
    {
        var settings = new GameSettings();
        // One slot, left null: AudioManager.PlayLobbyTheme indexes clips[Random.Range(0,
        // clips.Length)], and with an empty array that index 0 would be out of range.
        settings.Audio = new AudioSettings { LobbyClips = new AudioClip[1] };
        settings.bubblePrefab = prefab<BubbleView>("Bubble");
        settings.creaturePrefab = prefab<CreatureView>("Creature");
        return settings;
    }

    /// <summary>
    /// The settings field receives the view component, the last one added, on a new object that
    /// also carries a SpriteRenderer and an Animation.
    /// </summary>
    private static T prefab<T>(string name) where T : Component
    {
        var go = new GameObject(name);
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<Animation>();
        return go.AddComponent<T>();
    }

    private static void buildGame()
    {
        new GameObject("Main Camera").AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
        new GameObject("Epochs").AddComponent<EpochsView>();
        new GameObject("GameManager").AddComponent<GameManager>();
    }

    // The UI canvas: every panel UICore looks up, hidden until shown, with the arrays and per-item data the data files give.
    private static void buildPreload()
    {
        // The three data files are parsed once here, and their contents decide how many planet
        // buttons, mission rows and image slots the canvas gets.
        var planets = data<PlanetsData>("Planets").planets;
        var missions = data<MissionsData>("Missions").missions;
        var epochs = data<EpochsData>("Epochs").epochs;
        // The largest creature count and the highest epochLevel over all epochs size the
        // per-creature and per-epoch image arrays below; for epochs with 3 and 5 creatures, every
        // per-creature array gets 5 slots. Max throws InvalidOperationException if the Epochs file
        // lists no epochs.
        var epochCreatures = epochs.Max(e => e.creatures.Count);
        var epochLevels = epochs.Max(e => e.epochLevel);

        // The second argument of panel marks the panels that get a Close button; every panel built
        // through it starts hidden.
        var ui = new GameObject("UI").AddComponent<UICore>();
        ui.loader = panel<UILoader>(ui);
        ui.game = panel<UIGame>(ui);
        ui.bank = panel<UIBank>(ui);
        ui.settings = panel<UISettings>(ui, true);
        ui.moneyButtons = panel<UIMoneyButtons>(ui);
        ui.rewardPopup = panel<UIRewardPopup>(ui, true);
        ui.moneyBox = panel<UIMoneyBox>(ui);
        ui.creatures = panel<UICreatures>(ui, true);
        ui.upgrades = panel<UIUpgrades>(ui, true);
        ui.map = panel<UIMap>(ui);
        ui.collection = panel<UICollection>(ui, true);
        ui.nextEpochSelection = panel<UINextEpochChoose>(ui);
        ui.notEnoughHardMoney = panel<UINotEnoughMoney>(ui, true);
        ui.starterPackPopup = panel<UIStarterPackPopup>(ui, true);
        ui.newCreature = panel<UINewCreature>(ui);
        ui.missionEmpty = panel<UIMissionEmpty>(ui, true);
        ui.missionActive = panel<UIMissionActive>(ui, true);
        ui.missionRewards = panel<UIMissionRewards>(ui);
        ui.missionsList = panel<UIMissionsList>(ui, true);
        ui.newEpoch = panel<UINewEpoch>(ui);
        ui.noSpace = panel<UINoSpace>(ui, true);
        ui.rateus = panel<UIRateUs>(ui, true);
        ui.vip = panel<UIVip>(ui, true);
        ui.vipDailyReward = panel<UIVipDailyReward>(ui, true);
        // These two are plain children, not panels: they stay active and get no Close button.
        ui.hardMoneyBonus = child<HardMoneyBonus>(ui.transform, "HardMoneyBonus");
        ui.tutorial = child<TutorialPanel>(ui.transform, "Tutorial");
        // Where the gem flies from and to, in screen points: the money bar's gem at the top, the merge bonus's gem
        // on its progress under it, the new-creature popup's gem in the middle.
        place(ui.moneyButtons, "hardMoneyObject", 900, 1850);
        place(ui.moneyButtons, "hardMoneyFromBonus", 540, 1750);
        // The chest is placed after it is parented, so 540, 1750 is its world point, the same as
        // the hardMoneyFromBonus marker's.
        var mergeBonusChest = child<MergeBonusChest>(ui.moneyButtons.transform, "MergeBonusChest");
        mergeBonusChest.transform.position = new Vector3(540, 1750, 0);
        set(ui.moneyButtons, "mergeBonusChest", mergeBonusChest);
        place(ui.newCreature, "hardMoneyObject", 540, 960);

        set(ui.map, "planetItems", planets.Select(p => new PlanetBtn { planetId = p.id }).ToArray());
        set(ui.missionsList, "items", missions.Select(m =>
        {
            // One row per mission, in the file's order, each an active child of the list panel;
            // the reward arrays here and below only get a length, and every slot stays null.
            var item = child<MissionListItem>(ui.missionsList.transform, "Mission");
            set(item, "missionId", m.id);
            set(item, "rewardObjects", new GameObject[3]);
            return item;
        }).ToArray());
        set(ui.missionActive, "rewardObjects", new GameObject[3]);
        set(ui.missionRewards, "rewardObjects", new GameObject[4]);
        set(ui.upgrades, "items", Enum.GetValues(typeof(UpgradeType)).Cast<UpgradeType>().Select(type =>
        {
            // One row per UpgradeType value, in the order Enum.GetValues returns them, which is by
            // numeric value.
            var item = child<UpgradeItem>(ui.upgrades.transform, "Upgrade");
            set(item, "upgradeType", type);
            disabledButton(item, "buyBtn");
            return item;
        }).ToArray());
        // The creatures and collection panels each receive a single template item, whose button
        // and inner array are prepared the same way as the rows above.
        var creatureItem = child<CreaturesBankItem>(ui.creatures.transform, "Creature");
        disabledButton(creatureItem, "softBtn");
        set(ui.creatures, "itemTemplate", creatureItem);
        var collectionItem = child<CollectionListItem>(ui.collection.transform, "Row");
        set(collectionItem, "innerItems", new CollectionSingleItem[2]);
        set(ui.collection, "listItemTemplate", collectionItem);
        // These image arrays are sized by the maxima computed from the epochs, so any epoch fits;
        // their slots stay null.
        foreach (var field in new[] { "creatureIconsImages", "markersSimple", "markersNew", "markersUnlocked" })
            set(ui.newCreature, field, new Image[epochCreatures]);
        foreach (var field in new[] { "creatureIconsImages", "markersSimple", "markersActive", "markersUnlocked", "epochImages", "epochBg", "epochLights" })
            set(ui.newEpoch, field, new Image[epochLevels]);
        set(ui.newEpoch, "creaturesImages", new Image[4]);
        set(ui.rateus, "stars", new Image[5]);
        set(ui.rateus, "starsBtn", new Button[5]);
        set(child<Text>(ui.noSpace.transform, "Message").gameObject.AddComponent<TranslateByKey>(), "key", "no_space");
    }

    private static T data<T>(string name) => JsonConvert.DeserializeObject<T>(Resources.Load<TextAsset>("Data/" + name).text);

    /// <summary>
    /// Each panel object is named after its type, so UIBank's object is called UIBank. It is
    /// deactivated through the GameObject, not UIBase.Hide, so no Hide override runs while
    /// building; when closes is true, a child named Close gets a Button and a CloseButton.
    /// </summary>
    private static T panel<T>(UICore ui, bool closes = false) where T : UIBase
    {
        var panel = child<T>(ui.transform, typeof(T).Name);
        panel.gameObject.SetActive(false);
        if (closes) child<Button>(panel.transform, "Close").gameObject.AddComponent<CloseButton>();
        return panel;
    }

    /// <summary>
    /// SetParent keeps the world position, and a new object sits at the world origin, so a child of
    /// a parent at (540, 1750) gets local position (-540, -1750) and stays at the origin.
    /// </summary>
    private static T child<T>(Transform parent, string name) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Adds an empty marker named after the field, parents it first and only then sets its world
    /// position, so the point is (x, y) whatever the panel's own position; the field receives the
    /// marker's Transform.
    /// </summary>
    private static void place(Component panel, string field, float x, float y)
    {
        var point = new GameObject(field).transform;
        point.SetParent(panel.transform);
        point.position = new Vector3(x, y, 0);
        set(panel, field, point);
    }

    // A purchase button kept interactable only while the player can pay, as CreaturesBankItem and UpgradeItem expect.
    private static void disabledButton(Component item, string buttonField)
    {
        // The button child is named after the field. set finds fields by exact name, private ones
        // included, so a name that is not a field of item makes GetField return null and SetValue
        // throw.
        var button = child<Button>(item.transform, buttonField);
        set(item, buttonField, button);
        set(item, "buttonDisabler", button.gameObject.AddComponent<PurchaseButtonDisabler>());
    }

    // What a scene file holds for a serialized field.
    private static void set(object target, string field, object value) =>
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
}

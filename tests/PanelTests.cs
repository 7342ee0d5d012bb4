using System;
using System.Linq;
using Clicker;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Jobs 12 to 17: bank and boosters, map and planets, missions, money box, collection, settings.
public class PanelTests
{
    private static bool Shown(Component c) => c.gameObject.activeInHierarchy;
    private static bool Shown(GameObject go) => go.activeInHierarchy;
    private static int[] Ids() => Play.Creatures.Select(c => c.creatureController.creatureId).ToArray();

    [Fact]
    public void BankSellsBoostersWithTimersAndEffectsGivesGemsForAnAdAndOpensVip()
    {
        Play.NewGame();
        Play.Give(1, 1);
        var bank = Core.UI.bank;
        var speed = GameManager.gameController.MoneySoftSpeed;

        Play.Press(Core.UI.moneyButtons, "softBtn");
        Assert.Equal(UIState.BankSoft, Core.UI.state);
        Assert.True(Shown(bank));
        Play.Press(bank, "btnClose");
        Assert.False(Shown(bank));
        Play.Press(Core.UI.moneyButtons, "hardBtn");
        Assert.Equal(UIState.BankHard, Core.UI.state);

        var income = Play.Get<BoosterItemUI>(bank, "incomeBoosterBtn");
        Core.Player.AddMoney(MoneyType.Hard, 9 - Core.Player.MoneyHard);
        Play.Press(income.btn);
        Assert.True(Shown(Core.UI.notEnoughHardMoney));
        Assert.False(Core.Boosters.IsIncomeActive);
        Core.UI.notEnoughHardMoney.Hide();

        var events = Play.Events("booster").Count();
        Core.Player.AddMoney(MoneyType.Hard, 26);
        Play.Press(income.btn);
        Play.Press(Play.Get<BoosterItemUI>(bank, "bubbleBoosterBtn").btn);
        Play.Press(Play.Get<BoosterItemUI>(bank, "discountBoosterBtn").btn);
        Assert.Equal(0, Core.Player.MoneyHard);
        Play.Frames(40);
        Assert.True(Core.Boosters.IsIncomeActive && Core.Boosters.IsBubbleActive && Core.Boosters.IsCreaturesDiscountActive);
        var (game, bar) = (Core.UI.game, Core.UI.moneyButtons);
        Assert.All(new[] { Play.Get<GameObject>(game, "creaturesBonusObject"), Play.Get<GameObject>(game, "bubbleBonusObject"),
            Play.Get<GameObject>(bar, "incomeBonusObject") }, o => Assert.True(Shown(o)));
        Assert.Matches("^119m 5[5-9]s$", Play.Get<Text>(game, "creaturesBonusTimerField").text);
        Assert.Matches("^59m 5[5-9]s$", Play.Get<Text>(game, "bubbleBonusTimerField").text);
        Assert.Matches("^59m 5[5-9]s$", Play.Get<Text>(bar, "incomeBonusTimerField").text);
        Assert.Equal(speed * 2, GameManager.gameController.MoneySoftSpeed);
        Assert.Equal(events + 3, Play.Events("booster").Count());

        // two hours on, the income booster has run out; bought again, it runs its full hour
        var timer = Core.Player.Timers.GetTimerById(Core.Player.Timers.incomeBoosterTimerId);
        timer.tStart -= 2 * 3600 * TimeSpan.TicksPerSecond;
        Play.Frames(11);
        Assert.False(Core.Boosters.IsIncomeActive);
        Core.Player.AddMoney(MoneyType.Hard, 10);
        Play.Press(income.btn);
        Play.Frames(11);
        Assert.True(Core.Boosters.IsIncomeActive);
        Assert.Matches("^(60m 00s|59m 5[5-9]s)$", Play.Get<Text>(bar, "incomeBonusTimerField").text);

        var gems = Core.Player.MoneyHard;
        Play.Press(bank, "hardAdsBtn");
        Assert.Equal(gems, Core.Player.MoneyHard);
        Play.Frames(2);
        Assert.Equal(gems + Core.GameData.AppStore.hardAdsBonusReward.value, Core.Player.MoneyHard);

        Core.UI.vip.Hide();
        Play.Press(bank, "vipBtn");
        Assert.True(Shown(Core.UI.vip));
        Play.Press(bank, "btnClose");
        Assert.Equal(UIState.Game, Core.UI.state);
    }

    [Fact]
    public void MapOpensOnceItsCreatureIsCollectedSellsLockedPlanetsAndSwitchesPlanets()
    {
        Play.NewGame();
        var mapBtn = Play.Get<Button>(Core.UI.game, "mapBtn");
        Play.Give(1, 2);
        Assert.False(Shown(mapBtn));
        Play.Give(3);
        Core.UI.newCreature.Hide();
        Play.Press(mapBtn);
        Assert.Equal(UIState.Map, Core.UI.state);

        var planets = Play.Get<PlanetBtn[]>(Core.UI.map, "planetItems");
        Assert.True(Shown(planets[1].priceField));
        Assert.Equal("100K", planets[1].priceField.text);
        Core.Player.AddMoney(MoneyType.Soft, 99999 - Core.Player.MoneySoft);
        Play.Press(planets[1].btn);
        Assert.False(Core.Player.PlanetsSave.HasPlanet(2));
        Core.Player.AddMoney(MoneyType.Soft, 1);
        Play.Press(planets[1].btn);
        Assert.True(Core.Player.PlanetsSave.HasPlanet(2));
        Assert.Equal(0, Core.Player.MoneySoft);
        Assert.False(Shown(planets[1].priceField));

        var bubbles = Play.Bubbles.Count;
        Play.Press(planets[1].btn);
        Assert.Equal((UIState.Game, 2), (Core.UI.state, Core.Player.PlanetsSave.currentPlanetId));
        Assert.Empty(Play.Creatures);
        Assert.Empty(Play.Bubbles);
        Play.Give(3);
        Core.UI.newCreature.Hide();
        Play.Press(mapBtn);
        Play.Press(planets[0].btn);
        Assert.Equal(1, Core.Player.PlanetsSave.currentPlanetId);
        Assert.Equal(new[] { 1, 2, 3 }, Ids().OrderBy(i => i));
        Assert.Equal(bubbles, Play.Bubbles.Count);
        Play.Press(mapBtn);
        Play.Press(planets[1].btn);
        Assert.Equal(new[] { 3 }, Ids());
    }

    [Fact]
    public void MissionsAreChosenFromTheMapTimedShortenedByAnAdAndPayTheirRewardsOneByOne()
    {
        Play.NewGame();
        Play.Give(1, 2, 3);
        Core.UI.newCreature.Hide();
        Play.Press(Core.UI.game, "mapBtn");
        Play.Press(Core.UI.map, "missionsBtn");
        Play.Press(Core.UI.missionEmpty, "chooseBtn");
        Assert.False(Shown(Core.UI.missionEmpty));
        var items = Play.Get<MissionListItem[]>(Core.UI.missionsList, "items");
        Assert.Equal(new[] { true, false, false }, items.Select(i => Shown(i)));

        Play.Press(items[0], "startBtn");
        var active = Core.UI.missionActive;
        Assert.True(Shown(active) && !Shown(Core.UI.missionsList));
        Play.Frames(40);
        Assert.Matches("^00h 00m 5[5-9]s$", Play.Get<Text>(active, "timeField").text);
        Assert.False(Play.Get<Button>(active, "collectBtn").interactable);
        Play.Press(active, "adsBtn");
        Play.Frames(2);
        Assert.False(Core.Player.Missions.IsInProgress());

        var speed = GameManager.gameController.MoneySoftSpeed;
        var (soft, hard) = (Core.Player.MoneySoft, Core.Player.MoneyHard);
        Play.Press(active, "collectBtn");
        var rewards = Core.UI.missionRewards;
        Assert.True(Shown(rewards) && !Shown(active));
        Assert.Equal((soft + speed * 60, hard + 5), (Core.Player.MoneySoft, Core.Player.MoneyHard));
        var objects = Play.Get<GameObject[]>(rewards, "rewardObjects");
        var progress = Play.Get<Text>(rewards, "progressField");
        string step() => (Shown(progress) ? progress.text : "all") + string.Concat(objects.Take(2).Select(o => Shown(o) ? " x" : " -"));
        Assert.Equal("1/2 x -", step());
        Play.Press(rewards, "collectBtn");
        Assert.Equal("2/2 - x", step());
        Play.Press(rewards, "collectBtn");
        Assert.Equal("all x x", step());
        Play.Press(rewards, "collectBtn");
        Assert.True(!Shown(rewards) && Shown(Core.UI.missionEmpty));
        Assert.Equal("1", Play.Events("mission").Last()["mission_id"]);

        Play.Press(Core.UI.missionEmpty, "chooseBtn");
        Assert.Equal(new[] { false, true, true }, items.Select(i => Shown(i)));
        Play.Press(items[1], "startBtn");
        for (var i = 0; i < 4; i++)
        {
            Play.Press(active, "adsBtn");
            Play.Frames(2);
        }
        Play.Press(active, "collectBtn");
        Assert.Equal(2, Ids().Count(id => id == 3));
    }

    [Fact]
    public void MoneyBoxPaysWhatTheCreaturesEarnedWhileAwayCappedOrTwiceForAnAd()
    {
        Play.NewGame();
        Play.Give(1, 2);
        var box = Core.UI.moneyBox;
        ComeBackAfter(TimeSpan.FromHours(2));
        Assert.False(Shown(box));
        Core.Player.PlanetsSave.CurrentPlanet.Upgrade(UpgradeType.MoneyBox);

        ComeBackAfter(TimeSpan.FromHours(2));
        var total = GameManager.gameController.MoneySoftSpeed * 3600;
        Assert.True(Shown(box));
        Assert.Equal(total.FormatMoney(), Play.Get<Text>(box, "totalRewardField").text);
        var soft = Core.Player.MoneySoft;
        Play.Press(box, "takeBtn");
        Assert.True(soft + total == Core.Player.MoneySoft && !Shown(box));

        ComeBackAfter(TimeSpan.FromMinutes(10));
        total = GameManager.gameController.MoneySoftSpeed * 600;
        Assert.Equal(total.FormatMoney(), Play.Get<Text>(box, "totalRewardField").text);
        soft = Core.Player.MoneySoft;
        Play.Press(box, "takeX2Btn");
        Assert.Equal(soft, Core.Player.MoneySoft);
        Play.Until(() => !Shown(box));
        Assert.InRange((double)(Core.Player.MoneySoft - soft - total * 2), 0, (double)total / 10);
    }

    [Fact]
    public void CollectionShowsTheCreatureAndEpochTreeWithUnknownOnesAsQuestionMarksAndOpensSettings()
    {
        Play.NewGame();
        Play.Give(1);
        Play.Press(Core.UI.moneyButtons, "collectionBtn");
        var collection = Core.UI.collection;
        Assert.Equal("Found 1 of 10", Play.Get<Text>(collection, "progressField").text);

        var rows = collection.GetComponentsInChildren<CollectionListItem>().Select(r => Play.Get<CollectionSingleItem[]>(r, "innerItems")).ToArray();
        string show(CollectionSingleItem item) => !Shown(item.btn) ? "" : Shown(item.epochNameField) ? item.epochNameField.text
            : item.iconImage.overrideSprite == Core.GameSettings.Icons.QuestionMark ? "?" : "found";
        Assert.Equal(new[] { "found", "?", "?", "?", "", "Sea Sky", "? ?", "? ?", "Deep sea Space", "? ?" },
            rows.Select(r => string.Join(" ", r.Select(show)).Trim()));

        Play.Press(collection, "settingsBtn");
        Assert.True(Shown(Core.UI.settings));
    }

    [Fact]
    public void SoundAndMusicTurnOffAndOnAreRememberedAndObeyed()
    {
        Play.NewGame();
        Play.Give(1);
        var settings = Core.UI.settings;
        var sources = Core.Audio.GetComponentsInChildren<AudioSource>();
        var (music, sound) = (sources.Single(s => s.loop), sources.Single(s => !s.loop));
        OpenSettings();
        Assert.True(music.isPlaying);

        Play.Press(settings, "soundOn");
        Play.Press(settings, "musicOn");
        Assert.False(music.isPlaying);
        Assert.Equal((0, 0), (PlayerPrefs.GetInt("SOUND", 1), PlayerPrefs.GetInt("MUSIC", 1)));
        Assert.False(new LocalSettings().Sound || new LocalSettings().Music);
        Play.Press(settings.GetComponentInChildren<CloseButton>().GetComponent<Button>());
        Play.Tap(Play.Creatures[0]);
        Assert.False(sound.isPlaying);

        OpenSettings();
        Play.Press(settings, "soundOff");
        Play.Press(settings, "musicOff");
        Assert.True(music.isPlaying);
        Assert.True(new LocalSettings().Sound && new LocalSettings().Music);
        Play.Press(settings.GetComponentInChildren<CloseButton>().GetComponent<Button>());
        Play.Tap(Play.Creatures[0]);
        Assert.True(sound.isPlaying);
    }

    private static void OpenSettings()
    {
        Play.Press(Core.UI.moneyButtons, "collectionBtn");
        Play.Press(Core.UI.collection, "settingsBtn");
    }

    // Comes back after a while: the scene loads again, after TimersManager's once-a-second rewrite of lastActionTime.
    private static void ComeBackAfter(TimeSpan away)
    {
        var last = Core.Player.Timers.lastActionTime;
        Play.Until(() => Core.Player.Timers.lastActionTime != last);
        Core.Player.Timers.lastActionTime = (Core.Time.serverTime - away).Ticks;
        Core.LoadGameScene();
        Play.Until(() => Core.UI.state == UIState.Game);
    }
}

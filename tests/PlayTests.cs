using System;
using System.Linq;
using System.Numerics;
using Clicker;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Jobs 3 to 7: tutorial, bubbles, hatch, income, merge.
public class PlayTests
{
    [Fact]
    public void TutorialWalksFromTwoBubblesToAMergeThenBubblesSpawnAndTheVipOfferShows()
    {
        Play.NewGame(tutorial: true);
        Core.UI.vip.Hide();
        var hand = Play.Get<Transform>(Core.UI.tutorial, "hand");
        Play.Frames(12);
        Assert.Equal(2, GameManager.tutorialState);
        Assert.Single(Play.Bubbles);
        Assert.True(hand.gameObject.activeInHierarchy);
        Assert.Equal(Play.Bubbles[0].transform.position.x, hand.position.x, 3);
        Assert.Equal(Play.Bubbles[0].transform.position.y, hand.position.y, 3);
        var scale = hand.localScale.x;
        Play.Frames(1);
        Assert.NotEqual(scale, hand.localScale.x);

        Play.Tap(Play.Bubbles[0]);
        Play.Frames(1);
        Assert.Equal(4, GameManager.tutorialState);
        Assert.Single(Play.Bubbles);
        Assert.False(hand.gameObject.activeInHierarchy);
        Play.Frames(16);
        Assert.True(hand.gameObject.activeInHierarchy);

        Play.Tap(Play.Bubbles[0]);
        Play.Frames(11);
        Assert.Equal(5, GameManager.tutorialState);
        Assert.True(Play.Get<GameObject>(Core.UI.tutorial, "creature").activeInHierarchy);
        Assert.Equal(new[] { 1, 1 }, Play.Creatures.Select(c => c.creatureController.creatureId));

        Play.Drag(Play.Creatures[0], Play.Creatures[1]);
        Assert.InRange(GameManager.tutorialState, 7, 20);
        Assert.Equal(2, Play.Creatures.Single().creatureController.creatureId);
        Assert.False(hand.gameObject.activeInHierarchy);
        Assert.Equal(new[] { 1, 2, 3, 4, 5 }, Play.Events("tutorial").Select(e => (int)e["step"]).TakeLast(5));

        Play.Until(() => GameManager.tutorialState == 0, 2000);
        var bubbles = Play.Bubbles.Count;
        Assert.True(bubbles >= 8);
        SpawnDueIn(0);
        Play.Frames(1);
        Assert.Equal(bubbles + 1, Play.Bubbles.Count);
        Play.Frames(45);
        Assert.False(Core.UI.vip.gameObject.activeSelf);
        Play.Frames(6);
        Assert.True(Core.UI.vip.gameObject.activeSelf);
        Assert.True(Core.UI.game.vipButton.gameObject.activeInHierarchy);
    }

    [Fact]
    public void BubblesSpawnByTimerFasterWithTheBoosterUntilTheEpochIsFullAndTheGameScreenShowsIt()
    {
        Play.NewGame();
        var progress = Play.Get<Text>(Core.UI.game, "bubbleProgressField");
        var full = Play.Get<Text>(Core.UI.game, "fullField");
        Assert.Equal(10f, GameManager.bubbleSpawnPeriod);
        Assert.Single(Play.Bubbles);
        Assert.Equal("10", progress.text);
        Assert.False(full.gameObject.activeInHierarchy);
        Play.Frames(10);
        Assert.Single(Play.Bubbles);

        Core.Player.PlanetsSave.CurrentPlanet.Upgrade(UpgradeType.BubbleTime);
        Core.Boosters.AddBoosterTime(BoosterType.BubbleTime, 600);
        SpawnDueIn(0);
        Play.Frames(2);
        Assert.Equal(4f, GameManager.bubbleSpawnPeriod);
        Assert.Equal(2, Play.Bubbles.Count);
        Assert.Equal(2, Core.Player.PlanetsSave.CurrentPlanet.bubbles);
        Assert.Equal("4", progress.text);

        Play.Give(1, 1, 2, 3, 4, 1, 2, 3, 4, 1, 2, 3);
        SpawnDueIn(-100);
        Play.Frames(2);
        Assert.Equal(4, Play.Bubbles.Count);
        Assert.Equal(16, Play.Creatures.Count + Play.Bubbles.Count);
        Assert.True(full.gameObject.activeInHierarchy);
    }

    [Fact]
    public void ATappedBubbleHatchesTheCreatureTheBubbleCreatureUpgradePicksAndIsSaved()
    {
        Play.NewGame();
        Play.Tap(Play.Bubbles.Single());
        Play.Frames(1);
        Assert.Empty(Play.Bubbles);
        Assert.Equal(1, Play.Creatures.Single().creatureController.creatureId);

        Core.Player.PlanetsSave.CurrentPlanet.Upgrade(UpgradeType.BubbleCreature);
        SpawnDueIn(0);
        Play.Frames(1);
        Play.Tap(Play.Bubbles.Single());
        Play.Frames(1);
        Assert.Equal(new[] { 1, 2 }, Play.Creatures.Select(c => c.creatureController.creatureId));
        Assert.Equal(new[] { 1, 2 }, Core.Player.PlanetsSave.CurrentPlanet.creatures);
        Assert.Equal(0, Core.Player.PlanetsSave.CurrentPlanet.bubbles);
    }

    [Fact]
    public void TappedCreaturesPayTheirCoinsAsFloatingTextAndAllPayTheirSpeedEachSecond()
    {
        Play.NewGame();
        Play.Give(3, 4);
        var bar = Core.UI.moneyButtons;
        Assert.Equal(new BigInteger(12), GameManager.gameController.MoneySoftSpeed);
        Assert.Equal("12", Play.Get<Text>(bar, "softSpeedField").text);

        Core.Boosters.AddBoosterTime(BoosterType.Income, 600);
        Play.Until(() => UnityEngine.Object.FindObjectOfType<ClickBonusUI>() == null);
        Assert.Equal(new BigInteger(24), GameManager.gameController.MoneySoftSpeed);
        var before = Core.Player.MoneySoft;
        Play.Tap(Play.Creatures.First(c => c.creatureController.creatureId == 4));
        var paid = (int)(Core.Player.MoneySoft - before);
        Assert.Contains(paid, new[] { 16, 32, 48 });
        var bonus = UnityEngine.Object.FindObjectOfType<ClickBonusUI>();
        Assert.Equal("ClickBonus", bonus.name);
        Assert.Equal(paid.ToString(), bonus.GetComponent<Text>().text);

        before = Core.Player.MoneySoft;
        Play.Frames(10);
        Assert.True(Core.Player.MoneySoft - before >= 24);
        Core.Player.AddMoney(MoneyType.Hard, 7);
        Assert.Equal(Core.Player.MoneySoft.FormatMoney(), Play.Get<Text>(bar, "softBalanceField").text);
        Assert.Equal("7", Play.Get<Text>(bar, "hardBalanceField").text);
        Assert.Equal("24", Play.Get<Text>(bar, "softSpeedField").text);
    }

    [Fact]
    public void MergingEqualCreaturesMakesTheNextWithANewCreaturePopupThatPaysGems()
    {
        Play.NewGame();
        Play.Give(1, 1);
        Play.Drag(Play.Creatures[0], Play.Creatures[1]);
        Assert.Equal(2, Play.Creatures.Single().creatureController.creatureId);
        Assert.Contains(2, Core.Player.PlanetsSave.collection);
        Assert.True(Core.UI.newCreature.gameObject.activeSelf);
        Assert.Equal(Core.Localizator.Get("creature_2"), Play.Get<Text>(Core.UI.newCreature, "creatureNameField").text);

        Play.Press(Core.UI.newCreature, "shareBtn");
        Assert.Equal(1, Core.Player.MoneyHard);
        Assert.False(Play.Get<Button>(Core.UI.newCreature, "shareBtn").interactable);
        Play.Press(Core.UI.newCreature, "okBtn");
        Assert.False(Core.UI.newCreature.gameObject.activeSelf);
        Play.Frames(5);
        Assert.Equal(1, Core.Player.MoneyHard);
        Play.Frames(6);
        Assert.Equal(2, Core.Player.MoneyHard);
    }

    [Fact]
    public void AMergeIntoAFullEpochShowsNoSpaceAndTheMergeBonusPaysAGemEveryNMerges()
    {
        Play.NewGame();
        var planet = Core.Player.PlanetsSave.CurrentPlanet;
        planet.epochs.Add(2);
        Play.Give(Enumerable.Repeat(5, 16).Concat(new[] { 2, 4, 4, 1, 1 }).ToArray());
        Play.Press(Core.UI.newCreature, "okBtn");
        Core.UI.noSpace.Hide();
        Play.Drag(Of(4)[0], Of(4)[1]);
        Assert.True(Core.UI.noSpace.gameObject.activeSelf);
        Assert.Equal(2, Of(4).Length);
        Assert.Equal(16, Of(5).Length);
        Play.Press(Core.UI.noSpace.GetComponentInChildren<Button>());

        planet.Upgrade(UpgradeType.MergeBonus);
        planet.mergeProgress = 8;
        var gems = Core.Player.MoneyHard;
        Play.Drag(Of(1)[0], Of(1)[1]);
        Play.Frames(10);
        Assert.Equal(9, planet.mergeProgress);
        Assert.Equal(gems, Core.Player.MoneyHard);
        Play.Drag(Of(2)[0], Of(2)[1]);
        Assert.Equal(3, Of(3).Single().creatureController.creatureId);
        Assert.Equal(0, planet.mergeProgress);
        Assert.Equal(gems, Core.Player.MoneyHard);
        Assert.Equal(Core.UI.moneyButtons.GetComponentInChildren<MergeBonusChest>(true).transform.position, Play.Get<UnityEngine.Vector3>(Core.UI.hardMoneyBonus, "from"));
        Play.Frames(5);
        Assert.Equal(gems + 1, Core.Player.MoneyHard);
    }

    private static CreatureView[] Of(int creatureId) => Play.Creatures.Where(c => c.creatureController.creatureId == creatureId).ToArray();

    // Sets the last bubble spawn so the next one is due in the given seconds, as if time had passed.
    private static void SpawnDueIn(float seconds) => PlayerPrefs.SetString("timeOfLastBubbleSpawn",
        (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond - (long)((GameManager.bubbleSpawnPeriod - seconds) * 1000)).ToString());
}

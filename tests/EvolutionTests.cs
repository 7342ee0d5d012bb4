using System.Collections.Generic;
using System.Linq;
using Clicker;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Jobs 8, 9, 10 and 11: epochs, magnet, creatures shop, upgrades.
public class EvolutionTests
{
    [Fact]
    public void EpochIsChosenThenAnnouncedThenRateUsAndTheListSwitchesEpochsAndFinalFormsCount()
    {
        Play.NewGame();
        Core.UI.rateus.Hide(); // a popup left from before
        Play.Give(4, 4);
        Play.Press(Core.UI.newCreature, "okBtn");
        Play.Drag(Play.Creatures[0], Play.Creatures[1]);

        var choose = Core.UI.nextEpochSelection;
        Assert.True(choose.gameObject.activeSelf);
        var ok = Play.Get<Button>(choose, "okBtn");
        Assert.False(ok.interactable);
        ok.Press();
        Play.Frames(5);
        Assert.True(choose.gameObject.activeSelf);
        Assert.Equal(new[] { 4, 4 }, Ids());

        Play.Press(choose, "firstBtn");
        Play.Press(ok);
        Assert.False(choose.gameObject.activeSelf);
        Play.Until(() => Ids().Contains(5), 20);
        Assert.DoesNotContain(4, Ids());
        Assert.Equal(new List<int> { 1, 2 }, Core.Player.PlanetsSave.CurrentPlanet.epochs);
        Assert.True(Core.UI.newCreature.gameObject.activeSelf);

        Play.Press(Core.UI.newCreature, "okBtn");
        Play.Until(() => Core.UI.newEpoch.gameObject.activeSelf, 5);
        Assert.Equal("Sea", Text(Core.UI.newEpoch, "epochNameField"));
        Assert.Equal(2, GameManager.gameView.selectedEpochId);
        Play.Press(Core.UI.newEpoch, "okBtn");
        Play.Frames(9);
        Assert.False(Core.UI.rateus.gameObject.activeSelf);
        Play.Frames(3);
        Assert.True(Core.UI.rateus.gameObject.activeSelf);

        var list = Core.UI.game.epochsList;
        Assert.True(list.gameObject.activeInHierarchy);
        var items = Play.Get<List<EpochListItem>>(list, "items");
        Assert.False(items.First(i => i.epoch.id == 3).gameObject.activeSelf);
        Assert.False(items.First(i => i.epoch.id == 2).btn.interactable);
        Play.Press(items.First(i => i.epoch.id == 1).btn);
        Assert.Equal(1, GameManager.gameView.selectedEpochId);
        Assert.False(Play.Creatures.Single().gameObject.activeSelf);
        Play.Press(items.First(i => i.epoch.id == 2).btn);
        Assert.True(Play.Creatures.Single().gameObject.activeSelf);

        Play.Give(9, 10, 9);
        var finals = Play.Creatures.Where(c => c.creatureController.creatureData.IsFinalForm).ToList();
        Assert.Equal("3", Text(finals[0], "levelField"));
        Assert.All(finals.Skip(1), c => Assert.False(c.gameObject.activeSelf));
    }

    [Fact]
    public void MagnetMergesEqualCreaturesEachPeriodAndItsButtonTurnsItOffAndOn()
    {
        Play.NewGame();
        GameManager.isMagnetActive = true; // static for the process
        Core.Player.PlanetsSave.CurrentPlanet.Upgrade(UpgradeType.Magnet);
        Play.Give(2, 2);
        Play.Until(() => Ids().SequenceEqual(new[] { 3 }), 120);

        var magnet = Play.Get<Button>(Core.UI.game, "magnetBtn");
        Play.Give(2, 2);
        Play.Press(magnet);
        Assert.True(Play.Get<GameObject>(Core.UI.game, "magnetOffObject").activeSelf);
        Play.Frames(150);
        Assert.Equal(new[] { 3, 2, 2 }, Ids());

        Play.Press(magnet);
        Assert.True(Play.Get<GameObject>(Core.UI.game, "magnetOnObject").activeSelf);
        Play.Frames(50);
        Assert.Equal(new[] { 3, 2, 2 }, Ids());
        Play.Until(() => !Ids().Contains(2), 70);
    }

    [Fact]
    public void CreaturesAreBoughtForCoinsGemsAndAdsInABoxAtRisingAndDiscountedPrices()
    {
        Play.NewGame();
        var creaturesBtn = Play.Get<Button>(Core.UI.game, "creaturesBtn");
        Assert.False(creaturesBtn.gameObject.activeSelf);
        Play.Give(1, 2, 3);
        Core.Player.AddMoney(MoneyType.Soft, 100);
        Core.Player.AddMoney(MoneyType.Hard, 2);
        Play.Press(creaturesBtn);
        var item = ShopItem(1);
        Assert.False(ShopItem(2).gameObject.activeSelf);
        Assert.Equal("20", Text(item, "softPriceField"));
        Assert.Equal("2", Text(item, "hardPriceField"));

        var coins = Core.Player.MoneySoft;
        Play.Press(item, "softBtn");
        Assert.Equal(coins - 20, Core.Player.MoneySoft);
        Assert.Equal("40", Text(item, "softPriceField"));
        var boxed = Play.Creatures.Last();
        Assert.Equal(1, boxed.creatureController.creatureId);
        Assert.True(boxed.inBox);
        Play.Tap(boxed);
        Assert.False(boxed.inBox);

        var count = Play.Creatures.Count;
        Play.Press(item, "hardBtn");
        Assert.Equal(0, Core.Player.MoneyHard);
        Assert.Equal(count + 1, Play.Creatures.Count);
        Assert.True(Play.Creatures.Last().inBox);

        Core.Boosters.AddBoosterTime(BoosterType.CreaturesDiscount, 600);
        Play.Frames(10); // the boosters take it on at the next change of player data (the income each second)
        Close(Core.UI.creatures);
        Play.Press(creaturesBtn);
        Assert.Equal("30", Text(item, "softPriceField"));

        // the ads purchases are counted for the whole process, so this holds whatever ran before
        var adsBtn = Play.Get<Button>(item, "adsBtn");
        var ads = 0;
        while (adsBtn.gameObject.activeInHierarchy)
        {
            count = Play.Creatures.Count;
            Play.Press(adsBtn);
            Assert.Equal(count, Play.Creatures.Count);
            Play.Frames(1);
            Assert.Equal(count + 1, Play.Creatures.Count);
            Assert.True(Play.Creatures.Last().inBox);
            Assert.True(++ads <= 3);
        }
        Close(Core.UI.creatures);
        Play.Press(creaturesBtn);
        Assert.False(adsBtn.gameObject.activeInHierarchy);
    }

    [Fact]
    public void TooFewGemsShowsNotEnoughAndNoRoomShowsNoSpaceWithoutPaying()
    {
        Play.NewGame();
        Core.UI.notEnoughHardMoney.Hide(); // popups left from before
        Core.UI.noSpace.Hide();
        Play.Give(1, 2, 3);
        Core.Player.AddMoney(MoneyType.Soft, 1000);
        Play.Press(Core.UI.game, "creaturesBtn");
        var count = Play.Creatures.Count;
        Play.Press(ShopItem(1), "hardBtn");
        Assert.True(Core.UI.notEnoughHardMoney.gameObject.activeSelf);
        Assert.Equal(count, Play.Creatures.Count);

        Play.Give(Enumerable.Repeat(1, 16).ToArray());
        var coins = Core.Player.MoneySoft;
        Play.Press(ShopItem(1), "softBtn");
        Assert.True(Core.UI.noSpace.gameObject.activeSelf);
        Assert.Equal(coins, Core.Player.MoneySoft);
    }

    [Fact]
    public void UpgradesShowWithTheirCreatureAndAreBoughtStepByStepWithTheirEffects()
    {
        Play.NewGame();
        var upgradesBtn = Play.Get<Button>(Core.UI.game, "upgradesBtn");
        Assert.False(upgradesBtn.gameObject.activeSelf);
        Play.Give(2);
        Play.Press(upgradesBtn);
        Play.Frames(1);
        var time = UpgradeOf(UpgradeType.BubbleTime);
        Assert.False(UpgradeOf(UpgradeType.BubbleCreature).gameObject.activeSelf);
        Assert.Equal("0", Text(time, "levelField"));
        Assert.Equal("50", Text(time, "priceField"));
        var buy = Play.Get<Button>(time, "buyBtn");
        Assert.False(buy.interactable);

        Core.Player.AddMoney(MoneyType.Soft, 250 - Core.Player.MoneySoft);
        Play.Press(buy);
        Assert.Equal(200, Core.Player.MoneySoft);
        Assert.Equal("1", Text(time, "levelField"));
        Assert.Equal("200", Text(time, "priceField"));
        Play.Press(buy);
        Assert.Equal(0, Core.Player.MoneySoft);
        Assert.Equal("2", Text(time, "levelField"));
        Assert.False(buy.gameObject.activeSelf);

        PlayerPrefs.DeleteKey("timeOfLastBubbleSpawn"); // the time for the next bubble has come
        Play.Frames(2);
        Assert.Equal(6f, GameManager.bubbleSpawnPeriod);
        Assert.Equal("6", Text(Core.UI.game, "bubbleProgressField"));

        Play.Give(3);
        Core.Player.AddMoney(MoneyType.Soft, 100);
        Close(Core.UI.upgrades);
        Play.Press(upgradesBtn);
        Play.Press(UpgradeOf(UpgradeType.BubbleCreature), "buyBtn");
        Assert.Equal("1", Text(UpgradeOf(UpgradeType.BubbleCreature), "levelField"));
        Play.Tap(Play.Bubbles[0]);
        Assert.Equal(2, Ids().Last());
    }

    private static List<int> Ids() => Play.Creatures.Select(c => c.creatureController.creatureId).ToList();

    private static string Text(object target, string field) => Play.Get<Text>(target, field).text;

    private static void Close(Component panel) => Play.Press(panel.GetComponentInChildren<CloseButton>().GetComponent<Button>());

    private static CreaturesBankItem ShopItem(int id) =>
        Play.Get<List<CreaturesBankItem>>(Core.UI.creatures, "items").First(i => i.creatureData.id == id);

    private static UpgradeItem UpgradeOf(UpgradeType type) =>
        Play.Get<UpgradeItem[]>(Core.UI.upgrades, "items").First(i => Play.Get<UpgradeType>(i, "upgradeType") == type);
}

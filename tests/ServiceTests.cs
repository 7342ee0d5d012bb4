using System.Linq;
using Clicker;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Jobs 18-22 and 25-28: VIP, starter pack, rate us, not enough gems, close buttons, analytics, periodic ads,
// the font replacer and the gem flight.
public class ServiceTests
{
    [Fact]
    public void VipOfferShowsOnceADayWithItsTextsAndTermsAndVipDoublesIncomeAndPaysDailyGemsOnce()
    {
        Play.NewGame();
        Play.Give(2);
        Core.UI.newCreature.Hide();
        var vip = Core.UI.vip;
        Play.Frames(21);
        Assert.True(vip.gameObject.activeSelf);
        Assert.Equal("+50% gems in every purchase", Play.Get<Text>(vip, "hardBonusField").text);
        Assert.Equal("+5", Play.Get<Text>(vip, "hardDailyBonusField").text);
        Assert.StartsWith("3 days free, then", Play.Get<Text>(vip, "buttonBottomTextField").text);
        Assert.Equal("show", Play.Events("offer").Last(e => (string)e["offer_id"] == "vip")["action"]);
        Play.Press(vip, "termsLinkBtn");
        Assert.Equal("Log OpenURL https://docs.example/terms", Play.Log.Last());
        vip.Hide();
        Core.UI.game.vipButton.gameObject.SetActive(false); // as UIGame.Init leaves it on a new start
        reload();
        Assert.False(vip.gameObject.activeSelf);
        Assert.True(Core.UI.game.vipButton.gameObject.activeSelf);
        var speed = Play.Get<Text>(Core.UI.moneyButtons, "softSpeedField");
        Assert.Equal("2", speed.text);

        var hard = Core.Player.MoneyHard;
        PlayerPrefs.DeleteKey("vippopup");
        Core.Store.VipActive = true;
        try
        {
            reload();
            Assert.False(vip.gameObject.activeSelf);
            Assert.Equal("4", speed.text);
            Assert.Equal(hard + 5, Core.Player.MoneyHard);
            Assert.True(Core.UI.vipDailyReward.gameObject.activeSelf);
            Core.UI.vipDailyReward.Hide();
            reload();
            Assert.Equal(hard + 5, Core.Player.MoneyHard);
            Assert.False(Core.UI.vipDailyReward.gameObject.activeSelf);
        }
        finally
        {
            Core.Store.VipActive = false;
        }
    }

    // The Game scene loaded again, as on a new start, and the 2 s after it.
    private static void reload()
    {
        Core.LoadGameScene();
        Play.Until(() => Core.UI.state == UIState.Game);
        Play.Frames(21);
    }

    [Fact]
    public void TheFirstCreatureEightStartsTheStarterPackOfferUntilBoughtOrExpired()
    {
        Play.NewGame();
        var button = Play.Get<Button>(Core.UI.game.starterPackButton, "btn");
        var popup = Core.UI.starterPackPopup;
        Assert.False(button.gameObject.activeSelf);
        Play.Give(8);
        Core.UI.newCreature.Hide();
        Assert.NotEqual(0, Core.Player.Timers.starterPackTime);
        Play.Frames(1);
        Assert.True(button.gameObject.activeInHierarchy);
        Assert.StartsWith("23h 59m", Play.Get<Text>(Core.UI.game.starterPackButton, "timerField").text);
        Assert.False(popup.gameObject.activeSelf);
        Play.Frames(30);
        Assert.True(popup.gameObject.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("starterpack"));
        var offer = Play.Events("offer").Last(e => (string)e["offer_id"] == "starter_pack");
        Assert.Equal("show", offer["action"]);
        Assert.Equal("MoneyHard_100/NoAds", offer["rewards"]);

        popup.Hide();
        Play.Press(button);
        Assert.True(popup.gameObject.activeSelf);
        Core.Player.StarterPack = 1;
        Play.Frames(1);
        Assert.False(popup.gameObject.activeSelf);
        Assert.False(button.gameObject.activeSelf);

        Core.Player.StarterPack = 0;
        Core.Player.Timers.starterPackTime = Core.Time.serverTime.AddHours(-25).Ticks;
        Play.Frames(1);
        Assert.False(button.gameObject.activeSelf);
    }

    [Fact]
    public void RateUsFollowsTheNewEpochPopupAtMostTwiceAndFiveStarsOpenTheStore()
    {
        Play.NewGame();
        var rateus = Core.UI.rateus;
        const string store = "Log OpenURL https://play.google.com/store/apps/details?id=com.example.game";
        var opened = Play.Log.Count(l => l == store);
        closeNewEpoch();
        Play.Frames(5);
        Assert.False(rateus.gameObject.activeSelf);
        Play.Frames(6);
        rate(2);
        Assert.False(rateus.gameObject.activeSelf);
        closeNewEpoch();
        Play.Frames(11);
        rate(2);
        closeNewEpoch();
        Play.Frames(11);
        Assert.False(rateus.gameObject.activeSelf);
        Assert.Equal(opened, Play.Log.Count(l => l == store));

        Play.NewGame();
        closeNewEpoch();
        Play.Frames(11);
        rate(4);
        Assert.Equal(opened + 1, Play.Log.Count(l => l == store));
        closeNewEpoch();
        Play.Frames(11);
        Assert.False(rateus.gameObject.activeSelf);
    }

    private static void closeNewEpoch()
    {
        Core.UI.newEpoch.Show(2);
        Play.Press(Core.UI.newEpoch, "okBtn");
    }

    private static void rate(int star)
    {
        Play.Press(Play.Get<Button[]>(Core.UI.rateus, "starsBtn")[star]);
        Play.Press(Core.UI.rateus, "okBtn");
    }

    [Fact]
    public void NotEnoughGemsPopupGivesGemsForARewardedAd()
    {
        Play.NewGame();
        Core.UI.notEnoughHardMoney.Show();
        var ads = Play.Get<Button>(Core.UI.notEnoughHardMoney, "adsBtn");
        Play.Press(ads);
        Assert.False(ads.interactable);
        Assert.Equal(0, Core.Player.MoneyHard);
        Play.Frames(2);
        Assert.Equal(3, Core.Player.MoneyHard);
        Assert.True(ads.interactable);
    }

    [Fact]
    public void EachCloseButtonClosesItsPanel()
    {
        Play.NewGame();
        var closing = Core.UI.allUI.Where(p => p.GetComponentsInChildren<CloseButton>(true).Length > 0).ToList();
        Assert.Equal(14, closing.Count);
        foreach (var panel in closing)
        {
            panel.gameObject.SetActive(true);
            Play.Press(panel.GetComponentsInChildren<CloseButton>(true).Single().GetComponent<Button>());
            Assert.False(panel.gameObject.activeSelf, panel.name);
        }
    }

    [Fact]
    public void PlayerActionsAreReportedToAppMetrica()
    {
        Play.NewGame();
        var count = AppMetrica.Instance.Events.Count;
        Play.Give(2);
        Core.UI.newCreature.Hide();
        Core.Player.AddMoney(MoneyType.Hard, 10);
        Core.Player.AddMoney(MoneyType.Soft, 50);
        Play.Press(Core.UI.game, "boostersBtn");
        Play.Press(Play.Get<BoosterItemUI>(Core.UI.bank, "incomeBoosterBtn").btn);
        Play.Press(Core.UI.bank, "btnClose");
        Play.Press(Core.UI.game, "upgradesBtn");
        Play.Press(Play.Get<Button>(Play.Get<UpgradeItem[]>(Core.UI.upgrades, "items")[0], "buyBtn"));

        var events = AppMetrica.Instance.Events.Skip(count).Select(e => e.Key + " " + string.Join(",", e.Value.Select(p => p.Key + "=" + p.Value)));
        Assert.Equal(new[]
        {
            "monster_unlock creature_id=2,planet_id=1,rank=2",
            "hard_spend category=booster,screen=boosters,item_id=Income,amount=10",
            "booster booster_type=Income",
            "soft_spend category=upgrade,screen=upgrades,item_id=BubbleTime,amount=50",
            "upgrade upgrade_type=BubbleTime,level=1,planet_id=1",
        }, events.Where(e => !e.StartsWith("offer")));
    }

    [Fact]
    public void OpeningShopsShowsAnInterstitialAtMostOnceAPeriodAndNeverWithNoAds()
    {
        Play.NewGame();
        Play.Give(1, 2, 3);
        Core.UI.newCreature.Hide();
        Play.Frames(1, 91f);
        var ads = Play.Log.Count(l => l == "Log Ads interstitial");
        Play.Press(Core.UI.game, "mapBtn");
        Assert.Equal(ads + 1, Play.Log.Count(l => l == "Log Ads interstitial"));
        Core.UI.SetState(UIState.Game);
        Play.Press(Core.UI.game, "boostersBtn");
        Core.UI.SetState(UIState.Game);
        Play.Frames(1, 89f);
        Play.Press(Core.UI.game, "upgradesBtn");
        Core.UI.upgrades.Hide();
        Assert.Equal(ads + 1, Play.Log.Count(l => l == "Log Ads interstitial"));
        Play.Frames(1, 2f);
        Play.Press(Core.UI.game, "creaturesBtn");
        Core.UI.creatures.Hide();
        Assert.Equal(ads + 2, Play.Log.Count(l => l == "Log Ads interstitial"));

        Core.Player.NoAds = 1;
        Play.Frames(1, 91f);
        Play.Press(Core.UI.game, "mapBtn");
        Assert.Equal(ads + 2, Play.Log.Count(l => l == "Log Ads interstitial"));
        Core.Player.NoAds = 0;
        Core.UI.SetState(UIState.Game);
    }

    [Fact]
    public void FontReplacerSwitchesEveryTextToTheNewFontAndCountsTextsPerFont()
    {
        Play.Boot();
        var texts = Resources.FindObjectsOfTypeAll(typeof(Text)).Cast<Text>().ToList();
        var arial = texts.First().font;
        Assert.Equal("Arial", arial.name);
        var roboto = new Font { name = "Roboto" };
        var go = new GameObject("FontReplacer");
        var replacer = go.AddComponent<FontReplacer>();
        try
        {
            set(replacer, "findAll", true);
            Play.Frames(1);
            Assert.Equal("Log Arial: " + texts.Count, Play.Log.Last());
            set(replacer, "from", arial);
            set(replacer, "to", roboto);
            set(replacer, "replace", true);
            Play.Frames(1);
            Assert.All(texts, t => Assert.Same(roboto, t.font));
        }
        finally
        {
            foreach (var text in texts) text.font = arial;
            UnityEngine.Object.Destroy(go);
            Play.Frames(1);
        }
    }

    [Fact]
    public void GemFliesFromTheNewCreaturePopupToTheMoneyBarInASecond()
    {
        Play.NewGame();
        Play.Give(2);
        var gem = Play.Get<Transform>(Core.UI.hardMoneyBonus, "bonusTransform");
        var from = Play.Get<Transform>(Core.UI.newCreature, "hardMoneyObject").position;
        var to = Core.UI.moneyButtons.hardMoneyObject.position;
        Play.Press(Core.UI.newCreature, "okBtn");
        Assert.True(gem.gameObject.activeSelf);
        Assert.Equal(from, gem.position);
        Play.Frames(5);
        Assert.NotEqual(from, gem.position);
        Assert.InRange(Vector3.Distance(Vector3.Lerp(from, to, 0.5f), gem.position), 0, 1);
        Play.Frames(6);
        Assert.False(gem.gameObject.activeSelf);
        Assert.Equal(to, gem.position);
    }

    private static void set(object target, string field, object value) =>
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
}

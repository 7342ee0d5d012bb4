using System;
using System.IO;
using System.Linq;
using Clicker;
using Newtonsoft.Json;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Jobs 1, 2, 23 and 24: boot, save and restore, timers, languages.
public class BootTests
{
    [Fact]
    public void BootReachesTheGameSceneWithMusicAndReloadsIt()
    {
        Play.Boot();
        Assert.Equal(UIState.Game, Core.UI.state);
        Assert.Contains(Play.Log, l => l.Contains("login success"));
        Assert.True(PlayFabClientAPI.IsClientLoggedIn());
        Assert.NotNull(Camera.main);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<GameManager>());
        Assert.True(Core.UI.game.gameObject.activeSelf);
        Assert.False(Core.UI.loader.gameObject.activeSelf);
        var music = Core.Audio.GetComponentsInChildren<AudioSource>().First(s => s.loop);
        Assert.True(music.isPlaying);
        Assert.Same(Core.GameSettings.Audio.LobbyClips[0], music.clip);

        var oldManager = UnityEngine.Object.FindObjectOfType<GameManager>();
        Core.LoadGameScene();
        Assert.Equal(UIState.Loading, Core.UI.state);
        Play.Until(() => Core.UI.state == UIState.Game);
        Assert.NotSame(oldManager, UnityEngine.Object.FindObjectOfType<GameManager>());
    }

    [Fact]
    public void PlayerDataIsSavedLocallyAndInTheCloudRestoredAndNewerCloudDataWins()
    {
        Play.NewGame();
        Play.Give(2, 2);
        Core.Player.AddMoney(MoneyType.Hard, 1234);
        Core.Player.AddMoney(MoneyType.Soft, 5000);
        Core.Player.PlanetsSave.CurrentPlanet.Upgrade(UpgradeType.Magnet);
        Play.Frames(5);

        var saved = JsonConvert.DeserializeObject<PlayerData>(File.ReadAllText(Application.persistentDataPath + "/save"));
        Assert.Equal(1234, saved.MoneyHard);
        Action restored = () =>
        {
            Assert.True(Core.Player.MoneySoft >= 5000); // and what the creatures earn meanwhile
            Assert.Equal(1234, Core.Player.MoneyHard);
            Assert.Equal(new[] { 2, 2 }, Core.Player.PlanetsSave.CurrentPlanet.creatures);
            Assert.Equal(1, Core.Player.PlanetsSave.CurrentPlanet.GetUpgradeProgress(UpgradeType.Magnet).upgradeIndex);
        };

        Core.Player.DefaultStart();
        Core.Auth.LoadLocal();
        Core.Player.Init();
        restored();

        // Only the cloud's file is left, as after a reinstall: the start's login restores the player from it.
        Assert.Single(Directory.GetFiles(Play.CloudPath));
        File.Delete(Application.persistentDataPath + "/save");
        Core.Player.DefaultStart();
        Core.Auth.LoadLocal();
        Core.Instance.Connect();
        Play.Until(() => Core.UI.state == UIState.Game);
        restored();

        var newer = Core.Player.GetDict();
        newer[PlayerData.VERSION] = (Core.Player.Version + 100).ToString();
        newer[PlayerData.MONEYHARD] = "99999";
        PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest { Data = newer }, r => { }, null);
        Core.Instance.Connect();
        Play.Until(() => Core.UI.state == UIState.Game);
        Assert.Equal(99999, Core.Player.MoneyHard);
        Assert.Equal(2, Play.Creatures.Count);
    }

    [Fact]
    public void TimersCountDownWithServerTimeAndWithFrameTimeWithoutIt()
    {
        Play.NewGame();
        Core.Boosters.AddBoosterTime(BoosterType.Income, 100);
        var timer = Core.Player.Timers.GetTimerById(Core.Player.Timers.incomeBoosterTimerId);
        Play.Frames(51);
        Assert.InRange(timer.SecondsLeft, 96, 98);

        Core.Time.Initialized = false;
        var left = timer.SecondsLeft;
        Play.Frames(21);
        Core.Time.Initialized = true;
        Assert.Equal(left - 2, timer.SecondsLeft);
    }

    [Fact]
    public void TextsAreInTheSystemLanguageAndTranslateByKeyShowsThem()
    {
        Play.Boot();
        Assert.Equal(Localization.PseudoLanguage.English, Core.Localizator.CurrentLang);
        Assert.Equal("No room for a new creature", Core.Localizator.Get("no_space"));
        Core.UI.noSpace.Show();
        Play.Frames(1);
        Assert.Equal("No room for a new creature", Core.UI.noSpace.GetComponentInChildren<Text>().text);
        Core.UI.noSpace.Hide();

        Core.Localizator.InitLang(SystemLanguage.Russian);
        Assert.Equal("Нет места для нового существа", Core.Localizator.Get("no_space"));
        Core.Localizator.InitLang(SystemLanguage.Unknown);
        Assert.Equal("No room for a new creature", Core.Localizator.Get("no_space"));
    }
}

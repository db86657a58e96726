/*
 * Runs the whole game from launch through the Game helper, reading the Screen, Log and Errors text
 * it records. It checks which stage scene opens and the timed intro before the menu. It also
 * checks that the menu still appears when the device list cannot be fetched, and that settings
 * carry from one run's prefs file to the next.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Launch, the stage intro, and saves across a restart.</summary>
public class StartTests
{
    [Theory]
    [InlineData(null, "0_Tutorial_Stage")]
    [InlineData("1", "1_Rain_Stage")]
    public void LaunchGoesToTheSavedStage(string savedStage, string scene)
    {
        // With no seed the game starts fresh, must open the tutorial and writes its name to the
        // prefs file; a saved StageProgress of 1 opens the rain stage instead.
        var game = savedStage == null ? new Game() : new Game(seed: Game.Saved(("StageProgress", savedStage)));
        game.Do("wait 16");
        Assert.Contains("Scene: " + scene, game.Screen);
        Assert.Contains("Window: WindowMenu", game.Screen);
        Assert.Empty(game.Errors);
        if (savedStage == null) Assert.Contains("0_Tutorial_Stage", File.ReadAllText(game.Prefs));
    }

    [Fact]
    public void StageIntroShowsTitleMusicFadeThenTheMenuAndAnAdOnReturn()
    {
        // At one second the title card and Intro music at full volume show. By 10.5 seconds the
        // TRAINING chapter name is up but the menu is inactive. By 16 seconds the menu is active,
        // MainMenu music plays and this device's identifier is in the AndroidList.
        var game = new Game().Do("wait 1");
        Assert.Contains("Sprite TitleCard: TitleCard", game.Screen);
        Assert.Contains("Music: Intro at 1.0", game.Screen);
        game.Do("wait 9.5");
        Assert.Contains("Text ChapterName: TRAINING", game.Screen);
        Assert.False(GameDirector.Instance.activateMenu);
        game.Do("wait 5.5");
        Assert.True(GameDirector.Instance.activateMenu);
        Assert.DoesNotContain("ChapterName", game.Screen);
        Assert.Contains("Music: MainMenu", game.Screen);
        Assert.Contains(SystemInfo.deviceUniqueIdentifier, ChartboostSDK.DeviceListService.Lists["AndroidList"]);

        // Choosing the tutorial chapter and waiting 3 seconds logs an interstitial that failed to
        // load, and the menu stays active.
        game.Do("click UICam/Windows/WindowMenu/Chapters/0_Tutorial_Stage OnChapterSelect\nwait 3");
        Assert.Contains("Log: didFailToLoadInterstitial: NoAdFound at location Game Screen", game.Log);
        Assert.True(GameDirector.Instance.activateMenu);
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void TheIntroReachesTheMenuWhenTheDeviceListIsRefused()
    {
        var game = new Game();
        // Up to 900 frames run until the tutorial scene loads, so the director exists before its
        // URL is replaced.
        for (int i = 0; i < 900 && Engine.SceneName != "0_Tutorial_Stage"; i++) game.Host.Frames(1);
        // Port 0 lets the system pick a free port, and stopping the listener right away leaves it
        // closed, so the device list request is refused; the menu must still appear within 16
        // seconds.
        var closed = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        closed.Start();
        GameDirector.Instance.deviceListURL = "http://127.0.0.1:" + ((System.Net.IPEndPoint)closed.LocalEndpoint).Port + "/devicelists/AndroidList";
        closed.Stop();
        game.Do("wait 16");
        Assert.True(GameDirector.Instance.activateMenu);
        Assert.Contains("Window: WindowMenu", game.Screen);
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void SettingsSavedInOneRunAreReadByTheNext()
    {
        // The first run turns music off; the second reads the same prefs file and shows music off
        // and sound on.
        var first = Game.AtMenu();
        first.Do("click UICam/Windows/WindowMenu/Music ButtonToggle");
        Assert.False(SoundManager.Instance.musicEnabled);
        var second = new Game(first.Prefs).Do("wait 16");
        Assert.Contains("Toggle UICam/Windows/WindowMenu/Music: off", second.Screen);
        Assert.Contains("Toggle UICam/Windows/WindowMenu/Sound: on", second.Screen);
        Assert.False(SoundManager.Instance.musicEnabled);
    }
}

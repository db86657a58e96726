/*
 * Covers the menu's store, missions list, sign-in, settings, stage buttons, reset and demo button.
 * Each test seeds saves through AtMenu, clicks handlers by UI path, and checks Screen lines,
 * SavedData, or static state on the game-services binding and Application. Tests that reopen the
 * game build a new Game on the same Prefs file, so settings written in the first run are read at
 * the next start.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The upgrade store, the missions window, sign-in and scores.</summary>
public class MenuTests
{
    const string Menu = "UICam/Windows/WindowMenu";
    const string Store = "UICam/Windows/WindowStore";

    [Fact]
    public void StoreSpendsEarnedStarsOnLevelsUntilNoPointIsLeft()
    {
        // Three earned stars to spend, with the sword already saved at level 5.
        var game = Game.AtMenu("1", ("totalStars", 3), ("UpgradeSword", 5)).Do("click " + Menu + " OnUpgradesClick");
        Assert.Contains("Text " + Store + "/Points: 3", game.Screen);
        game.Do("click " + Store + " OnSwordClick");
        // Points stay at 3 because the sword is at its cap of 5.
        Assert.Contains("Text " + Store + "/Points: 3", game.Screen);
        game.Do("click " + Store + " OnHealthClick\nclick " + Store + " OnHealthClick\nclick " + Store + " OnSpecialClick");
        Assert.Contains("Text " + Store + "/Health: 2/5", game.Screen);
        Assert.Contains("Text " + Store + "/Special: 1/5", game.Screen);
        // Two health levels and one special level use all three points.
        Assert.Contains("Text " + Store + "/Points: 0", game.Screen);
        game.Do("click " + Store + " OnGunClick");
        // With no points left, the gun stays at 0.
        Assert.Contains("Text " + Store + "/Gun: 0/5", game.Screen);
        Assert.Equal(3, SavedData.Instance.GetUsedSkillPoints());

        // Starts level 1, taps past both story lines, and waits for play.
        game.Do("click " + Store + " OnBackClick\nclick " + Menu + " OnPlayClick\nclick UICam/Windows/WindowLevels OnLevelClick 1\nwait 3\ntap 900 300\ntap 900 300\nwait 7");
        // The two health levels bought above show as 140%.
        Assert.Contains("Text UICam/GameplayUI/Health: 140%", game.Screen);
        Assert.Contains("Text UICam/GameplayUI/Specials: 2", game.Screen);
    }

    [Fact]
    public void MissionsWindowListsTheStagesLevelsWithMissionsAndStars()
    {
        // A Hard save of 2 stars on rain_1 while Hard is the chosen difficulty.
        var game = Game.AtMenu("1", ("rain_1_Hard", "2"), ("Difficulty", "Hard")).Do("click " + Menu + " OnMissionsClick");
        Assert.Contains("Text UICam/Windows/WindowMissions/Level1: rain_1: Defeat 4 enemies - stars 2", game.Screen);
        Assert.Contains("Text UICam/Windows/WindowMissions/Level2: rain_2: Defeat 4 enemies; Reach a 10 hit combo - stars 0", game.Screen);
        // Level 20 lists three missions joined by "; ".
        Assert.Contains("Text UICam/Windows/WindowMissions/Level20: rain_20: Defeat 1 enemies; Only hits in the air count; Finish within 90 seconds - stars 0", game.Screen);
        Assert.Matches("Sprite Background: (Skyline|Forest|Temple|Harbour)", game.Screen);
    }

    [Fact]
    public void SignInUploadsSavedScoresAndTheToggleSignsOutAndInAgain()
    {
        // Saved scores are floats keyed by stage and difficulty.
        var game = Game.AtMenu("1", ("SignIn", "True"), ("1_Rain_Stage_Normal", 1234f), ("2_Fire_Stage_Hard", 99f));
        // Despite the saved flag, the game starts signed out.
        Assert.False(GoogleGamesBinding.GetIsSignedIn());
        Assert.Contains("Toggle " + Menu + "/SignIn: off", game.Screen);
        game.Do("click " + Menu + "/SignIn ButtonToggle");
        Assert.True(GoogleGamesBinding.GetIsSignedIn());
        Assert.Equal(1234, GoogleGamesBinding.Scores["<LEADERBOARD_ID_RAIN_NORMAL>"]);
        Assert.Equal(99, GoogleGamesBinding.Scores["<LEADERBOARD_ID_FIRE_HARD>"]);
        // Signing in uploads exactly the two saved scores.
        Assert.Equal(2, GoogleGamesBinding.Scores.Count);
        game.Do("click " + Menu + " OpenLeaderboardsMenu\nclick UICam/MainMenu ShowAchievements");
        Assert.Contains("Leaderboard <LEADERBOARD_ID_RAIN_NORMAL>: 1234", game.Log);
        Assert.Contains("Achievements unlocked: none", game.Log);

        game.Do("click " + Menu + "/SignIn ButtonToggle");
        Assert.False(GoogleGamesBinding.GetIsSignedIn());
        Assert.Contains("Toggle " + Menu + "/SignIn: off", game.Screen);
        // Signing out saves the rejection as "True", and signing in again turns it back to
        // "False".
        Assert.Equal("True", SavedData.Instance.loadSignInRejection());
        game.Do("click " + Menu + "/SignIn ButtonToggle");
        Assert.True(GoogleGamesBinding.GetIsSignedIn());
        Assert.Contains("Toggle " + Menu + "/SignIn: on", game.Screen);
        Assert.Equal("False", SavedData.Instance.loadSignInRejection());

        game = new Game(game.Prefs).Do("wait 16");
        Assert.Equal(1234, GoogleGamesBinding.Scores["<LEADERBOARD_ID_RAIN_NORMAL>"]);
    }

    [Fact]
    public void MenuAndOptionsSettingsCycleSaveAndShowAtTheNextStart()
    {
        var game = Game.AtMenu("1");
        // Each toggle advances one step: Normal, Hard, Crazy, back to Normal. The pair gives the
        // label shown and the value the director takes.
        foreach (var (shown, value) in new[] { ("HARD", 1.7f), ("CRAZY", 2.2f), ("NORMAL", 1f), ("HARD", 1.7f) })
        {
            game.Do("click " + Menu + "/Difficulty ButtonToggle");
            Assert.Equal(value, GameDirector.Instance.currentDifficulty);
            Assert.Contains("Toggle " + Menu + "/Difficulty: " + shown, game.Screen);
        }
        game.Do("click " + Menu + "/Sound ButtonToggle");
        Assert.False(SoundManager.Instance.soundEnabled);

        const string Options = "UICam/MainMenu/OptionsMenu(Clone)";
        // The options menu is opened twice. Assert.Single below checks that only one Sound line
        // exists, so the second click made no second menu.
        game.Do("click UICam/MainMenu OptionsMenu\nclick UICam/MainMenu OptionsMenu");
        Assert.Single(game.Screen.Split('\n'), l => l.StartsWith("Text " + Options + "/Sound: OFF"));
        Assert.Contains("Text " + Options + "/Difficulty: HARD", game.Screen);
        game.Do("click " + Options + " SoundOption\nclick " + Options + " SetDifficulty");
        Assert.Contains("Text " + Options + "/Sound: ON", game.Screen);
        // SetDifficulty moves the Hard setting on to Crazy, shown under its longer label.
        Assert.Contains("Text " + Options + "/Difficulty: GODS MUST BE CRAZY", game.Screen);
        Assert.True(SoundManager.Instance.soundEnabled);
        game.Do("key Escape");
        // Escape closes the options menu, and so does CloseMenu below.
        Assert.DoesNotContain("OptionsMenu(Clone)", game.Screen);
        game.Do("click UICam/MainMenu OptionsMenu\nclick " + Options + " CloseMenu");
        Assert.DoesNotContain("OptionsMenu(Clone)", game.Screen);

        var next = new Game(game.Prefs).Do("wait 16");
        // The next start shows the last settings chosen, Crazy and sound on.
        Assert.Contains("Toggle " + Menu + "/Difficulty: CRAZY", next.Screen);
        Assert.Contains("Toggle " + Menu + "/Sound: on", next.Screen);
        Assert.Equal(2.2f, GameDirector.Instance.currentDifficulty);
    }

    [Fact]
    public void SocialLinksOpenOnlyOnceTheMenuIsActive()
    {
        // Waits only 11 seconds, less than AtMenu's 16, so the menu is not active yet.
        var game = new Game().Do("wait 11");
        game.Do("click " + Menu + " OnFacebookClick\nclick " + Menu + " OnTwitterClick\nclick " + Menu + " OnGooglePlusClick");
        // Clicks made before the menu is active open nothing.
        Assert.Empty(Application.openedURLs);
        game.Do("wait 5\nclick " + Menu + " OnFacebookClick\nclick " + Menu + " OnTwitterClick\nclick " + Menu + " OnGooglePlusClick");
        // After five more seconds, the three links open in click order.
        Assert.Equal(new[] { "https://facebook.com/examplestudio", "https://twitter.com/examplestudio", "https://plus.google.com/+ExampleStudio" }, Application.openedURLs);
    }

    [Fact]
    public void StageButtonsLoadUnlockedStagesOnlyAndLockedChaptersShowATip()
    {
        // Unlocked stages are stored as a newline-separated list of scene names.
        var game = Game.AtMenu("1", ("stageUnlocks", "0_Tutorial_Stage\n1_Rain_Stage"));
        game.Do("click UICam/MainMenu loadNextStage\nwait 3");
        Assert.Contains("Scene: 1_Rain_Stage", game.Screen);
        const string Fire = Menu + "/Chapters/2_Fire_Stage";
        // The fire stage is not in the list, so selecting it shows a tip and leaves the scene
        // unchanged.
        game.Do("click " + Fire + " OnChapterSelect\nclick " + Fire + " OnChapterSelect");
        Assert.Contains("Text " + Fire + "/Tip: LOCKED", game.Screen);
        // The tip is gone after 2.1 seconds.
        game.Do("wait 2.1");
        Assert.DoesNotContain("Tip: LOCKED", game.Screen);
        Assert.Contains("Scene: 1_Rain_Stage", game.Screen);

        game.Do("click UICam/MainMenu loadPrevStage\nwait 3");
        Assert.Contains("Scene: 0_Tutorial_Stage", game.Screen);
        game.Do("wait 16\nclick " + Menu + "/Chapters/1_Rain_Stage OnChapterSelect\nwait 3");
        Assert.Contains("Scene: 1_Rain_Stage", game.Screen);
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void ResetYesClearsEverySaveAndRestartsAtTrainingNoGoesBack()
    {
        var game = Game.AtMenu("2", ("rain_1_Normal", "3"), ("totalStars", 3));
        // Reset first opens a confirmation dialog; No returns to the menu with the stars intact.
        game.Do("click " + Menu + " ResetGame");
        Assert.Contains("Window: ResetDialog", game.Screen);
        game.Do("click UICam/Windows/ResetDialog OnNoClick");
        Assert.Contains("Window: WindowMenu", game.Screen);
        Assert.Equal(3, SavedData.Instance.GetTotalStars());
        game.Do("click " + Menu + " ResetGame\nclick UICam/Windows/ResetDialog OnYesClick\nwait 3");
        // Yes removes the level save, sets the stage to "0" and the stars to 0, then loads the
        // tutorial scene.
        Assert.Contains("Scene: 0_Tutorial_Stage", game.Screen);
        Assert.Null(SavedData.Instance.loadLevel("rain_1_Normal"));
        Assert.Equal("0", SavedData.Instance.loadStage());
        Assert.Equal(0, SavedData.Instance.GetTotalStars());
    }

    [Fact]
    public void DemoButtonSpinsLeftRightStopsAndReloadRestartsTheScene()
    {
        var game = Game.AtMenu("1");
        const string Demo = Menu + "/DemoButton";
        var button = GameObject.Find(Demo).transform;
        game.Do("click " + Demo + " SpinLeft\nwait 2");
        float left = button.eulerAngles.y;
        // Two seconds of spinning left leave the y angle between 7.5 and 8.5 degrees.
        Assert.InRange(left, 7.5f, 8.5f);
        game.Do("click " + Demo + " SpinRight\nwait 1");
        // One second spinning right brings it back by 3.5 to 4.5 degrees.
        Assert.InRange(button.eulerAngles.y, left - 4.5f, left - 3.5f);
        game.Do("click " + Demo + " StopSpinning");
        float stopped = button.eulerAngles.y;
        game.Do("wait 1");
        Assert.Equal(stopped, button.eulerAngles.y, 3);

        var director = GameDirector.Instance;
        game.Do("click " + Demo + " Reload\nwait 1");
        // Reload builds a new director in the same scene, with the button angle back at 0.
        Assert.NotSame(director, GameDirector.Instance);
        Assert.Contains("Scene: 1_Rain_Stage", game.Screen);
        Assert.Equal(0f, GameObject.Find(Demo).transform.eulerAngles.y);
    }
}

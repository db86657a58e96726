using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 19, 20 and 4: the upgrade store, the missions window, sign-in and scores.</summary>
public class MenuTests
{
    const string Menu = "UICam/Windows/WindowMenu";
    const string Store = "UICam/Windows/WindowStore";

    [Fact]
    public void StoreSpendsEarnedStarsOnLevelsUntilNoPointIsLeft()
    {
        var game = Game.AtMenu("1", ("totalStars", 3), ("UpgradeSword", 5)).Do("click " + Menu + " OnUpgradesClick");
        Assert.Contains("Text " + Store + "/Points: 3", game.Screen);
        game.Do("click " + Store + " OnSwordClick");
        Assert.Contains("Text " + Store + "/Points: 3", game.Screen);
        game.Do("click " + Store + " OnHealthClick\nclick " + Store + " OnHealthClick\nclick " + Store + " OnSpecialClick");
        Assert.Contains("Text " + Store + "/Health: 2/5", game.Screen);
        Assert.Contains("Text " + Store + "/Special: 1/5", game.Screen);
        Assert.Contains("Text " + Store + "/Points: 0", game.Screen);
        game.Do("click " + Store + " OnGunClick");
        Assert.Contains("Text " + Store + "/Gun: 0/5", game.Screen);
        Assert.Equal(3, SavedData.Instance.GetUsedSkillPoints());

        game.Do("click " + Store + " OnBackClick\nclick " + Menu + " OnPlayClick\nclick UICam/Windows/WindowLevels OnLevelClick 1\nwait 3\ntap 900 300\ntap 900 300\nwait 7");
        Assert.Contains("Text UICam/GameplayUI/Health: 140%", game.Screen);
        Assert.Contains("Text UICam/GameplayUI/Specials: 2", game.Screen);
    }

    [Fact]
    public void MissionsWindowListsTheStagesLevelsWithMissionsAndStars()
    {
        var game = Game.AtMenu("1", ("rain_1_Hard", "2"), ("Difficulty", "Hard")).Do("click " + Menu + " OnMissionsClick");
        Assert.Contains("Text UICam/Windows/WindowMissions/Level1: rain_1: Defeat 4 enemies - stars 2", game.Screen);
        Assert.Contains("Text UICam/Windows/WindowMissions/Level2: rain_2: Defeat 4 enemies; Reach a 10 hit combo - stars 0", game.Screen);
        Assert.Contains("Text UICam/Windows/WindowMissions/Level20: rain_20: Defeat 1 enemies; Only hits in the air count; Finish within 90 seconds - stars 0", game.Screen);
        Assert.Matches("Sprite Background: (Skyline|Forest|Temple|Harbour)", game.Screen);
    }

    [Fact]
    public void SignInUploadsSavedScoresAndTheToggleSignsOutAndInAgain()
    {
        var game = Game.AtMenu("1", ("SignIn", "True"), ("1_Rain_Stage_Normal", 1234f), ("2_Fire_Stage_Hard", 99f));
        Assert.False(GoogleGamesBinding.GetIsSignedIn());
        Assert.Contains("Toggle " + Menu + "/SignIn: off", game.Screen);
        game.Do("click " + Menu + "/SignIn ButtonToggle");
        Assert.True(GoogleGamesBinding.GetIsSignedIn());
        Assert.Equal(1234, GoogleGamesBinding.Scores["<LEADERBOARD_ID_RAIN_NORMAL>"]);
        Assert.Equal(99, GoogleGamesBinding.Scores["<LEADERBOARD_ID_FIRE_HARD>"]);
        Assert.Equal(2, GoogleGamesBinding.Scores.Count);
        game.Do("click " + Menu + " OpenLeaderboardsMenu\nclick UICam/MainMenu ShowAchievements");
        Assert.Contains("Leaderboard <LEADERBOARD_ID_RAIN_NORMAL>: 1234", game.Log);
        Assert.Contains("Achievements unlocked: none", game.Log);

        game.Do("click " + Menu + "/SignIn ButtonToggle");
        Assert.False(GoogleGamesBinding.GetIsSignedIn());
        Assert.Contains("Toggle " + Menu + "/SignIn: off", game.Screen);
        Assert.Equal("True", SavedData.Instance.loadSignInRejection());
        game.Do("click " + Menu + "/SignIn ButtonToggle");
        Assert.True(GoogleGamesBinding.GetIsSignedIn());
        Assert.Contains("Toggle " + Menu + "/SignIn: on", game.Screen);
        Assert.Equal("False", SavedData.Instance.loadSignInRejection());
    }
}

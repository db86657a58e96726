/*
 * Walks a level from its window through the story, missions and HUD, and on to completion, death
 * and pause. Each test starts from AtMenu, which seeds StageProgress and waits 16 seconds for the
 * menu. It then acts through "click" commands naming a UI path and a handler. The assertions read
 * lines of Screen text and the persistent singletons. Settings carry between Game instances only
 * when the same Prefs path is reused.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Choosing a level, its end, death, and pause.</summary>
public class LevelTests
{
    /// <summary>
    /// Prefix shared by every window path below.
    /// </summary>
    const string Windows = "UICam/Windows/";

    [Fact]
    public void ALevelChosenInTheWindowStartsWithStoryMissionsHudPlayerAndEnemies()
    {
        var game = Game.AtMenu("1").Do("click " + Windows + "WindowMenu OnPlayClick");
        Assert.Contains("Text " + Windows + "WindowLevels/Level1: rain_1", game.Screen);
        // Level 2 is locked because no "rain_1_Normal" save exists yet.
        Assert.Contains("Text " + Windows + "WindowLevels/Level2: rain_2 (locked)", game.Screen);
        game.Do("click " + Windows + "WindowLevels OnLevelClick 2\nwait 1");
        // Clicking the locked slot leaves the level window open.
        Assert.Contains("Window: WindowLevels", game.Screen);
        game.Do("click " + Windows + "WindowLevels OnLevelClick 1\nwait 3");
        Assert.Equal("rain_1", PersistantObj.Instance.levelName);
        Assert.Equal("rain_2", PersistantObj.Instance.nextLevelName);
        Assert.Contains("Text StoryPopup(Clone)/Dialog: The rain has not stopped for nine days, and something moves inside it.", game.Screen);
        // Each tap advances the story popup by one line.
        game.Do("tap 900 300");
        Assert.Contains("Text StoryPopup(Clone)/Dialog: Then I walk into it, sword first.", game.Screen);
        game.Do("tap 900 300\nwait 3");
        Assert.Contains("MissionBar(Clone)/Description: Defeat 3 enemies", game.Screen);
        game.Do("wait 5");
        Assert.Contains("Window: WindowGame", game.Screen);
        Assert.True(GameDirector.Instance.inPlay);
        Assert.Contains("Sprite GuyMan at", game.Screen);
        Assert.Contains("Sprite EnemySpawner/ChargeEnemy(Clone)", game.Screen);
        Assert.Contains("Text UICam/GameplayUI/Health: 100%", game.Screen);
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void FinishingALevelShowsStarsSavesAndOpensTheNextRetryAndMenu()
    {
        // Three defeats within 90 seconds meet rain_1's "Defeat 3 enemies" mission.
        var game = Game.AtMenu("1").Play().Fight(3, 90);
        game.Do("wait 12");
        Assert.Contains("Window: WindowCompleted", game.Screen);
        var saved = SavedData.Instance.loadLevel("rain_1_Normal");
        Assert.NotNull(saved);
        Assert.Contains("Text " + Windows + "WindowCompleted/Score: " + saved.score, game.Screen);
        Assert.Contains("Text " + Windows + "WindowCompleted/Stars: " + saved.stars, game.Screen);
        // The total equals this level's stars because it is the only saved level.
        Assert.Equal(saved.stars, SavedData.Instance.GetTotalStars());
        Assert.True(saved.stars >= 1);

        game.Do("click " + Windows + "WindowCompleted OnNextClick\nwait 4");
        Assert.Equal("rain_2", PersistantObj.Instance.levelName);
        Assert.Contains("Window: WindowGame", game.Screen);

        // A new Game on the same Prefs restarts from disk. Play(2) reaching rain_2 shows that the
        // rain_1 save survived.
        game = new Game(game.Prefs).Do("wait 16").Play(2);
        Assert.Equal("rain_2", PersistantObj.Instance.levelName);
        // Escape opens the pause window, whose Restart must reload the same level.
        game.Do("key Escape\nclick " + Windows + "WindowPaused OnRestartClick\nwait 4");
        Assert.Equal("rain_2", PersistantObj.Instance.levelName);
        Assert.Contains("Window: WindowGame", game.Screen);
        // Error lines starting with "EXECUTE" are excluded from this check.
        Assert.Empty(game.Errors.Where(e => !e.StartsWith("EXECUTE")));

        // A level ended with a failed mission saves nothing, so Next does not start the level after it.
        game = Game.AtMenu("1", ("rain_3_Normal", "1")).Play(4);
        // Staying alive 95 seconds at full health makes the mission fail before any fighting.
        for (int t = 0; t < 95; t++) { Player.Instance.setHealth(100); game.Do("wait 1"); }
        game.Fight(MissionManager.Instance.TotalEnemies(), 90, heal: true).Do("wait 12");
        Assert.Null(SavedData.Instance.loadLevel("rain_4_Normal"));
        game.Do("click " + Windows + "WindowCompleted OnNextClick\nwait 4");
        // The level name stays rain_4 because Next found no rain_4 save.
        Assert.Equal("rain_4", PersistantObj.Instance.levelName);
        Assert.Contains("Window: WindowCompleted", game.Screen);
    }

    [Fact]
    public void DeathShowsAHintThenTheResultAndMenuReturnsWithoutIt()
    {
        // Crazy difficulty is chosen so the player dies within the 20-second loop below.
        var game = Game.AtMenu("1", ("Difficulty", "Crazy")).Play();
        for (int i = 0; i < 40 && !Player.Instance.iDied; i++) game.Do("wait 0.5");
        Assert.True(Player.Instance.iDied);
        game.Do("wait 5");
        // The screen shows a hint with its newlines joined by " / ".
        Assert.Contains(Hints.hints, h => game.Screen.Contains("Text UICam/HintText: " + h.Replace("\n", " / ")));
        game.Do("wait 5");
        Assert.Contains("Window: WindowCompleted", game.Screen);
        Assert.Contains("Text " + Windows + "WindowCompleted/Score: 0", game.Screen);
        game.Do("click " + Windows + "WindowCompleted OnNextClick\nwait 2");
        // After a death, Next leaves the result window in place.
        Assert.Contains("Window: WindowCompleted", game.Screen);
        game.Do("click " + Windows + "WindowCompleted OnMenuClick\nwait 16");
        Assert.Contains("Window: WindowMenu", game.Screen);
        Assert.DoesNotContain("HintText", game.Screen);
    }

    [Fact]
    public void BackKeyAndAppPauseOpenThePauseWindowAndResumeGoesOn()
    {
        var game = Game.AtMenu("1").Play();
        game.Do("key Escape");
        Assert.Contains("Window: WindowPaused", game.Screen);
        Assert.True(Player.Instance.isPaused());
        float timer = GameDirector.Instance.timer;
        game.Do("wait 2");
        // The timer must not advance, to two decimals, while paused.
        Assert.Equal(timer, GameDirector.Instance.timer, 2);
        game.Do("click " + Windows + "WindowPaused OnResumeClick\nwait 2");
        Assert.Contains("Window: WindowGame", game.Screen);
        Assert.False(Player.Instance.isPaused());
        // After resuming, at least 1.5 of the 2 waited seconds must count.
        Assert.True(GameDirector.Instance.timer > timer + 1.5f);
        // An application pause opens the same window, and Escape then resumes.
        game.Do("pause");
        Assert.Contains("Window: WindowPaused", game.Screen);
        game.Do("key Escape");
        Assert.Contains("Window: WindowGame", game.Screen);
        game.Do("key Escape\nclick " + Windows + "WindowPaused OnMenuClick\nwait 16");
        Assert.Contains("Window: WindowMenu", game.Screen);
        Assert.Empty(game.Errors);
    }
}

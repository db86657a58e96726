/*
 * Checks game rules by building a small world with World() and then driving the game's managers
 * directly through their Instance members. World() resets the engine, points PlayerPrefs at a
 * fresh temp file, and adds the managers, UI and a ScoreBar to one GameObject inside Engine.Build.
 * Each test starts with World() or Engine.Reset(), so no state carries over from an earlier test.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Rules the jobs rest on, through the game's own classes in a small world of their own.</summary>
public class RulesTests
{
    static GameObject World()
    {
        Engine.Reset();
        // Each world gets its own temp file named by a new GUID, so saved values from one test
        // never reach another; Reload and DeleteAll then start that file empty.
        PlayerPrefs.Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.Guid.NewGuid() + ".json");
        PlayerPrefs.Reload();
        PlayerPrefs.DeleteAll();
        GameObject go = null;
        // go is assigned inside the callback and returned after Build, so callers can add more
        // components to the same object.
        Engine.Build(() =>
        {
            go = new GameObject("World");
            go.AddComponent<SavedData>();
            go.AddComponent<SoundManager>().tracks = new List<string> { "Track1" };
            go.AddComponent<GameDataManager>();
            // The director takes its device list URL from whatever DeviceListService.Start
            // returns.
            go.AddComponent<GameDirector>().deviceListURL = ChartboostSDK.DeviceListService.Start();
            go.AddComponent<MissionManager>();
            // The ScoreBar sits on the same object and is handed to GameplayUI as its score bar.
            go.AddComponent<GameplayUI>().scoreBar = go.AddComponent<ScoreBar>();
        });
        return go;
    }

    /// <summary>
    /// Stage x_1 maps to mission m with a base of 5 enemies; the rows expect the count to rise with
    /// difficulty: 1.0 gives 6, 1.7 gives 9 and 2.2 gives 12.
    /// </summary>
    [Theory]
    [InlineData(1.0f, 6)]
    [InlineData(1.7f, 9)]
    [InlineData(2.2f, 12)]
    public void TotalEnemiesGrowsWithDifficulty(float difficulty, int expected)
    {
        World();
        GameDataManager.Instance.missionSelector["x_1"] = new MissionSelectorData("x_1", "m", "", "", "", 5, Enemy_Type.MIXED, true);
        GameDataManager.Instance.missionData["m"] = new MissionData("m", Mission_Type.KILL, 1, "", "Defeat {0}", "icon");
        GameDataManager.Instance.starData["x_1"] = new StarData("x_1", 1, 2, 3);
        // The selector, mission and star entries for x_1 are all filled in before
        // SetCurrentMission looks the stage up.
        MissionManager.Instance.SetCurrentMission("x_1");
        GameDirector.Instance.currentDifficulty = difficulty;
        Assert.Equal(expected, MissionManager.Instance.TotalEnemies());
    }

    /// <summary>
    /// Builds a MissionBar wired to its progress bar, icon and text, set up for a mission of the
    /// given type and target value.
    /// </summary>
    static MissionBar Bar(Mission_Type type, int value)
    {
        var go = World();
        var bar = go.AddComponent<MissionBar>();
        bar.progressBar = go.AddComponent<tk2dUIProgressBar>();
        bar.icon = go.AddComponent<tk2dSprite>();
        bar.missionDescriptionText = go.AddComponent<tk2dTextMesh>();
        // _Setup is an iterator, so one MoveNext runs its body only as far as the first yield,
        // with no coroutine runner involved.
        bar._Setup(new MissionData("m", type, value, "", "d", "i")).MoveNext();
        return bar;
    }

    [Fact]
    public void MissionBarsCountDownForHealthAndTime()
    {
        // A HEALTH bar with target 30 fed 80 shows 50/70; an update tagged TIME leaves it
        // unchanged, so a bar ignores updates for another mission type.
        var health = Bar(Mission_Type.HEALTH, 30);
        health.UpdateProgressBar(80, Mission_Type.HEALTH);
        Assert.Equal(50f / 70f, health.progressBar.Value, 3);
        health.UpdateProgressBar(10, Mission_Type.TIME);
        Assert.Equal(50f / 70f, health.progressBar.Value, 3);

        // A TIME bar with target 90 fed 30 shows 60/90; after MissionComplete a later update of 80
        // leaves the bar where it was.
        var time = Bar(Mission_Type.TIME, 90);
        time.UpdateProgressBar(30, Mission_Type.TIME);
        Assert.Equal(60f / 90f, time.progressBar.Value, 3);
        time.MissionComplete(Mission_Type.TIME);
        time.UpdateProgressBar(80, Mission_Type.TIME);
        Assert.Equal(60f / 90f, time.progressBar.Value, 3);
    }

    [Fact]
    public void PlayerPrefsXArraysRoundTrip()
    {
        World();
        // A successful write returns true, while a later call with no items returns false and
        // leaves the stored two-element array in place.
        Assert.True(PlayerPrefsX.SetStringArray("s", "0_Tutorial_Stage", "1_Rain_Stage"));
        Assert.Equal(new[] { "0_Tutorial_Stage", "1_Rain_Stage" }, PlayerPrefsX.GetStringArray("s"));
        PlayerPrefsX.SetIntArray("i", 3, -1, 12);
        Assert.Equal(new[] { 3, -1, 12 }, PlayerPrefsX.GetIntArray("i"));
        PlayerPrefsX.SetBoolArray("b", true, false);
        Assert.Equal(new[] { true, false }, PlayerPrefsX.GetBoolArray("b"));
        Assert.False(PlayerPrefsX.SetStringArray("s"));
        Assert.Equal(2, PlayerPrefsX.GetStringArray("s").Length);
        // A missing key reads as an empty array, while GetIntArray with the fallback arguments 7
        // and 2 gives two sevens.
        Assert.Empty(PlayerPrefsX.GetStringArray("missing"));
        Assert.Equal(new[] { 7, 7 }, PlayerPrefsX.GetIntArray("missing", 7, 2));
    }

    [Fact]
    public void StoryRowsKeepQuotedCommasAndLineBreaksAndPlayInSequence()
    {
        // Only GameDataManager is built here, and four engine steps run before its story and
        // mission tables are read.
        Engine.Reset();
        Engine.Build(() => new GameObject("Data").AddComponent<GameDataManager>());
        for (int i = 0; i < 4; i++) Engine.Step();
        var rain = GameDataManager.Instance.storyData["rain_1"];
        // The rain_1 rows come back in sequence order 1 then 2; the expected rain dialog keeps its
        // inner comma, and fire_1 keeps a line break inside one field.
        Assert.Equal(new[] { 1, 2 }, rain.ConvertAll(s => s.sequenceNo));
        Assert.Equal("The rain has not stopped for nine days, and something moves inside it.", rain[0].dialog);
        Assert.Equal("Tap the side of the screen where you want to strike.", GameDataManager.Instance.storyData["tutorial_1"][1].dialog);
        Assert.Equal("The fields are burning from the inside out.\nSmoke, ash and worse are coming.", GameDataManager.Instance.storyData["fire_1"][0].dialog);
        Assert.Equal(2, GameDataManager.Instance.storyData["lightning_1"].Count);
        Assert.Equal(Mission_Type.TUTORIAL, GameDataManager.Instance.missionData["TUTORIAL"].missionType);
    }

    [Theory]
    [InlineData(0, 100, 10, 1, 1)]
    [InlineData(3, 160, 16, 1, 4)]
    [InlineData(5, 200, 20, 2, 6)]
    public void UpgradeLevelsScaleStats(int level, int health, int sword, int gun, int specials)
    {
        // Every upgrade stat is set to the same level: levels 0, 3 and 5 give health 100, 160 and
        // 200 from a base of 100, sword 10, 16 and 20 from 10, gun 1, 1 and 2 from 1, and 1, 4 and
        // 6 special attacks.
        var go = World();
        var up = go.AddComponent<UpgradeManager>();
        foreach (var stat in new[] { "UpgradeHealth", "UpgradeSword", "UpgradeGun", "UpgradeSpecial" }) SavedData.Instance.UpgradeStat(stat, level);
        Assert.Equal(health, up.GetHealth(100));
        Assert.Equal(sword, up.GetSwordPower(10));
        Assert.Equal(gun, up.GetGunPower(1));
        Assert.Equal(specials, up.GetSpecialAttack());
    }

    /// <summary>
    /// Each row gives a comparison mode, the property's current value, its goal and the expected
    /// isActive result; a value equal to the goal is not active under "&gt;".
    /// </summary>
    [Theory]
    [InlineData(">", 5, 5, false)]
    [InlineData(">", 6, 5, true)]
    [InlineData("<", 4, 5, true)]
    [InlineData("==", 5, 5, true)]
    [InlineData("!=", 4, 5, false)]
    public void AchievementPropertiesActivateByMode(string mode, int value, int goal, bool active)
    {
        var p = new AchievementProperty("p", 0, mode, goal) { aValue = value };
        Assert.Equal(active, p.isActive());
    }

    [Fact]
    public void TheDirectorsAchievementPropertiesUnlockAnAchievementOnce()
    {
        var go = World();
        var ach = GameDirector.Instance.ach = go.AddComponent<Achievements>();
        // One engine step runs before the director loads its achievements into the new
        // Achievements component.
        Engine.Step();
        GameDirector.Instance.loadAchievements();
        // juggler needs both properties above 10: with only combo10 at 11 nothing unlocks, once
        // air10 reaches 12 it unlocks exactly once, and a later check returns nothing while
        // combo10 still reads 11.
        ach.defineAchievement("juggler", new List<AchievementProperty> { new AchievementProperty("combo10", 0, ">", 10), new AchievementProperty("air10", 0, ">", 10) });
        ach.setValue("combo10", 11);
        Assert.Empty(ach.checkAchievements());
        ach.setValue("air10", 12);
        Assert.Equal("juggler", Assert.Single(ach.checkAchievements()).aName);
        Assert.Empty(ach.checkAchievements());
        Assert.Equal(11, ach.getValue("combo10"));
    }
}

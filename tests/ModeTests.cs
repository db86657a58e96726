/*
 * Covers orbs, the tutorial, survival waves, the ending and credits, and achievement counting. Orb
 * and TapOn find an active pooled orb and turn its world position into a screen tap. The tutorial
 * test reads the manager's private step field through reflection. The survival test tracks spawner
 * children and the spawner's current boss across long waits, with health reset before each step so
 * the player survives until the test kills them on purpose.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Orbs, the tutorial, survival, the ending and credits, and achievements.</summary>
public class ModeTests
{
    /// <summary>
    /// Active pooled orbs keep the clone name, so inactive ones are skipped.
    /// </summary>
    static GameObject Orb() => Engine.AllSceneObjects().FirstOrDefault(g => g.name == "Orb(Clone)" && g.activeInHierarchy);

    static string TapOn(GameObject orb)
    {
        // The player's camera gives pixel coordinates, truncated to integers for the tap command.
        var p = Player.Instance.my2DCamera.myCamera.WorldToScreenPoint(orb.transform.position);
        return "tap " + (int)p.x + " " + (int)p.y;
    }

    [Fact]
    public void OrbsHealBelowFullRaiseTheMultiplierAtFullAndVanish()
    {
        var game = Game.AtMenu("2", ("Difficulty", "Hard")).Play();
        for (int i = 0; i < 60 && Player.Instance.health == 100; i++) game.Do("wait 0.5");
        // Fights for one more defeat at a time, up to 30 rounds of 3 seconds, until an orb
        // appears.
        for (int i = 0; i < 30 && Orb() == null; i++) game.Fight(AIDirector.Instance.enemiesDefeated + 1, 3);
        int health = Player.Instance.health;
        Assert.True(health < 100);
        game.Do(TapOn(Orb()));
        // An orb tapped below full health heals by 10.
        Assert.Equal(health + 10, Player.Instance.health);
        game.Do("wait 2");

        for (int i = 0; i < 30 && Orb() == null; i++) game.Fight(AIDirector.Instance.enemiesDefeated + 1, 3);
        Player.Instance.setHealth(100);
        float multiplier = ScoreManager.Instance.scoreMultiplier;
        var orb = Orb();
        game.Do(TapOn(orb));
        // At full health, the same tap raises the score multiplier by 0.5 instead.
        Assert.Equal(multiplier + 0.5f, ScoreManager.Instance.scoreMultiplier, 2);
        game.Do("wait 2");
        Assert.False(orb.activeSelf);

        for (int i = 0; i < 30 && Orb() == null; i++) game.Fight(AIDirector.Instance.enemiesDefeated + 1, 3, heal: true);
        orb = Orb();
        Assert.NotNull(orb);
        game.Do("wait 4");
        // Four seconds after appearing, the orb is still there.
        Assert.True(orb.activeSelf);
        // Tapped in its last half second it still vanishes; handed out again by the pool, it can be taken.
        game.Do("wait 1.2\n" + TapOn(orb) + "\nwait 1");
        Assert.False(orb.activeSelf);
        // The same object must come back active before it is tapped again.
        for (int i = 0; i < 30 && !orb.activeSelf; i++) game.Fight(AIDirector.Instance.enemiesDefeated + 1, 3, heal: true);
        multiplier = ScoreManager.Instance.scoreMultiplier;
        game.Do(TapOn(orb));
        Assert.Equal(multiplier + 0.5f, ScoreManager.Instance.scoreMultiplier, 2);
    }

    [Fact]
    public void TrainingStepsFromDummiesToTheCounterCompleteAndOpenTheNextStage()
    {
        var game = Game.AtMenu("0").Play();
        // Reads the private field enemyDeath, which the test treats as the current tutorial step.
        var field = typeof(TutorialManager).GetField("enemyDeath", BindingFlags.NonPublic | BindingFlags.Instance);
        var steps = new System.Collections.Generic.List<int>();
        for (int i = 0; i < 400 && TutorialManager.Instance; i++)
        {
            var tm = TutorialManager.Instance;
            int death = (int)field.GetValue(tm);
            // Records only changes in step, so the list shows the order the steps came in.
            if (steps.Count == 0 || steps[^1] != death) steps.Add(death);
            var me = Player.Instance.transform.position.x;
            // A dummy is an object with no clip or a clip named "Dummy…".
            var dummies = tm.GetComponentsInChildren<TutorialObject>().Where(d => d.myAnim.CurrentClip == null || d.myAnim.CurrentClip.name.StartsWith("Dummy")).ToList();
            string cmd = "wait 0.1";
            if (death == 2 && !tm.weaponSwitched) cmd = "two 400 300 900 300";
            else if (death == 4 && dummies.Count == 0) cmd = "swipe 640 300 900 300";
            else if (death == 4) cmd = Player.Instance.onGround ? "swipe 640 300 640 500" : "tap 1000 300";
            else if (death == 5) cmd = "hold 900 300 1";
            else if (death == 6) cmd = Time.timeScale < 1 ? "swipe 640 500 640 300" : "frames 1";
            else if (dummies.Count > 0) cmd = dummies.Select(d => d.transform.position.x - me).OrderBy(System.Math.Abs).First() < 0 ? "tap 300 300" : "tap 1000 300";
            game.Do(cmd + "\nwait 0.1");
        }
        // All seven steps, 0 to 6, must come in order with none skipped.
        Assert.Equal(new[] { 0, 1, 2, 3, 4, 5, 6 }, steps);
        Assert.Contains("Log: PASS", game.Log);
        game.Do("wait 3");
        Assert.Contains("Scene: 1_Rain_Stage", game.Screen);
        Assert.Contains("1_Rain_Stage", GameDirector.Instance.unlockedStages);
        Assert.Equal("1", SavedData.Instance.loadStage());
        Assert.NotNull(SavedData.Instance.loadLevel("tutorial_1_Normal"));
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void SurvivalSendsWavesRotatesBossesAndEndsWithItsStarsSaved()
    {
        // Clears the binding's achievements and scores before survival starts.
        GoogleGamesBinding.Reset();
        var game = Game.AtMenu("5").Play();
        var spawner = AIDirector.Instance.enemySpawner;
        var bosses = new System.Collections.Generic.List<GameObject>();
        int Count() => spawner.GetComponentsInChildren<Collider>().Length;
        // Counts regular adds, leaving out bosses.
        int Adds() => spawner.GetComponentsInChildren<Collider>().Count(c => c.name.EndsWith("Enemy(Clone)") && !c.name.StartsWith("Boss"));
        void Wait(float seconds)
        {
            Player.Instance.setHealth(100);
            game.Do("wait " + seconds);
            // Notes each new boss clone in the order it appears.
            if (spawner.bossEnemy.name.EndsWith("(Clone)") && !bosses.Contains(spawner.bossEnemy)) bosses.Add(spawner.bossEnemy);
        }
        for (int t = 0; t < 19; t++) Wait(1);
        int before = Count();
        for (int t = 0; t < 3; t++) Wait(1);
        // After 19 seconds, the next three add exactly two enemies.
        Assert.Equal(before + 2, Count());
        for (int t = 0; t < 45; t++) Wait(1);
        Assert.Contains(game.Log, l => l == "Log: SWITCHED");
        for (int t = 0; t < 140; t++) Wait(1);
        Assert.Contains("ACHIEVEMENT_ID_07", GoogleGamesBinding.Achievements);
        Assert.True(bosses.Count >= 3);
        // No boss has the same name as the one before it.
        for (int i = 1; i < bosses.Count; i++) Assert.NotEqual(bosses[i - 1].name, bosses[i].name);

        // Dies just after a wave begins, two seconds before it would land: nothing lands after the end.
        ScoreManager.Instance.score = 3500;
        int adds = Adds();
        // Waits in steps of 0.1 seconds until the add count changes, marking the start of a wave.
        for (int i = 0; i < 300 && Adds() == adds; i++) Wait(0.1f);
        for (int t = 0; t < 18; t++) Wait(1);
        game.Do("wait 0.3");
        // Deals 1000 damage each frame until the player counts as dead.
        for (int i = 0; i < 30 && !Player.Instance.iDied; i++) { Player.Instance.OnDamage(new HitEvent(1000, Vector3.zero, Player.Instance.slash1FX, false, "MELEE")); game.Do("frames 1"); }
        game.Do("wait 12");
        // After the end, no enemy is left under the spawner.
        Assert.Equal(0, Count());
        Assert.Contains("Window: WindowCompleted", game.Screen);
        Assert.Contains("Text UICam/Windows/WindowCompleted/Stars: 2", game.Screen);
        var saved = SavedData.Instance.loadLevel("survival_1_Normal");
        Assert.Equal(2, saved.stars);
        Assert.Equal(ScoreManager.Instance.score, saved.score);
        Assert.Equal(2, SavedData.Instance.GetTotalStars());
    }

    [Fact]
    public void FinishingTheLastStoryStagePlaysTheEndingCreditsThenSurvival()
    {
        // Range(2, 14) saves lightning levels 2 to 15 on Normal.
        var saves = Enumerable.Range(2, 14).Select(i => ("lightning_" + i + "_Normal", (object)"1")).ToList();
        saves.Add(("stageUnlocks", "0_Tutorial_Stage\n1_Rain_Stage\n2_Fire_Stage\n3_Ice_Stage\n4_Lightning_Stage"));
        var game = Game.AtMenu("4", saves.ToArray()).Play().Fight(3, 120);
        // Waits up to 30 seconds for the ending scene.
        for (int i = 0; i < 30 && Engine.SceneName != "6_End"; i++) game.Do("wait 1");
        Assert.Contains("5_Survival_Stage", GameDirector.Instance.unlockedStages);
        Assert.Equal("5", SavedData.Instance.loadStage());
        game.Do("wait 8");
        // "-" shows that no window is open during the ending.
        Assert.Contains("Window: -", game.Screen);
        Assert.Contains("Vortex(Clone)", string.Join(",", Engine.AllSceneObjects().Select(g => g.name)));
        for (int i = 0; i < 30 && Engine.SceneName != "Credits"; i++) game.Do("wait 1");
        game.Do("wait 2");
        Assert.Contains("Text Title/Line: A SWIPE AND TAP ACTION GAME", game.Screen);
        game.Do("wait 60");
        // Sixty seconds after the credits, survival starts by itself.
        Assert.Contains("Scene: 5_Survival_Stage", game.Screen);

        game = new Game(game.Prefs).Do("wait 16\nclick UICam/Windows/WindowMenu OnCreditsClick\nwait 3");
        Assert.Contains("Scene: Credits", game.Screen);
        // In credits opened from the menu, one tap goes straight to survival.
        game.Do("tap 600 300\nwait 1");
        Assert.Contains("Scene: 5_Survival_Stage", game.Screen);
    }

    [Fact]
    public void AirKillsAndHardBossesAreCountedSavedAndLoaded()
    {
        // Range(2, 19) saves rain levels 2 to 20 on Hard.
        var saves = Enumerable.Range(2, 19).Select(i => ("rain_" + i + "_Hard", (object)"1")).ToList();
        saves.Add(("Difficulty", "Hard"));
        var game = Game.AtMenu("1", saves.ToArray()).Play();
        for (int i = 0; i < 4; i++) AIDirector.Instance.updateAirEnemiesKilled();
        Assert.DoesNotContain("ACHIEVEMENT_ID_05", GoogleGamesBinding.Achievements);
        AIDirector.Instance.updateAirEnemiesKilled();
        // The fifth air kill unlocks the achievement; four are not enough.
        Assert.Contains("ACHIEVEMENT_ID_05", GoogleGamesBinding.Achievements);
        SimpleAchievement.Instance.updateAchievement("ACHIEVEMENT_ID_06", 9);
        Assert.DoesNotContain("ACHIEVEMENT_ID_06", GoogleGamesBinding.Achievements);
        SimpleAchievement.Instance.updateAchievement("ACHIEVEMENT_ID_06", 10);
        // A progress of 10 unlocks it, while 9 does not.
        Assert.Contains("ACHIEVEMENT_ID_06", GoogleGamesBinding.Achievements);

        game.Fight(MissionManager.Instance.TotalEnemies(), 120, heal: true).Do("wait 2");
        Assert.Equal(new[] { "1_Rain_Stage_Hard" }, SimpleAchievement.Instance.hardBosses);
        new Game(game.Prefs).Do("wait 16");
        // After a restart on the same Prefs, the hard-boss list is loaded unchanged.
        Assert.Equal(new[] { "1_Rain_Stage_Hard" }, SimpleAchievement.Instance.hardBosses);
        Assert.Empty(SimpleAchievement.Instance.crazyBosses);
    }
}

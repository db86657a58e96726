using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class Explore
{
    static void P(string s) => File.AppendAllText("/tmp/explore.log", s + "\n");

    [Fact]
    public void Survival()
    {
        File.WriteAllText("/tmp/explore.log", "");
        var game = Game.AtMenu("5");
        P(game.Screen);
        game.Do("click UICam/Windows/WindowMenu OnPlayClick\nclick UICam/Windows/WindowLevels OnLevelClick 1\nwait 3\ntap 900 300\ntap 900 300\ntap 900 300\nwait 10");
        for (int i = 0; i < 120 && Player.Instance && !Player.Instance.iDied; i++)
        {
            if (i % 10 == 0) P($"t {i} enemies {string.Join(",", AIDirector.Instance.enemySpawner.GetComponentsInChildren<Collider>().Select(c => c.name))} health {Player.Instance.health}");
            game.Do("wait 1");
        }
        game.Do("wait 12");
        P(string.Join("\n", game.Log.Where(l => l.StartsWith("Error") || l.Contains("STAR") || l.Contains("SAVING") || l.Contains("SWITCH"))));
        P(game.Screen);
        P(System.IO.File.ReadAllText(game.Prefs));
    }

    [Fact]
    public void Ending()
    {
        File.WriteAllText("/tmp/explore.log", "");
        var saves = Enumerable.Range(2, 14).Select(i => ("lightning_" + i + "_Normal", (object)"1")).ToList();
        saves.Add(("stageUnlocks", "0_Tutorial_Stage\n1_Rain_Stage\n2_Fire_Stage\n3_Ice_Stage\n4_Lightning_Stage"));
        var game = Game.AtMenu("4", saves.ToArray());
        game.Do("click UICam/Windows/WindowMenu OnPlayClick\nclick UICam/Windows/WindowLevels OnLevelClick 1\nwait 3\ntap 900 300\ntap 900 300\ntap 900 300\nwait 10");
        P(PersistantObj.Instance.levelName);
        game.Fight(AIDirector.Instance.enemiesDefeated + 100, 20);
        game.Fight(MissionManager.Instance.TotalEnemies(), 120);
        P("defeated " + AIDirector.Instance.enemiesDefeated);
        for (int i = 0; i < 90; i++) { game.Do("wait 1"); if (i % 4 == 0) P(i + " " + Engine.SceneName); if (i == 60) game.Do("tap 600 300"); }
        P(string.Join("\n", game.Log.Where(l => l.StartsWith("Error") || l.Contains("STAR") || l.Contains("GOING") || l.Contains("SWITCH"))));
        P(game.Screen);
        P(System.IO.File.ReadAllText(game.Prefs));
    }

    [Fact]
    public void Counter()
    {
        File.WriteAllText("/tmp/explore.log", "");
        var game = Game.AtMenu("1", ("rain_1_Normal", "1")).Play(2);
        P("inplay " + GameDirector.Instance.inPlay + " " + Time.time);
        for (int i = 0; i < 200; i++)
        {
            var shots = Object_FindProjectiles();
            var me = Player.Instance.transform.position;
            var near = shots.Where(s => System.Math.Abs(s.x - me.x) < 6).ToList();
            string cmd = near.Count > 0 && !Player.Instance.countered ? "swipe 640 500 640 300" : "frames 1";
            if (near.Count > 0) P($"frame {i} shots {string.Join(",", shots)} me {me} countered {Player.Instance.countered} clip {Game.Clip(Player.Instance.getGuyMan())} exec {AIDirector.Instance.isExecution}");
            game.Do(cmd);
            foreach (var r in AIDirector.Instance.enemySpawner.GetComponentsInChildren<RangeEnemy>()) if (i % 20 == 0) P($"enemy {r.transform.position} health {r.health} hp {Player.Instance.health}");
        }
        P(string.Join("\n", game.Log.Where(l => l.StartsWith("Error") || l.Contains("COUNTER"))));
    }

    static System.Collections.Generic.List<Vector3> Object_FindProjectiles() =>
        Engine.AllSceneObjects().Where(g => g.activeInHierarchy && g.GetComponent<Projectile>() != null).Select(g => g.transform.position).ToList();

    [Fact]
    public void Tutorial()
    {
        File.WriteAllText("/tmp/explore.log", "");
        var game = Game.AtMenu("0");
        game.Do("click UICam/Windows/WindowMenu OnPlayClick\nclick UICam/Windows/WindowLevels OnLevelClick 1\nwait 3\ntap 900 300\ntap 900 300\ntap 900 300\nwait 10");
        int n = 0;
        for (int step = 0; step < 400; step++)
        {
            var tm = TutorialManager.Instance;
            if (tm == null) break;
            var death = (int)typeof(TutorialManager).GetField("enemyDeath", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(tm);
            var dummies = tm.GetComponentsInChildren<TutorialObject>().Where(d => d.GetComponent<tk2dSpriteAnimator>().CurrentClip == null || d.GetComponent<tk2dSpriteAnimator>().CurrentClip.name.StartsWith("Dummy")).ToList();
            var me = Player.Instance.transform.position;
            if (step % 10 == 0) P($"step {step} death {death} me {me} ts {Time.timeScale} dummies {string.Join(",", dummies.Select(d => d.transform.position.ToString()))} locked {Player.Instance.controlsLocked()} gun {Player.Instance.gunMode}");
            string cmd = "wait 0.2";
            if (death == 2 && !tm.weaponSwitched) cmd = "two 400 300 900 300";
            else if (death == 4 && !tm.upDownTutorial && dummies.Count == 0) cmd = "swipe 640 300 900 300";
            else if (death == 4 && dummies.Count > 0 && Player.Instance.onGround) cmd = "swipe 640 300 640 500";
            else if (death == 5) cmd = "hold 900 300 1";
            else if (death == 6) cmd = Time.timeScale < 1 ? "swipe 640 500 640 300" : "wait 0.1";
            else if (dummies.Count > 0) { var dx = dummies.Select(d => d.transform.position.x - me.x).OrderBy(System.Math.Abs).First(); cmd = dx < 0 ? "tap 300 300" : "tap 1000 300"; }
            game.Do(cmd + "\nwait 0.1");
        }
        P(string.Join("\n", game.Log.Where(l => l.StartsWith("Error") || l.Contains("FAILED") || l.Contains("PASS"))));
        P(game.Screen);
    }
}

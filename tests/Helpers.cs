using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A game started through the host, with its own settings file and captured output.</summary>
public sealed class Game
{
    public readonly List<string> Log = new List<string>();
    public readonly string Prefs;
    public GameHost Host;

    public Game(string prefs = null, Action<string> seed = null)
    {
        Prefs = prefs ?? Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");
        Engine.Output = Log.Add;
        seed?.Invoke(Prefs);
        Debug.Errors.Clear();
        Host = new GameHost(Prefs);
    }

    /// <summary>Runs commands, one a line.</summary>
    public Game Do(string commands)
    {
        foreach (var line in commands.Split('\n')) Host.Run(line);
        return this;
    }

    public string Screen => Host.Screen();
    /// <summary>Exceptions and the engine's own errors (the game's Debug.LogError notes aside).</summary>
    public List<string> Errors => Debug.Errors.Where(e => new[] { "Exception", "SendMessage", "Coroutine", "clip", "Failed to call", "Navigation", "couldn't" }.Any(e.Contains)).ToList();
    public T Find<T>(string path) where T : Component => GameObject.Find(path)?.GetComponent<T>();

    /// <summary>From the menu: Play, the slot (on the given page), then taps through the story and
    /// the mission bars until play begins.</summary>
    public Game Play(int slot = 1, int page = 1)
    {
        Do("click UICam/Windows/WindowMenu OnPlayClick");
        for (int p = 1; p < page; p++) Do("click UICam/Windows/WindowLevels OnNextPageClick");
        Do("click UICam/Windows/WindowLevels OnLevelClick " + slot);
        return UntilPlay();
    }

    public Game UntilPlay()
    {
        Do("wait 2.5");
        for (int i = 0; i < 80 && !GameDirector.Instance.inPlay; i++) Do("tap 900 300\nwait 0.3");
        return this;
    }

    /// <summary>Runs a command, then frames one by one, noting each new value the probe shows.</summary>
    public System.Collections.Generic.List<string> Watch(System.Func<string> probe, string command, int frames)
    {
        var seen = new System.Collections.Generic.List<string>();
        void Note() { var v = probe(); if (seen.Count == 0 || seen[seen.Count - 1] != v) seen.Add(v); }
        Do(command); Note();
        for (int i = 0; i < frames; i++) { Host.Frames(1); Note(); }
        return seen;
    }

    public static string Clip(tk2dSpriteAnimator a) => a.Playing ? a.CurrentClip.name : "-";

    /// <summary>The swipe that dashes toward a point dx away along x.</summary>
    public static string DashToward(float dx) => dx < 0 ? "swipe 640 300 400 300" : "swipe 640 300 880 300";

    /// <summary>Fights as a player would: dashes toward the nearest enemy and taps toward it,
    /// until the director counts that many defeated enemies or the time runs out.</summary>
    public Game Fight(int defeated, float seconds = 60f, string extra = null, bool heal = false)
    {
        for (float t = 0; t < seconds && AIDirector.Instance && AIDirector.Instance.enemiesDefeated < defeated; t += 0.2f)
        {
            if (heal) Player.Instance.setHealth(100);
            var me = Player.Instance.transform.position.x;
            var enemies = AIDirector.Instance.enemySpawner.GetComponentsInChildren<Collider>().Where(c => c.tag == "Enemy").ToList();
            if (enemies.Count == 0) { Do("wait 0.2"); continue; }
            var dx = enemies.Select(e => e.transform.position.x - me).OrderBy(System.Math.Abs).First();
            if (System.Math.Abs(dx) > 3.5f) Do(DashToward(dx));
            else if (extra != null && t % 2 < 0.2f) Do(extra);
            else Do(dx < 0 ? "tap 300 300" : "tap 1000 300");
            Do("wait 0.1");
        }
        return this;
    }

    /// <summary>Writes settings before the game starts, as an earlier run would have.</summary>
    public static Action<string> Saved(params (string key, object value)[] values) => path =>
    {
        PlayerPrefs.Path = path; PlayerPrefs.Reload();
        foreach (var (k, v) in values)
            if (v is int i) PlayerPrefs.SetInt(k, i); else if (v is float f) PlayerPrefs.SetFloat(k, f); else PlayerPrefs.SetString(k, v.ToString());
    };

    /// <summary>From a fresh start to the chosen stage's menu.</summary>
    public static Game AtMenu(string stage = "0", params (string key, object value)[] values)
    {
        var list = values.ToList();
        list.Add(("StageProgress", stage));
        return new Game(seed: Saved(list.ToArray())).Do("wait 16");
    }
}

// The example host: starts the game at its first scene (Startup) and reads commands, one a line,
// from standard input until "quit" or the end of input. See README.md for the commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public class GameHost
{
    /// <summary>
    /// Frames per simulated second. Every duration in seconds becomes a frame count through it: 0.5
    /// s gives 15 frames and 2 s gives 60.
    /// </summary>
    public const int Fps = 30;

    /// <summary>Builds the world and loads Startup; settings are kept in prefsPath.</summary>
    public GameHost(string prefsPath)
    {
        Engine.Reset();
        ChartboostSDK.Chartboost.ClearHandlers();
        GoogleGamesManager.ClearHandlers();
        GoogleGamesBinding.Reset();
        // Path is set before Reload so that Reload reads from prefsPath.
        PlayerPrefs.Path = prefsPath;
        PlayerPrefs.Reload();
        ChartboostSDK.DeviceListService.Start();
        // Register is what calls Engine.RegisterScene for "Startup" and every other scene, so it
        // has to run before LoadFirstScene.
        Scenes.Register();
        Engine.LoadFirstScene();
    }

    /// <summary>
    /// Steps up to n frames and gives each one the same touches. It stops early once the engine
    /// asks to quit. Touches are cleared afterwards so that the next step starts with none. An n of
    /// zero or less steps nothing but still clears the touches.
    /// </summary>
    public void Frames(int n, params Touch[] touches)
    {
        for (int i = 0; i < n && !Engine.QuitRequested; i++) { Engine.SetTouches(touches); Engine.Step(); }
        Engine.SetTouches();
    }

    /// <summary>
    /// Math.Round picks the frame count: 0.1 s gives 3 frames, 0.02 s gives round(0.6) = 1, and
    /// 0.01 s gives round(0.3) = 0, which steps no frame.
    /// </summary>
    public void Wait(float seconds) => Frames((int)Math.Round(seconds * Fps));

    /// <summary>
    /// The id keeps a finger's identity from one frame to the next, so a Began and its Ended must
    /// share an id.
    /// </summary>
    static Touch T(int id, float x, float y, TouchPhase p) => new Touch(id, new Vector2(x, y), p);

    /// <summary>Runs one command line; returns false once the game should end.</summary>
    public bool Run(string line)
    {
        // Empty entries are dropped, so "tap  10   20" gives three tokens. Blank lines and lines
        // that start with "#" are ignored, and the host keeps running.
        var a = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (a.Length == 0 || a[0].StartsWith("#")) return true;
        // Parses token i with the invariant culture, so "1.5" reads the same in every locale. A
        // missing token or a non-number throws, and nothing here catches it.
        float F(int i) => float.Parse(a[i], CultureInfo.InvariantCulture);
        switch (a[0])
        {
            case "quit": return false;
            case "wait": Wait(F(1)); break;
            // The count is parsed as a float and then truncated, so "frames 2.9" steps 2 frames.
            case "frames": Frames((int)F(1)); break;
            case "tap": Frames(1, T(0, F(1), F(2), TouchPhase.Began)); Frames(1, T(0, F(1), F(2), TouchPhase.Ended)); break;
            case "hold":
                Frames(1, T(0, F(1), F(2), TouchPhase.Began));
                // "hold 5 5 1" takes 1 Began frame, then max(1, round(1 × 30)) = 30 Stationary
                // frames, then 1 Ended frame: 32 in all.
                Frames(Math.Max(1, (int)Math.Round(F(3) * Fps)), T(0, F(1), F(2), TouchPhase.Stationary));
                Frames(1, T(0, F(1), F(2), TouchPhase.Ended));
                break;
            case "swipe":
                Frames(1, T(0, F(1), F(2), TouchPhase.Began));
                // The midpoint gives the swipe one in-between Moved frame. From (0, 0) to (100,
                // 50) it passes (50, 25), and the whole swipe takes four frames.
                Frames(1, T(0, (F(1) + F(3)) / 2, (F(2) + F(4)) / 2, TouchPhase.Moved));
                Frames(1, T(0, F(3), F(4), TouchPhase.Moved));
                Frames(1, T(0, F(3), F(4), TouchPhase.Ended));
                break;
            case "two":
                // Fingers 0 and 1 begin together, stay still for 5 frames and end together, which
                // is 7 frames in all.
                Frames(1, T(0, F(1), F(2), TouchPhase.Began), T(1, F(3), F(4), TouchPhase.Began));
                Frames(5, T(0, F(1), F(2), TouchPhase.Stationary), T(1, F(3), F(4), TouchPhase.Stationary));
                Frames(1, T(0, F(1), F(2), TouchPhase.Ended), T(1, F(3), F(4), TouchPhase.Ended));
                break;
            case "key":
                // The key name is matched case-insensitively, and an unknown name throws. The key
                // is held for round(seconds × Fps) frames, at least 1, and for 1 frame when no
                // duration is given. It is then released and one more frame is stepped so that the
                // release is seen.
                var key = Enum.Parse<KeyCode>(a[1], true);
                Engine.SetKeys(new[] { key });
                Frames(Math.Max(1, a.Length > 2 ? (int)Math.Round(F(2) * Fps) : 1));
                Engine.SetKeys(new KeyCode[0]);
                Frames(1);
                break;
            case "click":
                var target = GameObject.Find(a[1]);
                if (target == null) { Engine.Output("No active object at " + a[1]); break; }
                // A fourth token that parses as an int is sent as an int, and any other fourth
                // token is sent as a string. Tokens after the fourth are ignored.
                if (a.Length > 3) target.SendMessage(a[2], int.TryParse(a[3], out var n) ? n : (object)a[3]); else target.SendMessage(a[2]);
                Frames(1);
                break;
            case "pause": Engine.Broadcast("OnApplicationPause"); Frames(1); break;
            case "screen": Engine.Output(Screen()); break;
            default: Engine.Output("Unknown command: " + a[0]); break;
        }
        // This is also false when a command led the engine to request quit, so Main stops reading.
        return !Engine.QuitRequested;
    }

    static string Path(GameObject g)
    {
        var names = new List<string>();
        // Inserting each name at the front turns the walk up the parents into a root-first path.
        // For example, Score under ScoreBar under GameplayUI under UICam gives
        // "UICam/GameplayUI/ScoreBar/Score".
        for (var t = g.transform; t != null; t = t.parent) names.Insert(0, t.name);
        return string.Join("/", names);
    }

    /// <summary>What a player would see: scene, window, texts, bars, toggles, sprites and sound.</summary>
    public string Screen()
    {
        // Shows "-" when there is no navigation manager or it has no current window.
        var o = new List<string> { "Scene: " + Engine.SceneName, "Window: " + (tk2dUIExtNavigationManager.Instance?.Current?.name ?? "-") };
        // Only objects that are active in the hierarchy are listed. The same list is reused for
        // the music line.
        var objects = Engine.AllSceneObjects().Where(g => g.activeInHierarchy).ToList();
        // cam is null when there is no Player or its camera is missing. Animated sprites then
        // report NaN screen coordinates.
        var cam = Player.Instance ? Player.Instance.my2DCamera?.myCamera : null;
        foreach (var g in objects)
        {
            // Line breaks become " / " so that each entry stays on one output line.
            foreach (var t in g.GetComponents<tk2dTextMesh>()) if (t.shownText != "") o.Add("Text " + Path(g) + ": " + t.shownText.Replace("\n", " / "));
            foreach (var t in g.GetComponents<GUIText>()) if (t.text != "") o.Add("Text " + Path(g) + ": " + t.text);
            foreach (var b in g.GetComponents<tk2dUIProgressBar>()) o.Add("Bar " + Path(g) + ": " + b.Value.ToString("0.00", CultureInfo.InvariantCulture));
            foreach (var b in g.GetComponents<tk2dUIToggleButton>()) o.Add("Toggle " + Path(g) + ": " + (b.IsOn ? "on" : "off"));
            // Shows the state's name when Index is inside states, and the raw index otherwise.
            foreach (var b in g.GetComponents<tk2dUIMultiStateToggleButton>()) o.Add("Toggle " + Path(g) + ": " + (b.Index < b.states.Count ? b.states[b.Index] : b.Index.ToString()));
            // Sprites on objects with an animator are skipped here, because the animator loop
            // below reports them with position and clip. A rotation is appended only when it is
            // not zero.
            foreach (var s in g.GetComponents<tk2dBaseSprite>())
                if (s.spriteName != "" && g.GetComponent<tk2dSpriteAnimator>() == null)
                    o.Add("Sprite " + Path(g) + ": " + s.spriteName + (g.transform.eulerAngles == Vector3.zero ? "" : " turned " + g.transform.eulerAngles));
            foreach (var an in g.GetComponents<tk2dSpriteAnimator>())
            {
                var p = g.transform.position;
                // Objects whose root is UICam are not projected through the gameplay camera, so
                // they print NaN for their screen coordinates.
                var where = cam && g.transform.root.name != "UICam" ? cam.WorldToScreenPoint(p) : new Vector3(float.NaN, float.NaN);
                o.Add(string.Format(CultureInfo.InvariantCulture, "Sprite {0} at ({1:0.0}, {2:0.0}) screen ({3:0}, {4:0}): {5}{6}", Path(g), p.x, p.y, where.x, where.y,
                    an.CurrentClip?.name ?? "-", an.Playing ? "" : " (stopped)"));
            }
        }
        var music = objects.SelectMany(g => g.GetComponents<AudioSource>()).Where(s => s.isPlaying && s.clip).Select(s => s.clip.name + " at " + s.volume.ToString("0.0", CultureInfo.InvariantCulture));
        o.Add("Music: " + string.Join(", ", music));
        // Keeps only entries of AudioSource.played that start with "sound". It drops their first
        // six characters and shows the last eight.
        o.Add("Sounds: " + string.Join(", ", AudioSource.played.Where(p => p.StartsWith("sound")).Select(p => p.Substring(6)).TakeLast(8)));
        return string.Join("\n", o);
    }

    public static void Main(string[] args)
    {
        string prefs = "playerprefs.txt";
        // The last "--prefs" with a value after it wins. A trailing "--prefs" with no value is
        // ignored.
        for (int i = 0; i + 1 < args.Length; i++) if (args[i] == "--prefs") prefs = args[i + 1];
        var host = new GameHost(prefs);
        string line;
        // Reading ends at the end of input, on "quit", or once the engine requests quit.
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
            if (!host.Run(line)) break;
    }
}

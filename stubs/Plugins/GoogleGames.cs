// Stand-in for the game-services binding: sign-in succeeds on a later frame, as a service answers
// later; sign-out works, and while signed in scores (the best per board) and unlocked achievements
// are kept in memory; the show calls print.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class GoogleGamesManager
{
    public static event Action OnSignInSucceeded;
    public static event Action OnSignedOut;
    public static event Action OnSignInFailed;

    internal static void Raise(Action e)
    {
        if (e == null) return;
        foreach (Action handler in e.GetInvocationList())
            try { handler(); } catch (Exception ex) { Debug.LogException(ex); }
    }
    internal static void SignedIn() => Raise(OnSignInSucceeded);
    internal static void SignedOut() => Raise(OnSignedOut);

    /// <summary>Host side: drops the handlers of an earlier run in the same process.</summary>
    public static void ClearHandlers() { OnSignInSucceeded = null; OnSignedOut = null; OnSignInFailed = null; }
}

public static class GoogleGamesBinding
{
    static bool signedIn;
    public static readonly Dictionary<string, long> Scores = new Dictionary<string, long>();
    public static readonly List<string> Achievements = new List<string>();

    public static bool GetIsSignedIn() => signedIn;
    public static void DoSignIn()
    {
        var answer = new GameObject("GoogleGamesAnswer");
        UnityEngine.Object.DontDestroyOnLoad(answer);
        answer.AddComponent<SignInAnswer>().asked = Time.frameCount;
    }
    public static void DoSignOut() { signedIn = false; GoogleGamesManager.SignedOut(); }

    public static void DoSubmitScore(string leaderboardId, long score)
    {
        if (signedIn && (!Scores.TryGetValue(leaderboardId, out var best) || score > best)) Scores[leaderboardId] = score;
    }

    public static void DoUnlockAchievement(string achievementId)
    {
        if (signedIn && !Achievements.Contains(achievementId)) Achievements.Add(achievementId);
    }

    public static void DoShowSingleLeaderboard(string leaderboardId) =>
        Engine.Output("Leaderboard " + leaderboardId + ": " + (Scores.TryGetValue(leaderboardId, out var s) ? s.ToString() : "no score"));

    public static void DoShowAllAchievements() =>
        Engine.Output("Achievements unlocked: " + (Achievements.Count == 0 ? "none" : string.Join(", ", Achievements)));

    /// <summary>The service's answer to a sign-in, given on a frame after the one that asked.</summary>
    class SignInAnswer : MonoBehaviour
    {
        public int asked;
        void Update()
        {
            if (Time.frameCount <= asked) return;
            Destroy(gameObject);
            signedIn = true;
            GoogleGamesManager.SignedIn();
        }
    }

    /// <summary>Host side: a new player, signed out, with nothing kept.</summary>
    public static void Reset() { signedIn = false; Scores.Clear(); Achievements.Clear(); }
}

/*
 * Tracks achievement progress and unlocks achievements through GoogleGamesBinding. An incremental
 * achievement unlocks once a reported count reaches the threshold stored for its ID, but not while
 * a TutorialManager exists. Defeated bosses are kept as two ID lists, one for hard and one for
 * crazy difficulty. The lists are loaded from SavedData in Start and saved back after each defeat,
 * and four distinct bosses in a list unlock that list's achievement.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class SimpleAchievement : MonoBehaviour {
    public static SimpleAchievement Instance { get; private set; }

    public int target;
    public int current;
    public string achievementID;
	/// <summary>
	/// Thresholds per achievement ID. updateAchievement indexes this dictionary directly, so an ID
	/// that is not listed here throws KeyNotFoundException.
	/// </summary>
	public Dictionary<string, float> incrementalAchievements = new Dictionary<string, float>{
        { "ACHIEVEMENT_ID_01", 10}, { "ACHIEVEMENT_ID_02", 50}, { "ACHIEVEMENT_ID_03", 100}, { "ACHIEVEMENT_ID_04", 200},
        { "ACHIEVEMENT_ID_05", 5}, { "ACHIEVEMENT_ID_06", 10}, { "ACHIEVEMENT_ID_07", 10}, { "ACHIEVEMENT_ID_08", 10},
        { "ACHIEVEMENT_ID_09", 10},
    };
    public List<string> crazyBosses = new List<string>();
    public List<string> hardBosses = new List<string>();

    void Awake() {
        Instance = this;
    }

    void Start() {
        loadBossesDefeated();
    }

    void Update() {
    }

    public void updateAchievement(string newID, int progress) {
        // Example: ACHIEVEMENT_ID_05 unlocks with progress 5 and does nothing with progress 4. The
        // unlock call is sent again on every later report at or above the threshold.
        if (progress >= incrementalAchievements[newID] && !TutorialManager.Instance) {
            GoogleGamesBinding.DoUnlockAchievement(newID);
        }
    }

    public void resetAchievementProgress(string newID) {
    }

    public void addHardBossDefeated(string bossID) {
        //Check if bossID has already been defeated
        if (!hardBosses.Contains(bossID)) {
            hardBosses.Add(bossID);
        }

        // Counts distinct bosses, since duplicates are not added. Once four are reached, the
        // unlock is sent again on every defeat.
        if (hardBosses.Count >= 4) {
            GoogleGamesBinding.DoUnlockAchievement("ACHIEVEMENT_ID_10");
        }

        // Saved on every call, even when the boss was already in the list.
        SavedData.Instance.saveDefeatedBosses(hardBosses, "HardBosses");
        Debug.Log("Hard Save!" + hardBosses.Count);
    }

    public void addCrazyBossDefeated(string bossID) {
        //Check if bossID has already been defeated
        if (!crazyBosses.Contains(bossID)) {
            crazyBosses.Add(bossID);
        }

        if (crazyBosses.Count >= 4) {
            GoogleGamesBinding.DoUnlockAchievement("ACHIEVEMENT_ID_11");
        }

        SavedData.Instance.saveDefeatedBosses(crazyBosses, "CrazyBosses");
    }

    public void loadBossesDefeated() {
        // Replaces both lists outright, so any entries added before this runs are lost.
        hardBosses = SavedData.Instance.loadDefeatedBosses("HardBosses");
        crazyBosses = SavedData.Instance.loadDefeatedBosses("CrazyBosses");
        Debug.Log("Hard Bosses" + hardBosses.Count);
    }
}

/*
 * Stores settings and progress in PlayerPrefs through a singleton set in Awake. Each value has a
 * fixed key or one the caller supplies. Flags are written as bool.ToString text and returned as
 * raw strings with a default for keys never saved. Difficulty-dependent values read GameDirector's
 * current difficulty at call time.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds one level's stars and score for saveLevel and loadLevel.
/// </summary>
public class LevelSaveObject{
	public string levelName;
	public int stars;
	public int score;
	
	public LevelSaveObject(string name, int numStars, int newScore){
		levelName = name;
		stars = numStars;
		score = newScore;
	}
}

public class SavedData : MonoBehaviour 
{
	// Use this for initialization
	
	void Start () 
	{
	}
		
	public static SavedData Instance
    {
        get;
        private set;
    }
	
	void Awake()
	{
		// Each Awake overwrites the static reference, so the most recent instance wins.
		Instance = this;
	}
	
	public void saveStage(string stageNumber)
	{
		PlayerPrefs.SetString("StageProgress",stageNumber);
	}
	
	public string loadStage()
	{
		// Returns "0" when no progress was ever saved.
		return PlayerPrefs.GetString("StageProgress","0");
	}
	
	public void saveSound(bool soundEnabled)
	{
		PlayerPrefs.SetString("Sound", soundEnabled.ToString());
	}
	
	public string loadSound()
	{
		return PlayerPrefs.GetString("Sound", "true");
	}
	
	public void saveMusic(bool musicEnabled)
	{
		PlayerPrefs.SetString("Music", musicEnabled.ToString());
	}
	
	public string loadMusic()
	{
		return PlayerPrefs.GetString("Music", "true");
	}
	
	public void saveRejection(bool rejectSignin)
	{
		PlayerPrefs.SetString("SignIn", rejectSignin.ToString());
	}
	
	public string loadSignInRejection()
	{
		return PlayerPrefs.GetString("SignIn", "false");
	}
	
	public void saveDifficulty()
	{
		// Only the three listed difficulties are written; any other value leaves the stored text
		// unchanged.
		if(GameDirector.Instance.currentDifficulty == DifficultyLevel.NORMAL)
		{
			Debug.Log("SAVENORMAL");
			PlayerPrefs.SetString("Difficulty", "Normal");
		}
		else if(GameDirector.Instance.currentDifficulty == DifficultyLevel.HARD)
		{
			Debug.Log("SAVEHARD");
			PlayerPrefs.SetString("Difficulty", "Hard");
		}
		else if(GameDirector.Instance.currentDifficulty == DifficultyLevel.CRAZY)
		{
			Debug.Log("SAVECRAZY");	
			PlayerPrefs.SetString("Difficulty", "Crazy");
		}
	}
	
	public void loadDifficulty()
	{
		// A missing key reads as "Normal"; unrecognised text leaves the current difficulty
		// untouched.
		string currentDiff = PlayerPrefs.GetString("Difficulty", "Normal");
		if(currentDiff == "Normal")
		{
			GameDirector.Instance.currentDifficulty = DifficultyLevel.NORMAL;
		}	
		else if(currentDiff == "Hard")
		{
			GameDirector.Instance.currentDifficulty = DifficultyLevel.HARD;	
		}
		else if(currentDiff == "Crazy")
		{
			GameDirector.Instance.currentDifficulty = DifficultyLevel.CRAZY;	
		}
	}
	
	public void saveStagesDefeated(int number)
	{
		// Only HARD and CRAZY have counts; on NORMAL nothing is saved and the load returns 0.
		if(GameDirector.Instance.currentDifficulty == DifficultyLevel.HARD)
			PlayerPrefs.SetInt("HardStagesDefeated", number);
		else if(GameDirector.Instance.currentDifficulty == DifficultyLevel.CRAZY)
			PlayerPrefs.SetInt("CrazyStagesDefeated", number);
	}
	
	public int loadStagesDefeated()
	{
		if(GameDirector.Instance.currentDifficulty == DifficultyLevel.HARD)
			return PlayerPrefs.GetInt("HardStagesDefeated", 0);
		else if(GameDirector.Instance.currentDifficulty == DifficultyLevel.CRAZY)
			return PlayerPrefs.GetInt("CrazyStagesDefeated", 0);
		return 0;
	}
	
	public void saveHiScore(string stageName, float hiScore)
	{
		// The stage name itself is the key; ScoreManager passes the stage name plus a difficulty
		// suffix. An unsaved key loads as 0.
		PlayerPrefs.SetFloat(stageName, hiScore);
	}
	
	public float loadHiScore(string stageName)
	{
		return PlayerPrefs.GetFloat(stageName);
	}
	
	public List<string> loadUnlockedStages()
	{
		// Copies the stored array into a new list, so callers may change it freely.
		string[] unlocks = PlayerPrefsX.GetStringArray("stageUnlocks");	
		
		List<string> list = new List<string>();
		for (int i=0;i<unlocks.Length;i++)
        {
            list.Add(unlocks[i]);
        }
        return list;		
	}
	
	public void saveUnlockedStages(List<string> unlocks)
	{
		PlayerPrefsX.SetStringArray("stageUnlocks", unlocks.ToArray());
	}
	
	public void saveDefeatedBosses(List<string> bosses, string id)
	{
		// The caller's id is the key, so each id keeps its own boss list.
		PlayerPrefsX.SetStringArray(id, bosses.ToArray());
	}
	
	public List<string> loadDefeatedBosses(string id)
	{
		string[] bosses = PlayerPrefsX.GetStringArray(id);	
		
		List<string> list = new List<string>();
		for (int i=0;i<bosses.Length;i++)
        {
            list.Add(bosses[i]);
        }
        return list;		
	}
	
	public void saveLevel(LevelSaveObject obj){
		// For a level "A", stars go under "A" as text and the score under "AScore" as an int.
		PlayerPrefs.SetString(obj.levelName, obj.stars.ToString());
		PlayerPrefs.SetInt(obj.levelName+"Score", obj.score);
	}
	
	public LevelSaveObject loadLevel(string levelName){
		// A missing or empty star entry means the level was never saved and yields null.
		// Non-numeric text makes int.Parse throw.
		if(string.IsNullOrEmpty(PlayerPrefs.GetString(levelName)))
			return null;
		
		return new LevelSaveObject(levelName, int.Parse(PlayerPrefs.GetString(levelName)), PlayerPrefs.GetInt(levelName+"Score"));
	}
	
	public void SaveTotalStars(int totalStars){
		PlayerPrefs.SetInt("totalStars", totalStars);
	}
	
	public int GetTotalStars(){
		// These integer reads return 0 when nothing was saved.
		return PlayerPrefs.GetInt("totalStars");
	}
	
	public void SaveUsedSkillPoints(int skillpoints){
		PlayerPrefs.SetInt("skillpoints", skillpoints);
	}
	
	public int GetUsedSkillPoints(){
		return PlayerPrefs.GetInt("skillpoints");
	}
	
	public void UpgradeStat(string upgradeName, int value){
		// The upgrade name is used directly as the key.
		PlayerPrefs.SetInt(upgradeName, value);
	}
	
	public int GetUpgradeStat(string upgradeName){
		return PlayerPrefs.GetInt(upgradeName);
	}
}

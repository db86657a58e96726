/*
 * Keeps the running score, combo count and score multiplier as a singleton. Damage calls addNormal
 * or addHeavy, which add points scaled by the multiplier and then call addCombo. addCombo raises
 * the multiplier at combo milestones and refreshes the texts and combo bar; cancelBonus resets
 * both. At stage end, calculateFinalScores adds bonuses and picks the stars. displayFinalScores
 * then reveals them and moves on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ScoreManager : MonoBehaviour {
	public static ScoreManager Instance
    {
        get;
        private set;
    }
	void Awake()
	{
		Instance = this;
	}
	
	public int score = 0;
	public int comboMeter;
	public int maxCombo;
	public float scoreMultiplier;
	public int normalScore;
	public int heavyScore;
	
	public tk2dTextMesh totalScoreText;
	public tk2dTextMesh comboMeterText;
	public tk2dTextMesh multiplierText;
	public GameObject offense;
	public GameObject defense;
	public GameObject timeObj;
	public tk2dTextMesh offenseText;
	public tk2dTextMesh defenseText;
	public tk2dTextMesh timeText;
	
	/// <summary>
	/// Picks the saved hi-score key for the current difficulty.
	/// </summary>
	string stageNameSuffix = "";
	public int numStars;

	void Start () 
	{
		if(GameDirector.Instance.currentDifficulty == DifficultyLevel.NORMAL)
		{
			stageNameSuffix = "_Normal";
		}
		if(GameDirector.Instance.currentDifficulty == DifficultyLevel.HARD)
		{
			stageNameSuffix = "_Hard";
		}
		if(GameDirector.Instance.currentDifficulty == DifficultyLevel.CRAZY)
		{
			stageNameSuffix = "_Crazy";
		}		
		
		if(!TutorialManager.Instance)
		{
			string stageSelected = GameDirector.Instance.stageName+stageNameSuffix;
			// Outside the tutorial, the stage's saved hi score is shown until the first update
			// replaces it.
			totalScoreText.text = SavedData.Instance.loadHiScore(stageSelected).ToString();	
			totalScoreText.Commit();
		}
		maxCombo = 0;
	}
	
	public void resetScores()
	{
		totalScoreText.text = 0+string.Empty;
		totalScoreText.Commit();
	}
		
	public void addNormal(string dmgType="MELEE")
	{	
		if(dmgType.Contains("MELEE"))
		{
			score += (int) (normalScore * scoreMultiplier);
		}
		else
		{
			// Non-melee hits divide before scaling, in integers. Example: normalScore 25 gives 2,
			// and at a 1.5 multiplier 3 points. Each such hit also adds 0.03 to the multiplier.
			score += (int) ((normalScore/10) * scoreMultiplier);	
			addMultiplier(0.03f);
		}
		addCombo();
	}
	
	public void addMultiplier(float newMulti)
	{
		scoreMultiplier += newMulti;
		// Restarting the coroutine restarts its 3 s display timer.
		StopCoroutine("flashMultiplier");
		StartCoroutine("flashMultiplier");
	}
	
	public void addHeavy()
	{
		score += (int) (heavyScore * scoreMultiplier);
		addCombo();
	}
	
	public void cancelBonus()
	{		
		SoundManager.Instance.playSFX("comboLost");
		scoreMultiplier = 1f;
		// Losing a combo of 50 or more also plays an extra sound and pauses for 0.1 s of scaled
		// time, about 1 real second.
		if(comboMeter >= 50)
		{
			SoundManager.Instance.StartCoroutine("lostHiComboSFX");
			StartCoroutine("hitPause");
		}
		comboMeter = 0;
		MissionManager.Instance.UpdateCombo(comboMeter);
		GameplayUI.Instance.DepleteComboBar();
		
		updateText();
	}
	
	public void addCombo()
	{
		comboMeter++;
		MissionManager.Instance.UpdateCombo(comboMeter);
		GameplayUI.Instance.UpdateComboBar();
		// Starting from 1: 30 hits give 1.3, 50 give 1.5, 100 give 1.7 and 150 give 2.1. At 150
		// the switch and the check below both add. Each later hit then adds 0.1.
		switch(comboMeter)
		{
			case 30:
				addMultiplier(0.3f);
				break;
			case 50:
				addMultiplier(0.2f);
				break;
			case 100:
				addMultiplier(0.2f);
				break;
			case 150:
				SoundManager.Instance.StartCoroutine("startHiComboSFX");
				SoundManager.Instance.playSFX("Cheer");	
				addMultiplier(0.3f);
				break;
		}
		if(comboMeter >= 150)
			addMultiplier(0.1f);
			
		updateText();
		if(comboMeter > maxCombo)
			maxCombo = comboMeter;
			
		if(SimpleAchievement.Instance)
		{
			SimpleAchievement.Instance.updateAchievement("ACHIEVEMENT_ID_01", comboMeter);
			SimpleAchievement.Instance.updateAchievement("ACHIEVEMENT_ID_02", comboMeter);
			SimpleAchievement.Instance.updateAchievement("ACHIEVEMENT_ID_03", comboMeter);
			SimpleAchievement.Instance.updateAchievement("ACHIEVEMENT_ID_04", comboMeter);
		}
	}
	
	IEnumerator flashMultiplier()
	{
		multiplierText.gameObject.SetActive(true);
		multiplierText.text = "X"+scoreMultiplier.ToString("0.0");
		multiplierText.Commit();
		yield return new WaitForSeconds(3f);
		multiplierText.gameObject.SetActive(false);
	}
	
	public void updateText()
	{
		comboMeterText.text = comboMeter.ToString();
		totalScoreText.text = score.ToString();
		comboMeterText.Commit();
		totalScoreText.Commit();
		GameplayUI.Instance.UpdateScoreBar(score);
	}
	
	public void calculateFinalScores()
	{	
		// The tutorial gets a fixed 1000. Otherwise 50 per hit of the best combo, capped at 5000
		// from a combo of 100. Defense is the player's health percentage times 10, truncated.
		int offenseBonus = (TutorialManager.Instance) ? 1000 : Mathf.Clamp(maxCombo * 50, 0, 5000);
		int defenseBonus = (int) (Player.Instance.HealthPercentage() * 10);
		
		score+= offenseBonus;
		score+= defenseBonus;
		
		StarData stageData = MissionManager.Instance.GetStarData();
		
		 // Uses the same at-or-above comparisons as ScoreBar.
		 if (score >= stageData.star3)
		{
			numStars = 3;
			Debug.LogWarning("3 STARS!");
		}
		else if (score >= stageData.star2)
		{
			numStars = 2;
			Debug.LogWarning("2 STARS!");
		}
		else if (score >= stageData.star1)
		{
			numStars = 1;
			Debug.LogWarning("1 STAR!");
		}
		else
		{
			numStars = 0;
			Debug.LogWarning("0 STARS!");
		}
		
		// Packs offense, defense, a zero time value and the star count for the named coroutine,
		// which takes this one argument.
		List<float> list = new List<float>();
		list.Add(offenseBonus);
		list.Add(defenseBonus);
		list.Add(0f);
		list.Add(numStars);
		StartCoroutine("displayFinalScores", list);
	}
	
	public IEnumerator displayFinalScores(List<float> list)
	{
		// The reveal takes 10 s of scaled time in all before navigating.
		yield return new WaitForSeconds(3f);
		offense.SetActive(true);
		offenseText.text = list[0].ToString();
		offenseText.Commit();
		yield return new WaitForSeconds(1f);
		defense.SetActive(true);
		defenseText.text = list[1].ToString();
		defenseText.Commit();
		yield return new WaitForSeconds(1f);
		timeObj.SetActive(true);
		timeText.text = list[2].ToString();
		timeText.Commit();
		yield return new WaitForSeconds(3f);
		
		GameplayUI.Instance.UpdateScoreBar(score);
		yield return new WaitForSeconds(2f);
		
		if(!AIDirector.Instance.triggerCutscene)
		{
			StartCoroutine(GameDirector.Instance.FadeToBlack(0.1f));
			tk2dUIExtNavigationManager.Instance.Navigate("WindowCompleted", 
			  	  new Dictionary<string,object>(){
						{"score", score},	
						{"numStars", list[3]}
							},
							tk2dUIExtNavigationManager.SlideDirection.Left,
							tk2dUIExtNavigationManager.SlideDirection.Right);
		}
		else
		{
			// A next stage containing "5" ends the chapter with the "6_End" outro at a slower
			// rate.
			if(GameDirector.Instance.nextStageName.Contains("5"))
			{
				StartCoroutine(GameDirector.Instance.chapterOutro("6_End", 0.005f));
			}
			else
				StartCoroutine(GameDirector.Instance.chapterOutro(GameDirector.Instance.nextStageName, 0.01f));
        }
	}
	
	public float CalculateCumulativeScores(string suffix){
		// Uses the text before the first underscore as the stage. Example: "3_2" gives "3". It
		// then sums the saved scores of that stage's levels with the suffix. Unsaved levels add
		// nothing.
		string curLevel = PersistantObj.Instance.levelName.Split('_')[0];
		int totalScores = 0;
		
		foreach(string levelName in GameDataManager.Instance.GetLevelsForStage(curLevel)){
			LevelSaveObject testLevel = SavedData.Instance.loadLevel(levelName+suffix);
			if(testLevel != null)
				totalScores += testLevel.score;
		}
		return totalScores;
	}
	
	IEnumerator hitPause()
    {
        Time.timeScale = 0.1f;
        yield return new WaitForSeconds(0.1f);
        Time.timeScale = 1f;
    }
}

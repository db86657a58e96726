/*
 * Tracks enemy kills and waves during a level, and once the mission's enemy total is reached it
 * runs the end-of-level sequence. UpdateEnemyWave is called for each kill and either asks the
 * spawner for the next wave or calls BossEnemyKilled. BossEnemyKilled scores the level, keeps the
 * best record and star total, unlocks the next stage, plays effects and music, clears enemies,
 * then reports leaderboard and achievement progress. Save keys are level or stage names joined
 * with a difficulty suffix. A SurvivalDirector instance blocks both wave spawning and level end
 * here.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// director for Game AI (when enemies spawn, what do they do etc.)


public class AIDirector : MonoBehaviour
{
    /// <summary>
    /// Starts at 1 in Start and is bumped on a kill only when currentEnemyCount is zero or less; it
    /// is then passed to the spawner.
    /// </summary>
    public int enemyWave;
    public int enemiesDefeated;
    public EnemySpawner enemySpawner;
    public bool isExecution;

    /// <summary>
    /// Not changed here, so whatever spawns and kills enemies must keep it current before calling
    /// UpdateEnemyWave.
    /// </summary>
    public int currentEnemyCount;
    /// <summary>
    /// Index of the last unlocked stage, loaded in Start, then incremented and saved when a new
    /// stage unlocks.
    /// </summary>
    private int stageNo;
    /// <summary>
    /// Added to level and stage names to form save, hi-score, leaderboard and achievement keys for
    /// each difficulty; it stays null if the difficulty is none of the three listed.
    /// </summary>
    private string stageNameSuffix;
    private int airEnemiesKilled;

    // fireworks
    public GameObject fireworks;
    public bool triggerCutscene;
    private bool hasntFinishedGame;

    public float groundY = 32;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so if two exist the last to wake wins.
    /// </summary>
    public static AIDirector Instance {get; private set;}

    void Awake () {
        Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        enemyWave = 1;
        airEnemiesKilled = 0;

        // An empty or null saved value means stage 0, and int.Parse throws on any non-numeric
        // string.
        stageNo = !string.IsNullOrEmpty(SavedData.Instance.loadStage()) ? int.Parse(SavedData.Instance.loadStage()) : 0;

        if(GameDirector.Instance.currentDifficulty == DifficultyLevel.NORMAL)
            stageNameSuffix = "_Normal";
        if(GameDirector.Instance.currentDifficulty == DifficultyLevel.HARD)
            stageNameSuffix = "_Hard";
        if(GameDirector.Instance.currentDifficulty == DifficultyLevel.CRAZY)
            stageNameSuffix = "_Crazy";
    }

    public void updateAirEnemiesKilled()
    {
        // Per-level count reset in Start; the running total, not a step, is passed each time.
        airEnemiesKilled++;

        SimpleAchievement.Instance.updateAchievement("ACHIEVEMENT_ID_05", airEnemiesKilled);
    }

    public void UpdateEnemyWave()
    {
        // Read before the kill is counted, so a new wave uses the type the mission reports now.
        int enemyType = MissionManager.Instance.CurrentEnemyType();

        enemiesDefeated++;

        // Example: the last enemy of wave 2 dies, leaving the count at 0, so enemyWave becomes 3
        // and, unless the level ends, the spawner gets {type, 3}.
        if (currentEnemyCount <= 0)
            enemyWave++;

        // The end check comes first, so the final kill ends the level even when the wave is also
        // cleared.
        if (enemiesDefeated >= MissionManager.Instance.TotalEnemies() && !SurvivalDirector.Instance)
        {
            Debug.Log("GAME END");

            // Started by name, so the coroutine must keep the name hitPause.
            StartCoroutine("hitPause");

            GameDirector.Instance.inPlay = false;

            BossEnemyKilled();

        }
        else if (currentEnemyCount <= 0 && !SurvivalDirector.Instance)
        {
            StartCoroutine("hitPause");

            // The spawner coroutine takes one List: index 0 is the enemy type, index 1 the wave
            // number.
            enemySpawner.StartCoroutine("spawnEnemy", new List<int>() { enemyType, enemyWave });
        }
    }

    private IEnumerator StageCompleteFX()
    {
        // Loops until its coroutines stop, spawning one firework per second within 6 units left or
        // right of the player and 3 to 8 units above.
        while(true)
        {
            GameObject fx = CFX_SpawnSystem.GetNextObject(fireworks, true);

            float randX = Random.Range( (Player.Instance.transform.position.x - 6),  (Player.Instance.transform.position.x + 6));
            float randY = Random.Range( (Player.Instance.transform.position.y + 3),  (Player.Instance.transform.position.y + 8));
            fx.transform.position = new Vector3(randX,randY, 0);

            SoundManager.Instance.playSFX("fireworks");

            yield return new WaitForSeconds(1f);
        }
    }

    private IEnumerator EndLevelMusic(string pass)
    {
        // Waits for the fade to finish before the jingle and the End track start.
        yield return StartCoroutine (SoundManager.Instance.fadeOutMusic (0.01f, false));

        SoundManager.Instance.playSFX(pass);

        SoundManager.Instance.playOST("End");
    }

    public void BossEnemyKilled()
    {
        // Re-reads difficulty so the keys use the current setting, not the one seen in Start.
        checkStageNameSuffix();

        // Calculate scores first
        ScoreManager.Instance.calculateFinalScores();

        string pass = "";

        // check if mission status passed or failed
        if (!MissionManager.Instance.MissionPassed())
        {
            Debug.LogWarning("MISSION FAILED!");
            pass = "boo";
            Player.Instance.MissionCompleteDance(false);
        }
        else
        {
            // record current stage data, score and stars only if it is higher than the one in record
            LevelSaveObject levelToBeSaved = new LevelSaveObject(PersistantObj.Instance.levelName+stageNameSuffix, ScoreManager.Instance.numStars, ScoreManager.Instance.score);
            // Loaded before saving so the old record's stars can be taken out of the total.
            LevelSaveObject data = SavedData.Instance.loadLevel(PersistantObj.Instance.levelName+stageNameSuffix);


            // Check if new score > previous score
            if ( data == null || levelToBeSaved.score > data.score ) {

                SavedData.Instance.saveLevel(levelToBeSaved);

                #region TOTAL STARS
                int replacementTotalStars;
                if ( data == null )
                    replacementTotalStars = SavedData.Instance.GetTotalStars();
                else
                    replacementTotalStars = SavedData.Instance.GetTotalStars() - data.stars;
                // Example: total 40, old record 2 stars, new 3 stars gives 40 - 2 + 3 = 41; with
                // no old record it gives 40 + 3 = 43.
                SavedData.Instance.SaveTotalStars(replacementTotalStars+levelToBeSaved.stars);
                #endregion

            }

            pass = "Cheer";

            StartCoroutine(StageCompleteFX());

            Player.Instance.MissionCompleteDance(true);
        }

        // Runs on both pass and fail; the unlock rule is inside unlockNextStage.
        unlockNextStage();

        // pass is "boo" or "Cheer" and is used as the sound effect name.
        StartCoroutine (EndLevelMusic(pass));

        clearEnemies();

        // Calculate final cumulative scores
        float newScore = ScoreManager.Instance.CalculateCumulativeScores(stageNameSuffix);

        // Get Recorded Scored
        float prevScore = SavedData.Instance.loadHiScore(GameDirector.Instance.stageName + stageNameSuffix);

        // The same key is used for the hi-score load, the leaderboard lookup, the achievement
        // lookup and the hi-score save.
        string bossID = GameDirector.Instance.stageName + stageNameSuffix;

        // Get leaderboard id of this level
        foreach(KeyValuePair<string, string> lID in GameDirector.Instance.leaderBoardIDs)
        {

            if (bossID.Equals(lID.Key))
            {
                Debug.Log("SCORE SUBMITTED!!");
                // Submits the cumulative score cast to long, dropping any fraction.
                GoogleGamesBinding.DoSubmitScore(lID.Value, (long)newScore);    
            }
        }

        #region CHECK AND UNLOCK NORMAL ACHIEVEMENT
        // Get achievement id of this level if it has one
        foreach(KeyValuePair<string, string> achieve in GameDirector.Instance.bossAchievementIDs)
        {
            // Needs 15 or more saved levels in this stage at this difficulty; GetStageCount runs
            // again for each map entry.
            if (bossID.Equals(achieve.Key) && GetStageCount() >= 15)
            {
                Debug.Log("ACHIEVEMENT UNLOCKED!!");
                GoogleGamesBinding.DoUnlockAchievement(achieve.Value);    
            }

        }
        #endregion

        // Unlock the untouched achievement outside the tutorial
        if(Player.Instance.untouched && !TutorialManager.Instance)
        {
            GoogleGamesBinding.DoUnlockAchievement("ACHIEVEMENT_ID_UNTOUCHED");
        }


        #region UNLOCK HARD OR CRAZY BOSS ACHIEVEMENT

        Debug.Log(stageNameSuffix.Contains("Hard") + " : " + stageNameSuffix);
        
        // Hard and Crazy are exclusive here, and each needs 20 saved levels in the stage.
        if(stageNameSuffix.Contains("Hard") && GetStageCount() >= 20)
        {
            SimpleAchievement.Instance.addHardBossDefeated(bossID);
        }
        else if(stageNameSuffix.Contains("Crazy") && GetStageCount() >= 20)
        {
            SimpleAchievement.Instance.addCrazyBossDefeated(bossID);
        }
        #endregion

        

        // Save new score if surpasses old one
        if (newScore > prevScore)
        {
            // Saved only when strictly greater than the recorded hi-score.
            SavedData.Instance.saveHiScore(bossID, newScore);
        }
    }

    private void unlockNextStage()
    {
        int stageCount = GetStageCount();

        Debug.Log("STAGECOUNT: " + stageCount);

        // Unlocks when 15 or more levels of this stage are saved at this difficulty, or whenever a
        // TutorialManager exists.
        if ( stageCount >= 15 || TutorialManager.Instance) {

            // Stops a replay from adding the same stage twice or advancing stageNo again.
            if (!GameDirector.Instance.unlockedStages.Contains(GameDirector.Instance.nextStageName)) {

                stageNo++;
                SavedData.Instance.saveStage(stageNo.ToString());

                GameDirector.Instance.unlockedStages.Add (GameDirector.Instance.nextStageName);
                SavedData.Instance.saveUnlockedStages (GameDirector.Instance.unlockedStages);

                hasntFinishedGame = true;
                triggerCutscene = true;
            }
        }
    }

    private int GetStageCount()
    {
        // The stage key is the level name up to the first underscore, e.g. "Forest_3" gives
        // "Forest".
        string stageKey = PersistantObj.Instance.levelName.Split('_')[0];

        int levelClearedInThisStage = 0;

        Debug.Log("KEY: " + stageKey);
        foreach(string levelName in GameDataManager.Instance.GetLevelsForStage(stageKey))
        {
            // Any saved record at this difficulty counts as cleared, whatever its stars.
            LevelSaveObject val = SavedData.Instance.loadLevel(levelName + stageNameSuffix);

            if (val != null) {
                levelClearedInThisStage++;
            }
        }

        return levelClearedInThisStage;
    }

    private void checkStageNameSuffix()
    {
        if(GameDirector.Instance.currentDifficulty == DifficultyLevel.NORMAL)
            stageNameSuffix = "_Normal";
        if(GameDirector.Instance.currentDifficulty == DifficultyLevel.HARD)
            stageNameSuffix = "_Hard";
        if(GameDirector.Instance.currentDifficulty == DifficultyLevel.CRAZY)
            stageNameSuffix = "_Crazy";
    }

    public void clearEnemies()
    {

        // Destroy takes effect after the frame, so childCount and the indexes stay stable during
        // the loop.
        for (int i = 0; i < enemySpawner.transform.childCount; i++)
        {
            Destroy(enemySpawner.transform.GetChild(i).gameObject);
        }

    }

    IEnumerator hitPause()
    {
        // WaitForSeconds uses scaled time, so 0.1 seconds at a tenth of normal speed lasts about
        // one real second.
        Time.timeScale = 0.1f;

        yield return new WaitForSeconds(0.1f);
        Time.timeScale = 1.0f;
    }


    void OnDestroy () {
        Instance = null;
    }
}

/*
 * Runs survival mode. After Initialize, enemies spawn on a timer, the spawner's enemy and boss
 * prefabs rotate every minute, and the wave count feeds a difficulty-specific achievement.
 * EndSurvival stops all of this and submits the score to the leaderboard whose key matches the
 * stage and difficulty. DisplaySurvivalScore turns the score into stars, saves a new best, updates
 * the star total and opens the results window. The difficulty set in GameDirector decides the
 * stage suffix and achievement used throughout, so Start must run before any of these.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SurvivalDirector : MonoBehaviour {
    public static SurvivalDirector Instance { get; private set; }

    public EnemySpawner enemySpawner;
    public List<GameObject> enemyGroup;
    public List<GameObject> bossEnemyGroup;

    private string stageNameSuffix;

    private int enemyWave;
    private string achievementID;

    void Awake() {
        Instance = this;
    }

    // Use this for initialization
    void Start() {

        // For any other difficulty, both the suffix and the achievement ID stay null.
        if (GameDirector.Instance.currentDifficulty == DifficultyLevel.NORMAL) {
            stageNameSuffix = "_Normal";
            achievementID = "ACHIEVEMENT_ID_07";
        }

        if (GameDirector.Instance.currentDifficulty == DifficultyLevel.HARD) {
            stageNameSuffix = "_Hard";
            achievementID = "ACHIEVEMENT_ID_08";
        }

        if (GameDirector.Instance.currentDifficulty == DifficultyLevel.CRAZY) {
            stageNameSuffix = "_Crazy";
            achievementID = "ACHIEVEMENT_ID_09";
        }

    }

    // Update is called once per frame
    void Update() {

    }

    public void Initialize() {
        // Both loops are started by string name on this component, so StopAllCoroutines in
        // EndSurvival ends them.
        StartCoroutine("SpawnRandomEnemies");
        StartCoroutine("SwitchEnemyGroup");
    }

    IEnumerator SpawnRandomEnemies() {
        while (true) {
            yield return new WaitForSeconds(20);
            // A wave comes every 20 seconds. On NORMAL, ACHIEVEMENT_ID_07 has a threshold of 10,
            // so it unlocks at wave 10, about 200 seconds in.
            enemySpawner.StartCoroutine("spawnMixedEnemy", 2);
            enemyWave++;

            SimpleAchievement.Instance.updateAchievement(achievementID, enemyWave);
        }
    }

    IEnumerator SwitchEnemyGroup() {

        // This fade runs on SurvivalDirector, not on SoundManager. At 0.007 per frame a 0.7 track
        // takes about 100 frames, well inside the 5-second wait.
        StartCoroutine(SoundManager.Instance.fadeOutMusic(.007f));
        yield return new WaitForSeconds(5);
        // playOST adds a new source, which plays at full volume when music is on.
        SoundManager.Instance.playOST("BossTrack");
        // Kept before spawnBoss, which puts the live clone in bossEnemy.
        GameObject prevBoss = enemySpawner.bossEnemy;
        enemySpawner.StartCoroutine("spawnBoss");



        // These are the current prefabs, so the first switch picks different ones.
        GameObject prevEnemy1 = enemySpawner.enemy1;
        GameObject prevEnemy2 = enemySpawner.enemy2;

        while (true) {
            yield return new WaitForSeconds(60);

            enemySpawner.enemy1 = enemyGroup[Random.Range(0, enemyGroup.Count)];

            // Redraws until the choice differs from the last one, so the group needs at least two
            // different prefabs.
            while (prevEnemy1 == enemySpawner.enemy1) {
                enemySpawner.enemy1 = enemyGroup[Random.Range(0, enemyGroup.Count)];
            }

            enemySpawner.enemy2 = enemyGroup[Random.Range(0, enemyGroup.Count)];

            while (prevEnemy2 == enemySpawner.enemy2) {
                enemySpawner.enemy2 = enemyGroup[Random.Range(0, enemyGroup.Count)];
            }

            // Bosses follow the same rule and need at least two different prefabs in
            // bossEnemyGroup.
            enemySpawner.bossEnemy = bossEnemyGroup[Random.Range(0, bossEnemyGroup.Count)];

            while (prevBoss == enemySpawner.bossEnemy) {
                enemySpawner.bossEnemy = bossEnemyGroup[Random.Range(0, bossEnemyGroup.Count)];
            }

            prevBoss = enemySpawner.bossEnemy;
            // A boss with the new prefab spawns every minute, while regular waves keep coming from
            // SpawnRandomEnemies.
            enemySpawner.StartCoroutine("spawnBoss");

            prevEnemy1 = enemySpawner.enemy1;
            prevEnemy2 = enemySpawner.enemy2;
            Debug.Log("SWITCHED");
        }
    }

    #region DISCO

    List<Color> discoColours = new List<Color>{
        Color.red,
        Color.blue,
        Color.green,
        Color.yellow,
        Color.black,
        Color.cyan,
        Color.magenta
    };

    Color tempColor = Color.magenta;
    public IEnumerator DiscoLights() {

        while (true) {

            yield return new WaitForSeconds(10);
            // Every ten seconds the first colour moves to the end of the list, so red, blue and so
            // on become blue, and so on, ending with red.
            tempColor = discoColours[0];
            discoColours.RemoveAt(0);
            discoColours.Add(tempColor);
        }

    }

    #endregion

    #region ENDING

    /// <summary>
    /// Stops the wave and switch loops, and the spawner's own waves, before clearing, so no new
    /// enemies spawn after the end.
    /// </summary>
    public void EndSurvival() {

        StopAllCoroutines();
        enemySpawner.StopAllCoroutines();
        AIDirector.Instance.clearEnemies();

        var score = ScoreManager.Instance.score;
        // Must equal a leaderboardIDs key, such as the stage name plus _Hard; a null suffix adds
        // nothing to the string.
        string levelName = GameDirector.Instance.stageName + stageNameSuffix;

        foreach (KeyValuePair<string, string> pair in GameDirector.Instance.leaderBoardIDs) {
            if (levelName.Equals(pair.Key)) {
                Debug.Log("SCORE SUBMITTED!!" + pair.Key);
                // Dictionary keys are unique, so at most one score is submitted.
                GoogleGamesBinding.DoSubmitScore(pair.Value, (long)score);
            }
        }
    }

    public void DisplaySurvivalScore() {
        StarData starData = MissionManager.Instance.GetStarData();

        int score = ScoreManager.Instance.score;

        int starReward = 0;


        // Thresholds are strict: with star3 at 5000, a score of exactly 5000 earns 2 stars.
        if (score > starData.star3) {
            starReward = 3;
            Debug.LogWarning("3 STARS!");
        } else if (score > starData.star2) {
            starReward = 2;
            Debug.LogWarning("2 STARS!");
        } else if (score > starData.star1) {
            starReward = 1;
            Debug.LogWarning("1 STAR!");
        } else {
            starReward = 0;
            Debug.LogWarning("0 STARS!");
        }


        //Save /Load Data
        LevelSaveObject levelScore = new LevelSaveObject(PersistantObj.Instance.levelName + stageNameSuffix, starReward, score);

        LevelSaveObject levelSaved = SavedData.Instance.loadLevel(PersistantObj.Instance.levelName + stageNameSuffix);

        //Save achieved score + star replacing existing records
        if (levelSaved == null || levelScore.score > levelSaved.score) {
            Debug.Log("SAVING LEVEL: " + levelScore.levelName);
            SavedData.Instance.saveLevel(levelScore);

            //Update currency when overwriting a previous level record or new level
            int earnedTemp = (levelSaved == null) ? SavedData.Instance.GetTotalStars() : SavedData.Instance.GetTotalStars() - levelSaved.stars;

            SavedData.Instance.SaveTotalStars(earnedTemp + levelScore.stars);
        }

        // The results window opens whether or not a record was saved.
        tk2dUIExtNavigationManager.Instance.Navigate(
            "WindowCompleted",
            new Dictionary<string, object>{
                    {"score", score},
                    {"numStars", starReward}
                },
            tk2dUIExtNavigationManager.SlideDirection.Left,
            tk2dUIExtNavigationManager.SlideDirection.Right
            );


    }

    #endregion
}

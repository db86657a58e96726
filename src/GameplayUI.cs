/*
 * In-game HUD that forwards health, combo, score and mission updates to its bar components.
 * LoadMissionsUI sets up the score bar, waits 2 seconds, locks player controls until story mode
 * ends, then builds one mission bar per mission under the matching left anchor, waiting for each
 * bar's setup before the next. When all are built it sets GameDirector's inPlay, which starts the
 * play timer, and unlocks controls. A click or tap while a bar is setting up skips that bar's
 * intro.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

#region PUMPKINUI
public class GameplayUI : MonoBehaviour {
    public static GameplayUI Instance{get;private set;}
    public List<Transform> anchorMidL;
    public GameObject anchorTopC;

    public bool displayingMissions;

    public List<MissionBar> missionBars;
    public tk2dUIProgressBar progressBarLife;
    public ScoreBar scoreBar;
    public ComboBar comboBar;

    /// <summary>
    /// Set only while one bar's setup coroutine runs, so Update can skip just that bar.
    /// </summary>
    MissionBar currentbar;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
    }


    public void StartGame()
    {
        Debug.Log("SWITCH");
        StartCoroutine(_StartGame());
    }

    IEnumerator _StartGame()
    {
        yield return new WaitForEndOfFrame();
        tk2dUIExtNavigationManager.Instance.Navigate("WindowGame", null, tk2dUIExtNavigationManager.SlideDirection.Left, tk2dUIExtNavigationManager.SlideDirection.Right);
    }

    public void RefreshHealth(float val)
    {
        progressBarLife.Value = val;
    }

    public void PauseComboDepletion()
    {
        comboBar.PauseComboDepletion();
    }

    public void ResumeComboDepletion()
    {
        comboBar.ResumeComboDepletion();
    }

    public void UpdateComboBar()
    {

        comboBar.Refill();
    }

    public void DepleteComboBar()
    {
        comboBar.Deplete();
    }




    public void LoadMissionsUI(string stageID, List<MissionData> missions)
    {
        StartCoroutine(_loadMissionsUI(stageID, missions));
    }

    /// <summary>
    /// Sent to every bar; each bar reacts according to mType.
    /// </summary>
    public void UpdateMissionBars(int counter, Mission_Type mType)
    {
        foreach(MissionBar mB in missionBars)
        {
            mB.UpdateProgressBar(counter, mType);
        }
    }

    public void UpdateMissionComplete(Mission_Type mType)
    {
        foreach(MissionBar mB in missionBars)
        {
            mB.MissionComplete(mType);
        }
    }

    public void UpdateScoreBar(int newScore)
    {
        scoreBar.UpdateScore (newScore);
    }


    IEnumerator _loadMissionsUI(string stageID, List<MissionData> missions)
    {
        displayingMissions = true;

        scoreBar.Setup(stageID);


        // A fresh list, so bars from an earlier load no longer receive updates.
        missionBars = new List<MissionBar>();
        yield return new WaitForSeconds(2);

        Player.Instance.lockControls(true);
        while(StoryManager.Instance.inStoryMode)
            yield return null;

        for(int i = 0; i<missions.Count; i++)
        {
            Debug.Log("LOADED");
            GameObject entry = Instantiate(Resources.Load("UI/MissionBar", (typeof(GameObject))))as GameObject;
            // anchorMidL needs at least as many entries as there are missions.
            entry.transform.parent = anchorMidL[i];
            currentbar = entry.GetComponent<MissionBar>();
            yield return StartCoroutine(entry.GetComponent<MissionBar>()._Setup(missions[i]));
            currentbar = null;


            missionBars.Add(entry.GetComponent<MissionBar>());
        }
        displayingMissions = false;
        GameDirector.Instance.inPlay = true;
        Player.Instance.lockControls(false);
    }


    void Update()
    {
        // Fires on mouse release or when a single touch ends.
        if(Input.GetMouseButtonUp(0) || (Input.touchCount == 1 &&  Input.GetTouch(0).phase == TouchPhase.Ended))
        {
            if(currentbar != null)
                currentbar.SkipIntro();
        }
    }
}
#endregion

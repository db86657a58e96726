/*
 * Handles the main menu's buttons: starting a stage, stepping to a neighbouring stage, and opening
 * overlay menus. Apart from achievements, leaderboards and pause, each button does nothing unless
 * GameDirector allows the menu, and does nothing while UIOverlay is set.
 */
using UnityEngine;
    
public class MainMenu : MonoBehaviour
{
	public GameObject ground;
	public GameObject guyMan;
	public GameObject enemySpawner;
	public GameObject gameplayUI;
	
	public GameObject optionsUI;
	public GameObject creditsUI;
	public GameObject startGameUI;
	
	public GameObject prevButton;
	public GameObject nextButton;
	
	/// <summary>
	/// Set when the options or sign-in overlay is spawned, and cleared only through
	/// RemoveUIOverlay, which OptionsMenu.CloseMenu reaches by SendMessageUpwards because that menu
	/// parents itself under this one.
	/// </summary>
	private bool UIOverlay = false;
	
	// Use this for initialization
	void Start ()
	{
		
	}
	
	public void StartGame (string stageName)
	{
		if(GameDirector.Instance.activateMenu){
			if (UIOverlay){}
			else{
				this.gameObject.SetActive (false);
				GameplayUI.Instance.StartGame();
				StoryManager.Instance.TriggerStoryEvent (stageName);
				MissionManager.Instance.SetCurrentMission (stageName);
				ground.SetActive (true);
				guyMan.SetActive (true);
			

				// The tutorial test reads GameDirector's stageName, not the stageName argument;
				// tutorial stages get no enemy spawner.
				if (!GameDirector.Instance.stageName.Contains ("Tutorial")) {
					enemySpawner.SetActive (true);
			
					if (SurvivalDirector.Instance != null) {
						SurvivalDirector.Instance.Initialize ();
					}
				} else {
					TutorialManager.Instance.InitializeTutorial ();
				}
		
				ScoreManager.Instance.resetScores ();
			}
		}
	
	}
	
	public void GoogleSignIn()
	{
		if(GameDirector.Instance.activateMenu){
			if (UIOverlay){}
			else{
				UIOverlay = true;
				GameObject.Instantiate(Resources.Load("UI/GoogleMenu",typeof(GameObject)));
			}
		}
	}
	
	public void ShowAchievements()
	{
		// As the sign-in menu does: shown when signed in, otherwise a sign-in is asked for.
		if(GoogleGamesBinding.GetIsSignedIn())
			GoogleGamesBinding.DoShowAllAchievements();
		else
			GoogleGamesBinding.DoSignIn();
	}
	
	public void loadPrevStage(){
		if(GameDirector.Instance.activateMenu){
			if (UIOverlay){}
			else{
				// Starts the outro only when the previous stage name appears in unlockedStages, so
				// a locked neighbour leaves the button inert.
				foreach (string i in GameDirector.Instance.unlockedStages){
					if (GameDirector.Instance.previousStageName == i){
						StartCoroutine(GameDirector.Instance.chapterOutro(i,0.1f,false));
					}
				}
			}
		}
	}
	
	public void loadNextStage(){
		if(GameDirector.Instance.activateMenu){
			if (UIOverlay){}
			else{
				foreach (string i in GameDirector.Instance.unlockedStages){
					if (GameDirector.Instance.nextStageName == i){
						StartCoroutine(GameDirector.Instance.chapterOutro(i,0.1f,false));
					}
				}
			}
		}
	}
	
	public void leaderBoardsDisplay()
	{
		Debug.Log ("LEADERBOARDS LOADED!");
	}
	
	public void OptionsMenu()
	{
		if(GameDirector.Instance.activateMenu){
			if (UIOverlay){}
			else{
				UIOverlay = true;
				GameObject.Instantiate(Resources.Load("UI/OptionsMenu",typeof(GameObject)));
			}
		}
	}
	
	public void RemoveUIOverlay()
	{
		UIOverlay = false;
	}
	public void PauseMenu()
	{	
		// Freezes game time and hides the gameplay UI; nothing in this class restores either.
		Time.timeScale = 0;
		gameplayUI.SetActive(false);
	}
}

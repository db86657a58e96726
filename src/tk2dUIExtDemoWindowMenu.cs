/*
 * Drives the main menu window. On Start it copies the saved music and sound settings, the sign-in
 * state and the current difficulty onto the toggle buttons, shows a tip while the saved stage is
 * below 5, and subscribes to the Google Games sign-in events. Button handlers navigate to other
 * windows through the navigation manager, open external pages, or call the Google Games binding
 * for sign-in, leaderboards and achievements, and many of them do nothing unless GameDirector's
 * activateMenu is true. The sign-in callbacks store a rejection flag in SavedData and resync the
 * sign-in toggle, and a successful sign-in also submits the stored high scores. Difficulty lives
 * on GameDirector, is cycled here and is saved through SavedData.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Menu screen window, handles settings, navigation, signing in, scores and achievements when 
/// the player taps the appropriate button
/// </summary>

[AddComponentMenu("2D Toolkit UI Extensions/Demo/Windows/tk2dUIExtDemoWindowMenu")]
public class tk2dUIExtDemoWindowMenu : tk2dUIExtNavigationElement {
	
	public tk2dUIToggleButton musicButton;
	public tk2dUIToggleButton soundButton;
	public tk2dUIToggleButton signInButton;
	public tk2dUIMultiStateToggleButton difficultyButton;
	
	private bool showingTextTip = false;
	
	public GameObject textTipObj;
	public GameObject textTip;

	// Use this for initialization
	void Start () {
		
		// bool.Parse throws unless the saved string is "True" or "False", ignoring case.
		musicButton.IsOn = bool.Parse(SavedData.Instance.loadMusic());
		soundButton.IsOn = bool.Parse(SavedData.Instance.loadSound());
		signInButton.IsOn = GoogleGamesBinding.GetIsSignedIn();				
		// Turns the difficulty into a button index by rounding up: NORMAL 1.0 gives 0, HARD 1.7
		// gives 1 and CRAZY 2.2 gives 2.
		difficultyButton.Index = Mathf.CeilToInt(GameDirector.Instance.currentDifficulty)-1;
		
		if (int.Parse(SavedData.Instance.loadStage()) < 5) {
			textTipObj.SetActive(true);
		
		}

	
		// Sign-in results arrive through these events, so the toggle and the saved rejection flag
		// change only after the binding reports back.
		GoogleGamesManager.OnSignInSucceeded			+= OnSignIn;
		GoogleGamesManager.OnSignedOut					+= OnSignOut;
		GoogleGamesManager.OnSignInFailed				+= OnSignInFailed;
	
	}
	
	public override void OnNavigatedTo(Dictionary<string, object> args)
    {
	}

	public override void OnNavigatedFrom()
    {
	}

    public void OnPlayClick() 
	{
        // Opens the levels window at page 0, passed under that window's page argument key.
        Dictionary<string, object> args = new Dictionary<string, object>() { { tk2dUIExtDemoWindowLevels.NavigationArgKeyPage, 0 } };
        tk2dUIExtNavigationManager.Instance.Navigate("WindowLevels", args, tk2dUIExtNavigationManager.SlideDirection.Left, tk2dUIExtNavigationManager.SlideDirection.Right);
	}
	
	public void OnMissionsClick() 
	{
		tk2dUIExtNavigationManager.Instance.Navigate("WindowMissions", null, tk2dUIExtNavigationManager.SlideDirection.Left, tk2dUIExtNavigationManager.SlideDirection.Right);				
	}

	public void OnUpgradesClick() 
	{
		tk2dUIExtNavigationManager.Instance.Navigate("WindowStore", null, tk2dUIExtNavigationManager.SlideDirection.Left, tk2dUIExtNavigationManager.SlideDirection.Right);				
	}

	public void OnCoinsClick() 
	{
	}
	
	public void OnFacebookClick() 
	{
		// The external link handlers do nothing while activateMenu is false.
		if (GameDirector.Instance.activateMenu) {
			Application.OpenURL("https://facebook.com/examplestudio");				
		}
	}
	
	public void OnTwitterClick() 
	{
		if (GameDirector.Instance.activateMenu) {
			Application.OpenURL("https://twitter.com/examplestudio");
		}
	}
	
	public void OnGooglePlusClick() 
	{
		if (GameDirector.Instance.activateMenu) {
			Application.OpenURL("https://plus.google.com/+ExampleStudio");
		}
		
	}
	
	
	
	
	public void LeaderboardsMenu()
	{
		if (GameDirector.Instance.activateMenu) {
			// Compares leaderboard keys with the bare stage name, without the difficulty suffix
			// that OpenLeaderboardsMenu adds, and shows every entry that matches.
			string stage = GameDirector.Instance.stageName; 
			
			foreach(KeyValuePair<string, string> entry in GameDirector.Instance.leaderBoardIDs)
			{
				if ( stage.Equals( entry.Key ) ) {
					GoogleGamesBinding.DoShowSingleLeaderboard( entry.Value );
				}
			}
		}
	}
	
	public void SignInOut()
	{
		
		// Chooses the action from the binding's current state, not the button's; the toggle itself
		// is resynced later by the sign-in events.
		if (GoogleGamesBinding.GetIsSignedIn()) {
			
			GoogleGamesBinding.DoSignOut();
			Debug.Log("sign out!!");
		
		} else {
			
			GoogleGamesBinding.DoSignIn();
						
			Debug.Log("Signing in!");
		}
	}
	
	
	public void OnSignIn()
	{
		
		Debug.Log("SIGNED IN!!");
		// Clears the rejection flag that failed sign-in and sign-out set to true.
		SavedData.Instance.saveRejection(false);
		
        // Reads the real state from the binding instead of assuming true.
        signInButton.IsOn = GoogleGamesBinding.GetIsSignedIn();
		
		UploadAllScoresToGoogle();
		
	}
	
	public void OnSignInFailed()
	{
		SavedData.Instance.saveRejection(true);
        signInButton.IsOn = GoogleGamesBinding.GetIsSignedIn();
		Debug.Log("SIGNED IN FAILED!!!");
	}
	
	public void OnSignOut()
	{
		SavedData.Instance.saveRejection(true);
        signInButton.IsOn = GoogleGamesBinding.GetIsSignedIn();
		Debug.Log("SIGNED OUT!");
	}
	
	
	private void UploadAllScoresToGoogle()
	{
		foreach(KeyValuePair<string, string> entry in GameDirector.Instance.leaderBoardIDs)
		{
			float hiScore = SavedData.Instance.loadHiScore(entry.Key);
			// Skips stages without a positive score; the cast truncates, so 1234.9 is submitted as
			// 1234.
			if (hiScore > 0) {
				GoogleGamesBinding.DoSubmitScore(entry.Value, (long)hiScore);
			}
		}
	}
	
	
	public void OpenLeaderboardsMenu()
	{
		
		// the current mission is the stage + the difficulty concatenated:
		var difficulty = string.Empty;
		// These are exact float matches against the constants, and a value that matches none
		// leaves the suffix empty; for stage "S" on HARD the key is "S_Hard".
		if ( GameDirector.Instance.currentDifficulty == DifficultyLevel.NORMAL ) 	difficulty = "_Normal";
		if ( GameDirector.Instance.currentDifficulty == DifficultyLevel.HARD ) 	difficulty = "_Hard";
		if ( GameDirector.Instance.currentDifficulty == DifficultyLevel.CRAZY ) 	difficulty = "_Crazy";
		string mission =  GameDirector.Instance.stageName + difficulty;
		
		
		// When signed out, this only starts sign-in and shows no leaderboard.
		if (GoogleGamesBinding.GetIsSignedIn())
		{
			foreach(KeyValuePair<string, string> entry in GameDirector.Instance.leaderBoardIDs)
			{
				if ( mission.Equals( entry.Key ) ) {
					GoogleGamesBinding.DoShowSingleLeaderboard( entry.Value );
					Debug.Log( "LEADERboard REQUEST!!" + entry.Value );
				}
			}
			
		} else {
			
			GoogleGamesBinding.DoSignIn();
			
			Debug.Log("Signing in!");
		}
	}
	
	public void OpenAchievementsMenu()
	{
		if (GoogleGamesBinding.GetIsSignedIn())
		{
			GoogleGamesBinding.DoShowAllAchievements();
			Debug.Log("ACHIEVEMENTS!!");
		} else {
			GoogleGamesBinding.DoSignIn();
			
			Debug.Log("Signing in!");
		}
	}
	
	
	public void SetDifficulty()
	{
		// int.Parse throws if the saved stage is not a number.
		Debug.Log(int.Parse(SavedData.Instance.loadStage()));
		
		// Cycles NORMAL to HARD to CRAZY and back to NORMAL, saving after each step; any other
		// value is left as it is and nothing is saved.
		if(GameDirector.Instance.currentDifficulty == DifficultyLevel.NORMAL) 
		{
			Debug.Log("HARD");
			
			GameDirector.Instance.currentDifficulty = DifficultyLevel.HARD;
			SavedData.Instance.saveDifficulty();
		} 
		else if(GameDirector.Instance.currentDifficulty == DifficultyLevel.HARD) 
		{
			Debug.Log("CRAZY");
			GameDirector.Instance.currentDifficulty = DifficultyLevel.CRAZY;
			SavedData.Instance.saveDifficulty();
		}	
		else if(GameDirector.Instance.currentDifficulty == DifficultyLevel.CRAZY) 
		{
			Debug.Log("NORMAL");
			GameDirector.Instance.currentDifficulty = DifficultyLevel.NORMAL;
			SavedData.Instance.saveDifficulty();
		}

	}
	
	public void OnCreditsClick()
	{
		if (GameDirector.Instance.activateMenu) {
			// Stores the current stage before the outro coroutine moves on toward "Credits".
			PersistantObj.Instance.CurrentLevel = GameDirector.Instance.stageName;
			StartCoroutine(GameDirector.Instance.chapterOutro("Credits", 0.1f, false));
		}
	}

	public void OnMusicSettingsClick()
	{
		// Switches according to SoundManager's own flag, so the toggle button's IsOn is never
		// read.
		if (SoundManager.Instance.musicEnabled) {
			SoundManager.Instance.disableMusic();
		} else {
			SoundManager.Instance.enableMusic();
		}
	}
	
	public void OnSoundSettingsClick()
	{
		if (SoundManager.Instance.soundEnabled) { 
			SoundManager.Instance.disableSound();
		} else {
			SoundManager.Instance.enableSound();
		}
	}
	
	
	private IEnumerator _startTextTip() {
		
		// The flag makes a second start during the display do nothing, so tips never overlap.
		if (!showingTextTip) {
			showingTextTip = true;
			
			textTip.SetActive(true);
			// The tip stays visible for 2 seconds before it is hidden and the flag is cleared.
			yield return new WaitForSeconds(2.0f);
			
			textTip.SetActive(false);
			showingTextTip = false;
		}
	}
	
	public void ResetGame() {
		// Opens the ResetDialog window only while the menu is active.
		if(GameDirector.Instance.activateMenu) {
	  		tk2dUIExtNavigationManager.Instance.Navigate("ResetDialog", null, tk2dUIExtNavigationManager.SlideDirection.Left, tk2dUIExtNavigationManager.SlideDirection.Right);
		}
	}
	
	
}

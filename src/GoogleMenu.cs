/*
 * Overlay for the game-services menu. On Start it moves itself under the main menu at a fixed
 * local position, subscribes to sign-in events and sets its button label from the current state.
 * Buttons open the leaderboard for the current stage and difficulty, show achievements or toggle
 * sign-in, each starting sign-in instead when signed out. Closing, also by the Android back key,
 * asks ancestors to remove the overlay and destroys the object, which unsubscribes in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class GoogleMenu : MonoBehaviour 
{
	public tk2dTextMesh SignInText;
	string stageNameSuffix;
	
	void Start()
	{
		// The named object must exist, or reading its transform throws.
		transform.parent = GameObject.Find("UICam/MainMenu").transform;
		transform.localPosition = new Vector3(-1194.9f,284.3f, -0.5f);
		GoogleGamesManager.OnSignInSucceeded += OnSignIn;
		GoogleGamesManager.OnSignedOut += OnSignOut;
		GoogleGamesManager.OnSignInFailed += OnSignInFailed;
		
		if(!GoogleGamesBinding.GetIsSignedIn())
		{
			// The label shows the action the button will take next.
			SignInText.text = "IN";
			SignInText.Commit();
		}
		
		if(GameDirector.Instance.currentDifficulty == DifficultyLevel.NORMAL)
			stageNameSuffix = "_Normal";
		if(GameDirector.Instance.currentDifficulty == DifficultyLevel.HARD)
			stageNameSuffix = "_Hard";
		if(GameDirector.Instance.currentDifficulty == DifficultyLevel.CRAZY)
			stageNameSuffix = "_Crazy";
	}
	
	void OnDestroy()
	{
		GoogleGamesManager.OnSignInSucceeded -= OnSignIn;
		GoogleGamesManager.OnSignedOut -= OnSignOut;
		GoogleGamesManager.OnSignInFailed -= OnSignInFailed;
	}
	
	void Update()
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			if(Input.GetKeyUp(KeyCode.Escape))
				CloseWindow();
		}
	}
	
	public void OnSignIn() 
	{ 
		SavedData.Instance.saveRejection(false);
		SignInText.text = "OUT";
		SignInText.Commit();
	} 

	public void OnSignInFailed() 
	{ 
		SavedData.Instance.saveRejection(true); 
		Debug.Log("SIGNED IN FAILED!!!");
	}

	public void OnSignOut() 
	{ 
		SavedData.Instance.saveRejection(true); 
		SignInText.text = "IN";
		SignInText.Commit();
	}
	
	public void OpenLeaderboardsMenu()
	{
		// E.g. "3_Ice_Stage" on HARD gives "3_Ice_Stage_Hard"; if no key matches, nothing is
		// shown.
		string currentLevel = GameDirector.Instance.stageName+stageNameSuffix;
		if(GoogleGamesBinding.GetIsSignedIn())
		{
			foreach( KeyValuePair<string,string> id in GameDirector.Instance.leaderBoardIDs )
			{
				if(currentLevel.Equals(id.Key))
				{
					GoogleGamesBinding.DoShowSingleLeaderboard(id.Value);
					Debug.Log("LEADERboard REQUEST!!"+id.Value);
				}
			}
		}
		else
		{
			GoogleGamesBinding.DoSignIn();
			Debug.Log("Signing in!");
		}
	}
	
	public void OpenAchievementsMenu()
	{
		if(GoogleGamesBinding.GetIsSignedIn())
		{
			GoogleGamesBinding.DoShowAllAchievements();
			Debug.Log("ACHIEVEMENTS!!");			
		}
		else
		{
			GoogleGamesBinding.DoSignIn();
			Debug.Log("Signing in!");
		}
	}
	
	public void SignInOut()
	{
		if(GoogleGamesBinding.GetIsSignedIn())
		{
			GoogleGamesBinding.DoSignOut();
			Debug.Log("sign out!!");
		}
		else
		{
			GoogleGamesBinding.DoSignIn();
			Debug.Log("Signing in!");
		}
	}

	public void CloseWindow()
	{
		// Calls RemoveUIOverlay on this object and its parents before it is destroyed.
		SendMessageUpwards("RemoveUIOverlay");
		Destroy(gameObject);
	}
}

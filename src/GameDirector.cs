/*
 * Runs a stage scene from fade-in to exit. Awake registers the single instance, hooks the sign-in
 * events and loads saved stages, sound flags and difficulty; Start then runs the intro coroutine
 * and picks the difficulty suffix. The intro reads flags on PersistantObj to replay a stage, jump
 * to the next one or show an interstitial, then fades the black overlay out and clears those
 * flags. Leaving a stage goes through chapterOutro, which fades to black and either shows a hint
 * and results after a death or loads a scene. NextLevel, RestartLevel and PlayerDeath set the
 * flags that the next scene's intro reads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Net;
using System.Text;
using System.Collections.Specialized;

public class GameDirector : MonoBehaviour 
{
	public tk2dTextMesh timerText;
	/// <summary>
	/// Seconds of play, added in Update only while inPlay is true and shown rounded.
	/// </summary>
	public float timer;
	public Achievements ach;
	/// <summary>
	/// Set in Awake, so the object awakened last is the one every caller reaches.
	/// </summary>
	public static GameDirector Instance{get;private set;}
	/// <summary>
	/// stageName plus the difficulty suffix forms the table keys below, e.g. "1_Rain_Stage" +
	/// "_Hard" gives "1_Rain_Stage_Hard".
	/// </summary>
	public string stageName, nextStageName, previousStageName;
	public GameObject black, chapterNameText;
	
	public List<string> unlockedStages;
	/// <summary>
	/// False while the intro runs; set true once a stage start is requested or the fade-in ends.
	/// </summary>
	public bool activateMenu;
	public float currentDifficulty;
	/// <summary>
	/// Stays null if the difficulty matches none of the three levels.
	/// </summary>
	string stageNameSuffix;
	public tk2dTextMesh hintText;
	
	/// <summary>
	/// Turned on by GameplayUI once mission bars are built, off by PlayerDeath.
	/// </summary>
	public bool inPlay;
	
	public MainMenu mainMenu;
	public string deviceListURL = "https://api.chartboost.com/devicelists/AndroidList";

	/// <summary>
	/// Looked up by exact key match, so keys must equal stage name plus suffix.
	/// </summary>
	public Dictionary<string, string> leaderBoardIDs = new Dictionary<string, string> ()
	{
		{"1_Rain_Stage_Normal", "<LEADERBOARD_ID_RAIN_NORMAL>"},
		{"1_Rain_Stage_Hard", "<LEADERBOARD_ID_RAIN_HARD>"},
		{"1_Rain_Stage_Crazy", "<LEADERBOARD_ID_RAIN_CRAZY>"},

		{"2_Fire_Stage_Normal", "<LEADERBOARD_ID_FIRE_NORMAL>"},
		{"2_Fire_Stage_Hard", "<LEADERBOARD_ID_FIRE_HARD>"},
		{"2_Fire_Stage_Crazy", "<LEADERBOARD_ID_FIRE_CRAZY>"},
		
		{"3_Ice_Stage_Normal", "<LEADERBOARD_ID_ICE_NORMAL>"},
		{"3_Ice_Stage_Hard", "<LEADERBOARD_ID_ICE_HARD>"},
		{"3_Ice_Stage_Crazy", "<LEADERBOARD_ID_ICE_CRAZY>"},

		{"4_Lightning_Stage_Normal", "<LEADERBOARD_ID_LIGHTNING_NORMAL>"},
		{"4_Lightning_Stage_Hard", "<LEADERBOARD_ID_LIGHTNING_HARD>"},
		{"4_Lightning_Stage_Crazy", "<LEADERBOARD_ID_LIGHTNING_CRAZY>"},

		{"5_Survival_Stage_Normal", "<LEADERBOARD_ID_SURVIVAL_NORMAL>"},
		{"5_Survival_Stage_Hard", "<LEADERBOARD_ID_SURVIVAL_HARD>"},
		{"5_Survival_Stage_Crazy", "<LEADERBOARD_ID_SURVIVAL_CRAZY>"}
		
	};
	
	/// <summary>
	/// Holds stages 1 to 4 only; survival keys have no entry here.
	/// </summary>
	public Dictionary<string, string> bossAchievementIDs = new Dictionary<string, string> ()
	{
		{"1_Rain_Stage_Normal", "<ACHIEVEMENT_ID_RAIN_NORMAL>"},
		{"1_Rain_Stage_Hard", "<ACHIEVEMENT_ID_RAIN_HARD>"},
		{"1_Rain_Stage_Crazy", "<ACHIEVEMENT_ID_RAIN_CRAZY>"},

		{"2_Fire_Stage_Normal", "<ACHIEVEMENT_ID_FIRE_NORMAL>"},
		{"2_Fire_Stage_Hard", "<ACHIEVEMENT_ID_FIRE_HARD>"},
		{"2_Fire_Stage_Crazy", "<ACHIEVEMENT_ID_FIRE_CRAZY>"},
		
		{"3_Ice_Stage_Normal", "<ACHIEVEMENT_ID_ICE_NORMAL>"},
		{"3_Ice_Stage_Hard", "<ACHIEVEMENT_ID_ICE_HARD>"},
		{"3_Ice_Stage_Crazy", "<ACHIEVEMENT_ID_ICE_CRAZY>"},

		{"4_Lightning_Stage_Normal", "<ACHIEVEMENT_ID_LIGHTNING_NORMAL>"},
		{"4_Lightning_Stage_Hard", "<ACHIEVEMENT_ID_LIGHTNING_HARD>"},
		{"4_Lightning_Stage_Crazy", "<ACHIEVEMENT_ID_LIGHTNING_CRAZY>"},


	};
	
	void Awake()
	{
		Instance = this;
		// Static events; OnDestroy removes the same handlers so they do not outlive this object.
		GoogleGamesManager.OnSignInSucceeded += OnSignIn;
		GoogleGamesManager.OnSignedOut += OnSignOut;
		GoogleGamesManager.OnSignInFailed += OnSignInFailed;

		// Loaded in Awake so the values exist before any Start reads them.
		unlockedStages = SavedData.Instance.loadUnlockedStages();
		loadSound();
		SavedData.Instance.loadDifficulty();
		Hints.populateList();
	}

	void OnDestroy()
	{
		GoogleGamesManager.OnSignInSucceeded -= OnSignIn;
		GoogleGamesManager.OnSignedOut -= OnSignOut;
		GoogleGamesManager.OnSignInFailed -= OnSignInFailed;
	}
	
	void Start()
	{
		StartCoroutine ("chapterIntro");

		// bool.Parse throws unless the saved text is "True" or "False"; sign-in is attempted only
		// when the user has not declined or signed out.
		if(!bool.Parse(SavedData.Instance.loadSignInRejection()))
			GoogleGamesBinding.DoSignIn();
		
		// Three separate checks; a difficulty matching none leaves the suffix as it was.
		if(Instance.currentDifficulty == DifficultyLevel.NORMAL)
			stageNameSuffix = "_Normal";
		if(Instance.currentDifficulty == DifficultyLevel.HARD)
			stageNameSuffix = "_Hard";
		if(Instance.currentDifficulty == DifficultyLevel.CRAZY)
			stageNameSuffix = "_Crazy";
	}
	
	void loadSound()
	{
		SoundManager.Instance.musicEnabled = bool.Parse(SavedData.Instance.loadMusic());
		SoundManager.Instance.soundEnabled = bool.Parse(SavedData.Instance.loadSound());
	}
	
	/// <summary>
	/// Accepts a server certificate only when no policy errors are reported and its subject
	/// contains the given domain text; every other case logs and returns false, which refuses the
	/// connection.
	/// </summary>
	public static bool UnsafeValidator(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors policyErrors) 
	{ 
		Debug.Log("SENDER: "+sender);
		Debug.Log("SUBJECT: "+certificate.Subject);
		Debug.Log("CERTIFICATE: "+certificate);
		Debug.Log("HASH STRING: "+certificate.GetCertHashString());
		Debug.Log("EFFECTIVE DATE: "+certificate.GetEffectiveDateString());
		Debug.Log("EXPIRE: "+certificate.GetExpirationDateString());
		if (policyErrors == SslPolicyErrors.None) 
 		{ 
 			if (certificate.Subject.Contains("chartboost.com")) 
			{ 
				Debug.Log("CERTIFICATE IS VALIDATED!!"); 
				return true;
			}
		}
		
		Debug.Log("UH OH, WE COULD NOT VERIFY!!");
		Debug.Log(policyErrors);
		Debug.Log(certificate.Subject.Contains("chartboost.com"));
		return false;
	}
	
	void addDeviceToChartboostList()
	{
		// Registered on the process-wide ServicePointManager before the request so the PUT below
		// is checked by it.
		ServicePointManager.ServerCertificateValidationCallback += UnsafeValidator;     
		NameValueCollection content = new NameValueCollection(); 
		content.Add("name", "AndroidList"); 
		content.Add("devices", SystemInfo.deviceUniqueIdentifier);
		content.Add("user_id", "<CHARTBOOST_USER_ID>"); 
		content.Add("user_signature", "<CHARTBOOST_USER_SIGNATURE>"); 
		byte[] responseArray = null; 
		
		// Offline or refused, the upload throws; the intro goes on with no response.
		try
		{
			using (WebClient client = new WebClient()) 
			{ 
				// UploadValues blocks until the server replies, so the intro coroutine waits here
				// on the main thread.
				responseArray = client.UploadValues(deviceListURL, "PUT", content); 
			} 
		}
		catch (WebException e)
		{
			Debug.Log(e.Message);
		}
		
		// Null when the upload threw above.
		if (responseArray == null) 
		{ 
			Debug.Log("RESPONSE ARRAY IS NULL"); 
		} else
		{ 
			Debug.Log ("\nResponse received was : " + Encoding.ASCII.GetString (responseArray));
		}
	}
	
	IEnumerator chapterIntro()
	{
		activateMenu = false;
		SoundManager.Instance.loadOST();
		
		// skipTitle comes from chapterOutro's fastFade; when set, the story event and chapter
		// title are skipped.
		if(!PersistantObj.Instance.skipTitle)
		{
			addDeviceToChartboostList();
			StoryManager.Instance.TriggerStoryEvent(stageName);
			// Polls each frame until the story sequence reports it has ended.
			while(StoryManager.Instance.inStoryMode)
				yield return null;
			
			//intro screen text
			yield return new WaitForSeconds(1);
			SoundManager.Instance.playSFX("boom1");
			chapterNameText.SetActive(true);
			yield return new WaitForSeconds(2);
		}

		// Stage names containing "6" do not start the main menu music.
		if(!stageName.Contains("6"))
			SoundManager.Instance.playOST("MainMenu");


		// Restart is checked first, so when both flags are set the same level restarts.
		if(PersistantObj.Instance.restartLevel)
		{
			activateMenu = true;
			mainMenu.StartGame(PersistantObj.Instance.levelName);
		}
		else if(PersistantObj.Instance.playNextLevel)	//skip straight to the next level!
		{
			activateMenu = true;
			mainMenu.StartGame(PersistantObj.Instance.nextLevelName);
			PersistantObj.Instance.SetLevelStrings();
		}
		else if(PersistantObj.Instance.skipTitle)
		{
			activateMenu = false;
			Debug.Log(ChartboostSDK.Chartboost.hasInterstitial(ChartboostSDK.CBLocation.GameScreen));
			StartCoroutine(SoundManager.Instance.fadeOutMusic(0.5f, false));
			
			ChartboostSDK.Chartboost.showInterstitial(ChartboostSDK.CBLocation.GameScreen);
			Debug.Log(SystemInfo.deviceUniqueIdentifier);
		}

		// Alpha falls by 0.05 per frame, so from 1 the overlay clears in about 20 frames.
		Color color = black.renderer.material.color;
		while(black.renderer.material.color.a > 0){
			color.a -= 0.05f;
			black.renderer.material.color = color;
			// The chapter text gets the same color so it fades with the overlay.
			chapterNameText.guiText.material.color = color;
			yield return new WaitForEndOfFrame();
		}
		black.SetActive(false);
		chapterNameText.SetActive(false);
		activateMenu = true;
		// Flags are cleared only after the fade, after StartGame above has already read the level
		// names.
		PersistantObj.Instance.playNextLevel = false;
		PersistantObj.Instance.restartLevel = false;
		PersistantObj.Instance.gotoMainMenu = false;
	}
	
	/// <summary>
	/// Stores fastFade as skipTitle so the next scene's intro skips its title sequence.
	/// </summary>
	public IEnumerator chapterOutro(string nextStage, float endTime = 0.1f, bool fastFade = false)
	{
		PersistantObj.Instance.skipTitle = fastFade; 
		StartCoroutine(SoundManager.Instance.fadeOutMusic(endTime, true));
		// Waits for the full fade before changing scenes.
		yield return StartCoroutine(FadeToBlack(endTime));
		
		// Undoes the 0.1 time scale set by PlayerDeath so the next scene runs at normal speed.
		if(Time.timeScale < 1)
			Time.timeScale = 1;
			
		if(nextStage == "Quit")
			Application.Quit();
		else
		{
			// Death branch stays in this scene: shows a random hint for 5 seconds, then the
			// results window with zero score and stars, or the survival score when a survival
			// director exists.
			if(Player.Instance && Player.Instance.iDied && !PersistantObj.Instance.restartLevel && !PersistantObj.Instance.gotoMainMenu)
			{
				yield return new WaitForSeconds(1);
				
				AIDirector.Instance.clearEnemies();
				hintText.text = Hints.retreiveQuote();
				hintText.Commit();
				hintText.gameObject.SetActive(true);
				yield return new WaitForSeconds(5);
				hintText.gameObject.SetActive( false);
				
				if(!SurvivalDirector.Instance)
					tk2dUIExtNavigationManager.Instance.Navigate("WindowCompleted", new Dictionary<string, object> {{"score", 0},{"numStars", 0}}, tk2dUIExtNavigationManager.SlideDirection.Left, tk2dUIExtNavigationManager.SlideDirection.Right);
				else
					SurvivalDirector.Instance.DisplaySurvivalScore();
			}
			else
			{
				Resources.UnloadUnusedAssets();
				Handheld.StartActivityIndicator();
				yield return new WaitForEndOfFrame();
				
				// Second underscore part, lowercased, picks the level data: "2_Fire_Stage" gives
				// "fire"; names without an underscore skip this.
				if(nextStage.Split('_').Length > 1)
					GameDataManager.Instance.loadLevels(nextStage.Split('_')[1].ToLower());
				Application.LoadLevel(nextStage);
			}
		}
	}
	
	/// <summary>
	/// endTime is the alpha step per frame, not a duration: 0.1 takes about 10 frames, 0.01 about
	/// 100; it must be positive for the loop to end.
	/// </summary>
	public IEnumerator FadeToBlack(float endTime = 0.1f)
	{
		black.SetActive(true);
		Color color = black.renderer.material.color;

		while(black.renderer.material.color.a < 1){
			color.a += endTime;
			black.renderer.material.color = color;
			yield return new WaitForEndOfFrame();
		}
	}


	/// <summary>
	/// With no queued level name it loads nextStageName; otherwise it reloads this stage with
	/// playNextLevel set so the intro starts the queued level.
	/// </summary>
	public IEnumerator NextLevel()
	{
		yield return null; 
		if(string.IsNullOrEmpty(PersistantObj.Instance.nextLevelName))
			StartCoroutine(chapterOutro(nextStageName));
		else
		{
			PersistantObj.Instance.playNextLevel = true;
			StartCoroutine(chapterOutro(stageName, 0.1f, true));
		}
	}
	
	/// <summary>
	/// Reloads this scene; the intro then sees restartLevel and starts PersistantObj's levelName
	/// again.
	/// </summary>
	public IEnumerator RestartLevel()
	{
		yield return null; 
		PersistantObj.Instance.restartLevel = true;
		StartCoroutine(chapterOutro(stageName, 0.1f, true));
	}
	
	
	void Update()
	{
		if(inPlay)
		{
			timer+=Time.deltaTime;
			// Format "0" rounds, so 12.6 seconds shows as "13".
			timerText.text = timer.ToString("0");
			timerText.Commit();
			MissionManager.Instance.TimeAttack(Mathf.RoundToInt(timer));
		}
	}
	
	/// <summary>
	/// Registers six properties on ach, each starting at 0 and compared with "&gt;" against its
	/// threshold.
	/// </summary>
	public void loadAchievements()
	{
		ach.defineProperty ("combo10", 0, ">", 10);
		ach.defineProperty ("combo30", 0, ">", 30);
		ach.defineProperty ("combo50", 0, ">", 50);

		ach.defineProperty ("air10", 0, ">", 10);
		ach.defineProperty ("air20", 0, ">", 20);
		ach.defineProperty ("air30", 0, ">", 30);
	}
	
	


	/// <summary>
	/// Saving false lets Start attempt sign-in on the next launch; failure and sign-out save true
	/// so it is skipped.
	/// </summary>
	public void OnSignIn() 
	{ 
		SavedData.Instance.saveRejection(false);
	} 

	public void OnSignInFailed() 
	{ 
		SavedData.Instance.saveRejection(true); 
		Debug.Log("SIGNED IN FAILED!!!");
	}

	public void OnSignOut() 
	{ 
		SavedData.Instance.saveRejection(true); 
	}
	
	/// <summary>
	/// Same mapping as Start, rerun on death so a difficulty change since Start is picked up.
	/// </summary>
	void checkStageNameSuffix()
	{
		if(Instance.currentDifficulty == DifficultyLevel.NORMAL)
			stageNameSuffix = "_Normal";
		if(Instance.currentDifficulty == DifficultyLevel.HARD)
			stageNameSuffix = "_Hard";
		if(Instance.currentDifficulty == DifficultyLevel.CRAZY)
			stageNameSuffix = "_Crazy";
	}
	
	/// <summary>
	/// Returns an empty string and logs an error when the difficulty matches none of the three.
	/// </summary>
	public static string GetStageNameSuffix()
	{
		if(Instance.currentDifficulty == DifficultyLevel.NORMAL)
			return "_Normal";
		if(Instance.currentDifficulty == DifficultyLevel.HARD)
			return "_Hard";
		if(Instance.currentDifficulty == DifficultyLevel.CRAZY)
			return "_Crazy";
			
		Debug.LogError("Could not return suffix, meaning we don't have a difficulty level...");
		return string.Empty;
	}
	
	/// <summary>
	/// Credits the survival mission, stops the timer, slows time to 0.1, ends survival mode, then
	/// fades at 0.01 per frame (about 100 frames) with fastFade set.
	/// </summary>
	public void PlayerDeath()
	{
		GameplayUI.Instance.UpdateMissionBars(1, Mission_Type.SURVIVAL);
		inPlay = false;
		checkStageNameSuffix();
		Time.timeScale = 0.1f;
		if(SurvivalDirector.Instance)
			SurvivalDirector.Instance.EndSurvival();
		StartCoroutine(chapterOutro(stageName, 0.01f, true));
	}
}

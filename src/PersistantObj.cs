/*
 * Keeps level bookkeeping and ad callbacks alive across scene loads. Awake publishes the instance,
 * starts the Facebook SDK and subscribes to Chartboost interstitial events; Start marks the object
 * to survive loads. Each interstitial outcome, whether failure, dismiss, close or click, restores
 * the music and re-enables the menu.
 */
using UnityEngine;
using System.Collections.Generic;

public class PersistantObj : MonoBehaviour {
	
    public Dictionary<string,string> nextLevels = new Dictionary<string, string>();
    public Dictionary<string,string> previousLevels = new Dictionary<string, string>();
    public string CurrentLevel;
    
	public string levelName;
    public string nextLevelName;
    public bool skipTitle = false;
    
    public bool restartLevel = false;
    public bool playNextLevel = false;
    public bool gotoMainMenu = false;
    
    Facebook.InitDelegate facebookInitComplete;
	Facebook.HideUnityDelegate facebookHide;
    
    /// <summary>
    /// Set by Awake; an instance created later replaces it.
    /// </summary>
    public static	PersistantObj Instance{
    				get;
    				private set;
    			}
    void Awake ()
	{
		Instance = this;
		FB.Init(facebookInitComplete,facebookHide);		
  		// The handlers stay subscribed for the object's lifetime; this class never removes them.
  		ChartboostSDK.Chartboost.didFailToLoadInterstitial += didFailToLoadInterstitial;
  		ChartboostSDK.Chartboost.didDismissInterstitial += didDismissInterstitial;
  		ChartboostSDK.Chartboost.didCloseInterstitial += didCloseInterstitial;
  		ChartboostSDK.Chartboost.didClickInterstitial += didClickInterstitial;
	}
	// Use this for initialization
	void Start () {
		DontDestroyOnLoad(this.gameObject);
    }
    
    /// <summary>
    /// Advances one level along nextLevels: if nextLevelName is "A" and nextLevels maps "A" to "B",
    /// afterwards levelName is "A" and nextLevelName is "B". A name with no entry throws
    /// KeyNotFoundException.
    /// </summary>
    public void SetLevelStrings(){
        levelName = nextLevelName;
        nextLevelName = nextLevels[levelName];
    }
    
    void didFailToLoadInterstitial(ChartboostSDK.CBLocation location, ChartboostSDK.CBImpressionError error) {
  		Debug.Log(string.Format("didFailToLoadInterstitial: {0} at location {1}", error, location));
  		SoundManager.Instance.StopFadeoutAndMaxVolume();
  		GameDirector.Instance.activateMenu = true;
  	}

  	void didDismissInterstitial(ChartboostSDK.CBLocation location) {
  		SoundManager.Instance.StopFadeoutAndMaxVolume();
  		GameDirector.Instance.activateMenu = true;
  		Debug.Log("didDismissInterstitial: " + location);
  	}

  	void didCloseInterstitial(ChartboostSDK.CBLocation location) {
  		SoundManager.Instance.StopFadeoutAndMaxVolume();
  		GameDirector.Instance.activateMenu = true;
  		Debug.Log("didCloseInterstitial: " + location);
  	}

  	void didClickInterstitial(ChartboostSDK.CBLocation location) {
  		SoundManager.Instance.StopFadeoutAndMaxVolume();
  		GameDirector.Instance.activateMenu = true;
  		Debug.Log("didClickInterstitial: " + location);
  	}
}

/*
 * Plays the opening of the title scene and then loads the stage the player last reached. Start
 * applies the saved music setting and launches IntroSequence, which shows the logo, runs
 * TextFadeIn (which runs textFlare alongside it), fades the music and picks the scene from the
 * saved stage string.
 */
using UnityEngine;
using System.Collections;

public class LevelSelect : MonoBehaviour
{

	public GameObject bisong;
	public GameObject chapterNameText;
	public GameObject black;
	
	public LensFlare flare;
	
	// Use this for initialization
	void Start ()
	{	
		// bool.Parse accepts only "True" or "False" in any letter case and throws on anything
		// else, including null.
		SoundManager.Instance.musicEnabled =  bool.Parse (SavedData.Instance.loadMusic());
		StartCoroutine("IntroSequence");
	}
	
	IEnumerator IntroSequence()
	{
		SoundManager.Instance.playOST("Intro");
		bisong.SetActive(true);
		
		// With skipTitleSequence set, the logo is switched on and off in the same frame, and the
		// chapter text and music fade are skipped.
		if (!DebugConfiguration.Instance.skipTitleSequence)
		{
			yield return new WaitForSeconds (2f);
		}
		bisong.SetActive(false);
		if (!DebugConfiguration.Instance.skipTitleSequence)
		{
		yield return StartCoroutine("TextFadeIn");
		yield return StartCoroutine(SoundManager.Instance.fadeOutMusic(0.05f,true));
		}
		
		Debug.Log(SavedData.Instance.loadStage());
		
		Handheld.StartActivityIndicator();
		yield return new WaitForEndOfFrame();
		// Stages "1" to "5" load their data set and then their scene; any other saved value, empty
		// included, resets the unlocked list to the tutorial alone and loads it.
		switch (SavedData.Instance.loadStage())
		{
			case "1": GameDataManager.Instance.loadLevels("rain"); Application.LoadLevel("1_Rain_Stage"); break;		
			case "2": GameDataManager.Instance.loadLevels("fire"); Application.LoadLevel("2_Fire_Stage"); break;
			case "3": GameDataManager.Instance.loadLevels("ice"); Application.LoadLevel("3_Ice_Stage"); break;
			case "4": GameDataManager.Instance.loadLevels("lightning"); Application.LoadLevel("4_Lightning_Stage"); break;
			case "5": GameDataManager.Instance.loadLevels("survival"); Application.LoadLevel("5_Survival_Stage"); break;
			default: SavedData.Instance.saveUnlockedStages(new System.Collections.Generic.List<string>(){"0_Tutorial_Stage"}); GameDataManager.Instance.loadLevels("tutorial"); Application.LoadLevel("0_Tutorial_Stage"); break;
		}
	}
	      
	IEnumerator TextFadeIn()
	{
		yield return new WaitForSeconds (1f);
		StartCoroutine(textFlare());
 		chapterNameText.SetActive(true);
        var renderers= chapterNameText.GetComponentsInChildren<tk2dSprite>();
        float a = 0;
        // Alpha rises by 0.1 per frame, so the fade-in takes about ten frames; the fade-out below
        // steps by 0.05 and takes about twenty.
        while(a < 1){
              foreach(var r in renderers){
                r.color = new Color(1, 1, 1, a);   
              }
			chapterNameText.guiText.material.color = new Color(1, 1, 1, a);
            a += 0.1f;
            yield return new WaitForEndOfFrame();        
        }

        yield return new WaitForSeconds (3);

        while(a > 0){
          foreach(var r in renderers){
            r.color = new Color(1, 1, 1, a);
          }
		chapterNameText.guiText.material.color = new Color(1, 1, 1, a);
            a -= 0.05f;
            yield return new WaitForEndOfFrame();        
        }
 	chapterNameText.SetActive(false);
		
	}
	
	void Update()
	{
		flare.transform.position -= new Vector3(0.001f,0,0);
	}
	
	IEnumerator textFlare(){
	
	flare.gameObject.SetActive(true);
	
	Vector3 cachedFlarePosition = flare.transform.position;
	
	flare.brightness = 0;
	
	// Steps of 0.016 reach 0.16 in about ten frames; falling by 0.015 takes eleven steps and can
	// end just below zero.
	while (flare.brightness < 0.16f)
	{
		flare.brightness += 0.016f;
		yield return new WaitForEndOfFrame();
	}	
	
	yield return new WaitForSeconds ( 3 );
	
	while (flare.brightness > 0)
	{
		flare.brightness -= 0.015f;
		yield return new WaitForEndOfFrame();
	}
	
	// Restores the position saved at the start, undoing the leftward drift Update added every
	// frame meanwhile.
	flare.transform.position = cachedFlarePosition;
	
	flare.gameObject.SetActive(false);	
	}
	
}

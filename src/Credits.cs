/*
 * Plays the credits scene. Music starts, each credit object fades in and out in turn, then the
 * music fades, an achievement unlock is requested and the scene named by
 * PersistantObj.Instance.CurrentLevel loads. On Android, the back key or a one-finger tap skips
 * straight to that scene.
 */
using UnityEngine;
using System.Collections;
using System.Timers;

public class Credits : MonoBehaviour {
    public GameObject rennelio;
    public GameObject programmer;
    public GameObject voice;
    public GameObject music;
    public GameObject testers;
    public GameObject touchCombat;
    public GameObject thanks;
    public GameObject memory;
    public GameObject copyright;
    public GameObject black;
    // Use this for initialization
    void Start () { 
        SoundManager.Instance.musicEnabled = bool.Parse(SavedData.Instance.loadMusic());
        SoundManager.Instance.playOST("MainMenu");
        StartCoroutine("CreditSequence"); 
	}
	
	// Update is called once per frame    
    void Update () 
    {
        if (Application.platform == RuntimePlatform.Android && (Input.GetKeyUp(KeyCode.Escape)
             || (Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Ended))) 
        {
            Debug.Log("GOING BACK TO " + PersistantObj.Instance.CurrentLevel);
            // For a name such as 5_Survival_Stage, the second underscore part, lower-cased to
            // survival, goes to loadLevels so the next and previous level links are rebuilt before
            // loading; a name without an underscore skips this step.
            if(PersistantObj.Instance.CurrentLevel.Split('_').Length >1)
            {
                
                Debug.Log(PersistantObj.Instance.CurrentLevel.Split('_')[1].ToLower());
                GameDataManager.Instance.loadLevels(PersistantObj.Instance.CurrentLevel.Split('_')[1].ToLower());
            }
            Application.LoadLevel(PersistantObj.Instance.CurrentLevel);
        }
	}

    IEnumerator CreditSequence() {
        // Each yield waits for one object's whole fade (a 1 second delay, the fade-in, a 3 second
        // hold and the fade-out), so the entries appear one after another.
        yield return StartCoroutine("TextFadeIn", touchCombat.transform);
        yield return StartCoroutine("TextFadeIn", rennelio.transform);
        yield return StartCoroutine("TextFadeIn", programmer.transform);
        yield return StartCoroutine("TextFadeIn", voice.transform);
        yield return StartCoroutine("TextFadeIn", music.transform);
        yield return StartCoroutine("TextFadeIn", testers.transform);
        yield return StartCoroutine("TextFadeIn", thanks.transform);
        yield return StartCoroutine("TextFadeIn", memory.transform);
        yield return StartCoroutine("TextFadeIn", copyright.transform);
        yield return StartCoroutine(SoundManager.Instance.fadeOutMusic(0.01f,true)); 
        GoogleGamesBinding.DoUnlockAchievement("YOUR_ACHIEVEMENT_ID");
        if (PersistantObj.Instance.CurrentLevel.Split('_').Length > 1) {
            Debug.Log(PersistantObj.Instance.CurrentLevel.Split('_')[1].ToLower());
            GameDataManager.Instance.loadLevels(PersistantObj.Instance.CurrentLevel.Split('_')[1].ToLower());
        }
        // The activity indicator is shown and one frame is let through before the scene load.
        Handheld.StartActivityIndicator();
        yield return new WaitForEndOfFrame();
        Application.LoadLevel(PersistantObj.Instance.CurrentLevel);
    }

    IEnumerator TextFadeIn(Transform text) {
        yield return new WaitForSeconds(1);
        text.gameObject.SetActive(true);
        GUIText[] renderers = text.GetComponentsInChildren<GUIText>();
        float i = 0;
        // Alpha rises by 0.05 per frame, so the fade-in takes about 20 frames; the fade-out below
        // steps the same value back down.
        while (i < 1) {
            foreach (GUIText r in renderers) {
                r.material.color = new Color(1f, 1f, 1f, i);
            }
            i += 0.05f;
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForSeconds(3);
        while (i > 0) {
            foreach (GUIText r in renderers) {
                r.material.color = new Color(1f, 1f, 1f, i);
            }
            i -= 0.05f;
            yield return new WaitForEndOfFrame();
        }
        text.gameObject.SetActive(false);
    }
}

/*
 * Runs the options overlay spawned from the main menu: it attaches itself under the main menu,
 * shows the current sound and difficulty settings, toggles or cycles them on button presses, and
 * closes on the Android back key. Closing tells MainMenu to clear its overlay flag before the
 * overlay is destroyed.
 */
using UnityEngine;


public class OptionsMenu : MonoBehaviour
{
	public tk2dTextMesh soundText;
	public tk2dTextMesh difficultyText;

	// Use this for initialization
	void Start ()
	{
		// GameObject.Find returns null when the path is absent, which makes this line throw.
		this.transform.parent = GameObject.Find("UICam/MainMenu").transform;
		this.transform.localPosition = new Vector3(-1194.9f,284.3f,-0.5f);
		// The label is changed only when sound is off, so the prefab's own text stands for the on
		// state.
		if (!SoundManager.Instance.soundEnabled){
			soundText.text = "OFF";
			soundText.Commit();
		}
		loadDifficultyText();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (Application.platform == RuntimePlatform.Android && Input.GetKeyUp(KeyCode.Escape))
		{
			this.CloseMenu();
		}
	}
	
	public void SoundOption(){
        if (SoundManager.Instance.soundEnabled){
            SoundManager.Instance.disableSound();
            soundText.text = "OFF";
            soundText.Commit();
        }else{
            SoundManager.Instance.enableSound();
            soundText.text = "ON";
            soundText.Commit();
        }
    }
    
    public void SetDifficulty(){
    	// Cycles NORMAL, HARD, CRAZY and back to NORMAL; the new level is assigned before
    	// saveDifficulty, which takes no argument. Any other level is left unchanged.
    	if (GameDirector.Instance.currentDifficulty == DifficultyLevel.NORMAL)
    	{
    		Debug.Log("HARD");
    		GameDirector.Instance.currentDifficulty = DifficultyLevel.HARD;
    		SavedData.Instance.saveDifficulty();
    		difficultyText.text = "HARD";
    		difficultyText.Commit();
    	}
    	else if (GameDirector.Instance.currentDifficulty == DifficultyLevel.HARD)
    	{
    		Debug.Log("CRAZY");
    		GameDirector.Instance.currentDifficulty = DifficultyLevel.CRAZY;
    		SavedData.Instance.saveDifficulty();
    		difficultyText.text = "GODS MUST BE CRAZY";
    		difficultyText.Commit();
    	}
    	else if (GameDirector.Instance.currentDifficulty == DifficultyLevel.CRAZY)
    	{
    		Debug.Log("NORMAL");
    		GameDirector.Instance.currentDifficulty = DifficultyLevel.NORMAL;
    		SavedData.Instance.saveDifficulty();
    		difficultyText.text = "NORMAL";
    		difficultyText.Commit();
    	}
    }
    
    void loadDifficultyText(){
    	if (GameDirector.Instance.currentDifficulty == DifficultyLevel.NORMAL)
    	{
    		difficultyText.text = "NORMAL";
    		difficultyText.Commit();
    	}
    	else if (GameDirector.Instance.currentDifficulty == DifficultyLevel.HARD)
    	{
    		difficultyText.text = "HARD";
    		difficultyText.Commit();
    	}
    	else if (GameDirector.Instance.currentDifficulty == DifficultyLevel.CRAZY)
    	{
    		difficultyText.text = "GODS MUST BE CRAZY";
    		difficultyText.Commit();
    	}
    }

    public void CloseMenu(){
		// Reaches MainMenu.RemoveUIOverlay because Start parented this object under the main menu;
		// without it the overlay-gated main menu buttons stay inert.
		this.SendMessageUpwards("RemoveUIOverlay");
		Destroy (this.gameObject);
    }
}

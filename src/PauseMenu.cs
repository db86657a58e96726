/*
 * Pause overlay: on start it attaches under the UI camera, nearly freezes game time, syncs the
 * sound label and tells the player to pause; ResumeGame undoes the time and player changes.
 */
using UnityEngine;

public class PauseMenu : MonoBehaviour
{
	public tk2dTextMesh soundText;

	// Use this for initialization
	void Start ()
	{
		this.transform.parent = GameObject.Find("UICam").transform;
		this.transform.localPosition = new Vector3(0,0,9.7f);
		Time.timeScale = 0.000000000001f;
		if (!SoundManager.Instance.soundEnabled){
			soundText.text = "OFF";
			soundText.Commit();
		}
		Player.Instance.OnPauseGame();
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	
	
	public void ResumeGame(){
		// Unity defers Destroy to the end of the frame, so the lines after it still run.
		Destroy(this.gameObject);
		Time.timeScale = 1;
		Player.Instance.OnResumeGame();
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

    public void Quit(){
		StartCoroutine(GameDirector.Instance.chapterOutro(GameDirector.Instance.stageName,0.1f,false));
    }
	
	public void HideWindow(){
		// Leaves the time scale and the player's paused state as they are.
		Destroy(this.gameObject);
	}
}

/*
 * Scripts the final cutscene. With controls locked, BackInTime fires a shot and opens a vortex
 * ahead of the player, then walks the player into it and hides the sprite. It then plays a lens
 * flare sweep and hands off to the credits, with the survival stage stored as the level to return
 * to.
 */
using UnityEngine;
using System.Collections;

public class EndSequence : MonoBehaviour {
    public string stageName;
    public string nextStageName;
    public string previousStageName;    
    public GameObject black;
    public GameObject chapterNameText;
    tk2dSpriteAnimator player;
    public LensFlare flare;

	// Use this for initialization
	void Start () {
        Player.Instance.lockControls(true);
        StartCoroutine("BackInTime");
        SoundManager.Instance.playSFX("thunder");
	}
	
	// Update is called once per frame
	void Update () {
        // Because controls are locked again every frame, the unlock in BackInTime lasts only for
        // the moveRight call in that same frame.
        Player.Instance.lockControls(true);
	}
    
    IEnumerator BackInTime() {
        yield return new WaitForSeconds(5);
        player = Player.Instance.getGuyMan();
        player.Play("Gun1");
        SoundManager.Instance.playSFX("gun1");
        yield return new WaitForSeconds(0.1f);
        GameObject vortex = Instantiate(Resources.Load("Prefabs/Vortex", typeof(GameObject))) as GameObject;
        // Parenting to the player places the vortex at (6, 2, 0) relative to the player;
        // reparenting keeps that world spot but stops it following the player.
        vortex.transform.parent = player.transform;
        vortex.transform.localPosition = new Vector3(6, 2, 0);
        vortex.transform.parent = transform;
        yield return new WaitForSeconds(3);
        Player.Instance.lockControls(false);        
        Player.Instance.moveRight(6);
        yield return new WaitForSeconds(0.5f);
        player.renderer.enabled = false;
        SoundManager.Instance.playSFX("boom1");
        SoundManager.Instance.playSFX("Counter");
        yield return StartCoroutine("lensFlareFX");
        yield return new WaitForSeconds(3);
        PersistantObj.Instance.CurrentLevel = "5_Survival_Stage";       
        StartCoroutine(GameDirector.Instance.chapterOutro("Credits", 0.05f,false));
    }
    
    IEnumerator lensFlareFX() {
        flare.gameObject.SetActive(true);
        Vector3 flarePosition = new Vector3(0.2f,0,0);
        Vector3 cachedFlarePosition = flare.transform.position;
        flare.brightness = 0.2f;
        // Brightness drops by 0.01 per frame from 0.2, which takes about 20 frames, while the
        // flare slides 0.2 units right each frame; its position is restored afterwards.
        while(flare.brightness > 0)
        {
            flare.brightness -= 0.01f;
            flare.transform.position += flarePosition;
            yield return new WaitForEndOfFrame();
        }
        flare.transform.position = cachedFlarePosition;
        flare.gameObject.SetActive(false);
    }
}

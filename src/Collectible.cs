/*
 * Health orb that the player collects by tapping, and that also fades out five seconds after it
 * appears. Update casts a ray from the end of the first touch and sends Collect to whatever it
 * hits. Collecting heals 10 when health is below 100 percent, otherwise it raises the score
 * multiplier.
 */
using UnityEngine;
using System.Collections;

public class Collectible : MonoBehaviour {

	tk2dSpriteAnimator 		guyMan;

	bool					collecting;

	void Start () {
		guyMan = GetComponent<tk2dSpriteAnimator>();
		StartCoroutine("lifeSpan");
	}
	
	void Update () {
		if(Input.touchCount > 0){
			if(Input.GetTouch(0).phase == TouchPhase.Ended){
				Ray ray = Player.Instance.my2DCamera.myCamera.ScreenPointToRay(Input.GetTouch(0).position);
				RaycastHit hit;
				if(Physics.Raycast(ray, out hit)){
					hit.transform.SendMessage("Collect",SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}

	public IEnumerator Collect(){
		if(!collecting){
			Player.Instance.startDash = false;
			SoundManager.Instance.playSFX("OrbPickup");
			collecting = true;
			if(Player.Instance.HealthPercentage() <100){
				Player.Instance.setHealth (10);
			}else{
				ScoreManager.Instance.addMultiplier(0.5f);
			}

			guyMan.Play("OrbCollect");

			yield return new WaitForSeconds(0.5f);
			collecting = false;
			gameObject.SetActive(false);
		}
	}

	
	IEnumerator lifeSpan(){
		yield return new WaitForSeconds(5f);
		guyMan.Play("OrbCollect");
		yield return new WaitForSeconds(0.5f);
		gameObject.SetActive(false);
	}

	/// <summary>
	/// On reuse, the orb restarts its float animation and its lifetime. On the first enable guyMan
	/// is still unset, so Start does this instead.
	/// </summary>
	void OnEnable(){
		// A collect cut short when the orb went away must not block the next one.
		collecting = false;
		if(guyMan){
			guyMan.Play("OrbFloat");
			StartCoroutine("lifeSpan");
		}
	}

}

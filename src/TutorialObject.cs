/*
 * Drives one clone of the tutorial prefab, which is either a hittable dummy or, once PlayAnimation
 * is called, a hint that ignores hits. Start parents it under the GameObject named TutorialManager
 * and sets 50 health. Update applies falling and a ground clamp, and Hit applies damage after a
 * short hit-stop and reports a death upward with SendMessageUpwards.
 */
using UnityEngine;
using System.Collections;

public class TutorialObject : MonoBehaviour {
	
	public tk2dSpriteAnimator myAnim;
	
	public GameObject orb;
	
	
	private int health;
	
	/// <summary>
	/// Cleared by PlayAnimation; hints skip gravity and ignore hits.
	/// </summary>
	private bool isDummy = true;
	
	private bool dying;
	
	private float gravity;
	/// <summary>
	/// Downward speed per frame. Update subtracts it from y, so the negative jump powers lift the
	/// dummy until gravity turns it positive.
	/// </summary>
	private float yspeed;
	private bool onGround;
	
	private float lightJumpPower = -0.1f;
	/// <summary>
	/// At gravity 0.6 per second, a heavy launch of -0.4 stops rising after about 0.67 s, and a
	/// light one after about 0.17 s.
	/// </summary>
	private float heavyJumpPower = -0.4f;
	
	void Start ()
	{
		transform.parent = GameObject.Find("TutorialManager").transform;
		health = 50;
		gravity = 0.6f;
	}
	
	void Update ()
	{
		
		if(!onGround && isDummy)
		{
			transform.position = new Vector3(transform.position.x,transform.position.y-yspeed,transform.position.z);
			yspeed+=gravity*Time.deltaTime;
		}
		// Runs for hints too, so any clone below groundY is snapped up to it.
		if(transform.position.y <= AIDirector.Instance.groundY)
		{
			transform.position = new Vector3(transform.position.x,AIDirector.Instance.groundY,transform.position.z);
			onGround = true;
		}
		
		
	}

	IEnumerator Hit(HitEvent h)
	{
		if(isDummy && !dying)
		{
			spawnFX(h);
			
			
			// Hit-stop: WaitForSeconds is scaled, so 0.01 s at scale 0.1 lasts about 0.1 real
			// seconds.
			Time.timeScale = 0.1f;
			yield return new WaitForSeconds(0.01f);
			Time.timeScale = 1;
			health-= h.damage;
			if(Player.Instance.enableSuperCharge)
			{
				health = 0;
			}
			
			// ANIM
			myAnim.Play("DummyHit");
			
			ScoreManager.Instance.addNormal(h.damageType);
			
			if(health<=0 && !dying)
			{
				
				// A hit that waited out its hit-stop after another hit's death does not report it again.
				dying = true;
				myAnim.Play("DummyDeath");
				
				SendMessageUpwards("UpdateEnemyDeath");

				Destroy(gameObject,0.9f);
				
				GameObject fx = CFX_SpawnSystem.GetNextObject(orb,true);
				if(fx)
				{
					fx.transform.position = new Vector3(transform.position.x,transform.position.y+2,transform.position.z);
				}
				
				yield break;
			}
			
			// Launches only when the player is going up or the dummy is already airborne.
			if(Player.Instance.goingUp || !onGround)
			{
				AirHit();
			}
			
		}
	}
	
	private void spawnFX(HitEvent h)
	{
		// CAMERA SHAKE
		Player.Instance.camShake.camShake(0.003f,0.001f);
		
		// DAMAGE PARTICLES
		GameObject fx = CFX_SpawnSystem.GetNextObject(h.hitFX,true);
		fx.transform.position = new Vector3(transform.position.x,transform.position.y+2,transform.position.z);
		
	}
	
	void AirHit()
	{
		// Each air hit costs 250 health on top of the hit's damage.
		health -= 250;
		if(!Player.Instance.combatant.goingUp)
		{
			yspeed = lightJumpPower;
		}
		else
		{
			yspeed = heavyJumpPower;
		}
		onGround = false;
	}

	public void setHealth(int newHealth)
	{
		health = newHealth;
		Debug.Log("set healtho to:"+health);
	}
	
	public void PlayAnimation(string animName)
	{
		isDummy = false;
		myAnim.Play(animName);
	}
}

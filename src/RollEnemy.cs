/*
 * Runs one melee enemy that falls under gravity to the ground line, faces the player every frame
 * and, whenever it is idle on the ground, starts decisionMaker. After a random delay,
 * decisionMaker either starts an attack when the player is within attackRange or sets letsRoll,
 * which the next Update turns into a roll toward the player. Rolls and knockbacks share the same
 * dash state (startDash, dashVector, interpolator). A dash in progress blocks any new one. Hit and
 * SpecialHit lower health and launch, knock back or kill the enemy. Death reports the kill and
 * destroys the object.
 */
using UnityEngine;
using System.Collections;

public class RollEnemy : MonoBehaviour 
{
	private tk2dSpriteAnimator guyMan;
	private float gravity;
	private float yspeed;
	private bool onGround = false;
	
	public Player player;
	public bool statusEffect = false;
	
	private float dashSpeed = 0.8f;
	private bool startDash = false;
	private float interpolator;
	private Vector3 dashVector;
	public float maxRollDistance = 70f;
	
	private bool facingLeft = false;
	private bool isRolling = false;
	
	public int attackRange;
	private HitEvent he;
	private bool isAttacking = false;
	private bool letsRoll = false;
	
	public float maxDecisionTime;
	public float attackDamageWaitTime;
	public float attackRadius;
	private Vector3 shiftVector;
	
	public int health;
	private bool dying = false;
	public Vector3 center;
	public GameObject attackFX;
	public string soundFX;
	public GameObject orb;
	public GameObject spawnFXPrefab;
	private bool gamePaused = false;
	public string specialHitFX;
	private int comboHits = 0;
		
	public int attackPower;
	
	private float lightJumpPower = -0.1f;
	private float heavyJumpPower = -0.4f;

	void Awake()
	{
		// Runs before Start, so health is already scaled by difficulty when any hit arrives. Names
		// containing "Hado" outside a tutorial discard that result and take 500 times the
		// difficulty's integer value instead.
		health = (int) (health * GameDirector.Instance.currentDifficulty);
		if(name.Contains("Hado") && !TutorialManager.Instance)
			health = 500*(int)GameDirector.Instance.currentDifficulty;
	}
	// Use this for initialization
	void Start () 
	{
		// Keeps a copy of the spawn position; later movement does not change it.
		center = new Vector3(transform.position.x, transform.position.y, transform.position.z);
		guyMan = GetComponent<tk2dSpriteAnimator>();
		// Added to yspeed each second; yspeed is subtracted from y, so a positive yspeed falls and
		// a negative one rises.
		gravity = 0.5f;
		Spawn();
		player = GameObject.Find("GuyMan").GetComponent<Player>();
	
	}
	
	// Update is called once per frame
	void Update () 
	{	
		if(!onGround && !gamePaused)
		{
			transform.position = new Vector3(transform.position.x, transform.position.y - yspeed, transform.position.z);
			// A heavy launch at -0.4 reaches zero speed after 0.8 s of gravity and then falls.
			yspeed += gravity * Time.deltaTime;
		}
		//reactivate on ground
		if(transform.position.y <= AIDirector.Instance.groundY)
		{
			transform.position = new Vector3(transform.position.x, AIDirector.Instance.groundY,transform.position.z);
			onGround = true;
		}
		
		//rolling movement
		if(startDash && !gamePaused)
		{
			// At dashSpeed 0.8 the fraction reaches 1 after 1.25 s. Each frame Lerps from the
			// current position, so the motion eases out toward the target.
			if(interpolator < 1f)
			{
				interpolator += Time.deltaTime * dashSpeed;
			}
			
			// The dash ends only on an exact x match, which Lerp gives once the fraction reaches
			// 1.
			if(transform.position.x > dashVector.x || transform.position.x < dashVector.x)
			{
				transform.position = Vector3.Lerp(transform.position, dashVector, interpolator);
			}
			else
			{
				startDash = false;
			}
			//adjust proximity
			if((Mathf.Abs(transform.position.x - player.transform.position.x) < 2.5 && !guyMan.IsPlaying("HitFly"))
			   || (Mathf.Abs(transform.position.x - player.transform.position.x) < 0.5 && guyMan.IsPlaying("HitFly")) )
			{
				if(player.isSlideAttacking)
					player.startDash = false;
					
				startDash = false;				
			}			
		}
		
		// facingLeft means the enemy stands to the right of the player.
		if(transform.position.x > player.transform.position.x)
		{
			guyMan.Sprite.FlipX = false;
			facingLeft = true;
		}
		else
		{
			guyMan.Sprite.FlipX = true;
			facingLeft = false;
		}
		
		// Roll subtracts its distance from x, so a positive value moves left. Example facing left
		// with a gap of 10 and a maxRollDistance of 70: Roll(8) lands 2 units right of the player.
		// With a gap of 100, Roll(70) runs; the second check fails because 100 exceeds 70.
		if(letsRoll && onGround)
		{
			if(facingLeft)
			{
				// adjust to maximum distance
				if((transform.position.x - player.transform.position.x) > maxRollDistance)
				{
					Roll(maxRollDistance);
				}
			}
			
			//adjuest to enemtPosition
			if(facingLeft)
			{
				if((transform.position.x - player.transform.position.x) <= maxRollDistance)
				{
					Roll(transform.position.x - player.transform.position.x - 2f);
				}
			}
			
			// flip direction
			if(!facingLeft)
			{
				if((player.transform.position.x - transform.position.x) > maxRollDistance)
				{
					Roll(-maxRollDistance);
				}
			}
			
			//adjust to enemy position
			if(!facingLeft)
			{
				if((player.transform.position.x - transform.position.x) <= maxRollDistance)
				{
					Roll(-(player.transform.position.x - transform.position.x) + 2f);
				}
			}
			// Cleared in the same frame, so one decision yields at most one roll.
			letsRoll = false;
		}
		
		if(onGround)
		{	
			// Runs once the animator has stopped or, after landing, while HitAir is still playing.
			// It resets the attack and roll flags and queues the next decision.
			if(!guyMan.Playing || guyMan.IsPlaying("HitAir"))
			{
				letsRoll = false;
				isAttacking = false;
				guyMan.Play("Idle");
				StartCoroutine("decisionMaker");			
			}
		}		
	}
	
	/// <summary>
	/// Keeps the remaining dash offset but re-bases it on the destination. Example: x 10,
	/// dashVector.x 4, destination 20 gives a new target of 14.
	/// </summary>
	void MoveToBoundary(Vector3 destinationPosition)
	{
		Vector3 diff = transform.position-dashVector;
		dashVector = new Vector3(destinationPosition.x - diff.x,dashVector.y,dashVector.z);
	}
	
	IEnumerator decisionMaker()
	{
		// The wait is random, between 0.5 s and maxDecisionTime.
		yield return new WaitForSeconds(Random.Range(0.5f,maxDecisionTime));
		
		if(!dying)
		{
			//attack
			if((Mathf.Abs(transform.position.x - player.transform.position.x) <= attackRange) && !AIDirector.Instance.isExecution && onGround)
			{	
				if(statusEffect)
					StartCoroutine("StatusEffectAttack");
				else
					StartCoroutine("Attack");
				// While isAttacking is set, a normal hit does not interrupt the attack with the
				// Hit animation.
				isAttacking = true;
			}
			else
			{			
			//roll
				letsRoll = true;
			}
		}
	}
	
	void Spawn()
	{
		// onGround false lets Update drop the enemy from its spawn height.
		guyMan.Play("Spawn");
		onGround = false;
	}
	
	void Roll(float distance)
	{
		// Calls made while a dash is running are ignored.
		if(!startDash)
		{
			interpolator = 0f;	
			dashVector = transform.position;
			dashVector.x = transform.position.x - distance;	
			startDash = true;
			guyMan.Play("Roll");
		}		
	}
	
	void HitKnockBack(float distance)
	{
		StopCoroutine("Attack");
		SoundManager.Instance.playSFX(soundFX);
		ScoreManager.Instance.addHeavy();
		// When facing left the distance is negated, so the target becomes x + distance, away from
		// the player. Example: x 10 and distance 70 give a target of 80.
		if(facingLeft)
			distance *= -1f;
			
		// Sound and heavy score above are applied even when a dash already blocks the knockback.
		if(!startDash)
		{
			interpolator = 0f;	
			dashVector = transform.position;
			dashVector.x = transform.position.x - distance;	
			startDash = true;
			guyMan.Play("HitFly");	
			player.camShake.camShake(0.005f,0.001f);
		}		
	}
	
	/// <summary>
	/// Hits twice, 0.6 s apart, with different flags on the HitEvent. The sphere is placed 2 up and
	/// 2 toward the player at the moment each hit lands.
	/// </summary>
	IEnumerator StatusEffectAttack()
	{
		guyMan.Play("Attack");
		yield return new WaitForSeconds(0.5f);
		
		if(facingLeft)
		{
			shiftVector = new Vector3(-2,2,0);  
		}
		else
		{
			shiftVector = new Vector3(2,2,0);
		}
		
		he = new HitEvent((int)(attackPower* GameDirector.Instance.currentDifficulty), transform.position, attackFX, true, "MELEE");
		Collider[] hitColliders = Physics.OverlapSphere(transform.position+shiftVector, attackRadius);	
		
		for(int i = 0; i < hitColliders.Length; i++)
		{
			hitColliders[i].SendMessage("OnDamage",he,SendMessageOptions.DontRequireReceiver);
		}
		
		yield return new WaitForSeconds(0.6f);
		
		he = new HitEvent((int)(attackPower* GameDirector.Instance.currentDifficulty), transform.position, attackFX, false, "MELEE");
		hitColliders = Physics.OverlapSphere(transform.position+shiftVector, attackRadius);	
		
		for(int i = 0; i < hitColliders.Length; i++)
		{
			hitColliders[i].SendMessage("OnDamage",he,SendMessageOptions.DontRequireReceiver);
		}	
	}

	IEnumerator Attack()
	{
		guyMan.Play("Attack");
		// Built before the wait, so the event carries the position from when the attack started,
		// while the sphere uses the later position.
		he = new HitEvent((int)(attackPower* GameDirector.Instance.currentDifficulty), transform.position, attackFX, false, "MELEE");
		if(!TutorialManager.Instance || (TutorialManager.Instance && !TutorialManager.Instance.tutorialMode))
			yield return new WaitForSeconds(attackDamageWaitTime);	
		else if(TutorialManager.Instance.tutorialMode)
		{
			// In tutorial mode the attack lands 0.2 s earlier, then slows time. WaitForSeconds
			// counts scaled time, so 0.1 s at a scale of 0.1 lasts about one real second.
			yield return new WaitForSeconds(attackDamageWaitTime-0.2f);	
			Time.timeScale = 0.1f;
			yield return new WaitForSeconds(0.1f);
			Time.timeScale = 1f;
		}
		if(facingLeft)
		{
			shiftVector = new Vector3(-2,2,0);  
		}
		else
		{
			shiftVector = new Vector3(2,2,0);
		}
		
		Collider[] hitColliders = Physics.OverlapSphere(transform.position+shiftVector, attackRadius);
			
		for(int i = 0; i < hitColliders.Length; i++)
		{
			hitColliders[i].SendMessage("OnDamage",he,SendMessageOptions.DontRequireReceiver);
		}	
	}
	
	IEnumerator Hit(HitEvent h)
	{	
		// Runs even while dying, pushing the enemy out before anything else.
		modifyPosition();
		
		if(!dying)
		{
			// Stops a fast player dash and this enemy's dash together.
			if(player.startDash && onGround && player.dashSpeed > 1f)
			{
				player.startDash = false;
				startDash = false;
			}
			
			spawnFX(h);
			
			// Hitstop: 0.01 s at a time scale of 0.1 is about 0.1 real seconds.
			Time.timeScale = 0.1f;
			yield return new WaitForSeconds(0.01f);
			Time.timeScale = 1f;
			
			// MissionManager decides from onGround whether damage counts. The score and combo
			// below still rise either way.
			if(MissionManager.Instance.AirDamage(onGround))
			{
				health -= h.damage;
			}
			else
			{
				Debug.Log("No DAMAGE!");
			}
			
			ScoreManager.Instance.addNormal(h.damageType);
			comboHits++;
			// Health is clamped to zero and the dying flag blocks a second Death.
			if(health <= 0 && !dying)
			{
				dying = true;
				health = 0;
				StartCoroutine("Death");
			}
			else if(player.goingUp || !player.onGround) //AIR HIT
			{
				AirHit();
			}
			else	//BASIC HIT
			{
				//FINAL HIT
				if(player.combatant.finalAttack)
				{
					// comboHits is already incremented, so without counter2 the knockback comes on
					// the fourth hit since the last reset. It is reset only here.
					if(player.counter2 || comboHits > 3)
					{
						Time.timeScale = 0.1f;
						yield return new WaitForSeconds(0.01f);
						Time.timeScale = 1f;
						HitKnockBack(maxRollDistance);
						comboHits = 0;
						yield break;
					}
				}
				
				//NORMAL HITS
				if(!isAttacking)
				{					
					StopCoroutine("Attack");
					StopCoroutine("StatusEffectAttack");
					guyMan.Play("Hit");
				}
			}
			
			
		}
	}
	
	/// <summary>
	/// Places the enemy exactly 2.5 units from the player when closer than 3. Example: a gap of 1
	/// moves it 1.5 away; a gap of 2.8 moves it 0.3 closer.
	/// </summary>
	void modifyPosition()
	{
		float dist = Mathf.Abs(transform.position.x - player.transform.position.x);
		if(dist < 3)
		{
			if(transform.position.x > player.transform.position.x)
				transform.position += new Vector3(2.5f-dist,0,0);
			else
				transform.position -= new Vector3(2.5f-dist,0,0);
		}
	}
	
	void spawnFX(HitEvent h)
	{
		player.camShake.camShake(0.003f,0.001f);
		GameObject obj = CFX_SpawnSystem.GetNextObject(h.hitFX, true);
		obj.transform.position = new Vector3(transform.position.x, transform.position.y + 2f, transform.position.z);
	}

	/// <summary>
	/// The air-kill count is taken before the Death animation, using whether the enemy was still
	/// airborne.
	/// </summary>
	IEnumerator Death()
	{	
		MissionManager.Instance.UpdateKillCount();
		if(!onGround)
		{
			AIDirector.Instance.updateAirEnemiesKilled();
			MissionManager.Instance.UpdateAirKill();
		}
		if(name.Contains("Hado") && !TutorialManager.Instance)
		{
			GoogleGamesBinding.DoUnlockAchievement("ACHIEVEMENT_ID_BOSS_DEFEATED");
		}
		SoundManager.Instance.playSFX(soundFX);
		ScoreManager.Instance.addNormal("MELEE");
		StopCoroutine("Attack");
		StopCoroutine("StatusEffectAttack");
		guyMan.Play("Death");
		// The count drops before UpdateEnemyWave so the wave logic sees this enemy as gone.
		AIDirector.Instance.currentEnemyCount --;
		
		AIDirector.Instance.UpdateEnemyWave();
		
		GameObject fx = CFX_SpawnSystem.GetNextObject(orb, true);
		if(fx)
		{
			fx.transform.position = new Vector3(transform.position.x, transform.position.y+2f, transform.position.z);	
		}
		// Leaves 0.6 s for the animation and orb before the object is destroyed.
		yield return new WaitForSeconds(0.6f);
		Destroy(gameObject);
	}
	
	IEnumerator SpecialHit()
	{
		// Does nothing outside an execution. Otherwise it deals a fixed 10 damage and knocks back
		// after 1.2 s, then checks for death.
		if(AIDirector.Instance.isExecution)
		{
			SoundManager.Instance.playSFX(specialHitFX);
			health -= 10;
			guyMan.Play("HitSpecial");
			yield return new WaitForSeconds(1.2f);
			HitKnockBack(maxRollDistance);
			if(health <= 0 && !dying)
			{
				dying = true;
				health = 0;
				yield return new WaitForSeconds(0.1f);
				StartCoroutine("Death");
			}
		}
	}
	
	private void AirHit()
	{
		StopCoroutine("Attack");
		StopCoroutine("StatusEffectAttack");
		//LOW
		if(!player.combatant.goingUp)
		{
			yspeed = lightJumpPower;
		}
		//HIGH
		else
		{
			yspeed = heavyJumpPower;
			ScoreManager.Instance.addMultiplier(0.2f);
		}
					
		//DOWN			 
		if(player.goingDown)
		{
			yspeed = -heavyJumpPower;
		}
		
		if(player.combatant.finalAttack)
		{
			StartCoroutine("hitPause");
			HitKnockBack(maxRollDistance);
		}
		else
			guyMan.Play("HitAir");
		// Turns gravity back on in Update. When it lands while HitAir plays, it returns to Idle
		// and a new decision.
		onGround = false;
	}
	
	IEnumerator hitPause()
	{
		Time.timeScale = 0.1f;
		yield return new WaitForSeconds(0.01f);
		Time.timeScale = 1f;
	}
	
	/// <summary>
	/// Skips its own collider.
	/// </summary>
	void ignorePhysics (Collider toIgnore)
	{  
        if (collider != toIgnore) 
		{      
            Physics.IgnoreCollision(collider, toIgnore);  
        }  
    }  
	
	void OnCollisionEnter(Collision coll)
	{
		// After the first contact with another Enemy-tagged object, this pair never collides
		// again.
		if(coll.gameObject.tag == "Enemy")
		{
			Physics.IgnoreCollision(gameObject.collider, coll.collider);
		}
	}
	
	/// <summary>
	/// Pause only halts gravity and dashing; facing, landing and decisions keep running.
	/// </summary>
	public void OnPauseGame()
	{
		gamePaused = true;
	}
	
	public void OnResumeGame()
	{
		gamePaused = false;
	}
	
	void OnDrawGizmos()
    {
		Gizmos.color = Color.red;
		// Draws the last attack sphere used, offset by shiftVector.
		Gizmos.DrawWireSphere(transform.position+shiftVector, attackRadius);
	}
}

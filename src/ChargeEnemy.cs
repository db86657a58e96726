/*
 * Drives a charging enemy. After a random pause within range it winds up, then rushes in a
 * straight line toward where the player stood, damaging the player on contact. Update handles
 * falling, knockback dashes and the charge itself, and each return to Idle starts another
 * decisionMaker. A charge ends on contact, on reaching the target x, or through stopCharge after
 * five seconds. Death reports the kill to the mission and AI directors.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class ChargeEnemy : MonoBehaviour {
	
	tk2dSpriteAnimator 					guyMan;

	float 								gravity;

	float								yspeed;

	bool 								onGround;

	public Player						player;

	bool								startDash;

	float 								dashSpeed = 0.8f;

	float								interpolator;

	Vector3								dashVector ;

	bool								facingLeft;

	bool 								isRolling;

	public float						maxRollDistance = 70f;

	public int							attackRange;


	bool 								isAttacking;

	bool								letsRoll;

	public float 						maxDecisionTime;

	public float 						attackDamageWaitTime;

	public float 						attackRadius;

	public int 							attackPower;

	float 								lightJumpPower = -0.1f;
	
	float 								heavyJumpPower = -0.4f;

	public int 							health;

	bool								dying;

	public float						speed;

	Vector3 							dirVector;

	Vector3 							targetVector;

	public Texture 						hitBox;

	public GameObject					attackFX;

	public string 						soundFX;

	public string						specialHitFX;

	bool 								gamePaused;

	public bool 						canRollUp;

	void Awake(){
		// Scales health by difficulty with truncation, so 30 at difficulty 1.25 gives 37.
		health = (int)(health* GameDirector.Instance.currentDifficulty);
	}

	// Use this for initialization
	void Start () {
		player 		= GameObject.Find ("GuyMan").GetComponent <Player>();
		guyMan 		= GetComponent <tk2dSpriteAnimator>();
		gravity 	= 0.5f;

		Spawn ();
	}
	
	// Update is called once per frame
	void Update () {
		// Gravity is suspended while charging, so a charge with canRollUp can move through the
		// air.
		if(!onGround && !gamePaused && !letsRoll){
			transform.position += new Vector3(0,-yspeed,0);
			yspeed += gravity * Time.deltaTime;
		}
		
		if(transform.position.y <= AIDirector.Instance.groundY){
			transform.position = new Vector3(transform.position.x, AIDirector.Instance.groundY, transform.position.z);
			onGround = true;
		}else{
			onGround = false;
		}
		
		if(transform.position.x > player.transform.position.x ){
			guyMan.Sprite.FlipX = false;
			facingLeft = true;
		}else{
			guyMan.Sprite.FlipX = true;
			facingLeft = false;
		}
		if(startDash && !gamePaused){
			if(interpolator < 1f){
				// At dashSpeed 0.8, interpolator reaches 1 about 1.25 seconds into a knockback.
				interpolator += Time.deltaTime * dashSpeed;
			}if(transform.position.x > dashVector.x){
				transform.position = Vector3.Lerp (transform.position , dashVector, interpolator);
			}else
			if(transform.position.x < dashVector.x){
				transform.position = Vector3.Lerp (transform.position , dashVector, interpolator );
			}else {
				startDash = false;
			}
			
			// Ends the knockback once within 0.1 of the target instead of waiting for an exact
			// match.
			if((Mathf.Abs(transform.position.x - dashVector.x) < 0.1f )){
				startDash = false;
			}
		}
		
		if(letsRoll && !gamePaused){
			// The speed factor is difficulty/1.1 but never below 1: difficulty 1.65 gives 1.5, and
			// anything up to 1.1 gives 1. The step is applied per frame, not per second.
			float difficultyAdjust = (GameDirector.Instance.currentDifficulty/1.1f)<1 ? 1:(GameDirector.Instance.currentDifficulty/1.1f);
			transform.position = new Vector3(transform.position.x + dirVector.x * (speed*difficultyAdjust) ,
			                                 canRollUp ? transform.position.y + dirVector.y * (speed*difficultyAdjust) : transform.position.y,
			                                 transform.position.z);
			
			HitEvent he = new HitEvent((int)(attackPower * GameDirector.Instance.currentDifficulty), transform.position, attackFX, false, "MELEE");
			
			Collider[] hitColliders = Physics.OverlapSphere(transform.position, attackRadius);
			for (int i = 0; i < hitColliders.Length; i++)
			{
				// Only colliders whose name contains "guy" in any case take damage, and a contact
				// ends the charge.
				if(hitColliders[i].name.ToLower().Contains("guy")){
					hitColliders[i].SendMessage("OnDamage", he, SendMessageOptions.DontRequireReceiver);
					guyMan.Play("ChargeAttack");
					letsRoll = false;
				}
			}

			// A charge that touches nothing ends at the x where the player stood when it began.
			if(Mathf.Abs(transform.position.x - targetVector.x) < 0.1f){
				guyMan.Play("ChargeAttack");
				letsRoll = false;
			}

		}
		
		if(!gamePaused && !letsRoll && onGround ){
			if((!guyMan.Playing || guyMan.IsPlaying("HitAir"))){
				letsRoll = false;
				isAttacking = false;
				guyMan.Play("Idle");
				
				// Runs on each return to idle, so several decisionMaker coroutines can queue; one
				// that ends while an attack is under way starts none.
				StartCoroutine("decisionMaker");
			}
		}
		
	}
	
	void MoveToBoundary(Vector3 destinationPosition) {	
		Vector3 displaceMent = transform.position - dashVector;
		dashVector = new Vector3( destinationPosition.x - displaceMent.x , dashVector.y, dashVector.z);
	}
	
	
	IEnumerator decisionMaker(){
		// Runs once: waits 0.5 to maxDecisionTime seconds, then attacks only if the enemy is still
		// in range, on the ground, alive, not attacking and not in an execution.
		yield return new WaitForSeconds ((Random.Range (0.5f, maxDecisionTime)));
		if(Mathf.Abs(transform.position.x - player.transform.position.x) <= attackRange  && !AIDirector.Instance.isExecution && onGround && !dying && !isAttacking){
			StartCoroutine("Attack");
			isAttacking = true;
		}
	}
	
	void Spawn(){

		guyMan.Play("Spawn");
		onGround = false;
	}
	
	
	void HitKnockBack(float distance){
		SoundManager.Instance.playSFX(soundFX);
		
		ScoreManager.Instance.addHeavy();
		if(facingLeft){
			distance *= -1;
		}
		if(!startDash){
			interpolator = 0;
			dashVector = transform.position;
			dashVector.x = transform.position.x - distance;
			startDash = true;
			
			guyMan.Play("HitFly");
			
			player.camShake.camShake(0.005f,0.001f);
		}
	}
	
	IEnumerator Attack(){

		// The direction is taken after the wind-up, so the charge aims at where the player is when
		// the wind-up ends.
		guyMan.Play("Charge");

		yield return new WaitForSeconds(attackDamageWaitTime);

		guyMan.Play("ChargeMoving");

		dirVector = player.transform.position - transform.position;
		dirVector.Normalize();
		letsRoll = true;

		targetVector = player.transform.position;

		// Restarting stopCharge gives each charge its own five-second limit.
		StopCoroutine("stopCharge");
		StartCoroutine("stopCharge");

	}

	IEnumerator stopCharge(){
		yield return new WaitForSeconds(5f);
		guyMan.Play ("ChargeAttack");
		letsRoll = false;
	}
	
	IEnumerator Hit(HitEvent h){
		if(!dying){
			if(player.startDash &&
			   onGround && 
			   player.dashSpeed >1){
				player.startDash = false;
				startDash = false;
			}
			spawnFX(h);
			
			Time.timeScale = 0.1f;
			yield return new WaitForSeconds(0.01f);
			Time.timeScale = 1f;

			// MissionManager decides from onGround whether this hit deals damage.
			if (MissionManager.Instance.AirDamage (onGround)) {
				health -= h.damage;

			}else {
				Debug.Log ("No DAMAGE!");
			}
			ScoreManager.Instance.addNormal(h.damageType);
			if(health <= 0 && !dying){
				dying = true;
				health = 0;

				StartCoroutine("Death");
				yield break;
			}
			// Reacts in this order: an airborne player gets an air juggle, a special attack or
			// counter gets a knockback, and otherwise the enemy staggers only when it is neither
			// attacking nor charging.
			if(player.goingUp || !player.onGround){
				AirHit();
			}else
			if(h.specialAttack || player.counter2){
				HitKnockBack(maxRollDistance);
			}else
			if(!isAttacking && !letsRoll){
				StopCoroutine("Attack");
				StopCoroutine ("StatusEffectAttack");
				guyMan.Play("Hit");				
			}
			
		}
	}

	
	void spawnFX(HitEvent h){
		player.camShake.camShake(0.003f,0.001f);
		GameObject hitFX = CFX_SpawnSystem.GetNextObject(h.hitFX, true);
		
		hitFX.transform.position = new Vector3(transform.position.x, transform.position.y +2, transform.position.z);
	}
	
	IEnumerator Death(){

		MissionManager.Instance.UpdateKillCount ();

		// An airborne kill also adds to the air-kill tallies.
		if (!onGround) {
			AIDirector.Instance.updateAirEnemiesKilled ();
			MissionManager.Instance.UpdateAirKill ();
		}
		SoundManager.Instance.playSFX(soundFX);
		ScoreManager.Instance.addNormal("MELEE");
		StopCoroutine("Attack");
		// A charge under way ends with the death.
		letsRoll = false;
		guyMan.Play("Death");
		
		// The enemy count drops before the 0.6-second death animation finishes.
		AIDirector.Instance.currentEnemyCount -- ;
		AIDirector.Instance.UpdateEnemyWave();
		yield return new WaitForSeconds(0.6f);
		Destroy (this.gameObject);
	}
	
	IEnumerator SpecialHit(){

		if(AIDirector.Instance.isExecution){
			SoundManager.Instance.playSFX(specialHitFX);
			health -= 10;
			
			guyMan.Play("HitSpecial");
			
			yield return new WaitForSeconds(1.2f);
			HitKnockBack(maxRollDistance);
			
			if(health <= 0 && !dying){
				dying = true;
				health = 0;
				yield return new WaitForSeconds(0.1f);
				
				StartCoroutine("Death");
			}
		}
	}
	
	
	void AirHit(){
		StopCoroutine("Attack");
		if(!player.combatant.goingUp){
			// A yspeed of -0.1 lifts the enemy 0.1 units per frame, or -0.4 when the player is
			// rising. If the player is going down, yspeed becomes +0.4 instead and drives the
			// enemy toward the ground.
			yspeed = lightJumpPower;
		}else{
			yspeed = heavyJumpPower;
			ScoreManager.Instance.addMultiplier(0.2f);
		}

		if(player.goingDown){
			yspeed = -heavyJumpPower;
		}
		// A final attack in the air adds a short hit pause before the knockback.
		if(player.combatant.finalAttack){
			StartCoroutine("hitPause");
			HitKnockBack(maxRollDistance);
		}else{
			guyMan.Play("HitAir");
		}
		
		onGround = false;
	}

	IEnumerator hitPause(){
		Time.timeScale = 0.1f;
		yield return new WaitForSeconds(0.01f);
		Time.timeScale = 1f;
	}
	
	void ignorePhysics(Collider toIgnore){
		if(collider != toIgnore){
			Physics.IgnoreCollision(collider, toIgnore);
		}
	}
	
	void OnCollisionEnter(Collision coll){
		if(coll.gameObject.tag == "Enemy"){
			Physics.IgnoreCollision(collider, coll.collider);
		}
	}

	public void OnPauseGame(){
		gamePaused = true;
	}
	
	public void OnResumeGame(){
		gamePaused = false;
	}
	
	void OnDrawGizmos() {
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere(transform.position, attackRadius);
	}

}

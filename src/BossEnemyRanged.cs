/*
 * Drives a boss enemy that switches between melee strikes, projectile launches and repositioning
 * rolls. Start finds the player, turns off collisions with it and starts the decisionMaker
 * coroutine. On each cycle, decisionMaker either starts Attack or sets letsRoll, and Update turns
 * letsRoll into a Roll target and eases the boss toward dashVector. Roll, HitKnockBack and the hit
 * reactions share startDash, dashVector and interpolator, so only one horizontal move runs at a
 * time. When health falls below half of totalHealth, checkToSwitch stops every coroutine and hands
 * control to bossEnemyBoss, and returnFromSwitch later restarts the decisions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BossEnemyRanged : MonoBehaviour {

	tk2dSpriteAnimator 					guyMan;

	float 								gravity;

	float								yspeed;

	bool 								onGround;

	public Player						player;

	bool								startDash;

	float 								dashSpeed = 0.3f;

	/// <summary>
	/// Fraction used by the dash Lerp. It is reset to 0 when a dash starts and grows by
	/// Time.deltaTime * dashSpeed each frame until it reaches 1.
	/// </summary>
	float								interpolator;

	/// <summary>
	/// Target of the current roll or knockback. Only its x differs from the position the dash
	/// started at.
	/// </summary>
	Vector3								dashVector ;

	bool								facingLeft;

	bool 								isRolling;

	public float						maxRollDistance = 70f;

	public int							attackRange;

	public int 							meleeAttackRange;

	public bool 						isFloating;

	bool 								isAttacking;

	bool								letsRoll;

	public float 						maxDecisionTime;

	public float 						attackDamageWaitTime;

	public float 						attackRadius;

	public int 							attackPower;

	Vector3 							shiftVector;

	/// <summary>
	/// True while decisionMaker is choosing or carrying out an action. Update only forces the Idle
	/// animation when this is false.
	/// </summary>
	bool 								deciding;

	public Projectile 					projectile;

	public Transform 					projectileLaunch;

	public Transform 					projectileMount;

	int 								lightJumpPower = -1;

	int 								heavyJumpPower = -4;

	public int 							health;

	bool								dying;

	public GameObject					attackFX;

	public string 						soundFX;

	public string 						firstAttack;

	public string 						secondAttack;

	public string 						AIType = "Ranged";

	public BossEnemyBoss 				bossEnemyBoss;

	public bool 						switched = false;

	public int							totalHealth;

	bool 								gamePaused;

	public string						specialHitFX;

	public string						spawnSFX;

	public string						fireballSFX;

	public string						meleeSFX;

	public string						deathSFX;

	public GameObject					preprojectileFX;

	int									comboHits;

	public bool 						hasStatusFx;

	/// <summary>
	/// Set by a melee strike so that the next decision attacks whatever the range. A projectile
	/// launch clears it.
	/// </summary>
	bool								followUpAttack;


	void Awake(){
		// Scales health by difficulty before Start copies it into totalHealth. The cast truncates,
		// so 25 at difficulty 1.5 gives 37.
		health = (int)(health* GameDirector.Instance.currentDifficulty);
	}

	// Use this for initialization
	void Start () {
		player 		= GameObject.Find ("GuyMan").GetComponent <Player>();
		guyMan 		= GetComponent <tk2dSpriteAnimator>();
		gravity 	= 0.5f;
		
		Physics.IgnoreCollision(collider, player.collider);

		Spawn ();

		totalHealth = health;
	}
	
	// Update is called once per frame
	void Update () {
		// y drops by yspeed each frame while yspeed grows by gravity * deltaTime, so a negative
		// yspeed from AirHit first carries the boss upward.
		if(!onGround && !gamePaused){
			transform.position += new Vector3(0,-yspeed,0);
			yspeed += gravity * Time.deltaTime;
		}

		if(transform.position.y <= AIDirector.Instance.groundY){
			transform.position = new Vector3(transform.position.x, AIDirector.Instance.groundY, transform.position.z);
			onGround = true;
		}else{
			onGround = false;
		}
			
		if(startDash && !gamePaused){
			// Each frame the boss covers the fraction interpolator of the remaining distance. It
			// lands on dashVector once interpolator reaches 1, which takes about 3.3 seconds at
			// dashSpeed 0.3.
			if(interpolator < 1f){
				interpolator += Time.deltaTime * dashSpeed;
			}if(transform.position.x > dashVector.x){
				transform.position = Vector3.Lerp (transform.position , dashVector, interpolator);
			}else
			if(transform.position.x < dashVector.x){
				transform.position = Vector3.Lerp (transform.position , dashVector, interpolator );
			}else {
				startDash = false;
			}

			// Stops the boss short of the player: within 2.5 units normally, or 0.5 while flying
			// from a knockback. A player slide attack is halted at the same moment.
			if((Mathf.Abs(transform.position.x - player.transform.position.x) < 2.5f && !guyMan.IsPlaying("HitFly")) ||
				(Mathf.Abs(transform.position.x - player.transform.position.x) < 0.5f && guyMan.IsPlaying("HitFly"))){
				if (player.isSlideAttacking){
					player.startDash = false;
				}
				startDash = false;
			}
		}

		// facingLeft means the boss is to the right of the player.
		if(transform.position.x > player.transform.position.x ){
			guyMan.Sprite.FlipX = false;
			facingLeft = true;
		}else{
			guyMan.Sprite.FlipX = true;
			facingLeft = false;
		}

		// Facing left with a gap larger than attackRange, the boss rolls to player.x +
		// attackRange: at x 50 with the player at 10 and a range of 15, it rolls 25 units to x 25.
		// Otherwise it moves to player.x + 20. The other side mirrors this with player.x -
		// attackRange and player.x - 20.
		if(letsRoll && onGround ){
			if(facingLeft){
				if(transform.position.x - player.transform.position.x > attackRange){
					Roll(transform.position.x - player.transform.position.x - attackRange);
				}else
				{
					Roll(transform.position.x - player.transform.position.x - 20);
				}
			}

			if(!facingLeft){
				if(player.transform.position.x - transform.position.x > attackRange ){
					Roll(-(player.transform.position.x - transform.position.x - attackRange));
				}else
				{
					Roll (-(player.transform.position.x - transform.position.x) + 20 );
				}
			}
			letsRoll = false;
		}

		if( onGround && !deciding){
			if((!guyMan.Playing || guyMan.IsPlaying("HitAir"))){
				letsRoll = false;
				isAttacking = false;
				guyMan.Play("Idle");
			}
		}

		
	}

	void MoveToBoundary(Vector3 destinationPosition) {	
		Vector3 displaceMent = transform.position - dashVector;
		dashVector = new Vector3( destinationPosition.x - displaceMent.x , dashVector.y, dashVector.z);
	}

	public IEnumerator returnFromSwitch(){
		if(switched){
			Debug.LogError("RETURNED");
			guyMan.Play("HitFly");
			StartCoroutine("decisionMaker");
			yield break;
		}
	}

	void checkToSwitch(){
		// Integer halving: with a totalHealth of 75, the switch happens once health is 36 or
		// lower.
		if(bossEnemyBoss && 
		   health < (totalHealth/2)
		   && !switched){
			switched = true;
			Debug.LogError("SWITCHING");
			StopAllCoroutines();
			bossEnemyBoss.OnSwitchAI(AIType);
		}
	}
	
	/// <summary>
	/// Loop that runs until death. It waits out a special-hit stagger, checks for the switch,
	/// pauses for a random time and then acts.
	/// </summary>
	IEnumerator decisionMaker(){
		yield return new WaitForSeconds(1f);
		while(!dying){
			while (guyMan.IsPlaying("HitSpecial")) {
				yield return null;
			}

			deciding = true;

			checkToSwitch ();

			Time.timeScale = 1f;

			// The lower bound of the pause shrinks as difficulty rises: at difficulty 2 the wait
			// is drawn from 0.05 to maxDecisionTime seconds.
			yield return new WaitForSeconds ((Random.Range (0.1f/GameDirector.Instance.currentDifficulty, maxDecisionTime)));
			// && binds tighter than ||, so a pending followUpAttack starts Attack even when the
			// boss is out of range or airborne. Without it, the boss attacks only when in range
			// and on the ground, and rolls otherwise.
			if(followUpAttack || 
			   Mathf.Abs(transform.position.x - player.transform.position.x) <= attackRange  && !AIDirector.Instance.isExecution && onGround){
				StartCoroutine("Attack");
				isAttacking = true;
			}else{
				letsRoll = true;
			}

			// Keeps the decision open until the projectile animation ends, then waits one more
			// second before the next cycle.
			while (guyMan.IsPlaying(secondAttack)) {
				yield return null;
			}

			deciding = false;
			yield return new WaitForSeconds (1f);
		}
	}

	void Spawn(){
		SoundManager.Instance.playSFX(spawnSFX);
		guyMan.Play("Spawn");
		onGround = false;

		StartCoroutine("decisionMaker");
	}

	/// <summary>
	/// Moves the boss toward -x by distance from its current position. The call is ignored while a
	/// dash or knockback is already moving it.
	/// </summary>
	void Roll(float distance){
		if(!startDash){
			interpolator = 0;
			dashVector = transform.position;
			dashVector.x = transform.position.x - distance;
			startDash = true;
			if(!isFloating){
				guyMan.Play("Roll");

			}
		}
	}

	/// <summary>
	/// Negating distance when facing left makes x - distance land away from the player, so the boss
	/// is always pushed back.
	/// </summary>
	void HitKnockBack(float distance){
		StopCoroutine("Attack");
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
		// Uses melee within meleeAttackRange. Otherwise it launches a projectile, but only if the
		// boss has child objects.
		if(Mathf.Abs(transform.position.x - player.transform.position.x) <= meleeAttackRange){
			guyMan.Play(firstAttack);

			followUpAttack = true;
			SoundManager.Instance.playSFX(meleeSFX);

			// The hit event is built before the wind-up, so it carries the position where the
			// swing began.
			HitEvent he = new HitEvent((int)(attackPower * GameDirector.Instance.currentDifficulty), transform.position, attackFX, false, "MELEE");

			yield return new WaitForSeconds(0.5f);

			if(facingLeft){
				shiftVector = new Vector3(0,3,0);
			}else{
				shiftVector = new Vector3(0,3,0);
			}
			// After 0.5 seconds, every collider in a sphere of attackRadius centered 3 units above
			// the boss is sent OnDamage. Receivers without that method are skipped.
			Collider[] hitColliders = Physics.OverlapSphere(transform.position + shiftVector, attackRadius);
			int i = 0;
			while (i < hitColliders.Length) {
				hitColliders[i].SendMessage("OnDamage", he, SendMessageOptions.DontRequireReceiver);
				i++;	
			}
		}else
		if(transform.childCount > 0){
			// During an execution, the shot is cancelled and the boss repositions instead.
			if(player.getGuyMan().IsPlaying("Execution2") ||  AIDirector.Instance.isExecution){
				letsRoll = true;
				yield break;
			}

			guyMan.Play(secondAttack);
			followUpAttack = false;
			SoundManager.Instance.playSFX(fireballSFX);

			GameObject fx = CFX_SpawnSystem.GetNextObject(preprojectileFX, true);
			if(fx){
				fx.transform.position = projectileMount.position;
			}
			yield return new WaitForSeconds(attackDamageWaitTime);
			// After attackDamageWaitTime, the single projectile object is enabled 2 units past the
			// launch point on the side the boss faces, then aimed at the player.
			if(facingLeft){
				shiftVector = new Vector3(-2,0,0);
			}else{
				shiftVector = new Vector3(2,0,0);
			}

			projectile.gameObject.SetActive(true);
			projectile.transform.position = projectileLaunch.position + shiftVector;
			projectile.Init(player.transform,transform, hasStatusFx);
		}
	}

	/// <summary>
	/// Pushes the boss out to 3 units from the player, stops a fast player dash that met it on the
	/// ground, shows the hit effect and only then applies damage.
	/// </summary>
	IEnumerator Hit(HitEvent h){
		if(!dying && enabled){
			modifyPosition();
			if(player.startDash &&
			   onGround && 
			   player.dashSpeed >1){
				player.startDash = false;
				startDash = false;

			}
			spawnFX(h);

			// Hit-stop: 0.01 scaled seconds at a time scale of 0.1 lasts about 0.1 real seconds.
			Time.timeScale = 0.1f;
			yield return new WaitForSeconds(0.01f);
			Time.timeScale = 1f;
			health -= h.damage;
			comboHits ++;
			ScoreManager.Instance.addNormal(h.damageType);
			if(health <= 0 && !dying){
				dying = true;
				health = 0;

				StartCoroutine("Death");
				yield break;
			}
			// During the player's final attack, a counter or the fourth hit in a row resets
			// comboHits and launches the boss with HitKnockBack.
			if(player.combatant.finalAttack){
				if( player.counter2 || comboHits > 3){
					comboHits = 0;
					Time.timeScale = 0.1f;
					yield return new WaitForSeconds(0.01f);
					Time.timeScale = 1f;
					HitKnockBack(maxRollDistance);
					yield break;
				}
			}
			
			if(!isAttacking){
				StopCoroutine("Attack");
				guyMan.Play("Hit");

			}
		}
	}

	void modifyPosition(){
		// Example: with the boss at x 11 and the player at 10, distance is 1, so the boss moves 2
		// units right to sit 3 away.
		float distance = Mathf.Abs(transform.position.x - player.transform.position.x );
		if(distance < 3){
			if(transform.position.x > player.transform.position.x){
				transform.position += new Vector3(3-distance,0,0);
			}else{
				transform.position -= new Vector3(3-distance,0,0);
			}
		}
	}

	void spawnFX(HitEvent h){
		player.camShake.camShake(0.003f,0.001f);
		GameObject hitFX = CFX_SpawnSystem.GetNextObject(h.hitFX, true);

		hitFX.transform.position = new Vector3(transform.position.x, transform.position.y +2, transform.position.z);
	}

	/// <summary>
	/// Replays Death for ten frames in case another animation replaces it. Combo depletion is
	/// paused across the 5-second death and the final blast, and the AI director is told before the
	/// boss is destroyed.
	/// </summary>
	IEnumerator Death(){

		MissionManager.Instance.UpdateKillCount ();

		ScoreManager.Instance.addNormal("MELEE");
		StopCoroutine("Attack");
		StartCoroutine(SoundManager.Instance.playOverlappingSFX(deathSFX, 5));
		guyMan.Play("Death");

		for (int i = 0; i < 10; i++) {
			if(!guyMan.IsPlaying("Death")){
				guyMan.Play("Death");
			}
			yield return new WaitForEndOfFrame();
			Debug.Log("CHECKING DEATH ANIMATION");
		}
		GameplayUI.Instance.PauseComboDepletion ();
		yield return new WaitForSeconds(5f);
		SoundManager.Instance.playSFX("boom4");
		guyMan.Play("DeathFinal");
		StartCoroutine ("hitPause");
		yield return new WaitForSeconds(0.6f);

		AIDirector.Instance.currentEnemyCount -- ;
		AIDirector.Instance.UpdateEnemyWave();
		GameplayUI.Instance.ResumeComboDepletion ();
		Destroy (this.gameObject);
	}

	IEnumerator SpecialHit(){
		// Deals 10 flat damage, then a one-second stagger that decisionMaker waits out, then a
		// knockback before the death check.
		if(AIDirector.Instance.isExecution && enabled){
			SoundManager.Instance.playSFX(specialHitFX);
			health -= 10;
			
			guyMan.Play("HitSpecial");
			
			yield return new WaitForSeconds(1f);
			HitKnockBack(maxRollDistance);
			
			if(health <= 0 && !dying){
				dying = true;
				health = 0;
				yield return new WaitForSeconds(0.1f);
				
				StartCoroutine("Death");
			}
		}
	}


	/// <summary>
	/// The negative yspeed lifts the boss 1 unit per frame at first, or 4 when the player is
	/// rising, until gravity turns it back down.
	/// </summary>
	void AirHit(){
		StopCoroutine("Attack");
		if(!player.combatant.goingUp){
			yspeed = lightJumpPower;
		}else{
			yspeed = heavyJumpPower;
			ScoreManager.Instance.addMultiplier(0.2f);
		}

		if(player.combatant.finalAttack){
			HitKnockBack(maxRollDistance);
		}else{
			guyMan.Play("HitAir");
		}

		onGround = false;
	}

	void ignorePhysics(Collider toIgnore){
		if(collider != toIgnore){
			Physics.IgnoreCollision(collider, toIgnore);
		}
	}
	
	/// <summary>
	/// Enemies stop colliding with each other after their first contact.
	/// </summary>
	void OnCollisionEnter(Collision coll){
		if(coll.gameObject.tag == "Enemy"){
			Physics.IgnoreCollision(collider, coll.collider);
		}
	}

	IEnumerator hitPause(){
		Time.timeScale = 0.1f;
		yield return new WaitForSeconds(0.1f);
		Time.timeScale = 1f;
	}

	/// <summary>
	/// Pausing freezes only gravity and dashes; coroutines keep running.
	/// </summary>
	public void OnPauseGame(){
		gamePaused = true;
	}

	public void OnResumeGame(){
		gamePaused = false;
	}

	/// <summary>
	/// Draws the melee sphere in the editor, using the last shiftVector set by Attack.
	/// </summary>
	void OnDrawGizmos() {
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere(transform.position + shiftVector, attackRadius);
	}
}

using UnityEngine;
using System.Collections;

public class RangeEnemy : MonoBehaviour {

	tk2dSpriteAnimator guyMan;
	float gravity;
	float yspeed;
	public float maxRollDistance = 70f;
	bool onGround;
	public Player player;
	bool startDash;
	float dashSpeed = 0.3f; // this is the percentage actually
	float interpolator;
	Vector3 dashVector;
	bool facingLeft;
	bool isRolling;

	// AI stuff
	float lightJumpPower = -0.1f;
	float heavyJumpPower = -0.4f;
	public int attackRange;  // how far the enemy is going to be to attack, roll to that boundary
	public bool isFloating;
	bool isAttacking;
	bool letsRoll;
	public float maxDecisionTime;
	public float attackDamageWaitTime;
	public float attackRadius; // set manually -- not easy to calc
	Vector3 shiftVector;
	bool deciding;
	public Projectile projectile;
	public Transform projectileLaunch;
	public int health;
	bool dying;
	public string soundFX;
	bool gamePaused;
	public GameObject preprojectileFX;
	int comboHits;
	public int attackPower;

	void Awake()
	{
		// Runs once per instance before Start; truncated, e.g. 10 at difficulty 1.5 gives 15.
		health = (int)(health * GameDirector.Instance.currentDifficulty);
	}

	void Start()
	{
		player = GameObject.Find("GuyMan").GetComponent<Player>();
		guyMan = GetComponent<tk2dSpriteAnimator>();
		gravity = 0.5f;

		Spawn();
	}

	void Update()
	{
		if (!onGround && !gamePaused)
		{
			// Negative yspeed moves the enemy up; gravity adds 0.5 per second until it turns
			// positive and the enemy falls.
			transform.position = new Vector3(transform.position.x, transform.position.y - yspeed, transform.position.z);  // implies transform.position.y is decreased by yspeed
			yspeed += gravity * Time.deltaTime;
		}

		// a line cast could also be used as a more technical grounded algoriphtm xD
		if (transform.position.y <= AIDirector.Instance.groundY)
		{
			transform.position = new Vector3(transform.position.x, AIDirector.Instance.groundY, transform.position.z);
			onGround = true;
		}
		else
		{
			onGround = false;
		}

		if (startDash && !gamePaused)  // "rolling movement" part
		{
			if (interpolator < 1.0f)
			{
				// At 0.3 per second the interpolator reaches 1 after about 3.3 s; Lerp then lands
				// exactly on dashVector, which ends the dash.
				interpolator += Time.deltaTime * dashSpeed;  // speed of rolling
			}

			if ( transform.position.x > dashVector.x )
			{
				// Lerping from the current position eases out; y and z are also pulled toward the
				// values captured when the dash began.
				transform.position = Vector3.Lerp(transform.position, dashVector, interpolator);
			}
			else if (transform.position.x < dashVector.x)
			{
				transform.position = Vector3.Lerp(transform.position, dashVector, interpolator);
			}
			else
			{
				startDash = false;
			}

			// The dash stops within 2.5 units of the player, or within 0.5 while flying from a
			// hit.
			if ( ( (Mathf.Abs(transform.position.x - player.transform.position.x) < 2.5 ) && !guyMan.IsPlaying("HitFly")) ||
				((Mathf.Abs(transform.position.x - player.transform.position.x) < 0.5) && guyMan.IsPlaying("HitFly")) ) // collider case
			{
				if ( player.isSlideAttacking )  // the player disactivates his dash if in player uncanceleable slide attack hits an enemy mid attack
				{
					player.startDash = false;
				}
				startDash = false;

			}
		}

		// looking at logic
		if (transform.position.x > player.transform.position.x)
		{
			// FlipX is off when the enemy is right of the player and faces left.
			guyMan.Sprite.FlipX = false;
			facingLeft = true;
		}
		else
		{
			guyMan.Sprite.FlipX = true;
			facingLeft = false;
		}

		// AI part
		if ( letsRoll && onGround )
		{
			// LETS ROOOOOOOOLLLL BABY!
			// to the edge with limits checking and error
			if ( (facingLeft) && (transform.position.x - player.transform.position.x > attackRange))
			{
				// Roll subtracts its distance from x: 30 units right of the player with
				// attackRange 10 gives Roll(20), ending 10 units away.
				Roll(transform.position.x - player.transform.position.x - attackRange);
			}
			else if ( (facingLeft) && (transform.position.x - player.transform.position.x <= attackRange))
			{
				// Inside range the distance turns negative and the enemy backs off: 5 units away
				// gives Roll(-15), ending 20 away.
				Roll(transform.position.x - player.transform.position.x - 20f );  // bigger in case the enemy stays at the 3 limit boundary and he gets stuck
			}
			else if ((!facingLeft) && (player.transform.position.x - transform.position.x > attackRange))
			{
				Roll(-(player.transform.position.x - transform.position.x - attackRange));
			}
			else if ((!facingLeft) && (player.transform.position.x - transform.position.x <= attackRange))
			{
				Roll(-(player.transform.position.x - transform.position.x ) + 20f);  // bigger in case the enemy stays at the 3 limit boundary and he gets stuck
			}

			letsRoll = false;
		}

		if ( onGround && !deciding )
		{
			// Falls back to Idle when nothing plays or HitAir is still playing after landing, but
			// never while a decision is pending.
			if ( (!guyMan.Playing) || guyMan.IsPlaying("HitAir"))
			{
				letsRoll = false;
				isAttacking = false;
				guyMan.Play("Idle");
			}
		}
	}

	void MoveToBoundary(Vector3 destinationPosition)
	{
		Vector3 shift = transform.position - dashVector;
		dashVector = new Vector3(destinationPosition.x - shift.x, dashVector.y, dashVector.z); // a new version to be fair
	}

	IEnumerator decisionMaker()
	{
		while (true)
		{
			deciding = true;
			// deciding stays true through this wait, which keeps Update from forcing Idle; each
			// cycle then rests 2 s.
			yield return new WaitForSeconds(Random.Range(0.5f, maxDecisionTime));

			if (!dying)
			{
				// we attack meme
				if ((Mathf.Abs(transform.position.x - player.transform.position.x) <= attackRange) && (!AIDirector.Instance.isExecution) && onGround && transform.childCount > 0)  // when the player attacks a BIT further, it's a desicion for me, lol
				{
					// Started by name so StopCoroutine("Attack") in the hit handlers can cancel
					// it.
					StartCoroutine("Attack");
					isAttacking = true;
				}
				else
				{
					letsRoll = true;
				}
			}
			deciding = false;
			yield return new WaitForSeconds(2.0f);
		}
	}

	void Spawn()
	{
		guyMan.Play("Spawn");
		onGround = false;
		StartCoroutine("decisionMaker");
	}

	void Roll(float distance)
	{
		// Ignored while a roll or knockback is still in progress.
		if (!startDash)
		{
			interpolator = 0.0f;
			dashVector = transform.position;
			dashVector.x = transform.position.x - distance;  // the artificial grid, lol
			startDash = true;
			if (!isFloating)
			{
				guyMan.Play("Roll");
			}
		}
	}

	void HitKnockBack(float distance)
	{
		StopCoroutine("Attack");
		SoundManager.Instance.playSFX(soundFX);
		ScoreManager.Instance.addHeavy();
		// Negated so the push is away from the player: right of the player, 70 becomes -70 and the
		// target moves 70 to the right.
		if (facingLeft)	distance *= -1f;
		if (!startDash)
		{
			interpolator = 0.0f;
			dashVector = transform.position;
			dashVector.x = transform.position.x - distance;
			startDash = true;
			guyMan.Play("HitFly");

			player.camShake.camShake(0.005f, 0.001f);
		}
	}

	IEnumerator Attack()
	{
		guyMan.Play("Attack");

		// attack fx!!! preproject
		if (preprojectileFX)
		{
			GameObject fx = CFX_SpawnSystem.GetNextObject(preprojectileFX);
			fx.transform.position = new Vector3(transform.position.x, transform.position.y + 2f, transform.position.z);
		}

		yield return new WaitForSeconds(attackDamageWaitTime);

		if (facingLeft)
		{
			// Launch offset 2 units toward the player; the gizmo draws the attack radius around it
			// too.
			shiftVector = new Vector3(-2f, 0f, 0f);
		}
		else
		{
			shiftVector = new Vector3(2f, 0f, 0f);
		}

		projectile.gameObject.SetActive(true);
		projectile.transform.position = projectileLaunch.position + shiftVector;
		// DO NOT detach parent in enemy
		projectile.Init(player.transform, transform);
	}

	IEnumerator Hit(HitEvent h)  // damage
	{
		if (!dying)
		{
			// position shift
			modifyPosition();

			if ((player.startDash) && (onGround) && (player.dashSpeed > 1f))  // instead of slideAttacking, dashSpeed > 1 because it is activated at 1f
			{
				player.startDash = false;
				startDash = false;  // disable the attack, well disable ANY enemy attack, and the player only hits ONE enemy, so no problem
			}

			spawnFX(h);

			// WaitForSeconds uses scaled time, so at 0.1 scale this pause lasts about 0.1 s of
			// real time.
			Time.timeScale = 0.1f;
			yield return new WaitForSeconds(0.01f);
			Time.timeScale = 1f;

			if (MissionManager.Instance.AirDamage(onGround))
			{
				health -= h.damage;
			}
			else
			{
				Debug.Log("No DAMAGE!");
			}

			comboHits++;
			ScoreManager.Instance.addNormal(h.damageType);

			if ((health <= 0) && (!dying))
			{
				dying = true;
				health = 0;

				// projectile stop flying if flying
				projectile.gameObject.SetActive(false);

				StartCoroutine("Death");
				yield break;
			}

			if (player.goingUp || (!player.onGround) )  // weird error when only using (player.transform.position.y > transform.position.y)
			{
				AirHit();
			}
			else
			{
				if (player.combatant.finalAttack)
				{
					// The knockback fires on counter2 or from the fourth hit of a combo, and the
					// count restarts.
					if ( (player.counter2) || (comboHits > 3) )
					{
						Time.timeScale = 0.1f;
						yield return new WaitForSeconds(0.01f);
						Time.timeScale = 1f;
						HitKnockBack(maxRollDistance);
						comboHits = 0;
						yield break;
					}
				}

				if (!isAttacking)
				{
					StopCoroutine("Attack");
					StopCoroutine("StatusEffectAttack");
					guyMan.Play("Hit");
				}
			}
		}
	}

	void modifyPosition()
	{
		float distance = Mathf.Abs( transform.position.x - player.transform.position.x );
		if ( distance < 3f )
		{
			if (transform.position.x > player.transform.position.x)
			{
				// Sets the gap to exactly 2.5: a gap of 1 is pushed out to 2.5, a gap of 2.8
				// pulled in to 2.5.
				transform.position = transform.position + new Vector3( 2.5f - distance, 0f, 0f );
			}
			else
			{
				transform.position = transform.position - new Vector3(2.5f - distance, 0f, 0f);
			}
		}
	}

	void spawnFX(HitEvent h)
	{
		player.camShake.camShake(0.003f, 0.001f);
		GameObject effect = CFX_SpawnSystem.GetNextObject(h.hitFX);
		effect.transform.position = new Vector3(transform.position.x, transform.position.y + 2f, transform.position.z);
	}

	IEnumerator Death()
	{
		Destroy(projectile);
		MissionManager.Instance.UpdateKillCount();
		if (!onGround)
		{
			AIDirector.Instance.updateAirEnemiesKilled();
			MissionManager.Instance.UpdateAirKill();
		}

		SoundManager.Instance.playSFX(soundFX);
		ScoreManager.Instance.addNormal("MELEE");
		StopCoroutine("Attack");
		guyMan.Play("Death");
		// The count is lowered before UpdateEnemyWave runs.
		AIDirector.Instance.currentEnemyCount--;
		AIDirector.Instance.UpdateEnemyWave();
		// 0.6 s of the Death animation plays before the object is removed.
		yield return new WaitForSeconds(0.6f);
		Destroy(this.gameObject);
	}

	IEnumerator SpecialHit()  // damage
	{
		yield return 0;
	}

	void AirHit()  // the enemy jumps into the air
	{
		StopCoroutine("Attack");

		if (!player.combatant.goingUp)
		{
			yspeed = lightJumpPower;
		}
		else
		{
			yspeed = heavyJumpPower;
			ScoreManager.Instance.addMultiplier(0.2f);
		}

		if (player.goingDown)
		{
			// Positive yspeed sends the enemy down at once instead of launching it.
			yspeed = -heavyJumpPower;  // down attack made player go down, going down, GETTIT???
		}

		if (player.combatant.finalAttack)
		{
			StartCoroutine("hitPause");
			HitKnockBack(maxRollDistance);
		}
		else
		{
			guyMan.Play("HitAir");
		}
		onGround = false;
	}

	IEnumerator hitPause()
	{
		Time.timeScale = 0.1f;
		yield return new WaitForSeconds(0.01f);
		Time.timeScale = 1f;
	}

	void ignorePhysics(Collider toIgnore)
	{
		if (collider != toIgnore)   // incase I have the same objects as colliders
		{
			Physics.IgnoreCollision(collider, toIgnore);
		}
	}

	void OnCollisionEnter(Collision coll)
	{
		if (coll.gameObject.tag == "Enemy")
		{
			// Each enemy pair stops colliding after first contact, so enemies can overlap.
			Physics.IgnoreCollision(this.collider, coll.collider);
		}
	}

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
		Gizmos.DrawWireSphere(transform.position + shiftVector, attackRadius);
	}
}

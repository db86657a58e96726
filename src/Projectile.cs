using UnityEngine;
using System.Collections;

public class Projectile : MonoBehaviour {
	
	Transform target;
	Transform owner;
	bool destroyed = true;  // use this as a toggle for hits
	public tk2dSpriteAnimator myAnim;
	public float OriginalSpeed;
	public float speed;  // default speed
	public int attackRadius;  // how close to the player to hit
	Vector3 dirVector;   // vector? lol
	public float lifetime; // in seconds
	bool backToSender = false;  // this is for returning behavior
	public Transform returnPosition;
	public GameObject attackFX;
	bool gamePaused;
	public string specialHitSFX;
	bool statusEffect;
	public int attackPower;
	
	void Start()
	{
		// initilizations
	}

	void Update()
	{
		// logic of the bullet
		if (!destroyed && !gamePaused)
		{
			// Difficulty 1 leaves speed unchanged; otherwise it is divided by 1.1, e.g. difficulty
			// 2.2 doubles it.
			float projectileSpeedControl = GameDirector.Instance.currentDifficulty == DifficultyLevel.NORMAL ? 1f : GameDirector.Instance.currentDifficulty / 1.1f;

			transform.position += dirVector * (speed * projectileSpeedControl);  // watch out because there's no lerping! it's like a laser!
			Collider[] hitEnemies = Physics.OverlapSphere(transform.position, attackRadius);
			for (int i = 0; i < hitEnemies.Length; i++)
			{
				if ( hitEnemies[i].name.ToLower().Contains("guy") && (!AIDirector.Instance.isExecution) && (!Player.Instance.counter2)
					&& (!Player.Instance.getGuyMan().IsPlaying("Execution")) )
				{
					// Damage scales with difficulty and is truncated: attackPower 10 at difficulty
					// 1.5 deals 15.
					HitEvent hitEvent = new HitEvent((int)(attackPower * GameDirector.Instance.currentDifficulty), owner.position, attackFX, statusEffect, "MELEE");
					target.SendMessage("OnDamage", hitEvent, SendMessageOptions.DontRequireReceiver);
					myAnim.Play("ProjectileHit");
					destroyed = true;
					// The hit ends the shot's life here, so lifeSpan must not end it again.
					StopCoroutine("lifeSpan");
					StartCoroutine("delayedDestroy");
				}
				else if (hitEnemies[i].tag.Contains("Enemy") && backToSender)
				{
					// hit the back guy
					HitEvent hitEvent = new HitEvent(attackPower, owner.position, attackFX, false, "MELEE");
					// After a counter, Init swapped the roles, so target is the enemy that fired
					// and owner is the player; reflected damage is not scaled by difficulty.
					target.SendMessage("Hit", hitEvent, SendMessageOptions.DontRequireReceiver);

					backToSender = false;
					myAnim.Play("ProjectileHit");
					destroyed = true;
					AIDirector.Instance.isExecution = false;

					// Stopping first leaves only one pending destroy if one was already running.
					StopCoroutine("delayedDestroy");
					StartCoroutine("delayedDestroy");
					transform.parent = target;
				}
			}
		}
	}

	IEnumerator delayedDestroy() // some attacks err on the guy dying before the projectile actually hits
	{
		if ( (AIDirector.Instance.isExecution) || Player.Instance.counter2 )
		{
			if ((Player.Instance.countered) && !backToSender)
			{
				if (!Player.Instance.counter2)
				{
					// Waits until the player's Execution animation starts; counter2 skips this
					// wait.
					while (!Player.Instance.getGuyMan().IsPlaying("Execution"))
					{
						yield return new WaitForEndOfFrame();
					}
				}

				SoundManager.Instance.playSFX(specialHitSFX);

				yield return new WaitForSeconds(0.2f);

				if (!Player.Instance.facingRight )
					transform.position = target.transform.position + new Vector3(-1.5f, 2f, 0f);
				else
					transform.position = target.transform.position + new Vector3(1.5f, 2f, 0f);

				backToSender = true;
				myAnim.Play("ProjectileHitSpecial");

				if (Player.Instance.counter2)
				{
					yield return new WaitForSeconds(0.7f);
				}
				else
				{
					yield return new WaitForSeconds(1.0f);
				}

				// Swapped arguments send the projectile back at the enemy; yield break skips the
				// deactivation below.
				Init(owner, target);
				yield break;
			}
		}

		yield return new WaitForSeconds(0.5f);

		// On the first trip owner is the enemy, after a return target is; either way the
		// projectile ends under the enemy, where RangeEnemy's childCount check looks for it.
		transform.parent = (owner.tag.ToLower().Contains("enemy")) ? (owner) : (target);  // reset to minions
		gameObject.SetActive(false);
	}

	IEnumerator lifeSpan()  // how long should this bullet stay alive, if it can't reach the character (which is not possible), DIE off
	{
		yield return new WaitForSeconds(lifetime);
		Debug.Log("DEAD");
		backToSender = false;
		transform.parent = (owner.name.ToLower().Contains("adish")) ? (owner) : (target);
		myAnim.Play("ProjectileHit");
		destroyed = true;
		StartCoroutine("delayedDestroy");
	}

	public void Init(Transform player, Transform father, bool statusFx = false)  // meh
	{
		// Restarting lifeSpan gives a returned projectile a full lifetime again.
		StopCoroutine("lifeSpan");
		statusEffect = statusFx;
		Vector3 shiftVector = new Vector3(0f, 0f, 0f);
		if (backToSender)
		{
			shiftVector = new Vector3(0f, returnPosition.localPosition.y, 0f);
		}

		transform.position = transform.position + shiftVector;
		// Detached so it moves in world space instead of following its parent.
		transform.parent = null;

		owner = father;
		target = player; 
		// Aims 2 units above the target's pivot.
		Vector3 playerChestVector = new Vector3(player.position.x, player.position.y + 2f, player.position.z);
		if (backToSender)
		{
			dirVector = playerChestVector - transform.position;  // sometimes used to attack furthers away, to make attack faster
		}
		else
		{
			dirVector = (playerChestVector + shiftVector) - transform.position;  // sometimes used to attack furthers away, to make attack faster
		}
		dirVector.Normalize();

		if (backToSender)
		{
			// Returned shots go 1.2 times the current speed, e.g. 0.5 becomes 0.6; the next normal
			// Init resets from OriginalSpeed.
			speed *= 1.2f;  // speed up projectile
			myAnim.Play("ProjectileReturn");
		}
		else
		{
			speed = OriginalSpeed;  // revert to original speed
			myAnim.Play("Projectile");
		}
		destroyed = false;

		StartCoroutine("lifeSpan");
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
		Gizmos.color = Color.green;
		Gizmos.DrawWireSphere(transform.position, attackRadius);
	}
}

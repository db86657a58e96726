/*
 * Runs a scripted tutorial as a chain of coroutines. Each coroutine clones tutorialObject around
 * the player, either as practice dummies or as animated hint hands, and sets which Player controls
 * are allowed. The chain advances on dummy deaths. Each clone parents itself under the GameObject
 * named TutorialManager, so its SendMessageUpwards reaches UpdateEnemyDeath, which maps the
 * running death count to the next step. tempObj carries the current hint into the next step so
 * that step can destroy it, and destroyChildren sweeps whatever clones are still parented here.
 * Once the counter step runs, failedCounter resets the player and restarts it, while
 * succeededCounter clears everything and turns tutorialMode off.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialManager : MonoBehaviour
{
	
	/// <summary>
	/// Set in Awake and cleared in OnDestroy; a later manager's Awake would replace the reference.
	/// </summary>
	public static TutorialManager Instance
	{
		get;
		private set;
	}
	
	/// <summary>
	/// Prefab cloned for every dummy and hint; a clone stays a hittable dummy unless PlayAnimation
	/// is called on it.
	/// </summary>
	public GameObject tutorialObject;
	
	/// <summary>
	/// Counts deaths reported through UpdateEnemyDeath and is never reset, so retrying the counter
	/// step does not move it.
	/// </summary>
	private int enemyDeath;
	
	public EnemySpawner enemySpawner;
	
	
	public bool counterSucceed;
	public bool counterFail;
	
	/// <summary>
	/// Set in Awake and cleared only at the end of succeededCounter.
	/// </summary>
	public bool tutorialMode;
	
	public bool startedCounter;
	/// <summary>
	/// Where the player stood once grounded at the start of counterTutorial; failedCounter puts the
	/// player back here.
	/// </summary>
	public Vector3 initPlayerPosition;
	
	/// <summary>
	/// shootingTutorial waits until this turns true; nothing in this class sets it.
	/// </summary>
	public bool weaponSwitched;
	public bool rolled;
	
	/// <summary>
	/// True from the end of the watched roll until the slowed-down attack hint is placed in
	/// UpDownTutorial.
	/// </summary>
	public bool upDownTutorial;
	
	/// <summary>
	/// While true, Update relocks the player's controls every frame, overriding any unlock made
	/// elsewhere in between.
	/// </summary>
	private bool shouldLockControls;
	
	/// <summary>
	/// Hint left on screen by one step for the next step to destroy; hints reparented to the player
	/// are out of reach of destroyChildren.
	/// </summary>
	private GameObject tempObj;
	void Awake()
	{
		Instance = this;
		tutorialMode = true;
		
	}
	
	// Use this for initialization
	void Start ()
	{
		enemySpawner.gameObject.SetActive(true);
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(shouldLockControls)
		{
			Player.Instance.lockControls(true);
		}
	}
	
	/// <summary>
	/// Entry point of the chain. It gives the player a very large health pool and starts the first
	/// step by its string name, so renaming attackTutorial1 breaks the call.
	/// </summary>
	public void InitializeTutorial()
	{
		shouldLockControls = true;
		Player.Instance.setHealth(1000000);
		StartCoroutine("attackTutorial1");
	}
	
	/// <summary>
	/// First step: shows the attack lines, drops two dummies 2 units either side of the player,
	/// shows a tap hint up and to the right, then releases the per-frame lock.
	/// </summary>
	IEnumerator attackTutorial1()
	{
		Player.Instance.enableSwitchWeapon = false;
		Player.Instance.enableSuperCharge  = false;
		yield return new WaitForSeconds(2);
		
		Vector3 shiftVector = new Vector3(-0.7f,3,0);
		GameObject lineDivision = Instantiate(tutorialObject,Player.Instance.transform.position+shiftVector,Quaternion.identity) as GameObject;
		lineDivision.SetActive(true);
		yield return new WaitForEndOfFrame();
		lineDivision.GetComponent<TutorialObject>().PlayAnimation("AttackLines");
		
		
		yield return new WaitForSeconds(1);
		
		// SPAWN DUMMIES
		shiftVector = new Vector3(2,0,0);
		GameObject dummie1 = Instantiate(tutorialObject,Player.Instance.transform.position+shiftVector,Quaternion.identity) as GameObject;
		GameObject dummie2 = Instantiate(tutorialObject,Player.Instance.transform.position-shiftVector,Quaternion.identity) as GameObject;
		dummie1.SetActive(true);
		dummie2.SetActive(true);
		
		
		yield return new WaitForSeconds(1);
		
		// SPAWN HAND
		shiftVector = new Vector3(5,5,0);
		GameObject handAttack = Instantiate(tutorialObject,Player.Instance.transform.position+shiftVector,Quaternion.identity) as GameObject;
		handAttack.SetActive(true);
		yield return new WaitForEndOfFrame();
		handAttack.GetComponent<TutorialObject>().PlayAnimation("HandTouch");
		
		// From here Update stops forcing the lock; which attacks respond is left to the lockUnlock
		// calls.
		shouldLockControls = false;
		
		Player.Instance.lockUnlockAttackRight(false);
		
		// Kept so attackTutorial2 can remove this hint when the first dummy dies.
		tempObj = handAttack;
		
	}
	
	/// <summary>
	/// Runs on the first death: swaps the right-tap hint for a tap hint beside the player, waits
	/// out the orb, then shows the left-tap hint.
	/// </summary>
	IEnumerator attackTutorial2()
	{
		
		Destroy(tempObj);
		Player.Instance.lockControls(true);
		yield return new WaitForSeconds(0.1f);
		
		// SPAWN HAND
		Vector3 shiftVector = new Vector3(4,0,0);
		GameObject handAttack = Instantiate(tutorialObject,Player.Instance.transform.position+shiftVector,Quaternion.identity) as GameObject;
		handAttack.SetActive(true);
		yield return new WaitForEndOfFrame();
		handAttack.GetComponent<TutorialObject>().PlayAnimation("HandTap");
		
		// This relies on the orb pooled at the first dummy's death being named "Orb(Clone)". The
		// step waits until that orb is no longer active; an orb already gone is not waited for.
		GameObject orbObj = GameObject.Find("Orb(Clone)");
		while(orbObj && orbObj.activeSelf)
		{
			yield return new WaitForEndOfFrame();
		}
		
		Destroy(handAttack);
		Player.Instance.lockUnlockAttackLeft(false);
		
		shiftVector = new Vector3(-5,5,0);
		// This hint is not stored in tempObj; the wait and destroyChildren at the start of
		// shootingTutorial remove it.
		handAttack = Instantiate(tutorialObject,Player.Instance.transform.position+shiftVector,Quaternion.identity) as GameObject;
		handAttack.SetActive(true);
		yield return new WaitForEndOfFrame();
		handAttack.GetComponent<TutorialObject>().PlayAnimation("HandTouchLeft");
		
		Player.Instance.lockUnlockAttack(false);
	}
	
	
	
	
	
	/// <summary>
	/// Runs on the second death: teaches the weapon switch, then spawns two 5-health dummies 7
	/// units either side of the player.
	/// </summary>
	IEnumerator shootingTutorial()
	{
		Player.Instance.lockControls(true);
		Player.Instance.enableSwitchWeapon = true;
		
		yield return new WaitForSeconds(2);
		
		// Clears hints and any dummy still in its death delay; the 2-second wait outlasts the
		// 0.9-second destroy delay a dying dummy sets on itself.
		destroyChildren();		
		
		
		// SPAWN HAND SWIPE
		Vector3 shiftVector = new Vector3(0,5,0);
		GameObject handSwipe = Instantiate(tutorialObject,Player.Instance.transform.position+shiftVector,Quaternion.identity) as GameObject;
		handSwipe.SetActive(true);
		yield return new WaitForEndOfFrame();
		handSwipe.GetComponent<TutorialObject>().PlayAnimation("HandTouchDouble");
		
		while(!weaponSwitched) // until player swipe at the middle of the screen
		{
			yield return new WaitForEndOfFrame();
		}
		
		// Switching is disabled as soon as one switch is seen, so the rest of the step cannot
		// toggle the weapon.
		Player.Instance.enableSwitchWeapon = false;
		
		Destroy(handSwipe);	
		yield return new WaitForSeconds(1);
		
		Player.Instance.lockUnlockAttackRight(false);
		
		// SPAWN DUMMIES
		shiftVector = new Vector3(7,0,0);
		GameObject dummie1 = Instantiate(tutorialObject,Player.Instance.transform.position+shiftVector,Quaternion.identity) as GameObject;
		GameObject dummie2 = Instantiate(tutorialObject,Player.Instance.transform.position-shiftVector,Quaternion.identity) as GameObject;
		dummie1.SetActive(true);
		dummie2.SetActive(true);
		
		yield return new WaitForEndOfFrame();
		// setHealth follows a one-frame wait. TutorialObject.Start sets health to 50, so a value
		// written before Start runs would be replaced.
		dummie1.GetComponent<TutorialObject>().setHealth(5);
		dummie2.GetComponent<TutorialObject>().setHealth(5);
		
		yield return new WaitForSeconds(1);
		
		// SPAWN HAND
		shiftVector = new Vector3(5,5,0);
		handSwipe = Instantiate(tutorialObject,Player.Instance.transform.position+shiftVector,Quaternion.identity) as GameObject;
		handSwipe.SetActive(true);
		yield return new WaitForEndOfFrame();
		handSwipe.GetComponent<TutorialObject>().PlayAnimation("HandTouch");
		tempObj = handSwipe;
	}
	
	/// <summary>
	/// Runs on the third death; its left-tap hint is not stored in tempObj and is swept by
	/// destroyChildren in rollingTutorial.
	/// </summary>
	IEnumerator shootingTutorial2()
	{
		Destroy(tempObj);
		Player.Instance.lockControls(true);
		Player.Instance.lockUnlockAttackLeft(false);
		
		yield return new WaitForSeconds(1);
		
		Vector3 shiftVector = new Vector3(-5,5,0);
		GameObject handSwipe = Instantiate(tutorialObject,Player.Instance.transform.position+shiftVector,Quaternion.identity) as GameObject;
		handSwipe.SetActive(true);
		yield return new WaitForEndOfFrame();
		handSwipe.GetComponent<TutorialObject>().PlayAnimation("HandTouchLeft");
	}
	
	
	
	/// <summary>
	/// Runs on the fourth death: shows a horizontal swipe hint and hands over to UpDownTutorial,
	/// which watches for the roll.
	/// </summary>
	IEnumerator rollingTutorial()
	{
		Player.Instance.enableSwitchWeapon = true;
		Player.Instance.lockControls(true);
		
		yield return new WaitForSeconds(2);
		
		destroyChildren();		
		
		yield return new WaitForSeconds(1);
		
		Vector3 shiftVector = new Vector3(7,0,0);
		
		yield return new WaitForSeconds(1);
		
		// SPAWN HAND SWIPE
		shiftVector = new Vector3(0,5,0);
		GameObject handSwipe = Instantiate(tutorialObject,Player.Instance.transform.position+shiftVector,Quaternion.identity) as GameObject;
		handSwipe.SetActive(true);
		yield return new WaitForEndOfFrame();
		handSwipe.GetComponent<TutorialObject>().PlayAnimation("HandSwipe");
		yield return new WaitForEndOfFrame();
		// Reparented to the player so the hint follows the roll. It no longer sits under this
		// object, so UpDownTutorial removes it through tempObj rather than destroyChildren.
		handSwipe.transform.parent = Player.Instance.transform;
		tempObj = handSwipe;
		
		Player.Instance.lockUnlockHSwipe(false);
		
		StartCoroutine("UpDownTutorial");
		
	}
	
	
	/// <summary>
	/// Waits for one complete roll: first until isRolling turns true, then until it turns false
	/// again.
	/// </summary>
	IEnumerator UpDownTutorial()
	{
		
		while(!Player.Instance.isRolling)
		{
			yield return new WaitForEndOfFrame();
		}
		while(Player.Instance.isRolling)
		{
			yield return new WaitForEndOfFrame();
		}
		
		yield return new WaitForSeconds(1);

		Debug.LogError("LOCKING");		
		upDownTutorial = true;
		
		Destroy(tempObj);
		Player.Instance.lockControls(true);
		destroyChildren();
		
		yield return new WaitForSeconds(1);		
		
		
		// Called with true here, the opposite argument to the false call in rollingTutorial.
		Player.Instance.lockUnlockHSwipe(true);
		
		// INSTANTIATE ENEMIES TO ATTACL
		Vector3 shiftVector = new Vector3(2,0,0);
		GameObject dummie1;
		// Places the dummy 2 units on the side the player faces. Later hints compare x positions,
		// so they point at wherever the dummy actually is.
		if(Player.Instance.facingRight)
		{
			dummie1 = Instantiate(tutorialObject,Player.Instance.transform.position+shiftVector,Quaternion.identity) as GameObject;
		}
		else
		{
			dummie1 = Instantiate(tutorialObject,Player.Instance.transform.position-shiftVector,Quaternion.identity) as GameObject;
		}
		
		dummie1.SetActive(true);
		
		yield return new WaitForEndOfFrame();
		dummie1.GetComponent<TutorialObject>().setHealth(1000);
		
		yield return new WaitForSeconds(1);
		
		
		// SPAWN HAND SWIPE
		shiftVector = new Vector3(5,7,0);
		GameObject handSwipe;
		
		if(dummie1.transform.position.x < Player.Instance.transform.position.x) // EN LA IZQUIERDA
		{
			handSwipe = Instantiate(tutorialObject,Player.Instance.transform.position+new Vector3(-shiftVector.x,shiftVector.y,0),Quaternion.identity) as GameObject;
		}
		else
		{
			handSwipe = Instantiate(tutorialObject,Player.Instance.transform.position+shiftVector,Quaternion.identity) as GameObject;
		}
		
		
		handSwipe.SetActive(true);
		
		yield return new WaitForEndOfFrame();
		handSwipe.GetComponent<TutorialObject>().PlayAnimation("HandSwipe");
		
		// Turned 90 degrees about z so the horizontal swipe animation reads as an upward swipe.
		handSwipe.transform.eulerAngles = new Vector3(0,0,90);
		
		Player.Instance.lockUnlockVSwipeUP(false);
		Player.Instance.lockUnlockAttack(false);

		
		// UNTIL PLAYER PASES THE HEIGHT OSTACLE
		while(Player.Instance.transform.position.y < 33 || dummie1.transform.position.y < 33)
		{
			yield return new WaitForEndOfFrame();
		}
		
		// Reached once both player and dummy are at height 33 or above; the attack hint is then
		// shown in slow motion.
		handSwipe.SetActive(false);

		
		// Stays slowed until something restores the time scale. TutorialObject.Hit resets it to 1
		// after its hit-stop, so the first hit on this dummy ends the slow motion.
		Time.timeScale = 0.1f;
		shiftVector = new Vector3(5,0,0);
		
		// SPAWN HAND
		GameObject handAttack;
		
		if(dummie1.transform.position.x < Player.Instance.transform.position.x) // EN LA IZQUIERDA
		{
			handAttack = Instantiate(tutorialObject,Player.Instance.transform.position-shiftVector,Quaternion.identity) as GameObject;
		}
		else
		{
			handAttack = Instantiate(tutorialObject,Player.Instance.transform.position+shiftVector,Quaternion.identity) as GameObject;
		}
		
		handAttack.SetActive(true);
		
		yield return new WaitForEndOfFrame();
		handAttack.transform.parent = Player.Instance.transform;
		if(dummie1.transform.position.x < Player.Instance.transform.position.x) // EN LA IZQUIERDA
		{
			handAttack.GetComponent<TutorialObject>().PlayAnimation("HandTouchLeft");
		}
		else
		{
			handAttack.GetComponent<TutorialObject>().PlayAnimation("HandTouch");
		}
		
		// Runs the hint at 100 fps while time is slowed and returns it to 12 fps once timeScale is
		// back to 1.
		handAttack.GetComponent<tk2dSpriteAnimator>().ClipFps = 100;	
		while(Time.timeScale < 1)
		{
			yield return new WaitForEndOfFrame();
			
		}
		handAttack.GetComponent<tk2dSpriteAnimator>().ClipFps = 12;
		// Handed to attackTutorial3, which removes it on the fifth death.
		tempObj = handAttack;
		
		
		upDownTutorial = false;
		
	}
	
	/// <summary>
	/// Runs on the fifth death. It waits for the player to land, calls OnSwitchMode if in gun mode,
	/// and spawns a 5000-health dummy.
	/// </summary>
	IEnumerator attackTutorial3()
	{
		
		Destroy(tempObj);
		Player.Instance.lockControls(true);
		Player.Instance.enableSwitchWeapon = false;
		
		while(!Player.Instance.onGround)
		{
			yield return new WaitForEndOfFrame();
		}
		if(Player.Instance.gunMode)
		{
			// enableSwitchWeapon is false at this point, so it is raised only around the
			// OnSwitchMode call.
			Player.Instance.enableSwitchWeapon = true;
			Player.Instance.OnSwitchMode();
			Player.Instance.enableSwitchWeapon = false;
		}
		
		
		yield return new WaitForSeconds(1);
		
		// INSTANTIATE ENEMIES TO ATTACL
		Vector3 shiftVector = new Vector3(2,0,0);
		GameObject dummie1 = Instantiate(tutorialObject,Player.Instance.transform.position+shiftVector,Quaternion.identity) as GameObject;
		dummie1.SetActive(true);
		yield return new WaitForEndOfFrame();
		dummie1.GetComponent<TutorialObject>().setHealth(5000);
		
		yield return new WaitForSeconds(1);
		
		// SPAWN HAND
		shiftVector = new Vector3(5,5,0);
		GameObject handAttack = Instantiate(tutorialObject,Player.Instance.transform.position+shiftVector,Quaternion.identity) as GameObject;
		handAttack.SetActive(true);
		yield return new WaitForEndOfFrame();
		handAttack.GetComponent<TutorialObject>().PlayAnimation("HandCharge");
		
		shouldLockControls = false;
		
		// With super charge on, TutorialObject.Hit sets a dummy's health to 0 on any hit, so the
		// 5000 health falls in one blow.
		Player.Instance.enableSuperCharge = true;
		
		tempObj = handAttack;
	}
	
	/// <summary>
	/// Runs on the sixth death and again from failedCounter. It records the landing spot, starts
	/// the spawner, and shows a downward swipe hint once time slows.
	/// </summary>
	IEnumerator counterTutorial()
	{
		Player.Instance.enableSuperCharge = false;
		if(tempObj) Destroy(tempObj);
		Player.Instance.lockControls(true);
		Player.Instance.lockUnlockVSwipeDown(false);
		
		
		while(!Player.Instance.onGround)
		{
			yield return new WaitForEndOfFrame();
		}
		
		initPlayerPosition = Player.Instance.transform.position;
		
		destroyChildren();		
		
		
		enemySpawner.StartCoroutine("spawnEnemy",new List<int>{1,1});
		
		
		
		// Waits until other code drops timeScale below 1; this step never slows time itself.
		while(Time.timeScale >= 1)
		{
			yield return new WaitForEndOfFrame();
		}
		
		
		
		
		// SPAWN HAND SWIPE DOWNWARDS
		Vector3 shiftVector;
		shiftVector = new Vector3(-5,7-2,0);
		GameObject handSwipe2 = Instantiate(tutorialObject,Player.Instance.transform.position+shiftVector,Quaternion.identity) as GameObject;
		handSwipe2.SetActive(true);
		yield return new WaitForEndOfFrame();
		handSwipe2.GetComponent<TutorialObject>().PlayAnimation("HandSwipe");
		handSwipe2.GetComponent<tk2dSpriteAnimator>().ClipFps = 100;
		// Turned 270 degrees about z so the swipe reads downward; the 100 fps clip rate is used
		// while time is slowed.
		handSwipe2.transform.eulerAngles = new Vector3(0,0,270);
		Player.Instance.lockUnlockVSwipeDown(false);
		
		Debug.Log("FALSE : " + shouldLockControls);

	}
	
	
	/// <summary>
	/// Shows an upside-down thumbs up, puts the player back, clears the spawner's enemies and
	/// starts counterTutorial again.
	/// </summary>
	IEnumerator failedCounter()
	{
		
		Debug.Log("FAILED");
		
		destroyChildren();
		
		// SPAWN THUMBS UP
		Vector3 shiftVector = new Vector3(0,7,0);
		GameObject handSwipe = Instantiate(tutorialObject,Player.Instance.transform.position+shiftVector,Quaternion.identity) as GameObject;
		handSwipe.SetActive(true);
		yield return new WaitForEndOfFrame();
		handSwipe.GetComponent<TutorialObject>().PlayAnimation("ThumbsUp");
		handSwipe.transform.eulerAngles = new Vector3(0,0,180);
		
		// WaitForSeconds uses scaled time, so 0.5 seconds at scale 0.2 lasts about 2.5 real
		// seconds.
		Time.timeScale = 0.2f;
		yield return new WaitForSeconds(0.5f);
		Time.timeScale = 1;
		// Removes the thumbs up, which has parented itself here during the wait.
		destroyChildren();
		
		
		
		Player.Instance.transform.position = initPlayerPosition;
		
		enemySpawner.destroyChildren();
	
		StartCoroutine("counterTutorial");
	}
	
	/// <summary>
	/// Ends the tutorial: clears all clones and enemies, shows a thumbs up, then unlocks controls
	/// and clears tutorialMode.
	/// </summary>
	public IEnumerator succeededCounter()
	{
		AIDirector.Instance.BossEnemyKilled();
		Debug.Log("PASS");
		destroyChildren();
		enemySpawner.destroyChildren();
		Player.Instance.lockControls(true);
		
		yield return new WaitForSeconds(1f);
		Vector3 shiftVector;
		shiftVector = new Vector3(-5,5,0);
		GameObject handSwipe2 = Instantiate(tutorialObject,Player.Instance.transform.position+shiftVector,Quaternion.identity) as GameObject;
		handSwipe2.SetActive(true);
		yield return new WaitForEndOfFrame();
		handSwipe2.GetComponent<TutorialObject>().PlayAnimation("ThumbsUp");
		
		
		yield return new WaitForSeconds(1f);
		Player.Instance.lockControls(false);
		tutorialMode = false;
	}
	
	
	
	
	/// <summary>
	/// Reached by name through SendMessageUpwards from a dying dummy, and each count starts the
	/// next step by name. attackTutorial1 and shootingTutorial spawn two dummies each, and
	/// UpDownTutorial and attackTutorial3 spawn one each, which lines up with the six cases. Counts
	/// above 6 do nothing.
	/// </summary>
	void UpdateEnemyDeath () 
	{
		enemyDeath++;
		
		switch (enemyDeath) 
		{
			case 1:
			{
				StartCoroutine("attackTutorial2");
				break;
			}
			case 2:
			{
				StartCoroutine("shootingTutorial");
				break;
			}	
			case 3:
			{
				StartCoroutine("shootingTutorial2");
				break;
			}
			case 4:
			{
				StartCoroutine("rollingTutorial");
				break;
			}			
			case 5:
			{
				StartCoroutine("attackTutorial3");
				break;
			}
			case 6:
			{
				StartCoroutine("counterTutorial");
				break;
			}
		}
		
	}
	
	/// <summary>
	/// Destroy takes effect at the end of the frame, so childCount and the indices stay stable
	/// while the loop runs.
	/// </summary>
	void destroyChildren()
	{
		for(int i = 0; i<transform.childCount; i++)
		{
			Destroy(transform.GetChild(i).gameObject);
		}
	}
	
	void OnDestroy()
	{
		Instance = null;
	}
	
}

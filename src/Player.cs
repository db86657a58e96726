/*
 * Runs the player character's movement, attacks, damage and special moves each frame. Update
 * applies a hand-rolled gravity to vertical speed and eases horizontal dashes toward a target,
 * then controls() turns left/right attack input into ground or air combo steps. Attacks are
 * resolved by sphere overlap checks that message each collider found. Landing, boundary wrapping,
 * counters, knockback and pausing all coordinate through shared flags such as onGround, goingDown,
 * inCombo, countered, invincible and the lock fields. Many coroutines are started by name so
 * StopCoroutine and StopAllCoroutines can cancel them, and Time.timeScale is changed for
 * slow-motion and pause effects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Player : MonoBehaviour {
    /// <summary>
    /// Assigned in Awake and cleared in OnDestroy, so whichever Player ran Awake last is the one
    /// other code reaches.
    /// </summary>
    public static Player Instance { get; private set; }
	
	public CameraControl my3DCamera;
	public CameraControl my2DCamera;
	public TouchController touchController;
	
	/// <summary>
	/// startDash, interpolator, dashSpeed and dashVector together describe one horizontal dash;
	/// Update advances it until the player's x is within 0.1 of dashVector.x.
	/// </summary>
	public bool startDash;
	private float interpolator;
	public float dashSpeed = 0.4f;
	private Vector3 dashVector;
	
	private tk2dSpriteAnimator guyMan;
	public bool facingRight = true;
	private bool inCombo;
	public bool isRolling;
	public CombatDirector combatant;
	
	/// <summary>
	/// Set to -0.6 in Start. Update subtracts gravity * Time.deltaTime from yspeed, so yspeed grows
	/// by 0.6 per second of air time.
	/// </summary>
	private float gravity;
	/// <summary>
	/// Subtracted from y every airborne frame, so a positive value falls and a negative value
	/// rises; for example -0.4 moves the player up 0.4 units per frame.
	/// </summary>
	private float yspeed = 0.2f;
	public bool onGround;
	/// <summary>
	/// Read only by staggeredDownAttack, where -jumpPower * .8 gives a downward speed of 0.8 per
	/// frame.
	/// </summary>
	private int jumpPower = -1;
	
	public bool goingUp;
	public bool goingDown;
	
	public int health;
	private int maxHealth;
	public bool takingDamage;
	public bool countered;
	public Vector3 shiftVector;
	public bool isSlideAttacking;
	public bool isAttacking;
	public tk2dTextMesh healthMeterText;
	public CameraShake camShake;
	/// <summary>
	/// lockAttack is checked before either side in controls(), so setting it blocks both attack
	/// directions even when lockAttackLeft or lockAttackRight is clear.
	/// </summary>
	private bool lockAttack;
	private bool lockAttackRight;
	private bool lockAttackLeft;
	
	private bool lockVerticalSwipeUP;
	private bool lockVerticalSwipeDown;
	private bool lockHorizontalSwipe;
	
	public Transform leftBoundaryCollider;
	public Transform rightBoundaryCollider;
	public int numCounters;
	
	/// <summary>
	/// Set only by Death; while true, OnDamage ignores further hits.
	/// </summary>
	private bool dying;
	/// <summary>
	/// Radius of the most recent Attack overlap sphere, also drawn by OnDrawGizmos. AirDashAttack
	/// uses its own local radius instead.
	/// </summary>
	private float attackRadius;
	public GameObject slash1FX;
	public bool gunMode;
	public tk2dSpriteAnimator GroundFX;
	public tk2dSpriteAnimator statusFX;
	public tk2dSpriteAnimator weaponUI;
	public bool switchingMode;
	
	/// <summary>
	/// Cooldown for counterAttempt: it is set to 30 and drops by 30 per second in Update, so a new
	/// counter can start about one second later.
	/// </summary>
	private float counterDelay;
	public bool enableSwitchWeapon = true;
	public bool enableSuperCharge = true;
	public string groundFXName;
	public string ambientSFX;
	/// <summary>
	/// VoiceOver plays one of these sound names at random.
	/// </summary>
	private List<string> voiceOvers = new List<string> {"collectIt", "letsGo", "receiveit", "oshe", "washere", "weArePlaying"};
	private bool gamePaused = false;
	
	public LensFlare flare;
	/// <summary>
	/// Seconds spent airborne since the last landing. It is reported as a whole number and reset to
	/// 0 in OnTriggerEnter.
	/// </summary>
	private float airTime;
	public bool untouched = true;
	/// <summary>
	/// When true, OnDamage returns before any other check, so even counters and freezes are
	/// skipped.
	/// </summary>
	private bool invincible;
	/// <summary>
	/// True from SpawnPlayer until the first landing. It suppresses the landing hit-pause and the
	/// vertical camera adjustment in Update.
	/// </summary>
	private bool isSpawned;
	public GameObject brosJ;
	
	public GameObject parallaxCam;
	
	public bool isDoingSpecial;
	public bool readyForSpecial;
	/// <summary>
	/// Number of special attacks left. It is loaded in Start, decremented on each release and shown
	/// by updateText.
	/// </summary>
	private int specialChances = 0;
	public tk2dTextMesh specialChancesText;
	
	private GameObject vortex;
	public GameObject downAttackFX;
	public GameObject specialAttackFX;
	public GameObject specialGunFX;
	
	/// <summary>
	/// Sets the singleton in Awake so other components can use Player.Instance from their Start.
	/// </summary>
	void Awake() {
		Instance = this;
	}
	
	void Start () {
		// Outside the tutorial, starting health comes from the upgrade data with 100 as the
		// fallback. In the tutorial the inspector value is kept.
		if(!TutorialManager.Instance) {
			health = UpgradeManager.Instance.GetHealth(100);
		}
		
		
		//preload particle effects
		CFX_SpawnSystem.PreloadObject(slash1FX, 5);
		
		guyMan = GetComponent<tk2dSpriteAnimator>();
		combatant = GetComponent<CombatDirector>();
		
		// Moves the player to the 2D camera's x first, then parents both cameras to the player so
		// they follow it from there.
		transform.position = new Vector3(my2DCamera.transform.position.x, transform.position.y, transform.position.z);
		my2DCamera.transform.parent = transform;
		parallaxCam.transform.parent = transform;
		
		touchController.gameObject.SetActive(true);
		
		gravity = -0.6f;
		
		camShake = GetComponent<CameraShake>();
		
		SoundManager.Instance.playGameOST();
		
		// Started by name, like most coroutines here, so later code can stop it by the same
		// string.
		StartCoroutine("SpawnPlayer");
		
		
		my2DCamera.zoomToPosition2D(5, new Vector3(0, 6, -160), transform, 0.3f);
		my2DCamera.dashToPosition(new Vector3(0, 5, -160));
		
		specialChances = UpgradeManager.Instance.GetSpecialAttack();
		updateText();
		
		StartCoroutine("AmbientSoundEffects");
		StartCoroutine("camControl");
		
		panCam = GameObject.Find ("Camera").GetComponent<Pan_Camera>();
		
		panCam.InitializeCam();
		
		// Stage names containing "Survival" or "4" start the pan camera with a Y dash of 37.
		if(GameDirector.Instance.stageName.Contains("Survival") || GameDirector.Instance.stageName.Contains("4")) {
			panCam.SetYDashVector(37);
		}
		panCam.SetXDashVector(-300);
		
		// Must run after health is set above. HealthPercentage and the UI health ratio are
		// measured against this starting value.
		maxHealth = health;
		
		// A gun-only mission switches to gun mode before weapon switching is disabled.
		// OnSwitchMode does nothing once enableSwitchWeapon is false, so this order matters.
		switch(MissionManager.Instance.WeaponLimit()) {
			case Mission_Type.WEAPON_SWORD:
				enableSwitchWeapon = false;
				break;
			case Mission_Type.WEAPON_GUN:
				OnSwitchMode();
				enableSwitchWeapon = false;
				break;
		}
		
		// Sword and gun damage used by Attack for normal hits, with 10 and 1 as fallbacks.
		swordUpgrade = UpgradeManager.Instance.GetSwordPower(10);
		gunUpgrade = UpgradeManager.Instance.GetGunPower(1);
		
		GameplayUI.Instance.RefreshHealth(1);
	}
	
	public bool iDied;
	public bool counter2;
	private int swordUpgrade;
	private int gunUpgrade;
	
	Pan_Camera panCam;
	
	/// <summary>
	/// Loops for the object's lifetime. The int overload of Random.Range(5, 15) waits a whole
	/// number of seconds from 5 to 14 between sounds.
	/// </summary>
	IEnumerator AmbientSoundEffects () {
		while(true) {
			yield return new WaitForSeconds(Random.Range(5, 15));
			if(!string.IsNullOrEmpty(ambientSFX)) {
				SoundManager.Instance.playSFX(ambientSFX);
			}
		}
	}
	
	/// <summary>
	/// Holds the spawn animation on the ground for 0.75 s, then sets the player falling with
	/// goingDown. The first landing therefore runs the down-slam branch in OnTriggerEnter.
	/// </summary>
	IEnumerator SpawnPlayer() {
		isSpawned = true;
		weaponUI.Play("SwordSwitch");
		lockControls(true);
		onGround = true;
		guyMan.Play("Spawn");
		yield return new WaitForSeconds(.75f);
		guyMan.Play("SpawnLoop");
		onGround = false;
		goingDown = true;
		numCounters = 0;
	}
	
	// Update is called once per frame
	void Update () {
		// The player falls when airborne, not rolling and not paused. A grounded player above the
		// floor height of 32 also falls, so it never floats after leaving a ledge.
		if((!gamePaused && !onGround && !isRolling) || (onGround && transform.position.y > 32)) {
			transform.position = new Vector3(transform.position.x, transform.position.y - yspeed, transform.position.z);
			// For example, at 60 fps yspeed grows by 0.01 per frame, so a jump starting at -0.4
			// stops rising after about 40 frames.
			yspeed -= gravity * Time.deltaTime;
			// After spawning, the pan camera's vertical dash follows the fall speed, but only
			// while yspeed is below 0.4.
			if(!isSpawned && yspeed < .4) {
				panCam.SetYDashVector(-yspeed);
				
			}
			my2DCamera.dashToPosition(new Vector3(0, 2, -160));
			
			airTime += Time.deltaTime;
			if(!TutorialManager.Instance) {
				SimpleAchievement.Instance.updateAchievement("ACHIEVEMENT_ID_06", (int)airTime);
				MissionManager.Instance.UpdateAirTime((int)airTime);
			}
			
		}
		//CELESTE DASH CONTROL
		if(!gamePaused && startDash) {
			// interpolator is a growing lerp fraction applied to the current position, so the dash
			// covers a larger share of the remaining gap each frame and eases into the target.
			// Because Lerp covers all axes, y is also pulled toward dashVector.y.
			if(interpolator < 1)
			{
				interpolator += Time.deltaTime * dashSpeed;
			}
			transform.position = Vector3.Lerp(transform.position, dashVector, interpolator);
			// Ending the dash restores the default dashSpeed of 0.4, undoing the faster 3 set by
			// SlideToEnemy.
			if(Mathf.Abs(transform.position.x - dashVector.x) < 0.1)
			{
				startDash = false;
				dashSpeed = 0.4f;
			}
		}
		
		controls();
		
		// The cooldown only counts down here and is never clamped, so it can end slightly below
		// zero.
		if(counterDelay > 0) {
			counterDelay -= 30f * Time.deltaTime;
		}
		
		// Hard floor at y = 32. It runs after every movement step this frame so that nothing
		// leaves the player below it.
		if(transform.position.y < 32) {
			transform.position = new Vector3(transform.position.x, 32, transform.position.z);
		}
	}
	
	/// <summary>
	/// Trigger names containing "LeftBoundary" or "RightBoundary" wrap the player to the opposite
	/// side. Any other trigger counts as landing on the ground.
	/// </summary>
	public void OnTriggerEnter(Collider g) {
		if(g.transform.name.Contains("LeftBoundary")) {
			Vector3 offsetVector = new Vector3(3, 0, 0);
			// The 3-unit offset places the player just inside the opposite boundary, so it does
			// not touch that trigger and wrap straight back.
			MoveWorldToBoundaryCollider((rightBoundaryCollider.position - offsetVector));
		}
		else if(g.transform.name.Contains("RightBoundary")) {
			Vector3 offsetVector = new Vector3(3, 0, 0);
			MoveWorldToBoundaryCollider((leftBoundaryCollider.position + offsetVector));
		}
		else {
			// Landing resets air time, plays the ground effect and clears finalAttack. Idle is
			// played unless a roll animation is running.
			airTime = 0;
			MissionManager.Instance.UpdateAirTime((int)airTime);
			GroundFX.gameObject.SetActive(true);
			GroundFX.Play(groundFXName);
			combatant.finalAttack = false;
			if(!isRolling) {
				guyMan.Play("Idle");
			}
			// Landing with goingDown set performs a slam: a ground attack, sounds, camera shake
			// and the down-attack effect. Outside the tutorial it also unlocks controls if the
			// game is in play.
			if(goingDown) {
				if(!isSpawned) {
					StartCoroutine("hitPause", 0.1f);
				}
				if(!GameDirector.Instance.stageName.Contains("6")) {
					SoundManager.Instance.playSFX("vacuum");
					SoundManager.Instance.playSFX("boom3");
				}
				combatant.finalAttack = true;
				StartCoroutine("Attack");
				SoundManager.Instance.playSFX("grunt1");
				guyMan.Play("DownLand");
				camShake.camShake(.008f, .001f);
				if(!TutorialManager.Instance) {
					if(GameDirector.Instance.inPlay) {
						lockControls(false);
					}
				}
				GameObject fx = CFX_SpawnSystem.GetNextObject(downAttackFX, true);
				fx.transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z);
			}
			
			// A slam keeps invincibility for one more second. A normal landing clears it right
			// away.
			if(goingDown) {
				StartCoroutine(removeInvincibility(1));
			}
			else {
				StartCoroutine(removeInvincibility(0));
			}
			// Clears every airborne and combo flag, including the combatant's goingUp, so the next
			// input starts a fresh ground combo.
			onGround = true;
			goingUp = false;
			combatant.goingUp = false;
			goingDown = false;
			inCombo = false;
			isSpawned = false;
		}
	}
	
	/// <summary>
	/// Waits 2 s, then recenters the camera shake every 2 s unless a counter, execution, pause or
	/// special is in progress.
	/// </summary>
	IEnumerator camControl () {
		yield return new WaitForSeconds(2);
		while(true) {
			if(!countered && !AIDirector.Instance.isExecution && !gamePaused && !isDoingSpecial) {
				camShake.centerCam();
			}
			yield return new WaitForSeconds(2);
		}
	}
	
	/// <summary>
	/// Toggles between sword and gun when allowed, updates the CombatDirector and plays the
	/// matching UI animation and sound. It also records the switch for the tutorial.
	/// </summary>
	public void OnSwitchMode() {
		if(enableSwitchWeapon) {
			switchingMode = true;
			combatant.OnSwitchMode();
			
			if(gunMode) {
				gunMode = false;
				weaponUI.Play("SwordSwitch");
				SoundManager.Instance.playSFX("SwordSwitch");
			}
			else {
				gunMode = true;
				weaponUI.Play("GunSwitch");
				SoundManager.Instance.playSFX("GunSwitch");
			}
			
			StartCoroutine("endSwitchMode");
			
			if(TutorialManager.Instance) {
				TutorialManager.Instance.weaponSwitched = true;
			}
		}
	}
	
	/// <summary>
	/// Keeps switchingMode true for three frame ends. During that time controls() ignores attack
	/// taps.
	/// </summary>
	IEnumerator endSwitchMode() {
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		switchingMode = false;
	}
	
	/// <summary>
	/// Faces the requested direction even when the special cannot start. The charge only begins
	/// with a special left, on the ground and not taking damage.
	/// </summary>
	public void specialMove(bool direction) {
		facingRight = direction;
		guyMan.Sprite.FlipX = !direction;
		if(specialChances > 0) {
			if(onGround && !takingDamage) {
				StartCoroutine("_specialMove");
			}
		}
	}
	
	/// <summary>
	/// Has the same gates as specialMove; the coroutine it starts waits until the charge is ready.
	/// </summary>
	public void specialMoveRelease() {
		if(specialChances > 0) {
			if(onGround && !takingDamage) {
				StartCoroutine("_specialMoveRelease");
			}
		}
	}
	
	/// <summary>
	/// If a previous charge is still ready, waits until it is released. Then locks controls, makes
	/// the player invincible, shows the vortex and near-freezes time.
	/// </summary>
	IEnumerator _specialMove() {
		if(!enableSuperCharge) yield break;
		
		isDoingSpecial = true;
		// WaitForEndOfFrame ignores Time.timeScale, so these waits keep advancing even when time
		// is almost stopped.
		while(readyForSpecial) { yield return new WaitForEndOfFrame(); }
		while(my2DCamera.startDash) { yield return new WaitForEndOfFrame(); }
		Time.timeScale = 1;
		lockControls(true);
		invincible = true;
		lockControls(true);
		
		if(vortex == null) {
			vortex = Instantiate(Resources.Load("Prefabs/Vortex2", typeof(GameObject))) as GameObject;
			vortex.transform.parent = transform;
			vortex.transform.localPosition = new Vector3(0, 2, 0);
		}
		vortex.SetActive(true);
		
		if(!gunMode) guyMan.Play("SpecialAttackCharge");
		else guyMan.Play("SpecialAttackGun");

		my2DCamera.zoomToPosition2D(2, new Vector3(0, 2, -160), transform, 0.3f);
        my2DCamera.dashToPosition(new Vector3(0, 2, -160));
		
		SoundManager.Instance.playSFX("timeStop");
		StartCoroutine(SoundManager.Instance.fadeOutMusic(0.1f, false));
		
		yield return new WaitForSeconds(.2f);
		// Time drops to 0.01, and the vortex particle speed is raised to 500 against it.
		// OnPauseGame then lowers time further and pauses enemies, after which readyForSpecial
		// allows the release to continue.
		Time.timeScale = 0.01f;
		vortex.GetComponent<ParticleSystem>().playbackSpeed = 500f;
		OnPauseGame();
		readyForSpecial = true;
	}
	
	/// <summary>
	/// Waits for the charge to be ready and the camera to stop moving. Then restores time, removes
	/// the vortex and fires the special through Attack while isDoingSpecial is still true, so the
	/// special HitEvent is built.
	/// </summary>
	IEnumerator _specialMoveRelease() {
		if(!enableSuperCharge) yield break;
		
		// This can only end after _specialMove sets readyForSpecial. Frame-based waits keep it
		// running while time is near zero.
		while(!readyForSpecial) {
			yield return new WaitForEndOfFrame();
		}
		while(my2DCamera.startDash || my2DCamera.startZoom) { yield return new WaitForEndOfFrame(); }
		MissionManager.Instance.LimitedAttacks();
		lockControls(false);
		Time.timeScale = 1;
		Debug.Log("SPECIAL RELEASE!");
		if(vortex) Destroy(vortex);
		// Stops a charge coroutine that may still be waiting before this release continues.
		StopCoroutine("_specialMove");
		SoundManager.Instance.maxVolume();
		if(!gunMode) {
			guyMan.Play("SpecialAttack");
			SoundManager.Instance.playSFX("boom3");
			SoundManager.Instance.playSFX("grunt1");
		}
		else {
			guyMan.Play("Gun1");
			SoundManager.Instance.playSFX("boom3");
		}
		
		OnResumeGame();
		combatant.finalAttack = true;
		StartCoroutine("Attack");
		
		SoundManager.Instance.playSFX("timeStart");
		my2DCamera.zoomToPosition2D(5, new Vector3(0, 6, -160), transform, 0.3f);
        my2DCamera.dashToPosition(new Vector3(0, 5, -160));
		
		
		isDoingSpecial = false;
		StartCoroutine(removeInvincibility(.5f));
		
		readyForSpecial = false;
		// One special is used only after the release completes. specialChances is not changed if
		// the release is cancelled earlier.
		specialChances--;
		updateText();
		lockControls(false);
	}
	
	/// <summary>
	/// Waits only while the camera is both dashing and zooming, then waits secs in scaled time
	/// before clearing invincibility.
	/// </summary>
	IEnumerator removeInvincibility(float secs) {
		while(my2DCamera.startDash && my2DCamera.startZoom) { yield return new WaitForEndOfFrame(); }
		yield return new WaitForSeconds(secs);
		invincible = false;
	}
	
	/// <summary>
	/// Wraps the world: the player's x jumps to destinationPosition.x. Each enemy, enemy projectile
	/// and the dash target keep the same x offset from the player. For example, with the player at
	/// 100, an enemy at 104 and a destination of 10, the enemy lands at 14.
	/// </summary>
	private void MoveWorldToBoundaryCollider(Vector3 destinationPosition) {
		Transform container = AIDirector.Instance.enemySpawner.transform;
		for(int i=0; i<container.childCount; i++) {
			Transform child = container.GetChild(i);
			Vector3 distanceBetweenPlayerAndEnemy = transform.position - child.position;
			
			// Enemies get a MoveToBoundary message with the destination before they are moved.
			// Receivers are optional here.
			child.SendMessage("MoveToBoundary", destinationPosition, SendMessageOptions.DontRequireReceiver);
			child.position = new Vector3(destinationPosition.x - distanceBetweenPlayerAndEnemy.x, child.position.y, child.position.z);
		}
		
		GameObject[] projectiles = GameObject.FindGameObjectsWithTag("EnemyProjectiles");
		for(int i=0; i<projectiles.Length; i++) {
			Transform child = projectiles[i].transform;
			Vector3 distanceBetweenPlayerAndEnemy = transform.position - child.position;
			
			child.position = new Vector3(destinationPosition.x - distanceBetweenPlayerAndEnemy.x, child.position.y, child.position.z);
		}
		
		// Moving the dash target with the world keeps a dash in progress from lerping back across
		// the map.
		Vector3 distanceBetweenPlayerAndDashVector = transform.position - dashVector;
		dashVector = new Vector3(destinationPosition.x - distanceBetweenPlayerAndDashVector.x, dashVector.y, dashVector.z);
		
		
		transform.position = new Vector3(destinationPosition.x, transform.position.y, transform.position.z);
	}
	
	/// <summary>
	/// Called every frame from Update. A left attack is checked first, and the right side is only
	/// read when no left attack was detected.
	/// </summary>
	public void controls () {
		if(!lockAttack) {
			// Half the screen width is passed to the touch checks. The keyboard gives the same
			// left-attack input.
			if(!lockAttackLeft && !switchingMode && (touchController.touchLeft(Screen.width/2) || Keyboard_Controller.Instance.AttackLeft())) {
				if(TutorialManager.Instance && TutorialManager.Instance.upDownTutorial) {
				Time.timeScale = 1;
				}
				// The four branches cover starting a ground combo, queuing the next ground hit,
				// starting an air combo and queuing the next air hit. A queued hit is skipped once
				// the combatant reports a final attack.
				if(!inCombo && !isRolling && onGround && !countered) {
					if(facingRight) {
						facingRight = false;
					}
					
					StartCoroutine("Attack");
					combatant.Attack(guyMan);
					inCombo = true;
				}
				else if(inCombo && !isRolling && !combatant.queuedAttackCheck && onGround && !countered) {
					if(facingRight) {
						facingRight = false;
					}
					if(!combatant.finalAttack)
					combatant.StartCoroutine("QueuedAttack", guyMan);
				}
				else if(!inCombo && !isRolling && !onGround && !countered) {
					if(facingRight) {
						facingRight = false;
					}
					airJump();
					StartCoroutine("Attack");
					combatant.AirAttack(guyMan);
					inCombo = true;
				}
				else if(inCombo && !isRolling && !combatant.queuedAttackCheck && !onGround && !countered) {
					if(facingRight) {
						facingRight = false;
					}
					if(!combatant.finalAttack)
					combatant.StartCoroutine("QueuedAttack", guyMan);
				}
			}
			else if(!lockAttackRight && !switchingMode) {
				if(touchController.touchRight(Screen.width/2) || Keyboard_Controller.Instance.AttackRight()) {
					if(TutorialManager.Instance && TutorialManager.Instance.upDownTutorial) {
					Time.timeScale = 1;
					}
					if(!inCombo && !isRolling && onGround && !countered) {
						if(!facingRight) {
							facingRight = true;
						}
						
						StartCoroutine("Attack");
						combatant.Attack(guyMan);
						inCombo = true;
					}
					else if(inCombo && !isRolling && !combatant.queuedAttackCheck && onGround && !countered) {
						if(!facingRight) {
							facingRight = true;
						}
						if(!combatant.finalAttack)
						combatant.StartCoroutine("QueuedAttack", guyMan);
					}
					else if(!inCombo && !isRolling && !onGround && !countered) {
						if(!facingRight) {
							facingRight = true;
						}
						StartCoroutine("Attack");
						airJump();
						combatant.AirAttack(guyMan);
						inCombo = true;
					}
					else if(inCombo && !isRolling && !combatant.queuedAttackCheck && !onGround && !countered) {
						if(!facingRight) {
							facingRight = true;
						}
						if(!combatant.finalAttack)
						combatant.StartCoroutine("QueuedAttack", guyMan);
					}
				}
			}
		}
		
		// When the current animation ends, the player returns to Idle or AirIdle and the roll,
		// combo, damage and queued-attack flags are cleared. Outside the tutorial, controls also
		// unlock unless an execution is running.
		if(!guyMan.Playing) {
			if(onGround) {
				guyMan.Play("Idle");
			}
			else if(!onGround) {
				guyMan.Play("AirIdle");
			}
			
			isRolling = false;
			inCombo = false;
			takingDamage = false;
			combatant.queuedAttackCheck = false;
			if(!TutorialManager.Instance) {
				if(!AIDirector.Instance.isExecution) {
					lockControls(false);
				}
			}
			
		}
	}
	
	/// <summary>
	/// Builds a HitEvent and collects colliders in a sphere in front of the player. After 0.1 s it
	/// sends each collider Hit, or SpecialHit during an execution. The box collider center is moved
	/// to match the facing side.
	/// </summary>
	public IEnumerator Attack() {
		bool goingDownCheck = goingDown;
		if(facingRight) {
			// Sword attacks, up or down attacks and counters reach 1 unit ahead. A plain gun shot
			// reaches 6 units ahead.
			if(!gunMode || combatant.goingUp || goingDown || goingDownCheck || countered) {
				shiftVector = new Vector3(1, 2, 0);
			}
			else {
				shiftVector = new Vector3(6, 2, 0);
			}
			guyMan.Sprite.FlipX = false;
			GetComponent<BoxCollider>().center = new Vector3(-0.5f, 1.45f, 0);
		}
		else {
			if(!gunMode || combatant.goingUp || goingDown || goingDownCheck || countered) {
				shiftVector = new Vector3(-1, 2, 0);
			}
			else {
				shiftVector = new Vector3(-6, 2, 0);
			}
			guyMan.Sprite.FlipX = true;
			GetComponent<BoxCollider>().center = new Vector3(0.5f, 1.45f, 0);
		}
		
		// Gun shots use radius 5 and sword hits radius 1. Up and down attacks fall back to 1, and
		// executions use 2.
		attackRadius = gunMode ? 5 : 1;
		if(combatant.goingUp || goingDownCheck) {
			attackRadius = 1;
		}
		
		if(AIDirector.Instance.isExecution) {
			attackRadius = 2;
		}
		
		HitEvent he;
		// Specials deal a fixed 50 in melee or 30 ranged. Otherwise damage comes from the upgrade
		// values loaded in Start.
		if(!gunMode || combatant.goingUp || goingDown) {
			if(isDoingSpecial) {
				he = new HitEvent(50, transform.position, specialAttackFX, false, "MELEE");
				he.specialAttack = true;
			}
			else {
				he = new HitEvent(swordUpgrade, transform.position, slash1FX, false, "MELEE");
			}
		}
		else {
			if(isDoingSpecial) {
				he = new HitEvent(30, transform.position, specialGunFX, false, "RANGED");
				he.specialAttack = true;
			}
			else {
				he = new HitEvent(gunUpgrade, transform.position, slash1FX, false, "RANGED");
			}
		}
		// The collider list is taken now, before the 0.1 s wait. Targets are those present at the
		// moment of the swing.
		Collider[] hitColliders = Physics.OverlapSphere(transform.position + shiftVector, attackRadius);
		
		//SLIDE TO LAND A HIT
		if(!goingUp && !goingDownCheck && !gunMode) {
			SlideToEnemy(hitColliders);
		}
		
		
		
		yield return new WaitForSeconds(.1f);
		
		// The null check skips colliders destroyed during the wait.
		for(int i=0; i<hitColliders.Length; i++) {
			if(hitColliders[i] != null) {
				// During an execution, each hit waits until the Execution animation is playing, so
				// the damage lines up with it.
				if(AIDirector.Instance.isExecution) {
					while(!guyMan.IsPlaying("Execution")) {
						yield return new WaitForEndOfFrame();
					}
					Debug.LogError("EXECUTE " + hitColliders[i].name);
					hitColliders[i].SendMessage("SpecialHit", he, SendMessageOptions.RequireReceiver);
				}
				else {
					hitColliders[i].SendMessage("Hit", he, SendMessageOptions.RequireReceiver);
				}
			}
			
		}
		
		
	}
	
	/// <summary>
	/// directions holds the facing as "True"/"False" and the swipe as "right"/"left", as moveRight
	/// and moveLeft build it. Sends Hit with 10 damage to every collider within radius 1.
	/// </summary>
	public IEnumerator AirDashAttack(List<string> directions) {
		string currentDirection = directions[0];
		string swipeDirection = directions[1];
		yield return new WaitForEndOfFrame();
		
		
		float attackRadius = 1;
		
		
		// With the swipes moveRight and moveLeft pass, this test depends on facing only: facing
		// right hits 2 units to the right, otherwise 2 to the left.
		if(currentDirection == true.ToString() && (swipeDirection == "right" || swipeDirection == "left")) {
			shiftVector = new Vector3(2, 2, 0);
			GetComponent<BoxCollider>().center = new Vector3(-0.5f, 1.45f, 0);
		}
		else {
			shiftVector = new Vector3(-2, 2, 0);
			GetComponent<BoxCollider>().center = new Vector3(0.5f, 1.45f, 0);
		}
		combatant.finalAttack = true;
		
		HitEvent he = new HitEvent(10, transform.position, slash1FX, false, "MELEE");
		
		Collider[] hitColliders = Physics.OverlapSphere(transform.position + shiftVector, attackRadius);
		
		for(int i=0; i<hitColliders.Length; i++) {
			hitColliders[i].SendMessage("Hit", he, SendMessageOptions.RequireReceiver);
		}
	}
	
	/// <summary>
	/// Sets vertical speed directly. The default -0.1 is a small upward lift.
	/// </summary>
	public void airJump(float newAirJumpPower = -0.1f) {
		yspeed = newAirJumpPower;
	}
	
	/// <summary>
	/// Finds how far to slide so the player stops 2 units from the nearest enemy within 3 units of
	/// x distance. An enemy 2.5 away gives a 0.5 slide, and one 1.5 away gives 0. With no such
	/// enemy the slide is 3.
	/// </summary>
	void SlideToEnemy(Collider[] enemies) {
		isSlideAttacking = true;
		float closestEnemyDistance = 3;
		for(int i=0; i<enemies.Length; i++) {
			if(enemies[i].tag == "Enemy") {
				float distanceToEnemy = Mathf.Abs(transform.position.x - enemies[i].transform.position.x);
				if(distanceToEnemy < 3 && distanceToEnemy - 2 < closestEnemyDistance) {
					closestEnemyDistance = distanceToEnemy - 2;
					if(closestEnemyDistance < 0) {
						closestEnemyDistance = 0;
					}
				}
			}
		}
		// A nonzero slide uses dashSpeed 3. moveRight and moveLeft keep it because
		// isSlideAttacking is still true during their call.
		if(closestEnemyDistance > 0) {
			dashSpeed = 3f;
		}
		if(facingRight) {
			moveRight(closestEnemyDistance);
		}
		else {
			moveLeft(closestEnemyDistance);
		}
		isSlideAttacking = false;
	}
	
	/// <summary>
	/// Looks in a radius-10 sphere ahead for enemies. An enemy 8 away on x gives 6, while one 5
	/// away gives 3, which is reset to 10. A result of 10 means no usable enemy was found.
	/// </summary>
	public float CalculateShortestDistanceToEnemy() {
		float closestEnemyDistance = 10;
		Collider[] enemies = Physics.OverlapSphere(transform.position + shiftVector, 10);
		for(int i=0; i<enemies.Length; i++) {
			if(enemies[i].tag == "Enemy") {
				float distanceToEnemy = Mathf.Abs(transform.position.x - enemies[i].transform.position.x);
				if(distanceToEnemy < closestEnemyDistance) {
					closestEnemyDistance = distanceToEnemy - 2;
					if(closestEnemyDistance < 4) {
						closestEnemyDistance = 10;
					}
				}
			}
		}
		return closestEnemyDistance;
	}
	
	
	/// <summary>
	/// On the ground this cancels any dash, faces the swipe direction and starts delayedJump with
	/// its upward attack. In the air it queues an air up-attack unless the combatant is already
	/// going up.
	/// </summary>
	public void moveUp(bool direction) {
		if(!countered && !takingDamage && !lockVerticalSwipeUP) {
			combatant.finalAttack = false;
			
			if(onGround) {
				startDash = false;
				goingUp = true;
				facingRight = direction;
				
				if(onGround) {
					isRolling = false;
					StartCoroutine(delayedJump());
				}
				else {
					StartCoroutine(delayedJump(-0.1f));
				}
				combatant.resetCombatLevel();
			}
			else {
				if(!onGround && !combatant.goingUp) {
					combatant.StartCoroutine("QueuedAirUpAttack", guyMan);
				}
			}
		}
	}
	
	/// <summary>
	/// Starts the up attack first, then after 0.1 s sets the rising speed (default -0.4) and leaves
	/// the ground.
	/// </summary>
	public IEnumerator delayedJump(float newJumpPower = -0.4f) {
		combatant.UPAttack(guyMan);
		StartCoroutine("Attack");
		yield return new WaitForSeconds(0.1f);
		yspeed = newJumpPower;
		goingUp = true;
		inCombo = true;
		onGround = false;
	}
	
	/// <summary>
	/// Starts a rightward dash of distance units unless one is already running. Vertical speed is
	/// zeroed so the dash holds its height. Slides skip the roll and air-dash extras.
	/// </summary>
	public void moveRight(float distance) {
		if(!isSlideAttacking) {
			dashSpeed = 0.4f;
		}
		if(!countered && !lockHorizontalSwipe) {
			if(!startDash) {
				panCam.SetXDashVector(distance);
				yspeed = 0;
				interpolator = 0;
				dashVector = transform.position;
				dashVector.x = transform.position.x + distance;
				startDash = true;
				
				// A ground dash is a roll. An air dash also hits through AirDashAttack, and its
				// animation depends on whether the player faces the dash direction.
				if(!isSlideAttacking) {
					isRolling = true;
					if(onGround) {
						guyMan.Play("Roll");
					}
					else {
						List<string> _directions = new List<string>();
						_directions.Add(facingRight.ToString());
						_directions.Add("right");
						
						StartCoroutine("AirDashAttack", _directions);
						if(facingRight) {
							guyMan.Play("AirDashForward");
							SoundManager.Instance.playSFX("grunt3");
							SoundManager.Instance.playSFX("boom2");
						}
						else {
							guyMan.Play("AirDashBack");
							SoundManager.Instance.playSFX("grunt3");
							SoundManager.Instance.playSFX("boom2");
						}
					}
				}
			}	
			// Facing and the collider offset turn right even when a dash was already running.
			if(!facingRight) {
				guyMan.Sprite.FlipX = false;
				facingRight = true;
				GetComponent<BoxCollider>().center = new Vector3(-0.5f, 1.45f, 0);
			}	
		}
		
	}
	
	/// <summary>
	/// Mirror of moveRight: the target is distance units to the left and the pan camera gets the
	/// negative distance.
	/// </summary>
	public void moveLeft(float distance) {
		if(!isSlideAttacking) {
			dashSpeed = 0.4f;
		}
		if(!countered && !lockHorizontalSwipe) {		
			if(!startDash) {
				panCam.SetXDashVector(-distance);
				yspeed = 0;
				interpolator = 0;
				dashVector = transform.position;
				dashVector.x = transform.position.x - distance;
				startDash = true;
				
				if(!isSlideAttacking) {
					isRolling = true;
					if(onGround) {
						guyMan.Play("Roll");
					}
					else {
						List<string> _directions = new List<string>();
						_directions.Add(facingRight.ToString());
						_directions.Add("left");
						
						StartCoroutine("AirDashAttack", _directions);
						if(facingRight) {
							guyMan.Play("AirDashBack");
							SoundManager.Instance.playSFX("grunt3");
							SoundManager.Instance.playSFX("boom2");
						}
						else {
							guyMan.Play("AirDashForward");
							SoundManager.Instance.playSFX("grunt3");
							SoundManager.Instance.playSFX("boom2");
						}
					}
				}
			}
			if(facingRight) {
				guyMan.Sprite.FlipX = true;
				facingRight = false;
				GetComponent<BoxCollider>().center = new Vector3(0.5f, 1.45f, 0);
			}	
		}
	}
	
	/// <summary>
	/// Down input chooses by state: in the air it starts a down attack, or queues one during a
	/// combo, and on the ground it attempts a counter. Rolling blocks all three.
	/// </summary>
	public void moveDown(bool direction) {
		if(!countered && !lockVerticalSwipeDown && !isRolling) {
			facingRight = direction;
			
			if(!onGround && !goingDown && !inCombo) {
				StartCoroutine("staggeredDownAttack");
			}
			else if(inCombo && !combatant.queuedAttackCheck && !onGround && !goingDown) {
				goingDown = true;
				combatant.StartCoroutine("QueuedAttack", guyMan);
			}
			else if(onGround && !isRolling && !countered) {
				StartCoroutine("counterAttempt");
			}
		}
	}
	
	/// <summary>
	/// Runs only when the cooldown has expired. It cancels any pending Attack and keeps countered
	/// true for as long as the Counter animation plays; OnDamage uses that window to trigger
	/// counterAttack or counterAttack2.
	/// </summary>
	IEnumerator counterAttempt() {
		if(counterDelay <= 0) {
			StopCoroutine("Attack");
			counterDelay = 30;
			startDash = false;
			camShake.camShake(.005f, .001f);
			countered = true;
			guyMan.Play("Counter");
			SoundManager.Instance.playSFX("Counter");
			while(guyMan.IsPlaying("Counter")) {
				yield return null;
			}
			Debug.Log("COUNTERED = FALSE!!!");
			countered = false;
		}
	}
	
	/// <summary>
	/// The execution counter: it scores, locks controls and sets isExecution, which changes
	/// Attack's radius and makes it send SpecialHit. It then runs timed camera zooms before
	/// unlocking.
	/// </summary>
	IEnumerator counterAttack() {
		StopCoroutine("counterAttempt");
		StartCoroutine("VoiceOver");
		StartCoroutine("lensFlareFX");
		MissionManager.Instance.UpdateCounter();
		lockControls(true);
		numCounters++;
		AIDirector.Instance.isExecution = true;
		SoundManager.Instance.playSFX("boom3");
		SoundManager.Instance.playSFX("Cheer");
		ScoreManager.Instance.addNormal("MELEE");
		ScoreManager.Instance.addMultiplier(0.1f);
		
		
		countered = true; 
		camShake.camShake(.005f, .0004f);
		
		yield return new WaitForEndOfFrame();
		while(my2DCamera.startDash || my2DCamera.startZoom) { yield return new WaitForEndOfFrame(); }
		// WaitForSeconds uses scaled time, so 0.05 s at a time scale of 0.1 lasts about 0.5 s of
		// real time.
		Time.timeScale = 0.1f;
		yield return new WaitForSeconds(0.05f);
		Time.timeScale = 1;
			
		
		
		guyMan.Play("Execution");
		StartCoroutine("Attack");
		SoundManager.Instance.playSFX("timeStop");
		
		
		yield return new WaitForSeconds(0.2f);
		// Waits until the camera shake has fully died down before zooming in.
		while(camShake.shake_intensity > 0) {
			yield return new WaitForEndOfFrame();
		}
		
		
		
		// Enemy type 4 gets a wider zoom (8, raised to y 10) than the default zoom of 2.
		if(MissionManager.Instance.CurrentEnemyType() == 4) {
			my2DCamera.zoomToPosition2D(8, new Vector3(0, 10, -160), transform, 0.3f);
		}
		else {
			my2DCamera.zoomToPosition2D(2, new Vector3(0, 2, -160), transform, 0.3f);
		}
        my2DCamera.dashToPosition(new Vector3(0, 2, -160));
		
		yield return new WaitForSeconds(0.9f);
			camShake.camShake(.005f, .001f);
		SoundManager.Instance.playSFX("boom2");
		SoundManager.Instance.playSFX("grunt1");
		
		
		yield return new WaitForSeconds(0.5f);
		my2DCamera.zoomToPosition2D(5, new Vector3(0, 6, -160), transform, 0.3f);
        my2DCamera.dashToPosition(new Vector3(0, 5, -160));
		AIDirector.Instance.isExecution = false;
		countered = false;
		if(TutorialManager.Instance) {
			if(TutorialManager.Instance.tutorialMode) {
				TutorialManager.Instance.StartCoroutine("succeededCounter");
			}
		}
		
		lockControls(false);
	}
	
	/// <summary>
	/// The faster counter variant: the player stays invincible and no execution state is set. After
	/// 0.8 s, Attack hits with finalAttack set.
	/// </summary>
	IEnumerator counterAttack2() {
		StopCoroutine("counterAttempt");
		StartCoroutine("VoiceOver");
		StartCoroutine("lensFlareFX");
		invincible = true;
		counter2 = true;
		MissionManager.Instance.UpdateCounter();
		lockControls(true);
		numCounters++;
		
		SoundManager.Instance.playSFX("boom3");
		SoundManager.Instance.playSFX("Cheer");
		ScoreManager.Instance.addNormal("MELEE");
		ScoreManager.Instance.addMultiplier(0.1f);
		
		
		countered = true; 

		yield return new WaitForEndOfFrame();
		
		guyMan.Play("Execution2");
		combatant.finalAttack = true;
		yield return new WaitForSeconds(.8f);
		StartCoroutine("Attack");
		camShake.camShake(.005f, .001f);
		SoundManager.Instance.playSFX("grunt3");
		SoundManager.Instance.playSFX("boom2");
		yield return new WaitForSeconds(.5f);
		countered = false;
		if(TutorialManager.Instance) {
			if(TutorialManager.Instance.tutorialMode) {
				TutorialManager.Instance.StartCoroutine("succeededCounter");
			}
		}
		
		lockControls(false);
		invincible = false;
		counter2 = false;
	}
	
	private IEnumerator VoiceOver() {
		yield return new WaitForSeconds(0.25f);
		if(Random.Range(0, 100) < 10 || TutorialManager.Instance) {
			SoundManager.Instance.playSFX(voiceOvers[Random.Range(0, voiceOvers.Count)]);
			brosJ.SetActive(true);
			while(brosJ.transform.localPosition.y < -1.9) {
				brosJ.transform.localPosition += new Vector3(0, 0.1f, 0);
				yield return new WaitForEndOfFrame();
			}
			yield return new WaitForSeconds(0.5f);
			while(brosJ.transform.localPosition.y >= -2.9) {
				brosJ.transform.localPosition -= new Vector3(0, 0.1f, 0);
				yield return new WaitForEndOfFrame();
			}
			brosJ.SetActive(false);
		}
	}
	
	/// <summary>
	/// Fades the flare from 0.2 by 0.01 per frame, about 20 frames, while moving it 0.2 units right
	/// each frame. Its start position is restored at the end.
	/// </summary>
	private IEnumerator lensFlareFX() {
		flare.gameObject.SetActive(true);
		Vector3 flarePosition = new Vector3(0.2f, 0f, 0f);
		Vector3 cachedFlarePosition = flare.transform.position;
		flare.brightness = 0.2f;
		while(flare.brightness > 0) {
			flare.brightness -= 0.01f;
			flare.transform.position += flarePosition;
			yield return new WaitForEndOfFrame();
		}
		flare.transform.position = cachedFlarePosition;
		flare.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Makes a small hop and marks the player invincible and going down. After 0.2 s, if still
	/// airborne, it plunges at 0.8 per frame; the landing then performs the slam in OnTriggerEnter.
	/// </summary>
	public IEnumerator staggeredDownAttack() {
		inCombo = true;

        invincible = true;
          
		goingDown = true;
		guyMan.Play("Down");
		airJump();
		yield return new WaitForSeconds(.2f);
		if(onGround) {
			yield break;	
		}
		// Skipped when the player landed during the 0.2 s wait.
		yspeed = -jumpPower * .8f;
		guyMan.Play("DownLoop");
	}
	
	/// <summary>
	/// Invincibility ignores the hit completely. Otherwise a normal hit damages and knocks the
	/// player back, while a hit during a counter window starts a counter instead.
	/// </summary>
	public void OnDamage(HitEvent he) {
		if(invincible) { 
			return;
		}
		
		if(!isRolling && !countered && !dying && !AIDirector.Instance.isExecution) {
			Time.timeScale = 1;
			goingUp = false;
			goingDown = false;
			lockControls(true);
			// A status-effect hit freezes the player for 1.5 s and returns without dealing damage.
			// A hit that lands while frozen shatters the ice and is then handled as normal damage.
			if(he.statusEffect && !statusFX.IsPlaying("Freeze")) {
				statusFX.gameObject.SetActive(true);
				statusFX.Play("Freeze");
				
				guyMan.Pause();
				StartCoroutine("releaseStatusEffect");
				MissionManager.Instance.IsFreeze();
				
				return;
			}
			else if(statusFX && statusFX.IsPlaying("Freeze")) {
					statusFX.Play("FreezeShatter");
			}
			
			// Stops every coroutine on this component, including a special, dash or counter in
			// progress. The two looping coroutines are then restarted because they are stopped
			// too.
			StopAllCoroutines();
			StartCoroutine("AmbientSoundEffects");
			StartCoroutine("camControl");
			
			yspeed = 0; 
			health -= he.damage;
			
			MissionManager.Instance.UpdateHealth((int)HealthPercentage());
			
			GameplayUI.Instance.RefreshHealth((float)health / (float)maxHealth);
			
			untouched = false;
			if(!TutorialManager.Instance) {
				// On CRAZY difficulty any damaging hit sets health to 0 outside the tutorial.
				// Negative health is also clamped to 0.
				if(health < 0 || GameDirector.Instance.currentDifficulty == DifficultyLevel.CRAZY) {
					health = 0;
				}
			}
			updateText();
			
			camShake.camShake(.008f, .001f);
			takingDamage = true;
			
			GameObject fx = CFX_SpawnSystem.GetNextObject(he.hitFX, true);
			fx.transform.position = new Vector3(transform.position.x, transform.position.y + 2, transform.position.z);
			SoundManager.Instance.playSFX("boom2");
			if(Random.Range(0, 50) < 25) {
				SoundManager.Instance.playSFX("ouch1");
			}
			else {
				SoundManager.Instance.playSFX("ouch2");
			}
			
			ScoreManager.Instance.cancelBonus();
			guyMan.Paused= false;
			// The knockback pushes away from the hit position: an attacker to the right sends the
			// player 10 units left.
			if(transform.position.x < he.position.x) {
				combatant.StopAllCoroutines();
				KnockBackLeft(10);
			}
			else {
				combatant.StopAllCoroutines();
				KnockBackRight(10);
			}
			
			if(TutorialManager.Instance) {
				if(TutorialManager.Instance.tutorialMode) {
					TutorialManager.Instance.StartCoroutine("failedCounter");
				}
			}
			
			// Stops coroutines again, reports the death and disables this component, which stops
			// Update.
			if(health <= 0) {
				StopAllCoroutines();
				iDied = true;
				GameDirector.Instance.PlayerDeath();
				enabled = false;
			}
		}
		else if(countered && !AIDirector.Instance.isExecution) {
			GameObject fx = CFX_SpawnSystem.GetNextObject(he.hitFX, true);
			fx.transform.position = new Vector3(transform.position.x, transform.position.y + 2, transform.position.z);
			if(transform.position.x < he.position.x) {
				facingRight = true;
			}
			else {
				facingRight = false;
			}
			lockControls(true);
			if(Random.Range(0, 100) < 40) {
				StartCoroutine("counterAttack2");	
			}
			else {
				StartCoroutine("counterAttack");
			}
		}
	}
	
	/// <summary>
	/// Health as a percentage of the starting health; for example, 40 of 80 gives 50.
	/// </summary>
	public float HealthPercentage() {
		return ((float)health/(float)maxHealth)*100;
	}
	
	/// <summary>
	/// Each text is updated only when its mesh is assigned.
	/// </summary>
	private void updateText() {
		if(healthMeterText) {
			healthMeterText.text = health.ToString() + "%";
			healthMeterText.Commit();
		}
		
		if(specialChancesText) {
			specialChancesText.text = specialChances.ToString();
			specialChancesText.Commit();
		}
	}
	
	/// <summary>
	/// Locks controls, slows time to 0.1 and ends survival mode if one is running. It submits the
	/// score to every leaderboard whose key equals the stage name, saves a new high score when it
	/// is higher, then starts the chapter outro.
	/// </summary>
	void Death () {
		dying = true;
		Debug.Log ("DEAD");
		lockControls(true);
		Time.timeScale = 0.1f;
		if(SurvivalDirector.Instance) {
			SurvivalDirector.Instance.EndSurvival();
		}
		float ScoreTally = ScoreManager.Instance.score;
		string stageName = GameDirector.Instance.stageName;
		
		foreach(KeyValuePair<string, string> kvp in GameDirector.Instance.leaderBoardIDs) {
			if(stageName.Equals(kvp.Key)) {
				Debug.Log("SCORE SUBMITTED!!");
				GoogleGamesBinding.DoSubmitScore(kvp.Value, (long)ScoreTally);
			}
		}
		
		
		float loadedScore = SavedData.Instance.loadHiScore(GameDirector.Instance.stageName);
		
		if(ScoreTally > loadedScore) {
			SavedData.Instance.saveHiScore(GameDirector.Instance.stageName, ScoreTally);
		}
		
		StartCoroutine(GameDirector.Instance.chapterOutro(GameDirector.Instance.stageName, .01f, false));
		enabled = false;
	}
	
	/// <summary>
	/// Reuses the dash machinery to push the player right. isRolling stops gravity in Update during
	/// the knockback. Does nothing during a counter.
	/// </summary>
	public void KnockBackRight(float distance) {
		if(!countered) {
			dashSpeed = 0.4f;
			panCam.SetXDashVector(distance);
			
			interpolator = 0;
			dashVector = transform.position;
			dashVector.x = transform.position.x + distance;
			startDash = true;
			isRolling = true;
			
			if(facingRight) {
				guyMan.Play("HitForward");
			}
			else {
				guyMan.Play("HitBack");
			}
		}
	}
	
	/// <summary>
	/// Mirror of KnockBackRight toward the left; the hit animation depends on which way the player
	/// faces.
	/// </summary>
	public void KnockBackLeft(float distance) {
		if(!countered) {
			dashSpeed = 0.4f;
			panCam.SetXDashVector(-distance);
			
			interpolator = 0;
			dashVector = transform.position;
			dashVector.x = transform.position.x - distance;
			startDash = true;
			isRolling = true;
			
			if(facingRight) {
				guyMan.Play("HitBack");
			}
			else {
				guyMan.Play("HitForward");
			}
		}
	}
	
	/// <summary>
	/// Wraps the coroutine so outside code can start it without holding an IEnumerator.
	/// </summary>
	public void MissionCompleteDance(bool passed) {
		StartCoroutine(_MissionCompleteDance(passed));
	}
	
	private IEnumerator _MissionCompleteDance(bool passed) {
		lockEverything();
		
		yield return new WaitForSeconds(1.0f);
		
		while(!onGround) {
			yield return null;
		}
		
		// Locks again after landing, because controls() unlocks the controls whenever an animation
		// finishes.
		lockEverything();
		
		if(passed) {
			guyMan.Play("Dance");
		}
	}
	
	/// <summary>
	/// Besides locking input, this turns off the special charge and weapon switching. Nothing in
	/// this component turns them back on.
	/// </summary>
	private void lockEverything() {
		lockControls(true);
		enableSuperCharge = false;
		enableSwitchWeapon = false;
	}
	
	/// <summary>
	/// Ends a freeze 1.5 s later. The shatter plays only if Freeze is still running, then animation
	/// and controls resume.
	/// </summary>
	private IEnumerator releaseStatusEffect() {
		yield return new WaitForSeconds(1.5f);
		if(statusFX.IsPlaying("Freeze")) {
			statusFX.Play("FreezeShatter");
		}
		guyMan.Paused = false;
		lockControls(false);
	}
	
	/// <summary>
	/// Reports only the overall attack lock, not the swipe locks.
	/// </summary>
	public bool controlsLocked() {
		return lockAttack;	
	}
	
	/// <summary>
	/// Sets every input lock at once, both attack sides and all three swipe directions.
	/// </summary>
	public void lockControls(bool status) {
		lockUnlockAttack(status);
		lockHorizontalSwipe = status;
		lockVerticalSwipeUP = status;
		lockVerticalSwipeDown = status;
	}
	
	public void lockUnlockAttack(bool status) {
		lockAttack = status;
		lockAttackLeft = status;
		lockAttackRight = status;
	}

	/// <summary>
	/// Also sets lockAttack, so locking one side blocks both in controls(). Unlocking one side
	/// clears lockAttack for both.
	/// </summary>
	public void lockUnlockAttackLeft(bool status) {
		lockAttack = status;
		lockAttackLeft = status;
	}
	
	public void lockUnlockAttackRight(bool status) {
		lockAttack = status;
		lockAttackRight = status;
	}
	
	public void lockUnlockHSwipe(bool status) {
		lockHorizontalSwipe = status;
	}
	
	public void lockUnlockVSwipeUP(bool status) {
		lockVerticalSwipeUP = status;
	}
	
	public void lockUnlockVSwipeDown(bool status) {
		lockVerticalSwipeDown = status;
	}
	
	public tk2dSpriteAnimator getGuyMan() {
		return guyMan;
	}
	
	
	/// <summary>
	/// Heals by newHealth, capped at the starting health. No healing happens at full health or in
	/// the tutorial, but the UI and mission values are always refreshed.
	/// </summary>
	public void setHealth(int newHealth) {
		Debug.Log("SETTING");
		if(health < maxHealth && !TutorialManager.Instance) {
			health += newHealth;
			if(health > maxHealth) {
				health = maxHealth;
			}
		}
		MissionManager.Instance.UpdateHealth((int)HealthPercentage());
		GameplayUI.Instance.RefreshHealth((float)health / (float)maxHealth);
		updateText();
		
	}
		
	/// <summary>
	/// Opens the pause window and pauses, but only during play outside story mode and when not
	/// already paused while enabled.
	/// </summary>
	void OnApplicationPause () 
	{
		if(GameDirector.Instance.inPlay && !StoryManager.Instance.inStoryMode) {
		    if (!gamePaused && enabled) {
		        tk2dUIExtNavigationManager.Instance.Navigate("WindowPaused", null, tk2dUIExtNavigationManager.SlideDirection.Left, tk2dUIExtNavigationManager.SlideDirection.Right);
				
					            
		        OnPauseGame();
		    }
		}
	}
	
	/// <summary>
	/// Time is set to a tiny nonzero scale rather than 0. Every enemy under the spawner and every
	/// enemy projectile is told to pause.
	/// </summary>
	public void OnPauseGame() {
		Time.timeScale = 0.000000000001f;
		gamePaused = true;
		Transform container = AIDirector.Instance.enemySpawner.transform;
		for(int i=0; i<container.childCount; i++) {
			container.GetChild(i).SendMessage("OnPauseGame");
		}
		
		GameObject[] projectiles = GameObject.FindGameObjectsWithTag("EnemyProjectiles");
		for(int i=0; i<projectiles.Length; i++) {
			projectiles[i].SendMessage("OnPauseGame");
		}
	}
	
	/// <summary>
	/// Restores normal time and resumes the same set of enemies and projectiles.
	/// </summary>
	public void OnResumeGame () {
		Time.timeScale = 1;
		gamePaused = false;
		Transform container = AIDirector.Instance.enemySpawner.transform;
		for(int i=0; i<container.childCount; i++) {
			container.GetChild(i).SendMessage("OnResumeGame");
		}
		
		GameObject[] projectiles = GameObject.FindGameObjectsWithTag("EnemyProjectiles");
		for(int i=0; i<projectiles.Length; i++) {
			projectiles[i].SendMessage("OnResumeGame");
		}
	}
	
	public bool isPaused() {
		return gamePaused;
	}
	
	/// <summary>
	/// WaitForSeconds uses scaled time, so the default 0.1 s at a time scale of 0.1 holds the slow
	/// motion for about one real second.
	/// </summary>
	private IEnumerator hitPause(float timePause = 0.1f) {
		Time.timeScale = 0.1f;
		yield return new WaitForSeconds(timePause);
		Time.timeScale = 1;
	}
	
	/// <summary>
	/// Draws the last attack sphere in the editor using the current shiftVector and attackRadius.
	/// </summary>
	void OnDrawGizmos() {
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere (transform.position + shiftVector, attackRadius);
	}
	
	/// <summary>
	/// Clears the singleton so other code does not keep using a destroyed player.
	/// </summary>
	void OnDestroy(){
		Instance = null;	
	}
}

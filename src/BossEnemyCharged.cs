/*
 * Runs the charging behaviour of a boss, moving its transform by hand for gravity and knock-back
 * dashes, and finding targets with Physics.OverlapSphere; motion freezes while the game is paused.
 * Update drives the motion. When the boss is grounded and idle, Update checks whether health has
 * fallen below levelOneHealth and starts decisionMaker, which starts Attack: a run of sneak
 * attacks followed by a charge. If a BossEnemyBoss is linked, crossing that threshold or being
 * defeated hands control to it through OnSwitchAI, and it calls returnFromSwitch to bring this
 * behaviour back.
 */
using UnityEngine;
using System.Collections;

public class BossEnemyCharged : MonoBehaviour 
{
    private tk2dSpriteAnimator guyMan;
    private float gravity, yspeed;
    private bool onGround;

    public Player player;
         
    private bool startDash;
    private float interpolator, dashSpeed = 0.8f;
    public float maxRollDistance = 70;
    private Vector3 dashVector;
    private bool facingLeft, isRolling;
    /// <summary>
    /// These are negative because Update subtracts yspeed. With gravity adding 0.5 per second, a
    /// light hit of -0.1 rises for 0.2 s and a heavy hit of -0.4 rises for 0.8 s.
    /// </summary>
    private float lightJumpPower = -0.1f, heavyJumpPower = -0.4f;
    public int attackRange;
    private bool isAttacking, letsRoll;
    public float maxDecisionTime, attackDamageWaitTime, attackRadius;

    private Vector3 shiftVector;

    public int levelOneHealth, levelTwoHealth, health;
    public float speed;
    public int attackPower;



    /// <summary>
    /// Passed to BossEnemyBoss.OnSwitchAI, where "Charged" hands control to the ranged behaviour.
    /// </summary>
    public string AIType = "Charged";

    
    private Vector3 dirVector, targetVector;
    private bool sneakAttacking, attackSequence, deciding, dying;
    private float frameRate;
    public GameObject attackFX;

    public string soundFX;
    public string firstAttack;
    public string secondAttack;

    public BossEnemyBoss bossEnemyBoss;
    /// <summary>
    /// switched makes the threshold handover in checkToSwitch happen only once.
    /// </summary>
    public bool switched;

    /// <summary>
    /// gamePaused is set by OnPauseGame and OnResumeGame. It freezes gravity, the dash and the
    /// charge in Update, but coroutines keep running.
    /// </summary>
    private bool gamePaused;
    public string specialHitFX;

    private bool cancelAttack;
    public string spawnSFX, disappearSFX, sneakSFX, chargeSFX, deathSFX;
    void Awake()
    {
        // Runs in Awake so that health is scaled before Start or any hit. For example, health 200
        // at difficulty 1.5 becomes 300, while levelOneHealth and levelTwoHealth stay as set.
        health = (int)(health*GameDirector.Instance.currentDifficulty);
    }
    // Use this for initialization
    void Start()
    {

        // The player is looked up by object name, which replaces any Player assigned in the
        // inspector.
        player = GameObject.Find("GuyMan").GetComponent<Player>();
        guyMan = GetComponent<tk2dSpriteAnimator>();
        gravity = 0.5f;

        Physics.IgnoreCollision(this.collider, player.collider);

        Spawn();


    }

    void Update()
    {
        if (!onGround && !gamePaused)
        {
            this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y - yspeed, this.transform.position.z);
            // Gravity is given per second but the position step is per frame. At 60 frames a
            // second, yspeed grows by about 0.0083 each frame.
            yspeed += gravity*Time.deltaTime;
        }

        if (this.transform.position.y <= AIDirector.Instance.groundY)
        {
            this.transform.position = new Vector3(this.transform.position.x, AIDirector.Instance.groundY, this.transform.position.z);
            onGround = true;
        }

        if (this.transform.position.x > player.transform.position.x)
        {
            guyMan.Sprite.FlipX = false;
            facingLeft = true;
        }
        else
        {
            guyMan.Sprite.FlipX = true;
            facingLeft = false;
        }


        if (startDash && !gamePaused)
        {

            if (interpolator < 1f)
            {
                interpolator += Time.deltaTime * dashSpeed;
            }
            if (this.transform.position.x > dashVector.x)
            {
                this.transform.position = Vector3.Lerp(transform.position, dashVector, interpolator);
            }
            else if (this.transform.position.x < dashVector.x)
            {
                this.transform.position = Vector3.Lerp(transform.position, dashVector, interpolator);
            }
            else
            {
                startDash = false;
            }
            if (Mathf.Abs(this.transform.position.x - dashVector.x) < 0.1) { startDash = false; }

        }


       

        if (letsRoll && onGround && !gamePaused)
        {
            // cancelAttack keeps one timer running; the charge ends after 5 s unless a hit ends it first.
            if (!cancelAttack) StartCoroutine("cancelSneakAttack");
            this.transform.position = new Vector3(this.transform.position.x + dirVector.x * speed, this.transform.position.y, this.transform.position.z);
            HitEvent he = new HitEvent((int)(attackPower * GameDirector.Instance.currentDifficulty), transform.position, attackFX, false, "MELEE");
            // shiftVector is read only by debugLines.
            if (facingLeft) shiftVector = new Vector3(-2, 2, 0);
            else shiftVector = new Vector3(2, 2, 0);
            Collider[] hitColliders = Physics.OverlapSphere(transform.position, attackRadius);
            int i = 0;
            while (i < hitColliders.Length)
            {
                // Any collider whose name contains "guy", in any letter case, counts as the
                // player. Every such collider found this frame gets OnDamage.
                if (hitColliders[i].name.ToLower().Contains("guy"))
                {
                    hitColliders[i].SendMessage("OnDamage", he, SendMessageOptions.DontRequireReceiver);
                    guyMan.Play("HitFly");
                    letsRoll = false;
                    // A charge hit sends the boss airborne, which stops the charge and its timer.
                    onGround = false;
                    StopCoroutine("cancelSneakAttack");
                    cancelAttack = false;
                }
                i++;
            }

        }

        if (!attackSequence && !letsRoll && onGround)
        {
            // checkToSwitch runs on every idle frame, so a switch can only happen between attacks,
            // once health is below levelOneHealth.
            if (!guyMan.Playing || guyMan.IsPlaying("HitAir"))
            {
                letsRoll = false;
                isAttacking = false;
                if (!dying) guyMan.Play("Idle");
                checkToSwitch();
                if (!deciding && !dying) StartCoroutine("decisionMaker");
            }
        }


    }

    /// <summary>
    /// Timer for a charge: after 5 s the boss goes into HitFly and into the air, which ends the
    /// charge unless a hit has already stopped this coroutine.
    /// </summary>
    IEnumerator cancelSneakAttack()
    {
        SoundManager.Instance.playSFX(chargeSFX);
        cancelAttack = true;
        yield return new WaitForSeconds(5f);
        guyMan.Play("HitFly");
        letsRoll = false;
        onGround = false;
        cancelAttack = false;
    }

    /// <summary>
    /// Starts decisionMaker without checking deciding. That flag may have been left true if
    /// StopAllCoroutines in checkToSwitch stopped a decisionMaker while it was waiting.
    /// </summary>
    public void returnFromSwitch()
    {
        guyMan.Play("HitFly");
        StartCoroutine("decisionMaker");
    }

    void checkToSwitch()
    {
        // The health test is strict, so health exactly equal to levelOneHealth does not trigger a
        // switch. Every coroutine is stopped before control passes, so no sneak attack or timer is
        // left running.
        if (bossEnemyBoss && health < levelOneHealth && !switched)
        {
            switched = true;
            StopAllCoroutines();
            bossEnemyBoss.OnSwitchAI(AIType);
        } 

    }
    void debugLines()
    {

        Debug.DrawLine(new Vector3(this.transform.position.x, this.transform.position.y - 25f, 10), new Vector3(this.transform.position.x + 20, this.transform.position.y - 25f, 10));

        Debug.DrawLine(new Vector3(this.transform.position.x, this.transform.position.y - 25, 10), new Vector3(this.transform.position.x, this.transform.position.y + 25, 10));

        Debug.DrawLine(new Vector3(this.transform.position.x + 20, this.transform.position.y - 25, 10), new Vector3(this.transform.position.x + 20, this.transform.position.y + 25, 10));

        Debug.DrawLine(new Vector3(this.transform.position.x, this.transform.position.y + 25, 10), new Vector3(this.transform.position.x + 20, this.transform.position.y + 25, 10));

        Debug.DrawLine(targetVector, targetVector + shiftVector, Color.green);
        Debug.DrawLine(targetVector, targetVector - shiftVector, Color.blue);
    }

    /// <summary>
    /// Keeps the remaining dash offset but measures it from destinationPosition. For example, with
    /// the boss at x 100 and dashVector.x 30, a destination of 50 gives -20.
    /// </summary>
    void MoveToBoundary(Vector3 destinationPosition)
    {
        Vector3 distanceToMove = this.transform.position - dashVector;
        dashVector = new Vector3(destinationPosition.x - distanceToMove.x, dashVector.y, dashVector.z);
    }


    IEnumerator decisionMaker()
    {
        
        deciding = true;
        // Resets the time scale at the start of each decision, so slow motion from Hit or hitPause
        // does not carry into the wait.
        Time.timeScale = 1;
        yield return new WaitForSeconds(Random.Range(1f, maxDecisionTime));
        if (Mathf.Abs(this.transform.position.x - player.transform.position.x) <= attackRange && !AIDirector.Instance.isExecution && onGround && !dying)
        {
            StartCoroutine("Attack");
            isAttacking = true;
        }

        deciding = false;

    }


    void Spawn()
    {
        SoundManager.Instance.playSFX(spawnSFX);
        guyMan.Play("HitFly");
        onGround = false;
    }

    void HitKnockBack(float distance)
    {
        SoundManager.Instance.playSFX(soundFX);
        ScoreManager.Instance.addHeavy();
        if (facingLeft) { distance *= -1; }

        if (!startDash)
        {
            interpolator = 0;
            dashVector = this.transform.position;
            dashVector.x = this.transform.position.x - distance;
            startDash = true;
            guyMan.Play("HitFly");
            player.camShake.camShake(0.005f, 0.001f);
        }
    }
    IEnumerator Attack()
    {
        attackSequence = true;
        
        // speedFactor is difficulty divided by 1.5 but never less than 1, and the charge speed is
        // divided by it. Difficulty 3 gives a factor of 2 and a tier-two speed of 0.25 a frame;
        // difficulty 1.2 gives a factor of 1 and a speed of 0.5.
        float speedFactor = GameDirector.Instance.currentDifficulty / 1.5f < 1 ? 1 : GameDirector.Instance.currentDifficulty / 1.5f;
        if (health <= levelTwoHealth)
        {
            frameRate = 18;
            attackDamageWaitTime = 0.8f;
            speed = 0.5f/ speedFactor;
            StartCoroutine("sneakAttack", 6);
        }
        else if (health <= levelOneHealth)
        {
            speed = 0.45f/ speedFactor;
            StartCoroutine("sneakAttack", 4);
        }
        else
        {
            StartCoroutine("sneakAttack", 2);
        }

        // sneakAttack sets sneakAttacking before its first yield, so this loop waits for all
        // attempts. If the component is disabled, sneakAttack returns at once and the loop passes
        // straight through.
        while (sneakAttacking)
        {
            yield return new WaitForEndOfFrame();
        }

        sneakAttacking = true;
        // Range(0, 100) yields 0 to 99, so each side is equally likely; values below 50 place the
        // boss 16 units to the right of the player.
        if (UnityEngine.Random.Range(0, 100) < 50) {
            player.my2DCamera.zoomToPosition2D(11, new Vector3(0, 10, -160), player.transform, 0.65f);
            this.transform.position = player.transform.position + new Vector3(16, 0, 0);
                
        }
        else { 
            player.my2DCamera.zoomToPosition2D(11, new Vector3(0, 10, -160), player.transform, 0.65f);
            this.transform.position = player.transform.position - new Vector3(16, 0, 0);
        }
        guyMan.Play("HitFly");
        while (guyMan.IsPlaying("HitFly"))
        {
            yield return new WaitForEndOfFrame();
        }

        guyMan.Play(secondAttack);
        player.my2DCamera.startZoom = false;
        player.my2DCamera.zoomToPosition2D(5, new Vector3(0, 6, -160), player.transform, 0.2f);


        dirVector = player.transform.position - this.transform.position;
        // Normalize includes z, but only x is used for movement. A purely horizontal offset gives
        // dirVector.x of ±1, so the boss moves speed units a frame toward where the player stands
        // at this moment.
        dirVector.Normalize();
        letsRoll = true;

        

        targetVector = player.transform.position;
        shiftVector = new Vector3(1, 0, 0);
        // Restarting the timer by name gives each charge a full 5 seconds.
        StopCoroutine("stopCharge");
        StartCoroutine("stopCharge");
        sneakAttacking = false;
        attackSequence = false;
    }

    IEnumerator sneakAttack(int attempts)
    {

        if (!enabled) yield break;
        sneakAttacking = true;
        guyMan.Play("Hide");
        SoundManager.Instance.playSFX(disappearSFX);
        while (guyMan.IsPlaying("Hide"))
        {
            yield return new WaitForEndOfFrame();
        }
        int i = 0;
         
        while (i < attempts)
        {
            targetVector = player.transform.position;
            shiftVector = new Vector3(1, 0, 0);

            // Only x follows the player, so the boss keeps its own height. Damage is tested once
            // per attempt, after attackDamageWaitTime, against colliders within attackRadius.
            this.transform.position = new Vector3(targetVector.x, this.transform.position.y, this.transform.position.z);
            letsRoll = false;
            guyMan.Play(firstAttack);
            guyMan.ClipFps = frameRate;
            yield return new WaitForSeconds(attackDamageWaitTime);
            SoundManager.Instance.playSFX(sneakSFX);
            // Damage here is attackPower as set, whereas the charge in Update multiplies it by
            // difficulty.
            HitEvent he = new HitEvent(attackPower, transform.position, attackFX, false, "MELEE");
            Collider[] hitColliders = Physics.OverlapSphere(transform.position, attackRadius);
            int j = 0;
            while (j < hitColliders.Length)
            {
                if (hitColliders[j].name.ToLower().Contains("guy"))
                {
                    hitColliders[j].SendMessage("OnDamage", he, SendMessageOptions.DontRequireReceiver);
                }
                j++;
            }



            while (guyMan.IsPlaying(firstAttack))
            {
                yield return new WaitForEndOfFrame();
            }
            i++;
        }

        sneakAttacking = false;
    }

    IEnumerator stopCharge()
    {
        yield return new WaitForSeconds(5f);
        letsRoll = false;
    }

    IEnumerator Hit(HitEvent h)
    {
        if (!dying && enabled)
        {
            // During a sneak attack, only damage typed RANGED gets through.
            if (sneakAttacking && h.damageType != "RANGED") yield break;

            // When a fast player dash meets a grounded boss, both dashes end at once.
            if (player.startDash && onGround && player.dashSpeed > 1) {
                player.startDash = false;
                startDash = false;
            }

            spawnFX(h);
            // WaitForSeconds counts scaled time, so 0.01 s at a scale of 0.1 holds the slow motion
            // for about 0.1 s of real time.
            Time.timeScale =0.1f;
            yield return new WaitForSeconds(0.01f);
            Time.timeScale = 1;

            health -= h.damage;
            ScoreManager.Instance.addNormal(h.damageType);
            if (health <= 0 && !dying)
            {
                dying = true;
                health = 0;
                StartCoroutine("Death");
                yield break;
            }

            // A counter2 from the player also knocks the boss back. A plain flinch happens only
            // when no attack is running.
            if (player.combatant.finalAttack || player.counter2 )
            {
                HitKnockBack(maxRollDistance);
            }
            else if (!isAttacking)
            {
                StopCoroutine("Attack");
                StopCoroutine("StatusEffectAttack");
                guyMan.Play("Hit");
            }
        }
    }

    void spawnFX(HitEvent h)
    {
        player.camShake.camShake(0.003f, 0.001f);
        // The effect object is taken from CFX_SpawnSystem using the HitEvent's hitFX and placed 2
        // units above the boss.
        GameObject thisFX = CFX_SpawnSystem.GetNextObject(h.hitFX, true);
        thisFX.transform.position = new Vector3(transform.position.x, transform.position.y + 2, transform.position.z);
    }

    IEnumerator Death()
    {

        ScoreManager.Instance.addNormal("MELEE");
        StopCoroutine("Attack");
        // A charge under way ends with the defeat, and so does its timer.
        letsRoll = false;
        StopCoroutine("cancelSneakAttack");
        // With a linked BossEnemyBoss, defeat only hands control over. The object stays, and dying
        // stays set, so Hit, decisionMaker and the idle animation remain off for this component.
        if (bossEnemyBoss) { 
            bossEnemyBoss.OnSwitchAI(AIType);
            yield break;
        }
        MissionManager.Instance.UpdateKillCount();
        StartCoroutine(SoundManager.Instance.playOverlappingSFX(deathSFX, 5));
        guyMan.Play("Death");
        // Combo depletion is paused for the 5 s death sequence and resumed just before the object
        // is destroyed.
        GameplayUI.Instance.PauseComboDepletion();
        yield return new WaitForSeconds(5);
        SoundManager.Instance.playSFX("boom4");
        guyMan.Play("DeathFinal");
        // hitPause slows time to 0.1, which stretches part of the following 0.6 s scaled wait in
        // real time.
        StartCoroutine("hitPause");
        
        yield return new WaitForSeconds(0.6f);
        AIDirector.Instance.currentEnemyCount--;
        AIDirector.Instance.UpdateEnemyWave();
        GameplayUI.Instance.ResumeComboDepletion();
        Destroy(this.gameObject);
    }

    IEnumerator SpecialHit()
    {
        // Acts only while an execution is already in progress, and never during a sneak attack or
        // while dying. The 1.2 s pause lets HitSpecial play before the knock-back.
        if (AIDirector.Instance.isExecution && !sneakAttacking && !dying)
        {
            SoundManager.Instance.playSFX(specialHitFX);
            health -= 10;
            guyMan.Play("HitSpecial");

            yield return new WaitForSeconds(1.2f);
            HitKnockBack(maxRollDistance);
            if (health <= 0 && !dying)
            {
                dying = true;
                health = 0;
                yield return new WaitForSeconds(0.1f);
                StartCoroutine("Death");
            }
        }
    }

    void AirHit()
    {
        StopCoroutine("Attack");

        // Only a rising player launches the boss hard enough to add the 0.2 multiplier. A final
        // attack adds slow motion before the knock-back.
        if (!player.combatant.goingUp)
        {
            yspeed = lightJumpPower;
            
        }
        else
        {
            yspeed = heavyJumpPower;
            
            ScoreManager.Instance.addMultiplier(0.2f);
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
    IEnumerator hitPause() {
        // At a scale of 0.1, the 0.1 s wait lasts about 1 s of real time.
        Time.timeScale = 0.1f;
        yield return new WaitForSeconds(0.1f);
        Time.timeScale = 1;
    }

    void ignorePhysics(Collider toIgnore)
    {
        if (this.collider != toIgnore) { Physics.IgnoreCollision(this.collider, toIgnore); }
    }

    void OnCollisionEnter(Collision coll)
    {
        // Once the boss touches another Enemy-tagged object, collisions between the pair are
        // turned off.
        if (coll.gameObject.tag == "Enemy")
        {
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
        // Draws, in the editor, the radius that both Physics.OverlapSphere tests in this class
        // use.
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, attackRadius);
    }
}

/*
 * Drives a melee boss through falls, knock-backs and attack cycles by moving its transform by hand
 * each frame rather than through physics forces. Update applies gravity and the ground clamp,
 * turns to face the player, advances any knock-back dash and runs the charge's hit test. When the
 * boss is grounded and idle, Update starts decisionMaker, which may start Attack. Attack runs
 * sneakAttack to completion, then teleports the boss beside the player and sets letsRoll for a
 * charge that stopCharge ends. Hit, SpecialHit and AirHit react to the player's blows, and they
 * share the flags that keep these coroutines from overlapping.
 */
using UnityEngine;
using System.Collections;

public class BossEnemy : MonoBehaviour {

    private tk2dSpriteAnimator guyMan;
    /// <summary>
    /// yspeed is subtracted from y on each airborne frame, so a negative value makes the boss rise,
    /// and gravity adds 0.1 per frame until it falls.
    /// </summary>
    private float gravity, yspeed;
    private bool onGround;
    public Player player;
    private bool startDash;
    /// <summary>
    /// interpolator is the Lerp fraction of the knock-back dash. It is reset to 0 when a dash
    /// starts and grows by dashSpeed per second.
    /// </summary>
    private float interpolator, dashSpeed = 0.8f;
    public float maxRollDistance = 70;
    private Vector3 dashVector;
    private bool facingLeft, isRolling;
    /// <summary>
    /// These are negative because Update subtracts yspeed. A light hit of -1 rises 1 + 0.9 + ... +
    /// 0.1 = 5.5 units over 10 frames before falling, and a heavy hit of -4 rises 82 units over 40
    /// frames.
    /// </summary>
    private int lightJumpPower = -1, heavyJumpPower = -4;
    public int attackRange;
    /// <summary>
    /// letsRoll switches on the per-frame movement and hit test in Update. isAttacking is set once
    /// decisionMaker starts Attack and is cleared when the boss returns to idle.
    /// </summary>
    private bool isAttacking, letsRoll;
    public float maxDecisionTime, attackDamageWaitTime, attackRadius;

    private Vector3 shiftVector;

    public int levelOneHealth, levelTwoHealth, health;
    public float speed;
    public int attackPower;
    public GameObject attackFX;

    private Vector3 dirVector, targetVector;
    /// <summary>
    /// attackSequence blocks both Hit and the idle branch while Attack runs. deciding keeps a
    /// second decisionMaker from waiting at the same time, and dying lets death start only once.
    /// </summary>
    private bool sneakAttacking, attackSequence, deciding, dying;
    private float frameRate;
    // Use this for initialization
    void Start () {
        guyMan = GetComponent<tk2dSpriteAnimator>();
        gravity = 0.1f;
        
        // The boss and player never push each other through physics; damage comes from the
        // rectangle test in Update.
        Physics.IgnoreCollision(this.collider, player.collider);

        // Spawn leaves onGround false, so the boss drops under gravity until the clamp in Update
        // lands it on groundY.
        Spawn();

        
	}
	
	void Update () {

        
        
        if (!onGround) {
            this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y - yspeed, this.transform.position.z);
            yspeed += gravity;
        }

        // Clamping after the gravity step snaps any overshoot back to groundY in the same frame.
        if (this.transform.position.y <= AIDirector.Instance.groundY) { 
            this.transform.position = new Vector3(this.transform.position.x, AIDirector.Instance.groundY, this.transform.position.z);
            onGround = true;
        }

        // Facing is worked out again every frame from which side of the player the boss stands on.
        // HitKnockBack reads facingLeft to push the boss away from the player.
        if (this.transform.position.x > player.transform.position.x) {
            guyMan.Sprite.FlipX = false;
            facingLeft = true;
        }
        else {
            guyMan.Sprite.FlipX = true;
            facingLeft = false;
        }

        // Each frame moves the boss by the fraction interpolator of the remaining gap to
        // dashVector. Because that fraction grows, the dash speeds up as it goes, and it stops
        // once x is within 0.1 of the target.
        if (startDash) {
            
            if (interpolator < 1f) {
                interpolator += Time.deltaTime * dashSpeed;
            }
            if (this.transform.position.x > dashVector.x) {
                this.transform.position = Vector3.Lerp(transform.position, dashVector, interpolator);
            }
            else if (this.transform.position.x < dashVector.x) {
                this.transform.position = Vector3.Lerp(transform.position, dashVector, interpolator);
            }
            else { 
                startDash = false; 
            }
            if (Mathf.Abs(this.transform.position.x - dashVector.x) < 0.1) { startDash = false;  }
        }

        // The hit area is a 20 by 50 rectangle that runs rightward from the boss's x and reaches
        // 25 units above and below its y. The boss moves dirVector.x times speed along x each
        // frame.
        if (letsRoll && onGround) {
            
            debugLines();

            this.transform.position = new Vector3(this.transform.position.x + dirVector.x * speed, this.transform.position.y, this.transform.position.z);
            Rect playerRect = new Rect(this.transform.position.x, this.transform.position.y-25, 20, 50);
 
            // The test asks whether a point 10 units left or right of targetVector lies inside the
            // rectangle. Reaching that point ends the charge whether or not the player is still
            // there. During a sneak attack the HitFly reaction is skipped, so the attack animation
            // keeps playing.
            if (playerRect.Contains(targetVector+shiftVector) || playerRect.Contains(targetVector-shiftVector))
            { 
                if(!sneakAttacking){
                    guyMan.Play("HitFly");
                }
                letsRoll = false;
                if (playerRect.Contains(player.transform.position + shiftVector) || playerRect.Contains(player.transform.position - shiftVector)) { 
                    // Damage is dealt only if the player's current position, shifted the same way,
                    // is also inside the rectangle. It scales with difficulty: attackPower 10 at
                    // difficulty 1.5 sends 15.
                    player.SendMessage("OnDamage", new HitEvent((int)(attackPower * GameDirector.Instance.currentDifficulty), transform.position, attackFX, false, "MELEE"), SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        // Idle is entered only once the current animation has finished or while HitAir is still
        // playing. The deciding flag stops a second decisionMaker from starting while one is
        // waiting.
        if (!attackSequence && !letsRoll && onGround) {
            if (!guyMan.Playing || guyMan.IsPlaying("HitAir")) { 
                letsRoll = false;
                isAttacking = false;
                guyMan.Play("Idle");
                Debug.LogError("IDLE");
                if(!deciding)StartCoroutine("decisionMaker");
            }
        }

        
	}

    void debugLines() {
        
        Debug.DrawLine(new Vector3(this.transform.position.x, this.transform.position.y - 25f, 10), new Vector3(this.transform.position.x + 20, this.transform.position.y - 25f, 10));
        
        Debug.DrawLine(new Vector3(this.transform.position.x, this.transform.position.y - 25, 10), new Vector3(this.transform.position.x, this.transform.position.y +25, 10));
        
        Debug.DrawLine(new Vector3(this.transform.position.x + 20, this.transform.position.y - 25, 10), new Vector3(this.transform.position.x+20, this.transform.position.y +25, 10));
        
        Debug.DrawLine(new Vector3(this.transform.position.x, this.transform.position.y+25, 10), new Vector3(this.transform.position.x + 20, this.transform.position.y + 25, 10));

        Debug.DrawLine(targetVector, targetVector + shiftVector, Color.green);
        Debug.DrawLine(targetVector, targetVector - shiftVector, Color.blue);
    }

    /// <summary>
    /// Moves dashVector so that the remaining dash offset is kept but measured from
    /// destinationPosition. For example, with the boss at x 100 and dashVector.x 30, a destination
    /// of 50 gives a new dashVector.x of -20.
    /// </summary>
    void MoveToBoundary(Vector3 destinationPosition) {
        Vector3 distanceToMove = this.transform.position - dashVector;
        dashVector = new Vector3(destinationPosition.x - distanceToMove.x, dashVector.y, dashVector.z);
        // The charge's target keeps its distance from the player, so a charge ends beside the player.
        targetVector.x = destinationPosition.x - (player.transform.position.x - targetVector.x);
    }

    IEnumerator decisionMaker() {
        deciding = true;
        // The float Random.Range can return any value from 1 to maxDecisionTime. No attack starts
        // if the player is outside attackRange horizontally, an execution is running or the boss
        // is airborne; in that case the next idle frame starts another wait.
        yield return new WaitForSeconds(Random.Range(1f, maxDecisionTime));
        Debug.Log("DECIDE!"+ Mathf.Abs(this.transform.position.x - player.transform.position.x));
        if (Mathf.Abs(this.transform.position.x - player.transform.position.x) <= attackRange && !AIDirector.Instance.isExecution && onGround) {
            StartCoroutine("Attack");
            isAttacking = true;
        }

        deciding = false;
    } 


    void Spawn() {
        guyMan.Play("HitFly");
        onGround = false;
    }

    void HitKnockBack(float distance) {
        ScoreManager.Instance.addHeavy();
        

        // Negating distance when facing left puts dashVector on the far side from the player. For
        // example, at x 100 facing left, 70 becomes -70 and the target is 170.
        if (facingLeft) { distance *= -1; }

        // A knock-back already under way is neither restarted nor extended, although the heavy
        // score above is still added.
        if (!startDash) { 
            interpolator = 0; 
            dashVector = this.transform.position;
            dashVector.x = this.transform.position.x - distance; 
            startDash = true;
            guyMan.Play("HitFly");
            player.camShake.camShake(0.005f, 0.001f);
        }
    }

    IEnumerator Attack() {
        attackSequence = true;


        // The levelTwoHealth tier is tested first, so health at or below both thresholds gets six
        // sneak attempts. With levelOneHealth 100 and levelTwoHealth 50, health 70 gets four
        // attempts and speed 2.5.
        if (health <= levelTwoHealth) {
            frameRate = 18;
            attackDamageWaitTime = 0.8f;
            speed = 3;
            StartCoroutine("sneakAttack", 6);
        }
        else if (health <= levelOneHealth) {
            speed = 2.5f;
            StartCoroutine("sneakAttack", 4);
        }
        else {
            StartCoroutine("sneakAttack", 2);
        }

        // StartCoroutine runs sneakAttack up to its first yield, and by then sneakAttacking is
        // already set, so this loop waits until every attempt has finished.
        while (sneakAttacking) {
            yield return new WaitForEndOfFrame();
        }
        // Set again for the teleport and reappearance, so a hit test that Update runs in the
        // meantime does not switch to HitFly.
        sneakAttacking = true;

        this.transform.position = player.transform.position + new Vector3(120, 0, 0);
        guyMan.Play("HitFly");
        while (guyMan.IsPlaying("HitFly")) {
            yield return new WaitForEndOfFrame();
        }

        guyMan.Play("Attack2");

       

        // The direction is normalised in x and y only. Update uses just dirVector.x times speed
        // each frame, so with speed 3 a purely horizontal charge covers 3 units a frame.
        dirVector = player.transform.position - this.transform.position;
        float hyp = Mathf.Sqrt(dirVector.x * dirVector.x + dirVector.y * dirVector.y);
        dirVector.x /= hyp; dirVector.y /= hyp;
        letsRoll = true;
        

        

        targetVector = player.transform.position;
        shiftVector = new Vector3(10,0,0);
        // Stopping the timer by name first gives each new charge a full 5 seconds instead of
        // letting it end on an earlier timer.
        StopCoroutine("stopCharge");
        StartCoroutine("stopCharge");
        sneakAttacking = false;
        attackSequence = false;
    }

    IEnumerator sneakAttack(int attempts) { 
        sneakAttacking = true;
        guyMan.Play("Hide");
        while (guyMan.IsPlaying("Hide")) {
            yield return new WaitForEndOfFrame();
        }
        int i = 0;
        while (i < attempts) {
            // Each attempt snaps the boss onto the player's current position and records that
            // position as the target. The hit window opens only after attackDamageWaitTime, when
            // letsRoll lets Update test the rectangle.
            targetVector = player.transform.position;
            shiftVector = new Vector3(10, 0, 0);
            this.transform.position = player.transform.position;
            letsRoll = false;
            guyMan.Play("Attack1");
            guyMan.ClipFps = frameRate;
            yield return new WaitForSeconds(attackDamageWaitTime);

            Debug.Log("ATTACK");
            letsRoll = true;

            
       
            while (guyMan.IsPlaying("Attack1")) {
                yield return new WaitForEndOfFrame();
            }
            i++;
        }

        sneakAttacking = false;
    }

    IEnumerator stopCharge() {
        yield return new WaitForSeconds(5f);
        letsRoll = false;
    }

    /// <summary>
    /// Hits during attackSequence are ignored entirely; any other hit costs 10 health. The reaction
    /// is chosen in this order: airborne player, then final attack, then a plain flinch only when
    /// the boss is not attacking.
    /// </summary>
    IEnumerator Hit() {
        if (!attackSequence) {
            health -= 10;
            if (health <= 0 && !dying) {
                dying = true;
                health = 0;
                StartCoroutine("Death");
                yield break;
            }

            if (player.goingUp || !player.onGround) {
                AirHit();
            }
            else if (player.combatant.finalAttack) {
                HitKnockBack(maxRollDistance);
            }
            else if (!isAttacking) {
                StopCoroutine("Attack");
                ScoreManager.Instance.addNormal("MELEE");
                guyMan.Play("Hit");
            }
            // The sprite is tinted for 0.18 s and then given back the colour it had before.
            Color myColor = guyMan.Sprite.color;
            guyMan.Sprite.color = new Color(255, 0, 0, 1);
            yield return new WaitForSeconds(0.18f);

            guyMan.Sprite.color = myColor;
        }
    }

    /// <summary>
    /// Scores the kill and removes the boss from AIDirector's count at once, then destroys the
    /// object 0.6 s later so the Death animation can play.
    /// </summary>
    IEnumerator Death() {
        MissionManager.Instance.UpdateKillCount();
        ScoreManager.Instance.addNormal("MELEE");
        StopCoroutine("Attack");
        guyMan.Play("Death");
        AIDirector.Instance.currentEnemyCount--;
        AIDirector.Instance.UpdateEnemyWave();
        yield return new WaitForSeconds(0.6f);
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Holding isExecution true for the 1 s animation keeps decisionMaker from starting an attack,
    /// and a second SpecialHit during that time does nothing.
    /// </summary>
    IEnumerator SpecialHit() {
        if (!AIDirector.Instance.isExecution) {
            health -= 10;
            AIDirector.Instance.isExecution = true;
            guyMan.Play("HitSpecial");

            yield return new WaitForSeconds(1);
            HitKnockBack(maxRollDistance);
            AIDirector.Instance.isExecution = false;
            if (health <= 0 && !dying) {
                dying = true;
                health = 0;
                yield return new WaitForSeconds(0.1f);
                StartCoroutine("Death");
            }
        }
    }

    /// <summary>
    /// A negative yspeed together with a cleared onGround makes Update's gravity step carry the
    /// boss up and back down. Stopping Attack by name ends only that coroutine, not a sneakAttack
    /// it has already started.
    /// </summary>
    void AirHit() {
        StopCoroutine("Attack");
        if (!player.combatant.goingUp) { 
            yspeed = lightJumpPower;
            ScoreManager.Instance.addNormal("MELEE");
        }
        else {
            yspeed = heavyJumpPower;
            ScoreManager.Instance.addMultiplier(0.2f);
            
        }
        if (player.combatant.finalAttack) {
            HitKnockBack(maxRollDistance);
        }
        else {
            guyMan.Play("HitAir");
        }
        

        onGround = false;

    }

    void ignorePhysics(Collider toIgnore) {
        // Skips the call when the given collider is the boss's own.
        if (this.collider != toIgnore) { Physics.IgnoreCollision(this.collider, toIgnore); }
    }

    /// <summary>
    /// Once the boss touches another Enemy-tagged object, collisions between the pair are turned
    /// off, so the two pass through each other afterwards.
    /// </summary>
    void OnCollisionEnter(Collision coll) {
        if (coll.gameObject.tag == "Enemy") {
            Physics.IgnoreCollision(this.collider, coll.collider);
        }
    }

    void OnDrawGizmos()
    {
    }
}

/*
 * Runs the player's attack combo. Attack and AirAttack play the animation for the current step in
 * combatLevel, play its sounds and advance the step. Update counts coolDown down once per frame
 * and drops the combo back to step 1 when it runs out. Ground and air melee share combatLevel, so
 * their steps can interleave, while gun mode keeps the combo at step 1. QueuedAttack and
 * QueuedAirUpAttack wait for the current animation to finish, then pick the next move from the
 * state of Player.Instance.
 */
using UnityEngine;
using System.Collections;

public class CombatDirector : MonoBehaviour 
{
	/// <summary>
	/// The combo window is counted in frames, because Update subtracts one per frame. A follow-up
	/// must come within 35 frames of the last step that reset coolDown, or the chain starts over.
	/// </summary>
	const int COOLDOWN_TIME = 35;
    /// <summary>
    /// Current combo step: it runs from 1 to 5 on the ground and from 1 to 4 in the air, and each
    /// finishing step sets it back to 1.
    /// </summary>
    public int combatLevel; 
    int coolDown;
    public bool queuedAttackCheck;
    /// <summary>
    /// Set by the last step of a chain and cleared by step 1, so it marks that the latest attack
    /// was a finisher.
    /// </summary>
    public bool finalAttack; 
    public bool goingUp;
    public bool gunMode;   
    public GameObject muzzleFlash;
	
	void Start () 
	{
		combatLevel = 1;
        coolDown = COOLDOWN_TIME;
        queuedAttackCheck = false;
	}
	
	void Update ()
	{	
        // Once coolDown reaches 0 it stays there, and combatLevel is forced to 1 on every frame
        // until an attack refreshes the timer.
        if(coolDown > 0)
        {
            coolDown--;
        }

        if(coolDown <= 0)
        {           
            combatLevel = 1;
        }
	}

    public void resetCombatLevel()
    {
        combatLevel = 1;
    }
    
    public void Attack(tk2dSpriteAnimator guyMan)
    {
        // This runs before the mode check, so every call counts toward the mission's attack limit,
        // even when no case below matches.
        MissionManager.Instance.LimitedAttacks();
        
        if(!gunMode)
        {        
            // With five taps, each inside the window, this plays Light1 to Light5 while
            // combatLevel goes 2, 3, 4, 5 and back to 1. A pause longer than 35 frames after
            // Light2 makes the next tap Light1 again.
            switch(combatLevel)
            {
                case 1:                    
                    guyMan.Play("Light1");  
                    combatLevel++;
                    coolDown = COOLDOWN_TIME;
                    finalAttack = false;
                    SoundManager.Instance.playSFX("grunt2");
                    SoundManager.Instance.playSFX("sword1");                   
                    break;
                    
                case 2:
                    if (combatLevel > 1)
                    {
                        guyMan.Play("Light2");
                        combatLevel++;
                        coolDown = COOLDOWN_TIME;
                        SoundManager.Instance.playSFX("grunt5");
                        SoundManager.Instance.playSFX("sword1");
                    }
                    break;
                    
                case 3:
                    if (combatLevel > 2)
                    {
                        guyMan.Play("Light3");  
                        combatLevel++;                         
                        coolDown = COOLDOWN_TIME; 
                        SoundManager.Instance.playSFX("grunt4");
                        SoundManager.Instance.playSFX("sword2"); 
                   }
                    break;
                    
                case 4:
                    if (combatLevel > 3)
                    {
                        guyMan.Play("Light4");  
                        combatLevel++; 
                        coolDown = COOLDOWN_TIME; 
                        SoundManager.Instance.playSFX("grunt2");
                        SoundManager.Instance.playSFX("sword2");                         
                    }
                    break;
                    
                // The finisher sets the chain back to 1 and leaves coolDown as it is.
                case 5:
                    if (combatLevel > 4)
                    {
                        guyMan.Play("Light5"); 
                        combatLevel = 1;                       
                        finalAttack = true;
                        SoundManager.Instance.playSFX("grunt3");
                        SoundManager.Instance.playSFX("boom2"); 
                    }
                    break;
            }
        }
        
        else if(gunMode)
        {
            // The flash is switched off by turnOffMuzzle after 0.1 seconds; because that coroutine
            // is started by name, it can also be stopped by name.
            muzzleFlash.SetActive(true);
            StartCoroutine("turnOffMuzzle");
            // Every gun branch sets combatLevel to 1, so shots never build a chain. A higher step
            // left over from melee before OnSwitchMode is used up by one shot, and only a leftover
            // step 5 sets finalAttack.
            switch(combatLevel)
            {
                case 1:                    
                    guyMan.Play("Gun1");  
                    combatLevel = 1;
                    coolDown = COOLDOWN_TIME;
                    finalAttack = false;
                    SoundManager.Instance.playSFX("gun1");          
                    break;
                    
                case 2:
                    if (combatLevel > 1)
                    {
                        guyMan.Play("Gun1");
                        combatLevel = 1;                        
                        coolDown = COOLDOWN_TIME;
                        SoundManager.Instance.playSFX("gun1");
                    }
                    break;
                    
                case 3:
                    if (combatLevel > 2)
                    {
                        guyMan.Play("Gun1");
                        combatLevel = 1;                        
                        coolDown = COOLDOWN_TIME; 
                        SoundManager.Instance.playSFX("gun1");      
                   }
                    break;
                    
                case 4:
                    if (combatLevel > 3)
                    {
                        guyMan.Play("Gun1");
                        combatLevel = 1;                         
                        coolDown = COOLDOWN_TIME;
                        SoundManager.Instance.playSFX("gun1");                        
                    }
                    break;
                    
                case 5:
                    if (combatLevel > 4)
                    {
                        guyMan.Play("Gun1");
                        combatLevel = 1;                        
                        finalAttack = true;
                        SoundManager.Instance.playSFX("gun1");      
                    }
                    break;
            }
        }
    }

    IEnumerator turnOffMuzzle()
    {
        yield return new WaitForSeconds(0.1f);
        muzzleFlash.SetActive(false);
    }

    /// <summary>
    /// Only the mode flips; combatLevel is kept, so the next attack in the new mode reads the old
    /// step.
    /// </summary>
    public void OnSwitchMode()
    {
        if(gunMode)
        {
            gunMode = false;
        }
        else
        {
            gunMode = true;
        }
    }

    public void AirAttack(tk2dSpriteAnimator guyMan)
    {
        MissionManager.Instance.LimitedAttacks();       
        if(!gunMode)
        {        
            // The air chain has four steps, Air1 to Air4, with Air4 as the finisher. Because
            // ground and air share combatLevel, Light1 followed by an air attack plays Air2. A
            // combatLevel of 5, left by four ground steps, matches no case here, so the call does
            // nothing beyond the mission count.
            switch(combatLevel)
            {
                case 1:
                    guyMan.Play("Air1");  
                    combatLevel ++;
                    coolDown = COOLDOWN_TIME;
                    finalAttack = false;
                    goingUp = false;
                    SoundManager.Instance.playSFX("grunt5");
                    SoundManager.Instance.playSFX("sword2");  
                    break;
                    
                case 2:
                    if (combatLevel > 1)
                    {
                        guyMan.Play("Air2");
                        combatLevel ++;
                        coolDown = COOLDOWN_TIME;
                        SoundManager.Instance.playSFX("grunt2");
                        SoundManager.Instance.playSFX("sword2");
                    }
                    break;
                    
                case 3:
                    if (combatLevel > 2)
                    {
                        guyMan.Play("Air3");  
                        combatLevel ++;
                        coolDown = COOLDOWN_TIME; 
                        SoundManager.Instance.playSFX("grunt4");
                        SoundManager.Instance.playSFX("boom2");  
                   }
                    break;
                    
                case 4:
                    if (combatLevel > 3)
                    {
                        guyMan.Play("Air4");  
                        combatLevel = 1;
                        finalAttack = true;
                        SoundManager.Instance.playSFX("grunt3");
                        SoundManager.Instance.playSFX("sword3");  
                    }
                    break;
            }
        }
        
        else if(gunMode)
        {
            muzzleFlash.SetActive(true);
            StartCoroutine("turnOffMuzzle");
            // This works like gun mode on the ground, except that a leftover step 5 leaves
            // finalAttack unchanged.
            switch(combatLevel)
            {
                case 1:
                    guyMan.Play("GunAir1");  
                    combatLevel = 1;
                    coolDown = COOLDOWN_TIME;
                    finalAttack = false;
                    goingUp = false;
                    SoundManager.Instance.playSFX("gun1");  
                    break;
                    
                case 2:
                    if (combatLevel > 1)
                    {
                        guyMan.Play("GunAir1");
                        combatLevel = 1;
                        coolDown = COOLDOWN_TIME;
                        SoundManager.Instance.playSFX("gun1");
                    }
                    break;
                    
                case 3:
                    if (combatLevel > 2)
                    {
                        guyMan.Play("GunAir1");  
                        combatLevel = 1;
                        coolDown = COOLDOWN_TIME; 
                        SoundManager.Instance.playSFX("gun1");
                   }
                    break;
                    
                case 4:
                    if (combatLevel > 3)
                    {
                        guyMan.Play("GunAir1");  
                        combatLevel = 1; 
                        coolDown = COOLDOWN_TIME;
                        SoundManager.Instance.playSFX("gun1");  
                    }
                    break;
                    
                case 5:
                    if (combatLevel > 4)
                    {
                        guyMan.Play("GunAir1");
                        combatLevel = 1;                         
                        SoundManager.Instance.playSFX("gun1");  
                    }
                    break;
            }
        }
    }
    
    /// <summary>
    /// combatLevel and coolDown are left untouched, so this neither advances nor refreshes the
    /// combo; goingUp stays set until a step-1 air attack clears it.
    /// </summary>
    public void UPAttack(tk2dSpriteAnimator guyMan)
    {
        MissionManager.Instance.LimitedAttacks();        
        goingUp = true;
        guyMan.Play("UP");
        SoundManager.Instance.playSFX("grunt1");
        SoundManager.Instance.playSFX("sword3");  
    }
    
    /// <summary>
    /// Polls once per frame until guyMan stops playing, then launches the attack that fits where
    /// the player is. If the player takes damage while it waits, the coroutine ends there and
    /// queuedAttackCheck stays true.
    /// </summary>
    public IEnumerator QueuedAttack(tk2dSpriteAnimator guyMan)
    {
        queuedAttackCheck = true;
        while(guyMan.Playing)
        {
            if(Player.Instance.takingDamage)
            {
                yield break;
            }            
            yield return new WaitForEndOfFrame();             
        }       
        
        // The order matters. A falling, airborne player gets the down attack; otherwise a grounded
        // player gets Attack, and a player still in the air gets AirAttack plus a small
        // airJump(-0.1f).
        if (Player.Instance.goingDown && !Player.Instance.onGround)
        {
            Player.Instance.StartCoroutine("staggeredDownAttack");
            Player.Instance.StartCoroutine("Attack");
        }
        else if (Player.Instance.onGround)
        {
            Attack(guyMan); 
            Player.Instance.StartCoroutine("Attack");
        }
        else if(!Player.Instance.onGround)
        {
            AirAttack(guyMan);               
            Player.Instance.airJump(-0.1f);
            Player.Instance.StartCoroutine("Attack");
        }
        
        queuedAttackCheck = false;
    }
    
    
    public IEnumerator QueuedAirUpAttack(tk2dSpriteAnimator guyMan)
    {
        // StopCoroutine with a string reaches only a QueuedAttack started on this component
        // through its name; an up attack then replaces a pending queued attack.
        StopCoroutine("QueuedAttack");
        queuedAttackCheck = true;
        while(guyMan.Playing)
        {
            if(Player.Instance.takingDamage)
            {
                yield break;
            }            
            yield return new WaitForEndOfFrame(); 
        }       
        if(!Player.Instance.onGround)
        {           
            // The jump value scales with the combo step read before resetCombatLevel; at step 3 it
            // is -0.3. On the ground, a fixed -0.4 is used after Player's goingUp is set.
            Player.Instance.StartCoroutine("delayedJump", (-0.1f * combatLevel));
            resetCombatLevel();
        }
        else
        {
            Player.Instance.goingUp = true;
            Player.Instance.StartCoroutine("delayedJump", -0.4f);
            resetCombatLevel();
        }        
        queuedAttackCheck = false;
    }
}

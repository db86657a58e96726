/*
 * Drives one mission's bar in the gameplay UI: it fades in, shows the mission description for a
 * while, then animates into place and keeps its fill in step with the mission counters. _Setup
 * must run first, since it stores the mission and the target that UpdateProgressBar and
 * MissionComplete read. Update performs the settle animation, which _Setup or SkipIntro switches
 * on through startAnimating. Once MissionComplete marks the mission over, later progress updates
 * are ignored.
 */
using UnityEngine;
using System.Collections;

public class MissionBar : MonoBehaviour {
    /// <summary>
    /// Lerp weight of the settle animation; it grows by dashSpeed per second, so at 0.8 it passes 1
    /// after about 1.25 seconds, and from then on each Lerp lands exactly on the goal.
    /// </summary>
    private float        interpolator;
    private Vector3      dashVector;
    private bool         startAnimating = false;
    private float 		 dashSpeed = 0.8f;

    public tk2dTextMesh missionDescriptionText;
    public tk2dUIProgressBar progressBar;
    public tk2dSprite icon;
    public tk2dSpriteCollectionData icons;

    private MissionData myMission;

    private int targetValue = 0;
    private int currentCounter = 0;

    private bool missionOver = false;
    private bool missionDisplaying = false;
	// Use this for initialization
	void Start () {
		StartCoroutine(fadeIn());
		StartCoroutine(fadeText(0.0f,0.1f));
	}
	
	IEnumerator fadeIn(){
	var renderers = GetComponentsInChildren<tk2dSprite>();
        float a = 0;
        while(a < 1){
              foreach(var r in renderers){
                r.color = new Color(1, 1, 1, a);   
              }
            a += 0.1f;
            yield return new WaitForEndOfFrame();        
        }		
        // The loop exits before drawing its last value, so this sets full opacity explicitly.
        foreach(var r in renderers){
            r.color = new Color(1, 1, 1, 1);
        }
	}
	
	IEnumerator fadeText(float starting,float interpolator){
	var renderers = GetComponentsInChildren<tk2dTextMesh>();
        float a = starting;
        while(a < 1)
        {
        	foreach(var r in renderers)
        	{
            	r.color = new Color(1, 1, 1, a);   
            }
            a += interpolator;
          	
          	yield return new WaitForEndOfFrame();        
        }		
        foreach(var r in renderers)
        {
            r.color = new Color(1, 1, 1, 1);
        }
	}

    // Update is called once per frame
    void Update () {


    if(startAnimating) {

        if(interpolator < 1.0f)
        {
            interpolator += (Time.deltaTime * dashSpeed);
            
        } 
        transform.localEulerAngles = Vector3.Lerp(transform.localEulerAngles,Vector3.zero,interpolator);
        
        transform.localScale = Vector3.Lerp(transform.localScale,Vector3.one,interpolator);
        
        transform.localPosition = Vector3.Lerp(transform.localPosition,Vector3.zero,interpolator);
        
       }
       // Runs every frame, even when idle; it ends the animation once x rotation, x scale and x
       // position exactly reach their goals.
       if (transform.localEulerAngles.x == 0 && transform.localScale.x == 1 && transform.localPosition.x == 0)
       {
		startAnimating = false;
       }

    }

    public void UpdateProgressBar(int counter,Mission_Type mType){

		if (missionOver)
			return;
        currentCounter = counter;
    
        switch (mType){
            case Mission_Type.HEALTH: 
                // HEALTH targets are stored as 100 minus the required percent, so this equals
                // health minus that percent: with a value of 40 the target is 60, and health 70
                // gives 60 - 30 = 30, a bar of 0.5; at health 40 the bar is empty.
                currentCounter = targetValue - (100 - counter);  
                break;
            case Mission_Type.TIME :
            	// Count-up values become the amount left: a TIME target of 60 with the timer at 15
            	// gives 45, a bar of 0.75. Types not listed, such as KILL, use the counter as
            	// passed.
            	currentCounter = targetValue - counter;
            	break;
            case Mission_Type.FREEZE:
            	currentCounter = targetValue - counter;
            	break;
            case Mission_Type.SURVIVAL:
            	currentCounter = targetValue-counter;
            	break;
            case Mission_Type.LIMIT:
            	currentCounter = targetValue-counter;
            	break;
        }

        // MissionManager sends counters for every mission type, so only the matching type moves
        // this bar.
        if (myMission.missionType == mType){
            progressBar.Value = ((float)currentCounter/(float)targetValue);
        }

    }

    public void MissionComplete(Mission_Type mType){

        if (mType == myMission.missionType){
            missionOver = true;
        }

    }

    public IEnumerator _Setup(MissionData mission){
        missionDisplaying = true;
        icon.SetSprite(icons,mission.icon);

        myMission = mission;

        // KILL targets come from the stage's enemy total instead of the mission value, and the
        // same total fills the description's placeholder below.
        if (mission.missionType == Mission_Type.KILL){
            targetValue = MissionManager.Instance.TotalEnemies();
        }else{
            targetValue = myMission.value;
        }
        switch (mission.missionType){
            // Listed types start full and count down; KILL and any other unlisted type leave the
            // bar at its current value.
            case Mission_Type.AIRDAMAGE: progressBar.Value = 1.0f;     currentCounter = targetValue;                 break;
            case Mission_Type.HEALTH: progressBar.Value = 1.0f;    targetValue = 100 - mission.value;    currentCounter = targetValue;     break;
            case Mission_Type.TIME: progressBar.Value = 1.0f;    currentCounter = targetValue;   break;
            case Mission_Type.FREEZE:	progressBar.Value = 1.0f; currentCounter = targetValue; break; 
            case Mission_Type.WEAPON_SWORD : progressBar.Value = 1.0f; currentCounter = targetValue; break;
            case Mission_Type.WEAPON_GUN : progressBar.Value = 1.0f; currentCounter = targetValue; break;
            case Mission_Type.TUTORIAL: progressBar.Value = 1.0f; currentCounter = targetValue; break;
            case Mission_Type.SURVIVAL: progressBar.Value = 1.0f; currentCounter = targetValue; break;
            case Mission_Type.LIMIT: progressBar.Value = 1.0f; currentCounter = targetValue; break;
        }

        if (mission.missionType == Mission_Type.KILL){
            missionDescriptionText.text = string.Format(mission.description,MissionManager.Instance.TotalEnemies()); ;
        }else{
            missionDescriptionText.text = mission.description;    
        }
               
        missionDescriptionText.Commit();
        

        // Shows the description for up to 120 frames, or less if missionDisplaying is cleared.
        int framesLeft = 120;
        while(missionDisplaying && framesLeft > 0){
            framesLeft--;
            yield return null;
        }
        startAnimating = true;
        missionDescriptionText.gameObject.SetActive(false);

        while(startAnimating && missionDisplaying){
            yield return null;
        }
        missionDisplaying = false;
    }
    
    public void SkipIntro(){
        // Stops the fades and _Setup, forces full opacity and jumps straight to the settle
        // animation.
        StopAllCoroutines();
        missionDisplaying = false;
        var renderers= GetComponentsInChildren<tk2dSprite>();
        foreach(var r in renderers){
            r.color = new Color(1, 1, 1, 1);
        }
        
        var texts = GetComponentsInChildren<tk2dTextMesh>();
        foreach(var r in texts){
            r.color = new Color(1, 1, 1, 1);
        }
        startAnimating = true;
        missionDescriptionText.gameObject.SetActive(false);
    }
    
}

/*
 * Tracks the missions of the stage being played and decides whether they are passed.
 * SetCurrentMission must run first: it clears every counter, looks up the stage's mission selector
 * and up to four missions, seeds each mission's pass flag and hands the list to the gameplay UI.
 * Gameplay code then calls the Update and check methods; each forwards its value to the mission
 * bars through GameplayUI and flips the pass flag of matching missions. MissionPassed reports
 * whether every flag is true.
 */
using UnityEngine;
using System.Collections.Generic;


public class MissionManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null while no manager is alive.
    /// </summary>
    public static MissionManager Instance;


    private MissionSelectorData currentMissionSelectorData;
    private List<MissionData> currentMissions = new List<MissionData>();

    /// <summary>
    /// One pass flag per mission id; missions sharing an id share a flag.
    /// </summary>
    private Dictionary<string,bool> completedMissions = new Dictionary<string, bool>();

    private int currentKillCount = 0;
    private int currentCounters = 0;
    private int currentAirKills = 0;
    private int currentUsedAttacks = 0;
    
    private int currentTime = 0;
    
    void Awake(){
        Instance = this;
    }

    void resetCounts(){
        currentKillCount  = 0;
        currentCounters = 0;
        currentAirKills = 0;
        currentUsedAttacks = 0;
        currentTime = 0;
        currentMissions.Clear();
        completedMissions.Clear();
    }

    public void SetCurrentMission(string stageID){
        resetCounts();
        // The dictionary indexers throw KeyNotFoundException if the stage or a named mission is
        // missing; mission1 is required, the other three are skipped when null or empty.
        currentMissionSelectorData = GameDataManager.Instance.missionSelector[stageID];
        currentMissions.Add(GameDataManager.Instance.missionData[currentMissionSelectorData.mission1]);

        if (!string.IsNullOrEmpty(currentMissionSelectorData.mission2)){
            currentMissions.Add(GameDataManager.Instance.missionData[currentMissionSelectorData.mission2]);
        }

        if (!string.IsNullOrEmpty(currentMissionSelectorData.mission3)){
            currentMissions.Add(GameDataManager.Instance.missionData[currentMissionSelectorData.mission3]);
        }

        if (!string.IsNullOrEmpty(currentMissionSelectorData.mission4)){
            currentMissions.Add(GameDataManager.Instance.missionData[currentMissionSelectorData.mission4]);
        }

        Debug.LogWarning("STARTING MISSION: " + stageID);
        for (int i=0;i<currentMissions.Count;i++){
            bool passStatus = false;

            // Types that can only be lost during play start passed; every other type, such as
            // KILL, COUNTER, AIRTIME, AIREXECUTION, COMBO or SURVIVAL, starts failed and must be
            // earned.
            switch (currentMissions[i].missionType){
                case Mission_Type.HEALTH: passStatus = true; break;
                case Mission_Type.AIRDAMAGE: passStatus = true;  break;
                case Mission_Type.TIME: passStatus = true; break;
                case Mission_Type.FREEZE: passStatus = true; break;
                case Mission_Type.WEAPON_SWORD: passStatus = true; break;
                case Mission_Type.WEAPON_GUN: passStatus = true; break;
                case Mission_Type.TUTORIAL: passStatus = true; break;
                case Mission_Type.LIMIT: passStatus = true; break;
            }

            completedMissions[currentMissions[i].id] = passStatus;
        }

        GameplayUI.Instance.LoadMissionsUI(stageID,currentMissions);
    }

    public int CurrentEnemyType(){
        return (int)currentMissionSelectorData.enemyType;
    }

    public int TotalEnemies(){
        return TotalEnemies(currentMissionSelectorData);
    }

    /// <summary>
    /// Takes steps of growing size 1, 2, 3 and so on until enemyCount is used up, each step adding
    /// its size times the difficulty, truncated. With enemyCount 5 the steps are 1, 2 and 3 (5 - 1
    /// - 2 - 3 = -1), so with difficulty d the total is (int)d + (int)2d + (int)3d.
    /// </summary>
    public int TotalEnemies(MissionSelectorData selector){
		int total = 0;
		
		int by = 1;
		
		int challengeRating = selector.enemyCount;
		
		while (challengeRating > 0)
		{
			total += (int)(by*GameDirector.Instance.currentDifficulty);
			challengeRating -= by; by++;
		}
		
	return total;
    }

    public void UpdateKillCount(){
        currentKillCount++;

        GameplayUI.Instance.UpdateMissionBars(currentKillCount,Mission_Type.KILL);
        foreach (var mission in currentMissions){
            // Once the threshold is met, every later kill marks the mission passed and notifies
            // the UI again; MissionBar ignores these repeats once its mission is over.
            if (mission.missionType == Mission_Type.KILL && currentKillCount >= mission.value){
                Debug.LogWarning("Mission Complete! Give one Star!");
                completedMissions[mission.id] = true;
                GameplayUI.Instance.UpdateMissionComplete(mission.missionType);
            }
        }

    }
    
    public void UpdateCounter(){
        currentCounters++;
        
        GameplayUI.Instance.UpdateMissionBars(currentCounters,Mission_Type.COUNTER);
        foreach (var mission in currentMissions){
            if (mission.missionType == Mission_Type.COUNTER && currentCounters >= mission.value){
                Debug.LogWarning("Mission Complete! Give one Star!");
                completedMissions[mission.id] = true;
                GameplayUI.Instance.UpdateMissionComplete(mission.missionType);
            }
        }
    }
    
    public void UpdateHealth(int currentHealthPercent){
        GameplayUI.Instance.UpdateMissionBars(currentHealthPercent,Mission_Type.HEALTH);
        
        foreach (var mission in currentMissions){
            // Health strictly below the required percent fails the mission; no method here sets a
            // failed HEALTH flag back to true.
            if (mission.missionType == Mission_Type.HEALTH && currentHealthPercent < mission.value){
                Debug.LogError("Mission FAILED! LOSE A Star!");
                completedMissions[mission.id] = false;;
                GameplayUI.Instance.UpdateMissionComplete(mission.missionType);
            }
        }

    }

    public void UpdateAirTime(int currentAirTime){
    	// Air time outside play is neither shown nor counted.
    	if (!GameDirector.Instance.inPlay)
    		return;
    		
        GameplayUI.Instance.UpdateMissionBars(currentAirTime,Mission_Type.AIRTIME);
        
        foreach (var mission in currentMissions){
            if (mission.missionType == Mission_Type.AIRTIME && currentAirTime >= mission.value){
                Debug.LogWarning("Mission Complete! Give A Star!");
                completedMissions[mission.id] = true;
                GameplayUI.Instance.UpdateMissionComplete(mission.missionType);
            }
        }

    }
    
    public void UpdateAirKill(){
        currentAirKills++;
        GameplayUI.Instance.UpdateMissionBars(currentAirKills,Mission_Type.AIREXECUTION);
        foreach (var mission in currentMissions){
            if (mission.missionType == Mission_Type.AIREXECUTION && currentAirKills >= mission.value){
                Debug.LogWarning("Mission Complete! Give A Star!");
                completedMissions[mission.id] = true;
                GameplayUI.Instance.UpdateMissionComplete(mission.missionType);
            }
        }
    }
    
    public void UpdateCombo(int currentCombo){
        GameplayUI.Instance.UpdateMissionBars(currentCombo,Mission_Type.COMBO);
        foreach (var mission in currentMissions){
            if (mission.missionType == Mission_Type.COMBO && currentCombo >= mission.value){
                Debug.LogWarning("Mission Complete! Give A Star!");
                completedMissions[mission.id] = true;
                GameplayUI.Instance.UpdateMissionComplete(mission.missionType);
            }
        }
    }
    
    /// <summary>
    /// Returns !onGround for the first AIRDAMAGE mission found and true when there is none, so
    /// onGround matters only while such a mission is active.
    /// </summary>
    public bool AirDamage(bool onGround){
        
        foreach (var mission in currentMissions){
            if (mission.missionType == Mission_Type.AIRDAMAGE){
                if(!onGround)
                	return true;
                else
                    return false;
            }
        }
        return true;
    }
    
    public void TimeAttack(int timer){
    	// Skips only a repeated timer value while play has stopped; during play every call is
    	// processed, and a timer above the mission value fails it.
    	if (currentTime == timer && !GameDirector.Instance.inPlay)
    		return;	
    	
    	currentTime = timer;	
        GameplayUI.Instance.UpdateMissionBars(timer,Mission_Type.TIME);
        foreach (var mission in currentMissions){
            if (mission.missionType == Mission_Type.TIME && (currentTime) > mission.value){
               
                Debug.LogError("Mission FAILED! LOSE A Star!");
                completedMissions[mission.id] = false;;
                GameplayUI.Instance.UpdateMissionComplete(mission.missionType);
            }
        }
    }
    
    public void IsFreeze(){
        // Any freeze fails every FREEZE mission at once; the bars receive a fixed value of 1.
        GameplayUI.Instance.UpdateMissionBars(1,Mission_Type.FREEZE);
        foreach (var mission in currentMissions){
            if (mission.missionType == Mission_Type.FREEZE){
                Debug.LogError("Mission FAILED! LOSE A Star!");
                completedMissions[mission.id] = false;;
                GameplayUI.Instance.UpdateMissionComplete(mission.missionType);
            }
        }
    }

    public Mission_Type WeaponLimit(){
    	foreach (var mission in currentMissions){
        	if (mission.missionType == Mission_Type.WEAPON_GUN || mission.missionType == Mission_Type.WEAPON_SWORD){
            	return mission.missionType;
            }
        }
        return Mission_Type.NONE;
    }
    
     public void LimitedAttacks(){
     	if (!GameDirector.Instance.inPlay)
    		return;
    	
    	currentUsedAttacks++;	
        GameplayUI.Instance.UpdateMissionBars(currentUsedAttacks,Mission_Type.LIMIT);
        foreach (var mission in currentMissions){
            // Fails only once used attacks exceed the limit, so exactly mission.value attacks are
            // still allowed; calls outside play are not counted.
            if (mission.missionType == Mission_Type.LIMIT && (currentUsedAttacks) > mission.value){
               
                Debug.LogError("Mission FAILED! LOSE A Star!");
                completedMissions[mission.id] = false;;
                GameplayUI.Instance.UpdateMissionComplete(mission.missionType);
            }
        }
    }
    
    public StarData GetStarData(){ 
        // Keyed by the selector id, so SetCurrentMission must have run before this.
        return GameDataManager.Instance.starData[currentMissionSelectorData.id];
    }

    public bool MissionPassed(){
        return checkMissionPass();
    }

    private bool checkMissionPass(){
        // With no missions recorded the loop does not run and the result is true.
        foreach (var mission in completedMissions.Values){
            if (!mission){
                return false;
            }
        }

        return true;
    }

    void OnDestroy(){
        Instance = null;    
    }
}

/*
 * Spawns a level's enemies near the player. spawnEnemy takes a type and a count, scales the count
 * by difficulty, and hands mixed waves and bosses to their own coroutines. Each regular enemy is
 * cloned, placed 7 units to one side of the player and made a child of this object, one per
 * second, with AIDirector's enemy count raised first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic; 
using System.Timers;

public class EnemySpawner : MonoBehaviour {
    public GameObject enemy1;
    public GameObject enemy2;
    public GameObject bossEnemy; 
    private GameObject newEnemy;
    private int type;
    private int number;
    
	// Use this for initialization
	void Start () {
        // When neither a tutorial nor a survival director is present, one wave starts with the
        // mission's enemy type and a base count of 1.
        if(!TutorialManager.Instance && !SurvivalDirector.Instance) {
            StartCoroutine("spawnEnemy", new List<int>(){MissionManager.Instance.CurrentEnemyType(),1});
        }
	}
    
    public IEnumerator spawnEnemy(List<int> type_Number) {
        while(GameplayUI.Instance.displayingMissions){
            yield return null;
        }
        type = type_Number[0];
        number = (int)(type_Number[1] * GameDirector.Instance.currentDifficulty);
        
        // Type 3 goes to the mixed wave and type 4 to the boss; type 1 clones enemy1, and any
        // other value clones enemy2.
        if(type == 3) {
            StartCoroutine(spawnMixedEnemy(number));
        }
        else if(type == 4) {
            StartCoroutine(spawnBoss()); 
        }
        else {            
            yield return new WaitForSeconds(2);
            for(int i = 0; i < number; i++) {
                AIDirector.Instance.currentEnemyCount ++;
                if(type == 1) {
                    newEnemy = Instantiate(enemy1) as GameObject;                
                }
                else {
                    newEnemy = Instantiate(enemy2) as GameObject;
                }
                
                // Random.Range with ints excludes 4, so dice is 0 to 3 and each side is picked
                // half the time.
                int dice = Random.Range(0,4);
                if(dice < 2) {
                    newEnemy.transform.position = Player.Instance.transform.position + new Vector3(7,0,0);
                }
                else {
                    newEnemy.transform.position = Player.Instance.transform.position + new Vector3(-7,0,0);
                }
                newEnemy.SetActive(true); 
                newEnemy.transform.parent = this.transform;      
                // BroadcastMessage reaches this object and all its children, including enemies
                // spawned earlier, passing the new enemy's collider.
                BroadcastMessage("ignorePhysics",newEnemy.collider, SendMessageOptions.DontRequireReceiver);        
                yield return new WaitForSeconds(1);
            }
        }
    }    
    
    public IEnumerator spawnMixedEnemy(int number) {
        this.number = number;    
        type = 1;   
        yield return new WaitForSeconds(2);
        // The wave alternates, starting with enemy1; a number of 3 spawns enemy1, enemy2, enemy1.
        // This overwrites the type and number fields that spawnEnemy also uses.
        for(int i = 0; i < number; i++) {
            AIDirector.Instance.currentEnemyCount ++;
            if(type == 1) {
                newEnemy = Instantiate(enemy1) as GameObject;
                type = 2;                
            }
            else {
                newEnemy = Instantiate(enemy2) as GameObject;
                type = 1;
            }
            
            int dice = Random.Range(0,4);
                if(dice < 2) {
                    newEnemy.transform.position = Player.Instance.transform.position + new Vector3(7,0,0);
                }
                else {
                    newEnemy.transform.position = Player.Instance.transform.position + new Vector3(-7,0,0);
                }
            newEnemy.SetActive(true); 
            newEnemy.transform.parent = this.transform;     
            BroadcastMessage("ignorePhysics",newEnemy.collider, SendMessageOptions.DontRequireReceiver);      
            yield return new WaitForSeconds(1);
        }
    }    
    
    public IEnumerator spawnBoss() {
        if(GameDirector.Instance.currentDifficulty > DifficultyLevel.NORMAL) {
            StartCoroutine("spawnMixedEnemy", (int)(2 * GameDirector.Instance.currentDifficulty));
        }

        if(!SurvivalDirector.Instance) {
            StartCoroutine(SoundManager.Instance.fadeOutMusic(0.007f, true));
            yield return new WaitForSeconds(5);
            SoundManager.Instance.playOST("BossTrack");
        }

        // The clone replaces the prefab reference in bossEnemy, so a later call would clone this
        // instance; the boss does not add to currentEnemyCount.
        bossEnemy = Instantiate(bossEnemy) as GameObject;
        bossEnemy.transform.parent = this.transform;       
        int dice = Random.Range(0,4);
        if(dice < 2) {
            bossEnemy.transform.position = Player.Instance.transform.position + new Vector3(-7,0,0);
        }
        else {
            bossEnemy.transform.position = Player.Instance.transform.position + new Vector3(7,0,0);
        }
        bossEnemy.SetActive(true);         
    }
    
    public void destroyChildren() {
        // Destroy takes effect at the end of the frame, so childCount stays fixed while the loop
        // runs.
        for(int i = 0; i < transform.childCount; i++) {
            Destroy(transform.GetChild(i).gameObject);
            
        }
    }
}

/*
 * Switches a boss between a charging and a ranged behaviour by enabling one component and
 * disabling the other. OnSwitchAI takes the type of the behaviour that is ending: "Charged" hands
 * control to the ranged component, while "Ranged" hands it back to the charger and spawns
 * weatherFX if one is set.
 */
using UnityEngine;
public class BossEnemyBoss : MonoBehaviour {

    public BossEnemyCharged chargeAI;
    public BossEnemyRanged rangeAI;
    public string currentAI;
    public GameObject weatherFX;

	// Use this for initialization
	void Start () {
        rangeAI.enabled = false;
        currentAI = "Charge";
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void OnSwitchAI(string AIType) {
        switch (AIType) { 
            case "Charged":
                // Disabling a MonoBehaviour does not stop coroutines that are already running, so
                // they are stopped here first.
                chargeAI.StopAllCoroutines();
                chargeAI.enabled = false;
                rangeAI.enabled = true;
                rangeAI.SendMessage("returnFromSwitch");
                break;
            case "Ranged":
                rangeAI.enabled = false;
                chargeAI.enabled = true;
                chargeAI.returnFromSwitch();
                if(weatherFX){
                    var x = Instantiate(weatherFX) as GameObject;
                    x.SetActive(true);
                }
                break;

        }
    }
}

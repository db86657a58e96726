/*
 * Holds an achievement's name, its required properties and whether it has unlocked, which starts
 * false.
 */
using UnityEngine;
using System.Collections.Generic;

public class Achievement : MonoBehaviour {

	public string aName;
	public List<AchievementProperty> aProps;
	public bool aUnlocked;
	
	public Achievement(string id, List<AchievementProperty> list) {
		aName = id;
		aProps = list;
		aUnlocked = false;
	}
	
	// Use this for initialization
	void Start () {
	}
	
}

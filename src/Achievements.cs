using UnityEngine;
using System.Collections.Generic;

public class Achievements : MonoBehaviour {
	
	// Class variables
	public const string ACTIVE_IF_GREATER_THAN = ">";
	public const string ACTIVE_IF_LESS_THAN = "<";
	public const string ACTIVE_IF_EQUAL_TO = "==";
	
	// Instance variables
	private Dictionary<string, AchievementProperty> aProps;
	private Dictionary<string, Achievement> aAchievements;
	
	public Achievements() {
	}
	
	// Use this for initialization
	void Start () {
		// Created in Start, so defining or querying before Start runs finds these null.
		aProps = new Dictionary<string, AchievementProperty>();
		aAchievements = new Dictionary<string, Achievement>();
	}
	
	// Defines a global property
	public void defineProperty(string newName, int newInitValue, string newActivationMode, int goal) {
		aProps[newName] = new AchievementProperty(newName, newInitValue, newActivationMode, goal);
	}
	
	// Defines an achievement
	// Create the properties first before calling this method
	public void defineAchievement(string newName, List<AchievementProperty> list) {
		aAchievements[newName] = new Achievement(newName, list);
	}
	
	// Get value of given property
	public int getValue(string propertyToGet){
		// An undefined name throws KeyNotFoundException, and so does setValue.
		return aProps[propertyToGet].aValue;
	}
	
	// Set value of given property
	public void setValue(string propertyToSet, int newValue){
		aProps[propertyToSet].aValue = newValue;
	}
	
	// Check achievement, return achievement unlocked
	public List<Achievement> checkAchievements(){
		// Get a list
		List<Achievement> aUnlockedList = new List<Achievement>();
		
		// Retrieving property name from current achievement
		foreach(KeyValuePair<string, Achievement> entry in aAchievements) {
			
			// Check if achievement has been unlocked before
			if(!entry.Value.aUnlocked){
				
				// If not, check if activation conditions have been satisfied
				int satisfiedProp = 0;
				
				// Checking each activation condition in achievement
				for(int i = 0; i < entry.Value.aProps.Count; i++ ) {
					
					// Looked up by name in the shared table, so the value set through setValue is
					// the one tested.
					AchievementProperty tempProp =
						aProps[entry.Value.aProps[i].aName];
					if (tempProp.isActive()){
						satisfiedProp++;
					}
				}
				
				// If all activation conditions are true
				if (satisfiedProp == entry.Value.aProps.Count) {
					// Marking it unlocked means later checks skip it, so each achievement is
					// returned only once.
					entry.Value.aUnlocked = true;
					aUnlockedList.Add(entry.Value);
				}
			}
		} // End of checking outer most loop
		return aUnlockedList;
	}
}

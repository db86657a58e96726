/*
 * Holds a named counter with a goal and a comparison mode; isActive compares the current value
 * against the goal using that mode.
 */
using UnityEngine;

public class AchievementProperty : MonoBehaviour {

	public string aName;
	public int aValue;
	public string aActivation;
	public int aActivationValue;
	public int aInitialValue;
	
		
	public AchievementProperty(string theName, int initValue, string activation, int activationValue) {
		aName = theName;
		aActivation = activation;
		aActivationValue = activationValue;
		aInitialValue = initValue;
		aValue = initValue;
	}
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Return whether activation conditions are satisfied
	public bool isActive() {
		// A mode string outside the three constants matches no case and gives false; e.g. value 5
		// with ">" and goal 3 is active.
		bool b = false;
		switch (aActivation) {
			
		case Achievements.ACTIVE_IF_GREATER_THAN:
			b = (aValue > aActivationValue);
			break;
		case Achievements.ACTIVE_IF_LESS_THAN:
			b = (aValue < aActivationValue);
			break;
		case Achievements.ACTIVE_IF_EQUAL_TO:
			b = (aValue == aActivationValue);
			break;
		}
		return b;
	}
}

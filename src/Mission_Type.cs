using UnityEngine;


/// <summary>
/// Determine the type of mission we'll be going through on the 
/// chapter/stage
/// </summary>

public enum Mission_Type {
	/// <summary>
	/// NONE is 0, the default for an unset field. Inserting members above existing ones renumbers
	/// later ones and changes what stored values mean.
	/// </summary>
	NONE,
	
	KILL,			// kill x enemies
	COUNTER,		// perform x counters
	HEALTH,			// damage from enemies x times since you are dumb
	AIRDAMAGE,		// cause x amount of damage in the air
	AIRTIME,		// rack up x seconds in the air
	AIREXECUTION,	// execute x damage in the air
	COMBO,			// achieve x combo
	TIME,			// complete the stage within x seconds
	FREEZE,			// freeze time x times
	WEAPON_SWORD,	// use the sword x times
	WEAPON_GUN,		// use the gun x times
	
	TUTORIAL,		// tutorial...
	
	SURVIVAL,		// survive n minutes of this torture

	
	LIMIT,			// you want it by time? you pay for it with limit!
	
	
}

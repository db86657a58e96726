using UnityEngine;

/// <summary>
/// The menu's difficulty index relies on these ceilings being 1, 2 and 3.
/// </summary>
public static class DifficultyLevel {
	public const float NORMAL	= 1.0f;	// Game Normal 
	public const float HARD	= 1.7f;		// Game just a bit harder than NORMAL
	public const float CRAZY	= 2.2f;  // Game close to the most difficult.

}

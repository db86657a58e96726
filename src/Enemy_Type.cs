using UnityEngine;


/// <summary>
/// Determine the type of enemies used on the chapter/stage
/// </summary>

public enum Enemy_Type {
	/// <summary>
	/// Numbering starts at 1, so a default of 0 matches no member.
	/// </summary>
	TYPE1	= 1,
	TYPE2	= 2,
	MIXED	= 3,
	BOSS	= 4,
}

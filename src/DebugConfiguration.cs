using UnityEngine;

/// <summary>
/// Debug configuration. Used to store developer-facing configuration data.
/// </summary>
public class DebugConfiguration : MonoBehaviour
{
	//
	// INSPECTOR INITIALIZED VARIABLES
	//

	/// <summary>
	/// If set to true, skips the title screen
	/// </summary>
	public bool skipTitleSequence;
	
	/// <summary>
	/// Gets the current instance.
	/// </summary>
	/// <value>The instance.</value>
	public static DebugConfiguration Instance
	{
		// Set by the last instance to wake and cleared when it is destroyed, so it may be null
		// outside a scene that has one.
		get;
		private set;
	}
		
	void Awake ()
	{
		Instance = this;
	}
	
	void OnDestroy ()
	{
		Instance = null;
	}
}

using UnityEngine;

/// <summary>
/// Simple FPS Counter
/// </summary>
public class FrameRateWatcher : MonoBehaviour
{
	float accum = 0; // FPS accumulated over the interval
	int frames = 0; // Frames drawn over the interval
	float timeleft; // Left time for current interval
	float updateInterval = 0.5f;
	
	/// <summary>
	/// Accumulates fps samples over 0.5 s windows and resets them at the end of each window. The
	/// average itself is never read or shown.
	/// </summary>
	void  Update ()
	{				
		timeleft -= Time.deltaTime;
		// timeScale/deltaTime is frames per second of game time. Dividing by frames would give the
		// average.
		accum += Time.timeScale/Time.deltaTime;
		++frames;
		if( timeleft <= 0.0 )
		{
			timeleft = updateInterval;
			accum = 0;
			frames = 0;
		}
	}
}

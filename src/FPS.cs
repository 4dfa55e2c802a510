/*
 * Averages per-frame rates into the static fps value, refreshed every updateInterval seconds when
 * ProcessInUpdate runs once per frame.
 */
using UnityEngine;

class FPS
{

	public static float fps = 60.0f;
	public static float updateInterval = 0.5f; 
	public static float accum = 0.0f;
	public static float frames = 0; 
	public static float timeleft = 0.5f; 
	
	
	public static void ProcessInUpdate ()
	{
		timeleft -= Time.deltaTime;
		// Adds this frame's rate, e.g. deltaTime 0.02 at timeScale 1 adds 50.
		accum += Time.timeScale/Time.deltaTime;
		++frames;
	
		// Interval ended - compute fps and start new interval
		if( timeleft <= 0.0 )
		{
			fps = (accum/frames);
			timeleft = updateInterval;
			accum = 0.0f;
			frames = 0;
		}
	}
}

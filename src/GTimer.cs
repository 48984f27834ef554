/*
 * Check reports whether more than duration seconds of real time have passed since the last Reset,
 * and with autoReset a true result starts a new interval. Before any Reset, the interval is
 * counted from startup.
 */
using UnityEngine;


public class GTimer : MonoBehaviour {
	private float time;
	private float duration;
	private bool autoReset;
		public GTimer(float duration,bool autoReset)
		{
			this.duration = duration;
			this.autoReset = autoReset;
		}
		public bool Check()
		{
			if(time+duration < Time.realtimeSinceStartup)
			{
				if(autoReset)
				{
					Reset();
				}
				return true;
			}
			
			return false;
		}
		public void Reset()
		{
			time = Time.realtimeSinceStartup;
		}
}

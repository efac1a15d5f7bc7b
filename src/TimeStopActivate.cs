/*
 * Toggles the global time stop when activated; while stops are disabled, it calls itself again
 * after one second until they are enabled.
 */
using UnityEngine;

public class TimeStopActivate : Activable {
	
	public static bool stopEnabled = true;
	
	public override void Activate() {
		if (stopEnabled) {
			if (TimeStopObject.isPaused) {
				TimeStopObject.Resume();
			} else {
				TimeStopObject.Stop();
			}
		} else {
			Invoke("Activate", 1);
		}
	}
}

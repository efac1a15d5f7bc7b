/*
 * On activation, plays the elevator01_down clip on this object's Animation.
 */
using UnityEngine;

public class Elevator01Animation : Activable {

	public override void Activate() {
		GetComponent<Animation>().Play("elevator01_down");
	}
}

/*
 * On activation, plays the elevator02_down clip on this object's Animation.
 */
using UnityEngine;

public class Elevator02Animation : Activable {

	public override void Activate() {
		GetComponent<Animation>().Play("elevator02_down");
	}
}

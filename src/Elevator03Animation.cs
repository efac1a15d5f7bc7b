/*
 * On activation, plays the elevator03_down clip on this object's Animation.
 */
using UnityEngine;

public class Elevator03Animation : Activable {

	public override void Activate() {
		GetComponent<Animation>().Play("elevator03_down");
	}
}

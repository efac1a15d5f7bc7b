/*
 * On activation, plays the l_elevador_down2 clip on this object's Animation.
 */
using UnityEngine;

public class Elevator2Animation : Activable {

	public override void Activate() {
		GetComponent<Animation>().Play("l_elevador_down2");
	}
}

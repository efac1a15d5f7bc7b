/*
 * On activation, plays the l_elevador_down clip on this object's Animation.
 */
using UnityEngine;

public class ElevatorAnimation : Activable {

	public override void Activate() {
		GetComponent<Animation>().Play("l_elevador_down");
	}
}

/*
 * Plays the gears clip on this object's Animation when activated.
 */
using UnityEngine;

public class PuzzleAnimation : Activable {

	public override void Activate() {
		GetComponent<Animation>().Play("gears");
	}
	
}

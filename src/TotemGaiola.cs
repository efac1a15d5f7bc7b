/*
 * On activation, plays the animation clip named totemCage on this object.
 */
using UnityEngine;

public class TotemGaiola : Activable {
	
	public override void Activate() {
		GetComponent<Animation>().Play ("totemCage");
	}
	
}

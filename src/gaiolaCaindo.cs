/*
 * On activation, plays the animation clip named gaiolaCaindo on this object.
 */
using UnityEngine;

public class gaiolaCaindo : Activable {

	public override void Activate() {
		GetComponent<Animation>().Play ("gaiolaCaindo");
	}
	
}

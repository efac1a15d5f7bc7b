/*
 * On activation, plays the animation clip named totem_metal2c on this object.
 */
using UnityEngine;

public class TotemAnimation2c : Activable {

	public override void Activate() {
		GetComponent<Animation>().Play("totem_metal2c");
	}
}

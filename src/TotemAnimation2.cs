/*
 * On activation, plays the animation clip named totem_metal2b on this object.
 */
using UnityEngine;

public class TotemAnimation2 : Activable {

	public override void Activate() {
		GetComponent<Animation>().Play("totem_metal2b");
	}
}

/*
 * On activation, plays the animation clip named totem_metal on this object.
 */
using UnityEngine;

public class TotemAnimation : Activable {
	
	public override void Activate() {
		GetComponent<Animation>().Play("totem_metal");
	}
}

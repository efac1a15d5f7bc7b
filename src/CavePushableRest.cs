/*
 * On activation, snaps the object onto the resting place's position and rotation, then releases
 * its Rigidbody to physics.
 */
using UnityEngine;

public class CavePushableRest : Activable {

	public GameObject restingPlace;
	public AudioClip fallSound;

	public override void Activate() {
		transform.position = restingPlace.transform.position;
		transform.rotation = restingPlace.transform.rotation;
		GetComponent<Rigidbody>().isKinematic = false;
	}
}

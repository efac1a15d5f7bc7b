/*
 * On activation, snaps the object to its resting place and makes its body kinematic so physics
 * stops moving it. It also mutes its own audio and plays a fall sound.
 */
using UnityEngine;

public class PushableSetInPlace : Activable {

	public GameObject restingPlace;
	public AudioClip fallSound;
	
	public override void Activate() {
		transform.position = restingPlace.transform.position;
		transform.rotation = restingPlace.transform.rotation;
		GetComponent<Rigidbody>().isKinematic = true;
		gameObject.GetComponent<AudioSource>().volume = 0;
		
		AudioSource.PlayClipAtPoint(fallSound, transform.position);
	}
}

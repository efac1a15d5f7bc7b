/*
 * Plays a fall sound when a pushable body hits something faster than 3 units per second, and
 * silences its push sound on every collision.
 */
using UnityEngine;

public class PushableBehaviour : MonoBehaviour {
	
	public AudioSource pushRock;
	public AudioClip fallSound;

	private void Awake () {
	}
	
	private void FixedUpdate () {
	}

	
	private void OnCollisionEnter(Collision collision) {
		if (collision.relativeVelocity.magnitude > 3)
			AudioSource.PlayClipAtPoint(fallSound, transform.position);
		
		pushRock.volume = 0;
	}
}

/*
 * Keeps a static list of every live instance so that Stop can freeze them all at once. Frozen
 * objects get trigger colliders, kinematic bodies, paused particles, the named animation at speed
 * 0 and muted audio. Resume undoes this and sets the animation speed back to 1. isPaused records
 * which of the two ran last, and Awake and OnDestroy keep the list in step with the objects in the
 * scene.
 */
using UnityEngine;
using System.Collections;

public class TimeStopObject : MonoBehaviour {

	private static System.Collections.ArrayList instances = new System.Collections.ArrayList();
	
	public string animationName;

	/// <summary>
	/// What Stop found, so Resume gives each object back its own setting.
	/// </summary>
	private bool wasTrigger, wasKinematic, wasPlaying, wasMuted;

	public static bool isPaused;

	public static void Stop() {
		foreach (TimeStopObject instance in instances) {
			if (instance.GetComponent<Collider>() != null) {
				instance.wasTrigger = instance.GetComponent<Collider>().isTrigger;
				instance.GetComponent<Collider>().isTrigger = true;
			}
			
			if (instance.GetComponent<Rigidbody>() != null) {
				instance.wasKinematic = instance.GetComponent<Rigidbody>().isKinematic;
				instance.GetComponent<Rigidbody>().isKinematic = true;
			}

			if (instance.GetComponent<ParticleSystem>() != null) {
				instance.wasPlaying = instance.GetComponent<ParticleSystem>().isPlaying;
				instance.GetComponent<ParticleSystem>().Pause();
			}
			
			// Only the clip named by animationName is frozen; any other clips on the object keep
			// their speed.
			if (instance.GetComponent<Animation>() != null && instance.GetComponent<Animation>()[instance.animationName] != null) {
				instance.GetComponent<Animation>()[instance.animationName].speed = 0;
			}
			
			if (instance.GetComponent<AudioSource>() != null) {
				instance.wasMuted = instance.GetComponent<AudioSource>().mute;
				instance.GetComponent<AudioSource>().mute = true;
			}
		}
		isPaused = true;
	}
	
	public static void Resume() {
		foreach (TimeStopObject instance in instances) {
			if (instance.GetComponent<Collider>() != null) {
				instance.GetComponent<Collider>().isTrigger = instance.wasTrigger;
			}
			
			if (instance.GetComponent<Rigidbody>() != null) {
				instance.GetComponent<Rigidbody>().isKinematic = instance.wasKinematic;
				// A slight downward force is applied as the body becomes dynamic again, so physics
				// picks it up from rest.
				instance.GetComponent<Rigidbody>().AddForce(0, -0.1f, 0);
			}

			// A particle system that was already stopped before Stop stays stopped; only systems
			// that were playing restart.
			if (instance.GetComponent<ParticleSystem>() != null && instance.wasPlaying) {
				instance.GetComponent<ParticleSystem>().Play();
			}
			
			if (instance.GetComponent<Animation>() != null && instance.GetComponent<Animation>()[instance.animationName] != null) {
				instance.GetComponent<Animation>()[instance.animationName].speed = 1;
			}
			
			if (instance.GetComponent<AudioSource>() != null) {
				instance.GetComponent<AudioSource>().mute = instance.wasMuted;
			}
		}
		isPaused = false;
	}
	
	private void Awake() {
		// Every new instance ends a time stop, resuming the objects it froze, so newly loaded
		// objects start unpaused.
		if (isPaused) {
			Resume();
		}
		if (instances == null) {
			instances = new System.Collections.ArrayList();
		}
		instances.Add(this);
	}
	
	private void OnDestroy() {
		// Removing the instance on destroy keeps Stop and Resume from reaching objects that no
		// longer exist.
		instances.Remove(this);
	}
}

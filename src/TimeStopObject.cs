using UnityEngine;
using System.Collections;

public class TimeStopObject : MonoBehaviour {

	/// <summary>
	/// Holds every awake instance; filled in Awake, emptied in OnDestroy, walked by Stop and
	/// Resume.
	/// </summary>
	private static System.Collections.ArrayList instances;
	
	public string animationName;

	public static bool isPaused;

	public static void Stop() {
		foreach (TimeStopObject instance in instances) {
			if (instance.GetComponent<Collider>() != null) {
				// As triggers, frozen objects no longer collide physically.
				instance.GetComponent<Collider>().isTrigger = true;
			}
			
			if (instance.GetComponent<Rigidbody>() != null) {
				instance.GetComponent<Rigidbody>().isKinematic = true;
			}

			if (instance.GetComponent<ParticleSystem>() != null) {
				instance.GetComponent<ParticleSystem>().Pause();
			}
			
			// Only the clip named animationName is frozen; if no clip has that name, this step is
			// skipped.
			if (instance.GetComponent<Animation>() != null && instance.GetComponent<Animation>()[instance.animationName] != null) {
				instance.GetComponent<Animation>()[instance.animationName].speed = 0;
			}
			
			if (instance.GetComponent<AudioSource>() != null) {
				instance.GetComponent<AudioSource>().mute = true;
			}
		}
		isPaused = true;
	}
	
	public static void Resume() {
		foreach (TimeStopObject instance in instances) {
			if (instance.GetComponent<Collider>() != null) {
				instance.GetComponent<Collider>().isTrigger = false;
			}
			
			if (instance.GetComponent<Rigidbody>() != null) {
				instance.GetComponent<Rigidbody>().isKinematic = false;
				// A tiny downward force wakes the body once it is no longer kinematic.
				instance.GetComponent<Rigidbody>().AddForce(0, -0.1f, 0);
			}

			if (instance.GetComponent<ParticleSystem>() != null) {
				instance.GetComponent<ParticleSystem>().Play();
			}
			
			if (instance.GetComponent<Animation>() != null && instance.GetComponent<Animation>()[instance.animationName] != null) {
				instance.GetComponent<Animation>()[instance.animationName].speed = 1;
			}
			
			if (instance.GetComponent<AudioSource>() != null) {
				instance.GetComponent<AudioSource>().mute = false;
			}
		}
		isPaused = false;
	}
	
	private void Awake() {
		// Every new instance clears the static pause flag, so newly loaded objects start unpaused.
		isPaused = false;
		if (instances == null) {
			instances = new System.Collections.ArrayList();
		}
		instances.Add(this);
	}
	
	private void OnDestroy() {
		instances.Remove(this);
	}
}

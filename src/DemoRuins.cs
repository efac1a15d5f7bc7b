/*
 * Runs a demo scene in which the character keeps walking at a smoothed speed while the camera
 * pans, and the spikes object tracks the character's position. A left or right mouse click stops
 * the walk and starts a coroutine. The coroutine plays a sound, emits particles, raises a randomly
 * scaled copy of the spikes, plays the hurt animation, and then restores the walk after a
 * cooldown. The running flag ignores further clicks and freezes the spike position until the
 * coroutine finishes.
 */
using UnityEngine;
using System.Collections;
using HutongGames.PlayMaker;

public class DemoRuins : DemoTemplate {

	private bool running;

	public Animator character;
	public CharacterController controller;

	public GameObject cameraControl;

	public GameObject spikes;
	public float spikesScaleMin = 0.8f;
	public float spikesScaleMax = 1.2f;
	public ParticleSystem particles;
	public int particlesBurstMin;
	public int particlesBurstMax;
	private Vector3 spikesRoot;

	public AudioClip[] spikesSound;

	public float hurtDuration;
	public float hurtCooldown;

	public float walkSpeed;
	private float actualWalkSpeed;
	private float currentWalkSpeed;

	// Use this for initialization
	void Awake () {
		actualWalkSpeed = walkSpeed;
		Invoke ("GoToNextScene", timeToNextScene);
	}

	void Update () {
		if (Input.GetKey (KeyCode.Escape)) { Application.Quit(); }
		// Closes 5% of the remaining gap each frame, so the speed eases toward its target instead
		// of snapping, at a rate tied to frame rate.
		currentWalkSpeed = Mathf.Lerp (currentWalkSpeed, actualWalkSpeed, 0.05f);
		character.SetFloat ("WalkSpeed", currentWalkSpeed);
		controller.Move (new Vector3(0, -1, -currentWalkSpeed) * Time.deltaTime);
		cameraControl.transform.Translate (new Vector3 (currentWalkSpeed * Time.deltaTime, 0, 0));

		// Runs only while idle, so the position captured at click time stays fixed for the whole
		// attack.
		if(!running) { 
			spikes.transform.position = new Vector3(character.transform.position.x, spikes.transform.position.y, character.transform.position.z);
			spikesRoot = spikes.transform.position;
		}

		if (Input.GetMouseButton (0) || Input.GetMouseButton (1)) {
			if(!running) {
				actualWalkSpeed = 0;
				running = true;
				StartCoroutine (AnimationCoroutine ());
			}
		}
	}

	IEnumerator AnimationCoroutine () {
		float progress = 0;

		if (spikesSound.Length > 0) {
			AudioSource.PlayClipAtPoint (spikesSound [Random.Range (0, spikesSound.Length)], spikesRoot);
		}

		// all the randomizers
		if (particles) {
			// The integer overload excludes the upper bound, so a burst of exactly
			// particlesBurstMax is never emitted.
			particles.Emit (Random.Range (particlesBurstMin, particlesBurstMax));
		}
		GameObject newSpikes = (GameObject)Instantiate (spikes);
		newSpikes.transform.localScale *= Random.Range (spikesScaleMin, spikesScaleMax);
		// Integer range 0..1 is a coin flip; negating the whole scale mirrors the copy.
		if (Random.Range (0, 2) == 1) {
			newSpikes.transform.localScale *= -1;
		}

		while (progress < 1) {
			// The Min clamps the final step so progress ends at exactly 1; at 10 per second the
			// rise takes about 0.1s and lifts the spikes 2 units.
			progress += Mathf.Min (Time.deltaTime * 10, 1 - progress);
			newSpikes.transform.position = new Vector3(spikesRoot.x, spikesRoot.y + (progress * 2.0f), spikesRoot.z);
			yield return null;
		}

		character.SetBool ("Hurt", true);
		yield return new WaitForSeconds (hurtDuration);
		character.SetBool ("Hurt", false);
		actualWalkSpeed = walkSpeed;

		yield return new WaitForSeconds (hurtCooldown);
		// Cleared only after the hurt time and cooldown, so clicks in between are ignored.
		running = false;
	}

}

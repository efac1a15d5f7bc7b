/*
 * Sets an audio layer's volume as the product of two 0–1 fades, each mapped linearly between its
 * own min and max volume. The enable fade is toggled by Activate and eased by coroutines. The
 * event fade drops once eventFadeInterval seconds pass without ResetEventTimer and rises again
 * after a reset.
 */
using UnityEngine;
using System.Collections;

public class MusicBehaviour : Activable {

	[SerializeField]
	public bool activated;
	[SerializeField]
	public float enableFadeTime = 1f;
	[SerializeField]
	public float enableVolumeMax = 1f;
	[SerializeField]
	public float enableVolumeMin = 0f;
	[SerializeField]
	public float eventFadeInterval = 200f;
	[SerializeField]
	public float eventFadeOutTime = 100f;
	[SerializeField]
	public float eventFadeInTime = 1f;
	[SerializeField]
	public float eventVolumeMax = 1f;
	[SerializeField]
	public float eventVolumeMin = 0f;
	[SerializeField]
	public bool ignoreStartMusicState = false;

	private float eventTimer = 0;
	private float enableFadeValue = 1f;
	private float eventFadeValue = 1f;

	private AudioSource layer;

	private void Awake() {
		layer = GetComponent<AudioSource>();
		// Unless the scene's start state is ignored, a layer not marked activated starts silent;
		// when it is ignored, the AudioSource's authored volume becomes the starting enable fade.
		if (!ignoreStartMusicState) {
			if (!activated) {
				enableFadeValue = 0f;
			}
		}
		else {
			enableFadeValue = layer.volume;
		}
		
		// Example: an enable range of 0–1 at fade 0.5 and an event range of 0.2–1 at fade 1 give
		// 0.5 * 1 = 0.5.
		layer.volume = (enableVolumeMin + (enableVolumeMax - enableVolumeMin) * enableFadeValue) * (eventVolumeMin + (eventVolumeMax - eventVolumeMin) * eventFadeValue);
	}

	private void Start() {
		layer.Play();
	}

	private void Update() {
		eventTimer += Time.deltaTime;
		if (eventTimer > eventFadeInterval) {
			// Mathf.Min clamps each step so the value stops at exactly 0; with eventFadeOutTime
			// 100 a full fade-out takes 100 seconds.
			eventFadeValue -= Mathf.Min(Time.deltaTime / eventFadeOutTime, eventFadeValue);
		}
		else {
			eventFadeValue += Mathf.Min(Time.deltaTime / eventFadeInTime, 1 - eventFadeValue);
		}
		
		layer.volume = (enableVolumeMin + (enableVolumeMax - enableVolumeMin) * enableFadeValue) * (eventVolumeMin + (eventVolumeMax - eventVolumeMin) * eventFadeValue);
	}

	public override void Activate() {
		if (activated) {
			StartCoroutine(FadeOut());
		}
		else {
			StartCoroutine(FadeIn());
		}
		// The flag flips only after the new coroutine has run its first step. A fade still running
		// the other way reads the new flag after its next frame and stops, so the new fade carries
		// on from the current value.
		activated = !activated;
	}

	private IEnumerator FadeIn() {
		while (enableFadeValue < 1) {
			enableFadeValue += Mathf.Min(Time.deltaTime / enableFadeTime, 1 - enableFadeValue);
			
			yield return null;
			
			if (!activated) {
				break;
			}
		}
	}

	private IEnumerator FadeOut() {
		while (enableFadeValue > 0) {
			enableFadeValue -= Mathf.Min(Time.deltaTime / enableFadeTime, enableFadeValue);
			
			yield return null;
			
			if (activated) {
				break;
			}
		}
	}

	public void ResetEventTimer() {
		eventTimer = 0;
	}
}

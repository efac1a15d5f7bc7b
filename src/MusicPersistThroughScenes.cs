/*
 * Keeps a music source alive across scene loads and fades its volume to a target over a given
 * duration.
 */
using UnityEngine;
using System.Collections;

public class MusicPersistThroughScenes : MonoBehaviour {

	private int semaphore;

	private AudioSource music;

	private void Awake() {
		DontDestroyOnLoad(this);
		music = GetComponent<AudioSource>();
	}

	public void FadeTo(float targetVolume, float fadeDuration) {
		StartCoroutine(FadeToCoroutine(targetVolume, fadeDuration));
	}

	private IEnumerator FadeToCoroutine(float targetVolume, float fadeDuration) {
		float progress = 0;
		float currentVolume = music.volume;
		// Each fade takes a new number from the counter. An older fade sees that the counter has
		// moved on and stops, so the latest call wins and starts from whatever volume is current.
		semaphore++;
		int currentSemaphore = semaphore;

		while (progress < 1) {
			if (currentSemaphore != semaphore)
				break;

			progress += Mathf.Min(Time.deltaTime / fadeDuration, 1 - progress);
			music.volume = Mathf.Lerp(currentVolume, targetVolume, progress);
			yield return null;
		}
	}
}

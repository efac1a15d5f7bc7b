/*
 * Holds three volume levels from 0 to 10 and applies them. Master goes to AudioListener.volume,
 * and the SFX and music levels go to every AudioSource in their lists. FadeOut and FadeIn scale
 * the listener volume over time, and GameMaster.LevelLoad calls them around a scene change.
 */
using UnityEngine;
using System.Collections;

public class GameVolume : MonoBehaviour {
	/// <summary>
	/// Created in Start; the setters cast each entry to AudioSource.
	/// </summary>
	public ArrayList SFXSources;
	public ArrayList MusicSources;
	AudioListener listener;
	public int gameMasterVolume = 10;
	public int gameSFXVolume = 10;
	public int gameMusicVolume = 10;
	
	void Start() {
		SFXSources = new ArrayList();
		MusicSources = new ArrayList();
	}

	public void SetMasterVolume(int newVolume) {
		if (newVolume < gameMasterVolume) {
			// Either way the result is clamped to 0–10, as long as the current level is already in
			// range: 13 becomes 10, -2 becomes 0, and 7 gives AudioListener.volume 0.7.
			gameMasterVolume = Mathf.Max(0, newVolume);
		} else {
			gameMasterVolume = Mathf.Min(10, newVolume);
		}
	 	AudioListener.volume = gameMasterVolume / 10f;
	}

	public void SetSFXVolume(int newVolume) {
		if (newVolume < gameSFXVolume) {
			gameSFXVolume = Mathf.Max(0, newVolume);
		} else {
			gameSFXVolume = Mathf.Min(10, newVolume);
		}

		foreach (AudioSource source in SFXSources) {
			source.volume = gameSFXVolume / 10f;
		}
	}

	public void SetMusicVolume(int newVolume) {
		if (newVolume < gameMusicVolume) {
			gameMusicVolume = Mathf.Max(0, newVolume);
		} else {
			gameMusicVolume = Mathf.Min(10, newVolume);
		}

		foreach (AudioSource source in MusicSources) {
			source.volume = gameMusicVolume / 10f;
		}
	}

	public void FadeOut(float duration) {
		StartCoroutine(FadeOutCoroutine(duration));
	}

	/// <summary>
	/// Over duration seconds the volume falls from the master level to 0: with master 10 and
	/// duration 2, it is 0.5 after 1 s. A duration of 0 gives an infinite step, which the Min caps,
	/// so it finishes in one frame.
	/// </summary>
	IEnumerator FadeOutCoroutine(float duration) {
		float progress = 1f;
		while (progress > 0f) {
			progress -= Mathf.Min(Time.deltaTime / duration, progress);
			AudioListener.volume = gameMasterVolume / 10f * progress;
			yield return null;
		}
	}

	public void FadeIn(float duration) {
		StartCoroutine(FadeInCoroutine(duration));
	}

	IEnumerator FadeInCoroutine(float duration) {
		float progress = 0f;
		while (progress < 1f) {
			progress += Mathf.Min(Time.deltaTime / duration, 1f - progress);
			AudioListener.volume = gameMasterVolume / 10f * progress;
			yield return null;
		}
	}
}

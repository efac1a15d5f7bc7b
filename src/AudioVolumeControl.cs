/*
 * Fades the attached AudioSource volume to a target over time; starting a new fade stops any older
 * one still running.
 */
using System.Collections;
using UnityEngine;

public class AudioVolumeControl : MonoBehaviour {
  private AudioSource audioSource;
  private int semaphore;

  void Awake () {
    audioSource = GetComponent<AudioSource>();
  }

  public void FadeTo (float targetVolume, float fadeDuration) {
    StartCoroutine(FadeToCoroutine(targetVolume, fadeDuration));
  }

  private IEnumerator FadeToCoroutine (float targetVolume, float fadeDuration) {
    float progress = 0;
    float currentVolume = audioSource.volume;
    // Each fade takes a new token, so an older fade sees the counter change and exits.
    semaphore++;
    int currentSemaphore = semaphore;

    while(progress < 1f) {
      if(currentSemaphore != semaphore) {
        break;
      }
      // The step is capped so progress lands exactly on 1: at 0.9 with a 0.25 step, only 0.1 is
      // added.
      progress += Mathf.Min(Time.deltaTime/fadeDuration, 1 - progress);
      audioSource.volume = Mathf.Lerp(currentVolume, targetVolume, progress);

      yield return null;
    }
  }
}

/*
 * Shows, then later hides, a bird. The first activation fades the sprite in over about a second,
 * waits two seconds, and plays the bird song with the opening animation. Because isActivated is
 * never cleared, any later activation fades the sprite out and deactivates the object.
 */
using UnityEngine;
using System.Collections;

public class InstrumentBirdActivation : Activable {

	private bool isActivated;
	
	public AudioClip birdSong;

	public override void Activate() {
		if (!isActivated) {
			StartCoroutine(BirdActivation());
		} else {
			StartCoroutine(BirdDeactivation());
		}
	}
	
	private IEnumerator BirdActivation() {
		// Set at once, so a use while the bird still shows or sings fades it out.
		isActivated = true;
		tk2dSprite sprite = GetComponent<tk2dSprite>();
		
		float fade = 0.0f;
		while (fade < 1.0f) {
			fade += Time.deltaTime;
			sprite.color = new Color(1.0f, 1.0f, 1.0f, fade);
			yield return null;
		}

		yield return new WaitForSeconds(2.0f);
		
		AudioSource.PlayClipAtPoint(birdSong, transform.position);
		
		tk2dSpriteAnimator animator = GetComponent<tk2dSpriteAnimator>();
		animator.Play("bird_Open");
		
		// Waits the clip's full length, so the idle animation starts as the song ends.
		yield return new WaitForSeconds(birdSong.length);
		
		animator.Play("bird_Idle");
	}
	
	private IEnumerator BirdDeactivation() {
		tk2dSprite sprite = GetComponent<tk2dSprite>();
		
		float fade = 1.0f;
		while (fade > 0.0f) {
			fade -= Time.deltaTime;
			sprite.color = new Color(1.0f, 1.0f, 1.0f, fade);
			yield return null;
		}

		gameObject.SetActive(false);
	}

}

/*
 * When activated, plays a sound at the door and the chains' closing animation and hides the
 * eyeballs. After one second it stops emission on every child particle system. It then fades the
 * material, chains and shadow to transparent over two seconds, and finally disables the chains and
 * the door itself.
 */
using UnityEngine;
using System.Collections;

public class DoorActivation : Activable {

	public AudioClip activationClip;
	public GameObject chains;
	public GameObject shadow;
	public GameObject[] eyeBalls;
	public Material material;

	public override void Activate() {
		StartCoroutine(ActivateDoor());
	}

	private IEnumerator ActivateDoor() {
		tk2dSpriteAnimator animator = chains.GetComponent<tk2dSpriteAnimator>();
		
		AudioSource.PlayClipAtPoint(activationClip, transform.position);
		animator.Play("doorEyeClose");
		foreach (GameObject eyeball in eyeBalls)
			eyeball.SetActive(false);
		
		yield return new WaitForSeconds(1);
		
		foreach (ParticleSystem particles in GetComponentsInChildren<ParticleSystem>())
			particles.emissionRate = 0;
		
		tk2dSprite chainsSprite = chains.GetComponent<tk2dSprite>();
		tk2dSprite shadowSprite = shadow.GetComponent<tk2dSprite>();
		// fade counts down from 2 seconds and alpha is fade / 2, so with 1.5 seconds left every
		// faded part sits at alpha 0.75.
		float fade = 2;
		while (fade > 0) {
			fade -= Time.deltaTime;
			material.color = new Color(1, 1, 1, fade / 2);
			chainsSprite.color = new Color(1, 1, 1, fade / 2);
			shadowSprite.color = new Color(1, 1, 1, fade / 2);
			yield return null;
		}
		
		chains.SetActive(false);
		// Puts the material back to opaque before the door is disabled, so it is not left at the
		// last faded alpha.
		material.color = new Color(1, 1, 1, 1);
		gameObject.SetActive(false);
	}
}

/*
 * Plays the bird song at this position together with the open sprite animation, then switches to
 * idle once the clip's length has passed.
 */
using UnityEngine;
using System.Collections;

public class TotemBirdActivation : Activable
{
	public AudioClip birdSong;
	
	public override void Activate()
	{
		StartCoroutine(this.BirdActivation());
	}
	
	private IEnumerator BirdActivation()
	{
		AudioSource.PlayClipAtPoint(birdSong, transform.position);
		
		tk2dSpriteAnimator animator = this.GetComponent<tk2dSpriteAnimator>();
		
		animator.Play("bird_Open");
		
		// The wait is tied to the clip length, so the idle animation resumes as the song ends.
		yield return new WaitForSeconds(birdSong.length);
		
		animator.Play("bird_Idle");
	}
}

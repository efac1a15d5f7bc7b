/*
 * Plays a cave demo scene. Clicking either mouse button runs one push animation with a sound at
 * mid-push, while the camera shakes at random intervals with particles and sound. The scene
 * changes after timeToNextScene, and Escape quits.
 */
using UnityEngine;
using System.Collections;

public class DemoCaves : DemoTemplate
{
	/// <summary>
	/// True while a push cycle, including its cooldown, is running; this blocks new clicks.
	/// </summary>
	private			bool running;
	
	[SerializeField]
	public	Animator		character;
	   
	[SerializeField]
	public	CameraControl   cameraControl;
	
	[SerializeField]
	public	ParticleSystem  particles;
	
	[SerializeField]
	public	float			pushDuration;
	[SerializeField]
	public	float			pushCooldown;
	[SerializeField]
	public	AudioClip[]	    pushSound;
	
	[SerializeField]
	public	float			shakeIntensityMin;
	[SerializeField]
	public	float			shakeIntensityMax;
	
	[SerializeField]
	public	float			shakeDurationMin;
	[SerializeField]
	public	float			shakeDurationMax;
	
	[SerializeField]
	public	int				shakeParticleBurstMin;
	[SerializeField]
	public	int				shakeParticleBurstMax;
	
	[SerializeField]
	public	float		    shakeCooldownMin;
	[SerializeField]
	public	float			shakeCooldownMax;
	[SerializeField]
	public	AudioClip[]		shakeSound;


	void	Awake()
	{
		// Each random value is min + (max - min) * Random.value; with cooldowns of 3 and 7, the
		// first shake comes between 3 and 7 seconds.
		Invoke("ShakeCave",shakeCooldownMin+(shakeCooldownMax-shakeCooldownMin)*UnityEngine.Random.value);
		Invoke("GoToNextScene",timeToNextScene);
	}
		
	void 	Update()
	{
		if(Input.GetKey(KeyCode.Escape)) Application.Quit();

		if(Input.GetMouseButton(0) || Input.GetMouseButton(1))
		if(!running)
		{
			running = true;
			StartCoroutine(AnimationCoroutine());
		}
	}
	
	IEnumerator	AnimationCoroutine()
	{
		character.SetBool("Pushing",true);

		// With pushDuration 2 and pushCooldown 1, the sound plays at 1 s, pushing ends at 2 s and
		// a new push can start at 3 s.
		yield return new WaitForSeconds(pushDuration/2f);
		
		if(pushSound.Length>0) AudioSource.PlayClipAtPoint(pushSound[Random.Range(0,pushSound.Length)],character.transform.position);
		yield return new WaitForSeconds(pushDuration/2f);
		
		character.SetBool("Pushing",false);

		yield return new WaitForSeconds(pushCooldown);
		
		running = false;
	}
	
	
	void	ShakeCave()
	{
		cameraControl.ShakeCamera(shakeIntensityMin+(shakeIntensityMax-shakeIntensityMin)*UnityEngine.Random.value,
								  shakeDurationMin+(shakeDurationMax-shakeDurationMin)*UnityEngine.Random.value
								 );
								 
		if(particles != null)
		{
			// The integer Random.Range excludes its maximum, so burst bounds of 5 and 10 emit 5 to
			// 9 particles.
			particles.Emit(Random.Range(shakeParticleBurstMin,shakeParticleBurstMax));
		}
		
		if(shakeSound.Length > 0)
		{
			AudioSource.PlayClipAtPoint(shakeSound[Random.Range(0,shakeSound.Length)],particles != null ? particles.transform.position : transform.position);
		}
		
		// Rescheduling itself on every call keeps the shakes repeating.
		Invoke("ShakeCave",shakeCooldownMin+(shakeCooldownMax-shakeCooldownMin)*UnityEngine.Random.value);
	}
}

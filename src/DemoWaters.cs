/*
 * Drives a water demo in which the camera keeps looking at a pivot that wanders around its
 * starting point. Holding a mouse button raises emission, raises the speed that drives pivot
 * motion and continuous audio, and raises the intensity that sets how far the pivot may wander;
 * releasing lowers them. One-shot sounds play at random intervals, and the scene changes after
 * timeToNextScene.
 */
using UnityEngine;

public class DemoWaters : DemoTemplate
{
    public  ParticleSystem	particles;
    public	GameObject		cameraControl;
	public	GameObject		pivot;
	       
	public	AudioSource[]	continuousSound;
	public	AudioClip[]		oneShotSound;
	
	public	Animator		character;

	public	float			minEmission;
	public	float			maxEmission;
	
	public	float			minVolume;
	public	float			maxVolume;
	
	public	float			minOneShotCooldown;
	public	float			maxOneShotCooldown;
	
	/// <summary>
	/// Starting position of the pivot; every wander target is chosen around it.
	/// </summary>
	private	Vector3			pivotRoot;
	public	float	 	 	minIntensity;
	public	float	 	 	maxIntensity;
	
	public	float			accelerationItensity;
	public	float			slowdownItensity;
	private	float			actualIntensity;
	
	public	float			minSpeed;
	public	float			maxSpeed;
	
	public	float			accelerationSpeed;
	public	float			slowdownSpeed;
	private	float			actualSpeed;
	
	private	float			nextPivotTime;
	private	Vector3			nextPivot;
	private	Vector3			pivotVelocity;
	
	void	Awake()
	{
		particles.emissionRate	= minEmission;
		actualIntensity 		= minIntensity;
		actualSpeed		  		= minSpeed;
		pivotRoot	  	  		= pivot.transform.position;
		// Zero makes the first Update pick a wander target straight away.
		nextPivotTime	  		= 0.0f;
	
		character.Play("Drowning", 0);
		
		// The one-shot loop starts only when there are clips, so PlayOneShotSound never indexes an
		// empty array.
		if(oneShotSound.Length>0) Invoke("PlayOneShotSound",minOneShotCooldown+(maxOneShotCooldown-minOneShotCooldown)*UnityEngine.Random.value);

		Invoke("GoToNextScene",timeToNextScene);
	}
	
	void Update()
	{
		if(Input.GetKey(KeyCode.Escape)) Application.Quit();
		
		if(Input.GetMouseButton(0) || Input.GetMouseButton(1))
		{
			particles.emissionRate	= maxEmission;
			if(actualSpeed < maxSpeed) actualSpeed+=accelerationSpeed*Time.deltaTime;
			else					   actualSpeed = maxSpeed;
			
			if(actualIntensity < maxIntensity) actualIntensity+=accelerationItensity*Time.deltaTime;
			else							   actualIntensity = maxIntensity;
		}
		else
		{
			particles.emissionRate	= minEmission;
			if(actualSpeed > minSpeed)	 actualSpeed-=slowdownSpeed*Time.deltaTime;
			else							 actualSpeed = minSpeed;
			
			if(actualIntensity > minIntensity)	actualIntensity-=slowdownItensity*Time.deltaTime;
			else							 	actualIntensity = minIntensity;
		}
		
		// Volume follows speed, not intensity.
		foreach(AudioSource theAudio in continuousSound)
			theAudio.volume = minVolume+(maxVolume-minVolume)*((actualSpeed-minSpeed)/(maxSpeed-minSpeed));
		
		nextPivotTime-=Time.deltaTime;
		if(nextPivotTime <= 0)
		{
			// Adding one second rather than resetting keeps new targets coming on a one-second
			// rhythm; each target lies within actualIntensity of pivotRoot.
			nextPivotTime++;
			nextPivot = pivotRoot+Random.insideUnitSphere*actualIntensity;
		}
		
		// On x and y, the velocity accelerates toward the target by actualSpeed per second and is
		// capped at plus or minus actualSpeed, so the pivot can overshoot and swing back. The z
		// velocity is never set and stays zero.
		if(nextPivot.x > pivot.transform.position.x)
		{
			pivotVelocity.x+= actualSpeed*Time.deltaTime;
			if(pivotVelocity.x > actualSpeed) pivotVelocity.x= actualSpeed;
		}
		else
		if(nextPivot.x < pivot.transform.position.x)
		{
			pivotVelocity.x-= actualSpeed*Time.deltaTime;
			if(pivotVelocity.x < -actualSpeed) pivotVelocity.x= -actualSpeed;
		}
		
		if(nextPivot.y > pivot.transform.position.y)
		{
			pivotVelocity.y+= actualSpeed*Time.deltaTime;
			if(pivotVelocity.y > actualSpeed) pivotVelocity.y= actualSpeed;
		}
		else
		if(nextPivot.y < pivot.transform.position.y)
		{
			pivotVelocity.y-= actualSpeed*Time.deltaTime;
			if(pivotVelocity.y < -actualSpeed) pivotVelocity.y= -actualSpeed;
		}
		
		pivot.transform.Translate(pivotVelocity*Time.deltaTime);
		cameraControl.transform.LookAt(pivot.transform.position);
	}
	
	void	PlayOneShotSound()
	{
		AudioSource.PlayClipAtPoint(oneShotSound[Random.Range(0,oneShotSound.Length)],cameraControl.transform.position);
		// Rescheduling itself keeps one-shots playing at random intervals between the two
		// cooldowns.
		Invoke("PlayOneShotSound",minOneShotCooldown+(maxOneShotCooldown-minOneShotCooldown)*UnityEngine.Random.value);
	}
}

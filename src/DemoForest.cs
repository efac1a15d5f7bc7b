/*
 * Drives a forest demo. Holding a mouse button raises particle emission and builds a density value
 * from 0 to 1 over lifeTime seconds, and releasing drains it. Audio volume and light intensity
 * follow that density linearly.
 */
using UnityEngine;

public class DemoForest : DemoTemplate
{
    public ParticleSystem   particles;
    public Light[]   		lights;
    public AudioSource[]	particleAudio;
    
    public Animator			character;
    
    public	float		   	minEmission;
    public	float		   	maxEmission;
    
    public	float	 	 	minVolume;
    public	float	 	 	maxVolume;
    
	public	float		   	lifeTime;
	private	float		   	particleDensity;
    
    public	float	 	 	minIntensity;
    public	float	 	 	maxIntensity;
	
	void	Awake()
	{
		particleDensity = 0;
		particles.emissionRate	= minEmission;
		
		foreach(AudioSource theAudio in particleAudio) theAudio.volume = minVolume;
		
		character.Play("LyingDown", 0);

		Invoke("GoToNextScene",timeToNextScene);
	}
	
	void	Update()
	{
		if(Input.GetKey(KeyCode.Escape)) Application.Quit();

		if(Input.GetMouseButton(0) || Input.GetMouseButton(1))
		{
			particles.emissionRate	=  maxEmission;
			// Min keeps density between 0 and 1; with lifeTime 4, it fills after four seconds of
			// holding.
			particleDensity+= Mathf.Min(Time.deltaTime/lifeTime,1.0f-particleDensity);
		    
		    foreach(AudioSource theAudio in particleAudio) theAudio.volume = minVolume + (maxVolume-minVolume)*particleDensity;
		}
		else
		{
			// Emission switches at once, while volume and lights follow the gradual density.
			particles.emissionRate	=  minEmission;
			particleDensity-= Mathf.Min(Time.deltaTime/lifeTime,particleDensity);
	    		    
		    foreach(AudioSource theAudio in particleAudio) theAudio.volume = minVolume + (maxVolume-minVolume)*particleDensity;
		}

		foreach(Light theLight in lights) theLight.intensity = minIntensity+(maxIntensity-minIntensity)*particleDensity;
	}
}

/*
 * Drives a desert demo. Holding either mouse button accelerates the camera forward up to maxSpeed,
 * releasing lets drag slow it to minSpeed, and ambient volume follows speed linearly.
 */
using UnityEngine;

public class DemoDesert : DemoTemplate
{
	public	GameObject 		cameraControl;
	       
	private	float			actualSpeed;
	       
	public	AudioSource[]	ambientAudio;
	       
	public	float			minSpeed;
	public	float			maxSpeed;
	       
	public	float			minVolume;
	public	float			maxVolume;
	       
	public	float			acceleration;
	public	float			drag;
	
	void	Awake()
	{
		actualSpeed		= minSpeed;
		
		foreach(AudioSource audio in ambientAudio) audio.volume = minVolume;

		Invoke("GoToNextScene",timeToNextScene);
	}

	void 	Update()
	{
		if(Input.GetKey(KeyCode.Escape)) Application.Quit();
		
		if(Input.GetMouseButton(0) || Input.GetMouseButton(1))
		{
			// The clamp applies only on the next frame, so speed can pass maxSpeed by one frame's
			// step.
			if(actualSpeed < maxSpeed) actualSpeed+=acceleration*Time.deltaTime;
			else					   actualSpeed = maxSpeed;
			
			foreach(AudioSource theAudio in ambientAudio)
				theAudio.volume = minVolume+(maxVolume-minVolume)*((actualSpeed-minSpeed)/(maxSpeed-minSpeed));
		}
		else
		{
			if(actualSpeed > minSpeed)	 actualSpeed-=drag*Time.deltaTime;
			else					    actualSpeed = minSpeed;
			
			foreach(AudioSource theAudio in ambientAudio)
				theAudio.volume = minVolume+(maxVolume-minVolume)*((actualSpeed-minSpeed)/(maxSpeed-minSpeed));
		}


		// By default, Translate treats the vector in cameraControl's local axes.
		cameraControl.transform.Translate(transform.forward*actualSpeed*Time.deltaTime);
	}
}

/*
 * Base for the demo scenes: after timeToNextScene it loads nextScene and fades each listed audio
 * source to silence.
 */
using UnityEngine;
using System.Collections;

public class DemoTemplate : MonoBehaviour
{
    public  float		timeToNextScene;
	public	string		nextScene;
	public	AudioSource[]	audios;
	
	void	Awake()
	{
		Invoke("GoToNextScene",timeToNextScene);
	}
	
	void	GoToNextScene()
	{
		GameMaster.LoadLevel(nextScene,Color.black,1f,1f,false);
		StartCoroutine(FadeOutAudios());
	}
	
	
	IEnumerator	FadeOutAudios()
	{
		// Volume is set to progress directly, so each source drops from 1 to 0 over about one
		// second, whatever its earlier level.
		float	progress = 1.0f;
		
		while(progress > 0.0f)
			{
				progress -= Mathf.Min(Time.deltaTime,progress);
				
				foreach(AudioSource currentAudio in audios)
					currentAudio.volume = progress;

				yield return null;
			}
	}
}

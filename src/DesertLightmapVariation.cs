/*
 * Pulses each instance's material grey level between its own minIntensity and maxIntensity, using
 * a sine progress value that is static and shared by all instances. Only the first instance to
 * wake starts the Flicker coroutine, so its frequency and randomize values drive every instance.
 */
using UnityEngine;
using System.Collections;

public class DesertLightmapVariation : MonoBehaviour {
	public float minIntensity;
	public float maxIntensity;
	
	public float frequency;
	public float randomize;

	private static float randomizeValue = 0f;
	
	private static float progress;
	private static float progressTime;

    private static bool activated = false;
	
	void Awake()
	{
		progress = 0f;
		progressTime = 0f;
		if( !activated )
		{
			activated = true;
			StartCoroutine( Flicker() );
		}
	}
	
	void Update()
	{
		float c = Mathf.Lerp( minIntensity, maxIntensity, progress );
		
		GetComponent<Renderer>().material.color = new Color( c, c, c, 1f );
	}

	public IEnumerator Flicker()
	{

		while( true )
		{
			progressTime += Time.deltaTime * ( 1 + ( Random.value * randomize ) );
			// Maps the sine from -1..1 to 0..1, so progress 0 gives minIntensity and 1 gives
			// maxIntensity.
			progress = ( Mathf.Sin( frequency * progressTime ) + 1 ) / 2;
			yield return null;
		}
	}

	void OnDestroy()
	{
		StopAllCoroutines();
		activated = false;
	}
}

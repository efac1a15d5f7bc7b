/*
 * When the player touches this trigger, fades to black over half a second and moves the player to
 * a randomly chosen target after 1.5 seconds. It fades back in a second later, so targetLocations
 * must not be empty.
 */
using UnityEngine;
using System.Collections;

public class DesertSandDeath : MonoBehaviour {
	public GameObject[] targetLocations;
	
	private void OnTriggerEnter( Collider collider )
	{
		if( collider == GameMaster.player.GetComponent<Collider>() )
		{
				StartCoroutine( Die() );
		}
	}
	
	private IEnumerator Die()
	{
		GameMaster.screenFade.FadeOut( 0.5f, Color.black );
		yield return new WaitForSeconds( 1.5f );
		GameMaster.player.transform.position = targetLocations[ Random.Range( 0, targetLocations.Length ) ].transform.position;
		yield return new WaitForSeconds( 1f );
		GameMaster.screenFade.FadeIn( 0.5f, Color.black );
	}
}

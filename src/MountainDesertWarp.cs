/*
 * Warps the player to warpDestination behind a coloured screen fade when they enter this trigger
 * while standing. Input is locked during the fade out, and the player is moved at 0.5s. Control,
 * camera reset and fade in return at 1s, and the trigger rearms at 1.5s.
 */
using UnityEngine;
using System.Collections;

public class MountainDesertWarp : MonoBehaviour {
	public GameObject warpDestination;
	public Color color;
	
	/// <summary>
	/// Static, so only one warp runs at a time across every instance of this class.
	/// </summary>
	private static bool beingActivated = false;
	
	private void OnTriggerEnter( Collider collider )
	{
		if( collider == GameMaster.player.GetComponent<Collider>() && !beingActivated && GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.STANDING )
		{
			StartCoroutine( FadeWarp() );
		}
	}
	
	private IEnumerator FadeWarp()
	{
		beingActivated = true;
		GameMaster.screenFade.FadeOut( 0.5f, color );
		GameMaster.playerMovement.SetState( PlayerMovement.PlayerState.CONTROL_LOCKED_CONTINUE );
		yield return new WaitForSeconds( 0.5f );
		GameMaster.player.transform.position = warpDestination.transform.position;
		yield return new WaitForSeconds( 0.5f );
		GameMaster.playerMovement.SetState( PlayerMovement.PlayerState.STANDING );
		GameMaster.mainCamera.GetComponent<CameraControl>().CameraReset();
		GameMaster.screenFade.FadeIn( 0.5f, color );
		yield return new WaitForSeconds( 0.5f );
		beingActivated = false;
	}
}

/*
 * Warps the player to warpDestination behind a coloured fade when they enter this trigger while
 * standing. It forces a move input chosen by which side of the trigger the player is on along x.
 * The player is moved and the camera reset at 0.5s, and the fade in starts at 1s. The standing
 * state and the static rearm flag return at 1.5s.
 */
using UnityEngine;
using System.Collections;

public class TouchWarpTrigger : MonoBehaviour {
	public GameObject warpDestination;
	public Color color;
	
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

		if( GameMaster.player.transform.position.x > transform.position.x )
			GameMaster.playerMovement.ForceInput( true, false, false, false );
		else
			GameMaster.playerMovement.ForceInput( false, true, false, false );


		yield return new WaitForSeconds( 0.5f );

		GameMaster.player.transform.position = warpDestination.transform.position;
		GameMaster.mainCamera.GetComponent<CameraControl>().CameraReset();

		yield return new WaitForSeconds( 0.5f );
		
		GameMaster.screenFade.FadeIn( 0.5f, color );

		yield return new WaitForSeconds( 0.5f );
		
		GameMaster.playerMovement.SetState( PlayerMovement.PlayerState.STANDING );
		
		beingActivated = false;
	}
}

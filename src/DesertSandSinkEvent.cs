/*
 * Puts the player into the sinking state at one eighth of full speed while inside this trigger, so
 * a fullSpeed of 8 gives 1. Leaving restores the standing state and full speed.
 */
using UnityEngine;

public class DesertSandSinkEvent : MonoBehaviour {
	private void OnTriggerEnter( Collider collider )
	{
		if( collider == GameMaster.player.GetComponent<Collider>() )
		{
			GameMaster.playerMovement.SetState( PlayerMovement.PlayerState.SINKING );
			GameMaster.playerMovement.speed = GameMaster.playerMovement.fullSpeed/8;
		}
	}
	
	private void OnTriggerExit( Collider collider )
	{
		if( collider == GameMaster.player.GetComponent<Collider>() )
		{
			GameMaster.playerMovement.SetState( PlayerMovement.PlayerState.STANDING );
			GameMaster.playerMovement.speed = GameMaster.playerMovement.fullSpeed;
		}
	}
}

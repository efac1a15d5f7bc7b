/*
 * Gives song 3 through GameMaster when activated.
 */
using UnityEngine;

public class DesertSongGiver : Activable {
	public override void Activate()
	{
		GameMaster.GiveSong( 3 );
	}
}

/*
 * Plays the "puzzle_end" clip on this object's Animation when activated.
 */
using UnityEngine;

public class DesertPuzzleComplete : Activable {
	public override void Activate()
	{
		GetComponent<Animation>().Play( "puzzle_end" );
	}
}

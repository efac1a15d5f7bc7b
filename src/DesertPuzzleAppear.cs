/*
 * Plays the "puzzle_appear" clip on this object's Animation when activated.
 */
using UnityEngine;

public class DesertPuzzleAppear : Activable {
	public override void Activate()
	{
		GetComponent<Animation>().Play( "puzzle_appear" );
	}
}

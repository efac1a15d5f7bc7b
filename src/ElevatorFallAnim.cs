/*
 * Plays the "elevatorFallAnim" clip on this object's Animation when activated.
 */
using UnityEngine;

public class ElevatorFallAnim : Activable {
	public override void Activate()
	{
		GetComponent<Animation>().Play( "elevatorFallAnim" );
	}
}

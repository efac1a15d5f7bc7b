/*
 * Plays the "elevatorRiseAnim" clip on this object's Animation when activated.
 */
using UnityEngine;

public class ElevatorRiseAnim : Activable {
	public override void Activate()
	{
		GetComponent<Animation>().Play( "elevatorRiseAnim" );
	}
}

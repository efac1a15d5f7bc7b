/*
 * Plays the "button" clip on this object's Animation when activated.
 */
using UnityEngine;

public class ButtonAnim : Activable
{
	public override void Activate()
	{
		GetComponent<Animation>().Play( "button" );
	}
}

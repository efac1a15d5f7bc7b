/*
 * Plays the rotateValvula clip on its Animation component when activated.
 */
using UnityEngine;

public class FD_rotateValvula : Activable {
	
	public override void Activate()
	{
		GetComponent<Animation>().Play("rotateValvula");
	}
}

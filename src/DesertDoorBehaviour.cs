/*
 * Activation plays the object's DoorRise animation clip.
 */
using UnityEngine;

public class DesertDoorBehaviour : Activable
{
	public override void Activate()
	{
		gameObject.GetComponent<UnityEngine.Animation>().Play("DoorRise");
	}
}

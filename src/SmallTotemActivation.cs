/*
 * On activation, makes every rigidbody on this object and its children dynamic, sets each one's
 * velocity to force and adds a small torque about the x axis.
 */
using UnityEngine;

public class SmallTotemActivation : Activable
{
	public Vector3 force;
	
	public override void Activate()
	{
		foreach (Rigidbody child in this.transform.GetComponentsInChildren<Rigidbody>())
		{
			child.isKinematic = false;
			child.velocity = force;
			child.AddTorque(Vector3.right);
		}
	}
}

/*
 * Plays the "areia_desaparece" clip on this object's Animation when activated.
 */
using UnityEngine;

public class SandAnim : Activable {
	public override void Activate()
	{
		GetComponent<Animation>().Play( "areia_desaparece" );
	}
}

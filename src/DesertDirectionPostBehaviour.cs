/*
 * Each activation switches the post's sprite between two named frames, starting with the first.
 */
using UnityEngine;


public class DesertDirectionPostBehaviour : Activable
{
	bool directionRight= true;
	
	public override void Activate()
	{
		if(directionRight)
		{
			gameObject.GetComponent<tk2dSprite>().SetSprite("des_vento_topo01");
		}
		else
		{
			gameObject.GetComponent<tk2dSprite>().SetSprite("des_vento_topo02");

		}

		directionRight = !directionRight;
	}
}

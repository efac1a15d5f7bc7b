/*
 * Each activation flips the direction, enabling one group of way objects and disabling the other.
 */
using UnityEngine;

public class DesertWaySwitch : Activable {
	public GameObject[] rightWays;
	public GameObject[] leftWays;
	
	/// <summary>
	/// Starts true, so the first activation enables leftWays and disables rightWays.
	/// </summary>
	private bool directionRight = true;
	
	public override void Activate()
	{
		directionRight = !directionRight;
		
		if( directionRight )
		{
			foreach( GameObject currentRight in rightWays )
				currentRight.SetActive( true );
				
			foreach( GameObject currentLeft in leftWays )
				currentLeft.SetActive( false );
		}
		else 
		{
			foreach( GameObject currentRight in rightWays )
				currentRight.SetActive( false );
				
			foreach( GameObject currentLeft in leftWays )
				currentLeft.SetActive( true );
		}
	}
}

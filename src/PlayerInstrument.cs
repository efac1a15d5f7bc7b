/*
 * Gives its own object to the player animations as the instrument, then hides it.
 */
using UnityEngine;

public class PlayerInstrument : MonoBehaviour 
{
	void Start () 
	{
		GameMaster.playerAnimations.instrumentObject = gameObject;
		gameObject.SetActive(false);
	}
}

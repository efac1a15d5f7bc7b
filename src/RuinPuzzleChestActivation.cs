/*
 * Each Activate plays the cylinder clip on the first call and the open clip on every later call.
 * After an open, the instrument's clip follows one second later.
 */
using UnityEngine;

public class RuinPuzzleChestActivation : Activable
{
	private bool chestOpening;
	public Animation instrument;
	
	public override void Activate()
	{
		// play animation
		if (this.chestOpening)
		{
			this.GetComponent<Animation>().Play("bau_open");
			
			this.Invoke("ShowInstrument", 1f);
		}
		else
		{
			this.GetComponent<Animation>().Play("bau_cylinder");
			
			this.chestOpening = true;
		}
	}
	
	private void ShowInstrument()
	{
		instrument.Play("bau_instrument");
	}
}

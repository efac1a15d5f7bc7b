/*
 * Toggles a ladder between raised and lowered: each activation plays the up or down clip based on
 * the stored state, then flips that state.
 */
using UnityEngine;

public class CaveLadderAnimation : Activable {

	private bool stateRisen;
	
	public ParticleSystem pebbles;
	public int pebblesBurst;
	
	public ParticleSystem dust;
	public int dustBurst;

	public override void Activate() {
		if (stateRisen) {
			GetComponent<Animation>().Play("ladder_down");
		} else {
			GetComponent<Animation>().Play("ladder_up");
		}
		
		stateRisen = ! stateRisen;
	}
	
	public void EmitPebbles() {
		pebbles.Emit(pebblesBurst);
	}
	
	public void EmitDust() {
		dust.Emit(dustBurst);
	}
}

/*
 * Lets other code fire a one-off burst of particles, or run the emitter at a given rate for some
 * seconds before setting its rate to zero.
 */
using UnityEngine;
using System.Collections;

public class ParticleActivation : MonoBehaviour {

	public void Burst(int particles) {
		GetComponent<ParticleSystem>().Emit(particles);
	}

	public void EmitForSeconds(float newEmissionRate, float seconds) {
		StartCoroutine(EmitForSecondsCoroutine(newEmissionRate, seconds));
	}

	private IEnumerator EmitForSecondsCoroutine(float newEmissionRate, float seconds) {
		GetComponent<ParticleSystem>().emissionRate = newEmissionRate;
		yield return new WaitForSeconds(seconds);
		// After the wait the rate becomes 0, not whatever it was before the call.
		GetComponent<ParticleSystem>().emissionRate = 0;
	}
}

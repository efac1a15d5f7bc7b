/*
 * Fades this object's material out over about a second when activated, then calls
 * GameMaster.GiveSong with 1 and deactivates the object.
 */
using UnityEngine;
using System.Collections;

public class InstrumentActivation : Activable {

	public override void Activate() {
		StartCoroutine(InstrumentActivate());
	}
	
	private IEnumerator InstrumentActivate() {
		
		float fade = 1.0f;
		while (fade > 0.0f) {
			fade -= Time.deltaTime;
			GetComponent<Renderer>().material.color = new Color(1.0f, 1.0f, 1.0f, fade);
			yield return null;
		}
		
		GameMaster.GiveSong(1);
		
		gameObject.SetActive(false);
	}
}

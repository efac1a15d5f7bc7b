/*
 * On alternate activations, fades a page sprite and the dark background on its first child in or
 * out. GameMaster is handed the page number every time the page is shown. The sprite starts fully
 * transparent.
 */
using UnityEngine;
using System.Collections;

public class PageDisplay : Activable {

	public int pageNumber;

	private bool activated =  false;
	private tk2dSprite sprite;

	private void Awake() {
		sprite = GetComponent<tk2dSprite>();
		sprite.color = new Color(1, 1, 1, 0);
	}

	public override void Activate() {
		// A fade still running gives way to the new one, which starts from the page's alpha.
		StopAllCoroutines();
		if (!activated) {
			StartCoroutine(DisplayPage());
		}
		else {
			StartCoroutine(HidePage());
		}
		activated = !activated;
	}

	private IEnumerator DisplayPage() {
		GameMaster.GivePage(pageNumber);
		
		GameObject background = transform.GetChild(0).gameObject;
		// fade runs from 0 to 2 seconds and starts at the current alpha * 2, so a hide interrupted
		// at alpha 0.5 resumes from 1. The background tops out at alpha 2/3.
		float fade = sprite.color.a * 2;
		while (fade < 2) {
			fade += Mathf.Min(Time.deltaTime, 2 - fade);
			sprite.color = new Color(1, 1, 1, fade / 2);
			background.GetComponent<Renderer>().material.color = new Color(0, 0, 0, fade / 3);
			yield return null;
		}
	}

	private IEnumerator HidePage() {
		GameObject background = transform.GetChild(0).gameObject;
		float fade = sprite.color.a * 2;
		while (fade > 0) {
			fade -= Mathf.Min(Time.deltaTime, fade);
			sprite.color = new Color(1, 1, 1, fade / 2);
			background.GetComponent<Renderer>().material.color = new Color(0, 0, 0, fade / 3);
			yield return null;
		}
	}
}

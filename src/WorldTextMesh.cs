/*
 * Shows text looked up by identifier on a world text mesh: it fades in, holds for clearDuration
 * seconds, then fades out.
 */
using UnityEngine;
using System.Collections;

public class WorldTextMesh : MonoBehaviour {

	private int semaphore;

	private tk2dTextMesh textMesh;

	private void Awake() {
		textMesh = GetComponent<tk2dTextMesh>();
	}

	public void DisplayText(string identifier, float fadeInDuration, float fadeOutDuration, float clearDuration) {
		StartCoroutine(DisplayTextCoroutine(identifier, fadeInDuration, fadeOutDuration, clearDuration));
	}

	public IEnumerator DisplayTextCoroutine(string identifier, float fadeInDuration, float fadeOutDuration, float clearDuration) {
		// The counter tracks pending displays, and only the last one to finish its hold fades the
		// text out. A call that arrives during that fade-out stops it and leaves the renderer on.
		semaphore++;

		textMesh.text = GameMaster.textDisplay.textDictionary[identifier] as string;
		// If no text comes back, the mesh is blanked and an error is logged, but the fade and hold
		// still run.
		if (textMesh.text == null) {
			textMesh.text = string.Empty;
			Debug.LogError("Text at this identifier does not exist.");
		}
		
		textMesh.GetComponent<Renderer>().enabled = true;
		// The fade-in starts from the mesh's current alpha, so text that is already fully visible
		// is not faded in again.
		float alpha = textMesh.color.a;
		
		while (alpha < 1) {
			alpha += Mathf.Min(Time.deltaTime / fadeInDuration, 1 - textMesh.color.a);
			textMesh.color = new Color(1, 1, 1, alpha);
			yield return null;
		}
		
		yield return new WaitForSeconds(clearDuration);
		
		semaphore--;
		
		if (semaphore == 0) {
			while (alpha > 0) {
				if (semaphore > 0) {
					yield break;
				}

				alpha -= Mathf.Min(Time.deltaTime / fadeOutDuration, textMesh.color.a);
				textMesh.color = new Color(1, 1, 1, alpha);
				yield return null;
			}

			if (semaphore == 0) {
				textMesh.GetComponent<Renderer>().enabled = false;
			}
		}
	}
}

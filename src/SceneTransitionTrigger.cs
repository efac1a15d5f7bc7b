/*
 * Entry of any collider starts a faded level load, locks player control and disables this trigger,
 * so it fires only once.
 */
using UnityEngine;

public class SceneTransitionTrigger : MonoBehaviour {

	public string sceneName;
	public float fadeOut = 2;
	public float fadeIn = 2;
	public Color fadeColor;
	public bool fadeSound;

	private void OnTriggerEnter() {
		GameMaster.LoadLevel(sceneName, fadeColor, fadeOut, fadeIn, fadeSound);
		GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.CONTROL_LOCKED_CONTINUE);
		gameObject.SetActive(false);
	}
}

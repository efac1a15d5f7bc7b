/*
 * When the player stands in this trigger and presses activate or holds up, the screen fades to
 * white. The player is then moved to the destination, the ambient light is set and the camera
 * reset, and the screen fades back in.
 */
using UnityEngine;
using System.Collections;

public class WarpPlayer : MonoBehaviour {

	public GameObject warpDestination;
	public Color newAmbientColor;
	
	/// <summary>
	/// Because the flag is static, one warp in progress blocks every warp trigger until its fade-in
	/// wait ends.
	/// </summary>
	private static bool beingActivated = false;
	private IEnumerator FadeWarp() {
		beingActivated = true;
		GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.CONTROL_LOCKED);
		
		GameMaster.screenFade.FadeOut(0.5f, Color.white);
		yield return new WaitForSeconds(0.5f);
		
		RenderSettings.ambientLight = newAmbientColor;
		
		GameMaster.player.transform.position = warpDestination.transform.position;
		GameMaster.mainCamera.GetComponent<CameraControl>().CameraReset();
		
		
		// Control returns as the fade-in starts, but another warp can begin only after the flag
		// clears half a second later.
		GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.STANDING);
		GameMaster.screenFade.FadeIn(0.5f, Color.white);
		yield return new WaitForSeconds(0.5f);
		
		beingActivated = false;
	}

	private void OnTriggerStay(Collider collider) {
		if (InputMaster.DownKeyActivate || InputMaster.HoldKeyUp) {
			if (collider == GameMaster.player.GetComponent<Collider>())
			if (!beingActivated)
			if (GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.STANDING)
			if (PlayerMovement.controlsEnabled)
				StartCoroutine(FadeWarp());
		}
	}
}

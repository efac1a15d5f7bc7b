/*
 * When the player enters this trigger, the main camera starts an overview at the first child's
 * position; leaving the trigger stops it.
 */
using UnityEngine;

public class CameraOverview : MonoBehaviour {
    
    CameraControl cameraControl;

	void OnTriggerEnter (Collider collider) {
        if (collider == GameMaster.player.GetComponent<Collider>()) {
            // The component found on entry is kept here and reused on exit.
            cameraControl = GameMaster.mainCamera.GetComponent<CameraControl>();
            cameraControl.StartOverview(transform.GetChild(0).position);
        }
	}

	void OnTriggerExit (Collider collider) {
		if (collider == GameMaster.player.GetComponent<Collider>()) {
            cameraControl.StopOverview();
		}
    }
}

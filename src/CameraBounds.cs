/*
 * Reads the x positions of two child markers as camera limits. While the player is inside this
 * trigger, it passes those limits to the main camera's CameraControl, and removes them when the
 * player leaves.
 */
using UnityEngine;

public class CameraBounds : MonoBehaviour {
    
    float leftBound;
    float rightBound;

    void Awake () {
        Transform leftTransform = transform.GetChild(0);
        Transform rightTransform = transform.GetChild(1);
        // The markers may be placed in either order. For example, child 0 at x=10 and child 1 at
        // x=2 give leftBound 2 and rightBound 10.
        if (leftTransform.position.x < rightTransform.position.x) {
            rightBound = rightTransform.position.x;
            leftBound = leftTransform.position.x;
        } else {
            rightBound = leftTransform.position.x;
            leftBound = rightTransform.position.x;
        }
        // The markers are only needed for their positions, so only the two floats are kept.
        Destroy (leftTransform.gameObject);
        Destroy (rightTransform.gameObject);
    }

    void OnTriggerEnter (Collider collider) {
        if (collider == GameMaster.player.GetComponent<Collider>()) {
            GameMaster.mainCamera.GetComponent<CameraControl>().SetBounds (leftBound, rightBound);
        }
    }
    void OnTriggerExit (Collider collider) {
        if (collider == GameMaster.player.GetComponent<Collider>()) {
            GameMaster.mainCamera.GetComponent<CameraControl>().RemoveBounds();
        }
    }

}

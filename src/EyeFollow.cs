/*
 * Moves an eye toward the player, up to radius from its starting local position, easing 10% of the
 * remaining distance each frame.
 */
using UnityEngine;

public class EyeFollow : MonoBehaviour {
	
	private Vector3 rootPosition;
	public float radius;
	
	private void Awake() {
		rootPosition = transform.localPosition;
	}
	
	private void Update () {
		if (GameMaster.player != null) {
			Vector3 dir = GameMaster.player.transform.position - (rootPosition + transform.parent.position);
			dir = dir.normalized * radius;
			dir.z = 0;
			// The offset is built in world space and flattened on z, then turned into this
			// transform's local frame before being added to the rest position.
			dir = transform.InverseTransformDirection(dir);
			transform.localPosition = Vector3.Lerp(transform.localPosition, rootPosition + dir, 0.1f);
		}
	}
}

/*
 * Keeps its object from being destroyed when a new scene loads.
 */
using UnityEngine;

public class PersistThroughScenes : MonoBehaviour {

	private void Awake() {
		DontDestroyOnLoad(this);
	}
}

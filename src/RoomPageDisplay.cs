/*
 * Hides this object at load unless GameMaster.HasPage is true for pageNumber.
 */
using UnityEngine;

public class RoomPageDisplay : MonoBehaviour {

	public int pageNumber;

	void Awake() {
		if (!GameMaster.HasPage(pageNumber)) {
			gameObject.SetActive(false);
		}
	}

}

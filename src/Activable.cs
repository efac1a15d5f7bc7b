/*
 * Base component whose Activate does nothing unless a subclass overrides it.
 */
using UnityEngine;

public class Activable : MonoBehaviour {

	public virtual void Activate() {}
}

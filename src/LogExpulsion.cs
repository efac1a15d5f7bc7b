/*
 * Activate hands every Rigidbody on this object and its children to physics and sets each one's
 * velocity directly to force.
 */
using UnityEngine;

public class LogExpulsion : Activable {

    // VARIABLES

    public Vector3 force;

    // METHODS

    public override void Activate()
    {
        foreach (Rigidbody rb in GetComponentsInChildren<Rigidbody>())
        {
            rb.isKinematic = false;
            rb.velocity = force;
        }
    }

}

/*
 * Activate alternates between freezing every Rigidbody on this object and its children as
 * kinematic and releasing them. On release each body gets a small downward push and a sound at its
 * position. The first call releases.
 */
using UnityEngine;

public class LogFreeze : Activable {

    // VARIABLES

    public AudioClip audioClip;
    private bool isMoving = false;

    // METHODS

    public override void Activate()
    {
        if (isMoving)
        {
            foreach (Rigidbody rb in GetComponentsInChildren<Rigidbody>())
            {
                rb.isKinematic = true;
            }
            isMoving = false;
        }
        else
        {
            foreach (Rigidbody rb in GetComponentsInChildren<Rigidbody>())
            {
                rb.isKinematic = false;
                rb.AddForce(0, -0.1f, 0);
                AudioSource.PlayClipAtPoint(audioClip, rb.position);
            }
            isMoving = true;
        }
    }
}

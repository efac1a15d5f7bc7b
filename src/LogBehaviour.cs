/*
 * When the player enters this trigger and the log is not frozen, hands every Rigidbody under the
 * parent to physics, plays a sound and disables this object. Activate toggles the frozen flag.
 */
using UnityEngine;

public class LogBehaviour : Activable {

    // VARIABLES

    public AudioClip audioClip;
    private bool isFrozen = false;
    
    // METHODS

    void OnTriggerEnter (Collider collider)
    {
        if(collider == GameMaster.player.GetComponent<Collider>() && !isFrozen)
        {
            foreach(Rigidbody logPiece in transform.parent.GetComponentsInChildren<Rigidbody>())
            {
                logPiece.isKinematic = false;
                logPiece.velocity = Vector3.zero;
                // Velocity is zeroed first, then a one-off 9.8 downward force is applied at this
                // trigger's position.
                logPiece.AddForceAtPosition(new Vector3(0, -9.8f, 0), transform.position);
            }
            AudioSource.PlayClipAtPoint(audioClip, transform.position);
            gameObject.SetActive(false);
        }
        // Ten particles are emitted on every trigger entry, by any collider, frozen or not.
        GetComponent<ParticleSystem>().Emit(10);
    }

    public override void Activate()
    {
        isFrozen = !isFrozen;
    }

}

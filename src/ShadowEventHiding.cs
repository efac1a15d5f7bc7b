/*
 * While a pursuit runs, marks the player as hiding on every physics step spent inside this trigger
 * and clears the mark on leaving. Outside a pursuit it changes nothing.
 */
using UnityEngine;

public class ShadowEventHiding : MonoBehaviour {

    // METHODS
    void OnTriggerStay(Collider collider)
    {
        if(collider == GameMaster.player.GetComponent<Collider>() && ShadowEventMaster.arePursuing)
        {
            ShadowEventMaster.isHiding = true;
        }
    }

    void OnTriggerExit(Collider collider)
    {
        if (collider == GameMaster.player.GetComponent<Collider>() && ShadowEventMaster.arePursuing)
        {
            ShadowEventMaster.isHiding = false;
        }
    }
}

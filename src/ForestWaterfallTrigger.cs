/*
 * Clears the static TimeStopActivate.stopEnabled flag while the player's collider is inside this
 * trigger, and sets it again when the player leaves.
 */
using UnityEngine;

public class ForestWaterfallTrigger : MonoBehaviour
{
    // METHODS
    void OnTriggerEnter(Collider collider)
    {
        if (collider == GameMaster.player.GetComponent<Collider>())
        {
            TimeStopActivate.stopEnabled = false;
        }
    }

    void OnTriggerExit(Collider collider)
    {
        if (collider == GameMaster.player.GetComponent<Collider>())
        {
            TimeStopActivate.stopEnabled = true;
        }
    }
}

/*
 * When the player enters this trigger, the player's footstep sounds switch to the group named by
 * footstepGroupName.
 */
using UnityEngine;

public class ChangeFootstepSound : MonoBehaviour {

    public string footstepGroupName;

    void OnTriggerEnter (Collider collider) {
        if (collider == GameMaster.player.GetComponent<Collider>()) {
            GameMaster.playerAnimations.ChangeFootstepGroup(footstepGroupName);
        }
    }

}

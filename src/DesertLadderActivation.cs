/// <summary>
/// Expects at least two children marking the ladder's ends. Their heights are read once in Awake,
/// so moving the ladder later does not move upPivot or downPivot.
/// </summary>
public class DesertLadderActivation : UnityEngine.MonoBehaviour {
    /// <summary>
    /// The top end.
    /// </summary>
    private float upPivot;

    /// <summary>
    /// The bottom end.
    /// </summary>
    private float downPivot;

    /// <summary>
    /// Is this ladder enabled?
    /// </summary>
    private bool isEnabled = true;

    /// <summary>
    /// Awake this instance.
    /// </summary>
    private void Awake() {
        // GetChild throws if either child is missing. The higher child becomes the top, so child
        // order does not matter.
        UnityEngine.Transform childOne = transform.GetChild(0);
        UnityEngine.Transform childTwo = transform.GetChild(1);

        // Set values
        if (childOne.position.y < childTwo.position.y) { 
            upPivot = childTwo.position.y;
            downPivot = childOne.position.y;
        } else {
            upPivot = childOne.position.y;
            downPivot = childTwo.position.y;
        }

        // Destroy children here to save on framerate
        UnityEngine.Object.Destroy(childOne.gameObject);
        UnityEngine.Object.Destroy(childTwo.gameObject);
    }

    /// <summary>
    /// When the player is within the ladder's trigger.
    /// </summary>
    /// <param name="collider">The player's collider.</param>
    private void OnTriggerStay(UnityEngine.Collider collider) {
        // Enter code
        if (isEnabled) {
            // Activate the ladder ONLY if the player is pressing up or down and the ladder's state is neutral
            if (InputMaster.HoldKeyUp || InputMaster.HoldKeyDown) {
                if (collider == GameMaster.player.GetComponent<UnityEngine.Collider>() && GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.STANDING) {
                    // Don't run this if the player is facing up and going up
                    if (!(GameMaster.player.transform.position.y > upPivot && InputMaster.HoldKeyUp) && !(GameMaster.player.transform.position.y < downPivot && InputMaster.HoldKeyDown)) {
                        UnityEngine.Vector3 newPosition = transform.position;

                        // Compares the player's feet (centre minus half the collider height) with
                        // the pivots. With y 5, height 2 and upPivot 3.5, feet are at 4, so y
                        // snaps to 3.5 + 1 - 0.1 = 4.4, just inside the top so the exit check
                        // below does not fire at once.
                        if (GameMaster.player.transform.position.y - GameMaster.player.GetComponent<UnityEngine.Collider>().bounds.size.y / 2 > upPivot) {
                            // Snap the player's position to the ladder's if the player is higher than the top point
                            newPosition.y = upPivot + GameMaster.player.GetComponent<UnityEngine.Collider>().bounds.size.y / 2 - .1f;
                        } else if (GameMaster.player.transform.position.y - GameMaster.player.GetComponent<UnityEngine.Collider>().bounds.size.y / 2 < downPivot) {
                            // Snap the player's position to the ladder's if the player is lower than the bottom point
                            newPosition.y = downPivot + GameMaster.player.GetComponent<UnityEngine.Collider>().bounds.size.y / 2 + .1f;
                        } else {
                            // Set to the player's position so they don't move otherwise
                            newPosition.y = GameMaster.player.transform.position.y;
                        }

                        // Depth offset for climbing; the exit step below resets z to 0, so both
                        // values must stay paired.
                        newPosition.z += 1.3f;

                        GameMaster.playerMovement.ClimbLadder(newPosition);
                    }
                }
            }
            
            if (collider == GameMaster.player.GetComponent<UnityEngine.Collider>() && (GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.CLIMBING_LADDER || GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.CLIMBING_LADDER_MID)) {
                // Either foot-past-pivot test ends the climb. Disabling first stops the held key
                // from grabbing the ladder again in this same pass.
                if (GameMaster.player.transform.position.y - GameMaster.player.GetComponent<UnityEngine.Collider>().bounds.size.y / 2 > upPivot || GameMaster.player.transform.position.y - GameMaster.player.GetComponent<UnityEngine.Collider>().bounds.size.y / 2 < downPivot) {
                    // Close the ladder off
                    isEnabled = false;

                    // Stop the animation from rotating the player
                    GameMaster.playerAnimations.Turn(PlayerAnimations.TurnDirection.LAST_DIRECTION);
                    GameMaster.playerMovement.previousState = PlayerMovement.PlayerState.STANDING;
                    GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.TURNING);

                    // Reset the player's depth so the player's no longer on the ladder
                    UnityEngine.Vector3 playerPosition = GameMaster.player.transform.position;
                    playerPosition.z = 0f;
                    GameMaster.player.transform.position = playerPosition;
                }
            }
        } else {
            // Re-enables only after both keys are released and only while the player is still
            // inside the trigger.
            if (!InputMaster.HoldKeyUp && !InputMaster.HoldKeyDown) {
                // Allow the player to interact with the ladder
                isEnabled = true;
            }
        }
    }
}

/// <summary>
/// Sits on a child of the moving body. The parent holds the CharacterController and is the object
/// actually moved and clamped. Starting from LEFT, travel spans root to root + activationDistance;
/// from RIGHT, root - activationDistance to root.
/// </summary>
public class MountainPullBlock : UnityEngine.MonoBehaviour {
    /// <summary>
    /// Determines which end the rock's starting position.
    /// </summary>
    public enum BlockPosition {
        LEFT,
        RIGHT,
    }

    /// <summary>
    /// The starting position.
    /// </summary>
    [UnityEngine.Tooltip("The starting position.")]
    public BlockPosition startingPosition;

    /// <summary>
    /// The block's current position.
    /// </summary>
    private BlockPosition currentBlockPosition;

    /// <summary>
    /// The character controller.
    /// </summary>
    private UnityEngine.CharacterController controller;

    /// <summary>
    /// The velocity.
    /// </summary>
    private UnityEngine.Vector3 velocity;

    /// <summary>
    /// Gravity's acceleration.
    /// </summary>
    [UnityEngine.Tooltip("Gravity's acceleration.")]
    public float gravity;

    /// <summary>
    /// The block's rotational movements.
    /// </summary>
    private float rotationValue = 0f;

    /// <summary>
    /// The rock's slide audio source.
    /// </summary>
    public UnityEngine.AudioSource pushRock;

    /// <summary>
    /// The sound that plays once the rock is done being pulled.
    /// </summary>
    [UnityEngine.Tooltip("The sound that plays once the rock is done being pulled.")]
    public UnityEngine.AudioClip settle;

    /// <summary>
    /// Are we activating?
    /// </summary>
    private bool activated;

    /// <summary>
    /// Is the player within the rock's activation range?
    /// </summary>
    private bool onRange;

    /// <summary>
    /// Root's position.
    /// </summary>
    private UnityEngine.Vector3 root;

    /// <summary>
    /// How far the rock must be pushed/pulled to activate.
    /// </summary>
    [UnityEngine.Tooltip("How far the rock must be pushed/pulled to activate.")]
    public float activationDistance;

    /// <summary>
    /// The cutscene that plays once the rock settles on the LEFT position.
    /// </summary>
    [UnityEngine.Tooltip("The cutscene that plays once the rock settles on the LEFT position.")]
    public UnityEngine.GameObject leftCutscene;

    /// <summary>
    /// The cutscene that plays once the rock settles on the RIGHT position.
    /// </summary>
    [UnityEngine.Tooltip("The cutscene that plays once the rock settles on the RIGHT position.")]
    public UnityEngine.GameObject rightCutscene;

    /// <summary>
    /// The box collider.
    /// </summary>
    private UnityEngine.BoxCollider boxCollider;

    /// <summary>
    /// Is this thing enabled?
    /// </summary>
    private bool isEnabled = true;

    /// <summary>
    /// Awake this instance.
    /// </summary>
    private void Awake() {
        velocity = UnityEngine.Vector3.zero;
        controller = transform.parent.GetComponent<UnityEngine.CharacterController>();
        root = transform.position;
        currentBlockPosition = startingPosition;
        // The collider must be a BoxCollider; otherwise the cast gives null, and its center is
        // read every frame.
        boxCollider = GetComponent<UnityEngine.Collider>() as UnityEngine.BoxCollider;
    }

    /// <summary>
    /// The Update callback.
    /// </summary>
    private void Update() {
        if (onRange) {
            if (isEnabled) {
                if (!activated) {
                    // Grabbing needs STANDING state and enabled controls, and the player must stand
                    // on the side of the rock's centre they are facing away from.
                    if (GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.STANDING && InputMaster.DownKeyActivate && PlayerMovement.controlsEnabled) {
                        // The player's behind half of the rock's width AND is facing the correct direction.
                        if ((GameMaster.player.transform.position.x < transform.position.x + boxCollider.center.x && GameMaster.playerAnimations.direction == PlayerAnimations.TurnDirection.RIGHT) || (GameMaster.player.transform.position.x > transform.position.x + boxCollider.center.x && GameMaster.playerAnimations.direction == PlayerAnimations.TurnDirection.LEFT)) {
                            GameMaster.playerMovement.PushStart(transform.position + boxCollider.center);
                            activated = true;
                        }
                    }
                } else {
                    // The same key releases, but only while the player is in PUSH_PULL.
                    if (InputMaster.DownKeyActivate && GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.PUSH_PULL) {
                        GameMaster.playerMovement.PushEnd();
                        activated = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The FixedUpdate callback.
    /// </summary>
    private void FixedUpdate() {
        // With the controller disabled, the rock neither falls nor moves.
        if (controller.enabled) {
            // Keep track of the gravity.
            velocity.y -= gravity * UnityEngine.Time.deltaTime;

            // Make sure the rock can never go up.
            if (velocity.y > 0f) {
                velocity.y = 0f;
            }

            if (activated) {
                // Move with the user.
                velocity.x = GameMaster.playerMovement.velocity.x;
            } else {
                // Reset the horizontal axis.
                velocity.x = 0f;
                // Fades the slide sound by 20% of the remaining volume each step, e.g. 1, 0.8,
                // 0.64.
                pushRock.volume = UnityEngine.Mathf.Lerp(pushRock.volume, 0f, .2f);
            }

            // Keep track of the rock's position BEFORE the controller moves it.
            UnityEngine.Vector3 old = transform.position;
            // Velocity is rebuilt below from the real displacement after clamping, so a grounded
            // rock's downward speed resets each step instead of piling up.
            controller.Move(velocity * UnityEngine.Time.deltaTime);

            // Keep track of whether or not we need to disable any colliders and stop the rock.
            bool reachedLeftEnd = false, reachedRightEnd = false;

            UnityEngine.Vector3 parentPosition = transform.parent.position;

            // Pins the rock at either end of its travel.
            switch (startingPosition) {
            case BlockPosition.LEFT:
                if (transform.position.x < root.x) {
                    // We have to make sure we don't go any further left.
                    parentPosition.x = root.x;
                    reachedLeftEnd = true;
                } else if (transform.position.x > root.x + activationDistance) {
                    // We have to make sure we don't go any further right.
                    parentPosition.x = root.x + activationDistance;
                    reachedRightEnd = true;
                }

                break;
            case BlockPosition.RIGHT:
                if (transform.position.x > root.x) {
                    // We have to make sure we don't go any further right.
                    parentPosition.x = root.x;
                    reachedRightEnd = true;
                } else if (transform.position.x < root.x - activationDistance) {
                    // We have to make sure we don't go any further left.
                    parentPosition.x = root.x + activationDistance;
                    reachedLeftEnd = true;
                }

                break;
            }

            // The far-end clamp is applied again here, so its value is the one the parent finally
            // takes.
            switch (startingPosition) {
            case BlockPosition.LEFT:
                if (transform.position.x > root.x + activationDistance) {
                    // We have to make sure we don't go any further right.
                    parentPosition.x = root.x + activationDistance;
                }

                break;
            case BlockPosition.RIGHT:
                if (transform.position.x < root.x - activationDistance) {
                    // We have to make sure we don't go any further left.
                    parentPosition.x = root.x - activationDistance;
                }

                break;
            }

            // Make sure we don't move forward with either hitbox.
            parentPosition.z = 0f;

            // Move the parent alongside the rock.
            transform.parent.position = parentPosition;

            if (activated) {
                // Move the player as well, in case the rock got him stuck.
                UnityEngine.Vector3 playerPos = GameMaster.player.transform.position;

                // Keeps the player one unit from the rock's centre on the side they are already
                // on, so the moved rock cannot swallow them.
                if (GameMaster.player.transform.position.x < gameObject.transform.position.x + boxCollider.center.x) {
                    playerPos.x = gameObject.transform.position.x + boxCollider.center.x - 1f;
                } else {
                    playerPos.x = gameObject.transform.position.x + boxCollider.center.x + 1f;
                }

                GameMaster.player.transform.position = playerPos;
            }

            // Obtain velocity's value based on the block's movement.
            velocity = (transform.position - old) / UnityEngine.Time.deltaTime;

            if (activated) {
                // Animate the rock.
                if (velocity.x > .05f || velocity.x < -.05f) {
                    pushRock.volume = 1f;

                    // Rotate forwards and ALWAYS look to a relative angle based on the player's rotation.
                    if (transform.rotation.eulerAngles.z < 2f || transform.rotation.eulerAngles.z > 358f) {
                        // eulerAngles.z lies in [0, 360). Near zero the wobble is random in either
                        // direction; once tilted, it is biased back toward zero, so the tilt stays
                        // small.
                        transform.parent.RotateAround(transform.parent.position, UnityEngine.Vector3.forward, -.5f + UnityEngine.Random.value * 1f);
                    } else if (transform.rotation.eulerAngles.z < 180f) {
                        transform.parent.RotateAround(transform.parent.position, UnityEngine.Vector3.forward, -.5f + UnityEngine.Random.value * .5f);
                    } else {
                        transform.parent.RotateAround(transform.parent.position, UnityEngine.Vector3.forward, UnityEngine.Random.value * .5f);
                    }
                } else {
                    pushRock.volume = UnityEngine.Mathf.Lerp(pushRock.volume, 0f, .2f);
                }

                // Settles only when arriving at the end opposite the recorded one, so each end
                // fires its sound and cutscene once per arrival.
                if (reachedLeftEnd && currentBlockPosition == BlockPosition.RIGHT) {
                    // We have to make sure the player can't drag us anymore.
                    GameMaster.playerMovement.PushEnd();
                    activated = false;
                    UnityEngine.AudioSource.PlayClipAtPoint(settle, transform.position);
                    currentBlockPosition = BlockPosition.LEFT;

                    // The cutscene object needs a Collider; enabling it arms the trigger, and it
                    // is never disabled again.
                    leftCutscene.GetComponent<UnityEngine.Collider>().enabled = true;
                } else if (reachedRightEnd && currentBlockPosition == BlockPosition.LEFT) {
                    // We have to make sure the player can't drag us anymore.
                    GameMaster.playerMovement.PushEnd();
                    activated = false;
                    UnityEngine.AudioSource.PlayClipAtPoint(settle, transform.position);
                    currentBlockPosition = BlockPosition.RIGHT;

                    rightCutscene.GetComponent<UnityEngine.Collider>().enabled = true;
                }
            }
        }
    }

    /// <summary>
    /// When the player is within the rock's activation range.
    /// </summary>
    /// <param name="collider">The player's collider.</param>
    private void OnTriggerEnter(UnityEngine.Collider collider) {
        // onRange is set only by the player's own collider.
        if (collider == GameMaster.player.GetComponent<UnityEngine.Collider>()) {
            onRange = true;
        }
    }

    /// <summary>
    /// When the player exits the rock's activation range.
    /// </summary>
    /// <param name="collider">The player's collider.</param>
    private void OnTriggerExit(UnityEngine.Collider collider) {
        if (collider == GameMaster.player.GetComponent<UnityEngine.Collider>()) {
            onRange = false;
        }
    }
}

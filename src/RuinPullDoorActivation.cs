/*
 * Lets the player grab a heavy rock and drag it sideways, then starts a cutscene once it has been
 * dragged far enough from where it began. Update starts or stops the grab on the activate key
 * while the player is inside the trigger. FixedUpdate then moves the parent's CharacterController
 * with the player's horizontal velocity plus gravity, stops the rock passing its start toward the
 * blocked side, and pins the player next to it. The activated, onRange and isEnabled flags are
 * shared between these callbacks and the trigger handlers.
 */
using UnityEngine;

public class RuinPullDoorActivation : MonoBehaviour {
    [Tooltip("The direction the player must push this to. It prevents movement on the other direction.")]
    public Direction direction;


    /// <summary>
    /// Lives on the parent object and carries every rock movement, so its collisions decide where
    /// the rock actually ends up.
    /// </summary>
    CharacterController controller;
    /// <summary>
    /// Rebuilt at the end of each physics step from the distance actually moved, so a blocked move
    /// loses its speed instead of building it up.
    /// </summary>
    Vector3            velocity;

    [Tooltip("Gravity's acceleration.")]
    public float gravity;

    float rotationValue;

    public AudioSource pushRock;
    [Tooltip("The sound that plays once the rock is done being pulled.")]
    public AudioClip settle;

    /// <summary>
    /// True while the player is holding the rock; set in Update, cleared on release or on
    /// completion.
    /// </summary>
    bool                activated;
    bool                onRange;
    /// <summary>
    /// Cleared for good once the rock passes activationDistance, which stops Update from ever
    /// starting another push.
    /// </summary>
    bool                isEnabled = true;
    /// <summary>
    /// World position of this object at Awake; the one-way clamp and the completion distance are
    /// both measured from it.
    /// </summary>
    Vector3             root;
    float               distanceRoot;


    [Tooltip("How far the rock must be pushed/pulled to activate.")]
    public float        activationDistance;

    [Tooltip("The cutscene that plays once the rock is done being pulled")]
    public GameObject   cutscene;

    BoxCollider         boxCollider;

    public enum Direction {
        LEFT, RIGHT
    }

    void Awake() {
        velocity    = Vector3.zero;
        controller  = transform.parent.GetComponent<CharacterController>();
        root        = transform.position;
        distanceRoot = 0;

        boxCollider = GetComponent<Collider>() as BoxCollider;
    }

    void Update() {
        if (onRange && isEnabled) {
            if (!activated) {
                if ((GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.STANDING) && InputMaster.DownKeyActivate && PlayerMovement.controlsEnabled) {
                    // Only starts the push when the player faces the box centre: left of it facing
                    // right, or right of it facing left.
                    if ((GameMaster.player.transform.position.x < transform.position.x + boxCollider.center.x && GameMaster.playerAnimations.direction == PlayerAnimations.TurnDirection.RIGHT) || 
                        (GameMaster.player.transform.position.x > transform.position.x + boxCollider.center.x && GameMaster.playerAnimations.direction == PlayerAnimations.TurnDirection.LEFT)) {
                        GameMaster.playerMovement.PushStart(transform.position + boxCollider.center);
                        activated = true;   
                    }
                }
            } else {
                // Pressing activate again while pushing lets go.
                if (InputMaster.DownKeyActivate && GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.PUSH_PULL) {
                    GameMaster.playerMovement.PushEnd();
                    activated = false;
                }
            }
        }
    }

    void FixedUpdate() {
        if (controller.enabled) {
            // Velocity only builds downward; any upward part left over from the recomputed
            // velocity is dropped.
            velocity.y -= gravity * Time.deltaTime;
            if (velocity.y > 0) velocity.y = 0;

            // The rock copies the player's horizontal speed while held; once released it stops and
            // its scraping sound fades by 20% per step, for example 1, 0.8, 0.64.
            if (activated) velocity.x = GameMaster.playerMovement.velocity.x;
            else {
                velocity.x = 0;
                pushRock.volume = Mathf.Lerp(pushRock.volume, 0, 0.2f);
            }

            Vector3 previousPosition = transform.position;
            
            controller.Move(velocity * Time.deltaTime);

            //Make sure the rock is always aligned to 0 in the Z axis.
            Vector3 parentPosition = transform.parent.position;
            
            // Movement toward the side opposite to direction snaps the parent's x back to the
            // starting x.
            if (
                (direction == Direction.LEFT && transform.position.x > root.x) ||
                (direction == Direction.RIGHT && transform.position.x < root.x)
            ) {
                //If the rock has been moved to the positive axis, clamp it back to its resting position.
                parentPosition.x = root.x;
            }

            parentPosition.z = 0;
            transform.parent.position = parentPosition;

            if (activated) {
                Vector3 playerPosition = GameMaster.player.transform.position;
                // Keeps the player one unit from the box centre on the side they stand; with the
                // centre at x 10 and the player at 9.3, the player is set to 9.
                if (GameMaster.player.transform.position.x < gameObject.transform.position.x + boxCollider.center.x)
                    playerPosition.x = gameObject.transform.position.x + boxCollider.center.x - 1;
                else
                    playerPosition.x = gameObject.transform.position.x + boxCollider.center.x + 1;
                GameMaster.player.transform.position = playerPosition;
            }

            velocity = (transform.position - previousPosition) / Time.deltaTime;
            if (activated) {
                if (velocity.x > 0.1f || velocity.x < -0.1f) {
                    pushRock.volume = 1;
                    // Within 2 degrees of upright the wobble is random between -0.5 and 0.5
                    // degrees; past that it only turns back, so at 5 degrees the step is between
                    // -0.5 and 0.
                    if (transform.rotation.eulerAngles.z < 2 || transform.rotation.eulerAngles.z > 358) {
                        transform.parent.RotateAround(transform.parent.position, Vector3.forward, -0.5f + Random.value * 1f);
                    } else if (transform.rotation.eulerAngles.z < 180)
                        transform.parent.RotateAround(transform.parent.position, Vector3.forward, -0.5f + Random.value * 0.5f);
                    else
                        transform.parent.RotateAround(transform.parent.position, Vector3.forward, Random.value * 0.5f);
                } else {
                    pushRock.volume = Mathf.Lerp(pushRock.volume, 0, 0.2f);
                }

                distanceRoot = Mathf.Abs(transform.position.x - root.x);
                // With activationDistance 3 and a start x of 0, reaching x -3.1 gives 3.1, which
                // ends the push, plays the settle clip and starts the cutscene.
                if (distanceRoot > activationDistance) {
                    GameMaster.playerMovement.PushEnd();
                    activated           = false;
                    isEnabled           = false;
                    onRange             = false;

                    AudioSource.PlayClipAtPoint(settle, transform.position);

                    cutscene.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Only the player's own collider counts toward onRange.
    /// </summary>
    void OnTriggerEnter(Collider collider) {
		if (collider == GameMaster.player.GetComponent<Collider>())
			onRange = true;
	}

	void OnTriggerExit(Collider collider) {
		if (collider == GameMaster.player.GetComponent<Collider>())
			onRange = false;
	}
}

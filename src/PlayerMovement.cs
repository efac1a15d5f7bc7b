/*
 * Runs the player's movement as a state machine over a CharacterController, kept on the z=0 plane.
 * While controlsEnabled is true, Update samples the held keys into input flags; otherwise the
 * flags keep whatever ForceInput or SetState last left. FixedUpdate picks velocity from the
 * current state, moves the controller, then uses raycasts to detect falls, landings, ledge climbs
 * and crouching, sets the next state, and finally recomputes velocity from the actual
 * displacement. Timed states return to STANDING through Invoke("Recover"). Public methods for
 * ladders, pushables and named states switch the state and tween the position through
 * MoveTowardsCR.
 */
using UnityEngine;
using System.Collections;

public class PlayerMovement : MonoBehaviour {
    
    // STATES
    public enum PlayerState { STANDING, TURNING, FALLING, LANDING, LANDING_HARD, CROUCHING, 
                                CLIMBING_LADDER_START, CLIMBING_LADDER, CLIMBING_LADDER_MID, CLIMBING_LEDGE, CLIMBING_LEDGE_MEDIUM, 
                                PUSH_START, PUSH_PULL, PUSH_END, HIDING, SINKING, CONTROL_LOCKED, CONTROL_LOCKED_CONTINUE, 
                                PLAYING_SONG, PLAYING_SONG_END, STATIC };
    /// <summary>
    /// FixedUpdate restores previousState when TURNING ends, so a turn returns to the state it
    /// interrupted.
    /// </summary>
    public PlayerState playerState;
    public PlayerState previousState;

    public CharacterController controller;
    
    // INPUT AND CONTROLS
    bool inputLeft;
    bool inputRight;
	bool inputDown;
	bool inputUp;
    /// <summary>
    /// Static, so it is shared by every instance. While false, Update leaves the input flags
    /// untouched instead of clearing them.
    /// </summary>
    public static bool controlsEnabled;

    // MOVEMENT
    public float speed;
    public float acceleration;
    public float gravity;
	public float fullSpeed;	// Player's original speed
    public float climbSpeed; 
	/// <summary>
	/// In units per second. The end of each FixedUpdate overwrites it with the measured
	/// displacement.
	/// </summary>
	public Vector3 velocity;

    // RAYCASTING POINTS
    Vector3 headPoint;
    Vector3 kneePoint;
    Vector3 leftHeightChecker;
    Vector3 rightHeightChecker;
    Vector3 leftCrouchChecker;
    Vector3 rightCrouchChecker;

    // SCALING/HEIGHT
    float fullHeight;   // Player's original height

    void Awake () {
        // CameraBounds, CameraOverview and ChangeFootstepSound recognise the player by comparing
        // against GameMaster.player's collider.
        GameMaster.player = gameObject;

        GameMaster.playerMovement = this;
        controller = GetComponent<CharacterController> ();

        velocity = Vector3.zero;
        // The inspector values are captured here so that crouching and pushing can scale them and
        // later restore them.
        fullSpeed = speed;
        fullHeight = controller.height;
        controlsEnabled = true;
    }

	void Update() {
        if (controlsEnabled) {
            // When input is routed anywhere other than GAME, all flags clear, so the player coasts
            // to a stop.
            if (InputMaster.targetInput == InputMaster.TargetInput.GAME) {
                inputLeft = InputMaster.HoldKeyLeft;
                inputRight = InputMaster.HoldKeyRight;
                inputUp = InputMaster.HoldKeyUp;
                inputDown = InputMaster.HoldKeyDown;
            }
            else {
                inputLeft = false;
                inputRight = false;
                inputUp = false;
                inputDown = false;
            }
        }
        MovementDebug();
	}

    void FixedUpdate () {
        // STATIC skips everything, including Move and the velocity recompute, so the player stays
        // fixed in place.
        if (playerState == PlayerState.STATIC) {
            return;
        }
        if (playerState == PlayerState.STANDING || playerState == PlayerState.CROUCHING || playerState == PlayerState.HIDING) {
            // Reversing direction brakes at twice the acceleration. Below the cap, the gain is
            // clamped so it lands exactly on speed. For example, with speed 4, acceleration 10, dt
            // 0.02 and vx 3.9, the step is min(0.2, 0.1) = 0.1, giving 4.0.
            if (inputRight) {
				if (velocity.x < 0) {
					velocity.x += acceleration * 2 * Time.deltaTime;
				} else if (velocity.x <= speed) {
					velocity.x += Mathf.Min(acceleration * Time.deltaTime, speed - velocity.x);
				} else {                    
					// Above the cap, for example just after crouching halves speed, vx eases down
					// by acceleration·dt per step. The clamp to velocity.x stops it from crossing
					// zero.
					velocity.x -= Mathf.Min(acceleration * Time.deltaTime, velocity.x);
				}

            }
            else if (inputLeft) {
				if (velocity.x > 0) {
					velocity.x -= acceleration * 2 * Time.deltaTime;
				}  else if (velocity.x >= -speed) {                    
					velocity.x -= Mathf.Min(acceleration * Time.deltaTime, speed + velocity.x);
				} else {
					velocity.x += Mathf.Min(acceleration * Time.deltaTime, -velocity.x);
				}
            }
            else {
				// With no input, vx brakes toward zero and is clamped so it stops at exactly 0
				// instead of overshooting and oscillating.
				if (velocity.x > 0) {
					velocity.x -= Mathf.Min(acceleration * Time.deltaTime, velocity.x);
				} else if (velocity.x < 0) {                    
					velocity.x += Mathf.Min(acceleration * Time.deltaTime, -velocity.x);
				}
            }

            // A velocity opposite to the facing direction starts a turn. previousState records
            // STANDING, CROUCHING or HIDING so the turn can return to it.
            if (GameMaster.playerAnimations.direction == PlayerAnimations.TurnDirection.RIGHT && velocity.x < 0 ) {
                GameMaster.playerAnimations.Turn(PlayerAnimations.TurnDirection.LEFT);
                previousState = playerState;
                playerState = PlayerState.TURNING;
            }
            else if (GameMaster.playerAnimations.direction == PlayerAnimations.TurnDirection.LEFT && velocity.x > 0 ) {
                GameMaster.playerAnimations.Turn(PlayerAnimations.TurnDirection.RIGHT);
                previousState = playerState;
                playerState = PlayerState.TURNING;
            }
            // Gravity accumulates downward, and any positive y is clamped, so these states never
            // move the player upward.
            velocity.y -= gravity * Time.deltaTime;
            if (velocity.y > 0) {
                velocity.y = 0;
            }
        }
        else if (playerState == PlayerState.TURNING) {
            // There is no horizontal movement during a turn. The state reverts once
            // PlayerAnimations reports that the turn is done.
            velocity.x = 0;
            velocity.y -= gravity * Time.deltaTime;
            if (velocity.y > 0) {
                velocity.y = 0;
            }
            if (!GameMaster.playerAnimations.turning) {
                playerState = previousState;
            }
        }
        else if (playerState == PlayerState.PUSH_PULL) {
			// Pushing uses a quarter of the acceleration, half when reversing, and an eighth when
			// easing down from above the cap.
			if (inputRight) {
				if (velocity.x < 0) {
					velocity.x += acceleration/4 * Time.deltaTime*2;
				} else if (velocity.x <= speed) {
					velocity.x += Mathf.Min(acceleration/4 * Time.deltaTime, speed - velocity.x);
				} else {					
					velocity.x -= Mathf.Min(acceleration/8 * Time.deltaTime, velocity.x);
				}
			}
			else if (inputLeft) {
				if (velocity.x > 0) {
					velocity.x -= acceleration/4 * Time.deltaTime*2;
				} else if (velocity.x >= -speed) {					
					velocity.x -= Mathf.Min(acceleration/4 * Time.deltaTime, speed + velocity.x);
				} else {
					velocity.x += Mathf.Min(acceleration/8 * Time.deltaTime, -velocity.x);
				}
			}
			else {
				if (velocity.x > 0) {
					velocity.x -= Mathf.Min(acceleration/4 * Time.deltaTime, velocity.x);
				} else if (velocity.x < 0) {					
					velocity.x += Mathf.Min(acceleration/4 * Time.deltaTime, -velocity.x);
				}
			}
            velocity.y -= gravity * Time.deltaTime;
            if (velocity.y > 0) {
                velocity.y = 0;
            }
        }
        else if (playerState == PlayerState.FALLING) {
			// Drift in the facing direction decays at 1.5 units/s² (for example, facing left with
			// vx -3 and dt 0.02 gives -2.97). Drift against the facing direction is zeroed at
			// once, because the min then picks -velocity.x.
			if (GameMaster.playerAnimations.direction == PlayerAnimations.TurnDirection.LEFT) {
				velocity.x += Mathf.Min(1.5f * Time.deltaTime, -velocity.x);
			} else {
				velocity.x -= Mathf.Min(1.5f * Time.deltaTime, velocity.x);
			}
            velocity.y -= gravity * Time.deltaTime;
            if (velocity.y > 0) {
                velocity.y = 0;
            }
        }
        else if (playerState == PlayerState.SINKING) {
            if (inputRight) {
                velocity.x = speed;
            }
            else if (inputLeft) {
                velocity.x = -speed;
            }
            else {
                velocity.x = 0;
            }
            // The vertical velocity is set rather than accumulated, to -8·dt, so Move shifts by
            // -8·dt² each step (0.0032 at dt 0.02).
            velocity.y = -8 * Time.deltaTime;
        }
        else if (playerState == PlayerState.CLIMBING_LADDER_START) {
            // Only x is zeroed here. MoveTowardsCR, started by ClimbLadder, has already zeroed
            // both components.
            velocity.x = 0;
        }
        else if (playerState == PlayerState.CLIMBING_LADDER) {            
            velocity.x = 0; 
            if (inputRight) {
                // Stored for LeaveLadder, which turns toward this last direction.
                GameMaster.playerAnimations.lastDirection = PlayerAnimations.TurnDirection.RIGHT; 
            } else if (inputLeft) {
                GameMaster.playerAnimations.lastDirection = PlayerAnimations.TurnDirection.LEFT; 
            }
            if (inputUp) {
                velocity.y = climbSpeed;
                // CLIMBING_LADDER_MID has no velocity branch, so the climb speed carries on
                // through the displacement recompute until LadderRecover sets CLIMBING_LADDER
                // again.
                playerState = PlayerState.CLIMBING_LADDER_MID;
            }
            else if (inputDown) {
                velocity.y = -climbSpeed;
                playerState = PlayerState.CLIMBING_LADDER_MID;
            }
            else {
                velocity.y = 0;
            }
        }
        else if (playerState == PlayerState.LANDING || playerState == PlayerState.LANDING_HARD || playerState == PlayerState.CLIMBING_LEDGE || playerState == PlayerState.CLIMBING_LEDGE_MEDIUM || playerState == PlayerState.PUSH_START || playerState == PlayerState.PUSH_END || playerState == PlayerState.CONTROL_LOCKED || playerState == PlayerState.PLAYING_SONG || playerState == PlayerState.PLAYING_SONG_END) {
            velocity.x = 0;
            velocity.y -= gravity * Time.deltaTime;
            if (velocity.y > 0) {
                velocity.y = 0;
            }
        }

        Vector3 oldPosition = transform.position;    // To calculate velocity
        // Move resolves collisions, so the actual displacement can be shorter than velocity·dt.
        controller.Move (velocity * Time.deltaTime);

        if (playerState == PlayerState.STANDING) {
            RaycastHit hit = new RaycastHit();
            // kneePoint is two fifths of the height below the centre, and headPoint is at the top.
            // leftHeightChecker lies radius+0.4 toward +x and rightHeightChecker the same distance
            // toward -x, both at head height.
            kneePoint = new Vector3(transform.position.x, transform.position.y - controller.height / 5 * 2, transform.position.z);
            headPoint = new Vector3(transform.position.x, transform.position.y + controller.height / 2, transform.position.z);

            leftHeightChecker = new Vector3(transform.position.x + (controller.radius + 0.4f), transform.position.y + controller.height/2, transform.position.z);
            rightHeightChecker = new Vector3(transform.position.x - (controller.radius + 0.4f), transform.position.y + controller.height/2, transform.position.z);

            // Only falls faster than 4 units/s switch to FALLING, so small steps down keep the
            // player STANDING.
            if (!controller.isGrounded && velocity.y < -4) {
                playerState = PlayerState.FALLING;
            }
            else if (velocity.x < 0) {
                // A step is detected when the head ray is clear, the knee ray hits within
                // radius+0.2 and the centre ray is clear to radius+0.5. A downward ray of
                // unlimited length then finds the step's top. For example, with the centre at y
                // 1.0 and a top at 0.5, the difference 0.5 > 0.3 gives CLIMBING_LEDGE for 1.2 s; a
                // taller step gives CLIMBING_LEDGE_MEDIUM for 2.4 s.
                if (!Physics.Raycast(headPoint, Vector3.left, out hit, controller.radius + 0.2f)) {
                    if (Physics.Raycast(kneePoint, Vector3.left, out hit, controller.radius + 0.2f) && !Physics.Raycast(transform.position, Vector3.left, controller.radius + 0.5f) && !Physics.Raycast(leftHeightChecker, Vector3.down, out hit, controller.height/2)) {
                        Physics.Raycast(rightHeightChecker, Vector3.down, out hit);
                        if (transform.position.y - hit.point.y > 0.3f) {
                            playerState = PlayerState.CLIMBING_LEDGE;
                            Invoke ("Recover", 1.2f);
                        } else {
                            playerState = PlayerState.CLIMBING_LEDGE_MEDIUM;
                            Invoke ("Recover", 2.4f);
                        }
                        // The player is placed on the step top, half the height plus 0.02 above
                        // the hit, and 0.1 back toward the side it came from.
                        transform.position = new Vector3 (hit.point.x + 0.1f, hit.point.y + controller.height / 2 + 0.02f, hit.point.z);
                    }
                } else if (!Physics.Raycast(transform.position, Vector3.left, out hit, controller.radius + 1f)) {
                    playerState = PlayerState.CROUCHING;
                    speed = fullSpeed / 2;
                    controller.height = fullHeight / 2;
                    controller.center = new Vector3 (0, -(controller.height / 2), 0);
                }
            } else if (velocity.x > 0) {
                if (!Physics.Raycast(headPoint, Vector3.right, out hit, controller.radius + 0.2f)) {
                    if (Physics.Raycast(kneePoint, Vector3.right, out hit, controller.radius + 0.2f) && !Physics.Raycast(transform.position, Vector3.right, controller.radius + 0.5f) && !Physics.Raycast(rightHeightChecker, Vector3.down, out hit, controller.height/2)) {
                        Physics.Raycast(leftHeightChecker, Vector3.down, out hit);
                        if (transform.position.y - hit.point.y > 0.3f) {
                            playerState = PlayerState.CLIMBING_LEDGE;
                            Invoke ("Recover", 1.2f);
                        } else {
                            playerState = PlayerState.CLIMBING_LEDGE_MEDIUM;
                            Invoke ("Recover", 2.4f);
                        }
                        transform.position = new Vector3 (hit.point.x - 0.1f, hit.point.y + controller.height / 2 + 0.02f, hit.point.z);
                    }
                } else if (!Physics.Raycast(transform.position, Vector3.right, out hit, controller.radius + 1f)) {
                    playerState = PlayerState.CROUCHING;
                    speed = fullSpeed / 2;
                    controller.height = fullHeight / 2;
                    controller.center = new Vector3 (0, -(controller.height / 2), 0);
                }
            }
            transform.position = new Vector3 (transform.position.x, transform.position.y, 0);   // Keeps it inside 2D plane
        }
        else if (playerState == PlayerState.FALLING) {
            if (controller.isGrounded) {
                // velocity holds the measured fall speed. Below -5 gives a hard landing and -5 to
                // -3 a normal one, both recovering after 1 s; anything gentler stands at once. For
                // example, -4 gives LANDING.
                if (velocity.y < -5) {
                    playerState = PlayerState.LANDING_HARD;
                    Invoke ("Recover", 1f);
                } else if (velocity.y < -3) {
                    playerState = PlayerState.LANDING;
                    Invoke ("Recover", 1f);
                } else {
                    playerState = PlayerState.STANDING;
                }
            }
			transform.position = new Vector3(transform.position.x, transform.position.y, 0);
        }
        else if (playerState == PlayerState.CROUCHING) {
            leftCrouchChecker = new Vector3(transform.position.x - (controller.radius + 0.2f), transform.position.y, transform.position.z);
            rightCrouchChecker = new Vector3(transform.position.x + (controller.radius + 0.2f), transform.position.y, transform.position.z);
            
            // The player stands up only when both side rays, cast up the crouched height, find no
            // ceiling. Speed, height and centre then return to their full values.
            if (!Physics.Raycast(leftCrouchChecker, Vector3.up, controller.height) && !Physics.Raycast(rightCrouchChecker, Vector3.up, controller.height)) {
                playerState = PlayerState.STANDING;
                speed = fullSpeed;
                controller.height = fullHeight;
                controller.center = new Vector3(0, 0, 0);
            }
			transform.position = new Vector3(transform.position.x, transform.position.y, 0);
        }
        else if (playerState == PlayerState.CLIMBING_LADDER_START || playerState == PlayerState.CLIMBING_LADDER || playerState == PlayerState.CLIMBING_LADDER_MID || playerState == PlayerState.CONTROL_LOCKED_CONTINUE) {
            // Do nothing
        }
        else {
			// The ladder states and CONTROL_LOCKED_CONTINUE above keep their z. Every other state
			// is pinned to z=0.
			transform.position = new Vector3(transform.position.x, transform.position.y, 0);
        }

        // Feeding the real displacement back means walls, ledge teleports and tweens all shape the
        // next step. For example, pressing against a wall gives 0 displacement, so vx becomes 0.
        velocity = (transform.position - oldPosition) / Time.deltaTime;
    }
    
    // AXIS CONTROL MODIFIERS
    public void SetState (string newState) {
        // Only these five names are accepted. Any other string logs an error and leaves the state
        // unchanged.
        if (newState == "Standing") {
            SetState(PlayerState.STANDING);
        }
        else if (newState == "Locked") {
            SetState(PlayerState.CONTROL_LOCKED);
        }
		else if (newState == "Playing") {
			SetState(PlayerState.PLAYING_SONG);
		}
        else if (newState == "Hiding") {
            SetState(PlayerState.HIDING);
        }
        else if (newState == "SongEnd") {
			SetState(PlayerState.PLAYING_SONG_END);
		}
        else {
            Debug.LogError("Player state doesn't exist or is not supported.");
        }
    }

    // STATE UPDATES
    public void SetState(PlayerState newState) {
        // These two branches change only the input flags and controlsEnabled; playerState keeps
        // its current value.
        if (newState == PlayerState.CONTROL_LOCKED) {
            inputLeft = false;
            inputRight = false;
            inputUp = false;
            inputDown = false;
            controlsEnabled = false;
        }
        else if (newState == PlayerState.CONTROL_LOCKED_CONTINUE) {            
            controlsEnabled = false;
        }
        else if (newState == PlayerState.PLAYING_SONG) {
            // Controls stay on during songs. PLAYING_SONG_END returns to STANDING after 2 s.
            controlsEnabled = true;
            playerState = newState;            
        }  
        else if (newState == PlayerState.PLAYING_SONG_END) {
            controlsEnabled = true;
            playerState = newState;
            Invoke ("Recover", 2f);
        }    
        else {
            // Any other state is set directly, with controls re-enabled.
            controlsEnabled = true;
            playerState = newState;
        }
    }

    /// <summary>
    /// Turning sampling off stops Update from overwriting these flags. They hold until SetState
    /// re-enables controls.
    /// </summary>
    public void ForceInput (bool left, bool right, bool up, bool down) {
        controlsEnabled = false;
        inputLeft = left;
        inputRight = right;
        inputUp = up;
        inputDown = down;
    }
    
    /// <summary>
    /// This is the target of every Invoke delay here. It sets STANDING regardless of what the state
    /// has become by then.
    /// </summary>
    void Recover () {
        playerState = PlayerState.STANDING;
    }

    /// <summary>
    /// Returns ladder movement to idle-on-ladder; calls made in any other state are ignored.
    /// </summary>
    public void LadderRecover () {
        if (playerState == PlayerState.CLIMBING_LADDER_MID || playerState == PlayerState.CLIMBING_LADDER_START) {
            playerState = PlayerState.CLIMBING_LADDER;
        }
    }

    public void PushStart (Vector3 pushablePosition) {
        // Push speed is a third of full speed; PushEnd restores it.
        GameMaster.playerMovement.speed = GameMaster.playerMovement.fullSpeed / 3;
        RaycastHit hit;
        // The ray is cast down 1 unit from the pushable on the player's side to find the floor to
        // stand on. pushDelta tells the animations which side the pushable is on.
        if (pushablePosition.x > transform.position.x) {
            Physics.Raycast(new Vector3(pushablePosition.x - 1, transform.position.y, transform.position.z), Vector3.down, out hit, controller.height);
            GameMaster.playerAnimations.pushDelta = 1;
        }
        else {
            Physics.Raycast(new Vector3(pushablePosition.x + 1, transform.position.y, transform.position.z), Vector3.down, out hit, controller.height);
            GameMaster.playerAnimations.pushDelta = -1;
        }
        // The player is tweened over 1 s to stand on that floor point, half the height plus 0.035
        // above it.
        MoveTowards(new Vector3(hit.point.x, hit.point.y + controller.height / 2 + 0.035f, hit.point.z), 1);
        // Collisions between layers 12 and 13 are enabled only while pushing; PushEnd ignores them
        // again.
        Physics.IgnoreLayerCollision(12, 13, false);
        playerState = PlayerState.PUSH_START;
        // Input only moves the pushable after this 1 s, once PushStartDone switches to PUSH_PULL.
        Invoke ("PushStartDone", 1f);
    }
    void PushStartDone () {
        playerState = PlayerState.PUSH_PULL;
    }

    public void PushEnd () {
        speed = fullSpeed;
        Physics.IgnoreLayerCollision(12, 13, true);
        playerState = PlayerState.PUSH_END;
        Invoke ("Recover", 1f);
    }

    public void ClimbLadder (Vector3 newPosition) {
        GameMaster.playerAnimations.Turn(PlayerAnimations.TurnDirection.FRONT);
        playerState = PlayerState.CLIMBING_LADDER_START;
        // The state stays CLIMBING_LADDER_START until LadderRecover is called.
        MoveTowards(newPosition, 0.3f);
    }
    
    public void LeaveLadder (Vector3 newPosition) {
        GameMaster.playerAnimations.Turn(PlayerAnimations.TurnDirection.LAST_DIRECTION);
        // This is set first so that when the turn finishes, FixedUpdate restores STANDING.
        previousState = PlayerState.STANDING;
        SetState (PlayerState.TURNING);
        MoveTowards(newPosition, 0.01f);
    }

    void MoveTowards (Vector3 newPosition, float duration) {
        StartCoroutine (MoveTowardsCR(newPosition, duration));
    }

    IEnumerator MoveTowardsCR (Vector3 newPosition, float duration) {
        // The velocity is cleared so that FixedUpdate's own movement does not fight the tween.
        velocity.x = 0;
        velocity.y = 0; 
        Vector3 currentPosition = transform.position;
        float progress = 0;
        while (progress < 1) {
            // For example, with duration 1 and dt 0.3, the steps are 0.3, 0.6 and 0.9, then
            // min(0.3, 0.1) = 0.1 gives exactly 1.0. With duration 0.01, the tween finishes in one
            // frame.
            progress += Mathf.Min(Time.deltaTime / duration, 1 - progress);   // Corrects oversteps                  
            transform.position = Vector3.Lerp(currentPosition, newPosition, progress);
            yield return null;
        }
    }
    
    /// <summary>
    /// Draws the probe rays from the points FixedUpdate last computed, so they can be seen in the
    /// Scene view.
    /// </summary>
    void MovementDebug () {
        Debug.DrawRay (kneePoint, Vector3.left * (controller.radius + 0.2f), Color.white);
        Debug.DrawRay (kneePoint, Vector3.right * (controller.radius + 0.2f), Color.white);
        
        Debug.DrawRay (headPoint, Vector3.left * (controller.radius + 0.2f), Color.white);
        Debug.DrawRay (headPoint, Vector3.right * (controller.radius + 0.2f), Color.white);

        Debug.DrawRay (transform.position, Vector3.left * (controller.radius + 0.5f), Color.white);
        Debug.DrawRay (transform.position, Vector3.right * (controller.radius + 0.5f), Color.white);

        Debug.DrawRay (leftHeightChecker, Vector3.down * (controller.height), Color.green);
        Debug.DrawRay (rightHeightChecker, Vector3.down * (controller.height), Color.green);
        
        Debug.DrawRay (leftCrouchChecker, Vector3.up * (controller.height * 2), Color.red);
        Debug.DrawRay (rightCrouchChecker, Vector3.up * (controller.height * 2), Color.red);
    }
}

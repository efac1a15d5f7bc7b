/*
 * Lets the player grab this object and slide its parent sideways with no physics body, then starts
 * a cutscene once it has moved 0.4 units right of where it began. Update toggles the grab on the
 * activate key inside the trigger, switching the player between PUSH_PULL at a fifth of full speed
 * and STANDING. While a direction key is held, FixedUpdate wobbles the parent, shifts it by the
 * player's horizontal velocity and checks the distance. The scraping sound plays only during that
 * movement.
 */
using UnityEngine;

public class RuinPullDoorActivation2 : MonoBehaviour {
    float rotationValue;

    AudioSource pushRock;

    public AudioClip    settle;
    
    bool activated;
    bool onRange;
    bool isEnabled = true;
    Vector3 root;
    float distanceRoot;

    public GameObject cutscene;

    void Awake() {
        // The sound comes from the parent's AudioSource.
        pushRock = transform.parent.GetComponent<AudioSource>();

        root = transform.position;
        distanceRoot = 0;
    }
    void Update() {
        if (onRange && isEnabled) {
            if (!activated) {
                if (InputMaster.DownKeyActivate) {
                    if (PlayerMovement.controlsEnabled && GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.STANDING) {
                        GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.PUSH_PULL);
                        // Pushing slows the player to a fifth of full speed and snaps the player's
                        // x to this object's x.
                        GameMaster.playerMovement.speed = GameMaster.playerMovement.fullSpeed / 5;
                        Vector3 newPosition = GameMaster.player.transform.position;
                        newPosition.x = gameObject.transform.position.x;
                        // Starting the push sets pushDelta to -1, while releasing below sets it
                        // back to 1.
                        GameMaster.playerAnimations.pushDelta = -1;
                        GameMaster.player.transform.position = newPosition;
                        activated = true;
                    }
                }
            } else {
                // A second press while pushing returns the player to standing at full speed.
                if (InputMaster.DownKeyActivate) {
                    if (GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.PUSH_PULL) {
                        GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.STANDING);
                        GameMaster.playerMovement.speed = GameMaster.playerMovement.fullSpeed;
                        Vector3 newPosition = GameMaster.player.transform.position;
                        newPosition.x = gameObject.transform.position.x;
                        GameMaster.playerAnimations.pushDelta = 1;
                        GameMaster.player.transform.position = newPosition;
                        activated = false;
                    }
                }
            }
        }
    }

    void FixedUpdate() {
        if (activated) {
            if (InputMaster.HoldKeyLeft || InputMaster.HoldKeyRight) {
                // At 270 plus or minus 2 degrees the step is between -0.1 and 0.1; above that it
                // is between -0.1 and 0, and below it between 0 and 0.1, pulling the tilt back.
                if (transform.rotation.eulerAngles.z < 272 && transform.rotation.eulerAngles.z > 268) {
                    transform.parent.RotateAround(transform.parent.position, Vector3.forward, -0.1f + Random.value * 0.2f);
                } else if (transform.rotation.eulerAngles.z >= 272)
                    transform.parent.RotateAround(transform.parent.position, Vector3.forward, -0.1f + Random.value * 0.1f);
                else
                    transform.parent.RotateAround(transform.parent.position, Vector3.forward, Random.value * 0.1f);
                // Translate without a space argument moves along the parent's local axes.
                transform.parent.Translate(new Vector3(GameMaster.playerMovement.velocity.x, 0, 0) * Time.deltaTime);
                pushRock.volume = 1;

                // Signed, so only rightward travel counts; from a start x of 5, reaching 5.5 gives
                // 0.5 and finishes the puzzle.
                distanceRoot = transform.position.x - root.x;
                if (distanceRoot > 0.4f) {
                    if (activated) {
                        GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.PUSH_END);
                        GameMaster.playerMovement.speed = GameMaster.playerMovement.fullSpeed;
                        activated = false;
                    }
                    // From here on isEnabled stays false, so no new push can start.
                    isEnabled = false;
                    onRange = false;
                    pushRock.volume = 0;

                    AudioSource.PlayClipAtPoint(settle, transform.position);

                    cutscene.SetActive(true);
                }
            } else {
                // Silent whenever the rock is held but not being moved.
                pushRock.volume = 0;
            }
        } else
            pushRock.volume = 0;
    }

	void OnTriggerEnter(Collider collider) {
		if (collider == GameMaster.player.GetComponent<Collider>())
			onRange = true;
	}

	void OnTriggerExit(Collider collider) {
		if (collider == GameMaster.player.GetComponent<Collider>())
			onRange = false;
	}
}

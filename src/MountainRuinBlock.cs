/*
 * A pushable block whose sideways offset from its start point, kept between 0 and 1, sets the tilt
 * of a linked elevator object between two angles. Update handles the activate key. When the player
 * is in range and standing, it puts them into a push, slows them and places them two units to the
 * right of the block. A second press while pushing releases the block. While the block is engaged
 * and a direction key is held, FixedUpdate wobbles the parent, slides it with the player's
 * horizontal velocity and updates the elevator. It ends the push once the offset leaves the 0 to 1
 * range. The trigger callbacks set the in-range flag that Update depends on.
 */
using UnityEngine;

public class MountainRuinBlock : MonoBehaviour
{
    private float rotationValue;
    private AudioSource pushRock;
    private bool activated;
    private bool onRange;

    private bool isEnabled = true;


    /// <summary>
    /// The parent's world position at load, before the starting offset is applied. Every later
    /// offset is measured from it.
    /// </summary>
    private Vector3 root;

    

    public GameObject elevator;
    /// <summary>
    /// Set in the inspector as the starting offset, then overwritten with the live offset each
    /// step. Quaternion.Lerp clamps its t to 0..1, so 0.5 tilts the elevator halfway from downAngle
    /// to upAngle.
    /// </summary>
    public float distanceRoot;
    public Vector3 upAngle;
    public Vector3 downAngle;

    private void Awake()
    {
        pushRock = transform.parent.GetComponent<AudioSource>();
        // Captured before the Translate below moves the parent. Root is therefore the zero-offset
        // point, and the block starts distanceRoot away from it.
        root = transform.parent.position;
        // Sets the elevator to match the starting offset, so it is already correct before the
        // first push.
        elevator.transform.rotation = Quaternion.Lerp(Quaternion.Euler(downAngle.x,downAngle.y,downAngle.z), Quaternion.Euler(upAngle.x, upAngle.y, upAngle.z), distanceRoot);
        // Translate without a Space argument moves along the parent's own x axis.
        transform.parent.Translate(new Vector3(distanceRoot,0,0));
    }

    // Update is called once per frame
    void Update()
    {
        if(onRange && isEnabled)
        {
            if (!activated)
            {
                // Engaging needs all three: a fresh activate press, player controls enabled, and
                // the player standing.
                if(InputMaster.DownKeyActivate && PlayerMovement.controlsEnabled && GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.STANDING)
                {
                    //Ativar o bloco
                    GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.PUSH_START);
                    // Invoke calls PushStartDone on the player movement by name after one second,
                    // ending the start phase set just above.
                    GameMaster.playerMovement.Invoke("PushStartDone", 1f);
                    // Pushing speed is a tenth of full speed, e.g. 10 becomes 1.
                    GameMaster.playerMovement.speed = (GameMaster.playerMovement.fullSpeed / 10);
                    Vector3 position = GameMaster.player.transform.position;
                    // The player is snapped to the block's x plus 2, so they always push from the
                    // right side.
                    position.x = (gameObject.transform.position.x + 2);
                    GameMaster.playerAnimations.pushDelta = -1;
                    GameMaster.player.transform.position = position;
                    activated = true;
                }
            }
            else if (InputMaster.DownKeyActivate && GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.PUSH_PULL)
            {
                //Deativar o bloco  
                GameMaster.playerMovement.PushEnd();
                // Restores the speed that was cut to a tenth when the push started.
                GameMaster.playerMovement.speed = GameMaster.playerMovement.fullSpeed;
                Vector3 position = GameMaster.player.transform.position;
                position.x = (gameObject.transform.position.x + 2);
                GameMaster.playerAnimations.pushDelta = -1;
                GameMaster.player.transform.position = position;
                activated = false;
            }
        }
    }

    private void FixedUpdate()
    {
        if (activated)
        {
            //Mover o bloco para as laterais
            if (InputMaster.HoldKeyLeft || InputMaster.HoldKeyRight)
            {
                // Reads this object's z angle but rotates the parent. Between 268 and 272 degrees
                // the turn is random in -0.1..0.1. At 272 or above it is -0.1..0, and below 268 it
                // is 0..0.1, so the wobble drifts back toward about 270.
                if (this.transform.rotation.eulerAngles.z < 272 && this.transform.rotation.eulerAngles.z > 268)
                {
                    transform.parent.RotateAround(transform.parent.position, Vector3.forward, (-0.1f + Random.value * 0.2f));
                }
                else if (this.transform.rotation.eulerAngles.z >= 272)
                {
                    transform.parent.RotateAround(transform.parent.position, Vector3.forward, (-0.1f + Random.value * 0.1f));
                }
                else
                {
                    transform.parent.RotateAround(transform.parent.position, Vector3.forward, (Random.value * 0.1f));
                }

                // Inside FixedUpdate, Time.deltaTime returns the fixed step, so a velocity of 3
                // with a 0.02 step moves the block 0.06.
                transform.parent.Translate(new Vector3(GameMaster.playerMovement.velocity.x, 0f, 0f)*Time.deltaTime);
                pushRock.volume = 1;
                // Measured on the world x axis, e.g. root x 10 and parent at 10.6 give an offset
                // of 0.6.
                distanceRoot = transform.parent.position.x - root.x;
                //Angulo que o elevador vai estar
                elevator.transform.rotation = Quaternion.Lerp(Quaternion.Euler(downAngle.x, downAngle.y, downAngle.z), Quaternion.Euler(upAngle.x, upAngle.y, upAngle.z), distanceRoot);
                //terminar o movimento do bloco caso tenha passado do limite
                if (distanceRoot > 1 || distanceRoot < 0)
                {
                    // E.g. 1.3 becomes 1. The parent is then placed at root.x + 1 with root's y
                    // and z, which also discards any vertical drift.
                    distanceRoot = Mathf.Clamp(distanceRoot, 0, 1f);
                    transform.parent.position = new Vector3(root.x+distanceRoot, root.y, root.z);
                    if (activated)
                    {
                        // Hitting either limit releases the push on its own, without a key press.
                        GameMaster.playerMovement.PushEnd();
                        GameMaster.playerMovement.speed = GameMaster.playerMovement.fullSpeed;
                        activated = false;
                    }
                    // Silences the grinding sound set just above in the same step, since the block
                    // has stopped.
                    pushRock.volume = 0;
                }
            }
            else
            {
                // Sound plays only while a direction key is held during a push.
                pushRock.volume = 0;
            }
        }
        else
        {
            pushRock.volume = 0;
        }
    }

    private void OnTriggerEnter(Collider collider)
    {
        // Only the player's own collider counts. Other objects entering the trigger are ignored.
        if (collider == GameMaster.player.GetComponent<Collider>())
        {
            onRange = true;
        }
    }

    private void OnTriggerExit(Collider collider)
    {
        if (collider == GameMaster.player.GetComponent<Collider>())
        {
            onRange = false;
        }
    }

}

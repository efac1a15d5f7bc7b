/*
 * A pushable block that switches between two ladder objects depending on which end of its 0 to 1
 * travel it rests at. An offset of exactly 1 shows the top ladder, and any other end shows the
 * bottom one. Update only engages the push. It places the player on the nearer side and sets the
 * push direction. There is no key to release. FixedUpdate slides and wobbles the block while a
 * direction key is held. It ends the push only when the offset passes 0 or 1, then clamps the
 * block and swaps the ladders. The trigger callbacks keep the in-range flag.
 */
using UnityEngine;

public class MountainRuinBlock2 : MonoBehaviour
{
    private float rotationValue;
    private AudioSource pushRock;
    private bool activated;
    private bool onRange;

    private bool isEnabled = true;

    /// <summary>
    /// The parent's world position before the starting offset is applied. Offsets are measured from
    /// it.
    /// </summary>
    private Vector3 root;
    
    public GameObject ladderTop;
    public GameObject ladderBot;
    /// <summary>
    /// The starting offset from the inspector, then the live offset along the parent's travel.
    /// </summary>
    public float distanceRoot;
    public Vector3 upPosition;
    public Vector3 downPosition;

    private void Awake()
    {
        pushRock = transform.parent.GetComponent<AudioSource>();
        // Recorded before the Translate below, so root is the zero-offset point.
        root = transform.parent.position;
        // The comparison is exact: only a starting value of 1 shows the top ladder, while 0 or 0.5
        // hide the top one.
        if(distanceRoot == 1)
        {
            ladderBot.SetActive(false);
        }
        else
        {
            ladderTop.SetActive(false);
        }
        // Moves along the parent's own x axis by the starting offset.
        transform.parent.Translate(new Vector3(distanceRoot, 0, 0));
    }

    // Update is called once per frame
    void Update()
    {
        // Once engaged, nothing here releases the block. The push ends only through a limit in
        // FixedUpdate.
        if(onRange && isEnabled)
        {
            if (!activated)
            {
                if(InputMaster.DownKeyActivate && PlayerMovement.controlsEnabled && GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.STANDING)
                {
                    //Ativar o bloco
                    GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.PUSH_PULL);
                    // Pushing speed is a tenth of full speed.
                    GameMaster.playerMovement.speed = (GameMaster.playerMovement.fullSpeed / 10);
                    Vector3 position = GameMaster.player.transform.position;
                    // Block x + 1 splits the sides. With the block at 5, a player at 5.4 is placed
                    // at 5 with pushDelta 1, and a player at 6.3 is placed at 7 with pushDelta -1.
                    if (GameMaster.player.transform.position.x < gameObject.transform.position.x + 1)
                    {
                        position.x = (gameObject.transform.position.x);
                        GameMaster.playerAnimations.pushDelta = 1;
                    }
                    else
                    {
                        position.x = (gameObject.transform.position.x + 2);
                        GameMaster.playerAnimations.pushDelta = -1;
                    }
                    GameMaster.player.transform.position = position;
                    activated = true;
                }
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
                // Keeps the random wobble near 270 degrees by biasing the turn back toward that
                // band once this object's z angle leaves 268 to 272.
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

                // Uses the player's horizontal velocity over the fixed step, so the block moves
                // exactly as far as the player walks.
                transform.parent.Translate(new Vector3(GameMaster.playerMovement.velocity.x, 0f, 0f) * Time.deltaTime);
                pushRock.volume = 1;
                // Offset along world x, e.g. root x 4 and parent at 4.7 give 0.7.
                distanceRoot = transform.parent.position.x - root.x;
                //terminar o movimento do bloco caso tenha passado do limite
                if (distanceRoot > 1 || distanceRoot < 0)
                {
                    distanceRoot = Mathf.Clamp(distanceRoot, 0, 1f);
                    // The block is pinned at the clamped end, with root's y and z.
                    transform.parent.position = new Vector3(root.x+distanceRoot, root.y, root.z);
                    // After the clamp the value is exactly 1 only at the upper limit. The lower
                    // limit of 0 shows the bottom ladder.
                    if(distanceRoot == 1)
                    {
                        ladderBot.SetActive(false);
                        ladderTop.SetActive(true);
                    }
                    else
                    {
                        ladderTop.SetActive(false);
                        ladderBot.SetActive(true);
                    }
                    if (activated)
                    {
                        // Returns the player straight to standing and restores full speed.
                        GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.STANDING);
                        GameMaster.playerMovement.speed = GameMaster.playerMovement.fullSpeed;
                        activated = false;
                    }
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
        // Only the player's own collider changes the in-range flag.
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

/*
 * A pull block that alternates between two cutscene objects each time it is dragged past a
 * threshold. The player engages and releases it with the activate key while in range. On engaging,
 * the player's speed drops to a fifth and they are snapped to the block's x. While a direction key
 * is held, FixedUpdate wobbles and slides the parent. It measures this object's x offset from its
 * start. wasUsed selects which threshold is watched. If false, pulling more than 0.4 to the left
 * enables the first cutscene. If true, moving back right of the start enables the second. Each
 * crossing ends the push, plays the settle sound and clears the in-range flag.
 */
using UnityEngine;

public class RuinPullDoorActivationFinal1 : MonoBehaviour
{
    private float rotationValue;
    private AudioSource pushRock;
    public AudioClip settle;
    private bool activated;
    private bool onRange;
    /// <summary>
    /// Selects which threshold FixedUpdate watches and flips each time one is crossed.
    /// </summary>
    private bool wasUsed;

    private bool isEnabled = true;


    /// <summary>
    /// Taken from this object rather than the parent. It moves with the parent and also shifts with
    /// the parent's rotation if it is offset from the parent's pivot.
    /// </summary>
    private Vector3 root;
    private float distanceRoot;

    public GameObject cutscene1;
    public GameObject cutscene2;

    private void Awake()
    {
        pushRock = transform.parent.GetComponent<AudioSource>();
        // The start point for both thresholds. It is never updated, so both thresholds are
        // measured from where the block was at load.
        root = transform.position;
        distanceRoot = 0;
    }

    // Update is called once per frame
    void Update()
    {
        if(onRange && isEnabled)
        {
            if (!activated)
            {
                if(InputMaster.DownKeyActivate && PlayerMovement.controlsEnabled && GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.STANDING)
                {
                    //Ativar o bloco
                    GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.PUSH_PULL);
                    // Pull speed is a fifth of full speed, e.g. 10 becomes 2.
                    GameMaster.playerMovement.speed = (GameMaster.playerMovement.fullSpeed / 5);
                    Vector3 position = GameMaster.player.transform.position;
                    // The player's x is set to the block's x, keeping their y and z.
                    position.x = gameObject.transform.position.x;
                    GameMaster.playerAnimations.pushDelta = -1;
                    GameMaster.player.transform.position = position;
                    activated = true;
                }
            }
            else if (InputMaster.DownKeyActivate && GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.PUSH_PULL)
            {
                //Deativar o bloco  
                GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.STANDING);
                GameMaster.playerMovement.speed = GameMaster.playerMovement.fullSpeed;
                Vector3 position = GameMaster.player.transform.position;
                position.x = gameObject.transform.position.x;
                // pushDelta is -1 while pulling and reset to 1 on release.
                GameMaster.playerAnimations.pushDelta = 1;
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

                // Moves the parent by the player's horizontal velocity over the fixed step.
                transform.parent.Translate(new Vector3(GameMaster.playerMovement.velocity.x, 0f, 0f) * Time.deltaTime);
                pushRock.volume = 1;
                // E.g. root x 20 and current x 19.5 give -0.5, which passes the -0.4 threshold
                // below.
                distanceRoot = transform.position.x - root.x;
                // There is no clamp, so the block stays wherever it was when the threshold was
                // crossed.
                if(!wasUsed)
                {
                    //terminar o movimento do bloco caso tenha passado do limite
                    if (distanceRoot < -0.4f)
                    {
                        if (activated)
                        {
                            // Unlike a key release, a threshold crossing moves the player into the
                            // push-end state.
                            GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.PUSH_END);
                            GameMaster.playerMovement.speed = GameMaster.playerMovement.fullSpeed;
                            activated = false;
                        }
                        // Clearing the flag blocks input until OnTriggerEnter fires again, so the
                        // player has to leave the trigger and re-enter it to pull once more.
                        onRange = false;
                        pushRock.volume = 0;
                        // PlayClipAtPoint plays the clip from a temporary source at this position,
                        // so it does not use the grinding source.
                        AudioSource.PlayClipAtPoint(settle, transform.position);
                        cutscene1.SetActive(true);
                        cutscene2.SetActive(false);
                        // From now on, only a return past the start point does anything.
                        wasUsed = true;
                    }
                }
                else
                {
                    //terminar o movimento do bloco caso tenha passado do limite
                    if (distanceRoot > 0f)
                    {
                        if (activated)
                        {
                            GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.PUSH_END);
                            GameMaster.playerMovement.speed = GameMaster.playerMovement.fullSpeed;
                            activated = false;
                        }
                        onRange = false;
                        pushRock.volume = 0;
                        AudioSource.PlayClipAtPoint(settle, transform.position);
                        cutscene1.SetActive(false);
                        cutscene2.SetActive(true);
                        // Re-arms the -0.4 threshold for the next pull.
                        wasUsed = false;
                    }
                }
            }
            else
            {
                // The grinding sound is heard only while a direction key is held during a push.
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

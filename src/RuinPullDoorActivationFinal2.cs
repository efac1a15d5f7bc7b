/*
 * A pull block that switches between two cutscene objects each time it is dragged past a
 * threshold, mirroring the left-side variant. The activate key engages and releases the block
 * while the player is in range. On engaging, the player's speed drops to a fifth and they are
 * snapped to the block's x. In FixedUpdate, a held direction key wobbles and slides the parent,
 * and this object's x offset from its start is measured. While wasUsed is false, moving more than
 * 0.4 to the right enables the first cutscene. While it is true, moving back left of the start
 * enables the second. Each crossing ends the push, plays the settle sound and clears the in-range
 * flag.
 */
using UnityEngine;

public class RuinPullDoorActivationFinal2 : MonoBehaviour
{
    private float rotationValue;
    private AudioSource pushRock;
    public AudioClip settle;
    private bool activated;
    private bool onRange;
    /// <summary>
    /// Selects which threshold FixedUpdate checks. It is toggled by each crossing.
    /// </summary>
    private bool wasUsed;

    private bool isEnabled = true;


    /// <summary>
    /// Read from this object rather than the parent, so rotation of the parent around its pivot can
    /// shift it too if the two are offset.
    /// </summary>
    private Vector3 root;
    private float distanceRoot;

    public GameObject cutscene1;
    public GameObject cutscene2;

    private void Awake()
    {
        pushRock = transform.parent.GetComponent<AudioSource>();
        // The fixed start point that both thresholds are measured against.
        root = transform.position;
        distanceRoot = 0;
    }

    // Update is called once per frame
    void Update()
    {
        if (onRange && isEnabled)
        {
            if (!activated)
            {
                if (InputMaster.DownKeyActivate && PlayerMovement.controlsEnabled && GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.STANDING)
                {
                    //Ativar o bloco
                    GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.PUSH_PULL);
                    // Pull speed is a fifth of full speed.
                    GameMaster.playerMovement.speed = (GameMaster.playerMovement.fullSpeed / 5);
                    Vector3 position = GameMaster.player.transform.position;
                    // The player is aligned with the block's x.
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
                // pushDelta goes back to 1 on release, after being -1 during the pull.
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
                // The wobble stays near 270 degrees: within 268 to 272 the turn is random either
                // way, and outside that band it leans back toward it.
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

                // Applies the player's horizontal velocity times the fixed step to the parent.
                transform.parent.Translate(new Vector3(GameMaster.playerMovement.velocity.x, 0f, 0f) * Time.deltaTime);
                pushRock.volume = 1;
                // E.g. root x 8 and current x 8.5 give 0.5, which is past the 0.4 threshold below.
                distanceRoot = transform.position.x - root.x;
                // No clamp follows, so the block keeps the position at which the threshold fired.
                if (!wasUsed)
                {
                    //terminar o movimento do bloco caso tenha passado do limite
                    if (distanceRoot > 0.4f)
                    {
                        if (activated)
                        {
                            // The push ends in the push-end state rather than standing.
                            GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.PUSH_END);
                            GameMaster.playerMovement.speed = GameMaster.playerMovement.fullSpeed;
                            activated = false;
                        }
                        // The player has to exit the trigger and enter it again before Update
                        // accepts input.
                        onRange = false;
                        pushRock.volume = 0;
                        // A temporary source plays the clip at this position, independent of the
                        // grinding source.
                        AudioSource.PlayClipAtPoint(settle, transform.position);
                        cutscene1.SetActive(true);
                        cutscene2.SetActive(false);
                        // Only a return to the left of the start now has an effect.
                        wasUsed = true;
                    }
                }
                else
                {
                    //terminar o movimento do bloco caso tenha passado do limite
                    if (distanceRoot < 0f)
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
                        // Re-arms the 0.4 threshold.
                        wasUsed = false;
                    }
                }
            }
            else
            {
                // Sound is silenced whenever no direction key is held or the block is not engaged.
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
        // Only the player's own collider toggles the in-range flag.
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

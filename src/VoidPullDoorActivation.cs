/*
 * A rock moved through a CharacterController on its parent. It falls under gravity, can be pushed
 * only in one direction and fires a cutscene once it is far enough from its start. Update engages
 * the rock only when the player is standing, presses activate, and faces the collider center from
 * the side that matches their facing. Pressing activate during the push releases it. FixedUpdate
 * applies gravity and the player's horizontal velocity, then moves the controller. It holds the
 * parent at the start x on the forbidden side, keeps the player one unit beside the center and
 * derives the real velocity from the displacement. That velocity drives the wobble and the sound
 * fade. Passing activationDistance disables the rock for good.
 */
using UnityEngine;

public class VoidPullDoorActivation : MonoBehaviour
{
    // How far horizontally should this rock be pushed before it is considered done. Should be equal horizontally to the point the player isn't able to push the rock anymore.
    // The scene trigger only triggers after this.
    [Tooltip("How far the rock must be pushed/pulled to activate.")]
    public float activationDistance;
    [Tooltip("The direction the player must push this to. It prevents movement on the other direction.")]
    public Direction direction;
    /// <summary>
    /// Found on the parent. FixedUpdate does nothing while it is disabled.
    /// </summary>
    private CharacterController controller;
    /// <summary>
    /// The y part accumulates gravity and the x part copies the player. After each move both are
    /// replaced by the measured displacement rate.
    /// </summary>
    private Vector3 velocity;
    [Tooltip("Gravity's acceleration.")]
    public float gravity;
    private float rotationValue;
    private AudioSource pushRock;
    [Tooltip("The sound that plays once the rock is done being pulled.")]
    public AudioClip settle;
    private bool activated;
    private bool onRange;

    private bool isEnabled = true;


    /// <summary>
    /// This object's world position at load. It is used for the wall limit and the activation
    /// distance.
    /// </summary>
    private Vector3 root;
    private float distanceRoot;
    [Tooltip("The cutscene that plays once the rock is done being pulled")]
    public GameObject cutscene;

    /// <summary>
    /// Its center is read without a null check, so this object's collider has to be a BoxCollider.
    /// </summary>
    private BoxCollider boxCollider;

    private void Awake()
    {
        velocity = Vector3.zero;
        controller = transform.parent.GetComponent<CharacterController>();
        pushRock = transform.parent.GetComponent<AudioSource>();
        root = transform.position;
        distanceRoot = 0;
        // The `as` cast gives null for any other collider type.
        boxCollider = GetComponent<Collider>() as BoxCollider;
    }

    // Update is called once per frame
    void Update()
    {
        if(onRange && isEnabled)
        {
            if (!activated)
            {
                // E.g. with the collider center at x 5, a player at x 3 must face RIGHT and a
                // player at x 7 must face LEFT.
                if(GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.STANDING && InputMaster.DownKeyActivate && PlayerMovement.controlsEnabled
                    && ((GameMaster.player.transform.position.x < transform.position.x + boxCollider.center.x && GameMaster.playerAnimations.direction == PlayerAnimations.TurnDirection.RIGHT)
                    || (GameMaster.player.transform.position.x > transform.position.x + boxCollider.center.x && GameMaster.playerAnimations.direction == PlayerAnimations.TurnDirection.LEFT)))
                {
                    //Ativar o bloco
                    GameMaster.playerMovement.PushStart(transform.position + boxCollider.center);
                    activated = true;
                }
            }
            else if (InputMaster.DownKeyActivate && GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.PUSH_PULL)
            {
                //Deativar o bloco  
                GameMaster.playerMovement.PushEnd();
                activated = false;
            }

        }
    }

    private void FixedUpdate()
    {
        if (controller.enabled)
        {
            // Gravity lowers y each step. The check below keeps y from ever going upward.
            velocity.y -= gravity * Time.deltaTime;
            if (velocity.y > 0)
            {
                velocity.y = 0;
            }
            if (activated)
            {
                velocity.x = GameMaster.playerMovement.velocity.x;
            }
            else
            {
                velocity.x = 0;
                // Eases the volume toward 0 by 20% of the gap each step, e.g. 1, then 0.8, then
                // 0.64.
                pushRock.volume = Mathf.Lerp(pushRock.volume, 0, 0.2f);
            }

            // Saved before Move so the real displacement can be measured afterwards.
            Vector3 pos = transform.position;
            controller.Move(velocity * Time.deltaTime);
            Vector3 parentPosition = transform.parent.position;
            //Limite na parede
            if (direction == Direction.LEFT && transform.position.x > this.root.x || direction == Direction.RIGHT && transform.position.x < this.root.x)
            {
                parentPosition.x = this.root.x;
            }
            // Keeps the rock on the z = 0 plane.
            parentPosition.z = 0;
            transform.parent.position = parentPosition;

            //Forçar o jogador a ficar na frente da pedra
            if (activated)
            {
                Vector3 position = GameMaster.player.transform.position;
                // The player is held one unit to the left or right of the collider center,
                // whichever side they are already on.
                if (GameMaster.player.transform.position.x < gameObject.transform.position.x + boxCollider.center.x)
                {
                    position.x = (gameObject.transform.position.x + boxCollider.center.x - 1);
                }
                else
                {
                    position.x = (gameObject.transform.position.x + boxCollider.center.x + 1);
                }
                GameMaster.player.transform.position = position;
            }
            
            // Real velocity after blocking and limits, e.g. 0.02 moved in a 0.02 step gives 1. A
            // grounded rock measures about 0 on y, so gravity does not pile up.
            velocity = (transform.position - pos) / Time.deltaTime;
            //Girar a pedra com base na velocidade horizontal
            if(activated)
            {
                // Speeds within 0.1 either way count as standing still.
                if(velocity.x > 0.1f || velocity.x < -0.1f)
                {
                    pushRock.volume = Mathf.Lerp(pushRock.volume, 1f, 0.2f);
                    // Near 0 degrees (above 358 or below 2) the turn is random in -0.5..0.5. From
                    // 2 to 180 it is negative, and otherwise positive, so the tilt leans back
                    // toward 0.
                    if (this.transform.rotation.eulerAngles.z < 2 || this.transform.rotation.eulerAngles.z > 358)
                    {
                        transform.parent.RotateAround(transform.parent.position, Vector3.forward, (-0.5f + Random.value * 1f));
                    }
                    else if (this.transform.rotation.eulerAngles.z < 180)
                    {
                        transform.parent.RotateAround(transform.parent.position, Vector3.forward, (-0.5f + Random.value * 0.5f));
                    }
                    else
                    {
                        transform.parent.RotateAround(transform.parent.position, Vector3.forward, (Random.value * 0.5f));
                    }
                }
                else
                {
                    pushRock.volume = Mathf.Lerp(pushRock.volume, 0f, 0.2f);
                }
                // Absolute offset, so either side counts, though the wall limit lets the rock move
                // only one way.
                distanceRoot = Mathf.Abs(transform.position.x - this.root.x);
                if (distanceRoot > activationDistance)
                {
                    GameMaster.playerMovement.PushEnd();
                    activated = false;
                    // Update's guard never passes again, and nothing here sets this back to true.
                    isEnabled = false;
                    onRange = false;
                    AudioSource.PlayClipAtPoint(settle, transform.position);
                    // Enables the cutscene object once.
                    cutscene.SetActive(true);
                }
            }
        }
    }

    private void OnTriggerEnter(Collider collider)
    {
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

    public enum Direction
    {
        LEFT,
        RIGHT
    }
}

/*
 * Sits on a child of a pushable object and drives the parent's CharacterController. When the
 * player is inside this trigger and presses Activate while standing or hiding, they enter
 * push-pull at a third of full speed. Pressing again, or leaving the trigger, restores standing
 * and full speed. Update reads input and toggles the grab. FixedUpdate applies gravity, copies the
 * player's horizontal velocity while grabbed, wobbles the parent's rotation, sets the scrape
 * volume and moves the controller.
 */
using UnityEngine;

public class ForestPushableActivation : MonoBehaviour
{
	private CharacterController controller;
	/// <summary>
	/// Carried between physics steps and rebuilt from the actual displacement after each move.
	/// </summary>
	private Vector3 velocity = Vector3.zero;
	public float gravity;
	private float rotationValue;
	
	private AudioSource pushRock;

	private bool activated;
	/// <summary>
	/// Set only by trigger events for the player's collider. Grab input is read only while this is
	/// true.
	/// </summary>
	private bool onRange;
	
	private float inputX;
	private bool inputReturn;
	/// <summary>
	/// Holds last frame's press, so a grab happens only on a frame where the press changes from
	/// false to true.
	/// </summary>
	private bool previousInputReturn;
	private bool isEnabled = true;

	private void Awake()
	{
		this.velocity = Vector3.zero;
		// Both components come from the parent, because this object only supplies the trigger.
		this.controller = this.transform.parent.GetComponent<CharacterController>();
		this.pushRock = this.transform.parent.GetComponent<AudioSource>();
	}
	
	private void Update()
	{
		this.inputX = Input.GetAxis("Horizontal");
		
		if (this.onRange)
		{
			// Reads true for a single frame per press, and is always false while player controls
			// are disabled.
			this.inputReturn = Input.GetButtonDown("Activate") && PlayerMovement.controlsEnabled;

			if (this.isEnabled)
			{
				if (!this.activated)
				{
					if (this.inputReturn && !this.previousInputReturn)
					{
						// Only a standing or hiding player can grab. A press in any other state is
						// ignored.
						if (GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.STANDING || GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.HIDING)
						{
							GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.PUSH_PULL);
							
							// Example: with fullSpeed 6, the player walks at 2 while pushing.
							GameMaster.playerMovement.speed = GameMaster.playerMovement.fullSpeed / 3;
							
							this.activated = true;
						}
					}
				}
				else
				{
					// Release also requires the player to still be in push-pull, so a state change
					// from elsewhere keeps activated set until the range check below clears it.
					if (this.inputReturn && GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.PUSH_PULL)
					{
						GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.STANDING);
						
						GameMaster.playerMovement.speed = GameMaster.playerMovement.fullSpeed;
						
						this.activated = false;
					}
				}
			}

			// Updated only while in range, so the last value read before leaving persists until
			// the player re-enters.
			this.previousInputReturn = this.inputReturn;
		}
	}

	private void FixedUpdate()
	{
		if (this.controller.enabled)
		{
			// moving
			this.velocity.y -= this.gravity * Time.deltaTime;

			if (this.velocity.y > 0)
			{
				this.velocity.y = 0;
			}

			if (this.activated)
			{
				if (this.inputX != 0)
				{
					// turn clockwise or counterclockwise
					if (this.transform.rotation.eulerAngles.z < 3f || this.transform.rotation.eulerAngles.z > 357f)
					{
						this.transform.parent.RotateAround(this.transform.parent.position, Vector3.forward, -0.5f + (Random.value * 1f));
					}
					else
					{
						if (this.transform.rotation.eulerAngles.z < 180f)
						{
							this.transform.parent.RotateAround(this.transform.parent.position, Vector3.forward, -0.5f + (Random.value * 0.5f));
						}
						else
						{
							this.transform.parent.RotateAround(this.transform.parent.position, Vector3.forward, (Random.value * 0.5f));
						}
					}
					
					// While the player is giving input, the rock matches the player's horizontal
					// velocity and the scrape plays at full volume. Without input, the rock stops
					// and the scrape is muted.
					this.velocity.x = GameMaster.playerMovement.velocity.x;
					
					this.pushRock.volume = 1f;
				}
				else
				{
					this.velocity.x = 0;
					
					this.pushRock.volume = 0f;
				}

				// Leaving the trigger while grabbed releases the player here, because Update stops
				// reading input once out of range.
				if (GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.PUSH_PULL)
				{
					if (!this.onRange)
					{
						GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.STANDING);

						GameMaster.playerMovement.speed = GameMaster.playerMovement.fullSpeed;

						this.activated = false;
					}
				}
			}
			else
			{
				// When not grabbed, the rock drifts at -3 units per second on x while airborne and
				// stops on x once grounded.
				if (this.controller.isGrounded)
				{
					this.velocity.x = 0;
					
					this.pushRock.volume = 0f;
				}
				else
				{
					this.velocity.x = -3;
					
					this.pushRock.volume = 0f;
				}
			}
			
			// Sampled before the move so that the measured velocity reflects any collision that
			// shortened it.
			Vector3 lastPosition = this.transform.position;
			
			this.controller.Move(this.velocity * Time.deltaTime);

			// fix z-axis
			this.transform.parent.position = new Vector3(this.transform.parent.position.x, this.transform.parent.position.y, 0);
			
			// Velocity becomes the actual displacement per second. Example: velocity.x 5 over a
			// 0.02 s step requests 0.1; if the controller is blocked after 0.05, velocity.x
			// becomes 2.5.
			this.velocity = (this.transform.position - lastPosition) / Time.deltaTime;
		}
	}

	private void OnTriggerEnter(Collider collider)
	{
		if (collider == GameMaster.player.GetComponent<Collider>())
		{
			this.onRange = true;
		}
	}
	
	private void OnTriggerExit(Collider collider)
	{
		if (collider == GameMaster.player.GetComponent<Collider>())
		{
			this.onRange = false;
		}
	}
}

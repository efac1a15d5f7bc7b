/*
 * Drives a block that the player grabs and drags along x with the activate key, and that falls as
 * a physics body once floor is missing under either side. Update toggles the grab while the player
 * is in range. FixedUpdate moves the parent's CharacterController with gravity and the player's x
 * velocity, keeps the player beside it, and checks the floor. After a fall, isEnabled and onRange
 * stay false, so the block cannot be grabbed again.
 */
using System;
using UnityEngine;

public class PushableActivation : MonoBehaviour
{
	private CharacterController controller;
	private Vector3 velocity;

	public float gravity;
	private float rotationValue;

	public AudioSource pushRock;
	public AudioClip fallSound;
	public GameObject particles1;
	public GameObject particles2;

	private bool activated;
	private bool onRange;

	public Mesh colliderMesh;

	private bool isEnabled = true;

	// Initialize variables.
	void Awake()
	{
		this.velocity = Vector3.zero;
		this.controller = transform.parent.GetComponent<CharacterController>();
	}

	void Update()
	{
		if (this.onRange && this.isEnabled)
		{
			// Push/Pull
			if (!this.activated)
			{
				if (GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.STANDING && InputMaster.DownKeyActivate && PlayerMovement.controlsEnabled)
				{
					// A grab starts only when the player faces the block, either standing left of
					// it and turned right, or standing right of it and turned left.
					if ((GameMaster.player.transform.position.x < transform.position.x && GameMaster.playerAnimations.direction == PlayerAnimations.TurnDirection.RIGHT) ||
						(GameMaster.player.transform.position.x > transform.position.x && GameMaster.playerAnimations.direction == PlayerAnimations.TurnDirection.LEFT))
					{
						GameMaster.playerMovement.PushStart(transform.position);
						this.activated = true;
					}
				}
			}
			else
			{
				if (InputMaster.DownKeyActivate && GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.PUSH_PULL)
				{
					GameMaster.playerMovement.PushEnd();
					this.activated = false;
				}
			}

		} 
	}

	void FixedUpdate()
	{
		if (controller.enabled)
		{
			this.velocity.y -= this.gravity * Time.deltaTime;
			// Velocity is never allowed upward, so the block only falls or rests.
			if (this.velocity.y > 0)  this.velocity.y = 0;

			if (this.activated)
			{
				this.velocity.x = GameMaster.playerMovement.velocity.x;
			}
			else 
			{
				this.velocity.x = 0;
				// A lerp by 0.2 keeps 80% of the volume each step, for example 1, 0.8, 0.64, so
				// the sound fades out.
				this.pushRock.volume = Mathf.Lerp(this.pushRock.volume, 0, 0.2f);
			}

			Vector3 oldPositon = transform.position;
			this.controller.Move(this.velocity * Time.deltaTime);
			transform.parent.position = new Vector3(transform.parent.position.x, transform.parent.position.y, 0);
			// Velocity is rebuilt from the actual displacement, so a blocked move does not keep
			// its old speed. This value is also passed to the rigidbody if the block falls.
			this.velocity = (transform.position - oldPositon)/Time.deltaTime;

			// Adjusting position and sound
			if (this.activated)
			{
				// Pull effect
				Vector3 playerPosition = GameMaster.player.transform.position;
				// The player is pinned one unit to whichever side they stand on. pushDelta is 1
				// when the player is on the left and -1 when on the right.
				if (GameMaster.player.transform.position.x < gameObject.transform.position.x)
				{
					playerPosition.x = gameObject.transform.position.x - 1;
					GameMaster.playerAnimations.pushDelta = 1;
				}
				else
				{
					playerPosition.x = gameObject.transform.position.x + 1;
					GameMaster.playerAnimations.pushDelta = -1;
				}
				GameMaster.player.transform.position = playerPosition;

				// Rotate sideways
				if (this.velocity.x > 0.1f || this.velocity.x < -0.1f)
				{
					this.pushRock.volume = 1;
					// Near upright (z under 2 or over 358 degrees) the wobble is a random step in
					// [-0.5, 0.5). When tilted, the step only turns back toward upright; for
					// example, at z 10 it lies in [-0.5, 0).
					if (this.transform.rotation.eulerAngles.z < 2 || this.transform.rotation.eulerAngles.z > 358)
						transform.parent.RotateAround(transform.parent.position, Vector3.forward, -0.5f + UnityEngine.Random.value*1);
					else if (this.transform.rotation.eulerAngles.z < 180)
						transform.parent.RotateAround(transform.parent.position, Vector3.forward, -0.5f + UnityEngine.Random.value*0.5f);
					else
						transform.parent.RotateAround(transform.parent.position, Vector3.forward, UnityEngine.Random.value*0.5f);
				}
				else
				{
					this.pushRock.volume = Mathf.Lerp(this.pushRock.volume, 0, 0.2f);
				}
			}

			// Checking floor position
			Vector3 right = transform.parent.position;
			right.x += this.controller.radius / 2;
			Vector3 left = transform.parent.position;
			left.x -= this.controller.radius / 2;
			// Rays start half the radius to each side of the centre and reach down a third of the
			// controller height. If either misses, the controller is switched off and a convex
			// MeshCollider and non-kinematic rigidbody take over, keeping the current velocity.
			if (!Physics.Raycast(right, Vector3.down, (this.controller.height / 3)) || !Physics.Raycast(left, Vector3.down, (this.controller.height / 3)))
			{
				this.controller.enabled = false;

				colliderMesh.RecalculateBounds();
				MeshCollider c = transform.parent.gameObject.AddComponent<MeshCollider>();
				c.sharedMesh = colliderMesh;
				c.convex = true;
				transform.parent.GetComponent<Rigidbody>().isKinematic = false;
				transform.parent.GetComponent<Rigidbody>().useGravity = true;
				transform.parent.GetComponent<Rigidbody>().velocity = this.velocity;

				// An active grab is closed with PushEnd before the block is retired.
				if (this.activated)
				{
					GameMaster.playerMovement.PushEnd();
					this.activated = false;
				}

				this.isEnabled = false;
				this.onRange = false;
			}
		}
	}

	// Cheking player proximity.
	void OnTriggerEnter(Collider collider)
	{
		if (collider == GameMaster.player.GetComponent<Collider>())
		{
			this.onRange = true;
		}
	}
	void OnTriggerExit(Collider collider)
	{
		if (collider == GameMaster.player.GetComponent<Collider>())
		{
			this.onRange = false;
		}
	}

	void OnDisable()
	{
		// Both particle systems stop emitting whenever this component is disabled.
		this.particles1.GetComponent<ParticleSystem>().emissionRate = 0;
		this.particles2.GetComponent<ParticleSystem>().emissionRate = 0;
	}
}

/*
 * Drives the player's Animator from the movement state each frame, plays scripted animations by
 * name, turns the body to face left, right or front, and plays footstep, landing and ladder
 * sounds. Update reads GameMaster.playerMovement every frame and writes animator parameters from
 * it. Scripted and idle animations share one pattern: an integer parameter is set briefly and put
 * back to 0, so its transition fires once. The randomAnimationsAllowed flag links them: Animate
 * clears it while a scripted animation runs, and the idle loop checks it before picking a variant.
 */
using UnityEngine;
using System.Collections;

public class PlayerAnimations : MonoBehaviour 
{
	/// <summary>
	/// LAST_DIRECTION is a request to Turn, which swaps it for the stored lastDirection instead of
	/// treating it as a facing.
	/// </summary>
	public enum TurnDirection {LEFT, RIGHT, FRONT, LAST_DIRECTION};
	public TurnDirection direction;
	public TurnDirection lastDirection;
	/// <summary>
	/// Share of a full turn added per second; 4 finishes a turn in about a quarter second.
	/// </summary>
	public float turnRate;

	/// <summary>
	/// Multiplier from horizontal velocity to the PushX target while pushing or pulling.
	/// </summary>
	public int pushDelta;
	float pushX;

	/// <summary>
	/// Set only during the first half of a turn; TurnCoroutine ignores new turns while it is true.
	/// </summary>
	public bool turning;

	Animator animator;

	public bool playingSong;
	public bool randomAnimationsAllowed = true;
	public float minRandomAnimationTime;
	public float maxRandomAnimationTime;
	/// <summary>
	/// Idle variants are numbered from 1 to this value, because 0 on the parameter means no idle is
	/// requested.
	/// </summary>
	public int numRandomAnimations;
	
	[System.Serializable]
	public class FootstepGroup
	{
		public string name;
		public AudioClip[] footsteps;
	}
	
	public FootstepGroup[] footstepGroups;
	public FootstepGroup[] crouchFootsteps;
	public FootstepGroup[] fallFootsteps;
	public FootstepGroup ladderGroup;
	
	//These three are the ones that are actually referenced
	FootstepGroup currentFootsteps;
	FootstepGroup currentCrouch;
	FootstepGroup currentFall;

	public GameObject instrumentObject;




	void Awake()
	{
		GameMaster.playerAnimations = this;
		// Seeding lastDirection with the starting facing gives a Turn(LAST_DIRECTION) a real
		// target before any turn has happened.
		lastDirection = direction;
		turning = false;

		animator = GetComponentInChildren<Animator>();

		// Each of the three footstep arrays needs at least one entry, or indexing here throws and
		// Awake stops before the idle loop is scheduled.
		currentFootsteps = footstepGroups[0];
		currentCrouch = crouchFootsteps[0];
		currentFall = fallFootsteps[0];

		// One call is enough, because PlayRandomAnimation schedules its own next run every time it
		// fires.
		Invoke("PlayRandomAnimation", Random.Range(minRandomAnimationTime, maxRandomAnimationTime));
	}

	void Update()
	{
		// While pushing, PushX eases 5% per frame toward velocity.x times pushDelta; with velocity
		// 2, pushDelta 3 and PushX at 0, the next frame gives 0.3.
		if(GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.PUSH_PULL )
		{
			animator.SetFloat("PushX", 				                        Mathf.Lerp(animator.GetFloat("PushX"), GameMaster.playerMovement.velocity.x * pushDelta, 0.05f));
			animator.SetFloat("XVelocity", 0);
		}
		else if(GameMaster.playerMovement.playerState != PlayerMovement.PlayerState.PUSH_END)
		{
			// XVelocity eases 10% per frame toward the real velocity, so 0 moving toward 4 becomes
			// 0.4. In PUSH_END neither branch runs, so both parameters keep their last values.
			animator.SetFloat("XVelocity",                                  Mathf.Lerp(animator.GetFloat("XVelocity"), GameMaster.playerMovement.velocity.x, 0.1f));
			animator.SetFloat("PushX", 0);
		}
		
		// Vertical velocity goes in unsmoothed, so falls and jumps react on the same frame.
		animator.SetFloat("YVelocity",					                    GameMaster.playerMovement.velocity.y);

		//Crouch state is overriden by turning (it reverses it when over)
		if(GameMaster.playerMovement.playerState != PlayerMovement.PlayerState.TURNING)
			animator.SetBool("Crouching",					                GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.CROUCHING);

		animator.SetBool("PushPull",					                    GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.PUSH_PULL || GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.PUSH_START);
		animator.SetBool("Falling",					                        GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.FALLING);
		animator.SetBool("Landing",					                        GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.LANDING);
		animator.SetBool("LandingHard",					                    GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.LANDING_HARD);
		animator.SetBool("ClimbingLedge",					                GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.CLIMBING_LEDGE);
		animator.SetBool("ClimbingLedgeMedium",                             GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.CLIMBING_LEDGE_MEDIUM);

		if(GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.CLIMBING_LADDER || GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.CLIMBING_LADDER_START || GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.CLIMBING_LADDER_MID)
		{
			animator.SetBool("Climbing", true);
			
			// Speed 0 on CLIMBING_LADDER freezes every layer of the Animator mid-pose, while the
			// start and mid states play normally. The else branch puts speed back to 1, so the
			// character does not stay frozen after leaving the ladder.
			if(GameMaster.playerMovement.playerState != PlayerMovement.PlayerState.CLIMBING_LADDER)
				animator.speed = 1;
			else
				animator.speed = 0;
		}
		else
		{
			animator.SetBool("Climbing", false);
			animator.speed = 1;
		}

		animator.SetBool("PlayingSongReady",				                GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.PLAYING_SONG );
		animator.SetBool("Hiding",									ShadowEventMaster.isHiding);
	}
	
	//The default name will be SpecialAnimation1,2 and 3 : playable animations Hide, Pull and SongPlay (tentative)
	public void Animate(string animationName, float duration)
	{
		// Each call starts its own coroutine, so two calls made close together run side by side.
		StartCoroutine(AnimateCoroutine(animationName, duration));
	}
	
	IEnumerator AnimateCoroutine(string animationName, float duration)
	{
		// Idle animations are held off until the sequence below ends; for FailingHard with
		// duration 2 that is about 2.2 seconds.
		randomAnimationsAllowed = false;

		//FailingHard -> Hm weirdness...
		if(animationName == "FailingHard")
		{
			// Two-step sequences set a value for 0.1 s to enter the animation, hold 0 for
			// duration, then pulse -1 for 0.1 s so the Animator can leave it.
			animator.SetInteger("PlaySpecialAnimation", 1);
			yield return new WaitForSeconds(0.1f);
			animator.SetInteger("PlaySpecialAnimation", 0);
			yield return new WaitForSeconds(duration);
			animator.SetInteger("PlaySpecialAnimation", -1);
			yield return new WaitForSeconds(0.1f);
			animator.SetInteger("PlaySpecialAnimation", 0);
		}
		//PlayingSong
		else if(animationName == "PlayingSongReady")
		{
			// Unlike the others, the exit here uses its own value, 3, instead of -1.
			animator.SetInteger("PlaySpecialAnimation", 2);
			yield return new WaitForSeconds(duration);
			animator.SetInteger("PlaySpecialAnimation", 3);
			yield return new WaitForSeconds(0.1f);
			animator.SetInteger("PlaySpecialAnimation", 0);
		}
		//PlayingSourPlaying
		else if(animationName == "PlayingSong")
		{
			// This one holds a bool for the whole duration instead of pulsing the integer.
			animator.SetBool("PlayingSong", true);
			yield return new WaitForSeconds(duration);
			animator.SetBool("PlayingSong", false);
		}
		//Rising
		else if(animationName == "Rising")
		{
			animator.SetInteger("PlaySpecialAnimation", 4);
			yield return new WaitForSeconds(0.1f);
			animator.SetInteger("PlaySpecialAnimation", 0);
			yield return new WaitForSeconds(duration);
			animator.SetInteger("PlaySpecialAnimation", -1);
			yield return new WaitForSeconds(0.1f);
			animator.SetInteger("PlaySpecialAnimation", 0);
		}
		//SittingDown
		else if(animationName == "Sitting")
		{
			animator.SetInteger("PlaySpecialAnimation", 5);
			yield return new WaitForSeconds(0.1f);
			animator.SetInteger("PlaySpecialAnimation", 0);
		}
		//Writing
		else if(animationName == "Writing")
		{
			animator.SetInteger("PlaySpecialAnimation", 6);
			yield return new WaitForSeconds(0.1f);
			animator.SetInteger("PlaySpecialAnimation", 0);
		}
		//Fear
		else if(animationName == "Fear")
		{
			animator.SetInteger("PlaySpecialAnimation", 7);
			yield return new WaitForSeconds(0.1f);
			animator.SetInteger("PlaySpecialAnimation", 0);
		}
		//Drop "ground" objects (e.g; step on an egg)
		else if(animationName == "Waters")
		{
			animator.SetInteger("PlaySpecialAnimation", 8);
			yield return new WaitForSeconds(0.1f);
			animator.SetInteger("PlaySpecialAnimation", 0);
		}
		//Smooth failing state (cutscene)
		else if(animationName == "Faint")
		{
			animator.SetInteger("PlaySpecialAnimation", 9);
			yield return new WaitForSeconds(0.1f);
			animator.SetInteger("PlaySpecialAnimation", 0);
		}
		//Falls into the ground and stays there pretty much.
		else if(animationName == "Sink")
		{
			animator.SetInteger("PlaySpecialAnimation", 10);
			yield return new WaitForSeconds(0.1f);
			animator.SetInteger("PlaySpecialAnimation", 0);
		}
		//Standing wierd failing
		else if(animationName == "FailingHard2")
		{
			animator.SetInteger("PlaySpecialAnimation", 11);
			yield return new WaitForSeconds(0.1f);
			animator.SetInteger("PlaySpecialAnimation", 0);
		}
		//Nick looking up
		else if(animationName == "Looking")
		{
			animator.SetInteger("PlaySpecialAnimation", 12);
			yield return new WaitForSeconds(0.1f);
			animator.SetInteger("PlaySpecialAnimation", 0);
			yield return new WaitForSeconds(duration);
			animator.SetInteger("PlaySpecialAnimation", -1);
			yield return new WaitForSeconds(0.1f);
			animator.SetInteger("PlaySpecialAnimation", 0);
		}
		//Nick with orange hair faiting smoothly in position
		else if(animationName == "FailingStanding")
		{
			animator.SetInteger("PlaySpecialAnimation", 13);
			yield return new WaitForSeconds(0.1f);
			animator.SetInteger("PlaySpecialAnimation", 0);
			yield return new WaitForSeconds(duration);
			animator.SetInteger("PlaySpecialAnimation", -1);
			yield return new WaitForSeconds(0.1f);
			animator.SetInteger("PlaySpecialAnimation", 0);
		}
		//PlayerEntering cage pulled up
		//Nick in front of the cage
		else if(animationName == "Gaiola01")
		{
			animator.SetInteger("PlaySpecialAnimation", 14);
			yield return new WaitForSeconds(0.1f);
			animator.SetInteger("PlaySpecialAnimation", 0);
		}
		//Nick in front of the cage hitting it 
		else if(animationName == "Gaiola02")
		{
			animator.SetInteger("PlaySpecialAnimation", 15);
			yield return new WaitForSeconds(0.1f);
			animator.SetInteger("PlaySpecialAnimation", 0);
		}
		else if(animationName == "GiveInstrument")
		{
			animator.SetInteger("PlaySpecialAnimation", 16);
			yield return new WaitForSeconds(0.1f);
			animator.SetInteger("PlaySpecialAnimation", 0);
			yield return new WaitForSeconds(duration);
			animator.SetInteger("PlaySpecialAnimation", -1);
			yield return new WaitForSeconds(0.1f);
			animator.SetInteger("PlaySpecialAnimation", 0);
		}
		else if(animationName == "GetInstrument")
		{
			animator.SetInteger("PlaySpecialAnimation", 17);
			yield return new WaitForSeconds(0.1f);
			animator.SetInteger("PlaySpecialAnimation", 0);
			yield return new WaitForSeconds(duration);
			animator.SetInteger("PlaySpecialAnimation", -1);
			yield return new WaitForSeconds(0.1f);
			animator.SetInteger("PlaySpecialAnimation", 0);
		}
		else
			Debug.LogError("Animation " + animationName + " isn't supported or implemented.");

		// An unknown name logs an error and reaches this line in the same call, so idles are
		// re-enabled straight away.
		randomAnimationsAllowed = true;
	}
	
	//Sadly the mirroring horizontal/vertical sorely interferes with the animations so I resorted to using scale instead..again..
	public void Turn(TurnDirection newDirection)
	{
		// The stored lastDirection is read here before TurnCoroutine overwrites it with the
		// current facing.
		if(newDirection == TurnDirection.LAST_DIRECTION)
			StartCoroutine(TurnCoroutine(lastDirection));
		else
			StartCoroutine(TurnCoroutine(newDirection));
	}

	/// <summary>
	/// With turnRate 4 at 60 fps, progress grows about 0.067 per frame, reaching 0.5 after 8 frames
	/// and 1 after 15.
	/// </summary>
	IEnumerator TurnCoroutine(TurnDirection newDirection)
	{
		//Checking for multiple calls
		if(!turning)
		{
			turning = true;
			
			// Turning to the facing already held makes lastDirection equal to direction.
			lastDirection = direction;
			direction = newDirection;
			float progress = 0;
			
			//We need two rotations so we can slerp between them
			Quaternion currentRotation = transform.rotation;
			// Only the yaw is replaced: 270 for right, 90 for left, 180 for front; pitch and roll
			// are kept.
			Quaternion targetRotation = currentRotation;
			
			//Rotation to the direction in quaternion
			if(direction == TurnDirection.RIGHT)
				targetRotation.eulerAngles = new Vector3(currentRotation.eulerAngles.x, 270, currentRotation.eulerAngles.z);
			else if(direction == TurnDirection.LEFT)
 				targetRotation.eulerAngles = new Vector3(currentRotation.eulerAngles.x, 90, currentRotation.eulerAngles.z);
   		     	else
   			 	targetRotation.eulerAngles = new Vector3(currentRotation.eulerAngles.x, 180, currentRotation.eulerAngles.z);
   		
			//Progress from 0 to 0.5: goes from current rotation to 0 rotation
			while(progress < 0.5f)
			{
				progress += Time.deltaTime * turnRate;
				// Both loops lerp between the same two rotations, so the 0.5 split only marks when
				// turning clears; Quaternion.Lerp clamps progress above 1, so the last step lands
				// exactly on the target.
				transform.rotation = Quaternion.Lerp(currentRotation, targetRotation, progress);
			
				yield return null;
			}
		
			// Clearing the flag here lets a new Turn start during the second half; this loop then
			// sees direction change and stops, and the new turn lerps from the partly turned
			// rotation.
			turning = false;
		
			//Progress from 0.5 to 1: goes from 0 rotation to target rotation
			while(progress < 1)
			{
				progress += Time.deltaTime * turnRate;
				transform.rotation = Quaternion.Lerp(currentRotation, targetRotation, progress);
	   		        
				yield return null;
   		        
				//conditional for multiple calls
				if(direction != newDirection)
					break;
			}
		}

		else{yield return null;}
	}

	//Triggered by Invoke()
	void PlayRandomAnimation()
	{
		// Idles play only while standing, with controls enabled and no scripted animation running;
		// otherwise this tick is skipped.
		if(GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.STANDING && PlayerMovement.controlsEnabled && randomAnimationsAllowed)
		{
			// The integer Random.Range excludes its upper bound, so numRandomAnimations 3 picks 1,
			// 2 or 3.
			int animationToPlay = Random.Range(1, numRandomAnimations + 1);
			animator.SetInteger("PlayRandomAnimation", animationToPlay);
			
			//1 tick startup per frame -- 30 FPS mode; 0.1f makes sure animation switches
			Invoke("ResetRandomAnimation", 0.1f);
		}
		
		// The next run is scheduled whether or not an idle played, which keeps the loop going for
		// the object's lifetime.
		Invoke("PlayRandomAnimation", Random.Range(minRandomAnimationTime, maxRandomAnimationTime));
	}
	
	//Triggered by Invoke()
	void ResetRandomAnimation()
	{
		animator.SetInteger("PlayRandomAnimation", 0);
	}

	/// <summary>
	/// The name is looked up separately in each list. A list with no match keeps its current group
	/// and logs its own error, while the other lists still switch.
	/// </summary>
	public void ChangeFootstepGroup(string newGroupName)
	{
		bool validGroup = false;
		bool validCrouch = false;
		bool validLand = false;
		
		foreach(FootstepGroup group in footstepGroups)
		{
			if(group.name == newGroupName)
			{
				currentFootsteps = group;
				validGroup = true;
				break;
			}
		}
		
		foreach(FootstepGroup group in crouchFootsteps)
		{
			if(group.name == newGroupName)
			{
				currentCrouch = group;
				validCrouch = true;
				break;
			}
		}
		
		foreach(FootstepGroup group in fallFootsteps)
		{
			if(group.name == newGroupName)
			{
				currentFall = group;
				validLand = true;
				break;
			}
		}
		
		if(!validGroup)
			Debug.LogError("Footstep group " + newGroupName + " does not exist.");
		
		if(!validCrouch)
			Debug.LogError("Crouch group " + newGroupName + " does not exist.");
		
		if(!validLand)
			Debug.LogError("Land group " + newGroupName + " does not exist.");
	}

	public void PlayFootstep()
	{
		// Steps sound only while moving faster than 0.1 horizontally in either direction.
		if(GameMaster.playerMovement.velocity.x > 0.1f || GameMaster.playerMovement.velocity.x < -0.1f)
		{
			// Empty clip lists are skipped; Random.Range excludes the length, so the index stays
			// valid.
			if(currentFootsteps.footsteps.Length > 0)
				AudioSource.PlayClipAtPoint(currentFootsteps.footsteps[Random.Range(0, currentFootsteps.footsteps.Length)], transform.position);
		}
	}

	public void PlayCrouch()
	{
		if(GameMaster.playerMovement.velocity.x > 0.1f || GameMaster.playerMovement.velocity.x < -0.1f)
		{
			if(currentCrouch.footsteps.Length > 0)
				AudioSource.PlayClipAtPoint(currentCrouch.footsteps[Random.Range(0, currentCrouch.footsteps.Length)], transform.position);
		}
	}

	public void PlayLand()
	{	
		// Unlike steps, landing plays regardless of horizontal speed.
		if(currentFall.footsteps.Length > 0)
			AudioSource.PlayClipAtPoint(currentFall.footsteps[Random.Range(0, currentFall.footsteps.Length)], transform.position);
	}

	public void PlayLadder(int stop)
	{
		if(ladderGroup.footsteps.Length > 0)
			AudioSource.PlayClipAtPoint(ladderGroup.footsteps[Random.Range(0, ladderGroup.footsteps.Length)], transform.position);
		
		// A stop value of 1 also hands control back to PlayerMovement.LadderRecover after the
		// sound.
		if(stop == 1)
			GameMaster.playerMovement.LadderRecover();
	}
	
	public void ToggleInstrument()
	{
		// instrumentObject is filled in by PlayerInstrument.Start and stays null until then.
		instrumentObject.SetActive(!instrumentObject.activeSelf);
	}
}

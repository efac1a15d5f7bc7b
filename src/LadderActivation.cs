/*
 * Lets the player get onto a ladder by holding up or down inside its trigger, and drops them off
 * once their feet pass the top or bottom pivot. Awake caches heights from two child arrows and
 * then deletes them, so OnTriggerStay works only from stored values. After a drop-off, isEnabled
 * stays false until both direction keys are released.
 */
using System;
using UnityEngine;

public class LadderActivation : MonoBehaviour
{

	/// <summary>
	/// World heights of the higher (up) and lower (down) arrow and of the grab point under each,
	/// fixed in Awake.
	/// </summary>
	private float upPivot;
	private float upGrabPoint;
	private float downPivot;
	private float downGrabPoint;

	[Tooltip("Top grap point offset.")]
	public float topOffset;
	[Tooltip("Bottom grap point offset.")]
	public float bottomOffset;
	[Tooltip("Distance from Z the player will snap to.")]
	public float zOffset;

	private bool isEnabled = true;

	// Locating the ladder array in between arrows.
	void Awake()
	{
		Transform arrow1 = transform.GetChild(0);
		Transform arrow2 = transform.GetChild(1);

		// Whichever arrow is higher becomes the top, so the two children may be placed in either
		// order.
		if (arrow1.position.y < arrow2.position.y)
		{
			this.upPivot = arrow2.position.y;
			this.upGrabPoint = arrow2.GetChild(0).position.y;
			this.downPivot = arrow1.position.y;
			this.downGrabPoint = arrow1.GetChild(0).position.y; 
		}
		else
		{
			this.upPivot = arrow1.position.y;
			this.upGrabPoint = arrow1.GetChild(0).position.y;
			this.downPivot = arrow2.position.y;
			this.downGrabPoint = arrow2.GetChild(0).position.y; 
		}

		// The grab points go with their arrows, so only the cached heights remain.
		Destroy(arrow1.GetChild(0).gameObject);
		Destroy(arrow2.GetChild(0).gameObject);
		Destroy(arrow1.gameObject);
		Destroy(arrow2.gameObject);
	}

	// Action when player stays inside ladder trigger.
	void OnTriggerStay(Collider collider)
	{
		if (isEnabled)
		{
			if (InputMaster.HoldKeyUp || InputMaster.HoldKeyDown)
			{
				if (collider == GameMaster.player.GetComponent<Collider>())
				{
					if (GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.STANDING)
					{
						// Below the ladder origin only up starts a climb, and above it only down.
						// For example, downGrabPoint 1, collider height 2 and bottomOffset 0.1
						// give a target y of 1 + 1 + 0.1 = 2.1.
						if (GameMaster.player.transform.position.y < transform.position.y && InputMaster.HoldKeyUp)
						{
							Vector3 targetPosition = transform.position;
							targetPosition.y = downGrabPoint + GameMaster.player.GetComponent<Collider>().bounds.size.y/2 + bottomOffset;
							targetPosition.z += zOffset;
							GameMaster.playerMovement.ClimbLadder(targetPosition);
						}
						else if (GameMaster.player.transform.position.y > transform.position.y && InputMaster.HoldKeyDown)
						{
							Vector3 targetPosition = transform.position;
							targetPosition.y = upGrabPoint - GameMaster.player.GetComponent<Collider>().bounds.size.y/2 + topOffset;
							targetPosition.z += zOffset;
							GameMaster.playerMovement.ClimbLadder(targetPosition);
						}
					}
				}       
			}

			// Leaving the ladder from top or bottom.
			if (collider == GameMaster.player.GetComponent<Collider>() && (GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.CLIMBING_LADDER || GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.CLIMBING_LADDER_MID))
			{
				// Feet height is the player y minus half the controller height. Crossing either
				// pivot ends the climb and puts z back to 0.
				if ((GameMaster.player.transform.position.y - GameMaster.playerMovement.controller.height/2) > upPivot || (GameMaster.player.transform.position.y - GameMaster.playerMovement.controller.height/2) < downPivot)
				{
					this.isEnabled = false;
					Vector3 targetPosition = GameMaster.player.transform.position;
					targetPosition.z = 0;
					GameMaster.playerMovement.LeaveLadder(targetPosition);
				}
			}
		}
		else
		{
			if (!InputMaster.HoldKeyUp && !InputMaster.HoldKeyDown)
			{
				this.isEnabled = true;
			}
		}   
	}
}

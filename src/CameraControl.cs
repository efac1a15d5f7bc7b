using UnityEngine;
using System.Collections;

/// <summary>
/// Camera behaviour is a stack of states. The last entry in state drives FixedUpdate, and removing
/// it restores the one below.
/// </summary>
public class CameraControl : MonoBehaviour 
{
	[Tooltip("Camera distance from player.")]public Vector3 distance;
	[Tooltip("How much the player's movement influences the camera.")]public Vector2 velocityWeights;
	[Range(0,1)][Tooltip("Speed to fully use the velocity weights.")]public float velocityTimeSpeed;
	Vector2 velocityWeightsResult;
	[HideInInspector]public float shakeIntensity;
	Vector3 overviewPosition;
	float leftBound;
	float rightBound;

	[Tooltip("Static base state, for scenes that don't have the camera following the player.")]public bool baseStatic;

	public enum CameraState {FOLLOWING, FOCUSING, OVERVIEWING, STATIC, FOLLOWING_BOUNDS};

	public static bool bloomEnabled;
	public static bool blurEnabled;
	public string direction;

	ArrayList state;


	void Awake () 
	{
		GameMaster.mainCamera = this.gameObject;

		state = new ArrayList();

		if(baseStatic)
			state.Add(CameraControl.CameraState.STATIC);
		else
		{
			state.Add(CameraControl.CameraState.FOLLOWING);
			CameraReset();
		}
	}

	void FixedUpdate()
	{
		if(GameMaster.player != null)
		{
			// Entries are boxed CameraState values in an ArrayList.
			switch((CameraControl.CameraState)state[state.Count-1])
			{
			//While overviewing, we want to maintain the current position of the camera
			//We use a smooth function because we don't want snapping
			//From the current point to ~3% of the time to the distance we want to travel
			//Also had to add shakes in this state
			case CameraControl.CameraState.OVERVIEWING:
				 // Moves 3% of the remaining gap each physics step. This is exponential easing, so
				 // the camera approaches the target without ever snapping to it.
				 gameObject.transform.position = Vector3.Lerp(gameObject.transform.position, (overviewPosition + (Random.insideUnitSphere * shakeIntensity)), 0.03f);
   			     break;
   			
			case CameraControl.CameraState.FOCUSING:
				//The camera will already be focusing, there is no need to do anything here per frame
   		     	break;
   			
   			case CameraControl.CameraState.FOLLOWING:
				//velocityWeightsResult is used to smoothly interpolate velocity into effect
   		     	velocityWeightsResult = Vector2.Lerp(velocityWeightsResult, new Vector2(GameMaster.playerMovement.velocity.x * velocityWeights.x, GameMaster.playerMovement.velocity.y * velocityWeights.y), velocityTimeSpeed);

				// The z position comes straight from distance.z, not from the player. Shake
				// jitters all three axes.
				gameObject.transform.position = Vector3.Lerp(gameObject.transform.position, new Vector3(GameMaster.player.transform.position.x + distance.x + velocityWeightsResult.x, (GameMaster.player.transform.position.y) + distance.y + velocityWeightsResult.y, distance.z) + (Random.insideUnitSphere * shakeIntensity) , 0.1f );
   		     	break;
   			
   			case CameraControl.CameraState.FOLLOWING_BOUNDS:
				Vector3 desiredPosition = new Vector3(GameMaster.player.transform.position.x + distance.x, GameMaster.player.transform.position.y + distance.y, distance.z);
				
				// Only x is clamped. Vertical follow stays free.
				if(desiredPosition.x < leftBound)
					desiredPosition.x = leftBound;
				else if(desiredPosition.x > rightBound)
					desiredPosition.x = rightBound;
				
				//Add screen shake
   				desiredPosition += Random.insideUnitSphere * shakeIntensity;
				
				//Transaction camera
				gameObject.transform.position = Vector3.Lerp(gameObject.transform.position, desiredPosition, 0.1f);

   		     	break;
   			
   			case CameraControl.CameraState.STATIC:
				//Do nothing, camera will not be following the player.
   			    break;
   			
					default:
						break;
			}
		}
	}
	
	//Focusing means to bring the camera to some point for a certain amount of time, e.g: entering a house, a chest being opened, anything
	//To remain still after the focus animation (both are coroutines at the moment so the camera can re-focus if need be)
	//We might want screenshakes to occur during
	public void FocusCamera(float moveTime, float stillTime, Vector3 focusPosition)
	{
		StartCoroutine(BeginFocus(moveTime, stillTime, focusPosition));
	}

	/// <summary>
	/// Pushes FOCUSING so FixedUpdate leaves the transform to this coroutine until the matching
	/// entry is removed.
	/// </summary>
	IEnumerator BeginFocus(float moveTime, float stillTime, Vector3 focusPosition)
	{
		state.Add(CameraControl.CameraState.FOCUSING);

		Vector3 priorPosition = transform.position;

		float progress = 0;
		float time = 1;

		//Move camera to the desired point
		while(time > 0)
		{
			//Sinusoid function
			progress =  0.5f + Mathf.Cos(time * Mathf.PI) / 2;
			
			//Get current position percentage between both points
			Vector3 currentPosition = Vector3.Lerp(priorPosition, focusPosition, progress);
			
			//Transaction camera
			gameObject.transform.position = Vector3.Lerp(currentPosition, (currentPosition + (Random.insideUnitSphere * shakeIntensity)) , 0.1f);
			
			yield return null;
			
			//moveTime seconds to the range (0,1) multiplied by the desired animation speed	
			time -= Time.deltaTime / moveTime;
		}

		//Remain still for stillTime secs
		time = stillTime;

		while(time > 0)
		{
			gameObject.transform.position = Vector3.Lerp(focusPosition, (focusPosition + (Random.insideUnitSphere * shakeIntensity)) , 0.1f);

			yield return null;

			time -= Time.deltaTime;
		}
		
		// Removes the last FOCUSING entry, not the top one. States pushed during the focus stay in
		// place.
		state.RemoveAt(state.LastIndexOf(CameraControl.CameraState.FOCUSING));
	}

	//Overview camera is used to analyze the level around the player, it remains still, only following the player, similar to FOLLOWING_BOUNDS state
	//Application: camera pans out and let's the player see the surroundings when looking down on the henhouse
	public void StartOverview(Vector3 ovPosition)
	{
		state.Add(CameraControl.CameraState.OVERVIEWING);
		overviewPosition = ovPosition;
	}

	public void StopOverview()
	{
		// Throws if no OVERVIEWING is on the stack, because LastIndexOf returns -1.
		state.RemoveAt(state.LastIndexOf(CameraControl.CameraState.OVERVIEWING));
	}

	//Shakes the camera according to a certain intensity and duration
	//It's awesome although it is not really noticeable
	public void ShakeCamera(float intensity, float duration)
	{
		StartCoroutine(CameraShake(intensity, duration));
	}

	IEnumerator CameraShake(float intensity, float duration)
	{
		// Shakes add up. Two overlapping shakes of 0.2 give 0.4, and each subtracts only its own
		// amount when it ends.
		shakeIntensity += intensity;
		
		yield return new WaitForSeconds(duration);
		
		shakeIntensity -= intensity;
	}

	//Bounds the camera to right and left points, useful for constricted scenes
	public void SetBounds(float newLeftBound, float newRightBound)
	{
		leftBound = newLeftBound;
		rightBound = newRightBound;
		// Bounds must satisfy left <= right. Otherwise the clamp always lands on leftBound.
		state.Add(CameraControl.CameraState.FOLLOWING_BOUNDS);
	}

	//Removes the bounds, allows camera to smoothly transaction to original position
	public void RemoveBounds()
	{
		state.RemoveAt(state.LastIndexOf(CameraControl.CameraState.FOLLOWING_BOUNDS));
		CameraReset();
	}

	//Instantly places the camera on the player's respective position
	public void CameraReset()
	{
		if(GameMaster.player != null)
			gameObject.transform.position = GameMaster.player.transform.position + distance;
	}
}

/*
 * Runs a disc-rotation puzzle. When the player is inside this trigger and presses activate,
 * controls lock and the camera frames cameraFocus. Left and right then turn the selected disc one
 * step, and up and down change which disc is selected. The moving flag blocks all input while any
 * activation, turn or exit coroutine runs. After each turn every disc's position is checked
 * against its solution. Once all match, the puzzle closes itself, runs the cutscene and disables
 * its own trigger.
 */
using UnityEngine;
using System.Collections;

public class DesertPuzzle : MonoBehaviour {
	/// <summary>
	/// Positions are step indices from 0 to numberOfPositions-1, and each step is
	/// 360/numberOfPositions degrees about the local Y axis.
	/// </summary>
	[System.Serializable]
	public class DesertPuzzlePiece
	{
		public GameObject piece;
		public int numberOfPositions;
		public int solutionPosition;
		public int currentPosition;
	}
	public DesertPuzzlePiece[] puzzlePiece;
	
	/// <summary>
	/// These values double as indexes into puzzlePiece, so the array needs at least three pieces,
	/// bottom first.
	/// </summary>
	public enum DesertPuzzleState
	{
		BOTTOM = 0,
		MIDDLE = 1,
		TOP = 2
	}
	
	public float turnRate = 1f;
	
	private bool activated = false;
	private DesertPuzzleState state = DesertPuzzleState.MIDDLE;
	private bool moving = false;
	private bool onRange = false;
	
	public GameObject cameraFocus;
	public AudioClip[] selectSound;
	public AudioClip[] turnSound;
	public AudioClip solutionSound;
	
	public CutsceneTrigger cutscene;
	

	/// <summary>
	/// Snaps each disc to its inspector currentPosition; for example, 6 positions at position 2
	/// gives 120 degrees.
	/// </summary>
	void Awake()
	{
		foreach( DesertPuzzlePiece currentPiece in puzzlePiece )
		{
			currentPiece.piece.transform.localRotation = Quaternion.Euler( 0f, ( 360f / currentPiece.numberOfPositions ) * currentPiece.currentPosition, 0f );
		}
	}

	void Update () {
		//Activate puzzle
		if( !activated && !moving )
		{
			if( onRange && InputMaster.DownKeyActivate )
			{
				activated = true;
				moving = true;
				StartCoroutine( ActivatePuzzle() );
			}
		}
		//Control puzzle
		else if( !moving )
		{
			//Turn disc
			if( InputMaster.HoldKeyLeft )
			{
				moving = true;
				if( turnSound.Length > 0 )
					AudioSource.PlayClipAtPoint( turnSound[ Random.Range( 0, turnSound.Length ) ], transform.position );
				
				StartCoroutine( TurnDisc( false ) );
			}
			else if( InputMaster.HoldKeyRight )
			{
				moving = true;
				if( turnSound.Length > 0 )
					AudioSource.PlayClipAtPoint( turnSound[ Random.Range( 0, turnSound.Length ) ], transform.position );
				
				StartCoroutine( TurnDisc( true ) );
			}

			//Swap selected disc, unless a turn of the selected one has just started
			else if( InputMaster.DownKeyDown )
			{
				if( state != DesertPuzzleState.BOTTOM )
				{
                    if (selectSound.Length > 0)
                        AudioSource.PlayClipAtPoint(selectSound[Random.Range(0, selectSound.Length)], transform.position);
					
					// Dims the previous selection to grey and lights the new one white.
					puzzlePiece[ (int) state ].piece.GetComponent<Renderer>().material.color = new Color( 0.7f, 0.7f, 0.7f, 1f );
					state--;
					puzzlePiece[ (int) state ].piece.GetComponent<Renderer>().material.color = new Color( 1f, 1f, 1f, 1f );
				}
			}
			else if( InputMaster.DownKeyUp && state != DesertPuzzleState.TOP )
			{
				if( selectSound.Length > 0 )
					AudioSource.PlayClipAtPoint( selectSound[ Random.Range( 0, selectSound.Length ) ], transform.position );
				
				puzzlePiece[ (int) state ].piece.GetComponent<Renderer>().material.color = new Color( 0.7f, 0.7f, 0.7f, 1f );
				state++;
				puzzlePiece[ (int) state ].piece.GetComponent<Renderer>().material.color = new Color( 1f, 1f, 1f, 1f );
			}

			//Exit Puzzle
			if( InputMaster.DownKeyActivate )
			{
				activated = false;
				// Moving is set before deactivating so no input is read until DeactivatePuzzle
				// finishes.
				moving = true;
				StartCoroutine( DeactivatePuzzle() );
			}
		}

	}
	
	/// <summary>
	/// Locks the player and moves the camera, then after one frame greys every disc except the
	/// selected one before releasing input.
	/// </summary>
	private IEnumerator ActivatePuzzle()
	{
		GameMaster.playerMovement.SetState( PlayerMovement.PlayerState.CONTROL_LOCKED );
		GameMaster.mainCamera.GetComponent<CameraControl>().StartOverview( cameraFocus.transform.position );
		
		yield return null;
		
		foreach( DesertPuzzlePiece currentPiece in puzzlePiece )
			if( currentPiece != puzzlePiece[ (int) state ] )
				currentPiece.piece.GetComponent<Renderer>().material.color = new Color( 0.7f, 0.7f, 0.7f, 1f );
			
		moving = false;
	}
	
	/// <summary>
	/// Reverses ActivatePuzzle: the camera returns, the other discs go back to white a frame later,
	/// then the player may move again.
	/// </summary>
	private IEnumerator DeactivatePuzzle()
	{
		GameMaster.mainCamera.GetComponent<CameraControl>().StopOverview();
		
		yield return null;
		
		foreach( DesertPuzzlePiece currentPiece in puzzlePiece )
			if( currentPiece != puzzlePiece[ (int) state ] )
				currentPiece.piece.GetComponent<Renderer>().material.color = new Color( 1f, 1f, 1f, 1f );
		
		
		moving = false;
		GameMaster.playerMovement.SetState( PlayerMovement.PlayerState.STANDING );
	}
	
	private IEnumerator TurnDisc( bool right )
	{
		//Set position
		if( right )
		{
			// Wraps around: with 6 positions, turning right from 5 gives 0, and turning left from
			// 0 gives 5.
			puzzlePiece[ (int) state ].currentPosition++;
			if( puzzlePiece[ (int) state ].currentPosition >= puzzlePiece[ (int) state ].numberOfPositions )
				puzzlePiece[ (int) state ].currentPosition = 0;
		}
		else
		{
			puzzlePiece[ (int) state ].currentPosition--;
			if( puzzlePiece[ (int) state ].currentPosition < 0 )
				puzzlePiece[ (int) state ].currentPosition = puzzlePiece[ (int) state ].numberOfPositions - 1;
		}
			
		// Interpolates from wherever the disc is now to the new step's angle.
		Quaternion currentRotation = puzzlePiece[ (int) state ].piece.transform.localRotation;
		Quaternion targetRotation = Quaternion.Euler( 0f, ( 360f / puzzlePiece[ (int) state ].numberOfPositions ) * puzzlePiece[ (int) state ].currentPosition, 0f );
		
		float progress = 0f;
		// This object's AudioSource is audible only while the turn is in progress.
		GetComponent<AudioSource>().volume = 1f;
		while( progress < 1f )
		{
			// Clamped so progress lands exactly on 1; with turnRate 1 and 0.02s frames, the turn
			// takes 50 frames.
			progress += Mathf.Min( Time.deltaTime * turnRate, 1f - progress );
			yield return null;	
			// Applied after the yield, so the last pass sets the exact target rotation.
			puzzlePiece[ (int) state ].piece.transform.localRotation = Quaternion.Lerp( currentRotation, targetRotation, progress );
		}
		GetComponent<AudioSource>().volume = 0f;
		if( turnSound.Length > 0 )
			AudioSource.PlayClipAtPoint( turnSound[ Random.Range( 0, turnSound.Length ) ], transform.position );
		
		//Check if puzzle is complete
		bool complete = true;
		foreach( DesertPuzzlePiece currentPiece in puzzlePiece )
		{
			if( currentPiece.currentPosition != currentPiece.solutionPosition )
			{
				complete = false;
				break;
			}
		}

		// On solution, moving stays true until DeactivatePuzzle clears it, and onRange is cleared
		// so the activate key cannot reopen the puzzle; a second later the cutscene runs and the
		// trigger collider is disabled.
		if( complete )
		{
			if( solutionSound )
				AudioSource.PlayClipAtPoint( solutionSound, transform.position );
				
			yield return new WaitForSeconds( 1f );
			activated = false;
			onRange = false;
			StartCoroutine( DeactivatePuzzle() );

			yield return new WaitForSeconds( 1f );
			cutscene.Run();
			GetComponent<Collider>().enabled = false;

			
		}
		else
		{
			moving = false;
		}
	}
	
	/// <summary>
	/// onRange tracks whether the player's collider is inside this trigger, and it gates entering
	/// the puzzle.
	/// </summary>
	private void OnTriggerEnter( Collider collider )
	{
		if( collider == GameMaster.player.GetComponent<Collider>() )
		{
			onRange = true;
		}
	}
	
	private void OnTriggerExit( Collider collider )
	{
		if( collider == GameMaster.player.GetComponent<Collider>() )
		{
			onRange = false;
		}
	}
}

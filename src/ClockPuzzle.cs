/*
 * Runs a two-disc clock puzzle. When the player is inside the trigger and presses activate, player
 * control is locked and the puzzle sprites fade in. Left and right then turn the selected disc one
 * notch at a time, and down and up switch between the discs. Update starts a coroutine only while
 * moving is false, and the fade-in, fade-out and turn coroutines each clear moving when they
 * finish, so input is handled one action at a time. After every turn all discs are compared with
 * their solution positions; on a match the puzzle fades out, runs the cutscene and disables its
 * collider.
 */
using UnityEngine;
using System;
using System.Collections;

/*	------------------------------------------------------------
 * 	Clock puzzle
 * 	------------------------------------------------------------ */

public class ClockPuzzle : MonoBehaviour
{
	/// <summary>
	/// One rotating disc. Its angle is (360 / numberOfPositions) * currentPosition degrees about z,
	/// so with 12 positions, position 3 sits at 90 degrees.
	/// </summary>
	[Serializable]
	public class ClockPuzzlePiece
	{
		public	GameObject				piece;
		public	int						numberOfPositions;
		public	int						solutionPosition;
		public	int						currentPosition;
	}

	/// <summary>
	/// The first two values double as indices into puzzlePiece, so the minute disc must be element
	/// 0 and the hours disc element 1.
	/// </summary>
	public	enum	ClockPuzzleState
	{
		MINUTE_DISC,
		HOURS_DISC,
		COMPLETE
	}
		public	   ClockPuzzlePiece[] puzzlePiece;
		public	       GameObject[]   staticPieces;
	public		              float	   puzzleCompleteWaitDelay;
	/// <summary>
	/// Holds every disc sprite followed by every static sprite; the fades change only the alpha of
	/// these.
	/// </summary>
	private		          ArrayList	  sprites;
				   ClockPuzzleState	state;
			    			   bool	activated;
			    			   bool moving;
			    			   bool onRange;
	public    		      AudioClip[]  selectSound;
	public              AudioClip[]  turnSound;
	public 		      AudioClip	  solutionSound;
	public			 CutsceneTrigger  cutscene;
	public		              float	   turnRate									= 1.0f;
	
	void	Awake()
	{
		// Snaps each disc to the angle of its starting position so the visual matches
		// currentPosition before any turn.
		foreach(ClockPuzzlePiece piece in puzzlePiece)
			piece.piece.transform.rotation  = Quaternion.Euler(0,0,(360f/piece.numberOfPositions)*piece.currentPosition);
		
		sprites = new ArrayList();
		// Discs start dimmed grey and fully transparent; the fade coroutines raise alpha later
		// without touching the tint.
		foreach(ClockPuzzlePiece	piece in puzzlePiece)
			{
				tk2dSprite	sprite	= piece.piece.GetComponent<tk2dSprite>();
									sprite.color	= new Color(0.7f,0.7f,0.7f,0.0f);
				sprites.Add(sprite);
			};
		
		foreach(GameObject	staticPiece in staticPieces)
			{
				tk2dSprite	sprite	= staticPiece.GetComponent<tk2dSprite>();
									sprite.color	= new Color(1.0f,1.0f,1.0f,0.0f);
				sprites.Add(sprite);
			};

		// Element 0 gets full white because state starts at MINUTE_DISC, so it shows as selected
		// once faded in.
		puzzlePiece[0].piece.GetComponent<tk2dSprite>().color	= new Color(1.0f,1.0f,1.0f,0.0f);
	}


	void	Update()
	{
		if(!activated && !moving)
			{
				// Setting moving here blocks all other input until ActivatePuzzle finishes its
				// fade.
				if(onRange && InputMaster.DownKeyActivate)	{	activated = true;		moving = true;		StartCoroutine(ActivatePuzzle());	}
			}
		else
		if(!moving)
			{
				// Right starts TurnDisc(false), which steps the selected disc down one position;
				// left starts TurnDisc(true), which steps it up.
				if(InputMaster.HoldKeyRight){	moving = true;	StartCoroutine(TurnDisc(false));	}
				else
				if(InputMaster.HoldKeyLeft)	{	moving = true;	StartCoroutine(TurnDisc(true));		}

				
				// Down selects the minute disc and Up the hours disc; the dimmed colour marks the
				// unselected one. The selection holds while a turn has just started.
				else if(InputMaster.DownKeyDown)
					{
						if(state != ClockPuzzleState.MINUTE_DISC)
							{
								if(selectSound.Length>0) AudioSource.PlayClipAtPoint(selectSound[UnityEngine.Random.Range(0, selectSound.Length)],transform.position);
								
								puzzlePiece[(int)state  ].piece.GetComponent<tk2dSprite>().color = new Color(0.7f,0.7f,0.7f);
								--state;
								puzzlePiece[(int)state  ].piece.GetComponent<tk2dSprite>().color = new Color(1.0f,1.0f,1.0f);
							}
					}
				else
				if(InputMaster.DownKeyUp)
					{
						if(state != ClockPuzzleState.HOURS_DISC)
							{
								if(selectSound.Length>0) AudioSource.PlayClipAtPoint(selectSound[UnityEngine.Random.Range(0, selectSound.Length)],transform.position);
								
								puzzlePiece[(int)state  ].piece.GetComponent<tk2dSprite>().color = new Color(0.7f,0.7f,0.7f);
								++state;
								puzzlePiece[(int)state  ].piece.GetComponent<tk2dSprite>().color = new Color(1.0f,1.0f,1.0f);
							}
					}


				// Pressing activate closes the puzzle and fades it out, handing control back to
				// the player at the end.
				if(InputMaster.DownKeyActivate) {	activated = false;		moving = true;		StartCoroutine(DeactivatePuzzle());	}
			}
	}

	IEnumerator	ActivatePuzzle()
	{
		GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.CONTROL_LOCKED);

		float	progress = 0.0f;
							
		while(progress < 1.0f)
			{
				// Mathf.Min caps the last step so progress lands on exactly 1.0; the fade takes
				// about one second.
				progress += Mathf.Min(Time.deltaTime,1.0f-progress);

				yield return null;

				foreach(tk2dSprite sprite in sprites)
					{
					    sprite.color = new Color(sprite.color.r,sprite.color.g,sprite.color.b,progress);
					}
			}

		moving = false;
	}

	IEnumerator	DeactivatePuzzle()
	{
		float	progress = 1.0f;
							
		while(progress > 0.0f)
			{
				progress -= Mathf.Min(Time.deltaTime,progress);

				yield return null;

				foreach(tk2dSprite sprite in sprites)
					{
					    sprite.color = new Color(sprite.color.r,sprite.color.g,sprite.color.b,progress);
					}
			}

		moving = false;

		// Control returns only after the sprites are fully transparent.
		GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.STANDING);
	}
	
	IEnumerator	TurnDisc(bool right)
	{
		if(right)
			{
				// Positions wrap: with 12 positions, 11 + 1 becomes 0 and 0 - 1 becomes 11.
				puzzlePiece[(int)state].currentPosition += 1;
				if(puzzlePiece[(int)state].currentPosition >= puzzlePiece[(int)state].numberOfPositions) puzzlePiece[(int)state].currentPosition = 0;
			}
		else
			{
				puzzlePiece[(int)state].currentPosition -= 1;
				if(puzzlePiece[(int)state].currentPosition < 0) puzzlePiece[(int)state].currentPosition = puzzlePiece[(int)state].numberOfPositions - 1;
			}
			
		// The start rotation is captured once so the Lerp runs between fixed ends; with turnRate 2
		// a notch takes about half a second.
		Quaternion currentRotation = puzzlePiece[(int)state].piece.transform.rotation;
		Quaternion targetRotation  = Quaternion.Euler(0,0,(360f/puzzlePiece[(int)state].numberOfPositions)*puzzlePiece[(int)state].currentPosition);

		float	progress = 0.0f;
		
		// The object's own AudioSource is audible only while the disc is rotating.
		GetComponent<AudioSource>().volume = 1;
		
		while(progress < 1.0f)
			{
				progress += Mathf.Min(Time.deltaTime*turnRate,1.0f-progress);

				yield return null;
				
				puzzlePiece[(int)state].piece.transform.rotation = Quaternion.Lerp(currentRotation, targetRotation, progress);
			}

		GetComponent<AudioSource>().volume = 0;

		if(turnSound.Length>0) AudioSource.PlayClipAtPoint(turnSound[UnityEngine.Random.Range(0, turnSound.Length)],transform.position);

		// The puzzle is solved only when every disc, not just the one turned, sits on its solution
		// position.
		bool	complete = true;
		foreach(ClockPuzzlePiece currentPiece in puzzlePiece)
			if(currentPiece.currentPosition != currentPiece.solutionPosition)
				{
					complete = false;
					break;
				}
		
		if(complete)
			{
				// moving stays true on this path, so Update takes no disc input while the ending
				// plays.
				state = ClockPuzzleState.COMPLETE;

				if(solutionSound != null) AudioSource.PlayClipAtPoint(solutionSound,transform.position);
				yield return new WaitForSeconds(puzzleCompleteWaitDelay);
				activated = false; onRange = false;
				StartCoroutine(DeactivatePuzzle());
				// The fade-out takes about one second, so the cutscene starts roughly halfway
				// through it.
				yield return new WaitForSeconds(0.5f);

				cutscene.Run();
				// Disabling the collider stops trigger events, so onRange, cleared above, cannot
				// be set again and the puzzle cannot be reopened.
				GetComponent<Collider>().enabled = false;
			}
		else
			{
				moving = false;
			}
			
	}
	
	
	/// <summary>
	/// Only the player's own collider counts toward onRange.
	/// </summary>
	void OnTriggerEnter(Collider collider)
	{
		if(collider == GameMaster.player.GetComponent<Collider>()) onRange = true;
	}
	
	void OnTriggerExit(Collider collider)
	{
		if(collider == GameMaster.player.GetComponent<Collider>()) onRange = false;
	}
}

/*
 * Runs a sliding-piece puzzle. Once activated from inside the trigger, player control is locked
 * and the sprites fade in. Left and right pick a piece, and up and down slide the selected piece
 * and its linked gadget piece one step between three positions. While a coroutine runs, moving
 * blocks input, and each coroutine clears it when done. After every move all pieces are compared
 * with their solution positions; on a match the puzzle fades out, runs the cutscene and disables
 * its collider.
 */
using System;
using System.Collections;
using UnityEngine;

public class MusicPuzzle : MonoBehaviour
{
	/// <summary>
	/// Positions run from 0 to 2, and position 0 is the top, since lowering the number moves the
	/// piece up.
	/// </summary>
	[Serializable]
	public class RuinPuzzlePiece
	{
		public	GameObject	piece;
		public	GameObject	gadgetPiece;
		public	int		  	currentPosition;
		public	int		  	solutionPosition;
	}
	
	public RuinPuzzlePiece[]pieces;
			ArrayList 		sprites;
			/// <summary>
			/// Index of the selected piece; it starts at 0 and stays between 0 and 7.
			/// </summary>
			int		  		currentPiece;
	public 	GameObject[]	staticPieces;
			bool	  		activated    = false;
			bool      		moving       = false;
			bool           	onRange;
	public	float	  		moveRate;
	public	float	  		moveRange;
	public	AudioClip[]	  	selectSound;
	public	AudioClip[]	  	moveSound;
	public	AudioClip	  	solutionSound;
	public	CutsceneTrigger cutscene;
	
	void Awake()
	{
		sprites = new ArrayList();
		foreach(RuinPuzzlePiece thePiece in pieces)
			{
				tk2dSprite    sprite	= thePiece.piece.GetComponent<tk2dSprite>();
							  sprite.color	= new Color(0.7f,0.7f,0.7f,0.0f);
				sprites.Add(sprite);
			};
		
		// Gives the selected piece full white so it shows as highlighted once the fade-in raises
		// alpha.
		pieces[currentPiece].piece.GetComponent<tk2dSprite>().color	= new Color(1.0f,1.0f,1.0f,0.0f);
		
		foreach(GameObject  staticPiece in staticPieces)
			{
				tk2dSprite	sprite	= staticPiece.GetComponent<tk2dSprite>();
									sprite.color	= new Color(1.0f,1.0f,1.0f,0.0f);
				sprites.Add(sprite);
			};
	}
  
	void	Update()
	{
		if(!activated && !moving)
			{
				if(onRange && InputMaster.DownKeyActivate) {activated = true; moving = true; StartCoroutine(ActivatePuzzle());}
			}
		else
		if(!moving)
			{
				if(InputMaster.DownKeyRight)
					{
						// The upper bound is fixed at 7, so selection covers at most the first
						// eight pieces.
						if(currentPiece < 7)
							{
								if(selectSound.Length>0) AudioSource.PlayClipAtPoint(selectSound[UnityEngine.Random.Range(0, selectSound.Length)],transform.position);

								pieces[currentPiece  ].piece.GetComponent<tk2dSprite>().color = new Color(0.7f,0.7f,0.7f);
								currentPiece++;
								pieces[currentPiece  ].piece.GetComponent<tk2dSprite>().color = new Color(1.0f,1.0f,1.0f);
							}
					}
				else
				if(InputMaster.DownKeyLeft && currentPiece > 0)
					{
						if(selectSound.Length>0) AudioSource.PlayClipAtPoint(selectSound[UnityEngine.Random.Range(0, selectSound.Length)],transform.position);

						pieces[currentPiece  ].piece.GetComponent<tk2dSprite>().color = new Color(0.7f,0.7f,0.7f);
						currentPiece--;
						pieces[currentPiece  ].piece.GetComponent<tk2dSprite>().color = new Color(1.0f,1.0f,1.0f);
					}

				// This is not chained to the selection branch, so a selection and a move can
				// happen in the same frame, and the move then applies to the newly selected piece.
				// currentPosition changes before the slide starts.
				if(InputMaster.DownKeyUp   && pieces[currentPiece].currentPosition > 0) {pieces[currentPiece].currentPosition--; moving = true; StartCoroutine(MovePiece(pieces[currentPiece],+1));}
				else
				if(InputMaster.DownKeyDown && pieces[currentPiece].currentPosition < 2) {pieces[currentPiece].currentPosition++; moving = true; StartCoroutine(MovePiece(pieces[currentPiece],-1));}

				// Pressing activate starts the fade-out, which returns control to the player when
				// it ends.
				if(InputMaster.DownKeyActivate) {activated = false; moving = true; StartCoroutine(DeactivatePuzzle());}
			}
	}
	
	IEnumerator	ActivatePuzzle()
	{
		GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.CONTROL_LOCKED);

		float	progress = 0.0f;
							
		while(progress < 1.0f)
			{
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
				// The fade stops early if activated becomes true while it runs.
				if(activated) break;

				progress -= Mathf.Min(Time.deltaTime,progress);

				yield return null;

				foreach(tk2dSprite sprite in sprites)
					{
					    sprite.color = new Color(sprite.color.r,sprite.color.g,sprite.color.b,progress);
					}
			}

		moving = false;

		GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.STANDING);
	}
	
	IEnumerator	MovePiece(RuinPuzzlePiece currentPiece, int delta)
	{
		Vector3 currentPosition = currentPiece.piece.transform.position;
		// A delta of +1 moves the piece up by moveRange and -1 moves it down. The gadget moves a
		// tenth as far, so with moveRange 0.5 the piece moves 0.5 units and the gadget 0.05.
		Vector3 targetPosition  = new Vector3(currentPosition.x,
											  currentPosition.y+moveRange*delta,
											  currentPosition.z);

		Vector3 gadgetPosition = currentPiece.gadgetPiece.transform.position;
		Vector3 targetGadgetPosition  = new Vector3(gadgetPosition.x,
													gadgetPosition.y+(moveRange/10f)*delta,
													gadgetPosition.z);

		float	progress = 0.0f;
		
		// The object's own AudioSource is heard only during the slide.
		GetComponent<AudioSource>().volume = 1;

		while(progress < 1.0f)
			{
				// With moveRate 2 a slide takes about half a second; Min makes progress end
				// exactly on 1.
				progress += Mathf.Min(Time.deltaTime*moveRate,1.0f-progress);

				yield return null;
				
				currentPiece.piece.transform.position = Vector3.Lerp(currentPosition, targetPosition, progress);
				currentPiece.gadgetPiece.transform.position = Vector3.Lerp(gadgetPosition, targetGadgetPosition, progress);
			}
			
		GetComponent<AudioSource>().volume = 0;
		
		if(moveSound.Length>0) AudioSource.PlayClipAtPoint(moveSound[UnityEngine.Random.Range(0, moveSound.Length)],transform.position);

		
		// Solved only when every piece matches its solution position.
		bool	complete = true;
		foreach(RuinPuzzlePiece thePiece in pieces)
			if(thePiece.currentPosition != thePiece.solutionPosition)
				{
					complete = false;
					break;
				}
			
		if(complete)
			{
				if(solutionSound != null) AudioSource.PlayClipAtPoint(solutionSound,transform.position);
				// Waits one second, starts the fade-out, then waits one more, so the cutscene
				// starts about as the fade finishes.
				yield return new WaitForSeconds(1.0f);
				activated = false; onRange = false;
				StartCoroutine(DeactivatePuzzle());
				yield return new WaitForSeconds(1.0f);

				cutscene.Run();
				// With onRange cleared and the collider disabled, no trigger event can set onRange
				// again, so the puzzle cannot be reopened.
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

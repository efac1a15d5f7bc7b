/*
 * Runs a disc-rotation puzzle. While the player is inside the trigger, activate locks player
 * control and fades every sprite in. Left and right turn the selected disc one step, up and down
 * change the selection, and activate again fades the puzzle out. The moving flag blocks input
 * while a fade or turn coroutine runs. After each turn, every disc is checked against its
 * solution; when all match, the gear spins up, the puzzle fades out, a cutscene runs and the
 * trigger collider is disabled.
 */
using UnityEngine;
using System.Collections;

public class CavePuzzle : MonoBehaviour {

	[System.Serializable]
	public class CavePuzzlePiece {
		public GameObject piece;
		/// <summary>
		/// Steps per full turn; each step is 360 divided by this, so 12 positions gives 30 degrees
		/// and position 3 sits at 90.
		/// </summary>
		public int numberOfPositions;
		public int solutionPosition;
		public int currentPosition;
	}

	public CavePuzzlePiece[] puzzlePiece;
	public GameObject[] staticPieces;
	public GameObject gear;
	
	public float turnRate = 1.0f;
	public float gearTurnRate;
	public float puzzleCompleteWaitDelay;
	/// <summary>
	/// Grows every frame once the puzzle is complete, so the gear keeps speeding up.
	/// </summary>
	private float actualGearTurnRate;

	/// <summary>
	/// Every sprite whose alpha the fade coroutines set: movable discs, static pieces and the gear.
	/// </summary>
	private ArrayList sprites;

	/// <summary>
	/// The three disc values double as indices 0 to 2 into puzzlePiece for the selected disc.
	/// </summary>
	public enum CavePuzzleState { MONTHS_DISC, DAYS_DISC, HOURS_DISC, COMPLETE };
	private CavePuzzleState state;

	private bool activated;
	private bool moving;
	
	private bool onRange;
	
	public AudioClip[] selectSound;
	public AudioClip[] turnSound;
	public AudioClip solutionSound;
	
	public CutsceneTrigger cutscene;

	void Awake() {

		foreach (CavePuzzlePiece actualPiece in puzzlePiece) {
			actualPiece.piece.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 360.0f / actualPiece.numberOfPositions * actualPiece.currentPosition);
		}

		sprites = new ArrayList();

		foreach (CavePuzzlePiece actualPiece in puzzlePiece) {
			tk2dSprite actualSprite = actualPiece.piece.GetComponent<tk2dSprite>();
			// Unselected discs are greyed, and all sprites start invisible until the puzzle fades
			// in.
			actualSprite.color = new Color(0.7f, 0.7f, 0.7f, 0.0f);
			sprites.Add(actualSprite);
		}

		foreach (GameObject actualPiece in staticPieces) {
			tk2dSprite actualSprite = actualPiece.GetComponent<tk2dSprite>();
			actualSprite.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
			sprites.Add(actualSprite);
		}

		tk2dSprite gearSprite = gear.GetComponent<tk2dSprite>();
		gearSprite.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		sprites.Add(gearSprite);

		// The first disc starts selected, so it is white instead of grey.
		puzzlePiece[0].piece.GetComponent<tk2dSprite>().color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
	}

	void Update() {

		if (state == CavePuzzleState.COMPLETE) {
			// The rate rises by gearTurnRate every puzzleCompleteWaitDelay seconds; with 1 and 2,
			// after 2 seconds the gear makes one turn per second.
			actualGearTurnRate += gearTurnRate * Time.deltaTime / puzzleCompleteWaitDelay;
			gear.transform.Rotate(0.0f, 0.0f, 360.0f * actualGearTurnRate * Time.deltaTime);
		}

		if (!activated && !moving) {
			if (onRange) {
				if (InputMaster.DownKeyActivate) {
					activated = true;
					moving = true;
					StartCoroutine(ActivatePuzzle());
				}
			}
			
		} else if (!moving) {
		
			if (InputMaster.HoldKeyLeft) {
				moving = true;
				StartCoroutine(TurnDisc(false));
			} else if(InputMaster.HoldKeyRight) {
				moving = true;
				StartCoroutine(TurnDisc(true));
			} else if (InputMaster.DownKeyDown) {
				// Reached only when no turn has just started, so the turning disc stays selected.
				if (state != CavePuzzleState.MONTHS_DISC) {
					if (selectSound.Length > 0) {
						AudioSource.PlayClipAtPoint(selectSound[Random.Range(0, selectSound.Length)], transform.position);
					}
					// Greys the old selection before stepping state, then whitens the new one; the
					// selection never leaves the first three discs.
					puzzlePiece[(int) state].piece.GetComponent<tk2dSprite>().color = new Color(0.7f, 0.7f, 0.7f);
					state--;
					puzzlePiece[(int) state].piece.GetComponent<tk2dSprite>().color = new Color(1.0f, 1.0f, 1.0f);
				}
			} else if (InputMaster.DownKeyUp && state != CavePuzzleState.HOURS_DISC) {
				if (selectSound.Length > 0) {
					AudioSource.PlayClipAtPoint(selectSound[Random.Range(0, selectSound.Length)], transform.position);
				}
				puzzlePiece[(int) state].piece.GetComponent<tk2dSprite>().color = new Color(0.7f, 0.7f, 0.7f);
				state++;
				puzzlePiece[(int) state].piece.GetComponent<tk2dSprite>().color = new Color(1.0f, 1.0f, 1.0f);
			}
			
			if (InputMaster.DownKeyActivate) {
				activated = false;
				moving = true;
				StartCoroutine(DeactivatePuzzle());
			}
			
		}

	}

	private IEnumerator ActivatePuzzle() {
		GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.CONTROL_LOCKED);
		
		float progress = 0.0f;
		while (progress < 1.0f) {
			// The clamp makes progress land exactly on 1, so the fade takes about a second and
			// ends fully opaque.
			progress += Mathf.Min(Time.deltaTime, 1.0f - progress);
			yield return null;
			foreach (tk2dSprite sprite in sprites) {
				sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, progress);
			}
		}
		
		moving = false;
	}
	
	private IEnumerator DeactivatePuzzle() {
		float progress = 1.0f;
		while (progress > 0.0f) {
			progress -= Mathf.Min(Time.deltaTime, progress);
			yield return null;
			
			foreach (tk2dSprite sprite in sprites) {
				sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, progress);
			}
		}
		moving = false;
		
		// Player control returns only after the fade-out ends.
		GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.STANDING);
	}
	
	private IEnumerator TurnDisc(bool right) {
		if (right) {
			puzzlePiece[(int) state].currentPosition++;
			
			// Wraps around: with 12 positions, stepping right from 11 gives 0, and stepping left
			// from 0 gives 11.
			if (puzzlePiece[(int) state].currentPosition >= puzzlePiece[(int) state].numberOfPositions) {
				puzzlePiece[(int) state].currentPosition = 0;
			}
			
		} else {
			puzzlePiece[(int) state].currentPosition--;
			
			if (puzzlePiece[(int) state].currentPosition < 0) {
				puzzlePiece[(int) state].currentPosition = puzzlePiece[(int) state].numberOfPositions - 1;
			}
			
		}
		
		// Interpolates from the disc's actual rotation to the new step's angle.
		Quaternion currentRotation = puzzlePiece[(int) state].piece.transform.rotation;
		Quaternion targetRotation = Quaternion.Euler(0.0f, 0.0f, 360.0f / puzzlePiece[(int) state].numberOfPositions * puzzlePiece[(int) state].currentPosition);
		
		float progress = 0.0f;
		GetComponent<AudioSource>().volume = 1;
		while (progress < 1.0f) {
			// A turn lasts 1 / turnRate seconds; a turnRate of 2 gives half a second.
			progress += Mathf.Min(Time.deltaTime * turnRate, 1.0f - progress);
			yield return null;
			puzzlePiece[(int) state].piece.transform.rotation = Quaternion.Lerp(currentRotation, targetRotation, progress);
		}
		GetComponent<AudioSource>().volume = 0;
		
		if (turnSound.Length > 0) {
			AudioSource.PlayClipAtPoint(turnSound[Random.Range(0, turnSound.Length)], transform.position);
		}
		
		// Solved only when every piece in the array, not just the selectable ones, rests at its
		// solution.
		bool complete = true;
		foreach (CavePuzzlePiece currentPiece in puzzlePiece) {
			if (currentPiece.currentPosition != currentPiece.solutionPosition) {
				complete = false;
				break;
			}
		}
		
		if (complete) {
			state = CavePuzzleState.COMPLETE;
			if (solutionSound) {
				AudioSource.PlayClipAtPoint(solutionSound, transform.position);
			}
			
			// moving stays true through this wait and the fade-out, so no input is accepted meanwhile.
			yield return new WaitForSeconds(puzzleCompleteWaitDelay);
			activated = false;
			// Clearing onRange keeps Update from reopening the puzzle; disabling the collider
			// afterwards stops trigger events from setting it again.
			onRange = false;
			StartCoroutine(DeactivatePuzzle());
			
			yield return new WaitForSeconds(0.5f);
			cutscene.Run();
			GetComponent<Collider>().enabled = false;
		} else {
			moving = false;
		}
	}
	
	void OnTriggerEnter(Collider collider) {
		// Only the player's collider changes onRange.
		if (collider == GameMaster.player.GetComponent<Collider>()) {
			onRange = true;
		}
	}
	
	void OnTriggerExit(Collider collider) {
		if (collider == GameMaster.player.GetComponent<Collider>()) {
			onRange = false;
		}
	}

}

/*
 * A sliding-piece puzzle. In range, Activate locks the player and fades all sprites in. Left/Right
 * changes the highlighted piece, Up/Down slides it one slot, and Activate again fades out and
 * unlocks. The moving flag blocks input while any fade or slide runs. Each slide ends by comparing
 * every piece's slot with its solution; when all match, the puzzle plays a sound, fades out, runs
 * the cutscene and disables its collider.
 */
using UnityEngine;
using System.Collections;

public class RuinPuzzle : MonoBehaviour
{
	[System.Serializable]
	public class RuinPuzzlePiece
	{
		public GameObject piece;
		public GameObject gadgetPiece;
		/// <summary>
		/// Slot index from 0 to 2. Up decrements it and moves the piece up by moveRange; Down
		/// increments it and moves the piece down.
		/// </summary>
		public int currentPosition;
		public int solutionPosition;
	}

	public RuinPuzzlePiece[] pieces;
	/// <summary>
	/// Index of the highlighted piece. Right advances it only up to 5, so pieces must hold at least
	/// six entries.
	/// </summary>
	private int currentPiece;
	public GameObject[] staticPieces;
	
	private bool activated;
	/// <summary>
	/// True while a fade or slide coroutine runs. Update ignores all input then.
	/// </summary>
	private bool moving;
	private bool onRange;

	public float moveRate;
	public float moveRange;

	/// <summary>
	/// Holds every piece sprite, then every static sprite. Both fades set the alpha on all of them.
	/// </summary>
	private System.Collections.ArrayList sprites;

	public AudioClip[] selectSound;
	public AudioClip[] moveSound;
	public AudioClip solutionSound;

	public CutsceneTrigger cutscene;

	private void Awake()
	{
		this.sprites = new System.Collections.ArrayList();

		foreach (RuinPuzzlePiece piece in this.pieces)
		{
			tk2dSprite currentSprite = piece.piece.GetComponent<tk2dSprite>();
			// Dim unselected tint at alpha 0, so the piece is hidden until the fade-in.
			currentSprite.color = new Color(0.7f, 0.7f, 0.7f, 0);

			this.sprites.Add(currentSprite);
		}

		// currentPiece is still 0 here, so the first piece starts highlighted. pieces must be
		// non-empty.
		this.pieces[this.currentPiece].piece.GetComponent<tk2dSprite>().color = new Color(1, 1, 1, 0);

		foreach (GameObject staticPiece in this.staticPieces)
		{
			tk2dSprite currentSprite = staticPiece.GetComponent<tk2dSprite>();
			// Static pieces stay at full brightness and are never highlighted or moved.
			currentSprite.color = new Color(1, 1, 1, 0);

			this.sprites.Add(currentSprite);
		}
	}
	
	private void Update()
	{
		// This branch is the closed state. Deactivation clears activated but also sets moving, so
		// input stays blocked until the fade-out ends.
		if (!this.activated && !this.moving)
		{
			if (this.onRange && InputMaster.DownKeyActivate)
			{
				this.activated = true;
				this.moving = true;

				StartCoroutine(this.ActivatePuzzle());
			}
		}
		else if (!this.moving)
		{
			// select piece
			if (InputMaster.DownKeyRight)
			{
				if (this.currentPiece < 5)
				{
					// play sound
					if (selectSound.Length > 0)
					{
						AudioSource.PlayClipAtPoint(selectSound[Random.Range(0, this.selectSound.Length)], transform.position);
					}

					// piece
					this.pieces[this.currentPiece].piece.GetComponent<tk2dSprite>().color = new Color(0.7f, 0.7f, 0.7f);

					this.currentPiece++;

					this.pieces[this.currentPiece].piece.GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f);
				}
			}
			else if (InputMaster.DownKeyLeft)
			{
				if (this.currentPiece > 0)
				{
					// play sound
					if (selectSound.Length > 0)
					{
						AudioSource.PlayClipAtPoint(selectSound[Random.Range(0, this.selectSound.Length)], transform.position);
					}

					// piece
					this.pieces[this.currentPiece].piece.GetComponent<tk2dSprite>().color = new Color(0.7f, 0.7f, 0.7f);

					this.currentPiece--;

					this.pieces[this.currentPiece].piece.GetComponent<tk2dSprite>().color = new Color(1, 1, 1);
				}
			}

			// move piece
			if (InputMaster.DownKeyUp)
			{
				// Slot 0 is the top, so Up is refused there.
				if (this.pieces[this.currentPiece].currentPosition > 0)
				{
					this.pieces[this.currentPiece].currentPosition--;

					this.moving = true;

					// A delta of +1 raises the piece by moveRange.
					StartCoroutine(this.MovePiece(this.pieces[this.currentPiece], 1));
				}
			}
			else if (InputMaster.DownKeyDown)
			{
				// Slot 2 is the bottom, so Down is refused there.
				if (this.pieces[this.currentPiece].currentPosition < 2)
				{
					this.pieces[this.currentPiece].currentPosition++;

					this.moving = true;

					// A delta of -1 lowers the piece by moveRange.
					StartCoroutine(this.MovePiece(this.pieces[this.currentPiece], -1));
				}
			}

			// deactivate puzzle
			if (InputMaster.DownKeyActivate)
			{
				// Clearing activated first lets the fade loop run, while moving keeps input off
				// until the fade completes.
				this.activated = false;
				this.moving = true;

				StartCoroutine(this.DeactivatePuzzle());
			}
		}
	}

	private IEnumerator ActivatePuzzle()
	{
		// lock player
		GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.CONTROL_LOCKED);

		// fade in
		float progress = 0;

		while (progress < 1)
		{
			// Min clamps the last step so progress lands exactly on 1. The fade lasts about one
			// second.
			progress += Mathf.Min(Time.deltaTime, 1 - progress);

			yield return null;

			foreach (tk2dSprite sprite in this.sprites)
			{
				// RGB is preserved, so the highlight and dim tints survive the fade.
				sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, progress);
			}
		}
		
		this.moving = false;
	}
	
	private IEnumerator DeactivatePuzzle()
	{
		// fade out
		float progress = 1;

		while (progress > 0)
		{
			// Stops the fade early if activated becomes true, leaving alpha at its current value.
			if (this.activated)
			{
				break;
			}

			// Min clamps the last step so progress lands exactly on 0.
			progress -= Mathf.Min(Time.deltaTime, progress);

			yield return null;

			foreach (tk2dSprite sprite in this.sprites)
			{
				sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, progress);
			}
		}

		// The player is returned to standing even if the loop exited early.
		this.moving = false;

		// unlock player
		GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.STANDING);
	}

	private IEnumerator MovePiece(RuinPuzzlePiece currentPiece, int delta)
	{
		Vector3 currentPosition = currentPiece.piece.transform.position;
		// The target is computed from the current position, so slides accumulate. Two Up moves
		// from slot 2 end 2 × moveRange higher.
		Vector3 targetPosition = new Vector3(currentPosition.x, currentPosition.y + (this.moveRange * delta), currentPosition.z);

		Vector3 gadgetPosition = currentPiece.gadgetPiece.transform.position;
		// The gadget copy moves a tenth as far: moveRange 1 moves it 0.1.
		Vector3 targetGadgetPosition = new Vector3(gadgetPosition.x, gadgetPosition.y + ((this.moveRange / 10) * delta), gadgetPosition.z);

		float progress = 0;

		// This source is at volume 1 only during the slide and is silenced when the slide ends.
		this.GetComponent<AudioSource>().volume = 1f;

		while (progress < 1)
		{
			// moveRate works as slides per second: with moveRate 2, a slide finishes in about half
			// a second.
			progress += Mathf.Min(Time.deltaTime * this.moveRate, 1 - progress);
			
			yield return null;

			currentPiece.piece.transform.position = Vector3.Lerp(currentPosition, targetPosition, progress);
			currentPiece.gadgetPiece.transform.position = Vector3.Lerp(gadgetPosition, targetGadgetPosition, progress);
		}

		this.GetComponent<AudioSource>().volume = 0f;

		// play sound
		if (moveSound.Length > 0)
		{
			AudioSource.PlayClipAtPoint(moveSound[Random.Range(0, this.moveSound.Length)], transform.position);
		}

		// check puzzle completion
		bool complete = true;

		// Every piece must be in its solution slot. The first mismatch ends the check.
		foreach (RuinPuzzlePiece piece in this.pieces)
		{
			if (piece.currentPosition != piece.solutionPosition)
			{
				complete = false;

				break;
			}
		}

		if (complete)
		{
			// play sound
			if (solutionSound)
			{
				AudioSource.PlayClipAtPoint(solutionSound, transform.position);
			}

			// wait
			yield return new WaitForSeconds(1f);

			// fade out
			this.activated = false;
			// Clearing onRange stops Update from reopening the puzzle. The collider is disabled
			// below, so no trigger event sets it again.
			this.onRange = false;

			// Runs alongside this coroutine. The cutscene starts about when that one-second
			// fade-out ends.
			StartCoroutine(this.DeactivatePuzzle());

			// wait for next
			yield return new WaitForSeconds(1f);

			// run cutscene
			cutscene.Run();

			// deactivate collider
			this.GetComponent<Collider>().enabled = false;
		}
		else
		{
			// Unsolved, so input is enabled again.
			this.moving = false;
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

/*
 * Runs a yes/no quit prompt. Escape opens it with No highlighted, left or right swaps the
 * highlight, and activate or Return either quits the application on Yes or closes the prompt on
 * No, as Escape also does. While it is open, InputMaster.targetInput is QUIT; on close, input goes
 * back to the inventory or the game. Each SetState starts fade coroutines for the dark backdrop
 * and the three text meshes. Each coroutine stops after the first frame in which the state differs
 * from the one it started under, so newer fades take over.
 */
using UnityEngine;
using System.Collections;

public class GameQuit : MonoBehaviour {

	public enum GameQuitState { NONE, NO , YES }
	/// <summary>
	/// NONE means closed; YES and NO mean open with that option highlighted.
	/// </summary>
	private GameQuitState gameQuitState;

	[Tooltip("The text mesh with the question.")]
	public GameObject question;
	[Tooltip("The question's string ID.")]
	public string questionTextID;
	private tk2dTextMesh textQuestion;

	[Tooltip("The text mesh saying \"Yes\".")]
	public GameObject yes;
	[Tooltip("The Yes's string ID.")]
	public string yesTextID;
	private tk2dTextMesh textYes;

	[Tooltip("The text mesh saying \"No\".")]
	public GameObject no;
	[Tooltip("The No's string ID.")]
	public string noTextID;
	private tk2dTextMesh textNo;

	[Tooltip("Sound that plays when a cursor button is pressed.")]
	public AudioClip[] cursorMove;
	[Tooltip("Sound that plays when the activation button is pressed.")]
	public AudioClip[] cursorAccept;

	/// <summary>
	/// True while the prompt is in YES or NO, false after NONE.
	/// </summary>
	public bool open;

	void Awake() {
		GameMaster.gameQuit = this;

		gameQuitState = GameQuitState.NONE;
		textQuestion = question.GetComponent<tk2dTextMesh>();
		textYes = yes.GetComponent<tk2dTextMesh>();
		textNo = no.GetComponent<tk2dTextMesh>();

		open = false;
	}

	void Start() {
		// Labels are filled in Start, after every Awake, because ChangeLanguage needs
		// GameMaster.textDisplay and its dictionary to be ready.
		ChangeLanguage();
	}

	// Update is called once per frame
	void Update () {
		if (InputMaster.targetInput == InputMaster.TargetInput.QUIT) {
			if (InputMaster.DownKeyLeft || InputMaster.DownKeyRight) {
				// From YES go to NO; from any other state go to YES.
				if (gameQuitState == GameQuitState.YES) {
					SetState(GameQuitState.NO);
				} else {
					SetState(GameQuitState.YES);
				}

				if (cursorMove.Length > 0) {
					// Integer Random.Range excludes its upper bound, so any clip from 0 to
					// Length-1 can play; the Length check keeps an empty array from being indexed.
					AudioSource.PlayClipAtPoint(cursorMove[Random.Range(0, cursorMove.Length)], transform.position);
				}
			}

			// Only NO closes here; YES, and NONE if it were current, call Application.Quit.
			if (InputMaster.DownKeyActivate || Input.GetKeyDown(KeyCode.Return)) {
				if (gameQuitState == GameQuitState.NO) {
					SetState(GameQuitState.NONE);
				} else {
					Application.Quit();
				}

				if (cursorAccept.Length > 0) {
					AudioSource.PlayClipAtPoint(cursorAccept[Random.Range(0, cursorAccept.Length)], transform.position);
				}
			} else if (InputMaster.DownKeyEsc) {
				SetState(GameQuitState.NONE);
			}
		} else {
			// When the prompt is closed, Escape opens it on NO, so a single activate press right
			// after opening closes the prompt instead of quitting.
			if (InputMaster.DownKeyEsc) {
				SetState(GameQuitState.NO);
			}
		}
	}

	void SetState(GameQuitState newState) {
		gameQuitState = newState;

		switch(gameQuitState) {
			case GameQuitState.YES: {
				// The highlighted option and the question fade to full, the other option to 0.3
				// and the backdrop to 0.7 black.
				open = true;
				InputMaster.targetInput = InputMaster.TargetInput.QUIT;
				StartCoroutine(BkgFadeIn());
				StartCoroutine(TextFadeIn(textQuestion));
				StartCoroutine(TextFadeMid(textNo));
				StartCoroutine(TextFadeIn(textYes));
				break;
			}
			case GameQuitState.NO: {
				open = true;
				InputMaster.targetInput = InputMaster.TargetInput.QUIT;
				StartCoroutine(BkgFadeIn());
				StartCoroutine(TextFadeIn(textQuestion));
				StartCoroutine(TextFadeMid(textYes));
				StartCoroutine(TextFadeIn(textNo));
				break;
			}
			case GameQuitState.NONE: {
				open = false;
				// Input goes back to whichever screen was under the prompt, the inventory if it is
				// still open, otherwise the game.
				if (InventoryMaster.open) {
					InputMaster.targetInput = InputMaster.TargetInput.INVENTORY;
				} else {
					InputMaster.targetInput = InputMaster.TargetInput.GAME;
				}
				StartCoroutine(BkgFadeOut());
				StartCoroutine(TextFadeOut(textQuestion));
				StartCoroutine(TextFadeOut(textNo));
				StartCoroutine(TextFadeOut(textYes));
				break;
			}
			default: {
				break;
			}
		}
	}

	/// <summary>
	/// Alpha rises at 2 units per second (deltaTime / 0.5), so from 0 it reaches 0.7 in about 0.35
	/// s; the Min caps the last step so it lands exactly on 0.7.
	/// </summary>
	IEnumerator BkgFadeIn() {
		GameQuitState currentState = gameQuitState;
		float alpha = GetComponent<Renderer>().material.color.a;
		while (alpha < 0.7f) {
			alpha += Mathf.Min(Time.deltaTime / 0.5f, 0.7f - alpha);
			GetComponent<Renderer>().material.color = new Color(0f, 0f, 0f, alpha);
			yield return null;
			// The check comes after the yield, so every fade writes at least one frame before it
			// can stop.
			if (gameQuitState != currentState) {
				break;
			}
		}
	}

	/// <summary>
	/// Falls at the same 2 units per second from whatever alpha it starts at, with the last step
	/// capped to reach exactly 0.
	/// </summary>
	IEnumerator BkgFadeOut() {
		GameQuitState currentState = gameQuitState;
		float alpha = GetComponent<Renderer>().material.color.a;
		while (alpha > 0f) {
			alpha -= Mathf.Min(Time.deltaTime / 0.5f, alpha);
			GetComponent<Renderer>().material.color = new Color(0f, 0f, 0f, alpha);
			yield return null;
			if (gameQuitState != currentState) {
				break;
			}
		}
	}

	/// <summary>
	/// Fades text from 0 to opaque in 0.5 s; each step is capped by the gap between 1 and the
	/// mesh's current alpha.
	/// </summary>
	IEnumerator TextFadeIn(tk2dTextMesh text) {
		GameQuitState currentState = gameQuitState;
		float alpha = text.color.a;
		while (alpha < 1f) {
			alpha += Mathf.Min(Time.deltaTime / 0.5f, 1f - text.color.a);
			text.color = new Color(1f, 1f, 1f, alpha);
			yield return null;
			if (gameQuitState != currentState) {
				break;
			}
		}
	}

	/// <summary>
	/// Moves toward 0.3 from whichever side it starts; for example the highlighted 1.0 drops to 0.3
	/// in about 0.35 s when the highlight moves away.
	/// </summary>
	IEnumerator TextFadeMid(tk2dTextMesh text) {
		GameQuitState currentState = gameQuitState;
		float alpha = text.color.a;
		if (alpha < 0.3f) {
			while (alpha < 0.3f) {
				alpha += Mathf.Min(Time.deltaTime / 0.5f, 0.3f - text.color.a);
				text.color = new Color(1f, 1f, 1f, alpha);
				yield return null;
				if (gameQuitState != currentState) {
					break;
				}
			}
		} else {
			while (alpha > 0.3f) {
				alpha -= Mathf.Min(Time.deltaTime / 0.5f, text.color.a - 0.3f);
				text.color = new Color(1f, 1f, 1f, alpha);
				yield return null;
				if (gameQuitState != currentState) {
					break;
				}
			}
		}
	}

	/// <summary>
	/// Fades to fully transparent at 2 units per second, capped so alpha does not go below 0.
	/// </summary>
	IEnumerator TextFadeOut(tk2dTextMesh text) {
		GameQuitState currentState = gameQuitState;
		float alpha = text.color.a;
		while (alpha > 0f) {
			alpha -= Mathf.Min(Time.deltaTime / 0.5f, text.color.a);
			text.color = new Color(1f, 1f, 1f, alpha);
			yield return null;
			if (gameQuitState != currentState) {
				break;
			}
		}
	}

	/// <summary>
	/// Public, so the labels can be refreshed when the language changes; each ID must be a key in
	/// textDictionary.
	/// </summary>
	public void ChangeLanguage() {
		textQuestion.text = GameMaster.textDisplay.textDictionary[questionTextID] as string;
		textYes.text = GameMaster.textDisplay.textDictionary[yesTextID] as string;
		textNo.text = GameMaster.textDisplay.textDictionary[noTextID] as string;
	}
}

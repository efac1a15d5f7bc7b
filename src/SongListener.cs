/*
 * While the player is inside this trigger and owns song 1, pressing activate starts or stops song
 * playing. While playing, song keys 1–3 lock control and run the matching cutscene. Entering or
 * leaving the range switches the statue's state and resets listening.
 */
using UnityEngine;

public class SongListener : MonoBehaviour {

	public GameObject songOneAction;
	public GameObject songTwoAction;
	public GameObject songThreeAction;

	private bool isListening;
	private bool isOnRange;

	public BirdStatueAnimation songStatue;

	private void Update() {
		if (InputMaster.DownKeyActivate) {
			// Starting needs the player standing, and stopping needs the song-playing state; in
			// any other state the key does nothing.
			if (GameMaster.HasSong(1) && isOnRange && PlayerMovement.controlsEnabled) {
				if (isListening && GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.PLAYING_SONG) {
					GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.PLAYING_SONG_END);
					isListening = false;
				}
				else if (GameMaster.playerMovement.playerState == PlayerMovement.PlayerState.STANDING) {
					GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.PLAYING_SONG);
					isListening = true;
				}
			}
		}

		// At most one song key is handled per frame, checked in the order 1, 2, 3, and only for
		// songs the player owns.
		if (isListening) {
			if (InputMaster.DownKeySong1 && GameMaster.HasSong(1) && PlayerMovement.controlsEnabled) {
				RespondSong1();
			}
			else if (InputMaster.DownKeySong2 && GameMaster.HasSong(2) && PlayerMovement.controlsEnabled) {
				RespondSong2();
			}
			else if (InputMaster.DownKeySong3 && GameMaster.HasSong(3) && PlayerMovement.controlsEnabled) {
				RespondSong3();
			}
		}
	}

	private void RespondSong1() {
		// An unassigned action makes that song do nothing, and the player stays in the playing
		// state.
		if (songOneAction != null) {
			GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.CONTROL_LOCKED);
			songOneAction.GetComponent<CutsceneTrigger>().Run();
		}
	}

	private void RespondSong2() {
		if (songTwoAction != null) {
			GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.CONTROL_LOCKED);
			songTwoAction.GetComponent<CutsceneTrigger>().Run();
		}
	}

	private void RespondSong3() {
		if (songThreeAction != null) {
			GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.CONTROL_LOCKED);
			songThreeAction.GetComponent<CutsceneTrigger>().Run();
		}
	}

	private void OnTriggerEnter(Collider collider) {
		// Only the player's collider counts, and only once song 1 is owned; before that, the
		// statue and range flags stay unchanged.
		if (collider == GameMaster.player.GetComponent<Collider>() && GameMaster.HasSong(1)) {
			songStatue.SetState(true);
			isListening = false;
			isOnRange = true;
		}
	}

	private void OnTriggerExit(Collider collider) {
		if (collider == GameMaster.player.GetComponent<Collider>() && GameMaster.HasSong(1)) {
			songStatue.SetState(false);
			isListening = false;
			isOnRange = false;
		}
	}
}

/*
 * Activation puts the player into the song-playing state and starts listening. While listening, a
 * PlaySong1 press runs the cutscene on songOneAction and stops listening.
 */
using UnityEngine;

public class TutorialSongListener : Activable
{
	public GameObject songOneAction;
	
	private bool isListening;

	public override void Activate()
	{
		GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.PLAYING_SONG);

		this.isListening = true;
	}
	
	private void Update()
	{
		if (this.isListening && Input.GetButtonDown("PlaySong1"))
		{
			this.RespondSong1();
		}
	}
	
	private void RespondSong1()
	{
		// With no action assigned, the press is ignored and listening continues.
		if (this.songOneAction != null)
		{
			this.songOneAction.GetComponent<CutsceneTrigger>().Run();
			
			this.isListening = false;
		}
	}
}

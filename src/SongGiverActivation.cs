/*
 * On activation, gives the player the configured song through GameMaster.
 */
using UnityEngine;

public class SongGiverActivation : Activable {

	public int song;

	public override void Activate() {
		GameMaster.GiveSong(song);
	}
}

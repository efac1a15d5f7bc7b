using UnityEngine;

public class SongTakerActivation : Activable {

	public int song;

	/// <summary>
	/// Passes song to GameMaster.TakeSong when this object is activated.
	/// </summary>
	public override void Activate() {
		GameMaster.TakeSong(song);
	}
}

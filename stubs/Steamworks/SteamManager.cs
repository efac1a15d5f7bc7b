// Stand-in for the SteamManager helper script that ships with Steamworks.NET's Unity package, written
// for this project. There is no Steam client here, so Initialized stays false unless a test sets it.
using UnityEngine;
using Steamworks;

public class SteamManager : MonoBehaviour {
	/// <summary>False by default; the Steamworks stand-in refuses every request while it is false.</summary>
	public static bool Initialized { get; set; }

	void Update() {
		if (Initialized) SteamAPI.RunCallbacks();
	}
}

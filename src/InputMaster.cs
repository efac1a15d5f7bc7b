/*
 * Turns keyboard and gamepad input into static flags that other scripts poll, and owns the map of
 * rebindable keys. Awake loads ten named bindings from PlayerPrefs, each falling back to a default
 * key. Each frame Update refreshes every Down flag, true only on the frame of the press, and every
 * Hold flag, true while held. Each flag combines the bound key with a gamepad button of a fixed
 * name. ReplaceKey rebinds an action and saves it, and targetInput records which screen currently
 * takes input.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InputMaster : MonoBehaviour {
	
	public enum TargetInput { GAME, INVENTORY, QUIT }
	/// <summary>
	/// The action names here are also the PlayerPrefs keys that bindings are saved under.
	/// </summary>
	private static IDictionary<string, KeyCode> keycodes;
	public static bool HoldKeyUp = false;
	public static bool DownKeyUp = false;
	public static bool HoldKeyDown = false;
	public static bool DownKeyDown = false;
	public static bool HoldKeyLeft = false;
	public static bool DownKeyLeft = false;
	public static bool HoldKeyRight = false;
	public static bool DownKeyRight = false;
	public static bool HoldKeyActivate = false;
	public static bool DownKeyActivate = false;
	public static bool HoldKeySong1 = false;
	public static bool DownKeySong1 = false;
	public static bool HoldKeySong2 = false;
	public static bool DownKeySong2 = false;
	public static bool HoldKeySong3 = false;
	public static bool DownKeySong3 = false;
	public static bool HoldKeyInventory = false;
	public static bool DownKeyInventory = false;
	public static bool HoldKeyEsc = false;
	public static bool DownKeyEsc = false;
	[Range(0f, 1f), Tooltip("The analog sensitivity. The lower it is, the lesser the movement needed to activate. Too much sensitivity will cause the player to get stuck on ladders and other things.")]
	public float analogSensitivity;

	/// <summary>
	/// GameQuit sets this to QUIT while its prompt is open and back to GAME or INVENTORY when it
	/// closes.
	/// </summary>
	public static TargetInput targetInput;

	void Awake() {
		targetInput = TargetInput.GAME;
		keycodes = new Dictionary<string, KeyCode>();
		if (PlayerPrefs.HasKey("upKey")) {
			// Saved values are KeyCode names written by ReplaceKey through ToString, so they parse
			// back; a name that is not a KeyCode makes Enum.Parse throw.
			keycodes.Add("upKey", (KeyCode) System.Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("upKey")));
		} else {
			keycodes.Add("upKey", KeyCode.UpArrow);
		}
		if (PlayerPrefs.HasKey("downKey")) {
			keycodes.Add("downKey", (KeyCode) System.Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("downKey")));
		} else {
			keycodes.Add("downKey", KeyCode.DownArrow);
		}
		if (PlayerPrefs.HasKey("leftKey")) {
			keycodes.Add("leftKey", (KeyCode) System.Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("leftKey")));
		} else {
			keycodes.Add("leftKey", KeyCode.LeftArrow);
		}
		if (PlayerPrefs.HasKey("rightKey")) {
			keycodes.Add("rightKey", (KeyCode) System.Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("rightKey")));
		} else {
			keycodes.Add("rightKey", KeyCode.RightArrow);
		}
		if (PlayerPrefs.HasKey("activateKey")) {
			keycodes.Add("activateKey", (KeyCode) System.Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("activateKey")));
		} else {
			keycodes.Add("activateKey", KeyCode.Space);
		}
		if (PlayerPrefs.HasKey("song1Key")) {
			keycodes.Add("song1Key", (KeyCode) System.Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("song1Key")));
		} else {
			keycodes.Add("song1Key", KeyCode.Q);
		}
		if (PlayerPrefs.HasKey("song2Key")) {
			keycodes.Add("song2Key", (KeyCode) System.Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("song2Key")));
		} else {
			keycodes.Add("song2Key", KeyCode.W);
		}
		if (PlayerPrefs.HasKey("song3Key")) {
			keycodes.Add("song3Key", (KeyCode) System.Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("song3Key")));
		} else {
			keycodes.Add("song3Key", KeyCode.E);
		}
		if (PlayerPrefs.HasKey("inventoryKey")) {
			keycodes.Add("inventoryKey", (KeyCode) System.Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("inventoryKey")));
		} else {
			keycodes.Add("inventoryKey", KeyCode.I);
		}
		if (PlayerPrefs.HasKey("escape")) {
			keycodes.Add("escape", (KeyCode) System.Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("escape")));
		} else {
			keycodes.Add("escape", KeyCode.Escape);
		}
	}

	// Update is called once per frame
	void Update () {
		// Every lookup here needs all ten names to be in keycodes, which Awake guarantees by
		// adding each one either from PlayerPrefs or as a default.
		DownKeyUp = Input.GetKeyDown(keycodes["upKey"]) || Input.GetButtonDown("MenuUp");
		DownKeyDown = Input.GetKeyDown(keycodes["downKey"]) || Input.GetButtonDown("MenuDown");
		DownKeyLeft = Input.GetKeyDown(keycodes["leftKey"]) || Input.GetButtonDown("MenuLeft");
		DownKeyRight = Input.GetKeyDown(keycodes["rightKey"]) || Input.GetButtonDown("MenuRight");
		DownKeyActivate = Input.GetKeyDown(keycodes["activateKey"]) || Input.GetButtonDown("Activate");
		DownKeySong1 = Input.GetKeyDown(keycodes["song1Key"]) || Input.GetButtonDown("PlaySong1");
		DownKeySong2 = Input.GetKeyDown(keycodes["song2Key"]) || Input.GetButtonDown("PlaySong2");
		DownKeySong3 = Input.GetKeyDown(keycodes["song3Key"]) || Input.GetButtonDown("PlaySong3");
		DownKeyEsc = Input.GetKeyDown(keycodes["escape"]) || Input.GetButtonDown("Escape");
		DownKeyInventory = Input.GetKeyDown(keycodes["inventoryKey"]) || Input.GetButtonDown("Inventory");
		
		// The gamepad side uses GetButton, so a held button counts as held on every frame.
		HoldKeyUp = Input.GetKey(keycodes["upKey"]) || Input.GetButton("MenuUp");
		HoldKeyDown = Input.GetKey(keycodes["downKey"]) || Input.GetButton("MenuDown");
		HoldKeyLeft = Input.GetKey(keycodes["leftKey"]) || Input.GetButton("MenuLeft");
		HoldKeyRight = Input.GetKey(keycodes["rightKey"]) || Input.GetButton("MenuRight");
		HoldKeyActivate = Input.GetKey(keycodes["activateKey"]) || Input.GetButton("Activate");
		HoldKeySong1 = Input.GetKey(keycodes["song1Key"]) || Input.GetButton("PlaySong1");
		HoldKeySong2 = Input.GetKey(keycodes["song2Key"]) || Input.GetButton("PlaySong2");
		HoldKeySong3 = Input.GetKey(keycodes["song3Key"]) || Input.GetButton("PlaySong3");
		HoldKeyInventory = Input.GetKey(keycodes["inventoryKey"]) || Input.GetButton("Inventory");
		HoldKeyEsc = Input.GetKey(keycodes["escape"]) || Input.GetButton("Escape");
	}

	/// <summary>
	/// If newKeyCode already belongs to another action, that action takes this action's old key, so
	/// two actions never share one. For example, with upKey = UpArrow and downKey = DownArrow,
	/// ReplaceKey("upKey", DownArrow) leaves downKey = UpArrow and upKey = DownArrow, and both are
	/// saved.
	/// </summary>
	public static void ReplaceKey(string key, KeyCode newKeyCode) {
		foreach (KeyValuePair<string, KeyCode> pair in keycodes) {
			if (pair.Value == newKeyCode) {
				keycodes[pair.Key] = keycodes[key];
				PlayerPrefs.SetString(pair.Key, keycodes[key].ToString());
				// Stops at the first action holding the key; with unique bindings there is at most
				// one.
				break;
			}
		}

		// Sets and saves the new binding whether or not a swap happened.
		keycodes[key] = newKeyCode;
		PlayerPrefs.SetString(key, keycodes[key].ToString());
	}

	/// <summary>
	/// An unknown action name throws KeyNotFoundException from the dictionary indexer.
	/// </summary>
	public static KeyCode GetKeyCode(string key) {
		return keycodes[key];
	}
}

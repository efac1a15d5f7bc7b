/*
 * Keeps one game-wide object that survives scene loads and that other scripts reach through static
 * fields; any later copy destroys itself in Awake. Awake caches sibling components and the tagged
 * player, then applies saved settings from PlayerPrefs: volume, resolution, shadows, bloom and
 * blur. Static LoadLevel and LoadLevelAsync run their coroutines on the surviving instance. The
 * song and page flags are bool fields on that instance, set and read through static helpers that
 * take a number.
 */
using UnityEngine;
using System.Collections;

public class GameMaster : MonoBehaviour {

	public enum GameState { RUNNING, MAIN_MENU, LOADING, PAUSED }
	/// <summary>
	/// LevelLoad sets this to LOADING while it fades out and loads, then sets it back to RUNNING.
	/// </summary>
	public static GameState gameState;

	/// <summary>
	/// Backs every static method below, and only the surviving copy assigns it in Awake.
	/// </summary>
	private static GameMaster instance;
	public static ScreenFade screenFade;
	public static GameVolume gameVolume;
	public static GameBrightness gameBrightness;
	/// <summary>
	/// cheatCodes, textDisplay and gameQuit are not assigned in this class; GameQuit, for one,
	/// registers itself from its own Awake.
	/// </summary>
	public static CheatCodes cheatCodes;
	public static TextDisplay textDisplay;
	public static GameQuit gameQuit;

	public static GameObject player;
	public static PlayerMovement playerMovement;
	public static PlayerAnimations playerAnimations;
	public static PlayerFacialAnimations playerFacialAnimations;
	public static GameObject mainCamera;

	public bool hasSong1;
	public bool hasSong2;
	public bool hasSong3;

	public bool hasPage1;
	public bool hasPage2;
	public bool hasPage3;
	public bool hasPage4;
	public bool hasPage5;
	public bool hasPage6;
	
	void Awake() {
		// A scene that is reloaded brings a second object with the same tag. The newcomer destroys
		// itself and returns before it can overwrite the statics that point at the first copy.
		if (GameObject.FindGameObjectsWithTag(gameObject.tag).Length > 1) {
			Destroy(gameObject);
			return;
		} else {
			DontDestroyOnLoad(gameObject);
		}

		instance = this;
		screenFade = GetComponent<ScreenFade>();
		gameVolume = GetComponent<GameVolume>();
		gameBrightness = GetComponent<GameBrightness>();
		// The player belongs to the scene, so it can be missing (for example in a menu), which is
		// why the component lookups are guarded.
		player = GameObject.FindGameObjectWithTag("Player");
		if (player != null) {
			playerMovement = player.GetComponent<PlayerMovement>();
			playerAnimations = player.GetComponent<PlayerAnimations>();
		}

		Application.targetFrameRate = 60;
		QualitySettings.vSyncCount = 1;
		Cursor.visible = false;

		// SetMasterVolume clamps to 0–10 and only touches AudioListener, so it works even though
		// GameVolume.Start has not yet created its source lists.
		if (PlayerPrefs.HasKey("MasterVolume")) {
			gameVolume.SetMasterVolume(PlayerPrefs.GetInt("MasterVolume"));
		}
		if (PlayerPrefs.HasKey("ResolutionWidth")) {
			// Restores a saved width and height in fullscreen only if the display reports that
			// exact size; a size that is no longer available is ignored.
			for (int i = 0; i < Screen.resolutions.Length; i++) {
				if (PlayerPrefs.GetInt("ResolutionWidth") == Screen.resolutions[i].width && PlayerPrefs.GetInt("ResolutionHeight") == Screen.resolutions[i].height) {
					Screen.SetResolution(Screen.resolutions[i].width, Screen.resolutions[i].height, true);
					screenFade.ResetResolution();
				}
			}
		}
		if (PlayerPrefs.HasKey("shadows")) {
			// Any saved value other than 0 counts as on; a shadow distance of 0 leaves no range in
			// which shadows are drawn.
			if (PlayerPrefs.GetInt("shadows") == 0) {
				QualitySettings.shadowDistance = 0f;
			} else {
				QualitySettings.shadowDistance = 20f;
			}
		}
		if (PlayerPrefs.HasKey("bloom")) {
			if (PlayerPrefs.GetInt("bloom") == 0) {
				CameraControl.bloomEnabled = false;
			} else {
				CameraControl.bloomEnabled = true;
			}
		}
		if (PlayerPrefs.HasKey("blur")) {
			if (PlayerPrefs.GetInt("blur") == 0) {
				CameraControl.blurEnabled = false;
			} else {
				CameraControl.blurEnabled = true;
			}
		}
	}

	/// <summary>
	/// Re-finds the player after each load, because the persistent statics would otherwise keep
	/// pointing at objects from the previous scene.
	/// </summary>
	void OnLevelWasLoaded() {
		player = GameObject.FindGameObjectWithTag("Player");
		if (player != null) {
			playerMovement = player.GetComponent<PlayerMovement>();
			playerAnimations = player.GetComponent<PlayerAnimations>();
		}
	}

	public static void LoadLevel(string levelName, Color fadeColor, float fadeOutTime, float fadeInTime, bool fadeSound = false) {
		// The coroutine runs on the DontDestroyOnLoad instance, so it keeps going across the scene
		// change it triggers.
		instance.StartCoroutine(instance.LevelLoad(levelName, fadeColor, fadeOutTime, fadeInTime, fadeSound));
	}
	
	IEnumerator LevelLoad(string levelName, Color fadeColor, float fadeOutTime, float fadeInTime, bool fadeSound) {
		gameState = GameState.LOADING;
		screenFade.FadeOut(fadeOutTime, fadeColor);
		if (fadeSound) {
			gameVolume.FadeOut(fadeOutTime);
		}
		// The fade-out gets its full time before the switch; for example fadeOutTime 1.5 fades
		// screen and, if asked, sound for 1.5 s, then loads and fades back in with the same
		// colour.
		yield return new WaitForSeconds(fadeOutTime);
		Application.LoadLevel(levelName);
		screenFade.FadeIn(fadeInTime, fadeColor);
		if (fadeSound) {
			gameVolume.FadeIn(fadeInTime);
		}
		gameState = GameState.RUNNING;
	}

	public static void LoadLevelAsync(string levelName, float interval) {
		instance.StartCoroutine(instance.LevelLoadAsync(levelName, interval));
	}

	IEnumerator LevelLoadAsync(string levelName, float interval) {
		AsyncOperation loading = Application.LoadLevelAsync(levelName);
		// The scene loads in the background but is held back from activating until interval
		// seconds have passed.
		loading.allowSceneActivation = false;
		yield return new WaitForSeconds(interval);
		gameState = GameState.LOADING;
		loading.allowSceneActivation = true;
		gameState = GameState.RUNNING;
	}

	/// <summary>
	/// Numbers other than 1–3 are ignored, and nothing happens before a GameMaster has run Awake.
	/// </summary>
	public static void GiveSong(int songNumber) {
		if (instance != null) {
			if (songNumber == 1) {
				instance.hasSong1 = true;
			} else if (songNumber == 2) {
				instance.hasSong2 = true;
			} else if (songNumber == 3) {
				instance.hasSong3 = true;
			}
		}
	}
	public static void TakeSong(int songNumber) {
		if (instance != null) {
			if (songNumber == 1) {
				instance.hasSong1 = false;
			} else if (songNumber == 2) {
				instance.hasSong2 = false;
			} else if (songNumber == 3) {
				instance.hasSong3 = false;
			}
		}
	}
	/// <summary>
	/// Numbers outside 1–3 return false, but unlike GiveSong and TakeSong this reads instance
	/// without a null check.
	/// </summary>
	public static bool HasSong(int songNumber) {
		if (songNumber == 1) {
			return instance.hasSong1;
		} else if (songNumber == 2) {
			return instance.hasSong2;
		} else if (songNumber == 3) {
			return instance.hasSong3;
		} else {
			return false;
		}
	}

	/// <summary>
	/// Numbers outside 1–6 are ignored; like HasPage, it reads instance without a null check.
	/// </summary>
	public static void GivePage(int pageNumber) {
		if (pageNumber == 1) {
			instance.hasPage1 = true;
		} else if (pageNumber == 2) {
			instance.hasPage2 = true;
		} else if (pageNumber == 3) {
			instance.hasPage3 = true;
		} else if (pageNumber == 4) {
			instance.hasPage4 = true;
		} else if (pageNumber == 5) {
			instance.hasPage5 = true;
		} else if (pageNumber == 6) {
			instance.hasPage6 = true;
		}
	}
	public static bool HasPage(int pageNumber) {
		if (pageNumber == 1) {
			return instance.hasPage1;
		} else if (pageNumber == 2) {
			return instance.hasPage2;
		} else if (pageNumber == 3) {
			return instance.hasPage3;
		} else if (pageNumber == 4) {
			return instance.hasPage4;
		} else if (pageNumber == 5) {
			return instance.hasPage5;
		} else if (pageNumber == 6) {
			return instance.hasPage6;
		} else {
			return false;
		}
	}
}

/*
 * Exercises the game's persistent systems through the simulated engine: the quit prompt,
 * inventory, cheat codes, screen fade and level loading, volume and music, subtitles and world
 * text, camera follow, bounds and focus, the Steam stats and the action log. Most tests start from
 * Scene.Persistent, then press keys or call the component's public methods and step frames or
 * seconds before reading state back. Input focus moves between GAME, INVENTORY and QUIT through
 * InputMaster.targetInput, and several tests check that the layer on top receives the keys and
 * hands focus back when it closes.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using Steamworks;
using UnityEngine;
using Xunit;

public class InGameTests {
	/// <summary>
	/// Item finds the named object in the scene and returns its InventoryObject, Alpha reads a text
	/// mesh's color alpha, and Lines collects the inventory's text lines in order.
	/// </summary>
	static InventoryObject Item(string name) { return GameObject.Find(name).GetComponent<InventoryObject>(); }
	static float Alpha(GameObject text) { return text.GetComponent<tk2dTextMesh>().color.a; }
	static string[] Lines(InventoryMaster inventory) { return inventory.textMeshes.Select(t => t.text).ToArray(); }

	[Fact]
	public void QuitPromptOpensOnNoTogglesClosesAndQuitsOnYes() {
		Scene.Persistent();
		GameQuit quit = GameMaster.gameQuit;
		Material backdrop = quit.GetComponent<Renderer>().material;
		Assert.Equal("Do you want to quit?", quit.question.GetComponent<tk2dTextMesh>().text);
		// Thirty frames after Escape, the question and the focused No are at alpha 1, the
		// unfocused Yes at 0.3 and the backdrop at 0.7. Each value is rounded to two decimals
		// before comparing.
		Scene.Press(KeyCode.Escape);
		Scene.Frames(30);
		Assert.True(quit.open);
		Assert.Equal(InputMaster.TargetInput.QUIT, InputMaster.targetInput);
		Assert.Equal(new[] { 1f, 1f, 0.3f, 0.7f }, new[] { Alpha(quit.question), Alpha(quit.no), Alpha(quit.yes), backdrop.color.a }.Select(a => System.MathF.Round(a * 100f) / 100f));
		Scene.Press(KeyCode.RightArrow);
		Scene.Frames(30);
		Assert.Equal(1f, Alpha(quit.yes), 2);
		Assert.Equal(0.3f, Alpha(quit.no), 2);
		// Left puts the focus back on No and Space answers it. The prompt closes without quitting,
		// everything fades to zero, and input returns to GAME. The two focus moves each played
		// cursor, and the answer played accept.
		Scene.Press(KeyCode.LeftArrow);
		Scene.Press(KeyCode.Space);
		Scene.Frames(40);
		Assert.False(quit.open || Engine.QuitRequested);
		Assert.Equal(InputMaster.TargetInput.GAME, InputMaster.targetInput);
		Assert.Equal(0f, Alpha(quit.question) + Alpha(quit.no) + Alpha(quit.yes) + backdrop.color.a);
		Assert.Equal(new[] { "cursor", "cursor", "accept" }, AudioSource.playedAtPoint.Select(p => p.clip.name));

		// With no frames between the presses, reopening, Left and Return already raise the quit
		// request.
		Scene.Press(KeyCode.Escape);
		Scene.Press(KeyCode.LeftArrow);
		Scene.Press(KeyCode.Return);
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void QuitPromptOverTheInventoryClosesOnEscAndHandsInputBack() {
		Scene.Persistent();
		Scene.Player();
		Engine.Step();
		Scene.Press(KeyCode.I);
		Scene.Frames(70);
		Scene.Press(KeyCode.Escape);
		Assert.True(GameMaster.gameQuit.open);
		Scene.Press(KeyCode.I);
		Assert.True(InventoryMaster.open);
		Scene.Press(KeyCode.Escape);
		Assert.False(GameMaster.gameQuit.open || Engine.QuitRequested);
		Assert.Equal(InputMaster.TargetInput.INVENTORY, InputMaster.targetInput);
	}

	[Fact]
	public void InventorySortsItemsFocusesTheNewOneAndBrowsesWhileOpen() {
		Scene.Persistent();
		Scene.Player();
		Engine.Step();
		InventoryMaster inventory = Object.FindObjectOfType<InventoryMaster>();
		Assert.Equal("The inventory is empty.", inventory.textMeshes[1].text);
		// Items are kept sorted by name whatever the order of adding, and each name in the string
		// ends with a comma. They sit 2 units apart on x, Amulet at 0 and Feather at 2. The text
		// shows the focused item, Amulet, the last one added, with its name and description and
		// the other lines blank.
		InventoryMaster.AddItem(Item("Feather"));
		InventoryMaster.AddItem(Item("Amulet"));
		Assert.Equal("Amulet,Feather,", InventoryMaster.InventoryToString());
		Assert.Equal(new[] { 0f, 2f }, new[] { Item("Amulet").transform.localPosition.x, Item("Feather").transform.localPosition.x });
		Assert.Equal(new[] { "Amulet", "An old amulet.", "", "", "" }, Lines(inventory));

		Scene.Press(KeyCode.I);
		Assert.Equal(InputMaster.TargetInput.INVENTORY, InputMaster.targetInput);
		Scene.Frames(65);
		Assert.True(InventoryMaster.open);
		Assert.Equal(1f, inventory.textMeshes[0].color.a);
		Assert.Equal(0.7f, inventory.background.GetComponent<Renderer>().material.color.a, 3);
		// With two items, the second Right has nowhere to go, so the focus is on Feather. The
		// group shifts to -2 to bring Feather to the centre, and the focused item is at scale 1
		// while the others are at 0.5.
		Scene.Press(KeyCode.RightArrow);
		Scene.Press(KeyCode.RightArrow);
		Scene.Frames(60);
		Assert.Equal(new[] { "Feather", "A light feather.", "", "", "" }, Lines(inventory));
		Assert.Equal(-2f, inventory.hierarchyGroup.transform.localPosition.x, 2);
		Assert.Equal(new[] { 0.5f, 1f }, new[] { Item("Amulet").transform.localScale.x, Item("Feather").transform.localScale.x }.Select(s => System.MathF.Round(s * 100f) / 100f));
		// Two presses to the left land back on Amulet, the first item.
		Scene.Press(KeyCode.LeftArrow);
		Scene.Press(KeyCode.LeftArrow);
		Assert.Equal("Amulet", inventory.textMeshes[0].text);

		// Closing gives input back to GAME at once, and the text alpha reaches 0 over the same 65
		// frames.
		Scene.Press(KeyCode.I);
		Assert.Equal(InputMaster.TargetInput.GAME, InputMaster.targetInput);
		Scene.Frames(65);
		Assert.False(InventoryMaster.open);
		Assert.Equal(0f, inventory.textMeshes[0].color.a);
	}

	[Fact]
	public void AnItemSortedInBeforeTheFocusedOneTakesTheFocusFromIt() {
		Scene.Persistent();
		foreach (string name in new[] { "Key", "Amulet", "Feather" }) InventoryMaster.AddItem(Item(name));
		// targetScale is 1 for the single focused item and 0.5 for every other.
		Assert.Equal(new[] { 0.5f, 0.5f, 1f }, TitleScene.Items.Select(n => Item(n).targetScale));
	}

	[Fact]
	public void InventoryKeyIsIgnoredWithoutControlsOutsideRunningOverThePromptAndMidFade() {
		Scene.Persistent();
		Scene.Player();
		Engine.Step();
		GameMaster.playerMovement.SetState("Locked");
		Scene.Press(KeyCode.I);
		GameMaster.playerMovement.SetState("Standing");
		GameMaster.gameState = GameMaster.GameState.LOADING;
		Scene.Press(KeyCode.I);
		GameMaster.gameState = GameMaster.GameState.RUNNING;
		Scene.Press(KeyCode.Escape);
		Scene.Press(KeyCode.I);
		Assert.Equal(InputMaster.TargetInput.QUIT, InputMaster.targetInput);
		Scene.Press(KeyCode.Escape);
		Scene.Frames(65);
		Assert.False(InventoryMaster.open);

		Scene.Press(KeyCode.I);
		Scene.Frames(10);
		Scene.Press(KeyCode.I);
		Scene.Frames(60);
		Assert.True(InventoryMaster.open);
	}

	[Fact]
	public void InventoryStringRestoresByNameSkipsUnknownNamesAndFollowsTheLanguage() {
		Scene.Persistent();
		// Ghost names no item, so it is logged and skipped, and the two known names load sorted. A
		// string holding only a comma leaves those two items in place.
		InventoryMaster.StringToInventory("Key,Ghost,Amulet,");
		Assert.Equal("Amulet,Key,", InventoryMaster.InventoryToString());
		Assert.Contains("Error: Inventory item changed name:Ghost\nIgnoring.", Debug.lines);
		InventoryMaster.StringToInventory(",");
		Assert.Equal(2, InventoryMaster.inventoryObjects.Count);

		// After the text display switches to language 1, InventoryObject.ChangeLanguage reloads
		// each item's three description lines.
		GameMaster.textDisplay.ChangeLanguage(1);
		InventoryObject.ChangeLanguage();
		Assert.Equal(new[] { "Chave", "Uma chave enferrujada.", "" }, new[] { Item("Key").inventoryDescription1, Item("Key").inventoryDescription2, Item("Key").inventoryDescription3 });

		// The inventory's scene loaded again, with the focus left on a later item, restores from the start.
		InventoryMaster.AddItem(Item("Feather"));
		// GameMaster is destroyed and the persistent objects are rebuilt with Feather added and
		// focused. StringToInventory then restores Key alone.
		Object.Destroy(GameObject.Find("GameMaster"));
		Engine.Step();
		TitleScene.BuildPersistent();
		Engine.Step();
		InventoryMaster.StringToInventory("Key,");
		Assert.Equal("Key,", InventoryMaster.InventoryToString());
	}

	[Fact]
	public void CheatCodesUnlockThenChangeSpeedAndReloadTheLevel() {
		Scene.Persistent();
		Engine.AddScene("cave", () => Scene.Make("Rock"));
		Application.LoadLevel("cave");
		Engine.Step();
		GameObject rock = GameObject.Find("Rock");
		// Typing the seven letters of the code unlocks the cheats and leaves the level untouched.
		foreach (KeyCode key in new[] { KeyCode.S, KeyCode.U, KeyCode.P, KeyCode.E, KeyCode.R, KeyCode.N, KeyCode.I }) Scene.Press(key);
		Assert.True(rock != null);
		// Two raises and one lowering leave timeScale at 2.
		Scene.Press(KeyCode.Equals);
		Scene.Press(KeyCode.Equals);
		Scene.Press(KeyCode.Minus);
		Assert.Equal(2f, Time.timeScale);
		// R reloads the current level: the old Rock is destroyed and a new one is found in its
		// place.
		Scene.Press(KeyCode.R);
		Assert.True(rock == null && GameObject.Find("Rock") != null);
	}

	[Fact]
	public void CheatSequenceWaitsOnTheSameLetterAfterAWrongKey() {
		Scene.Persistent();
		// After a wrong key the sequence waits on the same letter, so X still expects U and the
		// Equals still expects R. The code completes only with the final I, and the Equals typed
		// inside the sequence changes no speed.
		foreach (KeyCode key in new[] { KeyCode.S, KeyCode.X, KeyCode.U, KeyCode.P, KeyCode.E, KeyCode.Equals, KeyCode.R, KeyCode.N }) Scene.Press(key);
		Assert.Equal(1f, Time.timeScale);
		Scene.Press(KeyCode.I);
		Scene.Press(KeyCode.Equals);
		Assert.Equal(2f, Time.timeScale);
	}

	[Fact]
	public void ScreenFadeAndAsyncLoadFollowTheLatestCall() {
		Scene.Persistent();
		// The persistent scene begins with a black overlay drawn, compared with its alpha set
		// aside, which is gone by 2.1 s.
		Assert.Equal(Color.black, GUI.drawn.Single().color with { a = 1f });
		Engine.Run(2.1f);
		Assert.Empty(GUI.drawn);
		// Half way through a 1 s fade-out the white overlay is near alpha 0.5. The FadeIn called
		// next takes over and clears it within 1 s.
		GameMaster.screenFade.FadeOut(1f, Color.white);
		Engine.Run(0.5f);
		Assert.Equal(Color.white, GUI.drawn.Single().color with { a = 1f });
		Assert.Equal(0.5f, GUI.drawn.Single().color.a, 1);
		GameMaster.screenFade.FadeIn(0.25f, Color.black);
		Engine.Run(1f);
		Assert.Empty(GUI.drawn);

		Engine.AddScene("cave");
		// The load is held back for its 0.5 s delay: nothing has loaded at 0.45 s, cave has loaded
		// at 0.55 s, and the state is back to RUNNING.
		GameMaster.LoadLevelAsync("cave", 0.5f);
		Engine.Run(0.45f);
		Assert.Equal("", Engine.LoadedScene);
		Engine.Run(0.1f);
		Assert.Equal("cave", Engine.LoadedScene);
		Assert.Equal(GameMaster.GameState.RUNNING, GameMaster.gameState);
	}

	[Fact]
	public void VolumesClampAndTheListenerFadesOutAndBackToTheMasterLevel() {
		Scene.Persistent();
		GameVolume volume = GameMaster.gameVolume;
		AudioSource sfx = Scene.Make("Sfx").AddComponent<AudioSource>(), music = Scene.Make("Music").AddComponent<AudioSource>();
		volume.SFXSources.Add(sfx);
		volume.MusicSources.Add(music);
		// The setters take steps from 0 to 10 and clamp: 14 gives 1 and -3 gives 0, while 4 and 6
		// give 0.4 and 0.6. The master step 8 sets the listener to 0.8.
		volume.SetSFXVolume(14);
		volume.SetMusicVolume(-3);
		Assert.Equal(new[] { 1f, 0f }, new[] { sfx.volume, music.volume });
		volume.SetSFXVolume(4);
		volume.SetMusicVolume(6);
		Assert.Equal(new[] { 0.4f, 0.6f }, new[] { sfx.volume, music.volume });
		volume.SetMasterVolume(8);
		Assert.Equal(0.8f, AudioListener.volume);
		// FadeOut over 1 s is near 0.4 at half way, that is half of 0.8. FadeIn then returns to
		// the master level 0.8 rather than to 1.
		volume.FadeOut(1f);
		Engine.Run(0.5f);
		Assert.Equal(0.4f, AudioListener.volume, 1);
		Engine.Run(0.55f);
		Assert.Equal(0f, AudioListener.volume);
		volume.FadeIn(0.5f);
		Engine.Run(0.55f);
		Assert.Equal(0.8f, AudioListener.volume, 4);
	}

	[Fact]
	public void MusicFadesFollowTheLatestCallAndPersistentMusicSurvivesALoad() {
		Scene.Persistent();
		AudioSource layer = Scene.Make("Layer").AddComponent<AudioSource>(), song = Scene.Make("Song").AddComponent<AudioSource>();
		AudioVolumeControl control = layer.gameObject.AddComponent<AudioVolumeControl>();
		MusicPersistThroughScenes persist = song.gameObject.AddComponent<MusicPersistThroughScenes>();
		Engine.Step();
		// Half way through a fade to 0 over 1 s the layer is near 0.5, which shows it started at
		// 1. The second FadeTo calls replace the running fades, so both sources end at 0.8 rather
		// than 0.
		control.FadeTo(0f, 1f);
		persist.FadeTo(0f, 1f);
		Engine.Run(0.5f);
		Assert.Equal(0.5f, layer.volume, 1);
		control.FadeTo(0.8f, 0.25f);
		persist.FadeTo(0.8f, 0.25f);
		Engine.Run(1f);
		Assert.Equal(new[] { 0.8f, 0.8f }, new[] { layer.volume, song.volume });
		// After the level load the plain layer's object is destroyed, and the song carrying
		// MusicPersistThroughScenes survives.
		Application.LoadLevel("cave");
		Engine.Step();
		Assert.True(layer == null && song != null);
	}

	[Fact]
	public void SubtitlesAndWorldTextFadeInHoldAndFadeOut() {
		Scene.Persistent();
		tk2dTextMesh subtitle = GameObject.Find("Subtitles").GetComponent<tk2dTextMesh>();
		WorldTextMesh world = Scene.WorldText("Sign");
		GameObject sign = world.gameObject;
		tk2dTextMesh signText = sign.GetComponent<tk2dTextMesh>();
		Engine.Step();
		// Both texts use the same timings and are fully shown at 1.4 s. The sign is part way
		// through its fade at 1.8 s, and by 2.2 s both are at alpha 0 with their renderers off.
		// The lvl_ keys resolve to Caves and Ruins.
		GameMaster.textDisplay.DisplayText("lvl_cave", 0.5f, 0.5f, 1f);
		world.DisplayText("lvl_ruins", 0.5f, 0.5f, 1f);
		Engine.Run(1.4f);
		Assert.Equal(new[] { "Caves", "Ruins" }, new[] { subtitle.text, signText.text });
		Assert.Equal(new[] { 1f, 1f }, new[] { subtitle.color.a, signText.color.a });
		Assert.True(subtitle.GetComponent<Renderer>().enabled && sign.GetComponent<Renderer>().enabled);
		Engine.Run(0.4f);
		Assert.InRange(signText.color.a, 0.1f, 0.9f);
		Engine.Run(0.4f);
		Assert.Equal(new[] { 0f, 0f }, new[] { subtitle.color.a, signText.color.a });
		Assert.False(subtitle.GetComponent<Renderer>().enabled || sign.GetComponent<Renderer>().enabled);
		// A language change while a subtitle holds leaves the later ones to fade out as ever.
		GameMaster.textDisplay.DisplayText("lvl_cave", 0.1f, 0.1f, 0.5f);
		Engine.Run(0.3f);
		GameMaster.textDisplay.ChangeLanguage(1);
		Engine.Run(0.5f);
		GameMaster.textDisplay.DisplayText("lvl_cave", 0.1f, 0.1f, 0.2f);
		Engine.Run(0.6f);
		Assert.False(subtitle.color.a > 0f || subtitle.GetComponent<Renderer>().enabled);
	}

	/// <summary>
	/// Counts the log lines for a missing text key; each DisplayText with an unknown key adds one.
	/// </summary>
	static int Missing() { return Debug.lines.Count(l => l == "Error: Text at this identifier does not exist."); }

	[Fact]
	public void OverlappingTextsLeaveTheFadeOutToTheLastAndUnknownKeysShowEmpty() {
		Scene.Persistent();
		tk2dTextMesh subtitle = GameObject.Find("Subtitles").GetComponent<tk2dTextMesh>();
		WorldTextMesh world = Scene.WorldText("Sign");
		tk2dTextMesh signText = world.GetComponent<tk2dTextMesh>();
		Engine.Step();
		// The forest subtitle replaces the cave one 0.3 s in, and the cave subtitle's own fade-out
		// does not cut it short. At 1.8 s Forest is at full alpha, and by 3.3 s its renderer is
		// off.
		GameMaster.textDisplay.DisplayText("lvl_cave", 0.2f, 0.5f, 0.5f);
		Engine.Run(0.3f);
		GameMaster.textDisplay.DisplayText("lvl_forest", 0.2f, 0.5f, 2f);
		Engine.Run(1.5f);
		Assert.Equal("Forest", subtitle.text);
		Assert.Equal(1f, subtitle.color.a);
		Engine.Run(1.5f);
		Assert.False(subtitle.GetComponent<Renderer>().enabled);

		// An unknown key empties the sign's text and logs one error, yet its fade still runs: full
		// at 0.2 s and back to 0 after 0.5 s more.
		world.DisplayText("lvl_cave", 0.1f, 1f, 0.1f);
		Engine.Run(0.5f);
		world.DisplayText("nope", 0.1f, 0.1f, 0.2f);
		Assert.Equal("", signText.text);
		Assert.Equal(1, Missing());
		Engine.Run(0.2f);
		Assert.Equal(1f, signText.color.a);
		Engine.Run(0.5f);
		Assert.Equal(0f, signText.color.a);
		GameMaster.textDisplay.DisplayText("nope", 0.1f, 0.1f, 0.1f);
		Assert.Equal("", subtitle.text);
		Assert.Equal(2, Missing());
	}

	[Fact]
	public void CameraFollowsAheadOfThePlayerAndReturnsWhenItStops() {
		Scene.Persistent();
		GameObject player = Scene.Player();
		Engine.Step();
		Transform camera = GameMaster.mainCamera.transform;
		// The camera starts offset (0, 2, -10) from a player at the origin.
		Assert.Equal(new Vector3(0f, 2f, -10f), camera.position);
		Input.SetKey(KeyCode.RightArrow, true);
		Engine.Run(2f);
		// After 2 s of walking right the camera leads the player by 0.5 to 1.5 units. Three
		// seconds after stopping it is back over the player at the same height and depth offsets.
		Assert.InRange(camera.position.x - player.transform.position.x, 0.5f, 1.5f);
		Input.SetKey(KeyCode.RightArrow, false);
		Engine.Run(3f);
		Assert.Equal(player.transform.position.x, camera.position.x, 2);
		Assert.Equal(new Vector2(2f, -10f), new Vector2(camera.position.y - player.transform.position.y, camera.position.z));
	}

	[Fact]
	public void CameraZonesClampAndOverviewWhileThePlayerIsInsideAndStatesStack() {
		Scene.Persistent();
		GameObject player = Scene.Player(10f);
		// The bounds box is centred at x 10 and is 6 wide. Its Right child at local -2 is at world
		// x 8, and that is where the camera stops, still held on the player at 10. The children
		// are gone after the first step.
		BoxCollider bounds = Scene.Trigger("Bounds", new Vector3(10f, 1f, 0f), new Vector3(6f, 4f, 4f));
		TitleScene.Child(bounds.gameObject, "Right", -2f);
		TitleScene.Child(bounds.gameObject, "Left", -4f);
		bounds.gameObject.AddComponent<CameraBounds>();
		BoxCollider overview = Scene.Trigger("Overview", new Vector3(30f, 1f, 0f), new Vector3(4f, 4f, 4f));
		// The overview Point is at local (0, 5, -20) under a trigger centred at (30, 1, 0), so the
		// camera eases to (30, 6, -20).
		TitleScene.Child(overview.gameObject, "Point", 0f, 5f).transform.localPosition = new Vector3(0f, 5f, -20f);
		overview.gameObject.AddComponent<CameraOverview>();
		Engine.Step();
		Transform camera = GameMaster.mainCamera.transform;
		Assert.Equal(0, bounds.transform.childCount);
		Engine.Run(2f);
		Assert.Equal(new Vector3(8f, 2f, -10f), Round(camera.position));

		// Put straight into the overview trigger, the camera is already at x 30 after 0.05 s and
		// then eases to the point. Leaving for x 50 brings back the plain follow at offset (0, 2,
		// -10).
		player.transform.position = new Vector3(30f, 0f, 0f);
		Engine.Run(0.05f);
		Assert.Equal(30f, camera.position.x, 3);
		Engine.Run(6f);
		Assert.Equal(new Vector3(30f, 6f, -20f), Round(camera.position));
		player.transform.position = new Vector3(50f, 0f, 0f);
		Engine.Run(3f);
		Assert.Equal(new Vector3(50f, 2f, -10f), Round(camera.position));
	}

	/// <summary>
	/// Rounds each component to two decimals so that eased positions compare exactly.
	/// </summary>
	static Vector3 Round(Vector3 v) { return new Vector3(System.MathF.Round(v.x * 100f) / 100f, System.MathF.Round(v.y * 100f) / 100f, System.MathF.Round(v.z * 100f) / 100f); }

	[Fact]
	public void CameraFocusMovesHoldsThenReturnsAndShakesAddUp() {
		Scene.Persistent();
		Scene.Player();
		Engine.Step();
		CameraControl camera = GameMaster.mainCamera.GetComponent<CameraControl>();
		// After 0.25 s of the 0.5 s move the camera is between x 2 and 4 on its way to 6. It is on
		// the target by 0.9 s and back at its usual (0, 2, -10) two seconds later.
		camera.FocusCamera(0.5f, 0.5f, new Vector3(6f, 3f, -8f));
		Engine.Run(0.25f);
		Assert.InRange(camera.transform.position.x, 2f, 4f);
		Engine.Run(0.65f);
		Assert.Equal(new Vector3(6f, 3f, -8f), camera.transform.position);
		Engine.Run(2f);
		Assert.Equal(new Vector3(0f, 2f, -10f), Round(camera.transform.position));

		// Shakes add up: 0.2 and then 0.3 make 0.5. The first, begun at 0 with a 1 s length, has
		// ended by 1.1 s and leaves 0.3. The second has ended by 1.6 s and leaves 0.
		camera.ShakeCamera(0.2f, 1f);
		Engine.Run(0.5f);
		camera.ShakeCamera(0.3f, 1f);
		Assert.Equal(0.5f, camera.shakeIntensity, 4);
		Engine.Run(0.6f);
		Assert.Equal(0.3f, camera.shakeIntensity, 4);
		Engine.Run(0.5f);
		Assert.Equal(0f, camera.shakeIntensity, 4);
	}

	/// <summary>
	/// Reads a private int field of SteamStatsAndAchievements by reflection, so the test can check
	/// the stored flags directly.
	/// </summary>
	static int Flag(string name) {
		SteamStatsAndAchievements steam = Object.FindObjectOfType<SteamStatsAndAchievements>();
		return (int) typeof(SteamStatsAndAchievements).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(steam);
	}

	[Fact]
	public void SteamStatsArriveAndACutsceneUnlockIsStored() {
		Scene.Restart();
		// Initialized is set before the persistent objects are built, and three frames later the
		// stats have arrived from Steam.
		SteamManager.Initialized = true;
		TitleScene.BuildPersistent();
		Scene.Frames(3);
		Assert.Contains("Received stats and achievements from Steam\n", Debug.lines);
		// ACTION_UNLOCK_ACH 2 is checked as achievement ACH_LVL01 and stat LVL01, and
		// ACTION_UNLOCK_TIP 4 as stat TIP04. Both values are stored and logged as a success.
		CutsceneTrigger cutscene = Scene.Cutscene("Unlock", "ACTION_UNLOCK_ACH 2\nACTION_UNLOCK_TIP 4");
		Engine.Step();
		cutscene.Run();
		Scene.Frames(2);
		Assert.True(SteamUserStats.GetAchievement("ACH_LVL01", out bool unlocked) && unlocked);
		SteamUserStats.GetStat("LVL01", out int level);
		SteamUserStats.GetStat("TIP04", out int tip);
		Assert.Equal(new[] { 1, 1 }, new[] { level, tip });
		Assert.Contains("StoreStats - success", Debug.lines);
		Assert.Contains("Achievement 'ACH_LVL01' unlocked!", Debug.lines);

		CutsceneTrigger list = Scene.Cutscene("UnlockList", "ACTION_UNLOCK_ACH 3");
		// The command list is emptied so that Convert has to rebuild it from the text before Run.
		// ACTION_UNLOCK_ACH 3 is then checked as ACH_LVL02.
		list.commandList = new System.Collections.Generic.List<CutsceneCommand>();
		Engine.Step();
		list.Convert();
		list.Run();
		Scene.Frames(2);
		Assert.True(SteamUserStats.GetAchievement("ACH_LVL02", out unlocked) && unlocked);
		// A fresh stats request reads both level flags back as 1.
		SteamUserStats.RequestCurrentStats();
		Scene.Frames(2);
		Assert.Equal(new[] { 1, 1 }, new[] { Flag("m_LVL01"), Flag("m_LVL02") });
	}

	[Fact]
	public void WithoutSteamUnlocksOnlySetFlagsAndTheAllFlagsNeedEveryOne() {
		Scene.Persistent();
		SteamStatsAndAchievements steam = Object.FindObjectOfType<SteamStatsAndAchievements>();
		// Without Steam, each unlock only sets its private flag. The ALL flags stay 0 until
		// achievement 12 and tip 10 complete the two sets.
		foreach (int i in new[] { 8, 9, 10, 11, 13 }) steam.UnlockAch(i);
		for (int i = 1; i <= 9; i++) steam.UnlockTip(i);
		steam.UnlockTip(11);
		Engine.Step();
		Assert.Equal(new[] { 1, 1, 0, 0 }, new[] { Flag("m_DIVA01"), Flag("m_TIP09"), Flag("m_DIVAALL"), Flag("m_TIPSALL") });
		steam.UnlockAch(12);
		steam.UnlockTip(10);
		Engine.Step();
		Assert.Equal(new[] { 1, 1 }, new[] { Flag("m_DIVAALL"), Flag("m_TIPSALL") });
		// Turning Steam on afterwards shows nothing was sent: ACH_DIVAALL is not achieved and
		// TIPSALL reads 0.
		SteamManager.Initialized = true;
		Assert.True(SteamUserStats.GetAchievement("ACH_DIVAALL", out bool achieved) && !achieved);
		SteamUserStats.GetStat("TIPSALL", out int stored);
		Assert.Equal(0, stored);
	}

	[Fact]
	public void ActionLogKeepsEveryEntryInItsFile() {
		Scene.Persistent();
		GameLog log = Scene.Make("Log").AddComponent<GameLog>();
		Engine.Step();
		// Each entry is written as a time, a tab and the text, and a step between the two entries
		// makes the second time larger.
		log.AddToLog("opened door");
		Engine.Step();
		log.AddToLog("took key");
		string[] lines = File.ReadAllLines(Path.Combine(Application.persistentDataPath, "actionLog.txt"));
		// The third expected line is empty and has no tab: IndexOf returns -1, and Substring(0)
		// keeps it empty.
		Assert.Equal(new[] { "opened door", "took key", "" }, lines.Select(l => l.Substring(l.IndexOf('\t') + 1)));
		Assert.True(float.Parse(lines[1].Split('\t')[0]) > float.Parse(lines[0].Split('\t')[0]));
	}
}

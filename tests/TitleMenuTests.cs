/*
 * Drives the title menu with key presses and checks the visible labels, selection alphas and
 * stored PlayerPrefs after each step. Keys presses one key at a time and runs 1.5 s after each
 * press, so a page fade always ends before the next key. Mesh and Texts read text meshes by object
 * name. The tests cover the first-run language page, options that are stored and applied on the
 * next start, rebinding with swaps, continuing, erasing and starting save slots, wrap-around and
 * clamping of option values, key parity between language files with duplicate logging, and the
 * black bar fade.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static UnityEngine.KeyCode;

public class TitleMenuTests {
	/// <summary>Presses each key for a frame, then lets the page fade end, as the start does.</summary>
	static void Keys(params KeyCode[] keys) {
		foreach (KeyCode key in keys) {
			Scene.Press(key);
			Engine.Run(1.5f);
		}
	}
	/// <summary>
	/// Builds an array of count copies of one key, so a run of presses can go through Keys.
	/// </summary>
	static KeyCode[] Repeat(KeyCode key, int count) { return Enumerable.Repeat(key, count).ToArray(); }
	static tk2dTextMesh Mesh(string name) { return GameObject.Find(name).GetComponent<tk2dTextMesh>(); }
	static string[] Texts(params string[] names) { return names.Select(n => Mesh(n).text).ToArray(); }

	[Fact]
	public void FirstRunShowsTheLanguagePageAndPortugueseRelabelsTheMenuAndIsSaved() {
		Scene.Title();
		// On a first run the language page is shown instead of the main menu, so START does not
		// exist yet.
		Assert.Null(GameObject.Find("START"));
		Assert.Equal(new[] { "English", "Português", "Русский" }, Texts("LANGUAGE_ENGLISH", "LANGUAGE_PORTUGUESE", "LANGUAGE_RUSSIAN"));
		Keys(DownArrow);
		// The selected entry is drawn at alpha 1 and the others at 0.3, so one Down moves the
		// selection from English to Portuguese.
		Assert.Equal(new[] { 0.3f, 1f }, new[] { Mesh("LANGUAGE_ENGLISH").color.a, Mesh("LANGUAGE_PORTUGUESE").color.a });
		Keys(Return);
		Assert.Null(GameObject.Find("LANGUAGE_ENGLISH"));
		Assert.Equal(new[] { "Começar", "Opções", "Créditos", "Sair" }, Texts("START", "OPTIONS", "CREDITS", "EXIT"));
		Assert.Equal("Deseja sair?", GameMaster.gameQuit.question.GetComponent<tk2dTextMesh>().text);
		Assert.Equal("Chave", GameObject.Find("Key").GetComponent<InventoryObject>().inventoryDescription1);
		Assert.Equal("O inventário está vazio.", Mesh("Line2").text);
		Assert.Equal((int) TextDisplay.GameLanguage.PORTUGUESE, PlayerPrefs.GetInt("Language"));

		// A language is now stored, so a restart keeping data goes straight to the main menu.
		Scene.Title(keepData: true);
		Assert.Null(GameObject.Find("LANGUAGE_ENGLISH"));
		Assert.Equal("Começar", Mesh("START").text);
		// Two Downs move from START past OPTIONS to CREDITS, and Return opens the credits page.
		Keys(DownArrow, DownArrow, Return);
		Assert.Equal("Feito por uma pequena equipe. Obrigado por jogar!", Mesh("CreditsText").text);
		// Return closes the credits. One step down and Return then ends in a quit request.
		Keys(Return, DownArrow, Return);
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void OptionsChangeVolumeResolutionShadowsBloomAndBlurAndTheNextStartAppliesThem() {
		Scene.Title();
		// Return picks English on the language page, Down and Return open the options, and Left
		// lowers volume from 10 to 9. Volume is drawn as one "l" per step and applied as step/10,
		// so 9 gives 0.9.
		Keys(Return, DownArrow, Return, LeftArrow);
		Assert.Equal("lllllllll", Mesh("OPTIONS_VOLUME_Value").text);
		Assert.Equal(0.9f, AudioListener.volume, 3);
		Keys(DownArrow, DownArrow, RightArrow);
		Assert.Equal("1920x1080", Mesh("OPTIONS_RESOLUTION_Value").text);
		// Picking a resolution only changes its label. The screen keeps 1280 until a later Return
		// confirms it.
		Assert.Equal(1280, Screen.currentResolution.width);
		// These presses on the shadows, bloom and blur rows leave all three Off. That also zeroes
		// the live shadow distance and switches off the camera effects at once.
		Keys(DownArrow, LeftArrow, DownArrow, RightArrow, LeftArrow, DownArrow, RightArrow, LeftArrow);
		string[] toggles = { "OPTIONS_SHADOWS_Value", "OPTIONS_BLOOM_Value", "OPTIONS_BLUR_Value" };
		Assert.Equal(new[] { "Off", "Off", "Off" }, Texts(toggles));
		Assert.True(QualitySettings.shadowDistance == 0f && !CameraControl.bloomEnabled && !CameraControl.blurEnabled);
		Keys(DownArrow, DownArrow, DownArrow, Return);
		Assert.Equal(1920, Screen.currentResolution.width);
		Keys(Return);
		Assert.Equal(new[] { "lllllllll", "1920x1080", "Off", "Off", "Off" }, Texts(new[] { "OPTIONS_VOLUME_Value", "OPTIONS_RESOLUTION_Value" }.Concat(toggles).ToArray()));
		// Every option is stored as an int: volume 9, the width and height, and 0 for each toggle
		// that is off.
		Assert.Equal(new[] { 9, 1920, 1080, 0, 0, 0 }, new[] { "MasterVolume", "ResolutionWidth", "ResolutionHeight", "shadows", "bloom", "blur" }.Select(k => PlayerPrefs.GetInt(k)));

		Scene.Restart(keepData: true);
		// Bloom and blur are turned on before the build, so the check shows the stored zeros being
		// applied rather than the flags merely staying off.
		CameraControl.bloomEnabled = CameraControl.blurEnabled = true;
		TitleScene.BuildPersistent();
		// One step lets the new persistent objects start and read the stored settings.
		Engine.Step();
		Assert.Equal(9, GameMaster.gameVolume.gameMasterVolume);
		Assert.Equal(0.9f, AudioListener.volume, 3);
		Assert.Equal(1080, Screen.currentResolution.height);
		Assert.True(QualitySettings.shadowDistance == 0f && !CameraControl.bloomEnabled && !CameraControl.blurEnabled);
	}

	[Fact]
	public void RebindingToAKeyInUseSwapsTheTwoAndTheNextStartLoadsThem() {
		Scene.Title();
		Keys(Return, DownArrow, Return);
		// Seven Downs from volume reach the controls entry, and the Return after them opens the
		// list, whose first row is up.
		Keys(Repeat(DownArrow, 7));
		Keys(Return);
		Assert.Equal(new[] { "UpArrow", "W" }, Texts("CONTROL_UP_Value", "CONTROL_SONG2_Value"));
		Keys(Return);
		Assert.Equal("Press a key", Mesh("CONTROL_UP_Value").text);
		// W is already bound to song two, so binding it to up swaps the two keys instead of
		// leaving a duplicate.
		Keys(W);
		Assert.Equal(new[] { "W", "UpArrow" }, Texts("CONTROL_UP_Value", "CONTROL_SONG2_Value"));
		Keys(DownArrow, W);
		Assert.Equal(1f, Mesh("CONTROL_UP").color.a);

		Scene.Persistent(keepData: true);
		// A fresh persistent scene reads the swapped bindings back from prefs through
		// InputMaster.GetKeyCode.
		Assert.Equal(new[] { W, UpArrow }, new[] { "upKey", "song2Key" }.Select(InputMaster.GetKeyCode));
	}

	[Fact]
	public void SaveSlotsShowStagesContinueLoadsTheSlotEraseEmptiesItAndAnEmptySlotStartsTheGame() {
		Scene.Persistent();
		// Language 0 shows as English in the labels below, and having it stored makes the title
		// skip the language page.
		PlayerPrefs.SetInt("Language", 0);
		SaveGame.currentSave = 2;
		GameMaster.GivePage(3);
		InventoryMaster.AddItem(GameObject.Find("Feather").GetComponent<InventoryObject>());
		SaveGame.Save(SaveGame.Stage.FOREST02);
		SaveGame.currentSave = 3;
		SaveGame.Save(SaveGame.Stage.DESERT01);

		TitleMenuControls menu = Scene.Title(keepData: true);
		AudioSource music = menu.menuMusic.GetComponent<AudioSource>();
		string[] slots = { "SAVE_1_Value", "SAVE_2_Value", "SAVE_3_Value" };
		Keys(Return);
		// An empty slot shows dashes, and a saved slot shows the area of its stage.
		Assert.Equal(new[] { "----------", "Forest", "Desert" }, Texts(slots));
		// Selecting slot 3 and then its second option opens the erase question.
		Keys(DownArrow, DownArrow, Return, DownArrow, Return);
		Assert.Equal(new[] { "Yes", "No", "Erase this file?" }, Texts("SAVEMAN_YES", "SAVEMAN_NO", "EraseQuestion"));
		// Return accepts the default Yes, which empties slot 3 both on screen and in prefs.
		Keys(Return);
		Assert.Equal(new[] { "----------", "Forest", "----------" }, Texts(slots));
		Assert.Equal(0, PlayerPrefs.GetInt("File03_Stage"));
		// Up moves to slot 2 and Return opens its options. The next Return continues the slot and
		// starts a 1.5 s fade.
		Keys(UpArrow, Return);
		Scene.Press(Return);
		Engine.Run(0.75f);
		// Halfway through the fade the menu music has dropped to about half volume.
		Assert.InRange(music.volume, 0.4f, 0.6f);
		Assert.Equal("", Engine.LoadedScene);
		Engine.Run(1.5f);
		// Slot 2's FOREST02 stage continues in this scene. The menu and its music are destroyed
		// together with the title scene.
		Assert.Equal("04_floresta02", Engine.LoadedScene);
		Assert.True(music == null && menu == null);
		Assert.True(GameMaster.HasPage(3) && !GameMaster.HasPage(1));
		Assert.Equal("Feather,", InventoryMaster.InventoryToString());

		Scene.Title(keepData: true);
		// Return opens the slots, and Return on the empty slot 1 starts a new game in the first
		// scene with slot 1 active.
		Keys(Return, Return);
		Engine.Run(1f);
		Assert.Equal("01_quarto", Engine.LoadedScene);
		Assert.Equal(1, SaveGame.currentSave);
	}

	[Fact]
	public void LanguageAndResolutionWrapAroundAndVolumeStaysWithinZeroToTen() {
		Scene.Title();
		// Two Downs on the first-run page select the third language, Russian.
		Keys(DownArrow, DownArrow, Return);
		Assert.Equal("Начать", Mesh("START").text);
		Assert.Equal((int) TextDisplay.GameLanguage.RUSSIAN, PlayerPrefs.GetInt("Language"));
		// The menu order stays the same in Russian, so Down and Return still open the options.
		// Volume starts at 10, and Right at 10 stays at 10.
		Keys(DownArrow, Return, RightArrow);
		Assert.Equal("llllllllll", Mesh("OPTIONS_VOLUME_Value").text);
		// Eleven Lefts from 10 stop at 0, which shows an empty label and mutes the listener.
		Keys(Repeat(LeftArrow, 11));
		Assert.Equal("", Mesh("OPTIONS_VOLUME_Value").text);
		Assert.Equal(0f, AudioListener.volume);
		// From 1280 one Right gives 1920x1080 and a second wraps to 800x600. Left from there wraps
		// back to 1920x1080.
		Keys(DownArrow, DownArrow, RightArrow, RightArrow);
		Assert.Equal("800x600", Mesh("OPTIONS_RESOLUTION_Value").text);
		Keys(LeftArrow);
		Assert.Equal("1920x1080", Mesh("OPTIONS_RESOLUTION_Value").text);
		// Four Downs from resolution reach the language row. Right wraps Russian to English and
		// relabels every item at once, and Left wraps back and stores Russian again.
		Keys(DownArrow, DownArrow, DownArrow, DownArrow, RightArrow);
		Assert.Equal(new[] { "English", "Volume" }, Texts("OPTIONS_LANGUAGE_Value", "OPTIONS_VOLUME"));
		Keys(LeftArrow);
		Assert.Equal(new[] { "Русский", "Громкость" }, Texts("OPTIONS_LANGUAGE_Value", "OPTIONS_VOLUME"));
		Assert.Equal((int) TextDisplay.GameLanguage.RUSSIAN, PlayerPrefs.GetInt("Language"));
	}

	[Fact]
	public void LanguageFilesHoldTheSameKeysAndADuplicateKeyIsLoggedKeepingTheFirst() {
		Scene.Persistent();
		TextDisplay display = GameMaster.textDisplay;
		// Loads each language in turn and collects its keys sorted, so the files can be compared
		// regardless of order.
		var keys = new[] { TextDisplay.GameLanguage.ENGLISH, TextDisplay.GameLanguage.PORTUGUESE, TextDisplay.GameLanguage.RUSSIAN }.Select(language => {
			TextDisplay.gameLanguage = language;
			display.LoadText();
			return display.textDictionary.Keys.Cast<string>().OrderBy(k => k).ToArray();
		}).ToArray();
		Assert.Equal(keys[0], keys[1]);
		Assert.Equal(keys[0], keys[2]);
		// The shipped files log nothing, so none of them holds a duplicate key.
		Assert.Empty(Debug.lines);

		string file = Path.Combine(AppContext.BaseDirectory, "Resources", "engl.txt");
		string original = File.ReadAllText(file);
		DateTime stamp = File.GetLastWriteTimeUtc(file);
		try {
			// Appends a second m_on entry to the English file in the build output.
			File.WriteAllText(file, original + "m_on Twice\n");
			// Older than the source, so a run cut short here leaves a file the next build copies again.
			File.SetLastWriteTimeUtc(file, new DateTime(2000, 1, 1));
			TextDisplay.gameLanguage = TextDisplay.GameLanguage.ENGLISH;
			display.LoadText();
		} finally {
			// Content and timestamp are restored in finally, even when LoadText throws.
			File.WriteAllText(file, original);
			File.SetLastWriteTimeUtc(file, stamp);
		}
		// The first m_on entry stays in the dictionary and the duplicate is only logged.
		Assert.Equal("On", display.textDictionary["m_on"]);
		Assert.Equal(new[] { "Error: Language file: Item m_on already exists." }, Debug.lines);
	}

	[Fact]
	public void BlackBarFadesInAndOutOverItsDurationAndTheLatestFadeWins() {
		Scene.Persistent();
		Material bar = GameObject.Find("BlackBar").GetComponent<Renderer>().material;
		Assert.Equal(0f, bar.color.a);
		GameMaster.textDisplay.DisplayBlackBar(1f);
		// Thirty frames land near the middle of the one-second fade-in, and 32 more complete it.
		Scene.Frames(30);
		Assert.InRange(bar.color.a, 0.4f, 0.6f);
		Scene.Frames(32);
		Assert.Equal(1f, bar.color.a);
		GameMaster.textDisplay.HideBlackBar(0.5f);
		Scene.Frames(10);
		// A display started and then overridden by a hide in the same frame loses. The bar ends
		// fully clear after 40 frames.
		GameMaster.textDisplay.DisplayBlackBar(2f);
		GameMaster.textDisplay.HideBlackBar(0.5f);
		Scene.Frames(40);
		Assert.Equal(0f, bar.color.a);
	}
}

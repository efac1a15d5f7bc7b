/*
 * Builds the title scene's objects by hand, as a loaded scene would hold them. BuildPersistent
 * makes the root that holds the managers, the subtitles, the hidden quit prompt and the inventory.
 * BuildMenu reads the English texts from the "engl" resource, starts the menu music and builds
 * each menu page through Group. Both share the Texts list, which BuildPersistent clears and Text
 * appends to, so BuildMenu must run second or its texts would be dropped from the list. The
 * english dictionary is filled by BuildMenu and read by Label while the pages are built.
 */
using System.Collections.Generic;
using UnityEngine;
using Item = TitleMenuControls.TitleMenuItem.Implementation;
using Page = TitleMenuControls.TitleMenuGroup.Implementation;

/// <summary>
/// Builds the objects the title scene holds, as Unity would load them from the scene: the persistent
/// game object first (its TextDisplay wakes before the inventory and the quit prompt that read it),
/// then the menu. The tests build their scenes with it too.
/// </summary>
public static class TitleScene {
	/// <summary>Names of the inventory items the persistent object carries.</summary>
	public static readonly string[] Items = { "Amulet", "Key", "Feather" };

	/// <summary>
	/// Makes a named object at local position (x, y, 0); a null parent leaves it as a root object.
	/// </summary>
	public static GameObject Child(GameObject parent, string name, float x = 0f, float y = 0f) {
		var go = new GameObject(name);
		go.transform.parent = parent == null ? null : parent.transform;
		go.transform.localPosition = new Vector3(x, y, 0f);
		return go;
	}

	/// <summary>Every text mesh built here, in order: the start prints the visible ones.</summary>
	public static readonly List<tk2dTextMesh> Texts = new List<tk2dTextMesh>();

	/// <summary>
	/// The Renderer is added before the text mesh, and every mesh is appended to Texts, so Texts
	/// keeps build order and Program.Show prints in that order.
	/// </summary>
	static tk2dTextMesh Text(GameObject parent, string name, float x = 0f, float y = 0f) {
		GameObject go = Child(parent, name, x, y);
		go.AddComponent<Renderer>();
		tk2dTextMesh mesh = go.AddComponent<tk2dTextMesh>();
		Texts.Add(mesh);
		return mesh;
	}

	/// <summary>The game object kept across scenes: managers, subtitles, quit prompt and inventory.</summary>
	public static GameObject BuildPersistent() {
		// Clearing the list here lets a second build (as the tests do) start fresh; anything built
		// earlier is no longer listed.
		Texts.Clear();
		var root = new GameObject("GameMaster") { tag = "GameController" };
		GameObject subtitles = Child(root, "Subtitles", 0f, -3f);
		Child(subtitles, "BlackBar").AddComponent<Renderer>().material.color = Color.clear;
		subtitles.AddComponent<Renderer>();
		subtitles.AddComponent<tk2dTextMesh>();
		// Engine.AwakeAll wakes components in the order they were added, so TextDisplay, added
		// here before any component on the root or its later children, is awoken first.
		subtitles.AddComponent<TextDisplay>();

		root.AddComponent<GameMaster>();
		root.AddComponent<ScreenFade>();
		root.AddComponent<GameVolume>();
		root.AddComponent<GameBrightness>();
		root.AddComponent<CheatCodes>();
		root.AddComponent<InputMaster>().analogSensitivity = 0.5f;
		root.AddComponent<SteamManager>();
		root.AddComponent<SteamStatsAndAchievements>();

		GameObject quitObject = Child(root, "QuitPrompt");
		quitObject.AddComponent<Renderer>();
		GameQuit quit = quitObject.AddComponent<GameQuit>();
		quit.question = Text(quitObject, "Question", 0f, 1f).gameObject;
		quit.yes = Text(quitObject, "Yes", -1f).gameObject;
		quit.no = Text(quitObject, "No", 1f).gameObject;
		quit.questionTextID = "q_question";
		quit.yesTextID = "q_yes";
		quit.noTextID = "q_no";
		// The prompt is hidden until Esc opens it.
		quitObject.GetComponent<Renderer>().material.color = Color.clear;
		// Alpha 0 keeps these meshes out of Program.Visible (which needs alpha above 0.01), and
		// Program.Show compares the yes and no alphas to find the selected answer once the prompt
		// opens.
		foreach (GameObject text in new[] { quit.question, quit.yes, quit.no }) text.GetComponent<tk2dTextMesh>().color = Color.clear;
		quit.cursorMove = new AudioClip[] { new AudioClip("cursor", 0.1f) };
		quit.cursorAccept = new AudioClip[] { new AudioClip("accept", 0.2f) };

		GameObject inventoryObject = Child(root, "Inventory");
		GameObject background = Child(inventoryObject, "Background");
		background.AddComponent<Renderer>();
		GameObject group = Child(inventoryObject, "Items");
		InventoryMaster inventory = inventoryObject.AddComponent<InventoryMaster>();
		inventory.background = background;
		inventory.hierarchyGroup = group;
		inventory.smallScale = 0.5f;
		inventory.largeScale = 1f;
		inventory.gap = 2f;
		// Five description lines stacked half a unit apart: i = 0 sits at y -1 and i = 4 at y -3.
		inventory.textMeshes = new tk2dTextMesh[5];
		for (int i = 0; i < 5; i++) {
			inventory.textMeshes[i] = Text(inventoryObject, "Line" + (i + 1), 0f, -1f - i * 0.5f);
		}
		// Each item's position is its index in Items, and its text IDs come from the lowercased
		// name, so "Amulet" gets "inv_amulet_name" and "inv_amulet_text". The other three
		// description IDs are empty.
		for (int i = 0; i < Items.Length; i++) {
			GameObject item = Child(group, Items[i]);
			item.AddComponent<tk2dSprite>();
			InventoryObject inventoryItem = item.AddComponent<InventoryObject>();
			inventoryItem.inventoryPosition = i;
			string id = "inv_" + Items[i].ToLowerInvariant();
			inventoryItem.inventoryDescription1ID = id + "_name";
			inventoryItem.inventoryDescription2ID = id + "_text";
			inventoryItem.inventoryDescription3ID = string.Empty;
			inventoryItem.inventoryDescription4ID = string.Empty;
			inventoryItem.inventoryDescription5ID = string.Empty;
		}
		return root;
	}

	/// <summary>
	/// Filled by BuildMenu before any page is built. Label reads it with the indexer, so a key
	/// missing from the resource throws KeyNotFoundException.
	/// </summary>
	static Dictionary<string, string> english;

	/// <summary>A text mesh holding its English text, as the scene was saved with it.</summary>
	static tk2dTextMesh Label(GameObject parent, string name, string key, float x = 0f, float y = 0f) {
		tk2dTextMesh mesh = Text(parent, name, x, y);
		mesh.text = english[key];
		return mesh;
	}

	/// <summary>A menu page: its items top to bottom, each chained to the one above and below, with a
	/// second text mesh on the right for items that show a value.</summary>
	static TitleMenuControls.TitleMenuGroup Group(GameObject menu, string name, Page page, params (Item item, string key, bool pair)[] items) {
		GameObject pageObject = Child(menu, name);
		// Only the main page starts active. Program.Show takes the selected item from whichever
		// page is active.
		pageObject.SetActive(name == "MainGroup");
		var group = new TitleMenuControls.TitleMenuGroup { goupObject = pageObject, name = name, implementation = page, menuItems = new TitleMenuControls.TitleMenuItem[items.Length] };
		for (int i = 0; i < items.Length; i++) {
			// The item's name is the enum member's name, so Item.START becomes "START". Rows go
			// down one unit per item (y = -i). The value mesh is named name + "_Value", which is
			// how Program.Show finds it beside its item. previousItem and nextItem hold the
			// neighbours' names and are empty at the top and bottom.
			string itemName = items[i].item.ToString();
			group.menuItems[i] = new TitleMenuControls.TitleMenuItem {
				name = itemName, implementation = items[i].item, languageFileItem = items[i].key,
				itemObject = Label(pageObject, itemName, items[i].key, -2f, -i).gameObject,
				pairObject = items[i].pair ? Text(pageObject, itemName + "_Value", 2f, -i).gameObject : null,
				previousItem = i > 0 ? items[i - 1].item.ToString() : string.Empty,
				nextItem = i < items.Length - 1 ? items[i + 1].item.ToString() : string.Empty
			};
		}
		return group;
	}

	/// <summary>The title menu with its 8 pages (the language page at index 7, shown on a first run),
	/// the credits and erase question texts and the menu music. Build it after the persistent object.</summary>
	public static TitleMenuControls BuildMenu() {
		english = new Dictionary<string, string>();
		// A line that starts with "//" is skipped, as is one whose first space is missing or comes
		// first. Otherwise the text before the first space is the key and the rest is the value:
		// "m_start Start" gives "m_start" → "Start". A repeated key keeps its last value.
		foreach (string line in ((TextAsset) Resources.Load("engl", typeof(TextAsset))).text.Split('\n')) {
			if (!line.StartsWith("//") && line.IndexOf(' ') > 0) english[line.Substring(0, line.IndexOf(' '))] = line.Substring(line.IndexOf(' ') + 1);
		}
		GameObject music = new GameObject("MenuMusic");
		AudioSource source = music.AddComponent<AudioSource>();
		// Play only sets isPlaying; the 120-second length is never advanced.
		source.clip = new AudioClip("title", 120f);
		source.Play();

		GameObject menuObject = new GameObject("TitleMenu");
		TitleMenuControls menu = menuObject.AddComponent<TitleMenuControls>();
		// The volume control sits on the music object itself, beside the AudioSource it was given.
		menu.menuMusic = music.AddComponent<AudioVolumeControl>();
		menu.cursorMove = new AudioClip[] { new AudioClip("cursor", 0.1f) };
		menu.cursorAccept = new AudioClip[] { new AudioClip("accept", 0.2f) };
		// The order of this array matters. Index 3 (SaveManGroup2) and index 6 (CreditsGroup) are
		// used for the extra texts below, and index 7 is the language page.
		menu.menuGroups = new[] {
			Group(menuObject, "MainGroup", Page.MAIN_GROUP, (Item.START, "m_start", false), (Item.OPTIONS, "m_options", false), (Item.CREDITS, "m_credits", false), (Item.EXIT, "m_exit", false)),
			Group(menuObject, "SaveGroup", Page.SAVE_GROUP, (Item.SAVE_1, "m_file1", true), (Item.SAVE_2, "m_file2", true), (Item.SAVE_3, "m_file3", true), (Item.SAVE_RETURN, "m_return", false)),
			Group(menuObject, "SaveManGroup", Page.SAVEMAN_GROUP, (Item.SAVEMAN_CONTINUE, "m_continue", false), (Item.SAVEMAN_ERASE, "m_erase", false), (Item.SAVEMAN_RETURN, "m_return", false)),
			Group(menuObject, "SaveManGroup2", Page.SAVEMAN_GROUP, (Item.SAVEMAN_YES, "m_yes", false), (Item.SAVEMAN_NO, "m_no", false)),
			Group(menuObject, "OptionsGroup", Page.OPTIONS_GROUP, (Item.OPTIONS_VOLUME, "m_volume", true), (Item.OPTIONS_BRIGHTNESS, "m_brightness", true),
				(Item.OPTIONS_RESOLUTION, "m_resolution", true), (Item.OPTIONS_SHADOWS, "m_shadows", true), (Item.OPTIONS_BLOOM, "m_bloom", true), (Item.OPTIONS_BLUR, "m_blur", true),
				(Item.OPTIONS_LANGUAGE, "m_language", true), (Item.OPTIONS_CONTROLS, "m_controls", false), (Item.OPTIONS_RETURN, "m_return", false)),
			Group(menuObject, "ControlsGroup", Page.CONTROL_GROUP, (Item.CONTROL_UP, "m_up", true), (Item.CONTROL_DOWN, "m_down", true), (Item.CONTROL_LEFT, "m_left", true),
				(Item.CONTROL_RIGHT, "m_right", true), (Item.CONTROL_ACTIVATE, "m_activate", true), (Item.CONTROL_SONG1, "m_song1", true), (Item.CONTROL_SONG2, "m_song2", true),
				(Item.CONTROL_SONG3, "m_song3", true), (Item.CONTROL_INVENTORY, "m_inventory", true), (Item.CONTROL_ESCAPE, "m_escape", true), (Item.CONTROL_RETURN, "m_return", false)),
			Group(menuObject, "CreditsGroup", Page.CREDITS_GROUP, (Item.CREDITS_RETURN, "m_return", false)),
			Group(menuObject, "LanguageGroup", Page.LANGUAGE_GROUP, (Item.LANGUAGE_ENGLISH, "m_english", false), (Item.LANGUAGE_PORTUGUESE, "m_portuguese", false), (Item.LANGUAGE_RUSSIAN, "m_russian", false))
		};
		// Each extra text is parented to its page at y 2, above that page's first row, so it shows
		// and hides with the page.
		menu.extraObjects = new[] {
			new TitleMenuControls.ExtraObject { itemObject = Label(menu.menuGroups[6].goupObject, "CreditsText", "m_creditsText", 0f, 2f).gameObject, languageFileItem = "m_creditsText" },
			new TitleMenuControls.ExtraObject { itemObject = Label(menu.menuGroups[3].goupObject, "EraseQuestion", "m_eraseQuestion", 0f, 2f).gameObject, languageFileItem = "m_eraseQuestion" }
		};
		return menu;
	}
}

using UnityEngine;

/// <summary>
/// Builds the objects the title scene holds, as Unity would load them from the scene: the persistent
/// game object first (its TextDisplay wakes before the inventory and the quit prompt that read it),
/// then the menu. The tests build their scenes with it too.
/// </summary>
public static class TitleScene {
	/// <summary>Names of the inventory items the persistent object carries.</summary>
	public static readonly string[] Items = { "Amulet", "Key", "Feather" };

	public static GameObject Child(GameObject parent, string name, float x = 0f, float y = 0f) {
		var go = new GameObject(name);
		go.transform.parent = parent == null ? null : parent.transform;
		go.transform.localPosition = new Vector3(x, y, 0f);
		return go;
	}

	static tk2dTextMesh Text(GameObject parent, string name, float x = 0f, float y = 0f) {
		GameObject go = Child(parent, name, x, y);
		go.AddComponent<Renderer>();
		return go.AddComponent<tk2dTextMesh>();
	}

	/// <summary>The game object kept across scenes: managers, subtitles, quit prompt and inventory.</summary>
	public static GameObject BuildPersistent() {
		var root = new GameObject("GameMaster") { tag = "GameController" };
		GameObject subtitles = Child(root, "Subtitles", 0f, -3f);
		Child(subtitles, "BlackBar").AddComponent<Renderer>();
		subtitles.AddComponent<Renderer>();
		subtitles.AddComponent<tk2dTextMesh>();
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
		inventory.textMeshes = new tk2dTextMesh[5];
		for (int i = 0; i < 5; i++) {
			inventory.textMeshes[i] = Text(inventoryObject, "Line" + (i + 1), 0f, -1f - i * 0.5f);
		}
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
}

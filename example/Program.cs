using System;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// The start: does Unity's part for the title screen. It builds the scene, steps frames at 60 a
/// second and reads commands from standard input, one a line: up, down, left, right, esc (the keys
/// bound to those actions), enter (Return), a single letter or a KeyCode name (that key, as for
/// rebinding), each pressed for one frame and followed by 1.5 seconds for the page fade; or
/// "wait SECONDS". After each command it prints the visible texts, "> " marking the selected one.
/// It ends when the game quits or the input ends. PlayerPrefs go to $GAME_DATA or ./PlayerData.
/// </summary>
public static class Program {
	static TitleMenuControls menu;

	public static void Main() {
		Application.persistentDataPath = Path.GetFullPath(Environment.GetEnvironmentVariable("GAME_DATA") ?? "PlayerData");
		Screen.resolutions = new[] { new Resolution { width = 800, height = 600 }, new Resolution { width = 1280, height = 720 }, new Resolution { width = 1920, height = 1080 } };
		Screen.SetResolution(1280, 720, true);
		// The stage scenes hold only their autosave, so a new game or a continue saves its stage.
		foreach (SaveGame.Stage stage in Enum.GetValues(typeof(SaveGame.Stage))) {
			SaveGame.Stage scene = stage;
			Engine.AddScene(SaveGame.StageSceneName(stage), () => new GameObject("Save").AddComponent<SaveGame>().currentStage = scene);
		}
		TitleScene.BuildPersistent();
		menu = TitleScene.BuildMenu();
		Engine.Step();
		Show("start");
		string line;
		while (!Engine.QuitRequested && (line = Console.ReadLine()) != null) {
			line = line.Trim();
			if (line.StartsWith("wait ") && float.TryParse(line.Substring(5), NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds)) {
				Engine.Run(seconds);
			} else if (Key(line) is KeyCode key) {
				Input.PressKey(key);
				Engine.Step();
				Engine.Run(1.5f);
			} else {
				if (line.Length > 0) Console.WriteLine("unknown command: " + line);
				continue;
			}
			Show(line);
		}
		if (Engine.QuitRequested) Console.WriteLine("== quit");
	}

	static KeyCode? Key(string name) {
		switch (name) {
			case "up": return InputMaster.GetKeyCode("upKey");
			case "down": return InputMaster.GetKeyCode("downKey");
			case "left": return InputMaster.GetKeyCode("leftKey");
			case "right": return InputMaster.GetKeyCode("rightKey");
			case "esc": return InputMaster.GetKeyCode("escape");
			case "enter": return KeyCode.Return;
		}
		if (Enum.TryParse(name, true, out KeyCode key) && Enum.IsDefined(typeof(KeyCode), key) && !char.IsDigit(name[0])) return key;
		return null;
	}

	/// <summary>Prints every visible text mesh, a menu item's value on its line.</summary>
	static void Show(string command) {
		Console.WriteLine("== " + command + (Engine.LoadedScene == "" ? "" : "  (scene " + Engine.LoadedScene + ")"));
		GameQuit quit = GameMaster.gameQuit;
		GameObject selected = quit.open ? (quit.yes.GetComponent<tk2dTextMesh>().color.a > quit.no.GetComponent<tk2dTextMesh>().color.a ? quit.yes : quit.no) : null;
		foreach (TitleMenuControls.TitleMenuGroup group in menu == null ? new TitleMenuControls.TitleMenuGroup[0] : menu.menuGroups) {
			if (group.goupObject.activeSelf && !quit.open) selected = group.currentItem.itemObject;
		}
		foreach (tk2dTextMesh mesh in TitleScene.Texts) {
			if (!Visible(mesh) || mesh.name.EndsWith("_Value")) continue;
			string text = (mesh.gameObject == selected ? "> " : "  ") + mesh.text;
			Transform value = mesh.transform.parent.Find(mesh.name + "_Value");
			if (value != null && Visible(value.GetComponent<tk2dTextMesh>())) text += "  " + value.GetComponent<tk2dTextMesh>().text;
			Console.WriteLine(text);
		}
	}

	static bool Visible(tk2dTextMesh mesh) {
		return mesh != null && mesh.gameObject.activeInHierarchy && mesh.color.a > 0.01f && !string.IsNullOrEmpty(mesh.text);
	}
}

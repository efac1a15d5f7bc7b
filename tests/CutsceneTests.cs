/*
 * Checks the cutscene runner end to end. Build sets up a scene holding every object the scripts
 * name, and EveryCommand exercises each command in three timed steps. The same script runs both
 * from its text, started when the player enters the trigger, and from the command list Convert
 * produces. Further tests feed malformed lines and compare the logged errors, parse timings under
 * a comma-decimal locale, and check who may start a cutscene and when it may run again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class CutsceneTests {
	/// <summary>
	/// The two ACTION_WAIT lines split the script into three steps. The leading comment line is
	/// skipped, so a converted list holds one command fewer than the script has lines.
	/// </summary>
	const string EveryCommand = @"// every command, in three steps
ACTION_PLAYER_SET_STATE Locked
ACTION_TEXT_BAR_DISPLAY 0.2
ACTION_FADE_OUT White 0.2
ACTION_TEXT lvl_cave 0.1 0.1 0.5
ACTION_WORLD_TEXT Sign lvl_ruins 0.1 0.1 0.5
ACTION_CAMERA_FOCUS Spot 0.2 2
ACTION_OBJECT_ACTIVATE Music
ACTION_OBJECT_DISABLE Crate
ACTION_OBJECT_ENABLE Holder
ACTION_OBJECT_DESTROY Rubble
ACTION_PLAYER_ANIMATE PlayingSong 1
ACTION_PLAYER_FACIAL_EXPRESSION surprised
ACTION_PLAYER_ADD_ITEM Key
ACTION_PLAYER_GIVE_PAGE 3
ACTION_PARTICLE_EMIT Dust 30 0.2
ACTION_PARTICLE_BURST Dust 12
ACTION_PARTICLE_PAUSE Dust
ACTION_SOUND_PLAY Bell
ACTION_MUSIC_RESET Music
ACTION_MUSIC_FADETO Wind 0.25 0.2
ACTION_WAIT 0.5
ACTION_CAMERA_SHAKE 0.3 0.5
ACTION_PARTICLE_UNPAUSE Dust
ACTION_PLAYER_WARP Spot
ACTION_FADE_IN Black 0.2
ACTION_TEXT_BAR_HIDE 0.2
ACTION_PLAYER_SET_STATE Standing
ACTION_WAIT 0.5
ACTION_LOAD_LEVEL_ASYNC cave 1
ACTION_LOAD_LEVEL forest White 0.3 0.3 true";

	/// <summary>The persistent object, the player and the objects the script names, a trigger box
	/// at x = 10 holding the script, and the music's event fade run out (its timer past 1 s).</summary>
	static CutsceneTrigger Build(string script) {
		Scene.Persistent();
		Scene.Player();
		Scene.WorldText("Sign");
		Scene.Make("Spot", 4f);
		Scene.Make("Crate");
		// Hidden starts inactive, so the test can see that ACTION_OBJECT_ENABLE Holder reaches it.
		TitleScene.Child(Scene.Make("Holder"), "Hidden").SetActive(false);
		Scene.Make("Rubble");
		Scene.Make("Lamp").AddComponent<Light>();
		GameObject dust = Scene.Make("Dust");
		dust.AddComponent<ParticleSystem>();
		dust.AddComponent<ParticleActivation>();
		Scene.Make("Bell").AddComponent<AudioSource>();
		GameObject music = Scene.Make("Music");
		music.AddComponent<AudioSource>();
		MusicBehaviour layer = music.AddComponent<MusicBehaviour>();
		// Short fade times let each music fade finish inside one checked step.
		layer.enableFadeTime = layer.eventFadeOutTime = layer.eventFadeInTime = 0.05f;
		layer.eventFadeInterval = 1f;
		Scene.Make("Wind").AddComponent<AudioSource>().gameObject.AddComponent<AudioVolumeControl>();
		CutsceneTrigger cutscene = Scene.Trigger("Trigger", new Vector3(10f, 0f, 0f), new Vector3(2f, 2f, 2f)).gameObject.AddComponent<CutsceneTrigger>();
		cutscene.cutsceneData = new TextAsset(script);
		cutscene.commandList = new List<CutsceneCommand>();
		// Running 1.2 s lets the 1 s eventFadeInterval run out before any script starts.
		Engine.Run(1.2f);
		cutscene.triggerer = GameMaster.player;
		return cutscene;
	}

	static T Get<T>(string name) { return GameObject.Find(name).GetComponent<T>(); }

	/// <summary>Starts the built cutscene and checks the work of every command, step by step.</summary>
	static void PlaysEveryCommand(Action<CutsceneTrigger> start) {
		CutsceneTrigger cutscene = Build(EveryCommand);
		GameObject player = GameMaster.player, rubble = GameObject.Find("Rubble");
		Texture surprised = player.GetComponent<PlayerFacialAnimations>().facialExpressions[1].texture;
		Engine.AddScene("forest");
		Engine.AddScene("cave");
		start(cutscene);
		// At 0.3 s, every command before the first wait has done its work.
		Engine.Run(0.3f);
		Assert.False(PlayerMovement.controlsEnabled);
		Assert.Equal(1f, GameObject.Find("BlackBar").GetComponent<Renderer>().material.color.a);
		Assert.Equal(Color.white, GUI.drawn.Single().color);
		// The text keys show as the strings Caves and Ruins.
		Assert.Equal(new[] { "Caves", "Ruins" }, new[] { Get<tk2dTextMesh>("Subtitles").text, Get<tk2dTextMesh>("Sign").text });
		Assert.Equal(new Vector3(4f, 0f, 0f), GameMaster.mainCamera.transform.position);
		Assert.True(Get<MusicBehaviour>("Music").activated && GameObject.Find("Crate") == null && GameObject.Find("Hidden") != null && rubble == null);
		Assert.Equal(1f, Get<AudioSource>("Music").volume, 3);
		Assert.True(player.GetComponentInChildren<Animator>().GetBool("PlayingSong"));
		Assert.Same(surprised, player.GetComponent<Renderer>().material.mainTexture);
		Assert.Equal("Key,", InventoryMaster.InventoryToString());
		Assert.True(GameMaster.HasPage(3));
		ParticleSystem dust = Get<ParticleSystem>("Dust");
		// The dust is paused, has burst 12 particles and emits nothing continuously.
		Assert.True(dust.isPaused && dust.emitted == 12 && dust.emissionRate == 0f);
		Assert.True(Get<AudioSource>("Bell").isPlaying);
		Assert.Equal(0.25f, Get<AudioSource>("Wind").volume);

		// At 0.8 s, the second step has shaken the camera, resumed the dust, restored control,
		// warped the player to Spot at x = 4, removed the overlay and hidden the bar.
		Engine.Run(0.5f);
		Assert.Equal(0.3f, GameMaster.mainCamera.GetComponent<CameraControl>().shakeIntensity);
		Assert.True(dust.isPlaying && PlayerMovement.controlsEnabled);
		Assert.Equal(4f, player.transform.position.x);
		Assert.Empty(GUI.drawn);
		Assert.Equal(0f, GameObject.Find("BlackBar").GetComponent<Renderer>().material.color.a);

		// At 1.2 s no scene is loaded yet and the listener volume is partly down. By 1.7 s forest
		// is loaded and the volume is back to 1, and by 2.2 s cave, requested earlier with its 1 s
		// argument, replaces it.
		Engine.Run(0.4f);
		Assert.Equal("", Engine.LoadedScene);
		Assert.InRange(AudioListener.volume, 0.1f, 0.9f);
		Engine.Run(0.5f);
		Assert.Equal("forest", Engine.LoadedScene);
		Assert.Equal(1f, AudioListener.volume);
		Engine.Run(0.5f);
		Assert.Equal("cave", Engine.LoadedScene);
	}

	[Fact]
	public void TextScriptRunsEveryCommandWhenThePlayerEntersItsTrigger() {
		PlaysEveryCommand(cutscene => {
			GameMaster.player.transform.position = new Vector3(10f, 0f, 0f);
			Engine.Run(0.05f);
			// Entering disables the trigger's collider.
			Assert.False(cutscene.GetComponent<Collider>().enabled);
		});
	}

	[Fact]
	public void ConvertedCommandListDoesTheSameWork() {
		PlaysEveryCommand(cutscene => {
			cutscene.Convert();
			Assert.Equal(EveryCommand.Split('\n').Length - 1, cutscene.commandList.Count);
			// Convert stores Holder's child, not Holder itself, as the object of the ENABLE
			// command, which is index 8 once the comment line is skipped.
			Assert.Same(GameObject.Find("Holder").transform.GetChild(0).gameObject, cutscene.commandList[8].gameObjectValue1);
			cutscene.Run();
		});
	}

	const string Faulty = @"ACTION_WAIT soon
ACTION_FADE_OUT Green 0.1
ACTION_TEXT lvl_cave 0.1 x 1
ACTION_OBJECT_DISABLE Ghost
ACTION_CAMERA_FOCUS Ghost 0.1 0.1
ACTION_OBJECT_TOGGLE_COMPONENT Lamp Light On
ACTION_MUSIC_FADETO Wind loud 1
ACTION_PLAYER_GIVE_PAGE 3.0
ACTION_LOAD_LEVEL cave Black 0.1 0.1 maybe
ACTION_DANCE
// ACTION_PLAYER_GIVE_PAGE 1
ACTION_PLAYER_GIVE_PAGE 2";

	/// <summary>
	/// Strips the 7-character "Error: " prefix and keeps only the first line of each message.
	/// </summary>
	static string[] Errors() { return Debug.lines.Where(l => l.StartsWith("Error: ")).Select(l => l.Substring(7).Split('\n')[0]).ToArray(); }

	[Fact]
	public void MalformedNumbersAndMissingObjectsAreLoggedAndTheScriptGoesOn() {
		CutsceneTrigger cutscene = Build(Faulty);
		cutscene.Run();
		Engine.Run(0.5f);
		// Page 2 is given, while page 1 is commented out and page 3 is rejected because 3.0 is not
		// an int.
		Assert.True(GameMaster.HasPage(2));
		Assert.False(GameMaster.HasPage(1) || GameMaster.HasPage(3));
		Assert.Equal("", Engine.LoadedScene);
		Assert.Equal(Color.black, GUI.drawn.Single().color);
		string[] lines = Faulty.Split('\n');
		string missing = " does not exist or is disabled.", number = "Expected a float value.";
		// One error per faulty line, in script order. The commented line logs nothing.
		Assert.Equal(new[] {
			number, "Color in action " + lines[1] + " is incorrect or needs to be implemented.", number,
			"Object in action " + lines[3] + missing, "Object in action " + lines[4] + missing,
			"Component in action " + lines[5] + " does not exist or cannot be disabled.", "Error on action " + lines[6],
			"Expected an int value.", number, "Action does not exist."
		}, Errors());

		Debug.lines.Clear();
		cutscene.Convert();
		Assert.Equal(lines.Length - 1, cutscene.commandList.Count);
		// Converting logs 8 errors.
		Assert.Equal(8, Errors().Length);
		// The list runner logs the commands whose object is missing and runs to the end.
		Debug.lines.Clear();
		cutscene.Run();
		Engine.Run(0.5f);
		// Running from the list logs one action line per command.
		Assert.Equal(cutscene.commandList.Count, Debug.lines.Count(l => l.Contains("\n Action ")));
		Assert.Equal(new[] { "Object in command ObjectDisable" + missing, "Object in command CameraFocus" + missing, "Object in command MusicFadeTo" + missing, "Cannot load a scene without a name." }, Errors());
	}

	[Fact]
	public void TimingsReadWithAPointWhateverTheSystemLocale() {
		CultureInfo system = CultureInfo.CurrentCulture;
		// pt-BR writes decimals with a comma; 0.5 must still parse as a half both at run time and
		// in Convert. The finally block restores the culture.
		CultureInfo.CurrentCulture = new CultureInfo("pt-BR");
		try {
			Scene.Persistent();
			CutsceneTrigger cutscene = Scene.Cutscene("Timed", "ACTION_WAIT 0.5\nACTION_PLAYER_GIVE_PAGE 2");
			cutscene.commandList = new List<CutsceneCommand>();
			Engine.Step();
			cutscene.Run();
			Engine.Run(0.6f);
			Assert.True(GameMaster.HasPage(2));
			cutscene.Convert();
			Assert.Equal(0.5f, cutscene.commandList[0].floatValue1);
		} finally {
			CultureInfo.CurrentCulture = system;
		}
	}

	[Fact]
	public void OnlyTheTriggererStartsItAndOnlyARepeatableOneRunsAgain() {
		CutsceneTrigger once = Build("ACTION_PLAYER_ADD_ITEM Amulet");
		CutsceneTrigger again = Scene.Cutscene("Again", "ACTION_PLAYER_ADD_ITEM Key");
		again.transform.position = new Vector3(20f, 0f, 0f);
		BoxCollider zone = again.gameObject.AddComponent<BoxCollider>();
		zone.size = new Vector3(2f, 2f, 2f);
		zone.isTrigger = true;
		again.triggerer = GameMaster.player;
		Scene.Make("Cart", 20f).AddComponent<CharacterController>();
		// The path enters Trigger, leaves, enters it again, then enters Again, leaves and enters
		// it again. Trigger runs once; Again runs on both entries. The Cart inside Again's box
		// starts nothing, because only the triggerer counts.
		foreach (float x in new[] { 10f, 0f, 10f, 20f, 0f, 20f }) {
			GameMaster.player.transform.position = new Vector3(x, 0f, 0f);
			Engine.Run(0.1f);
		}
		Assert.Equal("Amulet,Key,Key,", InventoryMaster.InventoryToString());
		// The repeatable trigger keeps its collider, and the one-shot trigger's collider is
		// disabled.
		Assert.True(zone.enabled && !once.GetComponent<Collider>().enabled);
	}
}

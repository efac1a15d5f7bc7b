/*
 * Checks that save slots written through the static SaveGame, GameMaster and InventoryMaster state
 * survive a simulated restart, where Scene.Persistent(keepData: true) rebuilds the scene but keeps
 * stored prefs. Save writes the stage, pages and inventory of the active slot. Load and LoadPages
 * read them back. A currentSave of 0 writes nothing. GameMaster.LoadLevel fades out, swaps scenes
 * while keeping the persistent root, then autosaves the stage and songs declared by the new
 * scene's SaveGame component.
 */
using UnityEngine;
using Xunit;

public class SaveGameTests {
	[Fact]
	public void SaveAndLoadKeepPagesAndInventoryAcrossARestart() {
		Scene.Persistent();
		SaveGame.currentSave = 2;
		GameMaster.GivePage(1);
		GameMaster.GivePage(4);
		InventoryMaster.AddItem(GameObject.Find("Key").GetComponent<InventoryObject>());
		SaveGame.Save(SaveGame.Stage.RUINS02);

		Scene.Persistent(keepData: true);
		// Load fills every slot's stage from prefs, so slot 1, never written here, reads NONE.
		// currentSave is set to 2 again before LoadPages, which restores the pages of the active
		// slot.
		SaveGame.Load();
		Assert.Equal(SaveGame.Stage.NONE, SaveGame.save1);
		Assert.Equal(SaveGame.Stage.RUINS02, SaveGame.save2);
		SaveGame.currentSave = 2;
		SaveGame.LoadPages();
		Assert.True(GameMaster.HasPage(1) && GameMaster.HasPage(4));
		Assert.False(GameMaster.HasPage(2));
		// Each item name is followed by a comma, so a single key gives "Key,".
		Assert.Equal("Key,", InventoryMaster.InventoryToString());

		// EraseSave clears the active slot, still 2, so the next Load finds it NONE.
		SaveGame.EraseSave();
		SaveGame.Load();
		Assert.Equal(SaveGame.Stage.NONE, SaveGame.save2);
		// Each area's bedroom continues in its own scene.
		Assert.Equal("07_quarto", SaveGame.StageSceneName(SaveGame.Stage.WATERS_BEDROOM));
	}

	[Fact]
	public void SavingWithoutAnActiveSlotWritesNothing() {
		Scene.Persistent();
		SaveGame.currentSave = 0;
		SaveGame.Save(SaveGame.Stage.DESERT01);
		Assert.False(PlayerPrefs.HasKey("File01_Stage") || PlayerPrefs.HasKey("File02_Stage") || PlayerPrefs.HasKey("File03_Stage"));
	}

	[Fact]
	public void LevelLoadFadesKeepsTheGameMasterAndAutosaves() {
		GameObject root = Scene.Persistent();
		SaveGame.currentSave = 1;
		Engine.AddScene("title");
		Engine.AddScene("03_ruinas", () => {
			SaveGame save = Scene.Make("Save").AddComponent<SaveGame>();
			save.currentStage = SaveGame.Stage.RUINS01;
			save.song = SaveGame.SongAvailability.SONG_TWO;
		});
		GameObject old = Scene.Make("OldSceneObject");
		GameMaster.LoadLevel("03_ruinas", Color.black, 1f, 1f);
		// Half a second into the one-second fade-out the state is still LOADING and no scene has
		// loaded. After 0.6 s more the swap is done.
		Engine.Run(0.5f);
		Assert.Equal(GameMaster.GameState.LOADING, GameMaster.gameState);
		Assert.Equal("", Engine.LoadedScene);
		Engine.Run(0.6f);
		Assert.Equal("03_ruinas", Engine.LoadedScene);
		// The persistent root outlives the swap while objects of the old scene are destroyed.
		Assert.True(root != null && old == null);
		Assert.Equal(GameMaster.GameState.RUNNING, GameMaster.gameState);
		// The autosave goes to slot 1 with the stage of the new scene's SaveGame component.
		// SONG_TWO grants songs 1 and 2 but not 3.
		Assert.Equal((int) SaveGame.Stage.RUINS01, PlayerPrefs.GetInt("File01_Stage"));
		Assert.True(GameMaster.HasSong(1) && GameMaster.HasSong(2));
		Assert.False(GameMaster.HasSong(3));
	}
}

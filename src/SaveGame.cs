/*
 * Keeps three save slots in PlayerPrefs, each with a stage number, six page flags and a
 * comma-separated inventory line, under keys prefixed File01, File02 or File03. The static
 * currentSave picks the slot; Save, SavePage, LoadPages and EraseSave do nothing for any value
 * other than 1, 2 or 3. A SaveGame component in a scene saves its currentStage and grants its
 * songs when a level loads. Load reads every slot's stage into static fields, and StageName and
 * StageSceneName map a stage to a localized area name and a scene name.
 */
using UnityEngine;
using HutongGames.PlayMaker;

/************** Save Game *******************/ 

public class SaveGame : MonoBehaviour
{
    /// <summary>
    /// Songs are cumulative: each value grants every song up to its number, so SONG_TWO gives songs
    /// 1 and 2, and NONE gives none.
    /// </summary>
    public enum SongAvailability
    {
        NONE,
        SONG_ONE,
        SONG_TWO,
        SONG_THREE
    }
    /// <summary>
    /// Saved as its int value, so inserting or reordering members would change which stage every
    /// existing save points to. NONE is 0, the value PlayerPrefs.GetInt returns for a missing key
    /// and the one EraseSave writes, so new and erased slots both read as NONE.
    /// </summary>
    public enum Stage
    {
        NONE,
        CAVES_BEDROOM,
        CAVES,
        RUINS_BEDROOM,
        RUINS01,
        RUINS02,
        RUINS03,
        FOREST_BEDROOM,
        FOREST01,
        FOREST02,
        FOREST03,
        CEMETARY_BEDROOM,
        CEMETARY,
        DESERT_BEDROOM,
        DESERT01,
        DESERT02,
        DESERT03,
        WATERS_BEDROOM,
        WATERS,
        MOUNTAIN_BEDROOM,
        MOUNTAIN01,
        MOUNTAIN02,
        MOUNTAIN03,
        MOUNTAIN04,
        MOUNTAIN05,
        ENDGAME,
        EXTRA
    }
    /// <summary>
    /// Set per scene in the inspector and read by OnLevelWasLoaded.
    /// </summary>
    public SongAvailability song;
    /// <summary>
    /// Filled by Load; Save and EraseSave write PlayerPrefs without updating these, so Load must
    /// run again before they show a change.
    /// </summary>
    public static Stage save1, save2, save3;
    /// <summary>
    /// Slot number 1 to 3; any other value, including the default 0, makes the per-slot methods
    /// skip their work.
    /// </summary>
    public static int currentSave;
    /// <summary>
    /// The stage this scene is saved as, set in the inspector.
    /// </summary>
    public Stage currentStage;
    

    /// <summary>
    /// Unity calls this after a level loads; with currentSave outside 1 to 3 nothing is saved, but
    /// songs are still given.
    /// </summary>
    void OnLevelWasLoaded()
    {
        Save(currentStage);
        // This class writes no song key; songs are granted again from this scene's setting each
        // time a level loads.
        if (song == SongAvailability.SONG_ONE)
        {
            GameMaster.GiveSong(1);
        }
        else if (song == SongAvailability.SONG_TWO)
        {
            GameMaster.GiveSong(1);
            GameMaster.GiveSong(2);
        }
        // A plain if rather than else if, but song holds a single value, so at most one branch
        // runs.
        if (song == SongAvailability.SONG_THREE)
        {
            GameMaster.GiveSong(1);
            GameMaster.GiveSong(2);
            GameMaster.GiveSong(3);
        }
    }
    /// <summary>
    /// Reads each slot's stage with no range check: a missing key gives 0, which is NONE, and a
    /// stored int that matches no member, such as 30, becomes a Stage that StageName shows as
    /// Unknown.
    /// </summary>
    public static void Load()
    {
        save1 = (Stage)PlayerPrefs.GetInt("File01_Stage");
        save2 = (Stage)PlayerPrefs.GetInt("File02_Stage");
        save3 = (Stage)PlayerPrefs.GetInt("File03_Stage");
    }
    /// <summary>
    /// Restores pages and inventory for the current slot only; each slot's stage comes from Load
    /// instead.
    /// </summary>
    public static void LoadPages()
    {
        switch(currentSave)
        {
            case 1:
                // A key that is absent or holds anything but 1 gives no page.
                if(PlayerPrefs.HasKey("File01_HasPage1") && PlayerPrefs.GetInt("File01_HasPage1") == 1)
                {
                    // The page numbers 1 to 6 here match the HasPage checks in SavePage.
                    GameMaster.GivePage(1);
                }
                if (PlayerPrefs.HasKey("File01_HasPage2") && PlayerPrefs.GetInt("File01_HasPage2") == 1)
                {
                    GameMaster.GivePage(2);
                }
                if (PlayerPrefs.HasKey("File01_HasPage3") && PlayerPrefs.GetInt("File01_HasPage3") == 1)
                {
                    GameMaster.GivePage(3);
                }
                if (PlayerPrefs.HasKey("File01_HasPage4") && PlayerPrefs.GetInt("File01_HasPage4") == 1)
                {
                    GameMaster.GivePage(4);
                }
                if (PlayerPrefs.HasKey("File01_HasPage5") && PlayerPrefs.GetInt("File01_HasPage5") == 1)
                {
                    GameMaster.GivePage(5);
                }
                if (PlayerPrefs.HasKey("File01_HasPage6") && PlayerPrefs.GetInt("File01_HasPage6") == 1)
                {
                    GameMaster.GivePage(6);
                }
                // StringToInventory adds items through InventoryMaster, whose Awake must already
                // have created its list, and finds them by name in the loaded scene; an empty line
                // adds nothing.
                if(PlayerPrefs.HasKey("File01_Inventory"))
                {
                    InventoryMaster.StringToInventory(PlayerPrefs.GetString("File01_Inventory"));
                }
                break;
            case 2:
                if (PlayerPrefs.HasKey("File02_HasPage1") && PlayerPrefs.GetInt("File02_HasPage1") == 1)
                {
                    GameMaster.GivePage(1);
                }
                if (PlayerPrefs.HasKey("File02_HasPage2") && PlayerPrefs.GetInt("File02_HasPage2") == 1)
                {
                    GameMaster.GivePage(2);
                }
                if (PlayerPrefs.HasKey("File02_HasPage3") && PlayerPrefs.GetInt("File02_HasPage3") == 1)
                {
                    GameMaster.GivePage(3);
                }
                if (PlayerPrefs.HasKey("File02_HasPage4") && PlayerPrefs.GetInt("File02_HasPage4") == 1)
                {
                    GameMaster.GivePage(4);
                }
                if (PlayerPrefs.HasKey("File02_HasPage5") && PlayerPrefs.GetInt("File02_HasPage5") == 1)
                {
                    GameMaster.GivePage(5);
                }
                if (PlayerPrefs.HasKey("File02_HasPage6") && PlayerPrefs.GetInt("File02_HasPage6") == 1)
                {
                    GameMaster.GivePage(6);
                }
                if (PlayerPrefs.HasKey("File02_Inventory"))
                {
                    InventoryMaster.StringToInventory(PlayerPrefs.GetString("File02_Inventory"));
                }
                break;
            case 3:
                if (PlayerPrefs.HasKey("File03_HasPage1") && PlayerPrefs.GetInt("File03_HasPage1") == 1)
                {
                    GameMaster.GivePage(1);
                }
                if (PlayerPrefs.HasKey("File03_HasPage2") && PlayerPrefs.GetInt("File03_HasPage2") == 1)
                {
                    GameMaster.GivePage(2);
                }
                if (PlayerPrefs.HasKey("File03_HasPage3") && PlayerPrefs.GetInt("File03_HasPage3") == 1)
                {
                    GameMaster.GivePage(3);
                }
                if (PlayerPrefs.HasKey("File03_HasPage4") && PlayerPrefs.GetInt("File03_HasPage4") == 1)
                {
                    GameMaster.GivePage(4);
                }
                if (PlayerPrefs.HasKey("File03_HasPage5") && PlayerPrefs.GetInt("File03_HasPage5") == 1)
                {
                    GameMaster.GivePage(5);
                }
                if (PlayerPrefs.HasKey("File03_HasPage6") && PlayerPrefs.GetInt("File03_HasPage6") == 1)
                {
                    GameMaster.GivePage(6);
                }
                if (PlayerPrefs.HasKey("File03_Inventory"))
                {
                    InventoryMaster.StringToInventory(PlayerPrefs.GetString("File03_Inventory"));
                }
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Writes the stage for the current slot, then SavePage stores pages and inventory for the same
    /// slot.
    /// </summary>
    public static void Save(Stage stage)
    {
        switch (currentSave)
        {
            case 1:
                // Stored as an int, e.g. FOREST01 is written as 8.
                PlayerPrefs.SetInt("File01_Stage", (int)stage);
                break;
            case 2:
                PlayerPrefs.SetInt("File02_Stage", (int)stage);
                break;
            case 3:
                PlayerPrefs.SetInt("File03_Stage", (int)stage);
                break;
            default:
                break;
        }

        // SavePage also checks currentSave, so an invalid slot skips both writes.
        SavePage();
    }
    /// <summary>
    /// Overwrites all six page flags and the inventory line of the current slot with the state held
    /// right now.
    /// </summary>
    public static void SavePage()
    {
        switch (currentSave)
        {
            case 1:
                // Both outcomes are written, so a page lost since the last save is stored as 0
                // instead of staying 1.
                if (GameMaster.HasPage(1))
                {
                    PlayerPrefs.SetInt("File01_HasPage1", 1);
                }
                else
                {
                    PlayerPrefs.SetInt("File01_HasPage1", 0);
                }
                if (GameMaster.HasPage(2))
                {
                    PlayerPrefs.SetInt("File01_HasPage2", 1);
                }
                else
                {
                    PlayerPrefs.SetInt("File01_HasPage2", 0);
                }
                if (GameMaster.HasPage(3))
                {
                    PlayerPrefs.SetInt("File01_HasPage3", 1);
                }
                else
                {
                    PlayerPrefs.SetInt("File01_HasPage3", 0);
                }
                if (GameMaster.HasPage(4))
                {
                    PlayerPrefs.SetInt("File01_HasPage4", 1);
                }
                else
                {
                    PlayerPrefs.SetInt("File01_HasPage4", 0);
                }
                if (GameMaster.HasPage(5))
                {
                    PlayerPrefs.SetInt("File01_HasPage5", 1);
                }
                else
                {
                    PlayerPrefs.SetInt("File01_HasPage5", 0);
                }
                if (GameMaster.HasPage(6))
                {
                    PlayerPrefs.SetInt("File01_HasPage6", 1);
                }
                else
                {
                    PlayerPrefs.SetInt("File01_HasPage6", 0);
                }
                // The line is replaced whole, so an item removed from the list also leaves the
                // save.
                PlayerPrefs.SetString("File01_Inventory", InventoryMaster.InventoryToString());
                break;
            // Slots 2 and 3 repeat slot 1's steps under their own key prefix.
            case 2:
                if (GameMaster.HasPage(1))
                {
                    PlayerPrefs.SetInt("File02_HasPage1", 1);
                }
                else
                {
                    PlayerPrefs.SetInt("File02_HasPage1", 0);
                }
                if (GameMaster.HasPage(2))
                {
                    PlayerPrefs.SetInt("File02_HasPage2", 1);
                }
                else
                {
                    PlayerPrefs.SetInt("File02_HasPage2", 0);
                }
                if (GameMaster.HasPage(3))
                {
                    PlayerPrefs.SetInt("File02_HasPage3", 1);
                }
                else
                {
                    PlayerPrefs.SetInt("File02_HasPage3", 0);
                }
                if (GameMaster.HasPage(4))
                {
                    PlayerPrefs.SetInt("File02_HasPage4", 1);
                }
                else
                {
                    PlayerPrefs.SetInt("File02_HasPage4", 0);
                }
                if (GameMaster.HasPage(5))
                {
                    PlayerPrefs.SetInt("File02_HasPage5", 1);
                }
                else
                {
                    PlayerPrefs.SetInt("File02_HasPage5", 0);
                }
                if (GameMaster.HasPage(6))
                {
                    PlayerPrefs.SetInt("File02_HasPage6", 1);
                }
                else
                {
                    PlayerPrefs.SetInt("File02_HasPage6", 0);
                }
                PlayerPrefs.SetString("File02_Inventory", InventoryMaster.InventoryToString());
                break;
            case 3:
                if (GameMaster.HasPage(1))
                {
                    PlayerPrefs.SetInt("File03_HasPage1", 1);
                }
                else
                {
                    PlayerPrefs.SetInt("File03_HasPage1", 0);
                }
                if (GameMaster.HasPage(2))
                {
                    PlayerPrefs.SetInt("File03_HasPage2", 1);
                }
                else
                {
                    PlayerPrefs.SetInt("File03_HasPage2", 0);
                }
                if (GameMaster.HasPage(3))
                {
                    PlayerPrefs.SetInt("File03_HasPage3", 1);
                }
                else
                {
                    PlayerPrefs.SetInt("File03_HasPage3", 0);
                }
                if (GameMaster.HasPage(4))
                {
                    PlayerPrefs.SetInt("File03_HasPage4", 1);
                }
                else
                {
                    PlayerPrefs.SetInt("File03_HasPage4", 0);
                }
                if (GameMaster.HasPage(5))
                {
                    PlayerPrefs.SetInt("File03_HasPage5", 1);
                }
                else
                {
                    PlayerPrefs.SetInt("File03_HasPage5", 0);
                }
                if (GameMaster.HasPage(6))
                {
                    PlayerPrefs.SetInt("File03_HasPage6", 1);
                }
                else
                {
                    PlayerPrefs.SetInt("File03_HasPage6", 0);
                }
                PlayerPrefs.SetString("File03_Inventory", InventoryMaster.InventoryToString());
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Returns the localized area name for a stage; bedrooms and every numbered part of an area
    /// share one name, e.g. MOUNTAIN04 and MOUNTAIN_BEDROOM both give the lvl_mountain entry.
    /// </summary>
    public static string StageName(Stage stage)
    {
        switch (stage)
        {
            case Stage.NONE:
                // NONE shows a fixed dash line without a dictionary lookup.
                return "----------";
            case Stage.CAVES_BEDROOM:
            // CAVES_BEDROOM has no body and falls through, so it shares CAVES's return.
            case Stage.CAVES:
                return GameMaster.textDisplay.textDictionary["lvl_cave"] as string;
            case Stage.RUINS_BEDROOM:
            case Stage.RUINS01:
                return GameMaster.textDisplay.textDictionary["lvl_ruins"] as string;
            case Stage.RUINS02:
                // RUINS02 and RUINS03 return the same entry as RUINS01 through separate cases.
                return GameMaster.textDisplay.textDictionary["lvl_ruins"] as string;
            case Stage.RUINS03:
                return GameMaster.textDisplay.textDictionary["lvl_ruins"] as string;
            case Stage.FOREST_BEDROOM:
            case Stage.FOREST01:
                return GameMaster.textDisplay.textDictionary["lvl_forest"] as string;
            case Stage.FOREST02:
                return GameMaster.textDisplay.textDictionary["lvl_forest"] as string;
            case Stage.FOREST03:
                return GameMaster.textDisplay.textDictionary["lvl_forest"] as string;
            case Stage.CEMETARY_BEDROOM:
            case Stage.CEMETARY:
                return GameMaster.textDisplay.textDictionary["lvl_cemetary"] as string;
            case Stage.DESERT_BEDROOM:
            case Stage.DESERT01:
                return GameMaster.textDisplay.textDictionary["lvl_desert"] as string;
            case Stage.DESERT02:
                return GameMaster.textDisplay.textDictionary["lvl_desert"] as string;
            case Stage.DESERT03:
                return GameMaster.textDisplay.textDictionary["lvl_desert"] as string;
            case Stage.WATERS_BEDROOM:
            case Stage.WATERS:
                return GameMaster.textDisplay.textDictionary["lvl_waters"] as string;
            case Stage.MOUNTAIN_BEDROOM:
            case Stage.MOUNTAIN01:
                return GameMaster.textDisplay.textDictionary["lvl_mountain"] as string;
            case Stage.MOUNTAIN02:
                return GameMaster.textDisplay.textDictionary["lvl_mountain"] as string;
            case Stage.MOUNTAIN03:
                return GameMaster.textDisplay.textDictionary["lvl_mountain"] as string;
            case Stage.MOUNTAIN04:
                return GameMaster.textDisplay.textDictionary["lvl_mountain"] as string;
            case Stage.MOUNTAIN05:
                return GameMaster.textDisplay.textDictionary["lvl_mountain"] as string;
            case Stage.ENDGAME:
                return GameMaster.textDisplay.textDictionary["lvl_endgame"] as string;
            case Stage.EXTRA:
                return GameMaster.textDisplay.textDictionary["lvl_extra"] as string;
            default:
                // Reached only by an int cast to Stage that matches no member.
                return "Unknown";
        }
    }
    /// <summary>
    /// Maps a stage to its scene name; unlike StageName, each numbered part of an area has its own
    /// scene.
    /// </summary>
    public static string StageSceneName(Stage stage)
    {
        switch (stage)
        {
            // NONE shares the first bedroom's scene, so a new or erased slot still maps to a scene
            // name.
            case Stage.NONE:
            case Stage.CAVES_BEDROOM:
                return "01_quarto";
            case Stage.CAVES:
                return "02_caverna";
            case Stage.RUINS_BEDROOM:
                return "03_quarto";
            case Stage.RUINS01:
                return "03_ruinas01";
            case Stage.RUINS02:
                return "03_ruinas02";
            case Stage.RUINS03:
                return "03_ruinas03";
            case Stage.FOREST_BEDROOM:
                return "04_quarto";
            case Stage.FOREST01:
                return "04_floresta01";
            case Stage.FOREST02:
                return "04_floresta02";
            case Stage.FOREST03:
                return "04_floresta03";
            case Stage.CEMETARY_BEDROOM:
                return "05_quarto";
            case Stage.CEMETARY:
                return "05_cemiterio";
            case Stage.DESERT_BEDROOM:
                return "06_quarto";
            case Stage.DESERT01:
                return "06_deserto01";
            case Stage.DESERT02:
                return "06_deserto02";
            case Stage.DESERT03:
                return "06_deserto03";
            case Stage.WATERS_BEDROOM:
                return "07_quarto";
            case Stage.WATERS:
                return "07_aguas";
            case Stage.MOUNTAIN_BEDROOM:
                return "08_quarto";
            case Stage.MOUNTAIN01:
                return "08_montanha01";
            case Stage.MOUNTAIN02:
                return "08_montanha02";
            case Stage.MOUNTAIN03:
                return "08_montanha03";
            case Stage.MOUNTAIN04:
                return "08_montanha04";
            case Stage.MOUNTAIN05:
                return "08_montanha05";
            case Stage.ENDGAME:
                return "09_buraco";
            case Stage.EXTRA:
                return "15a_quarto";
            default:
                return "Unknown";
        }
    }
    /// <summary>
    /// Resets the current slot by writing zeros and an empty inventory rather than deleting keys.
    /// HasKey stays true, so LoadPages then reads each flag as 0 and passes an empty line that
    /// StringToInventory ignores, and the stage reads back as NONE.
    /// </summary>
    public static void EraseSave()
    {
        switch (currentSave)
        {
            case 1:
                PlayerPrefs.SetInt("File01_Stage", 0);
                PlayerPrefs.SetInt("File01_HasPage1", 0);
                PlayerPrefs.SetInt("File01_HasPage2", 0);
                PlayerPrefs.SetInt("File01_HasPage3", 0);
                PlayerPrefs.SetInt("File01_HasPage4", 0);
                PlayerPrefs.SetInt("File01_HasPage5", 0);
                PlayerPrefs.SetInt("File01_HasPage6", 0);
                PlayerPrefs.SetString("File01_Inventory", string.Empty);
                break;
            case 2:
                PlayerPrefs.SetInt("File02_Stage", 0);
                PlayerPrefs.SetInt("File02_HasPage1", 0);
                PlayerPrefs.SetInt("File02_HasPage2", 0);
                PlayerPrefs.SetInt("File02_HasPage3", 0);
                PlayerPrefs.SetInt("File02_HasPage4", 0);
                PlayerPrefs.SetInt("File02_HasPage5", 0);
                PlayerPrefs.SetInt("File02_HasPage6", 0);
                PlayerPrefs.SetString("File02_Inventory", string.Empty);
                break;
            case 3:
                PlayerPrefs.SetInt("File03_Stage", 0);
                PlayerPrefs.SetInt("File03_HasPage1", 0);
                PlayerPrefs.SetInt("File03_HasPage2", 0);
                PlayerPrefs.SetInt("File03_HasPage3", 0);
                PlayerPrefs.SetInt("File03_HasPage4", 0);
                PlayerPrefs.SetInt("File03_HasPage5", 0);
                PlayerPrefs.SetInt("File03_HasPage6", 0);
                PlayerPrefs.SetString("File03_Inventory", string.Empty);
                break;
            default:
                break;
        }
    }
}

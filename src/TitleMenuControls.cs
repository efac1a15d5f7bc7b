/*
 * Runs the title screen menu: groups of text items are shown one at a time, Up and Down move a
 * highlight along each item's previous/next name links, and Left, Right and Activate call
 * delegates picked for each item by its enum. Awake fades every item, binds each item's and
 * group's delegates, picks the start group and blocks input for 2 seconds. SwitchMenu fades the
 * screen out, calls the old group's Deactivation and the new group's Activation, then fades back
 * in. The static controlsEnabled flag gates all input and is cleared during fades, level loads and
 * key rebinding. Key rebinding goes through StartListening and OnGUI.
 */
using UnityEngine;
using System.Collections;

public class TitleMenuControls : MonoBehaviour {
	/// <summary>
	/// Static gate checked by Update; item delegates, the fade coroutine, DoneLoading and OnGUI all
	/// set or clear it.
	/// </summary>
	private static bool controlsEnabled;
	/// <summary>
	/// Index into Screen.resolutions for the size picked on the options page. It is static so the
	/// item delegates in the nested classes can share it. The options group's Activation sets it
	/// and its Deactivation applies it.
	/// </summary>
	public static int resolutionIndex;
	
	/// <summary>
	/// Set in Awake: white for the highlighted item and its pair, white at 0.3 alpha for all other
	/// items.
	/// </summary>
	Color fullColor, fadedColor;
	
	/// <summary>
	/// One menu entry. Its name, nextItem and previousItem strings link entries into a list that
	/// Update follows; pairObject, when set, is the value text shown beside the label.
	/// </summary>
	[System.Serializable]
	public class TitleMenuItem {
		public enum Implementation {
			CONTINUE, START, OPTIONS, OPTIONS_VOLUME, OPTIONS_BRIGHTNESS, OPTIONS_RESOLUTION, OPTIONS_SHADOWS, OPTIONS_BLOOM, OPTIONS_BLUR, OPTIONS_CONTROLS, OPTIONS_LANGUAGE, OPTIONS_RETURN, CONTROL_RETURN, CONTROL_UP, CONTROL_DOWN, CONTROL_LEFT, CONTROL_RIGHT, CONTROL_ACTIVATE, CONTROL_SONG1, CONTROL_SONG2, CONTROL_SONG3, CONTROL_INVENTORY, CONTROL_ESCAPE, SAVE_RETURN, SAVE_1, SAVE_2, SAVE_3, SAVEMAN_CONTINUE, SAVEMAN_ERASE, SAVEMAN_YES, SAVEMAN_NO, SAVEMAN_RETURN, CREDITS, CREDITS_RETURN, EXIT, LANGUAGE_ENGLISH, LANGUAGE_PORTUGUESE, LANGUAGE_RUSSIAN
		}
		
		[Tooltip("The tk2d text mesh associated with this item.")]
		public GameObject itemObject;
		[Tooltip("The second tk2d text mesh associated with this item if applicable.")]
		public GameObject pairObject;
		
		[Tooltip("Name of this item.")]
		public string name;
		[Tooltip("Name of the next item.")]
		public string nextItem;
		[Tooltip("Name of the previous item.")]
		public string previousItem;
		[Tooltip("Reference to text in language file.")]
		public string languageFileItem;
		
		/// <summary>
		/// Bound by AssignImplementation; Update calls them with no null check, so they must be
		/// bound before the first input.
		/// </summary>
		public System.Action ActionLeft;
		public System.Action ActionRight;
		public System.Action ActionReturn;
		
		[Tooltip("The actions associated with this button.")]
		public Implementation implementation;
		
		/// <summary>
		/// Binds all three delegates from the implementation value, using empty delegates where a
		/// key does nothing. Values with no case, if any, leave the delegates null.
		/// </summary>
		public void AssignImplementation() {
			switch(implementation) {
				case Implementation.CONTINUE:
					ActionLeft = delegate() {};
					ActionRight = delegate() {};
					ActionReturn = delegate() {};
					break;
				case Implementation.START:
					ActionLeft = delegate() {};
					ActionRight = delegate() {};
					ActionReturn = delegate() {
						SwitchMenu("SaveGroup");
					};
					break;
				case Implementation.OPTIONS:
					ActionLeft = delegate() {};
					ActionRight = delegate() {};
					ActionReturn = delegate() {
						SwitchMenu("OptionsGroup");
					};
					break;
				case Implementation.OPTIONS_VOLUME:
					// The volume bar is one "l" per volume step, rebuilt after the change from the
					// value that comes back; e.g. volume 5 shows "lllll".
					ActionLeft = delegate() {
						GameMaster.gameVolume.SetMasterVolume(GameMaster.gameVolume.gameMasterVolume-1);
						string vol = string.Empty;
						for (int i = 0; i < GameMaster.gameVolume.gameMasterVolume; i += 1) {
							vol += "l";
						}
						pairObject.GetComponent<tk2dTextMesh>().text = vol;
					};
					ActionRight = delegate() {
						GameMaster.gameVolume.SetMasterVolume(GameMaster.gameVolume.gameMasterVolume+1);
						string vol = string.Empty;
						for (int i = 0; i < GameMaster.gameVolume.gameMasterVolume; i += 1) {
							vol += "l";
						}
						pairObject.GetComponent<tk2dTextMesh>().text = vol;
					};
					ActionReturn = delegate() {};
					break;
				case Implementation.OPTIONS_BRIGHTNESS:
					ActionLeft = delegate() {};
					ActionRight = delegate() {};
					ActionReturn = delegate() {};
					break;
				case Implementation.OPTIONS_RESOLUTION:
					// Steps back through the available resolutions and wraps around; with 4
					// resolutions, index 0 becomes 3. Only the label changes here; the options
					// group's Deactivation applies the size.
					ActionLeft = delegate() {
						if(Screen.resolutions.Length > 0) {
							if(resolutionIndex == 0) {
								resolutionIndex = Screen.resolutions.Length - 1;
							} else {
								resolutionIndex--;
							}
							pairObject.GetComponent<tk2dTextMesh>().text = Screen.resolutions[resolutionIndex].width + "x" + Screen.resolutions[resolutionIndex].height;
						}
					};
					// Steps forward and wraps; with 4 resolutions, index 3 becomes 0.
					ActionRight = delegate() {
						if(Screen.resolutions.Length > 0) {
							if(resolutionIndex >= Screen.resolutions.Length - 1) {
								resolutionIndex = 0;
							} else {
								resolutionIndex++;
							}
							pairObject.GetComponent<tk2dTextMesh>().text = Screen.resolutions[resolutionIndex].width + "x" + Screen.resolutions[resolutionIndex].height;
						}
					};
					ActionReturn = delegate() {};
					break;
				case Implementation.OPTIONS_SHADOWS:
					// Left turns shadows off with a shadow distance of 0 and Right turns them on
					// at 20; the options page reads on/off back from whether the distance is 0.
					ActionLeft = delegate() {
						PlayerPrefs.SetInt("shadows", 0);
						QualitySettings.shadowDistance = 0f;
						pairObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary["m_off"] as string;
					};
					ActionRight = delegate() {
						PlayerPrefs.SetInt("shadows", 1);
						QualitySettings.shadowDistance = 20f;
						pairObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary["m_on"] as string;
					};
					ActionReturn = delegate() {};
					break;
				case Implementation.OPTIONS_BLOOM:
					ActionLeft = delegate() {
						PlayerPrefs.SetInt("bloom", 0);
						CameraControl.bloomEnabled = false;
						pairObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary["m_off"] as string;
					};
					ActionRight = delegate() {
						PlayerPrefs.SetInt("bloom", 1);
						CameraControl.bloomEnabled = true;
						pairObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary["m_on"] as string;
					};
					ActionReturn = delegate() {};
					break;
				case Implementation.OPTIONS_BLUR:
					ActionLeft = delegate() {
						PlayerPrefs.SetInt("blur", 0);
						CameraControl.blurEnabled = false;
						pairObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary["m_off"] as string;
					};
					ActionRight = delegate() {
						PlayerPrefs.SetInt("blur", 1);
						CameraControl.blurEnabled = true;
						pairObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary["m_on"] as string;
					};
					ActionReturn = delegate() {};
					break;
				case Implementation.OPTIONS_CONTROLS:
					ActionLeft = delegate() {};
					ActionRight = delegate() {};
					ActionReturn = delegate() {
						SwitchMenu("ControlsGroup");
					};
					break;
				case Implementation.OPTIONS_LANGUAGE:
					// Steps the language back or forward by one, saves it, relabels every menu
					// text through ChangeLanguage, then shows the new language's name.
					ActionLeft = delegate() {
						GameMaster.textDisplay.ChangeLanguage(-1);
						PlayerPrefs.SetInt("Language", (int)TextDisplay.gameLanguage);
						ChangeLanguage();
						pairObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary["m_languageValue"] as string;
					};
					ActionRight = delegate() {
						GameMaster.textDisplay.ChangeLanguage(1);
						PlayerPrefs.SetInt("Language", (int)TextDisplay.gameLanguage);
						ChangeLanguage();
						pairObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary["m_languageValue"] as string;
					};
					ActionReturn = delegate() {};
					break;
				case Implementation.OPTIONS_RETURN:
					ActionLeft = delegate() {};
					ActionRight = delegate() {};
					// Passing false keeps the target group's last highlighted item instead of
					// jumping to its first.
					ActionReturn = delegate() {
						SwitchMenu("MainGroup", false);
					};
					break;
				case Implementation.CONTROL_RETURN:
					ActionLeft = delegate() {};
					ActionRight = delegate() {};
					ActionReturn = delegate() {
						SwitchMenu("OptionsGroup", false);
					};
					break;
				case Implementation.CONTROL_UP:
					ActionLeft = delegate() {};
					ActionRight = delegate() {};
					// Starts a rebind of this key and shows a prompt; the check stops a second
					// press from restarting a rebind that is already waiting.
					ActionReturn = delegate() {
						if(!isListening) {
							StartListening("upKey");
							pairObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary["m_pleaseSelect"] as string;
						}
					};
					break;
				case Implementation.CONTROL_DOWN:
					ActionLeft = delegate() {};
					ActionRight = delegate() {};
					ActionReturn = delegate() {
						if(!isListening) {
							StartListening("downKey");
							pairObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary["m_pleaseSelect"] as string;
						}
					};
					break;
				case Implementation.CONTROL_LEFT:
					ActionLeft = delegate() {};
					ActionRight = delegate() {};
					ActionReturn = delegate() {
						if(!isListening) {
							StartListening("leftKey");
							pairObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary["m_pleaseSelect"] as string;
						}
					};
					break;
				case Implementation.CONTROL_RIGHT:
					ActionLeft = delegate() {};
					ActionRight = delegate() {};
					ActionReturn = delegate() {
						if(!isListening) {
							StartListening("rightKey");
							pairObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary["m_pleaseSelect"] as string;
						}
					};
					break;
				case Implementation.CONTROL_ACTIVATE:
					ActionLeft = delegate() {};
					ActionRight = delegate() {};
					ActionReturn = delegate() {
						if(!isListening) {
							StartListening("activateKey");
							pairObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary["m_pleaseSelect"] as string;
						}
					};
					break;
				case Implementation.CONTROL_SONG1:
					ActionLeft = delegate() {};
					ActionRight = delegate() {};
					ActionReturn = delegate() {
						if(!isListening) {
							StartListening("song1Key");
							pairObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary["m_pleaseSelect"] as string;
						}
					};
					break;
				case Implementation.CONTROL_SONG2:
					ActionLeft = delegate() {};
					ActionRight = delegate() {};
					ActionReturn = delegate() {
						if(!isListening) {
							StartListening("song2Key");
							pairObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary["m_pleaseSelect"] as string;
						}
					};
					break;
				case Implementation.CONTROL_SONG3:
					ActionLeft = delegate() {};
					ActionRight = delegate() {};
					ActionReturn = delegate() {
						if(!isListening) {
							StartListening("song3Key");
							pairObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary["m_pleaseSelect"] as string;
						}
					};
					break;
				case Implementation.CONTROL_INVENTORY:
					ActionLeft = delegate() {};
					ActionRight = delegate() {};
					ActionReturn = delegate() {
						if(!isListening) {
							StartListening("inventoryKey");
							pairObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary["m_pleaseSelect"] as string;
						}
					};
					break;
				case Implementation.CONTROL_ESCAPE:
					ActionLeft = delegate() {};
					ActionRight = delegate() {};
					ActionReturn = delegate() {
						if(!isListening) {
							StartListening("escape");
							pairObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary["m_pleaseSelect"] as string;
						}
					};
					break;
				case Implementation.SAVE_RETURN:
					ActionLeft = delegate() {};
					ActionRight = delegate() {};
					ActionReturn = delegate() {
						SwitchMenu("MainGroup", false);
					};
					break;
				case Implementation.SAVE_1:
					ActionLeft = delegate() {};
					ActionRight = delegate() {};
					ActionReturn = delegate() {
						SaveGame.currentSave = 1;
						// An empty (NONE) slot starts its level at once. Controls are switched off so
						// no further menu input is handled during the 2 second fade. Any other
						// state opens the save manager page.
						if(SaveGame.save1 == SaveGame.Stage.NONE) {
							GameMaster.LoadLevel(SaveGame.StageSceneName(SaveGame.save1), Color.black, 2f, 2f, false);
							controlsEnabled = false;
						} else {
							SwitchMenu("SaveManGroup");
						}
					};
					break;
				case Implementation.SAVE_2:
					ActionLeft = delegate() {};
					ActionRight = delegate() {};
					ActionReturn = delegate() {
						// Same as slot 1, for slot 2.
						SaveGame.currentSave = 2;
						if(SaveGame.save2 == SaveGame.Stage.NONE) {
							GameMaster.LoadLevel(SaveGame.StageSceneName(SaveGame.save2), Color.black, 2f, 2f, false);
							controlsEnabled = false;
						} else {
							SwitchMenu("SaveManGroup");
						}
					};
					break;
				case Implementation.SAVE_3:
					ActionLeft = delegate() {};
					ActionRight = delegate() {};
					ActionReturn = delegate() {
						SaveGame.currentSave = 3;
						if(SaveGame.save3 == SaveGame.Stage.NONE) {
							GameMaster.LoadLevel(SaveGame.StageSceneName(SaveGame.save3), Color.black, 2f, 2f, false);
							controlsEnabled = false;
						} else {
							SwitchMenu("SaveManGroup");
						}

					};
					break;
				case Implementation.SAVEMAN_CONTINUE:
					ActionLeft = delegate() {};
					ActionRight = delegate() {};
					// Loads the page data, blocks input and starts the music fade, then loads the
					// scene of the slot chosen earlier on the save page.
					ActionReturn = delegate() {
						SaveGame.LoadPages();
						controlsEnabled = false;
						FadeOutMusic();
						if(SaveGame.currentSave == 1) {
							GameMaster.LoadLevel(SaveGame.StageSceneName(SaveGame.save1), Color.black, 2f, 2f, false);
						} else if(SaveGame.currentSave == 2) {
							GameMaster.LoadLevel(SaveGame.StageSceneName(SaveGame.save2), Color.black, 2f, 2f, false);
						} else if(SaveGame.currentSave == 3) {
							GameMaster.LoadLevel(SaveGame.StageSceneName(SaveGame.save3), Color.black, 2f, 2f, false);
						}
					};
					break;
				case Implementation.SAVEMAN_ERASE:
					ActionLeft = delegate() {};
					ActionRight = delegate() {};
					ActionReturn = delegate() {
						SwitchMenu("SaveManGroup2");
					};
					break;
				case Implementation.SAVEMAN_YES:
					ActionLeft = delegate() {};
					ActionRight = delegate() {};
					// Erases the current slot and reloads all slots; the save group's Activation
					// then redraws the slot labels.
					ActionReturn = delegate() {
						SaveGame.EraseSave();
						SaveGame.Load();
						SwitchMenu("SaveGroup", false);
					};
					break;
				case Implementation.SAVEMAN_NO:
					ActionLeft = delegate() {};
					ActionRight = delegate() {};
					ActionReturn = delegate() {
						SwitchMenu("SaveManGroup", false);
					};
					break;
				case Implementation.SAVEMAN_RETURN:
					ActionLeft = delegate() {};
					ActionRight = delegate() {};
					ActionReturn = delegate() {
						SwitchMenu("SaveGroup", false);
					};
					break;
					case Implementation.CREDITS:
					ActionLeft = delegate() {};
					ActionRight = delegate() {};
					ActionReturn = delegate() {
						SwitchMenu("CreditsGroup");
					};
					break;
					case Implementation.CREDITS_RETURN:
					ActionLeft = delegate() {};
					ActionRight = delegate() {};
					ActionReturn = delegate() {
						SwitchMenu("MainGroup", false);
					};
					break;
				case Implementation.EXIT:
					ActionLeft = delegate() {};
					ActionRight = delegate() {};
					ActionReturn = delegate() {
						Application.Quit();
					};
					break;
				case Implementation.LANGUAGE_ENGLISH:
					ActionLeft = delegate() {};
					ActionRight = delegate() {};
					ActionReturn = delegate() {
						SwitchMenu("MainGroup");
						PlayerPrefs.SetInt("Language", (int)TextDisplay.gameLanguage);
					};
					break;
				case Implementation.LANGUAGE_PORTUGUESE:
					ActionLeft = delegate() {};
					ActionRight = delegate() {};
					// Steps the language from the current one rather than setting it directly
					// (forward here, back for the next item), then saves it and relabels. The
					// English item only saves the current value.
					ActionReturn = delegate() {
						SwitchMenu("MainGroup");
						GameMaster.textDisplay.ChangeLanguage(1);
						PlayerPrefs.SetInt("Language", (int)TextDisplay.gameLanguage);
						ChangeLanguage();
					};
					break;
				case Implementation.LANGUAGE_RUSSIAN:
					ActionLeft = delegate() {};
					ActionRight = delegate() {};
					ActionReturn = delegate() {
						SwitchMenu("MainGroup");
						GameMaster.textDisplay.ChangeLanguage(-1);
						PlayerPrefs.SetInt("Language", (int)TextDisplay.gameLanguage);
						ChangeLanguage();
					};
					break;
				default:
					break;
			}
		}
	}
	
	/// <summary>
	/// A page of items; goupObject is shown while it is the current group. Activation and
	/// Deactivation run each time SwitchMenu enters or leaves it.
	/// </summary>
	[System.Serializable]
	public class TitleMenuGroup {
		public enum Implementation {
			MAIN_GROUP, SAVE_GROUP, SAVEMAN_GROUP, OPTIONS_GROUP, CONTROL_GROUP, CREDITS_GROUP, LANGUAGE_GROUP
		}
		
		[Tooltip("The group object associated to this group.")]
		public GameObject goupObject;
		
		[Tooltip("The group's name.")]
		public string name;
		
		/// <summary>
		/// Bound by AssignImplementation; SwitchMenuCR calls both without a null check.
		/// </summary>
		public System.Action Activation;
		public System.Action Deactivation;
		
		[Tooltip("The actions associated with this group.")]
		public Implementation implementation;
		
		[Tooltip("The group's items.")]
		public TitleMenuItem[] menuItems;
		
		[Tooltip("The group's current item. You cannot modify this attribute.")]
		public TitleMenuItem currentItem;
		
		/// <summary>
		/// Sets the first item as current, so menuItems must not be empty, then binds Activation
		/// and Deactivation from the implementation value.
		/// </summary>
		public void AssignImplementation() {
			currentItem = menuItems[0];
			switch(implementation) {
				case Implementation.MAIN_GROUP:
					Activation = delegate() {};
					Deactivation = delegate() {};
					break;
				case Implementation.OPTIONS_GROUP:
					Activation = delegate() {
						//find the current resolution in the list of available resolutions
						resolutionIndex = 0;
						// Linear search for the current screen size; on a match the loop stops
						// with resolutionIndex on it.
						if(Screen.resolutions.Length > 0) {
							while(resolutionIndex < Screen.resolutions.Length) {
								if(Screen.currentResolution.width == Screen.resolutions[resolutionIndex].width && Screen.currentResolution.height == Screen.resolutions[resolutionIndex].height) {
									break;
								}
								resolutionIndex++;
							}
							// No match leaves the index equal to the length, so it falls back to
							// the first resolution.
							if(resolutionIndex == Screen.resolutions.Length) {
								resolutionIndex = 0;
							}
							// Fills each value label from the live settings. This runs only when
							// at least one resolution exists, so with none the labels keep their
							// old text.
							foreach(TitleMenuItem item in menuItems) {
								if(item.implementation == TitleMenuItem.Implementation.OPTIONS_VOLUME) {
									string vol = string.Empty;
									for (int i = 0; i < GameMaster.gameVolume.gameMasterVolume; i += 1) {
										vol += "l";
									}
									item.pairObject.GetComponent<tk2dTextMesh>().text = vol;
								} else if(item.implementation == TitleMenuItem.Implementation.OPTIONS_BRIGHTNESS) {
									string bri = string.Empty;
									for (int i = 0; i < GameMaster.gameVolume.gameMasterVolume; i += 1) {
										bri += "l";
									}
									item.pairObject.GetComponent<tk2dTextMesh>().text = bri;
								} else if(item.implementation == TitleMenuItem.Implementation.OPTIONS_SHADOWS) {
									if(QualitySettings.shadowDistance == 0) {
										item.pairObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary["m_off"] as string;
									} else {
										item.pairObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary["m_on"] as string;
									}
								} else if(item.implementation == TitleMenuItem.Implementation.OPTIONS_BLOOM) {
									if(CameraControl.bloomEnabled) {
										item.pairObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary["m_on"] as string;
									} else {
										item.pairObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary["m_off"] as string;
									}
								} else if(item.implementation == TitleMenuItem.Implementation.OPTIONS_BLUR) {
									if(CameraControl.blurEnabled) {
										item.pairObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary["m_on"] as string;
									} else {
										item.pairObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary["m_off"] as string;
									}
								} else if(item.implementation == TitleMenuItem.Implementation.OPTIONS_RESOLUTION) {
									// Shows the current screen size rather than the entry at
									// resolutionIndex.
									item.pairObject.GetComponent<tk2dTextMesh>().text = Screen.currentResolution.width + "x" + Screen.currentResolution.height;
								} else if(item.implementation == TitleMenuItem.Implementation.OPTIONS_LANGUAGE) {
									item.pairObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary["m_languageValue"] as string;
								}
							}
						}
					};
					// On leaving the options page, applies the picked size in full screen when it
					// differs from the current one, then saves the size and volume.
					Deactivation = delegate() {
						if(Screen.resolutions.Length > 0) {
							// Comparing width and height skips SetResolution and the fade reset
							// when the size is unchanged.
							if(Screen.currentResolution.width != Screen.resolutions[resolutionIndex].width || Screen.currentResolution.height != Screen.resolutions[resolutionIndex].height) {
								Screen.SetResolution(Screen.resolutions[resolutionIndex].width, Screen.resolutions[resolutionIndex].height, true);
								GameMaster.screenFade.ResetResolution();
							}
							// Width and height are saved even when the size did not change; the chosen
							// size is saved, since the switch happens only when the frame ends. The
							// volume is saved whether or not any resolutions exist.
							PlayerPrefs.SetInt("ResolutionWidth", Screen.resolutions[resolutionIndex].width);
							PlayerPrefs.SetInt("ResolutionHeight", Screen.resolutions[resolutionIndex].height);
						}
						PlayerPrefs.SetInt("MasterVolume", GameMaster.gameVolume.gameMasterVolume);
					};
					break;
				case Implementation.CONTROL_GROUP:
					Activation = delegate() {
						foreach(TitleMenuItem item in menuItems) {
							if(item.implementation == TitleMenuItem.Implementation.CONTROL_UP) {
								item.pairObject.GetComponent<tk2dTextMesh>().text = InputMaster.GetKeyCode("upKey").ToString();
							} else if(item.implementation == TitleMenuItem.Implementation.CONTROL_DOWN) {
								item.pairObject.GetComponent<tk2dTextMesh>().text = InputMaster.GetKeyCode("downKey").ToString();
							} else if(item.implementation == TitleMenuItem.Implementation.CONTROL_LEFT) {
								item.pairObject.GetComponent<tk2dTextMesh>().text = InputMaster.GetKeyCode("leftKey").ToString();
							} else if(item.implementation == TitleMenuItem.Implementation.CONTROL_RIGHT) {
								item.pairObject.GetComponent<tk2dTextMesh>().text = InputMaster.GetKeyCode("rightKey").ToString();
							} else if(item.implementation == TitleMenuItem.Implementation.CONTROL_ACTIVATE) {
								item.pairObject.GetComponent<tk2dTextMesh>().text = InputMaster.GetKeyCode("activateKey").ToString();
							} else if(item.implementation == TitleMenuItem.Implementation.CONTROL_SONG1) {
								item.pairObject.GetComponent<tk2dTextMesh>().text = InputMaster.GetKeyCode("song1Key").ToString();
							} else if(item.implementation == TitleMenuItem.Implementation.CONTROL_SONG2) {
								item.pairObject.GetComponent<tk2dTextMesh>().text = InputMaster.GetKeyCode("song2Key").ToString();
							} else if(item.implementation == TitleMenuItem.Implementation.CONTROL_SONG3) {
								item.pairObject.GetComponent<tk2dTextMesh>().text = InputMaster.GetKeyCode("song3Key").ToString();
							} else if(item.implementation == TitleMenuItem.Implementation.CONTROL_INVENTORY) {
								item.pairObject.GetComponent<tk2dTextMesh>().text = InputMaster.GetKeyCode("inventoryKey").ToString();
							} else if(item.implementation == TitleMenuItem.Implementation.CONTROL_ESCAPE) {
								item.pairObject.GetComponent<tk2dTextMesh>().text = InputMaster.GetKeyCode("escape").ToString();
							}
						}
					};
					Deactivation = delegate() {
						
					};
					// Kept in a static field so OnGUI can call this group's Activation after a
					// rebind to redraw the key labels.
					controlGroup = this;
					break;
					case Implementation.CREDITS_GROUP:
					Activation = delegate() {
						
					};
					Deactivation = delegate() {
						
					};
					break;
				case Implementation.SAVE_GROUP:
					Activation = delegate() {
						// Reloads the slots on every visit so the labels show the state after an
						// erase or a new game.
						SaveGame.Load();
						foreach(TitleMenuItem item in menuItems) {
							if(item.implementation == TitleMenuItem.Implementation.SAVE_1) {
								item.pairObject.GetComponent<tk2dTextMesh>().text = SaveGame.StageName(SaveGame.save1);
							}
							if(item.implementation == TitleMenuItem.Implementation.SAVE_2) {
								item.pairObject.GetComponent<tk2dTextMesh>().text = SaveGame.StageName(SaveGame.save2);
							}
							if(item.implementation == TitleMenuItem.Implementation.SAVE_3) {
								item.pairObject.GetComponent<tk2dTextMesh>().text = SaveGame.StageName(SaveGame.save3);
							}
						}
					};
					Deactivation = delegate() {};
					break;
				case Implementation.SAVEMAN_GROUP:
					Activation = delegate() {};
					Deactivation = delegate() {};
					break;
				case Implementation.LANGUAGE_GROUP:
					Activation = delegate() {};
					Deactivation = delegate() {};
					break;
				default:
					break;
			}
		}
	}
	
	/// <summary>
	/// A text that is not a menu item but is still relabelled by ChangeLanguage.
	/// </summary>
	[System.Serializable]
	public class ExtraObject {
		[Tooltip("The tk2d text mesh associated with this item.")]
		public GameObject itemObject;
		[Tooltip("Reference to text in language file.")]
		public string languageFileItem;
	}
	
	[Tooltip("The menu groups.")]
	public TitleMenuGroup[] menuGroups;
	/// <summary>
	/// The group shown now; Update reads and moves its currentItem, and SwitchMenuCR replaces it.
	/// </summary>
	TitleMenuGroup currentGroup;
	
	[Tooltip("Extra objects that change string when language changes.")]
	public ExtraObject[] extraObjects;
	
	[Tooltip("Sound that plays when a cursor button is pressed.")]
	public AudioClip[] cursorMove;
	[Tooltip("Sound that plays when the activation button is pressed.")]
	public AudioClip[] cursorAccept;
	
	[Tooltip("Main menu music to disable after loading a save.")]
	public AudioVolumeControl menuMusic;
	
	/// <summary>
	/// Rebind state shared by StartListening and OnGUI: the action name being rebound, whether a
	/// new key is awaited, and whether OnGUI must first wait for InputMaster.HoldKeyActivate to
	/// clear.
	/// </summary>
	public static string keyName;
	public static TitleMenuGroup controlGroup;
	public static bool isListening;
	public static bool activatedPressed;
	
	/// <summary>
	/// Set in Awake; SwitchMenu, ChangeLanguage and FadeOutMusic go through it, so none of them
	/// work before Awake.
	/// </summary>
	static TitleMenuControls instance = null;
	/// <summary>
	/// Static so item delegates can call it; the switch runs as a coroutine on the single instance.
	/// </summary>
	public static void SwitchMenu(string menuGroup, bool firstElement = true) {
		instance.StartCoroutine(instance.SwitchMenuCR(menuGroup, firstElement));
	}
	
	/// <summary>
	/// Takes about one second: a 0.5 s fade out with input blocked, the swap while the screen is
	/// black, then a 0.5 s fade in before input comes back.
	/// </summary>
	IEnumerator SwitchMenuCR(string menuGroup, bool firstElement = true) {
		GameMaster.screenFade.FadeOut(0.5f, Color.black);
		controlsEnabled = false;
		yield return new WaitForSeconds(0.5f);
		currentGroup.goupObject.SetActive(false);
		currentGroup.Deactivation();
		// Groups are matched by name; with no match currentGroup stays the old group, which is
		// shown and activated again.
		foreach(TitleMenuGroup group in menuGroups) {
			if(group.name == menuGroup) {
				currentGroup = group;
				break;
			}
		}
		currentGroup.goupObject.SetActive(true);
		currentGroup.Activation();
		// Fades the item that was current before, then highlights the first item. Without this the
		// group keeps the item that was current when it was left.
		if(firstElement) {
			currentGroup.currentItem.itemObject.GetComponent<tk2dTextMesh>().color = fadedColor;
			if(currentGroup.currentItem.pairObject != null) {
				currentGroup.currentItem.pairObject.GetComponent<tk2dTextMesh>().color = fadedColor;
			}
			currentGroup.currentItem = currentGroup.menuItems[0];
			currentGroup.currentItem.itemObject.GetComponent<tk2dTextMesh>().color = fullColor;
			if(currentGroup.currentItem.pairObject != null) {
				currentGroup.currentItem.pairObject.GetComponent<tk2dTextMesh>().color = fullColor;
			}
		}
		GameMaster.screenFade.FadeIn(0.5f, Color.black);
		yield return new WaitForSeconds(0.5f);
		controlsEnabled = true;
	}
	
	/// <summary>
	/// The order matters: instance must be set before ChangeLanguage, and every item's and group's
	/// delegates are bound before any input can arrive.
	/// </summary>
	void Awake () {
		instance = this;
		GameMaster.gameState = GameMaster.GameState.MAIN_MENU;
		fullColor = Color.white;
		fadedColor = new Color(1.0f, 1.0f, 1.0f, 0.3f);
		int startGroup;
		// A saved language starts at group 0 and relabels the texts now; with none, group 7 is
		// shown first and group 0 is hidden.
		if(PlayerPrefs.HasKey("Language")) {
			startGroup = 0;
			ChangeLanguage();
		} else {
			menuGroups[0].goupObject.SetActive(false);
			menuGroups[7].goupObject.SetActive(true);
			startGroup = 7;
		}
		// Every item starts faded, and each item's delegates are bound before its group's, whose
		// Activation may read the items.
		foreach(TitleMenuGroup group in menuGroups) {
			foreach(TitleMenuItem item in group.menuItems) {
				item.itemObject.GetComponent<tk2dTextMesh>().color = fadedColor;
				if(item.pairObject != null) {
					item.pairObject.GetComponent<tk2dTextMesh>().color = fadedColor;
				}
				item.AssignImplementation();
			}
			group.AssignImplementation();
		}
		// Highlights the first item of the start group; an item's pairObject is not brightened
		// here.
		currentGroup = menuGroups[startGroup];
		currentGroup.currentItem = currentGroup.menuItems[0];
		currentGroup.currentItem.itemObject.GetComponent<tk2dTextMesh>().color = fullColor;
		controlsEnabled = false;
		// Input stays off until DoneLoading runs 2 seconds later.
		Invoke("DoneLoading", 2f);
	}
	
	/// <summary>
	/// Polls the InputMaster key flags each frame. Up and Down exclude each other, as do Left and
	/// Right, but Activate is checked apart from them, so it can fire in the same frame as a move.
	/// </summary>
	void Update () {
		// Do not run when swapping screens
		if (InputMaster.targetInput != InputMaster.TargetInput.GAME) {
			return;
		}
		
		if(controlsEnabled) {
			
			//Up key
			if(InputMaster.DownKeyUp) {
				// The sound plays even when no item matches the link and the cursor stays put.
				if(cursorMove.Length > 0) {
					AudioSource.PlayClipAtPoint(cursorMove[Random.Range(0, cursorMove.Length)], transform.position);
				}
				// Finds the item named by the current item's previousItem link; the first match
				// wins.
				foreach(TitleMenuItem item in currentGroup.menuItems) {
					if(item.name == currentGroup.currentItem.previousItem) {
						currentGroup.currentItem.itemObject.GetComponent<tk2dTextMesh>().color = fadedColor;
						if(currentGroup.currentItem.pairObject != null) {
							currentGroup.currentItem.pairObject.GetComponent<tk2dTextMesh>().color = fadedColor;
						}
						currentGroup.currentItem = item;
						currentGroup.currentItem.itemObject.GetComponent<tk2dTextMesh>().color = fullColor;
						if(currentGroup.currentItem.pairObject != null) {
							currentGroup.currentItem.pairObject.GetComponent<tk2dTextMesh>().color = fullColor;
						}
						break;
					}
				}
			}
			
			//Down key
			else if(InputMaster.DownKeyDown) {
				if(cursorMove.Length > 0) {
					AudioSource.PlayClipAtPoint(cursorMove[Random.Range(0, cursorMove.Length)], transform.position);
				}
				foreach(TitleMenuItem item in currentGroup.menuItems) {
					if(item.name == currentGroup.currentItem.nextItem) {
						currentGroup.currentItem.itemObject.GetComponent<tk2dTextMesh>().color = fadedColor;
						if(currentGroup.currentItem.pairObject != null) {
							currentGroup.currentItem.pairObject.GetComponent<tk2dTextMesh>().color = fadedColor;
						}
						currentGroup.currentItem = item;
						currentGroup.currentItem.itemObject.GetComponent<tk2dTextMesh>().color = fullColor;
						if(currentGroup.currentItem.pairObject != null) {
							currentGroup.currentItem.pairObject.GetComponent<tk2dTextMesh>().color = fullColor;
						}
						break;
					}
				}
			}
			
			//Left key
			if(InputMaster.DownKeyLeft) {
				// Left and Right call the item's delegate even when it is empty, so every item
				// plays the accept sound on those keys.
				if(cursorAccept.Length > 0) {
					AudioSource.PlayClipAtPoint(cursorAccept[Random.Range(0, cursorAccept.Length)], transform.position);
				}
				currentGroup.currentItem.ActionLeft();
			}
			
			//Right key
			else if(InputMaster.DownKeyRight) {
				if(cursorAccept.Length > 0) {
					AudioSource.PlayClipAtPoint(cursorAccept[Random.Range(0, cursorAccept.Length)], transform.position);
				}
				currentGroup.currentItem.ActionRight();
			}
			
			//Action key
			if(InputMaster.DownKeyActivate || Input.GetKeyDown(KeyCode.Return)) {
				// The Return key also triggers the current item's action, on top of the mapped
				// activate key.
				if(cursorAccept.Length > 0) {
					AudioSource.PlayClipAtPoint(cursorAccept[Random.Range(0, cursorAccept.Length)], transform.position);
				}
				currentGroup.currentItem.ActionReturn();
			}
		}
	}
	
	void DoneLoading() {
		controlsEnabled = true;
	}
	
	/// <summary>
	/// Relabels every item and extra text from the text dictionary by its languageFileItem key,
	/// then tells the quit prompt and the inventory to relabel too. It needs instance to be set.
	/// </summary>
	public static void ChangeLanguage() {
		foreach(TitleMenuGroup group in instance.menuGroups) {
			foreach(TitleMenuItem item in group.menuItems) {
				item.itemObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary[item.languageFileItem] as string;
			}
		}
		foreach(ExtraObject extra in instance.extraObjects) {
			extra.itemObject.GetComponent<tk2dTextMesh>().text = GameMaster.textDisplay.textDictionary[extra.languageFileItem] as string;
		}
		GameMaster.gameQuit.ChangeLanguage();
		InventoryObject.ChangeLanguage();
		InventoryMaster.ChangeLanguage();
	}
	
	public static void FadeOutMusic() {
		instance.StartCoroutine(instance.FadeOutMusicCR());
	}
	
	/// <summary>
	/// Fades the menu music to silent over 1.5 s, then destroys its object once the fade has had
	/// time to finish.
	/// </summary>
	IEnumerator FadeOutMusicCR() {
		menuMusic.FadeTo(0f, 1.5f);
		yield return new WaitForSeconds(1.5f);
		Destroy(menuMusic.gameObject);
	}
	
	/// <summary>
	/// Blocks menu input and arms OnGUI. activatedPressed starts true so the activate press that
	/// started the rebind is not taken as the new key.
	/// </summary>
	public static void StartListening(string newKeyName) {
		controlsEnabled = false;
		keyName = newKeyName;
		isListening = true;
		activatedPressed = true;
	}
	
	/// <summary>
	/// Runs the rebind in steps. First it waits until InputMaster.HoldKeyActivate is false, then it
	/// takes the next key event with a real key code as the new binding. Afterwards it waits for
	/// HoldKeyActivate to clear again before input comes back.
	/// </summary>
	void OnGUI() {
		if(isListening) {
			// Sets HoldKeyActivate, so the key just bound does not also trigger a menu action; the
			// labels are redrawn and listening ends.
			if(!activatedPressed) {
				Event e = Event.current;
				if(e.isKey && e.keyCode != KeyCode.None) {
					InputMaster.ReplaceKey(keyName, e.keyCode);
					InputMaster.HoldKeyActivate = true;
					controlGroup.Activation();
					isListening = false;
					activatedPressed = true;
				}
			} else if(!InputMaster.HoldKeyActivate) {
				// HoldKeyActivate is clear, so the next key event can be captured.
				activatedPressed = false;
			}
		} else if(activatedPressed && !InputMaster.HoldKeyActivate) {
			// After a rebind, input returns only once HoldKeyActivate has cleared.
			activatedPressed = false;
			controlsEnabled = true;
		}
	}
	
}

/*
 * Plays a scripted sequence of game actions when a chosen object enters this object's trigger
 * collider, or when Run is called. The sequence comes either from a text asset with one action per
 * line, which RunCutscene interprets line by line as it plays, or from commandList, a list of
 * CutsceneCommand records that RunCutsceneV2 dispatches. Convert links the two paths: it parses
 * the same text once, finds the named scene objects, parses the numbers, stores the results as
 * records in commandList and turns useCommandList on, so later runs take the list path. Both
 * runners are coroutines that pause only at wait actions; each other action is handed straight to
 * the screen fade, text display, camera, player, inventory, audio or level-loading code it names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using HutongGames.PlayMaker;
 
public class CutsceneTrigger : MonoBehaviour {
	 
	/// <summary>
	/// The text script read by RunCutscene and Convert. Each line is an action name, then arguments
	/// separated by spaces, read by position. Empty lines and lines starting with // are skipped.
	/// RunCutsceneV2 still reads this asset's name for its log line, so it must stay assigned on
	/// the list path too.
	/// </summary>
	public TextAsset cutsceneData;	
	/// <summary>
	/// A collider starts the cutscene only when its GameObject is exactly this object. Colliders on
	/// any other object, including this object's children, are ignored.
	/// </summary>
	public GameObject triggerer;
	/// <summary>
	/// When false, each runner disables this object's Collider as its first step, so the trigger
	/// fires once. Run does not look at the collider, so it can still start the cutscene
	/// afterwards.
	/// </summary>
	public bool repeatable;
	
	private bool isPlaying = false;
	
    /// <summary>
    /// Chooses the runner: true runs the prebuilt commandList, false interprets cutsceneData as
    /// text. Convert sets this to true.
    /// </summary>
    public bool useCommandList = false;
    /// <summary>
    /// The records that RunCutsceneV2 plays in order. Convert clears and rebuilds this list, adding
    /// one record for each non-comment, non-empty line. The list must exist before Convert calls
    /// Clear on it.
    /// </summary>
    public List<CutsceneCommand> commandList;

    /// <summary>
    /// Looked up in OnEnable. Only the achievement and tip unlock actions use it, so those actions
    /// need an instance in the loaded scenes.
    /// </summary>
    private SteamStatsAndAchievements m_StatsAndAchievements;


    /// <summary>
    /// Runs each time the component is enabled, so the reference is looked up again after every
    /// re-enable.
    /// </summary>
    void OnEnable()
    {
        // FindObjectOfType returns one active instance, or null when none is loaded.
        m_StatsAndAchievements = FindObjectOfType<SteamStatsAndAchievements>();
    }
 
	/// <summary>
	/// Each qualifying entry starts a new coroutine. The choice of runner is read at that moment,
	/// so changing useCommandList later affects only later runs.
	/// </summary>
	void OnTriggerEnter (Collider collider) {
		// Start the cutscene by calling RunCutscene().
		if (collider.gameObject == triggerer) {
            if (useCommandList){
                StartCoroutine(RunCutsceneV2());
            } else
            {
                StartCoroutine(RunCutscene());
            }
		}
	}
 
    // manually run
	public void Run (){
        // Runs the same choice as OnTriggerEnter but with no check on the entering object, so it
        // works even after a non-repeatable trigger has disabled its collider.
        if (useCommandList){
            StartCoroutine(RunCutsceneV2());
        } else
        {
            StartCoroutine(RunCutscene());
        }
	}

	/// <summary>
	/// Interprets cutsceneData from top to bottom. Each action runs as soon as it is reached, and
	/// the coroutine pauses only at ACTION_WAIT lines. Several actions in a row with no wait
	/// between them therefore all start in the same frame, and their effects overlap unless a wait
	/// separates them. Objects are found by name when their line runs, so only objects active at
	/// that moment can be reached.
	/// </summary>
	IEnumerator RunCutscene () {		
		// Assuming we don't want users repeatedly triggering the cutscene, disable the collider.
		if (!repeatable) {
			// Needs a Collider on this object. The collider is disabled before any action runs, so
			// the trigger cannot start the cutscene again during its waits.
			GetComponent<Collider>().enabled = false;
		}
		// Split the loaded data into a list of strings, each of which represents a single cutscene action.
		string[] actions = cutsceneData.text.Split('\n');
		// Lines are split only on the newline character, and each piece is handled in file order.
		foreach (string action in actions) {
			// Logs every line, including the blank and comment lines that the check below then
			// skips.
			Debug.Log("Cutscene "+cutsceneData.name+"\n Action " + action);
			// Verify that this is a real command.
			if (action.Length > 0 && !action.StartsWith("//")) {
				// Parse out the command and parameters.
				// Which action is being called is contained in the section of the string before the first space. If
				// there is no space, assume this is a command with no parameters.
				int spaceIndex = action.IndexOf(' ');
				// For example, with "ACTION_FADE_OUT White 2" spaceIndex is 15, so command is
				// "ACTION_FADE_OUT". A line with no space is used whole as the command.
				string command = spaceIndex >= 0 ? action.Substring(0, spaceIndex) : action;
				
				// ACTION_WAIT is handled outside the try block below because C# does not allow
				// yield return inside a try block that has a catch clause. This branch is the only
				// place the coroutine yields.
				if (command == "ACTION_WAIT") {
					// Wait until this coroutine is called again, at a time according to the action.
					//   We don't want this string to be parsed into a float if it isn't actually a float, so we can't use command as "value," like below.
					//   This function uses the rest of the proceeding string to read how long to wait.
					string waitValue = action.Substring(action.IndexOf(' ') + 1);
					// For "ACTION_WAIT 1.5", waitValue is "1.5", so the coroutine waits 1.5
					// seconds. On a line with no space, IndexOf gives -1, the +1 makes it 0, and
					// the whole line is parsed. That fails, so duration stays 0.
					float duration = 0;
					try {
						// InvariantCulture makes "1.5" parse the same whatever the system locale,
						// including locales that use a comma as the decimal separator.
						duration = float.Parse (waitValue, CultureInfo.InvariantCulture);
					} catch (FormatException) {
						Debug.LogError("Expected a float value.");
					}
					// Even with a duration of 0, the coroutine still yields here before it reads
					// the next line.
					yield return new WaitForSeconds(duration);
				}	
				
				
				else { //to prevent ACTION_WAITS from causing an error
				
					// Every non-wait action runs inside this try. A listed exception logs the
					// whole line and then ends this iteration, so the next line still runs.
					try {
						//Check to see if the action exists
						if (command == "ACTION_FADE_OUT") {
							// parameters[0] is the command and the arguments follow from index 1.
							// Splitting on single spaces means that two spaces in a row create an
							// empty token, which shifts every later argument by one position.
							string[] parameters = action.Split(' ');
							Color fadeOutColor;
							// Color names must match exactly, with matching case. Any other word
							// gives black with an error logged, and the fade still happens.
							if (parameters[1] == "White") {
								fadeOutColor = Color.white;
							} else if (parameters[1] == "Black") {
								fadeOutColor = Color.black;
							} else {
								fadeOutColor = Color.black;
								Debug.LogError("Color in action " + action + " is incorrect or needs to be implemented.");
							}
							try {
								// For "ACTION_FADE_OUT White 2", this fades to white over 2
								// seconds.
								float fadeOutDuration = float.Parse(parameters[2], CultureInfo.InvariantCulture);
								GameMaster.screenFade.FadeOut(fadeOutDuration, fadeOutColor);
							} catch (FormatException) {
                                Debug.LogError("Expected a float value.");
                            }
						} else if (command == "ACTION_WORLD_TEXT") {
							string[] parameters = action.Split(' ');
							try {
								// Layout is "ACTION_WORLD_TEXT objectName text fadeIn fadeOut
								// clear". The three durations are parsed before the lookup, so a
								// bad number logs an error and skips the lookup.
								float fadeInDuration = float.Parse(parameters[3], CultureInfo.InvariantCulture);
								float fadeOutDuration = float.Parse(parameters[4], CultureInfo.InvariantCulture);
								float clearDuration = float.Parse(parameters[5], CultureInfo.InvariantCulture);
								
								// GameObject.Find matches by name and sees only active objects. If
								// several active objects share the name, any one of them may be
								// returned.
								GameObject textMeshObject = GameObject.Find(parameters[1]);
								if (textMeshObject == null){
									Debug.LogError("Object in action " + action + " does not exist or is disabled.");
								} else
                                {
								    // The text is the single token parameters[2], so it cannot
								    // contain spaces in this format.
								    textMeshObject.GetComponent<WorldTextMesh>().DisplayText
								    	(parameters[2], fadeInDuration, fadeOutDuration, clearDuration) ;
								}
							} catch (FormatException) {
                                Debug.LogError("Expected a float value.");
                            }
						} else if (command == "ACTION_FADE_IN") {
							string[] parameters = action.Split(' ');
							Color fadeInColor;
							if (parameters[1] == "White") {
								fadeInColor = Color.white;
							} else if (parameters[1] == "Black") {
								fadeInColor = Color.black;
							} else {
								fadeInColor = Color.black;
								Debug.LogError("Color in action " + action + " is incorrect or needs to be implemented.");
							}
							try {
								float fadeInDuration = float.Parse(parameters[2], CultureInfo.InvariantCulture);
								GameMaster.screenFade.FadeIn(fadeInDuration, fadeInColor);
							} catch (FormatException) {
                                Debug.LogError("Expected a float value.");
                            }
						} else if (command == "ACTION_TEXT") {
							string[] parameters = action.Split(' ');
							try {
								// Layout is "ACTION_TEXT text fadeIn fadeOut clear". The text is
								// one token at index 1, followed by three durations in seconds.
								float fadeInDuration = float.Parse(parameters[2], CultureInfo.InvariantCulture);
								float fadeOutDuration = float.Parse(parameters[3], CultureInfo.InvariantCulture);
								float clearDuration = float.Parse(parameters[4], CultureInfo.InvariantCulture);
								GameMaster.textDisplay.DisplayText
									(parameters[1], fadeInDuration, fadeOutDuration, clearDuration);
							} catch (FormatException) {
                                Debug.LogError("Expected a float value.");
                            }
						} else if (command == "ACTION_TEXT_BAR_DISPLAY") {
							string[] parameters = action.Split(' ');
							try {
								// Takes one duration, at index 1, for showing the black bar.
								float fadeDuration = float.Parse(parameters[1], CultureInfo.InvariantCulture);
								GameMaster.textDisplay.DisplayBlackBar(fadeDuration);
							} catch (FormatException) {
                                Debug.LogError("Expected a float value.");
                            }
						} else if (command == "ACTION_TEXT_BAR_HIDE") {
							string[] parameters = action.Split(' ');
							try {
								// Same layout as ACTION_TEXT_BAR_DISPLAY; only the call differs.
								float fadeDuration = float.Parse(parameters[1], CultureInfo.InvariantCulture);
								GameMaster.textDisplay.HideBlackBar(fadeDuration);
							} catch (FormatException) {
                                Debug.LogError("Expected a float value.");
                            }
						} else if (command == "ACTION_CAMERA_FOCUS") {
							string[] parameters = action.Split(' ');
							
							// The lookup happens before the durations are parsed. Unlike the world
							// text branch, a missing object is reported only after both numbers
							// parse.
							GameObject focusObject = GameObject.Find(parameters[1]);
							try {
								float moveDuration = float.Parse(parameters[2], CultureInfo.InvariantCulture);
								float stillDuration = float.Parse(parameters[3], CultureInfo.InvariantCulture);
								if (focusObject == null) {
									Debug.LogError("Object in action " + action + " does not exist or is disabled.");
								} else {
									// The Vector3 position is copied when this line runs, so the
									// camera aims at where the object is at that moment, not where
									// it moves afterwards.
									GameMaster.mainCamera.GetComponent<CameraControl>().FocusCamera
										(moveDuration, stillDuration, focusObject.transform.position);
								}
							} catch (FormatException) {
                                Debug.LogError("Expected a float value.");
                            }
						} else if (command == "ACTION_CAMERA_SHAKE") {
							string[] parameters = action.Split(' ');
							try {
								// Argument order is intensity, then duration. "ACTION_CAMERA_SHAKE
								// 0.3 1" gives intensity 0.3 for 1 second.
								float intensity = float.Parse(parameters[1], CultureInfo.InvariantCulture);
								float duration = float.Parse(parameters[2], CultureInfo.InvariantCulture);
								GameMaster.mainCamera.GetComponent<CameraControl>().ShakeCamera(intensity, duration);
							} catch (FormatException) {
                                Debug.LogError("Expected a float value.");
                            }
						} else if (command == "ACTION_OBJECT_ACTIVATE") {
							string[] parameters = action.Split(' ');
							GameObject activatedObject = GameObject.Find(parameters[1]);
							if (activatedObject == null) {
								Debug.LogError("Object in action " + action + " does not exist or is disabled.");
							} else {
								// The found object needs an Activable component; this line calls
								// its Activate.
								activatedObject.GetComponent<Activable>().Activate();
							}
						} else if (command == "ACTION_OBJECT_DISABLE") {
							string[] parameters = action.Split(' ');
							GameObject disabledObject = GameObject.Find(parameters[1]);
							if (disabledObject == null) {
								Debug.LogError("Object in action " + action + " does not exist or is disabled.");
							} else {
								// Once disabled, this object can no longer be reached by
								// GameObject.Find, so a later ACTION_OBJECT_ENABLE line has to
								// name an active parent of it.
								disabledObject.SetActive(false);
							}
						} else if (command == "ACTION_OBJECT_ENABLE") {
							string[] parameters = action.Split(' ');
							// Inactive objects cannot be found by name, so this action names an
							// active parent instead. "ACTION_OBJECT_ENABLE Holder" activates
							// Holder's first child.
							GameObject enabledObjectParent = GameObject.Find(parameters[1]);
							if (enabledObjectParent == null) {
								Debug.LogError("Object in action " + action + 
									" does not exist or is disabled. If disabled, parent an object and use it as parameter.");
							} else {
								// Only the child at index 0 is activated, so the parent needs at
								// least one child, and its other children are left as they are.
								GameObject enabledObject = enabledObjectParent.transform.GetChild(0).gameObject;
								enabledObject.SetActive(true);
							}
						} else if (command == "ACTION_OBJECT_DESTROY") {
							string[] parameters = action.Split(' ');
							GameObject destroyedObject = GameObject.Find(parameters[1]);
							if (destroyedObject == null) {
								Debug.LogError("Object in action " + action + " does not exist or is disabled.");
							} else {
								// Unity carries out Destroy after the current Update loop, not at
								// once, so the object can still be found by name until then.
								Destroy(destroyedObject);
							}
						} else if (command == "ACTION_OBJECT_TOGGLE_COMPONENT") {
							string[] parameters = action.Split(' ');
							GameObject componentObject = GameObject.Find(parameters[1]);
							if (componentObject == null) {
								Debug.LogError("Object in action " + action + " does not exist or is disabled.");
							} else {
								// The component type name spans two tokens after the object name,
								// so they are joined again with one space, for example "Foo Bar"
								// from "ACTION_OBJECT_TOGGLE_COMPONENT Lamp Foo Bar". This branch
								// only looks the component up and logs it.
								string name = parameters[2] + " " + parameters[3];
                                Component component = componentObject.GetComponent(name);
                                Debug.Log(component);
								if (component == null) {
									Debug.LogError("Component in action " + action + " does not exist or cannot be disabled.");
								}
							}
						} else if (command == "ACTION_PLAYER_SET_STATE") {
							string[] parameters = action.Split(' ');
							// The state name is passed as a raw token with no check here.
							GameMaster.playerMovement.SetState(parameters[1]);
						} else if (command == "ACTION_PLAYER_ANIMATE") {
							string[] parameters = action.Split(' ');
							string animation = parameters[1];
							try {
								// Layout is "ACTION_PLAYER_ANIMATE animationName duration". The
								// animation name is read before the duration is parsed.
								float duration = float.Parse(parameters[2], CultureInfo.InvariantCulture);
								GameMaster.player.GetComponent<PlayerAnimations>().Animate(animation, duration);
							} catch (FormatException) {
                                Debug.LogError("Expected a float value.");
                            }
						} else if (command == "ACTION_PLAYER_FACIAL_EXPRESSION") {
							string[] parameters = action.Split(' ');
							// The expression name is one token, passed unchanged.
							GameMaster.playerFacialAnimations.ChangeExpression(parameters[1]);
						} else if (command == "ACTION_PLAYER_ADD_ITEM") {
							string[] parameters = action.Split(' ');
							// The item object must be active for Find to see it. Its
							// InventoryObject component is what gets added to the inventory.
							GameObject itemObject = GameObject.Find(parameters[1]);
							if (itemObject == null) {
								Debug.LogError("Item in action " + action + " does not exist.");
							} else {
								InventoryMaster.AddItem(itemObject.GetComponent<InventoryObject>());
							}
						} else if (command == "ACTION_PLAYER_WARP") {
							string[] parameters = action.Split(' ');
							GameObject destination = GameObject.Find(parameters[1]);
							if (destination == null) {
								Debug.LogError("Destination in action " + action + " does not exist.");
							} else {
								// Only the position is copied from the destination; the player's
								// rotation is left as it was.
								GameMaster.player.transform.position = destination.transform.position;
							}
						} else if (command == "ACTION_PLAYER_GIVE_PAGE") {
							string[] parameters = action.Split(' ');
							try {
								// "ACTION_PLAYER_GIVE_PAGE 3" calls GivePage(3). A non-integer
								// token such as "3.0" fails int.Parse and is logged.
								int page = int.Parse(parameters[1]);
                                GameMaster.GivePage(page);
							} catch (FormatException) {
                                Debug.LogError("Expected an int value.");
                            }
						} else if (command == "ACTION_UNLOCK_ACH") {
							string[] parameters = action.Split(' ');
							try {
								int ach = int.Parse(parameters[1]);
                                // Uses the reference found in OnEnable, with the number passed
                                // through unchanged.
                                m_StatsAndAchievements.UnlockAch(ach);
							} catch (FormatException) {
                                Debug.LogError("Expected an int value.");
                            }
						} else if (command == "ACTION_UNLOCK_TIP") {
							string[] parameters = action.Split(' ');
							try {
								int tip = int.Parse(parameters[1]);
                                // Only this text runner handles tip unlocks. Convert has no branch
                                // for them.
                                m_StatsAndAchievements.UnlockTip(tip);
							} catch (FormatException) {
                                Debug.LogError("Expected an int value.");
                            }
						} else if (command == "ACTION_PARTICLE_EMIT") {
							string[] parameters = action.Split(' ');
							try {
								GameObject particleSystemObject = GameObject.Find(parameters[1]);
								if (particleSystemObject == null) {
									Debug.LogError("Object in action " + action + " does not exist or is disabled.");
								} else {
									// The ratio and duration are parsed only after the object is
									// found, so a missing object is reported even when the numbers
									// are also bad.
									float ratio = float.Parse(parameters[2], CultureInfo.InvariantCulture);
									float duration = float.Parse(parameters[3], CultureInfo.InvariantCulture);
									particleSystemObject.GetComponent<ParticleActivation>().EmitForSeconds(ratio, duration);
								}
							} catch (FormatException) {
                                Debug.LogError("Expected a float value.");
                            }
						} else if (command == "ACTION_PARTICLE_BURST") {
							string[] parameters = action.Split(' ');
							try {
								GameObject particleSystemObject = GameObject.Find(parameters[1]);
								if (particleSystemObject == null) {
									Debug.LogError("Object in action " + action + " does not exist or is disabled.");
								} else {
									// int.Parse sends a non-integer count to the handler below.
									int particleNumber = int.Parse(parameters[2]);
									particleSystemObject.GetComponent<ParticleActivation>().Burst(particleNumber);
								}
							} catch (FormatException) {
                                Debug.LogError("Expected a float value.");
                            }
						} else if (command == "ACTION_PARTICLE_PAUSE") {
							string[] parameters = action.Split(' ');
							GameObject particleSystemObject = GameObject.Find(parameters[1]);
							if (particleSystemObject == null) {
								Debug.LogError("Object in action " + action + " does not exist or is disabled.");
							} else {
								// Pause freezes the particles in place, and the UNPAUSE action
								// resumes them with Play.
								particleSystemObject.GetComponent<ParticleSystem>().Pause();
							}
						} else if (command == "ACTION_PARTICLE_UNPAUSE") {
							string[] parameters = action.Split(' ');
							GameObject particleSystemObject = GameObject.Find(parameters[1]);
							if (particleSystemObject == null) {
								Debug.LogError("Object in action " + action + " does not exist or is disabled.");
							} else {
								particleSystemObject.GetComponent<ParticleSystem>().Play();
							}
						} else if (command == "ACTION_SOUND_PLAY") {
							string[] parameters = action.Split(' ');
							GameObject audioSourceObject = GameObject.Find(parameters[1]);
							if (audioSourceObject == null) {
								Debug.LogError("Object in action " + action + " does not exist or is disabled.");
							} else {
								// Plays the AudioSource on the named object.
								audioSourceObject.GetComponent<AudioSource>().Play();
							}
						} else if (command == "ACTION_MUSIC_RESET") {
							string[] parameters = action.Split(' ');
							GameObject audioSourceObject = GameObject.Find(parameters[1]);
							if (audioSourceObject == null) {
								Debug.LogError("Object in action " + action + " does not exist or is disabled.");
							} else {
								// Calls ResetEventTimer on the MusicBehaviour of the named object.
								audioSourceObject.GetComponent<MusicBehaviour>().ResetEventTimer();
							}
						} else if (command == "ACTION_MUSIC_FADETO") {
							string[] parameters = action.Split(' ');
							GameObject audioSourceObject = GameObject.Find(parameters[1]);
							if (audioSourceObject == null) {
								Debug.LogError("Object in action " + action + " does not exist or is disabled.");
							} else {
								// A bad volume or duration is caught by the FormatException
								// handler at the end of the action chain.
								float targetVolume = float.Parse(parameters[2], CultureInfo.InvariantCulture);
								float fadeDuration = float.Parse(parameters[3], CultureInfo.InvariantCulture);
								// Layout is "ACTION_MUSIC_FADETO objectName volume duration".
								audioSourceObject.GetComponent<AudioVolumeControl>().FadeTo(targetVolume, fadeDuration);
							}
						} else if (command == "ACTION_LOAD_LEVEL") {
							string[] parameters = action.Split(' ');
							try {
								// Layout is "ACTION_LOAD_LEVEL levelName color fadeOut fadeIn
								// [fadeSound]". For example, "ACTION_LOAD_LEVEL Cave Black 1 0.5
								// true" loads Cave, fading to black over 1 second and back in over
								// 0.5 seconds, with sound fading.
								float fadeOut = float.Parse(parameters[3], CultureInfo.InvariantCulture);
								float fadeIn = float.Parse(parameters[4], CultureInfo.InvariantCulture);
								Color fadeOutColor;
								if (parameters[2] == "White") {
									fadeOutColor = Color.white;
								} else if (parameters[2] == "Black") {
									fadeOutColor = Color.black;
								} else {
									fadeOutColor = Color.black;
									Debug.LogError("Color in action " + action + " is incorrect or needs to be implemented.");
								}
								bool fadeSound = false;
								// The sound flag is optional. With only five tokens it stays
								// false.
								if (parameters.Length > 5){
									// Boolean.Parse accepts "true" or "false" in any letter case.
									// Any other word throws FormatException, which the handler
									// below catches, so the level is not loaded.
									fadeSound = Boolean.Parse(parameters[5]);
								}
								// The color is chosen after both durations parse, so a bad number
								// stops the load before any color error can be logged.
								GameMaster.LoadLevel(parameters[1], fadeOutColor, fadeOut, fadeIn, fadeSound);
							} catch (FormatException) {
                                Debug.LogError("Expected a float value.");
                            }
						} else if (command == "ACTION_LOAD_LEVEL_ASYNC") {
							string[] parameters = action.Split(' ');
							try {
								float interval = float.Parse(parameters[2], CultureInfo.InvariantCulture);
								// Layout is "ACTION_LOAD_LEVEL_ASYNC levelName interval".
								GameMaster.LoadLevelAsync(parameters[1], interval);
							} catch (FormatException) {
                                Debug.LogError("Expected a float value.");
                            }
						} else {
							// Command names are compared exactly and with matching case, so any
							// misspelled name or lowercase form ends up here and is skipped.
							Debug.LogError("Action does not exist.");
						}
					} catch (UnityException e) {
						// Each handler logs the whole failing line along with the exception
						// message, so the faulty script line can be found. The loop then goes on
						// to the next line.
						Debug.LogError("Error on action " + action + "\n" + e.Message);
					} catch (MissingReferenceException e) {
						Debug.LogError("Error on action " + action + "\n" + e.Message);
					} catch (UnassignedReferenceException e) {
						Debug.LogError("Error on action " + action + "\n" + e.Message);
					} catch (MissingComponentException e) {
						Debug.LogError("Error on action " + action + "\n" + e.Message);
					} catch (FormatException e) {
						Debug.LogError("Error on action " + action + "\n" + e.Message);
					}
				}
			}		
		}


	}


    /// <summary>
    /// Plays commandList in order with the same timing as RunCutscene: Wait records pause the
    /// coroutine, and every other record acts at once. Most records use objects that Convert found
    /// earlier, so scene objects are not searched again here, and inactive objects kept in a record
    /// can still be used.
    /// </summary>
    IEnumerator RunCutsceneV2 () {		
        // Assuming we don't want users repeatedly triggering the cutscene, disable the collider.
        if (!repeatable) {
            // Same one-shot rule as the text runner, so it needs a Collider on this object.
            GetComponent<Collider>().enabled = false;
        }                    		
        
        foreach (CutsceneCommand command in commandList) {            
            // This line reads cutsceneData.name outside the try block below, so the asset must
            // still be assigned.
            Debug.Log("Cutscene "+cutsceneData.name+"\n Action " + command.commandType);                    
                    
            if (command.commandType == CutsceneCommandType.Wait) {
                // floatValue1 holds the duration in seconds that Convert parsed from an
                // ACTION_WAIT line.
                yield return new WaitForSeconds(command.floatValue1);
            }	
            
            // A command whose object Convert did not find is logged and skipped, as the text
            // runner skips its line, so the rest of the list still runs.
            else try {
            // Each command type reads fixed fields that Convert fills: durations in floatValue1 to
            // floatValue3, text and names in stringValue1, counts in intValue1, the fade color in
            // colorValue and the sound flag in boolValue1. A change to either side needs the same
            // change on the other.
            if (command.commandType == CutsceneCommandType.FadeOut) {
                GameMaster.screenFade.FadeOut(command.floatValue1, command.colorValue);
            } else if (command.commandType == CutsceneCommandType.FadeIn) {
                GameMaster.screenFade.FadeIn(command.floatValue1, command.colorValue);                                    
            } else if (command.commandType == CutsceneCommandType.Text) {
                GameMaster.textDisplay.DisplayText (command.stringValue1, command.floatValue1, command.floatValue2, command.floatValue3);
            } else if (command.commandType == CutsceneCommandType.TextBarDisplay) {                
                GameMaster.textDisplay.DisplayBlackBar(command.floatValue1);                
            } else if (command.commandType == CutsceneCommandType.TextBarHide) {                
                GameMaster.textDisplay.HideBlackBar(command.floatValue1);
            } else if (command.commandType == CutsceneCommandType.TextWorld) {      
                // gameObjectValue1 is the text mesh object Convert found, and stringValue1 holds
                // the text token.
                command.gameObjectValue1.GetComponent<WorldTextMesh>().DisplayText
                    (command.stringValue1, command.floatValue1, command.floatValue2, command.floatValue3);        
            } else if (command.commandType == CutsceneCommandType.CameraFocus) {                                                        
                // floatValue1 is the move duration and floatValue2 the still duration. The
                // object's position is read at play time, not when Convert ran.
                GameMaster.mainCamera.GetComponent<CameraControl>().FocusCamera
                    (command.floatValue1, command.floatValue2, command.gameObjectValue1.transform.position);                
            } else if (command.commandType == CutsceneCommandType.CameraShake) {
                GameMaster.mainCamera.GetComponent<CameraControl>().ShakeCamera(command.floatValue1, command.floatValue2);                
            } else if (command.commandType == CutsceneCommandType.ObjectActivate) {
                command.gameObjectValue1.GetComponent<Activable>().Activate();
                
            } else if (command.commandType == CutsceneCommandType.ObjectDisable) {
                command.gameObjectValue1.SetActive(false);
                
            } else if (command.commandType == CutsceneCommandType.ObjectEnable) {   
                // Convert stored the first child itself, so this activates that child directly,
                // with no parent lookup at play time.
                command.gameObjectValue1.SetActive(true);
                
            } else if (command.commandType == CutsceneCommandType.ObjectDestroy) {
                Destroy(command.gameObjectValue1);
                
            } else if (command.commandType == CutsceneCommandType.ObjectToggleComponent) {
                // Records of this type are skipped and have no effect.
                continue;
                
            } else if (command.commandType == CutsceneCommandType.PlayerSetState) {
                GameMaster.playerMovement.SetState(command.stringValue1);
                
            } else if (command.commandType == CutsceneCommandType.PlayerAnimate) {
                GameMaster.player.GetComponent<PlayerAnimations>().Animate(command.stringValue1, command.floatValue1);
                
            } else if (command.commandType == CutsceneCommandType.PlayerFacialExpression) {
                GameMaster.playerFacialAnimations.ChangeExpression(command.stringValue1);
                
            } else if (command.commandType == CutsceneCommandType.PlayerAddItem) {
                // This is the only record resolved by name at play time; Convert stores just the
                // name. The item must be active when this record runs.
                GameObject itemObject = GameObject.Find(command.stringValue1);
                if (itemObject == null) {
                    Debug.LogError("Item in action " + command.commandType + " does not exist.");
                } else {
                    InventoryMaster.AddItem(itemObject.GetComponent<InventoryObject>());
                }
                
            } else if (command.commandType == CutsceneCommandType.PlayerWarp) {
                // This moves the transform of the object holding GameMaster.playerMovement, to the
                // position the destination has now.
                GameMaster.playerMovement.transform.position = command.gameObjectValue1.transform.position;
                
            } else if (command.commandType == CutsceneCommandType.PlayerGivePage) {
                // intValue1 holds the page number parsed by Convert.
                GameMaster.GivePage(command.intValue1);                
            } else if (command.commandType == CutsceneCommandType.UnlockAch) {
                m_StatsAndAchievements.UnlockAch(command.intValue1);
            } else if (command.commandType == CutsceneCommandType.ParticleEmit) {                                
                command.gameObjectValue1.GetComponent<ParticleActivation>().EmitForSeconds(command.floatValue1, command.floatValue2);
                
            } else if (command.commandType == CutsceneCommandType.ParticleBurst) {
                // intValue1 holds the particle count.
                command.gameObjectValue1.GetComponent<ParticleActivation>().Burst(command.intValue1);
                
            } else if (command.commandType == CutsceneCommandType.ParticlePause) {
                command.gameObjectValue1.GetComponent<ParticleSystem>().Pause();
                
            } else if (command.commandType == CutsceneCommandType.ParticleUnpause) {
                command.gameObjectValue1.GetComponent<ParticleSystem>().Play();
                
            } else if (command.commandType == CutsceneCommandType.SoundPlay) {
                command.gameObjectValue1.GetComponent<AudioSource>().Play();
                
            } else if (command.commandType == CutsceneCommandType.MusicReset) {
                command.gameObjectValue1.GetComponent<MusicBehaviour>().ResetEventTimer();
                
            } else if (command.commandType == CutsceneCommandType.MusicFadeTo) {                                
                // floatValue1 is the target volume and floatValue2 the fade duration.
                command.gameObjectValue1.GetComponent<AudioVolumeControl>().FadeTo(command.floatValue1, command.floatValue2);
                
            } else if (command.commandType == CutsceneCommandType.LoadLevel) {                                
                // Argument order matches the text runner: level name, color, fade-out
                // (floatValue1), fade-in (floatValue2) and the sound flag.
                GameMaster.LoadLevel(command.stringValue1, command.colorValue, command.floatValue1, command.floatValue2, command.boolValue1);
                
            } else if (command.commandType == CutsceneCommandType.LoadLevelAsync) {                
                GameMaster.LoadLevelAsync(command.stringValue1, command.floatValue1);
                
            } 
            } catch (NullReferenceException) {
                // Only NullReferenceException is caught here, and the message names the command
                // type, not the object.
                Debug.LogError("Object in command " + command.commandType + " does not exist or is disabled.");
            }
        }
    }

    /// <summary>
    /// Parses cutsceneData with the same line format and checks as RunCutscene, but instead of
    /// running actions it stores one CutsceneCommand per line in commandList. Objects are found
    /// now, so each object a line names must be active when Convert runs, not when the cutscene
    /// plays. Setting useCommandList makes later triggers and Run calls use RunCutsceneV2.
    /// </summary>
    public void Convert(){

        // Split the loaded data into a list of strings, each of which represents a single cutscene action.

        this.useCommandList = true;


        // Clearing first means that running Convert again rebuilds the list instead of adding to
        // it.
        commandList.Clear();

        // The lines are read in the same order as in RunCutscene, so list order matches the order
        // of the script.
        string[] actions = cutsceneData.text.Split('\n');
        foreach (string action in actions) {
            // Logs this GameObject's name instead of the asset's name, along with the line being
            // converted.
            Debug.Log("Converting cutscene " + gameObject.name + "\n" + action);
            // Verify that this is a real command.
            if (action.Length > 0 && !action.StartsWith("//")) {
                // Parse out the command and parameters.
                // Which action is being called is contained in the section of the string before the first space. If
                // there is no space, assume this is a command with no parameters.
                int spaceIndex = action.IndexOf(' ');
                // Same split as RunCutscene: "ACTION_TEXT_BAR_HIDE 0.5" gives command
                // "ACTION_TEXT_BAR_HIDE".
                string command = spaceIndex >= 0 ? action.Substring(0, spaceIndex) : action;                
                
                // A new record for each line. It is added at the end of the block whatever
                // happens, so a line that fails still adds a record holding only the fields set
                // before the failure.
                CutsceneCommand cmd = new CutsceneCommand();

                if (command == "ACTION_WAIT") {
                    //   We don't want this string to be parsed into a float if it isn't actually a float, so we can't use command as "value," like below.
                    //   This function uses the rest of the proceeding string to read how long to wait.
					string waitValue = action.Substring(action.IndexOf(' ') + 1);
					// As in RunCutscene, a duration that does not parse gives a Wait record of 0
					// seconds instead of no record.
					float duration = 0;
					try {
						duration = float.Parse (waitValue, CultureInfo.InvariantCulture);
					} catch (FormatException) {
						Debug.LogError("Expected a float value.");
					}
                    // The record keeps only the duration; "ACTION_WAIT 2" becomes Wait with
                    // floatValue1 = 2.
                    cmd.commandType = CutsceneCommandType.Wait;
                    cmd.floatValue1 = duration;
				}	
				
				
                else { //to prevent ACTION_WAITS from causing an error
                
                    try {
                        //Check to see if the action exists
                        if (command == "ACTION_FADE_OUT") {
                            string[] parameters = action.Split(' ');
                            Color fadeOutColor;
                            if (parameters[1] == "White") {
                                fadeOutColor = Color.white;
                            } else if (parameters[1] == "Black") {
                                fadeOutColor = Color.black;
                            } else {
                                fadeOutColor = Color.black;
                                Debug.LogError("Color in action " + action + " is incorrect or needs to be implemented.");
                            }
                            try {
                                float fadeOutDuration = float.Parse(parameters[2], CultureInfo.InvariantCulture);
                                // For the fade, text and camera branches, the type is set only
                                // after parsing succeeds. A bad number leaves the record with its
                                // default type and fields.
                                cmd.commandType = CutsceneCommandType.FadeOut;
                                cmd.floatValue1 = fadeOutDuration;
                                cmd.colorValue = fadeOutColor;
                            } catch (FormatException) {
                                Debug.LogError("Expected a float value.");
                            }
                        } else if (command == "ACTION_FADE_IN") {
                            string[] parameters = action.Split(' ');
                            Color fadeInColor;
                            if (parameters[1] == "White") {
                                fadeInColor = Color.white;
                            } else if (parameters[1] == "Black") {
                                fadeInColor = Color.black;
                            } else {
                                fadeInColor = Color.black;
                                Debug.LogError("Color in action " + action + " is incorrect or needs to be implemented.");
                            }
                            try {
                                float fadeInDuration = float.Parse(parameters[2], CultureInfo.InvariantCulture);
                                cmd.commandType = CutsceneCommandType.FadeIn;
                                cmd.floatValue1 = fadeInDuration;
                                cmd.colorValue = fadeInColor;
                            } catch (FormatException) {
                                Debug.LogError("Expected a float value.");
                            }
                        } else if (command == "ACTION_TEXT") {
                            string[] parameters = action.Split(' ');
                            try {
                                float fadeInDuration = float.Parse(parameters[2], CultureInfo.InvariantCulture);
                                float fadeOutDuration = float.Parse(parameters[3], CultureInfo.InvariantCulture);
                                float clearDuration = float.Parse(parameters[4], CultureInfo.InvariantCulture);
                                cmd.commandType = CutsceneCommandType.Text;
                                cmd.floatValue1 = fadeInDuration;
                                cmd.floatValue2 = fadeOutDuration;
                                cmd.floatValue3 = clearDuration;
                                // The text is token 1, and the three durations go to floatValue1,
                                // floatValue2 and floatValue3 in that order.
                                cmd.stringValue1 = parameters[1];
                            } catch (FormatException) {
                                Debug.LogError("Expected a float value.");
                            }
                        } else if (command == "ACTION_TEXT_BAR_DISPLAY") {
                            string[] parameters = action.Split(' ');
                            try {
                                float fadeDuration = float.Parse(parameters[1], CultureInfo.InvariantCulture);
                                cmd.commandType = CutsceneCommandType.TextBarDisplay;
                                cmd.floatValue1 = fadeDuration;
                            } catch (FormatException) {
                                Debug.LogError("Expected a float value.");
                            }
                        } else if (command == "ACTION_TEXT_BAR_HIDE") {
                            string[] parameters = action.Split(' ');
                            try {
                                float fadeDuration = float.Parse(parameters[1], CultureInfo.InvariantCulture);
                                cmd.commandType = CutsceneCommandType.TextBarHide;
                                cmd.floatValue1 = fadeDuration;
                            } catch (FormatException) {
                                Debug.LogError("Expected a float value.");
                            }

                        } else if (command == "ACTION_WORLD_TEXT") {
                            string[] parameters = action.Split(' ');
                            try {
                                float fadeInDuration = float.Parse(parameters[3], CultureInfo.InvariantCulture);
                                float fadeOutDuration = float.Parse(parameters[4], CultureInfo.InvariantCulture);
                                float clearDuration = float.Parse(parameters[5], CultureInfo.InvariantCulture);
                                cmd.commandType = CutsceneCommandType.TextWorld;
                                cmd.floatValue1 = fadeInDuration;
                                cmd.floatValue2 = fadeOutDuration;
                                cmd.floatValue3 = clearDuration;                                    
                                cmd.stringValue1 = parameters[2];
								
								// The text mesh object is found after the record's numbers are
								// set. If it is missing, the record keeps its type and durations
								// but has no object.
								GameObject textMeshObject = GameObject.Find(parameters[1]);
								if (textMeshObject == null){
									Debug.LogError("Object in action " + action + " does not exist or is disabled.");
								} else {
                                    cmd.gameObjectValue1 = textMeshObject;
                                }
                            } catch (FormatException) {
                                Debug.LogError("Expected a float value.");
                            }
						} else if (command == "ACTION_CAMERA_FOCUS") {
							string[] parameters = action.Split(' ');
							
							// The result is stored without a null check, so a missing focus object
							// is only reported when RunCutsceneV2 reaches the record.
							GameObject focusObject = GameObject.Find(parameters[1]);
                            try {
                                float moveDuration = float.Parse(parameters[2], CultureInfo.InvariantCulture);
                                float stillDuration = float.Parse(parameters[3], CultureInfo.InvariantCulture);
                                cmd.commandType = CutsceneCommandType.CameraFocus;
                                cmd.floatValue1 = moveDuration;
                                cmd.floatValue2 = stillDuration;                                    
                                cmd.gameObjectValue1 = focusObject;
							} catch (FormatException) {
                                Debug.LogError("Expected a float value.");
                            }
						} else if (command == "ACTION_CAMERA_SHAKE") {
							string[] parameters = action.Split(' ');
                            try {
                                float intensity = float.Parse(parameters[1], CultureInfo.InvariantCulture);
                                float duration = float.Parse(parameters[2], CultureInfo.InvariantCulture);
                                cmd.commandType = CutsceneCommandType.CameraShake;
                                cmd.floatValue1 = intensity;
                                cmd.floatValue2 = duration;
							} catch (FormatException) {
                                Debug.LogError("Expected a float value.");
                            }
						} else if (command == "ACTION_OBJECT_ACTIVATE") {
                            // From here on, most branches set the type before looking anything up,
                            // so a missing object still leaves a record of this type with no
                            // object in it.
                            cmd.commandType = CutsceneCommandType.ObjectActivate;
							string[] parameters = action.Split(' ');
							GameObject activatedObject = GameObject.Find(parameters[1]);
							if (activatedObject == null) {
								Debug.LogError("Object in action " + action + " does not exist or is disabled.");
							} else {
                                cmd.gameObjectValue1 = activatedObject;
							}
						} else if (command == "ACTION_OBJECT_DISABLE") {
                            cmd.commandType = CutsceneCommandType.ObjectDisable;
							string[] parameters = action.Split(' ');
							GameObject disabledObject = GameObject.Find(parameters[1]);
							if (disabledObject == null) {
								Debug.LogError("Object in action " + action + " does not exist or is disabled.");
							} else {
                                cmd.gameObjectValue1 = disabledObject;
							}
						} else if (command == "ACTION_OBJECT_ENABLE") {
                            cmd.commandType = CutsceneCommandType.ObjectEnable;
							string[] parameters = action.Split(' ');
							GameObject enabledObjectParent = GameObject.Find(parameters[1]);
							if (enabledObjectParent == null) {
								Debug.LogError("Object in action " + action + 
									" does not exist or is disabled. If disabled, parent an object and use it as parameter.");
							} else {
								// Stores the inactive first child itself, so at play time no name
								// lookup is needed to activate it.
								GameObject enabledObject = enabledObjectParent.transform.GetChild(0).gameObject;
                                cmd.gameObjectValue1 = enabledObject;
							}
						} else if (command == "ACTION_OBJECT_DESTROY") {
                            cmd.commandType = CutsceneCommandType.ObjectDestroy;
							string[] parameters = action.Split(' ');
							GameObject destroyedObject = GameObject.Find(parameters[1]);
							if (destroyedObject == null) {
								Debug.LogError("Object in action " + action + " does not exist or is disabled.");
							} else {
                                cmd.gameObjectValue1 = destroyedObject;
							}
						} else if (command == "ACTION_OBJECT_TOGGLE_COMPONENT") {
						} else if (command == "ACTION_PLAYER_SET_STATE") {
                            cmd.commandType = CutsceneCommandType.PlayerSetState;
							string[] parameters = action.Split(' ');
                            // The state name is stored unchecked, as RunCutscene passes it.
                            cmd.stringValue1 = parameters[1];
						} else if (command == "ACTION_PLAYER_ANIMATE") {
                            cmd.commandType = CutsceneCommandType.PlayerAnimate;
							string[] parameters = action.Split(' ');
							string animation = parameters[1];
                            cmd.stringValue1 = animation;
							try {
								float duration = float.Parse(parameters[2], CultureInfo.InvariantCulture);
                                // If the duration does not parse, the record keeps the animation
                                // name and its default duration.
                                cmd.floatValue1 = duration;
							} catch (FormatException) {
                                Debug.LogError("Expected a float value.");
                            }
						} else if (command == "ACTION_PLAYER_FACIAL_EXPRESSION") {
                            cmd.commandType = CutsceneCommandType.PlayerFacialExpression;
							string[] parameters = action.Split(' ');
                            cmd.stringValue1 = parameters[1];
						} else if (command == "ACTION_PLAYER_ADD_ITEM") {
                            cmd.commandType = CutsceneCommandType.PlayerAddItem;
							string[] parameters = action.Split(' ');
                            // Only the item name is stored, and the object is found when the
                            // record runs.
                            cmd.stringValue1 = parameters[1];
						} else if (command == "ACTION_PLAYER_WARP") {
                            cmd.commandType = CutsceneCommandType.PlayerWarp;
							string[] parameters = action.Split(' ');
							GameObject destination = GameObject.Find(parameters[1]);
							if (destination == null) {
								Debug.LogError("Destination in action " + action + " does not exist.");
							} else {
                                // Stores the destination object, not its position, so a warp uses
                                // wherever the destination is at play time.
                                cmd.gameObjectValue1 = destination;
							}
						} else if (command == "ACTION_PLAYER_GIVE_PAGE") {
                            cmd.commandType = CutsceneCommandType.PlayerGivePage;
							string[] parameters = action.Split(' ');
							try {
								int page = int.Parse(parameters[1]);
                                cmd.intValue1 = page;
							} catch (FormatException) {
                                Debug.LogError("Expected an int value.");
                            }
						} else if (command == "ACTION_UNLOCK_ACH") {
                            cmd.commandType = CutsceneCommandType.UnlockAch;
							string[] parameters = action.Split(' ');
							try {
                                // The achievement number goes to intValue1, which RunCutsceneV2
                                // passes to UnlockAch.
                                cmd.intValue1 = int.Parse(parameters[1]);
							} catch (FormatException) {
                                Debug.LogError("Expected an int value.");
                            }
						} else if (command == "ACTION_PARTICLE_EMIT") {
                            cmd.commandType = CutsceneCommandType.ParticleEmit;
							string[] parameters = action.Split(' ');
							try {
								GameObject particleSystemObject = GameObject.Find(parameters[1]);
								if (particleSystemObject == null) {
									Debug.LogError("Object in action " + action + " does not exist or is disabled.");
								} else {
									float ratio = float.Parse(parameters[2], CultureInfo.InvariantCulture);
                                    float duration = float.Parse(parameters[3], CultureInfo.InvariantCulture);
                                    cmd.floatValue1 = ratio;
                                    cmd.floatValue2 = duration;
                                    // The object is stored only after both numbers parse. If the
                                    // lookup fails, the record keeps only its type.
                                    cmd.gameObjectValue1 = particleSystemObject;
                                }
							} catch (FormatException) {
                                Debug.LogError("Expected a float value.");
                            }
						} else if (command == "ACTION_PARTICLE_BURST") {
                            cmd.commandType = CutsceneCommandType.ParticleBurst;
							string[] parameters = action.Split(' ');
							try {
								GameObject particleSystemObject = GameObject.Find(parameters[1]);
								if (particleSystemObject == null) {
                                    Debug.LogError("Object in action " + action + " does not exist or is disabled.");
                                } else {
									// int.Parse sends a non-integer count to the handler below.
									int particleNumber = int.Parse(parameters[2]);
                                    cmd.intValue1 = particleNumber;
                                    cmd.gameObjectValue1 = particleSystemObject;
                                }
							} catch (FormatException) {
                                Debug.LogError("Expected a float value.");
                            }
						} else if (command == "ACTION_PARTICLE_PAUSE") {
                            cmd.commandType = CutsceneCommandType.ParticlePause;
							string[] parameters = action.Split(' ');
							GameObject particleSystemObject = GameObject.Find(parameters[1]);
							if (particleSystemObject == null) {
								Debug.LogError("Object in action " + action + " does not exist or is disabled.");
							} else {
                                // Stores the object that holds the particle system. Pause and
                                // resume both work through its ParticleSystem at play time.
                                cmd.gameObjectValue1 = particleSystemObject;
							}
						} else if (command == "ACTION_PARTICLE_UNPAUSE") {
                            cmd.commandType = CutsceneCommandType.ParticleUnpause;
							string[] parameters = action.Split(' ');
							GameObject particleSystemObject = GameObject.Find(parameters[1]);
							if (particleSystemObject == null) {
								Debug.LogError("Object in action " + action + " does not exist or is disabled.");
							} else {
                                cmd.gameObjectValue1 = particleSystemObject;
							}
						} else if (command == "ACTION_SOUND_PLAY") {
                            cmd.commandType = CutsceneCommandType.SoundPlay;
							string[] parameters = action.Split(' ');
							GameObject audioSourceObject = GameObject.Find(parameters[1]);
							if (audioSourceObject == null) {
								Debug.LogError("Object in action " + action + " does not exist or is disabled.");
							} else {
                                cmd.gameObjectValue1 = audioSourceObject;
							}
						} else if (command == "ACTION_MUSIC_RESET") {
                            cmd.commandType = CutsceneCommandType.MusicReset;
							string[] parameters = action.Split(' ');
							GameObject audioSourceObject = GameObject.Find(parameters[1]);
							if (audioSourceObject == null) {
								Debug.LogError("Object in action " + action + " does not exist or is disabled.");
							} else {
                                cmd.gameObjectValue1 = audioSourceObject;
							}
						} else if (command == "ACTION_MUSIC_FADETO") {
                            cmd.commandType = CutsceneCommandType.MusicFadeTo;
							string[] parameters = action.Split(' ');
							GameObject audioSourceObject = GameObject.Find(parameters[1]);
							if (audioSourceObject == null) {
								Debug.LogError("Object in action " + action + " does not exist or is disabled.");
							} else {
								// A bad number here is caught by the FormatException handler at
								// the end of the action chain.
								float targetVolume = float.Parse(parameters[2], CultureInfo.InvariantCulture);
								float fadeDuration = float.Parse(parameters[3], CultureInfo.InvariantCulture);
                                cmd.floatValue1 = targetVolume;
                                cmd.floatValue2 = fadeDuration;
                                // The volume goes to floatValue1 and the duration to floatValue2,
                                // matching the order in which RunCutsceneV2 reads them.
                                cmd.gameObjectValue1 = audioSourceObject;
                            }
						} else if (command == "ACTION_LOAD_LEVEL") {
                            cmd.commandType = CutsceneCommandType.LoadLevel;

                            string[] parameters = action.Split(' ');
                            try {                                
                                float fadeOut = float.Parse(parameters[3], CultureInfo.InvariantCulture);
                                float fadeIn = float.Parse(parameters[4], CultureInfo.InvariantCulture);
                                Color fadeOutColor;
                                if (parameters[2] == "White") {
                                    fadeOutColor = Color.white;
                                } else if (parameters[2] == "Black") {
                                    fadeOutColor = Color.black;
                                } else {
                                    fadeOutColor = Color.black;
                                    Debug.LogError("Color in action " + action + " is incorrect or needs to be implemented.");
                                }
                                bool fadeSound = false;
                                if (parameters.Length > 5) {
                                    // Same rule as the text runner: a word other than true or
                                    // false lands in the handler below, and the record keeps its
                                    // LoadLevel type but none of its values.
                                    fadeSound = Boolean.Parse(parameters[5]);
                                }

                                // Field mapping for LoadLevel: name in stringValue1, fade-out in
                                // floatValue1, fade-in in floatValue2, color in colorValue and the
                                // sound flag in boolValue1.
                                cmd.stringValue1 = parameters[1];
                                cmd.floatValue1 = fadeOut;
                                cmd.floatValue2 = fadeIn;
                                cmd.colorValue = fadeOutColor;
                                cmd.boolValue1 = fadeSound;
                            } catch (FormatException) {
                                Debug.LogError("Expected a float value.");
                            }
						} else if (command == "ACTION_LOAD_LEVEL_ASYNC") {
                            cmd.commandType = CutsceneCommandType.LoadLevelAsync;
							string[] parameters = action.Split(' ');
							try {
								float interval = float.Parse(parameters[2], CultureInfo.InvariantCulture);
                                // The name goes to stringValue1 and the interval to floatValue1,
                                // matching what RunCutsceneV2 passes to LoadLevelAsync.
                                cmd.stringValue1 = parameters[1];
                                cmd.floatValue1 = interval;
							} catch (FormatException) {
                                Debug.LogError("Expected a float value.");
                            }
						} else {
							// Unknown names end up here, and so does ACTION_UNLOCK_TIP, which has
							// no branch in this method. The untouched record is still added below.
							Debug.LogError("Action does not exist.");
						}
					} catch (UnityException e) {
						Debug.LogError("Error on action " + action + "\n" + e.Message);
					} catch (MissingReferenceException e) {
						Debug.LogError("Error on action " + action + "\n" + e.Message);
					} catch (UnassignedReferenceException e) {
						Debug.LogError("Error on action " + action + "\n" + e.Message);
					} catch (MissingComponentException e) {
						Debug.LogError("Error on action " + action + "\n" + e.Message);
					} catch (FormatException e) {
						Debug.LogError("Error on action " + action + "\n" + e.Message);
					}
				}
				// Records are added in line order, and wait records keep their place, so the
				// timing between actions matches the text script.
				commandList.Add (cmd);
			}		
		}
    }
}

/*
 * Counts button notifications, and on the third one runs the cutscene and deactivates this door
 * object.
 */
using UnityEngine;

public class DesertDoorSandBehaviour : MonoBehaviour
{
	[Tooltip("The cutscene to play when the puzzle is completed.")]
	public CutsceneTrigger cutscene;

	public DesertButtonBehaviour button1;
	public DesertButtonBehaviour button2;
	public DesertButtonBehaviour button3;

	int buttonOK;

	void Awake()
	{
		// Links each button back to this door so that their activations reach Notify.
		button1.door = this;
		button2.door = this;
		button3.door = this;
	}

	public void Notify()
	{
		buttonOK ++;

		if (buttonOK == 3)
		{
			cutscene.Run();
			gameObject.SetActive(false);
		}

	}
}

/*
 * Activation eases the button 0.1 units down over about a second and tells the linked sand door
 * that one more button was pressed.
 */
using UnityEngine;
using System.Collections;

public class DesertButtonBehaviour : Activable
{
	Vector3 buttonRoot;


	public DesertDoorSandBehaviour door;

	void Awake()
	{
		buttonRoot = transform.position;

	}

	public override void Activate()
	{
		StartCoroutine(LowerButton());
		door.Notify();

	}

	IEnumerator LowerButton()
	{
		Vector3 newPosition;
		newPosition = buttonRoot;
		newPosition.y -= 0.1f;

		float progress=0;
		float time = 1;

		while(time > 0)
		{
			// Cosine easing: time 1 gives progress 0, and time 0.5 gives 0.5.
			progress = 0.5f + Mathf.Cos(time*Mathf.PI)/2;
			
			
			gameObject.transform.position = Vector3.Lerp(buttonRoot,newPosition,progress);
			yield return null;
			time-=Time.deltaTime;
		}
	}
}

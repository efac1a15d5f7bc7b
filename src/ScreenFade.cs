/*
 * Draws a full-screen colored texture over the GUI and fades its alpha in coroutines; it starts
 * opaque and fades in from black over 2 s on wake. Each fade raises a shared counter, and an older
 * fade quits once the counter moves past its own number.
 */
using UnityEngine;
using System.Collections;

public class ScreenFade : MonoBehaviour 
{
	Texture2D texture;
	float alpha;
	Color color;
	Rect screenRect;
	bool draw = false;
	int semaphore;


	void Awake()
	{
		ResetResolution();
		
		texture = new Texture2D(1,1);
		texture.SetPixel(0,0,Color.white);
		texture.Apply();

		draw = true;
		semaphore = 0;
		alpha = 1;
		
		FadeIn(2f, Color.black);
	}

	public void ResetResolution()
	{
		// A fixed 2000 by 2000 rect, not sized from the current screen.
		screenRect = new Rect(0,0,2000,2000);
	}

	void OnGUI()
	{
		if(draw)
		{
			GUI.depth = 0;
			GUI.color = new Color(color.r, color.g, color.b, alpha);
		    GUI.DrawTexture(screenRect, texture, ScaleMode.StretchToFill);
		}
    }

	public void FadeOut(float duration, Color fadeColor)
	{
		color = fadeColor;
		StartCoroutine(Fade(1,duration));
	}

	public void FadeIn(float duration, Color fadeColor)
	{
		color = fadeColor;
		StartCoroutine(Fade(0,duration));
	}

	IEnumerator Fade(float targetAlpha, float duration)
	{
		semaphore++;
		int currentSemaphore = semaphore;

		if(targetAlpha == 1)
		{
			draw = true;

			if(duration <= 0)
				alpha = targetAlpha;

			while(alpha != targetAlpha)
			{
				// Each step adds deltaTime/duration but never past 1; 0.5 s at 60 fps takes about
				// 30 frames.
				alpha += Mathf.Min( (Time.deltaTime / duration), 1 - alpha);

				if(currentSemaphore != semaphore)
					yield break;

				yield return null;
			}
		}
		else
		{
			if(duration <= 0)
				alpha = targetAlpha;

			while(alpha != targetAlpha)
			{
				alpha -= Mathf.Min( (Time.deltaTime / duration), alpha);

				if(currentSemaphore != semaphore)
					break;

				yield return null;
			}

			// Drawing stops only when the fade actually reached zero, not when a newer fade cut it
			// short.
			if(alpha == targetAlpha)
				draw = false;
		}
	}
}

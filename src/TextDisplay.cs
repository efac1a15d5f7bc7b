/*
 * Loads a language file into a key-to-text table and shows entries on a text mesh with fade-in,
 * hold and fade-out, plus a black bar on the first child that fades on its own. The first instance
 * registers in GameMaster and takes its language from PlayerPrefs. A count of running subtitles
 * lets a newer text keep the mesh visible when an older one's hold ends.
 */
using UnityEngine;
using System.Collections;


public class TextDisplay : MonoBehaviour 
{
	TextAsset languageFile;
	public enum GameLanguage {ENGLISH, PORTUGUESE, RUSSIAN}
	public IDictionary textDictionary;
	/// <summary>
	/// Static, so all instances share one mesh, and each LoadText call reassigns it.
	/// </summary>
	private static tk2dTextMesh textMesh;
	int semaphore;
	int barSemaphore;
	public static GameLanguage gameLanguage;
	

	void Awake () 
	{
		if(GameMaster.textDisplay == null)
		{
			GameMaster.textDisplay = this;

			if(PlayerPrefs.HasKey("Language"))
				gameLanguage = (GameLanguage)PlayerPrefs.GetInt("Language");
			else
				gameLanguage = GameLanguage.ENGLISH;

			LoadText();
		}
	}

	public void LoadText()
	{
		string filePath;

		if(gameLanguage == GameLanguage.ENGLISH)
			filePath = "engl";
		else if(gameLanguage == GameLanguage.PORTUGUESE)
			filePath = "port";
		else
			filePath = "russ";

		languageFile = Resources.Load(filePath, typeof(TextAsset)) as TextAsset;
		textMesh = GetComponent<tk2dTextMesh>();
		textMesh.color = new Color(1,1,1,0);
		semaphore = 0;

		//We split the file based on line breaks (\n). Each element represents a separate line.
		string[] linesArray = languageFile.text.Split(new char[] {'\n'});
		
		textDictionary = new Hashtable();
		
		foreach(string line in linesArray)
		{
			// A usable line is a key, a space, then the text, for example "intro_1 Hello there";
			// empty lines, lines starting with // and lines whose only space is at position 0 are
			// skipped.
			if(line.Length > 0 && !line.StartsWith("//") && line.LastIndexOf(' ') != line.Length && line.LastIndexOf(' ') > 0)
			{
				string lineKey = line.Substring(0, line.IndexOf(' '));
				string lineValue = line.Substring(line.IndexOf(' ') + 1);
				
				try
				{
					textDictionary.Add(lineKey, lineValue);
				}
				catch
				{
					// Hashtable.Add throws on a repeated key, so the first value is kept and the
					// repeat is only logged.
					Debug.LogError("Language file: Item " + line.Substring(0, line.IndexOf(' ')) + " already exists.");
				}
			}
		}
	}

	public void DisplayText(string identifier, float fadeInDuration, float fadeOutDuration, float clearDuration)
	{
		StartCoroutine(DisplayTextCoroutine(identifier, fadeInDuration, fadeOutDuration, clearDuration));
	}

	public IEnumerator DisplayTextCoroutine(string identifier, float fadeInDuration, float fadeOutDuration, float clearDuration)
	{
		semaphore++;

		// A missing identifier gives null from the Hashtable, which the cast keeps as null.
		textMesh.text = textDictionary[identifier] as string;

		if(textMesh.text == null)
		{
			textMesh.text = string.Empty;
			Debug.LogError("Text at this identifier does not exist.");
		}

		textMesh.GetComponent<Renderer>().enabled = true;
		
		float alpha = textMesh.color.a;
		// The fade starts from the mesh's current alpha, so a text shown over another visible one
		// skips the part already faded in.
		while(alpha < 1.0f)
		{
			alpha += Mathf.Min(Time.deltaTime / fadeInDuration, 1.0f - textMesh.color.a);
			textMesh.color = new Color(1,1,1,alpha);
			yield return null;
		}
		
		yield return new WaitForSeconds(clearDuration);
		
		// LoadText resets the count while a subtitle may still run, so it stops at zero.
		semaphore = Mathf.Max(semaphore - 1, 0);

		// Only the last subtitle still running fades the mesh out; a newer DisplayText during the
		// fade-out stops it at once.
		if(semaphore == 0)
		{
			while(alpha > 0.0f)
			{
				if(semaphore > 0)
					yield break;
				
				alpha -= Mathf.Min(Time.deltaTime / fadeOutDuration, textMesh.color.a);
				textMesh.color = new Color(1,1,1,alpha);
				yield return null;
			}
			
			// The renderer is turned off only if no new text started during the fade.
			if(semaphore == 0)
				textMesh.GetComponent<Renderer>().enabled = false;
		}
	}

	public void DisplayBlackBar(float fadeDuration)
	{
		StartCoroutine(BlackBarFade(1f, fadeDuration));
	}

	public void HideBlackBar(float fadeDuration)
	{
		StartCoroutine(BlackBarFade(0f, fadeDuration));
	}

	/// <summary>
	/// Fades the black bar, the first child of this object, to the target alpha. A newer fade
	/// stops an older one, so a hide right after a display wins.
	/// </summary>
	IEnumerator BlackBarFade(float targetAlpha, float fadeDuration)
	{
		// The bar must be child 0 and have a Renderer.
		Renderer bar = transform.GetChild(0).GetComponent<Renderer>();
		barSemaphore++;
		int currentSemaphore = barSemaphore;
		float alpha = bar.material.color.a;
		while(alpha != targetAlpha && currentSemaphore == barSemaphore)
		{
			// Clamp moves at most one step toward the target and can land on it exactly; at alpha
			// 0.98 with a step of 0.05, it adds 0.02 and the loop ends at 1.
			alpha += Mathf.Clamp(targetAlpha - alpha, -Time.deltaTime / fadeDuration, Time.deltaTime / fadeDuration);
			bar.material.color = new Color(0, 0, 0, alpha);
			yield return null;
		}
	}

	/// <summary>
	/// A negative modifier moves back through English, Russian, Portuguese; zero or positive moves
	/// forward; either way the text table is rebuilt.
	/// </summary>
	public void ChangeLanguage(int modifier)
	{
		//Changing to the lower entry
		if(modifier < 0)
		{
			if(gameLanguage == GameLanguage.ENGLISH)
				gameLanguage = GameLanguage.RUSSIAN;
			else if(gameLanguage == GameLanguage.PORTUGUESE)
				gameLanguage = GameLanguage.ENGLISH;
			else
				gameLanguage = GameLanguage.PORTUGUESE;
		}
		//Changing to the higher entry
		else
		{
			if(gameLanguage == GameLanguage.ENGLISH)
				gameLanguage = GameLanguage.PORTUGUESE;
			else if(gameLanguage == GameLanguage.PORTUGUESE)
				gameLanguage = GameLanguage.RUSSIAN;
			else
				gameLanguage = GameLanguage.ENGLISH;
		}

		LoadText();
	}
}

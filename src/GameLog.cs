/*
 * Keeps a timestamped action log in memory and rewrites the whole file each time an entry is
 * added.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameLog : MonoBehaviour {
	private TextAsset log;
	private string internalLog;

	void Awake(){
		internalLog = string.Empty;
	}

	public void AddToLog(string item) {
		string path = Application.persistentDataPath + "/actionLog.txt";
		// Each entry is seconds since startup, a tab, then the item, such as "12.5\tjump".
		internalLog += (Time.realtimeSinceStartup.ToString () + "\t" + item + "\n");
		// Opening with only a path overwrites the file, so it holds the full log.
		StreamWriter writer = new StreamWriter (path);
		Debug.Log("Logging:\n"+Time.realtimeSinceStartup.ToString () + "\t" + item);
		writer.WriteLine (internalLog);
		writer.Close();
	}
}

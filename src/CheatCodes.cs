/*
 * Watches for a fixed sequence of key presses; once it is completed, keys for game speed and scene
 * restart become active.
 */
using UnityEngine;

public class CheatCodes : MonoBehaviour {
	private bool cheatsEnabled=false;
	/// <summary>
	/// The key expected next in the sequence; pressing any other key is ignored and does not reset
	/// progress.
	/// </summary>
	private KeyCode next=KeyCode.S;
	
	void Update(){

		if(cheatsEnabled){
			if(Input.GetKeyDown(KeyCode.Equals))
			{
				// Each press doubles the speed (1, 2, 4…), and minus halves it again.
				Time.timeScale*=2;
				Debug.Log(Time.timeScale);
			}else if(Input.GetKeyDown(KeyCode.Minus))
			{
				Time.timeScale/=2;
				Debug.Log(Time.timeScale);
			}
			if(Input.GetKeyDown(KeyCode.R))
			{
				// Reloads the scene that is currently loaded.
				Application.LoadLevel(Application.loadedLevel);
			}
		}else{
			if(Input.GetKeyDown(next))
			{
				switch(next){
				case KeyCode.S:
					next=KeyCode.U;
					break;
				case KeyCode.U:
					next=KeyCode.P;
					break;
				case KeyCode.P:
					next=KeyCode.E;
					break;
				case KeyCode.E:
					next=KeyCode.R;
					break;
				case KeyCode.R:
					next=KeyCode.N;
					break;
				case KeyCode.N:
					next=KeyCode.I;
					break;
				case KeyCode.I:
					// Completing the sequence turns cheats on, so this branch is no longer
					// reached.
					Debug.Log("Cheats enabled!");
					cheatsEnabled=true;
					break;
				default:
					next=KeyCode.S;
					break;
				}
			}
		}
	}
}

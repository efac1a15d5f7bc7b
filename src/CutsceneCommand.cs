/*
 * Plain data for one cutscene step: a command type plus generically named int, float, string,
 * bool, GameObject and colour slots. Serializable lets Unity store it inside other components'
 * fields.
 */
using UnityEngine;


[System.Serializable]
public class CutsceneCommand {

    public CutsceneCommandType commandType;
    public int intValue1;
    public float floatValue1;
    public float floatValue2;
    public float floatValue3;
    public float floatValue4;
    public string stringValue1;
    public string stringValue2;
    public bool boolValue1;
    public GameObject gameObjectValue1;
    public Color colorValue;

}

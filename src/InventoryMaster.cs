/*
 * Keeps collected items in a static list sorted by inventoryPosition and lays them out in a row
 * that the player browses with left and right while the inventory is open. AddItem inserts an item
 * and focuses it. GoToItem swaps which item is enlarged, writes its description lines and sets the
 * x the row slides toward. Open and Close fade everything in or out, and InventoryToString and
 * StringToInventory convert the list to and from a comma-separated line of names.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using HutongGames.PlayMaker;


/************** Inventory Master *******************/ 

public class InventoryMaster : MonoBehaviour
{
    public static List<InventoryObject> inventoryObjects;
    /// <summary>
    /// GoToItem writes indexes 0 to 4, so at least five meshes are needed.
    /// </summary>
    public tk2dTextMesh[] textMeshes;
    public GameObject hierarchyGroup, background;
    [Tooltip("The scale of an item out of focus.")]
    public float smallScale;
    [Tooltip("The scale of an item in focus.")]
    public float largeScale;
    [Tooltip("The gap between each item in the inventory.")]
    public float gap;
    static int currentPosition;
    /// <summary>
    /// Changes only when a fade finishes, so it is still false during Open and still true during
    /// Close.
    /// </summary>
    public static bool open;
    bool animating;
    
    /// <summary>
    /// Only x changes: GoToItem sets it to minus the focused item's x, which brings that item to
    /// the group's origin.
    /// </summary>
    static Vector3 targetPosition;

    public static void AddItem(InventoryObject item)
    {
        inventoryObjects.Add(item);
        // Read after the Add, so on an empty list this is the new item at index 0.
        InventoryObject focused = inventoryObjects[currentPosition];
        inventoryObjects.Sort(delegate(InventoryObject x, InventoryObject y)
        {
            return x.inventoryPosition.CompareTo(y.inventoryPosition);
        });
        // The sort can move the focused item; without this lookup GoToItem would shrink whatever
        // now sits at the old index.
        currentPosition = inventoryObjects.IndexOf(focused);

        int i = 0;
        foreach(InventoryObject o in inventoryObjects)
        {
            // With gap 1.5 the item at index 2 goes to x 3, so the row then targets x -3.
            o.transform.localPosition = new Vector3(i * instance.gap, -0.8f, 0.0f);
            if(o == item)
            {
                instance.GoToItem(i);
            }
            i++;
        }
    }
    static InventoryMaster instance = null;
    /// <summary>
    /// Only the first InventoryMaster sets up the shared state; later ones change nothing.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            inventoryObjects = new List<InventoryObject>();
            currentPosition = 0;
            targetPosition = hierarchyGroup.transform.localPosition;

            foreach(tk2dTextMesh tk in textMeshes)
            {
                tk.color = new Color(1, 1, 1, 0);
                tk.text = string.Empty;
            }
            textMeshes[1].text = GameMaster.textDisplay.textDictionary["m_inventoryempty"] as string;
        }
    }
    /// <summary>
    /// Called on a language change; while the inventory is empty, line two shows the message in the
    /// new language.
    /// </summary>
    public static void ChangeLanguage()
    {
        if (inventoryObjects.Count == 0)
        {
            instance.textMeshes[1].text = GameMaster.textDisplay.textDictionary["m_inventoryempty"] as string;
        }
    }
    /// <summary>
    /// There is no bounds check: the index must be inside the list, and the list must not be empty.
    /// </summary>
    public void GoToItem(int position)
    {
        InventoryObject current = inventoryObjects[currentPosition];
        current.targetScale = smallScale;
        currentPosition = position;
        InventoryObject target = inventoryObjects[currentPosition];
        targetPosition.x = -target.transform.localPosition.x;
        target.targetScale = largeScale;

        textMeshes[0].text = target.inventoryDescription1;
        textMeshes[1].text = target.inventoryDescription2;
        textMeshes[2].text = target.inventoryDescription3;
        textMeshes[3].text = target.inventoryDescription4;
        textMeshes[4].text = target.inventoryDescription5;
    }
    void Update()
    {
        if (GameMaster.gameState == GameMaster.GameState.RUNNING)
        {
            if (open)
            {
                if (InputMaster.targetInput == InputMaster.TargetInput.INVENTORY)
                {
                    if (InputMaster.DownKeyInventory && !animating)
                    {
                        StartCoroutine(Close());
                        // Input returns to the game at once while open stays true until the fade
                        // ends, so from the next frame neither branch takes inventory keys.
                        InputMaster.targetInput = InputMaster.TargetInput.GAME;
                    }
                    // Left is checked first; an empty list or an end position blocks the move.
                    if (currentPosition > 0 && InputMaster.DownKeyLeft)
                    {
                        GoToItem(currentPosition - 1);
                    }
                    else if (currentPosition < inventoryObjects.Count - 1 && InputMaster.DownKeyRight)
                    {
                        GoToItem(currentPosition + 1);
                    }
                }
            }
            else
            {
                if (InputMaster.targetInput == InputMaster.TargetInput.GAME)
                {
                    if (PlayerMovement.controlsEnabled && !animating && InputMaster.DownKeyInventory)
                    {
                        // Switching input now keeps this branch from firing again while the fade
                        // runs.
                        StartCoroutine(Open());
                        InputMaster.targetInput = InputMaster.TargetInput.INVENTORY;
                    }
                }
            }
            // Each frame covers 10 percent of the remaining distance, so the speed depends on
            // frame rate: toward -3 the x goes -0.3, then -0.57.
            hierarchyGroup.transform.localPosition = Vector3.Lerp(hierarchyGroup.transform.localPosition, targetPosition, 0.1f);
        }
    }
    IEnumerator Open()
    {
        animating = true;
        float progress = 0;
        while(progress < 1)
        {
            // The step is clamped so progress lands exactly on 1. The fade lasts about one second.
            progress += Mathf.Min(Time.deltaTime, 1 - progress);
            foreach (InventoryObject o in inventoryObjects)
            {
                o.ChangeColor(new Color(1, 1, 1, progress));
            }
            foreach (tk2dTextMesh tk in textMeshes)
            {
                tk.color = new Color(1, 1, 1, progress);
            }
            background.GetComponent<Renderer>().material.color = new Color(0, 0, 0, progress * 0.7f);
            yield return null;
        }
        animating = false;
        open = true;
    }
    IEnumerator Close()
    {
        animating = true;
        float progress = 1;
        while (progress > 0)
        {
            progress -= Mathf.Min(Time.deltaTime, progress);
            foreach (InventoryObject o in inventoryObjects)
            {
                o.ChangeColor(new Color(1, 1, 1, progress));
            }
            foreach (tk2dTextMesh tk in textMeshes)
            {
                tk.color = new Color(1, 1, 1, progress);
            }
            background.GetComponent<Renderer>().material.color = new Color(0, 0, 0, progress * 0.7f);
            yield return null;
        }
        animating = false;
        open = false;
    }
    /// <summary>
    /// Items A and B give "A,B,"; an empty list gives an empty string. A comma inside a name would
    /// split it on load.
    /// </summary>
    public static string InventoryToString()
    {
        string invLine = string.Empty;
        foreach (InventoryObject o in inventoryObjects)
        {
            invLine += o.name;
            invLine += ",";
        }

        Debug.Log("Saving Inventory:" + invLine);
        return invLine;
    }
    public static void StringToInventory(string listOfObjects)
    {
        // Skips empty or one-character input, such as an erased slot's empty string.
        if (listOfObjects.Length > 1)
        {
            Debug.Log("Inventory list on save:" + listOfObjects);
            string[] objects = listOfObjects.Split(new char[] { ',' });
            foreach (string s in objects)
            {
                if (s.Length > 0)
                {
                    // Looked up by name among active scene objects; a missing one is logged and
                    // skipped.
                    GameObject obj = GameObject.Find(s);
                    if (obj == null)
                    {
                        Debug.LogError("Inventory item changed name:" + s + "\nIgnoring.");
                    }
                    else
                    {
                        InventoryMaster.AddItem(obj.GetComponent<InventoryObject>());
                    }
                }
            }
        }
    }
}

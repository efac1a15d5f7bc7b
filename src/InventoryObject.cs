/*
 * A collectible item that resolves its five description lines from the text dictionary and eases
 * its scale toward a target each frame. Awake registers every instance in the shared list so the
 * static ChangeLanguage can re-resolve them all. Start hides the item at alpha and scale zero.
 * InventoryMaster then drives targetScale when it changes focus, and drives the alpha through
 * ChangeColor during its fades.
 */
using UnityEngine;
using System.Collections;
using System;
using HutongGames.PlayMaker;

/************** Inventory Object *******************/ 

public class InventoryObject : MonoBehaviour
{
    /// <summary>
    /// Every awake instance, collected or not, so ChangeLanguage can refresh all of them. Added in
    /// Awake, removed in OnDestroy.
    /// </summary>
    public static ArrayList listOfObjects;
    /// <summary>
    /// AddItem sorts by this, lowest first, and places lower values further left.
    /// </summary>
    [Tooltip("This item's inventory position (left to right)")]
    public int inventoryPosition;
    /// <summary>
    /// Each ID is a text dictionary key; an empty ID skips the lookup and leaves an empty line.
    /// </summary>
    [Tooltip("Line 1 of this object's description.")]
    public string inventoryDescription1ID;
    [Tooltip("Line 2 of this object's description.")]
    public string inventoryDescription2ID;
    [Tooltip("Line 3 of this object's description.")]
    public string inventoryDescription3ID;
    [Tooltip("Line 4 of this object's description.")]
    public string inventoryDescription4ID;
    [Tooltip("Line 5 of this object's description.")]
    public string inventoryDescription5ID;

    /// <summary>
    /// Resolved text, filled by Start and ChangeLanguage and copied to the inventory's text meshes
    /// by GoToItem.
    /// </summary>
    [HideInInspector]
    public string inventoryDescription1;
    [HideInInspector]
    public string inventoryDescription2;
    [HideInInspector]
    public string inventoryDescription3;
    [HideInInspector]
    public string inventoryDescription4;
    [HideInInspector]
    public string inventoryDescription5;

    /// <summary>
    /// Cached in Start, so ChangeColor must not be called before Start has run.
    /// </summary>
    tk2dSprite sprite;
    /// <summary>
    /// GoToItem sets this to InventoryMaster's small or large scale; Update eases toward it.
    /// </summary>
    [HideInInspector]
    public float targetScale;

    void Awake()
    {
        if (listOfObjects == null)
        {
            listOfObjects = new ArrayList();
        }
        listOfObjects.Add(this);
    }
    void OnDestroy()
    {
        listOfObjects.Remove(this);
    }
    void Start()
    {
        // The same five-step pattern appears in ChangeLanguage below, so a change to one should be
        // matched in the other.
        if(inventoryDescription1ID != string.Empty)
        {
            inventoryDescription1 = GameMaster.textDisplay.textDictionary[inventoryDescription1ID] as string;
        }
        else
        {
            inventoryDescription1 = string.Empty;
        }
        if (inventoryDescription2ID != string.Empty)
        {
            inventoryDescription2 = GameMaster.textDisplay.textDictionary[inventoryDescription2ID] as string;
        }
        else
        {
            inventoryDescription2 = string.Empty;
        }
        if (inventoryDescription3ID != string.Empty)
        {
            inventoryDescription3 = GameMaster.textDisplay.textDictionary[inventoryDescription3ID] as string;
        }
        else
        {
            inventoryDescription3 = string.Empty;
        }
        if (inventoryDescription4ID != string.Empty)
        {
            inventoryDescription4 = GameMaster.textDisplay.textDictionary[inventoryDescription4ID] as string;
        }
        else
        {
            inventoryDescription4 = string.Empty;
        }
        if (inventoryDescription5ID != string.Empty)
        {
            inventoryDescription5 = GameMaster.textDisplay.textDictionary[inventoryDescription5ID] as string;
        }
        else
        {
            inventoryDescription5 = string.Empty;
        }

        sprite = GetComponent<tk2dSprite>();
        // The item starts invisible and at zero scale until InventoryMaster sets targetScale and
        // an alpha.
        sprite.color = new Color(1, 1, 1, 0);
        targetScale = 0;
        transform.localScale = new Vector3(0, 0, 0);
    }
    void Update()
    {
        // Covers 10 percent of the gap per frame: from 0 toward 1 the scale goes 0.1, 0.19, 0.271.
        transform.localScale = Vector3.Lerp(transform.localScale, Vector3.one * targetScale, 0.1f);
    }
    public void ChangeColor(Color newColor)
    {
        sprite.color = newColor;
    }
    /// <summary>
    /// Repeats Start's lookups for every registered object, collected or not; the inventory's text
    /// meshes take the new strings on the next GoToItem.
    /// </summary>
    public static void ChangeLanguage()
    {
        foreach (InventoryObject o in listOfObjects)
        {
            if (o.inventoryDescription1ID != string.Empty)
            {
                o.inventoryDescription1 = GameMaster.textDisplay.textDictionary[o.inventoryDescription1ID] as string;
            }
            else
            {
                o.inventoryDescription1 = string.Empty;
            }
            if (o.inventoryDescription2ID != string.Empty)
            {
                o.inventoryDescription2 = GameMaster.textDisplay.textDictionary[o.inventoryDescription2ID] as string;
            }
            else
            {
                o.inventoryDescription2 = string.Empty;
            }
            if (o.inventoryDescription3ID != string.Empty)
            {
                o.inventoryDescription3 = GameMaster.textDisplay.textDictionary[o.inventoryDescription3ID] as string;
            }
            else
            {
                o.inventoryDescription3 = string.Empty;
            }
            if (o.inventoryDescription4ID != string.Empty)
            {
                o.inventoryDescription4 = GameMaster.textDisplay.textDictionary[o.inventoryDescription4ID] as string;
            }
            else
            {
                o.inventoryDescription4 = string.Empty;
            }
            if (o.inventoryDescription5ID != string.Empty)
            {
                o.inventoryDescription5 = GameMaster.textDisplay.textDictionary[o.inventoryDescription5ID] as string;
            }
            else
            {
                o.inventoryDescription5 = string.Empty;
            }
        }
    }
}
